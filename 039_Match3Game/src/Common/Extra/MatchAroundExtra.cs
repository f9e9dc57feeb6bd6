/*
 * Holds only an id and a level for the MatchAround mechanic. Its default id is the string
 * "QuadSlices", used by the shorter constructors and restored when a loaded id is blank.
 */
using Yuzu;
using Lime;

namespace Match3.Game.Common.Extra
{
	[TangerineTooltip("Набор данных, используемый для создания механики MatchAround.\n\nA data set used to create a MatchAround mechanic.")]
	public class MatchAroundExtra : MechanicExtra
	{
		public const string DefaultExtraId = "QuadSlices";

		public MatchAroundExtra() : this(1)
		{
		}

		public MatchAroundExtra(int level)
			: this(DefaultExtraId, level)
		{
		}

		public MatchAroundExtra(string extraId, int level)
			: base(extraId, level)
		{
		}

		protected override void OnValidate() =>
			ValidateBaseExtra(DefaultExtraId);
	}
}
