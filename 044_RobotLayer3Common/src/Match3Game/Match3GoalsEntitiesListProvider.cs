/*
 * Supplies the goals of the current match-3 level to an entities list. Change notifications are
 * relayed by subscribing to Match3Manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.EntitiesLists;
using Cyvinix.Core1.Common.Utils;
using Lime;

namespace Robot.Layer3.Common.Match3Game
{
	[TangerineTooltip("Провайдер списка голов текущего уровня Матч3.\n\nProvider of the list of goals of the current level Match3.")]
	public class Match3GoalsEntitiesListProvider : IEntitiesListProvider
	{
		private readonly SubscriptionHelper changed;

		SubscriptionHelper IEntitiesListProvider.Changed => changed;

		public Match3GoalsEntitiesListProvider()
		{
			// Match3Manager.Instance must exist when this provider is constructed, because its
			// Subscribe and Unsubscribe are bound here.
			changed = new LegacySubscriptionHelper(nameof(Match3GoalsEntitiesListProvider), 64, Match3Manager.Instance.Subscribe, Match3Manager.Instance.Unsubscribe);
		}

		IEnumerable<IListEntity> IEntitiesListProvider.EnumerateEntities()
		{
			// With no current level, the list is empty. The read-only collection of goal items
			// enumerates directly as list entities.
			return Match3Manager.Instance.CurrentLevel?.LevelInfo.Goals.GetItems() ?? Enumerable.Empty<IListEntity>();
		}
	}
}
