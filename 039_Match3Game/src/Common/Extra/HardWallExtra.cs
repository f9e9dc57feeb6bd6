/*
 * Describes a HardWall as an intercellular extra whose Anchor direction is set by every
 * constructor. Level defaults to 1 and Anchor to Direction.Undefined.
 */
using Yuzu;
using Lime;

namespace Match3.Game.Common.Extra
{
	[TangerineTooltip("Набор данных, используемый для создания механики HardWall.\n\nA data set used to create a HardWall mechanic.")]
	public class HardWallExtra : IntercellularExtra
	{
		public const string DefaultExtraId = "HardWall";

		/// <summary>
		/// With Anchor left as Undefined, IsNormalized reports false until Left or Up is set.
		/// </summary>
		public HardWallExtra() : this(Direction.Undefined)
		{
		}

		public HardWallExtra(Direction anchor) : this(1, anchor)
		{
		}

		public HardWallExtra(int level, Direction anchor) : this(DefaultExtraId, level, anchor)
		{
		}

		public HardWallExtra(string extraId, int level, Direction anchor) : base(extraId, level)
		{
			Anchor = anchor;
		}

		protected override void OnValidate() => ValidateBaseExtra(DefaultExtraId);
	}
}
