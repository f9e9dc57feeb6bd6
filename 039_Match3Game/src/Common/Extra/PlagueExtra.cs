/*
 * Holds only an id and a level for the Plague mechanic. It defaults to level 1 and id "Plague",
 * and a blank id is reset to "Plague" after loading.
 */
using Yuzu;
using Lime;

namespace Match3.Game.Common.Extra
{
	[TangerineTooltip("Набор данных, используемый для создания механики Plague.\n\nA data set used to create a Plague mechanic.")]
	public class PlagueExtra : MechanicExtra
	{
		public const string DefaultExtraId = "Plague";

		public PlagueExtra() : this(1)
		{
		}

		public PlagueExtra(int level)
			: this(DefaultExtraId, level)
		{
		}

		public PlagueExtra(string extraId, int level)
			: base(extraId, level)
		{
		}

		protected override void OnValidate() => ValidateBaseExtra(DefaultExtraId);
	}
}
