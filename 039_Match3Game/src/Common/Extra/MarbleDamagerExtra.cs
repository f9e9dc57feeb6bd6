/*
 * Configures the MarbleDamager through the color damager base. Its defaults are level 1, no
 * looping and an empty color sequence.
 */
using System.Collections.Generic;
using Yuzu;
using Lime;

namespace Match3.Game.Common.Extra
{
	[TangerineTooltip(
		"Набор данных, используемый для создания механики MarbleDamager.\n\nA data set used to create a MarbleDamager mechanic.")]
	public class MarbleDamagerExtra : ColorDamagerMechanicExtra
	{
		public const string DefaultExtraId = "MarbleDamager";

		public MarbleDamagerExtra() : this(1)
		{
		}

		public MarbleDamagerExtra(int level)
			: this(level, false, new List<int>(0))
		{
		}

		/// <summary>
		/// No constructor here takes an id, so code-built instances always use DefaultExtraId.
		/// </summary>
		public MarbleDamagerExtra(
			int level, bool loopSequence, List<int> initialSequence)
			: base(DefaultExtraId, level, loopSequence, initialSequence)
		{
		}

		protected override void OnValidate() =>
			ValidateBaseExtra(DefaultExtraId);
	}
}
