/*
 * Condition subscription whose behaviour is supplied as delegates at construction. Each override
 * forwards to its delegate and, when the delegate is absent, falls back to the base implementation
 * or to a neutral value. onCheck must be non-null, because OnCheck invokes it directly. The
 * info-node factory is not a constructor argument; it is set once, later, through
 * SetupShowInfoDelegates.
 */
using System;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Lime;

namespace Cyvinix.Core1.Common.Conditions
{
	public class DelegatableNaiveConditionSubscription : NaiveConditionSubscription
	{
		private readonly Action<NestedSubscriptionHolder> onSubscribe;
		private readonly OnCheckDelegate onCheck;
		private readonly Action<NestedSubscriptionHolder> onUnsubscribe;
		private readonly Action<Node> onShowInfo;
		private readonly Func<ReplenishmentContext, bool> onTrySpend;
		private readonly Func<System.Collections.Generic.Dictionary<string, object>> onGetCostInfoJson;
		private readonly Func<int> onGetValueness;

		private Func<Node> onCreateInfoNode;

		public DelegatableNaiveConditionSubscription(
			out IConditionSubscription conditionSubscription,
			Action<NestedSubscriptionHolder> onSubscribe,
			OnCheckDelegate onCheck,
			Action<NestedSubscriptionHolder> onUnsubscribe = null,
			Action<Node> onShowInfo = null,
			Func<ReplenishmentContext, bool> onTrySpend = null,
			Func<System.Collections.Generic.Dictionary<string, object>> onGetCostInfoJson = null,
			Func<int> onGetValueness = null)
			: base(out conditionSubscription)
		{
			// Reassigned after the base call, so the caller always receives this instance.
			conditionSubscription = this;
			this.onSubscribe = onSubscribe;
			this.onCheck = onCheck;
			this.onUnsubscribe = onUnsubscribe;
			this.onShowInfo = onShowInfo;
			this.onTrySpend = onTrySpend;
			this.onGetCostInfoJson = onGetCostInfoJson;
			this.onGetValueness = onGetValueness;
		}

		public void SetupShowInfoDelegates(Func<Node> onCreateInfoNode)
		{
			// A second call throws even when given the same delegate, while passing null leaves
			// the slot open for a later call.
			if (this.onCreateInfoNode != null)
				throw new InvalidOperationException("ShowInfoDelegates already setuped");
			this.onCreateInfoNode = onCreateInfoNode;
		}

		/// <summary>
		/// A given onShowInfo fully replaces the base behaviour instead of running alongside it.
		/// </summary>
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
			// Subscribing with no delegate does nothing.
			onSubscribe?.Invoke(nestedSubscriptionHolder);
		}

		protected override bool OnCheck(out TimeSpan? leftTime, out int? increment)
		{
			leftTime = null;
			increment = null;
			return onCheck.Invoke(out leftTime, out increment);
		}

		protected override void OnUnsubscribe(NestedSubscriptionHolder nestedSubscriptionHolder)
		{
			onUnsubscribe?.Invoke(nestedSubscriptionHolder);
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
			// A missing delegate and a null result both yield a new empty dictionary.
			return onGetCostInfoJson?.Invoke() ?? new System.Collections.Generic.Dictionary<string, object>();
		}

		protected override int OnGetValueness()
		{
			// Defaults to 0 when no delegate was given.
			return onGetValueness?.Invoke() ?? 0;
		}
	}
}
