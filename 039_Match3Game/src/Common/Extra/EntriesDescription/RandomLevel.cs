/*
 * A level description that picks a random level between MinLevel and MaxLevel on its first
 * GetLevel call and caches it. Every later call on the same instance returns that same level. The
 * default constructor sets the range to 1..1.
 */
using System;
using Lime;
using Yuzu;

namespace Match3.Game.Common.Extra.EntriesDescription
{
	public sealed class RandomLevel : ILevelDescription
	{
		/// <summary>
		/// The cache is empty until the first GetLevel call. It has no YuzuMember attribute, so it
		/// is not serialized and a freshly read instance rolls again.
		/// </summary>
		private int? level;
		private int minLevel;
		private int maxLevel;

		[YuzuMember]
		[TangerineTooltip("Минимальный уровень элемента.\n\nA minimal level of the kind.")]
		public int MinLevel
		{
			get => minLevel;
			[Obsolete("Yuzu only")]
			set => minLevel = value;
		}

		[YuzuMember]
		[TangerineTooltip("Максимальный уровень элемента.\n\nA maximal level of the kind.")]
		public int MaxLevel
		{
			get => maxLevel;
			[Obsolete("Yuzu only")]
			set => maxLevel = value;
		}

		public RandomLevel() : this(1, 1) { }

		public RandomLevel(int minLevel, int maxLevel)
		{
			MinLevel = minLevel;
			MaxLevel = maxLevel;
		}

		public int GetLevel()
		{
			if (level.HasValue) return level.Value;
			// The assignment stores the roll and returns it in one step. With a range of 1..1 the
			// result is always 1.
			return (level = Mathf.RandomInt(MinLevel, MaxLevel)).Value;
		}
	}
}
