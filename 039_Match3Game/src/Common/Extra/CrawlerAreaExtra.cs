/*
 * Carries only an id and a level for the CrawlerArea mechanic. Constructors default to level 1 and
 * id "CrawlerArea", and validation restores that id when it is blank after loading.
 */
using Yuzu;
using Lime;

namespace Match3.Game.Common.Extra
{
	[TangerineTooltip("Набор данных, используемый для создания механики CrawlerArea.\n\nA data set used to create a CrawlerArea mechanic.")]
	public class CrawlerAreaExtra : MechanicExtra
	{
		public const string DefaultExtraId = "CrawlerArea";

		public CrawlerAreaExtra() : this(1)
		{
		}

		public CrawlerAreaExtra(int level)
			: this(DefaultExtraId, level)
		{
		}

		public CrawlerAreaExtra(string extraId, int level)
			: base(extraId, level)
		{
		}

		protected override void OnValidate() =>
			ValidateBaseExtra(DefaultExtraId);
	}
}
