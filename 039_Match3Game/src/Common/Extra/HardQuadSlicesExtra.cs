/*
 * Holds only an id and a level for the HardQuadSlices mechanic. The shorter constructors default
 * to level 1 and id "HardQuadSlices", which validation also restores when a loaded id is blank.
 */
using Yuzu;
using Lime;

namespace Match3.Game.Common.Extra
{
	[TangerineTooltip("Набор данных, используемый для создания механики HardQuadSlices.\n\nA data set used to create a HardQuadSlices mechanic.")]
	public class HardQuadSlicesExtra : MechanicExtra
	{
		public const string DefaultExtraId = "HardQuadSlices";

		public HardQuadSlicesExtra() : this(1)
		{
		}

		public HardQuadSlicesExtra(int level)
			: this(DefaultExtraId, level)
		{
		}

		public HardQuadSlicesExtra(string extraId, int level)
			: base(extraId, level)
		{
		}

		protected override void OnValidate() =>
			ValidateBaseExtra(DefaultExtraId);
	}
}
