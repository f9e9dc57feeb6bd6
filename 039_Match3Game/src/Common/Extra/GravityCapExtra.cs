/*
 * Carries only an id and a level for the GravityCap mechanic. Constructors default to level 1 and
 * id "GravityCap", and validation restores that id when it is blank after loading.
 */
using Yuzu;
using Lime;

namespace Match3.Game.Common.Extra
{
	[TangerineTooltip("Набор данных, используемый для создания механики GravityCap.\n\nA data set used to create a GravityCap mechanic.")]
	public class GravityCapExtra : MechanicExtra
	{
		public const string DefaultExtraId = "GravityCap";

		public GravityCapExtra() : this(1)
		{
		}

		public GravityCapExtra(int level)
			: this(DefaultExtraId, level)
		{
		}

		public GravityCapExtra(string extraId, int level)
			: base(extraId, level)
		{
		}

		protected override void OnValidate() =>
			ValidateBaseExtra(DefaultExtraId);
	}
}
