/*
 * Condition subscription that, while subscribed, re-evaluates onCheck from a task on root's task
 * list and calls onChanged only when the result differs from the cached one. Between checks it
 * waits for the time left reported by onCheck, otherwise for the time from onGetWaitTime,
 * otherwise it checks on every step. The change signal handed to onSubscribe cuts the wait short.
 * The remaining hooks forward to optional delegates, with base or neutral fallbacks.
 */
using System;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Time;
using Cyvinix.Core1.Common.Utils;
using Lime;

namespace Cyvinix.Core1.Common.Conditions
{
	public class ScheduledConditionSubscription : NaiveConditionSubscription
	{
		private readonly Action<NestedSubscriptionHolder, Action> onSubscribe;
		private readonly Action<NestedSubscriptionHolder, Action> onUnsubscribe;
		private readonly OnCheckDelegate onCheck;
		private readonly Action<Node> onShowInfo;
		private readonly Action onChanged;
		private readonly Node root;
		private readonly Func<double?> onGetWaitTime;

		private Func<Node> onCreateInfoNode;
		/// <summary>
		/// Null until the first subscribe; it holds the last result the routine has reported.
		/// </summary>
		private bool? cachedValue;
		private Task scheduledRoutine;
		private bool hasChanges;
		private readonly Func<ReplenishmentContext, bool> onTrySpend;
		private readonly Func<System.Collections.Generic.Dictionary<string, object>> onGetCostInfoJson;
		private readonly Func<int> onGetValueness;

		public ScheduledConditionSubscription(
			out IConditionSubscription conditionSubscription,
			Node root,
			Action onChanged,
			OnCheckDelegate onCheck,
			Action<Node> onShowInfo = null,
			Func<double?> onGetWaitTime = null,
			Action<NestedSubscriptionHolder, Action> onSubscribe = null,
			Action<NestedSubscriptionHolder, Action> onUnsubscribe = null,
			Func<ReplenishmentContext, bool> onTrySpend = null,
			Func<System.Collections.Generic.Dictionary<string, object>> onGetCostInfoJson = null,
			Func<int> onGetValueness = null)
			: base(out conditionSubscription)
		{
			conditionSubscription = this;
			this.root = root;
			this.onCheck = onCheck;
			this.onShowInfo = onShowInfo;
			this.onGetWaitTime = onGetWaitTime;
			this.onChanged = onChanged;
			this.onSubscribe = onSubscribe;
			this.onUnsubscribe = onUnsubscribe;
			this.onTrySpend = onTrySpend;
			this.onGetCostInfoJson = onGetCostInfoJson;
			this.onGetValueness = onGetValueness;
		}

		public void SetupShowInfoDelegates(Func<Node> onCreateInfoNode)
		{
			if (this.onCreateInfoNode != null)
				throw new InvalidOperationException("ShowInfoDelegates already setuped");
			this.onCreateInfoNode = onCreateInfoNode;
		}

		protected override void OnShowInfo(Node skinnedNode)
		{
			if (onShowInfo != null)
				onShowInfo.Invoke(skinnedNode);
			else
				base.OnShowInfo(skinnedNode);
		}

		protected override Node OnCreateInfoNode()
		{
			if (onCreateInfoNode != null)
				return onCreateInfoNode.Invoke();
			return base.OnCreateInfoNode();
		}

		protected override bool OnCheck(out TimeSpan? leftTime, out int? increment)
		{
			leftTime = null;
			increment = null;
			return onCheck.Invoke(out leftTime, out increment);
		}

		protected override void OnSubscribe(NestedSubscriptionHolder nestedSubscriptionHolder)
		{
			// cachedValue is primed here, so the routine's first check fires onChanged only if the
			// value has moved since subscribing.
			scheduledRoutine = new Task(CheckingRoutine(), null);
			root.Tasks.Add(scheduledRoutine);
			cachedValue = Check(out _, out _);
			// The subscriber receives OnChangesAppeared to call when its source changes, and the
			// same delegate is passed on unsubscribe so it can be detached.
			onSubscribe?.Invoke(nestedSubscriptionHolder, OnChangesAppeared);
		}

		protected override void OnUnsubscribe(NestedSubscriptionHolder nestedSubscriptionHolder)
		{
			// Removing the task stops the checks; cachedValue is kept until the next subscribe
			// replaces it.
			root.Tasks.Remove(scheduledRoutine);
			onUnsubscribe?.Invoke(nestedSubscriptionHolder, OnChangesAppeared);
		}

		private void OnChangesAppeared()
		{
			hasChanges = true;
		}

		protected override bool OnTrySpend(ReplenishmentContext replenishmentContext)
		{
			if (onTrySpend == null)
				return true;
			return onTrySpend.Invoke(replenishmentContext);
		}

		protected override System.Collections.Generic.Dictionary<string, object> OnGetCostInfoJson()
		{
			return onGetCostInfoJson?.Invoke() ?? new System.Collections.Generic.Dictionary<string, object>();
		}

		protected override int OnGetValueness()
		{
			return onGetValueness?.Invoke() ?? 0;
		}

		private System.Collections.Generic.IEnumerator<object> CheckingRoutine()
		{
			var suppressingTilTime = 0.0;
			while (true)
			{
				// Skips this step while inside the wait window unless a change was flagged;
				// because suppressingTilTime starts at 0, the first step always checks.
				if (suppressingTilTime > 0 
					&& TimeManager.Instance.SessionRealTime < suppressingTilTime
					&& !hasChanges)
				{
					yield return null;
					continue;
				}
				// Cleared before Check, so a change flagged during the check forces another check
				// on the next step.
				hasChanges = false;
				bool value = Check(out var leftTime, out _);
				if (!cachedValue.HasValue || cachedValue.Value != value)
				{
					cachedValue = value;
					onChanged?.Invoke();
				}
				// Example: a leftTime of 2.5 s waits 2.5 s; with no leftTime and onGetWaitTime
				// returning 10 it waits 10 s; with neither, the wait is 0 and the next step checks
				// again.
				var waitTime = (leftTime?.TotalSeconds ?? onGetWaitTime?.Invoke()).GetValueOrDefault();
				suppressingTilTime = TimeManager.Instance.SessionRealTime + waitTime;
				yield return null;
			}
		}
	}
}
