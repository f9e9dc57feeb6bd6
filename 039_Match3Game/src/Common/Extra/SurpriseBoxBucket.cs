/*
 * A weighted bucket of SurpriseBoxEntry items, each naming a SpawnKind with a count range and a
 * target area. New buckets get weight 10 and an empty list, and Clone gives the copy the same
 * weight with deep copies of the entries.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.Extensions;
using Lime;
using Yuzu;

namespace Match3.Game.Common.Extra
{
	[TangerineTooltip(
		"Набор данных, хранящий сведения о порождении механик\n\n" +
		"A data set that stores information about the mechanics spawning"
	)]
	public class SurpriseBoxBucket : ICloneable
	{
		private const int DefaultBucketWeight = 10;

		private int weight;
		private List<SurpriseBoxEntry> entries;

		public SurpriseBoxBucket()
			: this(DefaultBucketWeight) { }

		public SurpriseBoxBucket(int weight)
			: this(weight, new List<SurpriseBoxEntry>(0)) { }

		/// <summary>
		/// Keeps the passed list itself, not a copy, so later changes to that list show in the
		/// bucket.
		/// </summary>
		public SurpriseBoxBucket(int weight, List<SurpriseBoxEntry> entries)
		{
			Weight = weight;
			Entries = entries;
		}

		/// <summary>
		/// The copy starts from its own empty list and then receives DeepCopy of the entries rather
		/// than the original objects.
		/// </summary>
		public SurpriseBoxBucket Clone()
		{
			var clone = new SurpriseBoxBucket(Weight);
			clone.Entries.AddRange(Entries.DeepCopy());

			return clone;
		}

		object ICloneable.Clone()
		{
			return Clone();
		}

		#region Yuzu Only

#pragma warning disable 0809

		[YuzuMember]
		[TangerineTooltip(
			"Шанс (вес) успешности порождения.\n\n" +
			"Chance (wight) of successful spawning."
		)]
		public int Weight
		{
			get { return weight; }
			[Obsolete("Yuzu only"), YuzuOnly]
			set { weight = value; }
		}

		[YuzuMember]
		[TangerineTooltip(
			"Набор данных, используемый для порождения элементов.\n\n" +
			"Data set is used to spawn new elements."
		)]
		public List<SurpriseBoxEntry> Entries
		{
			get { return entries; }
			[Obsolete("Yuzu only"), YuzuOnly]
			set { entries = value; }
		}

#pragma warning restore 0809

		#endregion
	}
}
