/*
 * Subscription helpers built on UniversalSubscriptionHelper, each supplying the subscribe,
 * unsubscribe and invoke callbacks it calls. Each one returns the subscriber's change callback as
 * the stored value. All but the legacy variant call that callback right away, so a new subscriber
 * sees the current state.
 */
using System;
using System.Collections.Generic;

namespace Cyvinix.Core1.Common.Utils
{
	public class NestedSubscriptionHolder
	{
		public ISubscription Subscription;
	}

	public class BasicSubscriptionHelper : SubscriptionHelper
	{
		private readonly UniversalSubscriptionHelper<Action> universalSubscriptionHelper;
		/// <summary>
		/// Number of live subscriptions; it raises onSubscriptionStarted on the first and
		/// onSubscriptionEnded when the last one goes away.
		/// </summary>
		private int subscriptionsCount;

		public BasicSubscriptionHelper(string tag = null, int subscriptionsCountLimit = 0, Action onSubscribed = null, Action onUnsubscribed = null, Action onSubscriptionStarted = null, Action onSubscriptionEnded = null)
		{
			universalSubscriptionHelper = new UniversalSubscriptionHelper<Action>(tag, subscriptionsCountLimit,
				(out Action result, Action changed) =>
				{
					result = changed;

					++subscriptionsCount;
					// Order on subscribe: the start callback (first subscription only), then
					// onSubscribed, then the subscriber's own callback.
					if (subscriptionsCount == 1)
						onSubscriptionStarted?.Invoke();
						
					onSubscribed?.Invoke();
					
					changed();
				},
				(action) =>
				{
					onUnsubscribed?.Invoke();
					
					// onUnsubscribed fires before the count is decremented and checked against
					// zero.
					--subscriptionsCount;
					if (subscriptionsCount == 0)
						onSubscriptionEnded?.Invoke();
				},
				action => action.Invoke());
		}
		
		void SubscriptionHelper.Subscribe(ref ISubscription subscription, Action<ISubscription> onAssignSubscription, Action onChanged)
		{
			((SubscriptionHelper)universalSubscriptionHelper).Subscribe(ref subscription, onAssignSubscription, onChanged);
		}

		void SubscriptionHelper.Notify() => ((SubscriptionHelper)universalSubscriptionHelper).Notify();
	}

	public class BasicSubscriptionHelper<K> : UniversalSubscriptionHelper<K, Action<K>, Action<IEnumerable<K>>>
	{
		public BasicSubscriptionHelper(string tag, int subscriptionsCountLimit = 0)
			: base(tag, subscriptionsCountLimit,
				(out Action<K> result, K key, Action<K> changed) =>
				{
					result = changed;
					changed(key);
				},
				null,
				(K key, Action<K> action) => action(key),
				(out Action<IEnumerable<K>> result, Action<IEnumerable<K>> changed) =>
				{
					result = changed;
					// Subscribers to all keys are first called with null rather than with a key
					// list.
					changed(null);
				},
				null,
				(IEnumerable<K> keys, Action<IEnumerable<K>> action) => action(keys))
		{
		}
	}

	public class LegacySubscriptionHelper : UniversalSubscriptionHelper<Action>
	{
		/// <summary>
		/// Forwards subscribe and unsubscribe to the given callbacks without calling the subscriber
		/// at once; without a custom invoke, a notification just calls each stored action.
		/// </summary>
		public LegacySubscriptionHelper(string tag, int subscriptionsCountLimit, Action<Action> onSubscribe, Action<Action> onUnsubscribe, Action<Action> invoke = null)
			: base(tag, subscriptionsCountLimit,
				(out Action result, Action changed) =>
				{
					result = changed;
					onSubscribe(changed);
				},
				onUnsubscribe,
				invoke ?? (action => action()))
		{
		}
	}
}
