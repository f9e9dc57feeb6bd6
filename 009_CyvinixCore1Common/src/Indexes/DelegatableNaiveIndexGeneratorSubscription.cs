/*
 * Lets a caller supply the subscribe, index and unsubscribe steps of the subscription base as
 * delegates at construction, so no subclass is needed. The constructor also hands the new instance
 * back through its out parameter.
 */
using System;
using Cyvinix.Core1.Common.Utils;

namespace Cyvinix.Core1.Common.Indexes
{
	public class DelegatableNaiveIndexGeneratorSubscription : NaiveIndexGeneratorSubscription
	{
		private readonly Action<NestedSubscriptionHolder> onSubscribe;
		private readonly OnGetIndexDelegate onGetIndex;
		private readonly Action<NestedSubscriptionHolder> onUnsubscribe;

		public DelegatableNaiveIndexGeneratorSubscription(
			out IIndexGeneratorSubscription indexGeneratorSubscription,
			Action<NestedSubscriptionHolder> onSubscribe,
			OnGetIndexDelegate onGetIndex,
			Action<NestedSubscriptionHolder> onUnsubscribe)
			: base(out indexGeneratorSubscription)
		{
			indexGeneratorSubscription = this;

			this.onSubscribe = onSubscribe;
			this.onGetIndex = onGetIndex;
			this.onUnsubscribe = onUnsubscribe;
		}

		protected override void OnSubscribe(NestedSubscriptionHolder nestedSubscriptionHolder)
		{
			// A null subscribe or unsubscribe delegate makes that step a no-op.
			onSubscribe?.Invoke(nestedSubscriptionHolder);
		}

		protected override long? OnGetIndex(out TimeSpan? leftTime)
		{
			leftTime = null;

			return onGetIndex(out leftTime);
		}

		protected override void OnUnsubscribe(NestedSubscriptionHolder nestedSubscriptionHolder)
		{
			onUnsubscribe?.Invoke(nestedSubscriptionHolder);
		}
	}
}
