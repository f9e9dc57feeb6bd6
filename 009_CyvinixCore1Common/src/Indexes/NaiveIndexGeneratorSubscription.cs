/*
 * Base for index subscriptions that are never shared: IsIdenticalTo always returns false. Start
 * and Unsubscribe flip isSubscribed and call the subclass hook only on a real transition, so
 * repeated calls do nothing. GetIndex returns null while unsubscribed and otherwise asks
 * OnGetIndex.
 */
using System;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;

namespace Cyvinix.Core1.Common.Indexes
{
	public abstract class NaiveIndexGeneratorSubscription : IIndexGeneratorSubscription, ISubscription
	{
		private bool isSubscribed;
		bool ISubscription.IsSubscribed => isSubscribed;

		/// <summary>
		/// The same holder instance goes to both OnSubscribe and OnUnsubscribe, so whatever is
		/// registered on subscribe can be released on unsubscribe.
		/// </summary>
		private readonly NestedSubscriptionHolder nestedSubscriptionHolder = new NestedSubscriptionHolder();

		protected NaiveIndexGeneratorSubscription(out IIndexGeneratorSubscription indexGeneratorSubscription)
		{
			indexGeneratorSubscription = this;
		}

		public void Start()
		{
			if (isSubscribed)
			{
				return;
			}

			isSubscribed = true;

			OnSubscribe(nestedSubscriptionHolder);
		}

		protected abstract void OnSubscribe(NestedSubscriptionHolder nestedSubscriptionHolder);

		void ISubscription.Unsubscribe()
		{
			if (!isSubscribed)
			{
				return;
			}

			isSubscribed = false;

			OnUnsubscribe(nestedSubscriptionHolder);
		}

		protected abstract void OnUnsubscribe(NestedSubscriptionHolder nestedSubscriptionHolder);

		bool ISubscription.IsIdenticalTo(ISubscription to)
		{
			// Allow only one subscription per creation because it's not cached.
			return false;
		}


		long? IIndexGeneratorSubscription.GetIndex()
		{
			return GetIndex(out _);
		}

		public virtual long? GetIndex(out TimeSpan? leftTime)
		{
			leftTime = null;

			if (!isSubscribed)
			{
				return null;
			}

			return OnGetIndex(out leftTime);
		}

		protected abstract long? OnGetIndex(out TimeSpan? leftTime);

		/// <summary>
		/// An instance collected while still subscribed is unsubscribed by posting the call to the
		/// main thread; the lambda captures the local copy of the instance.
		/// </summary>
		~NaiveIndexGeneratorSubscription()
		{
			if (!isSubscribed)
			{
				return;
			}

			var instance = this;

			// Prevent deadlocks.
			ApplicationExtensions.InvokeOnMainThreadDeadlockFree(() => ((ISubscription)instance).Unsubscribe());
		}
	}
}
