/*
 * Supplies the available in-game collectable card types and a Changed subscription.
 */
using Cyvinix.Core1.Common.Utils;
using System.Collections.Generic;
using Yuzu;

namespace CyvaNex.Common.InGameCollectableCards
{
	public interface IInGameCollectableCardsManagerEnvironment
	{
		SubscriptionHelper Changed { get; }

		IEnumerable<InGameCollectableCardType> GetAvailableInGameCollectableCardTypes ();
	}
}
