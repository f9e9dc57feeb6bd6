/*
 * Tells whether at least one card in a given cards list is in a chosen state. The condition
 * subscribes to the card manager's Changed event and evaluates again each time it fires. The check
 * walks the manager's sorted owned items for CardsListId and compares each State with
 * TriggerState. Those items only ever hold Owned or Opened, so a TriggerState of Unavailable finds
 * no match.
 */
using System;
using System.Linq;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace CyvaNex.Common.InGameCollectableCards
{
	[TangerineMenuPath("InGameCollectableCards/")]
	[TangerineTooltip("Нужен для проверки определенного списка карточек игрока,\n" +
		"чтобы узнать есть ли хоть у одной карточки состояние,\nсовпадающее с заданным.\n" +
		"Required to check a certain list of player cards\nto find out if at least one card has a state that\nmatches the given one.")]
	public class ConditionInGameCollectableCardsHaveState : AvailabilityConditionBase
	{
		private InGameCollectableCardsManager.ItemState triggerState;
		private string cardsListId;

		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			// The three lambdas hook into the manager, compute the current result, and unhook.
			// Start begins this cycle.
			new DelegatableNaiveConditionSubscription(out subscription, holder =>
			{
				InGameCollectableCardsManager.Instance.Changed.Subscribe(
					ref holder.Subscription,
					null,
					onChanged);
			}, (out TimeSpan? leftTime, out int? increment) =>
			{
				// There is no timer or counter in this condition, so both out values stay null.
				increment = null;
				leftTime = null;
				// If CardsListId is null or names no cached list, the sequence is empty and Any
				// returns false.
				return InGameCollectableCardsManager.Instance.EnumerateSortedOwnedInGameCollectableCardItemsByListId(CardsListId)
					.Any(t => t.State == TriggerState);
			}, holder => { holder.Subscription.Unsubscribe(); }).Start();
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Искомое состояние хоть одной карточки.\n\nThe desired state of at least one card.")]
		public InGameCollectableCardsManager.ItemState TriggerState
		{
			[Obsolete("Yuzu Only")]
			set => triggerState = value;
			get => triggerState;
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Id списка карт, воспоминания - \"Memory\".\n\nId of the list. \"Memory\" is for memories.")]
		public string CardsListId
		{
			[Obsolete("Yuzu Only")]
			set => cardsListId = value;
			get => cardsListId;
		}
	}
}
