/*
 * Delegate-driven condition subscription built on the optimized base, which also receives the
 * onChanged callback. Every override forwards to its delegate, falling back to the base or to a
 * neutral value when the delegate is absent. The subscribe and unsubscribe delegates also receive
 * this instance, so one handler can serve several subscriptions. onCheck must be non-null, because
 * OnCheck calls it directly. The info-node factory is set once, later, through
 * SetupShowInfoDelegates.
 */
using System;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Lime;

namespace Cyvinix.Core1.Common.Conditions
{
	public class DelegatableOptimizedNaiveConditionSubscription : OptimizedNaiveConditionSubscription
	{
		private readonly Action<DelegatableOptimizedNaiveConditionSubscription, NestedSubscriptionHolder> onSubscribe;
		private readonly OnCheckDelegate onCheck;
		private readonly Action<DelegatableOptimizedNaiveConditionSubscription, NestedSubscriptionHolder> onUnsubscribe;
		private readonly Action<Node> onShowInfo;
		private readonly Func<ReplenishmentContext, bool> onTrySpend;
		private readonly Func<System.Collections.Generic.Dictionary<string, object>> onGetCostInfoJson;
		private readonly Func<int> onGetValueness;

		private Func<Node> onCreateInfoNode;

		/// <summary>
		/// onUnsubscribe is a required parameter here, yet null is still accepted and simply
		/// skipped when unsubscribing.
		/// </summary>
		public DelegatableOptimizedNaiveConditionSubscription(
			out IConditionSubscription conditionSubscription,
			Action onChanged,
			Action<DelegatableOptimizedNaiveConditionSubscription, NestedSubscriptionHolder> onSubscribe,
			OnCheckDelegate onCheck,
			Action<DelegatableOptimizedNaiveConditionSubscription, NestedSubscriptionHolder> onUnsubscribe,
			Action<Node> onShowInfo = null,
			Func<ReplenishmentContext, bool> onTrySpend = null,
			Func<System.Collections.Generic.Dictionary<string, object>> onGetCostInfoJson = null,
			Func<int> onGetValueness = null)
			: base(out conditionSubscription, onChanged)
		{
			// conditionSubscription is not reassigned here, so the caller receives whatever the
			// base constructor set.
			this.onSubscribe = onSubscribe;
			this.onCheck = onCheck;
			this.onUnsubscribe = onUnsubscribe;
			this.onGetCostInfoJson = onGetCostInfoJson;
			this.onShowInfo = onShowInfo;
			this.onTrySpend = onTrySpend;
			this.onGetValueness = onGetValueness;
		}

		public void SetupShowInfoDelegates(Func<Node> onCreateInfoNode)
		{
			if (this.onCreateInfoNode != null)
				throw new InvalidOperationException("ShowInfoDelegates already setuped");
			// Throws on a second call, even with the same delegate; a null argument leaves the
			// slot open for a later call.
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

		protected override void OnSubscribe(NestedSubscriptionHolder nestedSubscriptionHolder)
		{
			// Passes this instance so a shared handler can tell which subscription is subscribing.
			onSubscribe?.Invoke(this, nestedSubscriptionHolder);
		}

		protected override bool OnCheck(out TimeSpan? leftTime, out int? increment)
		{
			leftTime = null;
			increment = null;
			return onCheck.Invoke(out leftTime, out increment);
		}

		protected override void OnUnsubscribe(NestedSubscriptionHolder nestedSubscriptionHolder)
		{
			onUnsubscribe?.Invoke(this, nestedSubscriptionHolder);
		}

		protected override bool OnTrySpend(ReplenishmentContext replenishmentContext)
		{
			// With no delegate, spending always succeeds.
			if (onTrySpend == null)
				return true;
			return onTrySpend.Invoke(replenishmentContext);
		}

		protected override System.Collections.Generic.Dictionary<string, object> OnGetCostInfoJson()
		{
			// A missing delegate and a null result both give a new empty dictionary.
			return onGetCostInfoJson?.Invoke() ?? new System.Collections.Generic.Dictionary<string, object>();
		}

		protected override int OnGetValueness()
		{
			// Defaults to 0 when no delegate was given.
			return onGetValueness?.Invoke() ?? 0;
		}
	}
}
