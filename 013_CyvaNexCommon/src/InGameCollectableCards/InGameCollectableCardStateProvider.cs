/*
 * Gives the state name of the card found in the caller's context as a string, and updates when
 * that card's component changes. The result is the enum name of the manager's item state, such as
 * "Owned", or "Missing" when the manager has no item for the card id.
 */
using System;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.States;
using Cyvinix.Core1.Common.Utils;
using Lime;

namespace CyvaNex.Common.InGameCollectableCards
{
	[TangerineTooltip("Отдает состояние карточки, найденного в контексте StateProvider'а.\n\nProvide the state of the card found in the context of the StateProvider")]
	public class InGameCollectableCardStateProvider : IStateProvider
	{
		public void Subscribe(out IResultSubscription<string> subscription, Action onChanged, IContextSeeker contextSeeker)
		{
			var cardTypeComponent = contextSeeker?.FindContext<InGameCollectableCardTypeComponent>();
			// A null contextSeeker, or a context with no card type component, ends the call with a
			// null subscription and no updates.
			if (cardTypeComponent == null)
			{
				subscription = null;
				return;
			}

			// The value is read again on each change of the card type component. GetItem returns
			// null for a null or uncached RealCardId, and that becomes "Missing".
			new DelegatableNaiveResultSubscription<string>(out subscription,
				holder => { cardTypeComponent.Changed.Subscribe(ref holder.Subscription, null, onChanged); },
				()
					=> InGameCollectableCardsManager.Instance.GetItem(cardTypeComponent.RealCardId)?.State.ToString("G") ?? "Missing",
				holder => { holder.Subscription?.Unsubscribe(); }).Start();
		}
		
		/// <summary>
		/// Shows in the inspector every string Subscribe can return: each enum state name joined by
		/// commas, followed by "Missing".
		/// </summary>
		[TangerineInspect]
		[TangerineReadOnly]
		[TangerineStaticProperty]
		public string AvailableStates =>
			EnumExtensions.EnumToJoinString<InGameCollectableCardsManager.ItemState>(", ") + ", Missing";
	}
}
