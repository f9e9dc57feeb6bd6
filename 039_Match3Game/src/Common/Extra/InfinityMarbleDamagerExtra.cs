/*
 * Configures the InfinityMarbleDamager through the color damager base. Its defaults are level 1,
 * no looping and an empty color sequence.
 */
using System.Collections.Generic;
using Yuzu;
using Lime;

namespace Match3.Game.Common.Extra
{
	[TangerineTooltip(
	"Набор данных, используемый для создания механики InfinityMarbleDamager.\n\nA data set used to create a InfinityMarbleDamager mechanic.")]
	public class InfinityMarbleDamagerExtra : ColorDamagerMechanicExtra
	{
		public const string DefaultExtraId = "InfinityMarbleDamager";

		public InfinityMarbleDamagerExtra() : this(1)
		{
		}

		public InfinityMarbleDamagerExtra(int level)
			: this(level, false, new List<int>(0))
		{
		}

		/// <summary>
		/// No constructor here takes an id, so code-built instances always use DefaultExtraId, and
		/// blank ids are restored to it after loading.
		/// </summary>
		public InfinityMarbleDamagerExtra(int level, bool loopSequence, List<int> initialSequence)
			: base(DefaultExtraId, level, loopSequence, initialSequence)
		{
		}

		protected override void OnValidate() =>
			ValidateBaseExtra(DefaultExtraId);
	}
}
