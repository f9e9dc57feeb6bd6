/*
 * A level description that returns the fixed level it was built or read with. The default is 1,
 * the same value SpawnKind.GetLevel falls back to.
 */
using System;
using Lime;
using Yuzu;

namespace Match3.Game.Common.Extra.EntriesDescription
{
	public sealed class SpecificLevel : ILevelDescription
	{
		private int level;

		[YuzuMember]
		[TangerineTooltip("Уровень элемента.\n\nA level of the kind.")]
		public int Level
		{
			get => level;
			[Obsolete("Yuzu only")]
			set => level = value;
		}

		public SpecificLevel() : this(1) { }

		public SpecificLevel(int level)
		{
			Level = level;
		}

		public int GetLevel()
		{
			return Level;
		}
	}
}
