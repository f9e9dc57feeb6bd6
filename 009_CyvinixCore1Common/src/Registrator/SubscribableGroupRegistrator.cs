/*
 * Keeps a proxy with one or more values for each key, and ties a subscription for the key to its
 * first value and to the removal of its last one. CreateDataProxy subscribes the key with a
 * callback that refills every value of that key, and it also fills the new value. Include fills
 * each added value: a single proxy becomes a group, and a group that shrinks to one value becomes
 * a single proxy again. Excluding the last value unsubscribes the key and returns null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Cyvinix.Core1.Common.Registrator
{
	public abstract class SubscribableGroupRegistrator<TKey, TValue>
		: SimpleGroupRegistrator<TKey, TValue>, SubscribableGroupRegistrator<TKey, TValue>.ISubscriptionProvider
	{
		protected abstract void OnSubscribe(TKey key, Action<TKey> actionToSubscribe);
		protected abstract void OnUnsubscribe(TKey key, Action<TKey> actionToUnsubscribe);

		protected abstract void OnFillValue(TKey key, TValue value);

		protected sealed class GroupDataProxy : DataProxy, ISimpleDataProxy<TKey, TValue>
		{
			readonly ISubscriptionProvider subscriptionProvider;
			readonly List<TValue> values;

			public override int ValueCount => this.values.Count;

			public GroupDataProxy(ISubscriptionProvider subscriptionProvider, TKey key, params TValue[] groupItems)
				: base(key)
			{
				// A group always holds at least two values; a key with one value is held by
				// SingleDataProxy.
				Trace.Assert(groupItems.Length >= 2, "'groupItems' must contain at least two elements");

				this.subscriptionProvider = subscriptionProvider;
				this.values = new List<TValue>(groupItems);
			}

			public override ISimpleDataProxy<TKey, TValue> Include(TValue value)
			{
				this.values.Add(value);
				this.subscriptionProvider.OnFillValue(this.Id, value);
				return this;
			}

			public override ISimpleDataProxy<TKey, TValue> Exclude(TValue value)
			{
				// A value that is not present leaves the group unchanged; removing down to one
				// value returns a new single proxy, so callers must keep the returned proxy.
				if (this.values.Remove(value))
				{
					if (this.ValueCount == 1)
						return new SingleDataProxy(this.subscriptionProvider, this.Id, this.values[0]);
				}

				return this;
			}

			public void ProcessValue(Action<TValue> processor)
			{
				// Iterates over a copy so that the processor may include or exclude values without
				// breaking the loop.
				foreach (var value in this.values.ToArray())
					processor(value);
			}
		}

		protected sealed class SingleDataProxy : DataProxy, ISimpleDataProxy<TKey, TValue>
		{
			readonly ISubscriptionProvider subscriptionProvider;
			readonly TValue value;

			public override int ValueCount => 1;

			public SingleDataProxy(ISubscriptionProvider subscriptionProvider, TKey key, TValue value)
				: base(key)
			{
				this.subscriptionProvider = subscriptionProvider;
				this.value = value;
			}

			public override ISimpleDataProxy<TKey, TValue> Include(TValue value)
			{
				this.subscriptionProvider.OnFillValue(this.Id, value);
				return new GroupDataProxy(this.subscriptionProvider, this.Id, this.value, value);
			}

			public override ISimpleDataProxy<TKey, TValue> Exclude(TValue value)
			{
				if (value.Equals(this.value))
				{
					// Unsubscribes with the same OnFillValues callback that CreateDataProxy
					// subscribed with.
					this.subscriptionProvider.OnUnsubscribe(this.Id, this.subscriptionProvider.OnFillValues);
					return null;
				}

				return this;
			}

			public void ProcessValue(Action<TValue> processor)
				=> processor(this.value);
		}

		protected interface ISubscriptionProvider
		{
			void OnUnsubscribe(TKey key, Action<TKey> actionToSubscribe);

			void OnFillValues(TKey key);

			void OnFillValue(TKey key, TValue value);
		}

		protected override ISimpleDataProxy<TKey, TValue> CreateDataProxy(TKey key, TValue value)
		{
			var result = new SingleDataProxy(subscriptionProvider: this, key: key, value: value);

			ISubscriptionProvider subscriptionProvider = this;
			// Each later notification for this key reruns OnFillValue for every value the key
			// holds at that moment.
			this.OnSubscribe(key, subscriptionProvider.OnFillValues);
			this.OnFillValue(key, value);

			return result;
		}

		void ISubscriptionProvider.OnUnsubscribe(TKey key, Action<TKey> actionToUnsubscribe)
			=> this.OnUnsubscribe(key, actionToUnsubscribe);

		void ISubscriptionProvider.OnFillValues(TKey key)
			=> this.ProcessValue(key, value => this.OnFillValue(key, value));

		void ISubscriptionProvider.OnFillValue(TKey key, TValue value)
			=> this.OnFillValue(key, value);
	}
}
