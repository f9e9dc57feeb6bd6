/*
 * Adapts the handle-based SubscriptionHelper and SubscriptionHelper<K> to a
 * subscribe/unsubscribe-by-callback style. Each adapter maps the callback delegate to the
 * ISubscription the helper assigned, so Unsubscribe can find and end that handle, and subscribing
 * the same delegate twice is ignored. The generic adapter also keeps a separate map per key for
 * keyed callbacks.
 */
using System;
using System.Collections.Generic;

namespace Cyvinix.Core1.Common.Utils
{
    public class LegacySubscriptionHelperAdapter
    {
        private readonly SubscriptionHelper subscriptionHelper;
        /// <summary>
        /// Keys use delegate equality, so an equal delegate for the same method and target counts
        /// as already subscribed. Holding the handles here keeps them reachable, so their
        /// finalizers cannot end them while the adapter is alive.
        /// </summary>
        private readonly Dictionary<Action, ISubscription> subscribedActions = new Dictionary<Action, ISubscription>();

        public LegacySubscriptionHelperAdapter(SubscriptionHelper subscriptionHelper)
        {
            this.subscriptionHelper = subscriptionHelper;
        }

        public void Subscribe(Action onChanged)
        {
            if (subscribedActions.ContainsKey(onChanged))
            {
                return;
            }
            ISubscription subscription = null;
            // The handle is recorded from onAssignSubscription, which the helpers in these files
            // call before they first run onChanged, so a callback that unsubscribes itself already
            // finds its entry.
            subscriptionHelper.Subscribe(ref subscription, (newSubscription) =>
            {
                subscribedActions[onChanged] = newSubscription;
            }, onChanged);
        }

        public void Unsubscribe(Action onChanged)
        {
            if (!subscribedActions.TryGetValue(onChanged, out var subscription))
            {
                return;
            }
            subscription.Unsubscribe();
            subscribedActions.Remove(onChanged);
        }
    }

    public class LegacySubscriptionHelperAdapter<K>
    {
        private readonly SubscriptionHelper<K> subscriptionHelper;
        private readonly Dictionary<Action, ISubscription> subscribedActions = new Dictionary<Action, ISubscription>();
        private readonly Dictionary<K, Dictionary<Action<K>, ISubscription>> subscribedByKeyActions = new Dictionary<K, Dictionary<Action<K>, ISubscription>>();

        public LegacySubscriptionHelperAdapter(SubscriptionHelper<K> subscriptionHelper)
        {
            this.subscriptionHelper = subscriptionHelper;
        }

        public void Subscribe(Action onChanged)
        {
            if (subscribedActions.ContainsKey(onChanged))
            {
                return;
            }
            ISubscription subscription = null;
            subscriptionHelper.Subscribe(ref subscription, (newSubscription) =>
            {
                subscribedActions[onChanged] = newSubscription;
            }, (IEnumerable<K> _) =>
            {
                onChanged();
            });
        }

        public void Unsubscribe(Action onChanged)
        {
            if (!subscribedActions.TryGetValue(onChanged, out var subscription))
            {
                return;
            }
            subscription.Unsubscribe();
            subscribedActions.Remove(onChanged);
        }

        /// <summary>
        /// Duplicates are only checked within one key, so the same delegate can be subscribed
        /// independently under several keys.
        /// </summary>
        public void Subscribe(K key, Action<K> onChanged)
        {
            if (!subscribedByKeyActions.TryGetValue(key, out var subscriptions))
            {
                subscriptions = new Dictionary<Action<K>, ISubscription>();
                subscribedByKeyActions[key] = subscriptions;
            }
            if (subscriptions.ContainsKey(onChanged))
            {
                return;
            }
            ISubscription subscription = null;
            subscriptionHelper.Subscribe(ref subscription, (newSubscription) =>
            {
                subscriptions[onChanged] = newSubscription;
            }, key, onChanged);
        }

        public void Unsubscribe(K key, Action<K> onChanged)
        {
            if (!subscribedByKeyActions.TryGetValue(key, out var subscriptions))
            {
                return;
            }
            if (!subscriptions.TryGetValue(onChanged, out var subscription))
            {
                return;
            }
            subscription.Unsubscribe();
            subscriptions.Remove(onChanged);
            // Dropping an emptied per-key map keeps subscribedByKeyActions limited to keys that
            // still have callbacks.
            if (subscriptions.Count == 0)
            {
                subscribedByKeyActions.Remove(key);
            }
        }
    }
}
