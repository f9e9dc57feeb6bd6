/*
 * Holds only an id and a level for the HardBrick mechanic. It defaults to level 1 and id
 * "HardBrick", and a blank id is reset to that default after loading.
 */
using Yuzu;
using Lime;

namespace Match3.Game.Common.Extra
{
	[TangerineTooltip("Набор данных, используемый для создания механики HardBrick.\n\nA data set used to create a HardBrick mechanic.")]
	public class HardBrickExtra : MechanicExtra
	{
		public const string DefaultExtraId = "HardBrick";

		public HardBrickExtra() : this(1)
		{
		}

		public HardBrickExtra(int level)
			: this(DefaultExtraId, level)
		{
		}

		public HardBrickExtra(string extraId, int level)
			: base(extraId, level)
		{
		}

		protected override void OnValidate() => ValidateBaseExtra(DefaultExtraId);
	}
}
