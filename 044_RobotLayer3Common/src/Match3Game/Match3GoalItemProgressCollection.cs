/*
 * Wraps a list of goal progress snapshots and hands out a read-only view of it. The list is kept
 * by reference, so later changes the creator makes to it appear through GetItems.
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
	public class Match3GoalItemProgressCollection
	{
		private readonly List<Match3GoalItemProgress> items;

		public Match3GoalItemProgressCollection(List<Match3GoalItemProgress> items)
		{
			this.items = items;
		}

		public ReadOnlyCollection<Match3GoalItemProgress> GetItems()
		{
			return items.AsReadOnly();
		}
	}
}
