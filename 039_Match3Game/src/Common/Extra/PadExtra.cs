/*
 * Holds only an id and a level for the Pad mechanic. Its default level is 2, not 1, and a blank id
 * resets to "Pad" after loading.
 */
using Yuzu;
using Lime;

namespace Match3.Game.Common.Extra
{
	[TangerineTooltip("Набор данных, используемый для создания механики Pad.\n\nA data set used to create a Pad mechanic.")]
	public class PadExtra : MechanicExtra
	{
		public const string DefaultExtraId = "Pad";

		public PadExtra() : this(2)
		{
		}

		public PadExtra(int level)
			: this(DefaultExtraId, level)
		{
		}

		public PadExtra(string extraId, int level)
			: base(extraId, level)
		{
		}

		protected override void OnValidate() => ValidateBaseExtra(DefaultExtraId);
	}
}
