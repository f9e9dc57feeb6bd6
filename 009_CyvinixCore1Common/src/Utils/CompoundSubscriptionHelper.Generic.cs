/*
 * Merges several subscription helpers into one. Subscribing registers on every destination helper
 * and returns a single proxy subscription that unsubscribes all of them together. Notify calls go
 * only to the first helper, while HasSubscription is true if any helper has the key. During
 * Subscribe, callbacks from the destination helpers are ignored until all of them are registered.
 * After that, onChanged is called once directly.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Yuzu;
using Cyvinix.Core1.Common.Extensions;

namespace Cyvinix.Core1.Common.Utils
{
	public class CompoundSubscriptionHelper<K> : SubscriptionHelper<K>
	{
		readonly string tag;
		readonly SubscriptionHelper<K>[] destHelpers;

		public CompoundSubscriptionHelper (string tag, params SubscriptionHelper<K>[] destHelpers)
		{
			// At least one helper is required because the Notify methods always use index 0.
			if (destHelpers.Length < 1)
				throw new ArgumentException ("ProxySubscriptionHelper destHelpers must contain at least one element");

			this.tag = tag;
			this.destHelpers = destHelpers;
		}

		void SubscriptionHelper<K>.Subscribe (
			ref ISubscription subscription,
			Action<ISubscription> onAssignSubscription,
			K key,
			Action<K> onChanged)
		{
			// An incoming subscription that is still active is only logged. The reference is then
			// overwritten with the new proxy.
			if (subscription != null && subscription.IsSubscribed)
				Log.Instance.Error ($"Income subscribed {"ISubscription"} {subscription} into {"SubscriptionHelper"} {tag}");

			// Some helpers may fire their callbacks during registration. While this flag is false
			// those calls are dropped, and the single onChanged(key) at the end stands in for
			// them.
			bool finished = false;

			var destSubscriptions = new ISubscription[destHelpers.Length];
			for (int i = 0; i < destHelpers.Length; ++i) {
				var helper = destHelpers [i];
				// Each destination subscription is written into its own array slot through ref.
				// Null is passed as the assign callback, so only the proxy is reported to the
				// caller.
				helper.Subscribe (ref destSubscriptions [i], null, key, (a) => {
					if (!finished)
						return;

					if(onChanged != null)
						onChanged (a);
				});
			}

			finished = true;

			subscription = new ProxySubscription (destSubscriptions);

			// The caller receives the proxy before the first onChanged call, so it can already
			// unsubscribe inside that callback.
			if (onAssignSubscription != null)
				onAssignSubscription (subscription);

			if(onChanged != null)
				onChanged (key);
		}

		void SubscriptionHelper<K>.Subscribe (
			ref ISubscription subscription,
			Action<ISubscription> onAssignSubscription,
			Action<IEnumerable<K>> onChanged)
		{
			if (subscription != null && subscription.IsSubscribed)
				Log.Instance.Error ($"Income subscribed {"ISubscription"} {subscription} into {"SubscriptionHelper"} {tag}");

			bool finished = false;

			var destSubscriptions = new ISubscription[destHelpers.Length];
			for (int i = 0; i < destHelpers.Length; ++i) {
				var helper = destHelpers [i];
				helper.Subscribe (ref destSubscriptions [i], null, (keys) => {
					if (!finished)
						return;

					if(onChanged != null)
						onChanged (keys);
				});
			}

			finished = true;

			subscription = new ProxySubscription (destSubscriptions);

			if (onAssignSubscription != null)
				onAssignSubscription (subscription);

			// The initial call passes null instead of a key list.
			if(onChanged != null)
				onChanged (null);
		}

		void SubscriptionHelper<K>.NotifyAll ()
		{
			destHelpers [0].NotifyAll ();
		}

		void SubscriptionHelper<K>.Notify (K key)
		{
			destHelpers [0].Notify (key);
		}

		void SubscriptionHelper<K>.Notify (IEnumerable<K> keys)
		{
			destHelpers [0].Notify (keys);
		}

		bool SubscriptionHelper<K>.HasSubscription (K key)
		{
			return destHelpers.Any (helper => helper.HasSubscription (key));
		}

		/// <summary>
		/// Starts out subscribed. Unsubscribe runs its work only once, and later calls return at
		/// once.
		/// </summary>
		class ProxySubscription : ISubscription
		{
			public bool IsSubscribed { get; private set; } = true;
			readonly ISubscription[] destSubscriptions;

			public ProxySubscription (ISubscription[] destSubscriptions)
			{
				this.destSubscriptions = destSubscriptions;
			}

			void ISubscription.Unsubscribe ()
			{
				if (!IsSubscribed)
					return;

				IsSubscribed = false;

				foreach (var destSubscription in destSubscriptions)
					destSubscription.Unsubscribe ();
			}

			bool ISubscription.IsIdenticalTo (ISubscription to)
			{
				var toProxy = to as ProxySubscription;
				if (toProxy == null)
					return false;

				// Two proxies are identical when they hold equal destination subscriptions in the
				// same order. Any other subscription type is never identical.
				return destSubscriptions.SequenceEqual (toProxy.destSubscriptions);
			}

			~ProxySubscription()
			{
				if (!IsSubscribed)
					return;
				// Кажется здесь нет доступа к главному потоку на Android. Поэтому ставим задачу вызывать Unsubscribe в главном потоке
				ApplicationExtensions.InvokeOnMainThreadDeadlockFree(
					() => ((ISubscription)this).Unsubscribe()
				);
			}
		}
	}
}
