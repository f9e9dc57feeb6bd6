/*
 * Supplies prelevel boosters as an entity list. Each enumeration asks
 * Match3PrelevelBoosterTypesManager for the booster types and maps each type to the player
 * inventory's item for it. Change notifications come from a helper wired to PlayerInventory's
 * Subscribe and Unsubscribe.
 */
using Robot.Layer3.Common.Match3Game;
using Cyvinix.Core1.Common.EntitiesLists;
using Cyvinix.Core1.Common.Utils;
using Lime;
using System.Collections.Generic;
using System.Linq;

namespace Robot.Layer3.Common.Player
{
    public class Match3PrelevelBoosterEntitiesListProvider : IEntitiesListProvider
    {
        private readonly SubscriptionHelper changed;

        public Match3PrelevelBoosterEntitiesListProvider()
        {
            changed = new LegacySubscriptionHelper(nameof(Match3PrelevelBoosterEntitiesListProvider), 50,
                PlayerInventory.Instance.Subscribe, PlayerInventory.Instance.Unsubscribe);
        }

        SubscriptionHelper IEntitiesListProvider.Changed => changed;

        IEnumerable<IListEntity> IEntitiesListProvider.EnumerateEntities()
        {
            // Select is deferred, so the inventory is read each time the result is iterated, not
            // when EnumerateEntities is called.
            return Match3PrelevelBoosterTypesManager.Instance.GetPrelevelBoosterTypes()
                .Select(prelevelBoosterType => PlayerInventory.Instance.GetPrelevelBoosterItem(prelevelBoosterType));
        }
    }
}
