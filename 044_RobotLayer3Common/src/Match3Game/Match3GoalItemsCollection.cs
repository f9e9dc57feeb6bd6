/*
 * Wraps a list of goal items and hands out a read-only view of it. Match3LevelInfo caches one
 * instance for each raw level info, and the goals list provider enumerates its items as list
 * entities.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.EntitiesLists;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Yuzu;
using Lime;
using Match3.Game;
using Yuzu;

namespace Robot.Layer3.Common.Match3Game
{
	public class Match3GoalItemsCollection
	{
		private readonly List<Match3GoalItem> items;

		public Match3GoalItemsCollection(List<Match3GoalItem> items)
		{
			this.items = items;
		}

		public ReadOnlyCollection<Match3GoalItem> GetItems()
		{
			return items.AsReadOnly();
		}
	}
}
