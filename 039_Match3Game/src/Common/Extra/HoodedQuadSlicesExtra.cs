/*
 * Holds only an id and a level for the HoodedQuadSlices mechanic. The shorter constructors default
 * to level 1 and id "HoodedQuadSlices", which validation also restores when a loaded id is blank.
 */
using Yuzu;
using Lime;

namespace Match3.Game.Common.Extra
{
	[TangerineTooltip("Набор данных, используемый для создания механики HoodedQuadSlices.\n\nA data set used to create a HoodedQuadSlices mechanic.")]
	public class HoodedQuadSlicesExtra : MechanicExtra
	{
		public const string DefaultExtraId = "HoodedQuadSlices";

		public HoodedQuadSlicesExtra() : this(1)
		{
		}

		public HoodedQuadSlicesExtra(int level)
			: this(DefaultExtraId, level)
		{
		}

		public HoodedQuadSlicesExtra(string extraId, int level)
			: base(extraId, level)
		{
		}

		protected override void OnValidate() =>
			ValidateBaseExtra(DefaultExtraId);
	}
}
