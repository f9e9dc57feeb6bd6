/*
 * Two entity-list providers backed by QuestManager: one lists reward items and the other lists
 * active quests. Each builds its Changed helper from QuestManager's Subscribe and Unsubscribe, so
 * any quest manager notification signals the list to refresh. Both pass the same name string and
 * 64 to the helper.
 */
using Cyvinix.Core1.Common.EntitiesLists;
using Cyvinix.Core1.Common.Utils;
using System.Collections.Generic;

namespace Robot.Layer3.Common.QuestSystem
{
    public class QuestDayRewardsEntitiesListProvider : IEntitiesListProvider
    {
        public SubscriptionHelper Changed { get; }

        public QuestDayRewardsEntitiesListProvider()
        {
            Changed = new LegacySubscriptionHelper(
                "QuestEntitiesListProvider", 64,
                QuestManager.Instance.Subscribe,
                QuestManager.Instance.Unsubscribe);
        }

        /// <summary>
        /// Enumerated again on each call, so it reflects the manager's current reward items.
        /// </summary>
        public IEnumerable<IListEntity> EnumerateEntities() => QuestManager.Instance.EnumerateRewardItems();
    }

    public class QuestEntitiesListProvider : IEntitiesListProvider
    {
        public SubscriptionHelper Changed { get; }

        public QuestEntitiesListProvider()
        {
            Changed = new LegacySubscriptionHelper(
                "QuestEntitiesListProvider", 64,
                QuestManager.Instance.Subscribe,
                QuestManager.Instance.Unsubscribe);
        }

        public IEnumerable<IListEntity> EnumerateEntities() => QuestManager.Instance.EnumerateActiveQuests();
    }
}
