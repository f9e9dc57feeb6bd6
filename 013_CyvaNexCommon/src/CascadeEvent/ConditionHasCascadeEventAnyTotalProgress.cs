/*
 * Passes when the global cascade event item shows any progress: a stage index above zero, a
 * current score, or an unconsumed score.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;

namespace CyvaNex.Common.CascadeEvent
{
	public class ConditionHasCascadeEventAnyTotalProgress : AvailabilityConditionBase
	{
		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			new DelegatableNaiveConditionSubscription(out subscription, delegate(NestedSubscriptionHolder holder)
			{
				CascadeEventManager.Instance?.Changed.Subscribe(ref holder.Subscription, null, onChanged);
			}, delegate(out TimeSpan? leftTime, out int? increment)
			{
				increment = null;
				leftTime = null;
				CascadeEventManager.Item item = CascadeEventManager.Instance?.GetItem(false, null);
				if (item == null)
				{
					return false;
				}
				int? currentStageIndex = item.CurrentStageIndex;
				// A null stage index reads as 0 and fails the first test. For example, stage 0
				// with both scores 0 gives false, while stage null with unconsumed score 5 gives
				// true.
				return (currentStageIndex.GetValueOrDefault() > 0 & currentStageIndex.HasValue) || item.CurrentScore > 0 || item.UnconsumedScore > 0;
			}, delegate(NestedSubscriptionHolder holder)
			{
				holder.Subscription?.Unsubscribe();
			}).Start();
		}
	}
}
