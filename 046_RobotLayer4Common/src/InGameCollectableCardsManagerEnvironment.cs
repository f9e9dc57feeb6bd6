/*
 * Exposes the quest manager's owned memories as the available in-game collectable card types. It
 * uses the quest manager's subscribe and unsubscribe calls as its change signal.
 */
using CyvaNex.Common.InGameCollectableCards;
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.Utils;
using Robot.Layer3.Common.QuestSystem;

namespace Robot.Layer4.Common
{
    public class InGameCollectableCardsManagerEnvironment : IInGameCollectableCardsManagerEnvironment
    {
        public SubscriptionHelper Changed { get; private set; }

        /// <summary>
        /// QuestManager.Instance is read here, so it must exist before this environment is
        /// constructed.
        /// </summary>
        public InGameCollectableCardsManagerEnvironment()
        {
            Changed = new LegacySubscriptionHelper(
                $"{nameof(InGameCollectableCardsManagerEnvironment)}",
                64,
                QuestManager.Instance.Subscribe,
                QuestManager.Instance.Unsubscribe );
        }

        IEnumerable<InGameCollectableCardType> IInGameCollectableCardsManagerEnvironment.GetAvailableInGameCollectableCardTypes()
        {
            return QuestManager.Instance.EnumerateOwnedMemories();
        }
    }
}
