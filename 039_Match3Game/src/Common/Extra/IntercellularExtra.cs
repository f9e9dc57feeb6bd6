/*
 * Base for extras that sit between cells, placed by an Anchor direction.
 */
using Lime;
using Yuzu;

namespace Match3.Game.Common.Extra
{
	public abstract class IntercellularExtra : MechanicExtra
	{
		public bool IsNormalized => IsAnchorNormalized(Anchor);

		protected IntercellularExtra(string extraId, int level) : base(extraId, level)
		{
		}

		/// <summary>
		/// Only Left and Up count as normalized; Right, Down and Undefined all return false.
		/// </summary>
		public static bool IsAnchorNormalized(Direction anchor) =>
			anchor == Direction.Left || anchor == Direction.Up;

		[YuzuRequired]
		[TangerineIgnore]
		public Direction Anchor { get; [System.Obsolete("Yuzu only")]set; }
	}
}
