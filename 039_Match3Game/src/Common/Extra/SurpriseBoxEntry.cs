/*
 * Describes one item a surprise box can produce: a SpawnKind, a MinCount to MaxCount range and a
 * spawn area id. Equality and hashing use these four values. Clone copies the counts and the area
 * and gives the copy its own SpawnKind. Three older string and level members remain serializable
 * but are marked obsolete in favour of SpawnKind.
 */
using System;
using Lime;
using Match3.Game.Common.Extra.EntriesDescription;
using Yuzu;

namespace Match3.Game.Common.Extra
{
	[TangerineTooltip(
		"Часть Bucket, хранящая в себе сведения о порождении конкретной механики.\n\n" +
		"Part of the Bucket, which stores information about the generation of specific mechanics."
	)]
	public class SurpriseBoxEntry : ICloneable, IEquatable<SurpriseBoxEntry>
	{
		private SpawnKind spawnKind;
		private int minCount;
		private int maxCount;
		private int spawnAreaId;

		public SurpriseBoxEntry()
			: this(ItemKind.ItemMarble4) { }

		/// <summary>
		/// Exactly one item of the given kind (MinCount and MaxCount both 1) with SpawnAreaId -1.
		/// </summary>
		public SurpriseBoxEntry(ItemKind itemKind)
			: this(new SpawnKind(itemKind, new SpecificLevel()), 1, 1, -1) { }

		public SurpriseBoxEntry(SpawnKind spawnKind, int minCount, int maxCount, int spawnAreaId)
		{
			SpawnKind = spawnKind;
			MinCount = minCount;
			MaxCount = maxCount;
			SpawnAreaId = spawnAreaId;
		}

		/// <summary>
		/// MemberwiseClone also copies the obsolete Kind, MinLevel and MaxLevel values; only
		/// SpawnKind is replaced with Cloner.Clone's result.
		/// </summary>
		public SurpriseBoxEntry Clone()
		{
			var clone = (SurpriseBoxEntry)MemberwiseClone();
			clone.SpawnKind = Cloner.Clone(SpawnKind);

			return clone;
		}

		/// <summary>
		/// Compares SpawnKind through this instance's Equals, so this SpawnKind must not be null.
		/// The obsolete members play no part.
		/// </summary>
		public bool Equals(SurpriseBoxEntry other)
		{
			return other != null &&
				SpawnKind.Equals(other.SpawnKind) &&
				MinCount == other.MinCount &&
				MaxCount == other.MaxCount &&
				SpawnAreaId == other.SpawnAreaId;
		}

		public override bool Equals(object other)
		{
			return Equals(other as SurpriseBoxEntry);
		}

		/// <summary>
		/// Built from the same four values as Equals, so equal entries produce equal hashes.
		/// </summary>
		public override int GetHashCode()
		{
			return SpawnKind.GetHashCode() ^ MinCount ^ MaxCount ^ SpawnAreaId;
		}

		object ICloneable.Clone()
		{
			return Clone();
		}

		#region Yuzu Only

#pragma warning disable 0809

		[YuzuMember]
		[TangerineIgnore]
		[Obsolete("Use \"SpawnKind\" instead")]
		public string Kind { get; set; }

		[YuzuMember]
		[TangerineIgnore]
		[Obsolete("Use \"SpawnKind\" instead")]
		public int MinLevel { get; set; }

		[YuzuMember]
		[TangerineIgnore]
		[Obsolete("Use \"SpawnKind\" instead")]
		public int MaxLevel { get; set; }

		[YuzuMember]
		[TangerineTooltip(
			"Тип порождаемого элемента.\n\n" +
			"Type of the spawning element."
		)]
		public SpawnKind SpawnKind
		{
			get { return spawnKind; }
			[Obsolete("Yuzu only"), YuzuOnly]
			set { spawnKind = value; }
		}

		[YuzuMember]
		[TangerineTooltip(
			"Минимальное количество порождаемого элемента.\n\n" +
			"Minimal count of spawning element."
		)]
		public int MinCount
		{
			get { return minCount; }
			[Obsolete("Yuzu only"), YuzuOnly]
			set { minCount = value; }
		}

		[YuzuMember]
		[TangerineTooltip(
			"Максимальное количество порождаемого элемента.\n\n" +
			"Maximal count of spawning element."
		)]
		public int MaxCount
		{
			get { return maxCount; }
			[Obsolete("Yuzu only"), YuzuOnly]
			set { maxCount = value; }
		}

		[YuzuMember]
		[TangerineTooltip(
			"Идентификатор зоны в которую элемент будет порожден.\n\n" +
			"Spawn area id in which element will be spawned."
		)]
		public int SpawnAreaId
		{
			get { return spawnAreaId; }
			[Obsolete("Yuzu only"), YuzuOnly]
			set { spawnAreaId = value; }
		}

#pragma warning restore 0809

		#endregion
	}
}
