/*
 * Declares contracts for checking, explaining and spending conditions. IConditionsSubscription
 * covers a group: its Check overloads report whether it passes, optionally with remaining time and
 * an increment; its failed members can be listed, shown on a node or dumped as debug text;
 * TrySpend consumes their cost through a ReplenishmentContext. IConditionSubscription is the
 * single-condition counterpart and is also an ISubscription.
 */
using System;
using System.Collections.Generic;

using Cyvinix.Core1.Common.Utils;

using Lime;

namespace Cyvinix.Core1.Common.Conditions
{
	public enum ComparisonFunc
	{
		Less,
		LessOrEqual,
		Equals,
		NotEquals,
		Greater,
		GreaterOrEquals
	}
	public delegate bool OnCheckDelegate(out System.TimeSpan? leftTime, out int? increment);

	public interface IConditionsSubscription
	{
		bool IsSubscribed { get; }
		bool Check(out System.TimeSpan? leftTime, out int? increment);
		bool Check(out System.TimeSpan? leftTime);
		bool Check(out int? increment);
		bool Check();
		IEnumerable<IConditionSubscription> GetFailedConditions();
		IConditionSubscription GetAnyFailedCondition();
		void ShowInfoOfAllFailed(Node skinnedNode);
		void ShowInfoOfAnyFailed(Node skinnedNode);
		void ShowFullInfoOfFirst(Node skinnedNode);
		string BuildFailedConditionsToDebugInfo();
		void Unsubscribe();
		bool TrySpend(ReplenishmentContext replenishmentContext);
		Dictionary<string, object> GetCostInfoJson();
		int GetValueness();
	}

	public interface IConditionSubscription : ISubscription
	{
		bool Check(out System.TimeSpan? leftTime, out int? increment);
		void ShowInfo(Node skinnedNode);
		bool TrySpend(ReplenishmentContext replenishmentContext);
		Dictionary<string, object> GetCostInfoJson();
		int GetValueness();
	}
}
