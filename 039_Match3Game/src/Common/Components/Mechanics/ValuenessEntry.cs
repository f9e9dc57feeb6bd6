using System;
using Lime;
using Yuzu;

namespace Match3.Game.Common.Components.Mechanics
{
	/// <summary>
	/// Pairs a piece level with the value of breaking that level. Nothing here enforces unique or
	/// ordered levels.
	/// </summary>
	public class ValuenessEntry
	{
		/// <summary>
		/// Уровень механики.
		/// Mechanic level.
		/// </summary>
		[YuzuMember]
		[TangerineTooltip("Уровень механики.\n\nMechanic level.")]
		public int Level { get; [Obsolete("Yuzu Only")] set; }

		/// <summary>
		/// Ценность уничтожения уровня.
		/// Valueness of break of this level.
		/// </summary>
		[YuzuMember]
		[TangerineTooltip("Ценность уничтожения уровня.\n\nValueness of break of this level.")]
		public int Value { get; [Obsolete("Yuzu Only")] set; }
	}
}
