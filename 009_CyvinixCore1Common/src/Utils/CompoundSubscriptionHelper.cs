/*
 * Fans one subscription out over several SubscriptionHelper instances and gives back a single
 * ISubscription that covers them all. Subscribe asks each wrapped helper in turn for a
 * subscription, wraps the resulting array in a ProxySubscription, hands it to onAssignSubscription
 * and then calls onChanged once. Change callbacks from the wrapped helpers are dropped until that
 * setup is done. Unsubscribing the proxy, or its finalizer if it is dropped while still
 * subscribed, unsubscribes each wrapped subscription. Notify goes to the first wrapped helper
 * only.
 */
using System;
using System.Linq;
using Cyvinix.Core1.Common.Extensions;

namespace Cyvinix.Core1.Common.Utils
{
    public class CompoundSubscriptionHelper : SubscriptionHelper
    {
        private readonly string tag;
        private readonly SubscriptionHelper[] destHelpers;
        
        public CompoundSubscriptionHelper(string tag, params SubscriptionHelper[] destHelpers)
        {
            if (destHelpers.Length < 1)
            {
                throw new ArgumentException($"ProxySubscriptionHelper {nameof(destHelpers)} must contain at least one element");
            }
            this.tag = tag;
            this.destHelpers = destHelpers;
        }

        void SubscriptionHelper.Subscribe(ref ISubscription subscription, Action<ISubscription> onAssignSubscription, Action onChanged)
        {
            // A handle that is still subscribed is only logged here, not unsubscribed, and the ref
            // is overwritten below.
            if (subscription != null && subscription.IsSubscribed)
            {
                Log.Instance.Error($"Income subscribed {nameof(ISubscription)} {subscription} into {nameof(SubscriptionHelper)} {tag}");
            }
            // finished stays false while the loop runs, so an onChanged that a wrapped helper
            // fires during its own Subscribe is ignored, and the single call at the end stands in
            // for it; later changes pass straight through.
            var finished = false;
            var destSubscriptions = new ISubscription[destHelpers.Length];
            for (var i = 0; i < destHelpers.Length; i++)
            {
                var destHelper = destHelpers[i];
                // Each wrapped helper writes its subscription into slot i through the ref.
                destHelper.Subscribe(ref destSubscriptions[i], null, () =>
                {
                    if (!finished)
                    {
                        return;
                    }
                    onChanged?.Invoke();
                });
            }
            finished = true;
            subscription = new ProxySubscription(destSubscriptions);
            onAssignSubscription?.Invoke(subscription);
            onChanged?.Invoke();
        }

        void SubscriptionHelper.Notify()
        {
            destHelpers[0].Notify();
        }

        private class ProxySubscription : ISubscription
        {
            private readonly ISubscription[] destSubscriptions;

            public bool IsSubscribed { get; private set; } = true;

            public ProxySubscription(ISubscription[] destSubscriptions)
            {
                this.destSubscriptions = destSubscriptions;
            }

            void ISubscription.Unsubscribe()
            {
                if (!IsSubscribed)
                {
                    return;
                }
                // The flag is cleared before the loop, so a second or reentrant call returns early
                // and each wrapped subscription is unsubscribed once.
                IsSubscribed = false;
                foreach (var destSubscription in destSubscriptions)
                {
                    destSubscription.Unsubscribe();
                }
            }

            bool ISubscription.IsIdenticalTo(ISubscription to)
            {
                if (!(to is ProxySubscription subscription))
                {
                    return false;
                }
                // Two proxies match when their wrapped subscriptions are equal pairwise and in the
                // same order, under SequenceEqual's default comparer.
                return destSubscriptions.SequenceEqual(subscription.destSubscriptions);
            }

            ~ProxySubscription()
            {
                if (!IsSubscribed)
                {
                    return;
                }
                ApplicationExtensions.InvokeOnMainThreadDeadlockFree(() =>
                {
                    ((ISubscription)this).Unsubscribe();
                });
            }
        }
    }
}
