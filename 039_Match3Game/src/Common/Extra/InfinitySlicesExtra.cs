/*
 * Holds only an id and a level for the InfinitySlices mechanic. The level-only constructor calls
 * the base directly with "InfinitySlices", giving the same result as chaining through the
 * two-argument form.
 */
using Yuzu;
using Lime;

namespace Match3.Game.Common.Extra
{
	[TangerineTooltip("Набор данных, используемый для создания механики InfinitySlices.\n\nA data set used to create a InfinitySlices mechanic.")]
	public class InfinitySlicesExtra : MechanicExtra
	{
		public const string DefaultExtraId = "InfinitySlices";

		public InfinitySlicesExtra() : this(1)
		{
		}

		public InfinitySlicesExtra(int level)
			: base(DefaultExtraId, level)
		{
		}

		public InfinitySlicesExtra(string extraId, int level)
			: base(extraId, level)
		{
		}

		protected override void OnValidate() =>
			ValidateBaseExtra(DefaultExtraId);
	}
}
