/*
 * Forwards the subscription hooks of OptimizedNaiveIndexGeneratorSubscription to delegates
 * supplied at construction. The subscribe and unsubscribe delegates also receive this
 * subscription, so one shared handler can tell which subscription it is serving. The base
 * constructor receives onChanged and assigns the out parameter.
 */
using System;
using Cyvinix.Core1.Common.Utils;

namespace Cyvinix.Core1.Common.Indexes
{
    public class DelegatableOptimizedNaiveIndexGeneratorSubscription : OptimizedNaiveIndexGeneratorSubscription
    {
        private readonly Action<DelegatableOptimizedNaiveIndexGeneratorSubscription, NestedSubscriptionHolder>
            onSubscribe;

        private readonly OnGetIndexDelegate onGetIndex;

        private readonly Action<DelegatableOptimizedNaiveIndexGeneratorSubscription, NestedSubscriptionHolder>
            onUnsubscribe;

        public DelegatableOptimizedNaiveIndexGeneratorSubscription(out IIndexGeneratorSubscription indexGeneratorSubscription,
            Action onChanged,
            Action<DelegatableOptimizedNaiveIndexGeneratorSubscription, NestedSubscriptionHolder> onSubscribe,
            OnGetIndexDelegate onGetIndex,
            Action<DelegatableOptimizedNaiveIndexGeneratorSubscription, NestedSubscriptionHolder> onUnsubscribe) :
            base(out indexGeneratorSubscription, onChanged)
        {
            this.onSubscribe = onSubscribe;
            this.onGetIndex = onGetIndex;
            this.onUnsubscribe = onUnsubscribe;
        }

        protected override void OnSubscribe(NestedSubscriptionHolder nestedSubscriptionHolder)
        {
            // The subscribe and unsubscribe delegates are optional and skipped when null.
            onSubscribe?.Invoke(this, nestedSubscriptionHolder);
        }

        protected override long? OnGetIndex(out TimeSpan? leftTime)
        {
            leftTime = null;
            // onGetIndex has no null check, so it must be supplied. The delegate decides leftTime
            // because an out argument must be assigned by the callee.
            return onGetIndex.Invoke(out leftTime);
        }

        protected override void OnUnsubscribe(NestedSubscriptionHolder nestedSubscriptionHolder)
        {
            onUnsubscribe?.Invoke(this, nestedSubscriptionHolder);
        }
    }
}
