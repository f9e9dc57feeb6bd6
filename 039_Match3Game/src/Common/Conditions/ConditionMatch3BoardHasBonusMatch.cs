/*
 * Reports whether the context's PlayBoard has a match that would make the bonus named by
 * BonusKind. The answer is computed once in Subscribe and captured. onSubscribe fires onChanged so
 * the owner checks at once, and every later check returns that same value.
 */
using System;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Match3.Game.Common.Conditions
{
	[TangerineMenuPath("Match3/Board/")]
	[TangerineTooltip("Нужен для определения, если ли на доске нужный бонус(ItemKind).\n\nIt is needed to determine if the desired bonus(ItemKind) is on the board.")]
	public class ConditionMatch3BoardHasBonusMatch : AvailabilityConditionBase
	{
		[YuzuMember]
		[TangerineStaticProperty]
		public string BonusKind { get; [Obsolete("Yuzu Only")] set; }

		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			PlayBoard playBoard = contextSeeker?.FindContext<PlayBoard>();
			// Enum.Parse runs even when there is no board, so a null BonusKind or a name that is
			// not in ItemKind throws here.
			var itemKind = (ItemKind)Enum.Parse(typeof(ItemKind), BonusKind);
			bool result = playBoard?.FindMatchToMakeBonus(itemKind) ?? false;

			// No board event is hooked, so the captured result is never refreshed after Subscribe.
			new DelegatableNaiveConditionSubscription(out subscription,
				onSubscribe: untilSubscribed => onChanged(),
				onCheck: (out TimeSpan? time, out int? increment) =>
				{
					increment = null;
					time = null;
					return result;
				}).Start();
		}
	}
}
