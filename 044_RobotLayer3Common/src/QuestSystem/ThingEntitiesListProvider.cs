/*
 * Exposes the things QuestManager reports as owned as list entities. Changed is wired to
 * QuestManager's own Subscribe and Unsubscribe, so list consumers hear of each change QuestManager
 * reports.
 */
using System.Collections.Generic;
using Cyvinix.Core1.Common.EntitiesLists;
using Cyvinix.Core1.Common.Utils;

namespace Robot.Layer3.Common.QuestSystem
{
    public class ThingEntitiesListProvider : IEntitiesListProvider
    {
        public SubscriptionHelper Changed { get; }

        public ThingEntitiesListProvider()
        {
            Changed = new LegacySubscriptionHelper(
                "QuestEntitiesListProvider",
                64,
                QuestManager.Instance.Subscribe,
                QuestManager.Instance.Unsubscribe
            );
        }

        public IEnumerable<IListEntity> EnumerateEntities()
        {
            return QuestManager.Instance.EnumerateOwnedThings();
        }
    }
}
