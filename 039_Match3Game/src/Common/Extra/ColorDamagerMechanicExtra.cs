/*
 * Shared base for damager mechanics driven by a sequence of color indices. It adds LoopSequence
 * and InitialSequence to the id and level, and subclasses pass all four values through the
 * protected constructor.
 */
using System.Collections.Generic;
using Yuzu;
using Lime;

namespace Match3.Game.Common.Extra
{
	[TangerineTooltip(
		"Набор данных, используемый для создания механик типа ColorDamager.\n\nA data set used to create mechanics of ColorDamager type.")]
	public abstract class ColorDamagerMechanicExtra : MechanicExtra
	{
		protected ColorDamagerMechanicExtra(
			string extraId, int level, bool loopSequence, List<int> initialSequence)
			: base(extraId, level)
		{
			LoopSequence = loopSequence;
			// A null sequence becomes an empty list, so readers never see null. A non-null list is
			// kept as the same instance the caller passed, not a copy.
			InitialSequence = initialSequence ?? new List<int>(0);
		}

		[YuzuMember]
		[TangerineTooltip("Во включенном положении последовательность цветов будет повторяться." +
			"\n\nWhen enables, the color sequence will be repeated.")]
		public bool LoopSequence { get; [System.Obsolete("Yuzu only")]set; }

		[YuzuMember]
		[TangerineTooltip("Последовательность цветов, используемая для нанесения урона." +
			"\n\nColor sequence is used for deal damage.")]
		public List<int> InitialSequence { get; [System.Obsolete("Yuzu only")]set; }
	}
}
