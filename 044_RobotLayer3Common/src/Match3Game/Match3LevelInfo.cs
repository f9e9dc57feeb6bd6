/*
 * Level wrapper that gets its raw level info either from a fixed instance or from a factory. It
 * builds the goal items for each raw instance and caches them in a ConditionalWeakTable keyed by
 * that instance. Because of the weak table, the cached goals live only as long as the raw object.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Match3.Game;

namespace Robot.Layer3.Common.Match3Game
{
	public class Match3LevelInfo
	{
		/// <summary>
		/// Only the second constructor sets this field. After ResetContent it is null, and the
		/// factory is used instead.
		/// </summary>
		private LevelInfo rawLevelInfo;
		private Func<LevelInfo> rawLevelInfoCacheFactory;

		private readonly ConditionalWeakTable<LevelInfo, Match3GoalItemsCollection> goals = new ConditionalWeakTable<LevelInfo, Match3GoalItemsCollection>();

		public Match3GoalItemsCollection Goals {
			get {
				var currentRawLevelInfo = EnsureRawLevelInfo();

				// The cache is keyed by the raw instance. A factory that returns a new instance
				// causes the goals to be rebuilt for it.
				if (goals.TryGetValue(currentRawLevelInfo, out var goalItemCollection))
				{
					return goalItemCollection;
				}

				var maximumGoalCount = Match3GlobalEnvironment.Instance.Config.MaximumGoalCount;

				// The goal count is capped by the config's MaximumGoalCount. GetGoalType throws on
				// an unknown type, so Match3GoalTypeManager must already be activated.
				var result = BoardGoal.GetGoals(currentRawLevelInfo, maximumGoalCount).Select(boardGoal => new Match3GoalItem(boardGoal.Target, Match3GoalTypeManager.Instance.GetGoalType(boardGoal.Type), boardGoal.Skinner)).ToList();

				goalItemCollection = new Match3GoalItemsCollection(result);
				goals.Add(currentRawLevelInfo, goalItemCollection);

				return goalItemCollection;
			}
		}

		public Match3LevelInfo(Func<LevelInfo> rawLevelInfoCacheFactory)
		{
			ResetContent(rawLevelInfoCacheFactory);
		}

		public Match3LevelInfo(LevelInfo rawLevelInfo, Match3GoalItemsCollection goals)
		{
			// Clears the factory. The fixed raw info set just after this takes priority in
			// EnsureRawLevelInfo.
			ResetContent(null);

			this.rawLevelInfo = rawLevelInfo;
			// ConditionalWeakTable.Add throws on an existing key, so any previous entry is removed
			// first.
			this.goals.Remove(rawLevelInfo);
			this.goals.Add(rawLevelInfo, goals);
		}

		public void ResetContent(Func<LevelInfo> rawLevelInfoCacheFactory)
		{
			this.rawLevelInfoCacheFactory = rawLevelInfoCacheFactory;
			rawLevelInfo = null;
		}

		public LevelInfo EnsureRawLevelInfo()
		{
			// The factory result is not stored, so while rawLevelInfo is null the factory runs on
			// every call.
			return rawLevelInfo ?? rawLevelInfoCacheFactory();
		}

		public Guid GetStatisticsKey()
		{
			return EnsureRawLevelInfo().StatisticsKey;
		}

		public string GetLevelHash()
		{
			return EnsureRawLevelInfo().Hash;
		}
	}
}
