using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Lime;

namespace Cyvinix.Core1.Common.Conditions
{
	/// <summary>
	/// Simple and easy to implement class that redirect condition subscription methods to Naive...(..) handlers. It could also be overriden if needed.
	/// </summary>
	public abstract class NaiveConditionSubscription : IConditionSubscription
	{
		private bool isSubscribed;

		bool ISubscription.IsSubscribed => isSubscribed;

		private readonly NestedSubscriptionHolder nestedSubscriptionHolder = new NestedSubscriptionHolder();

		protected abstract void OnSubscribe(NestedSubscriptionHolder nestedSubscriptionHolder);
		protected abstract bool OnCheck(out TimeSpan? leftTime, out int? increment);
		protected abstract void OnUnsubscribe(NestedSubscriptionHolder nestedSubscriptionHolder);
		protected abstract bool OnTrySpend(ReplenishmentContext replenishmentContext);
		protected abstract Dictionary<string, object> OnGetCostInfoJson();
		protected abstract int OnGetValueness();

		protected NaiveConditionSubscription(out IConditionSubscription conditionSubscription)
		{
			conditionSubscription = this;
		}

		public void Start()
		{
			// Start is idempotent, so OnSubscribe runs at most once while subscribed.
			if (isSubscribed)
				return;

			isSubscribed = true;
			OnSubscribe(nestedSubscriptionHolder);
		}

		void ISubscription.Unsubscribe()
		{
			if (!isSubscribed)
				return;

			isSubscribed = false;
			OnUnsubscribe(nestedSubscriptionHolder);
		}

		bool ISubscription.IsIdenticalTo(ISubscription to)
		{
			return false;
		}

		public virtual bool Check(out TimeSpan? leftTime, out int? increment)
		{
			leftTime = null;
			increment = null;

			// An unsubscribed condition always fails and reports no time or increment.
			if (!isSubscribed)
				return false;

			return OnCheck(out leftTime, out increment);
		}

		bool IConditionSubscription.TrySpend(ReplenishmentContext replenishmentContext)
		{
			if (!isSubscribed)
			{
				replenishmentContext.NotifyReplenishDone(null);
				return false;
			}

			return OnTrySpend(replenishmentContext);
		}

		public Dictionary<string, object> GetCostInfoJson()
		{
			if (!isSubscribed)
				return new Dictionary<string, object>();

			return OnGetCostInfoJson();
		}

		public int GetValueness()
		{
			if (!isSubscribed)
				return 0;

			return OnGetValueness();
		}

		void IConditionSubscription.ShowInfo(Node skinnedNode)
		{
			// A null node is replaced by one from OnCreateInfoNode; by default both hooks throw,
			// so subclasses that show info must override them.
			skinnedNode ??= OnCreateInfoNode();

			OnShowInfo(skinnedNode);
		}

		protected virtual void OnShowInfo(Node skinnedNode)
		{
			throw new InvalidOperationException();
		}

		protected virtual Node OnCreateInfoNode()
		{
			throw new InvalidOperationException();
		}

		#region IDisposable Support

		/// <summary>
		/// Finalizers run off the main thread, so unsubscribing is handed to the main thread.
		/// </summary>
		~NaiveConditionSubscription()
		{
			if (isSubscribed)
				ApplicationExtensions.InvokeOnMainThreadDeadlockFree(() =>
				{
					(this as ISubscription).Unsubscribe();
				});
		}

		#endregion
	}

	/// <summary>
	/// Optimized <see cref="NaiveConditionSubscription"/> class witch allows to avoid excessive OnCheck calls by caching results and explicit switch state notification.
	/// </summary>
	public abstract class OptimizedNaiveConditionSubscription : NaiveConditionSubscription
	{
		private readonly Action onChanged;

		protected OptimizedNaiveConditionSubscription(out IConditionSubscription conditionSubscription, Action onChanged) : 
			base(out conditionSubscription)
		{
			this.onChanged = onChanged;
		}

		/// <summary>
		/// Call this if your condition (not time) has changed.
		/// </summary>
		/// <remarks>Expected to be used inside of listening inner subscription so by default it is lazy checking optimized.</remarks>
		public void NotifyChanged()
		{
			if (!(this as ISubscription).IsSubscribed)
				return;

			var value = base.Check(out var _, out var _);

			// onChanged fires only when the checked value flips; the first notification always
			// fires.
			if (cachedValue != null && cachedValue == value)
				return;

			cachedValue = value;

			onChanged?.Invoke();
		}

		private bool? cachedValue;

		public override bool Check(out TimeSpan? leftTime, out int? increment)
		{
			leftTime = null;
			increment = null;

			// An unsubscribed condition always fails and drops its cached value.
			if (!(this as ISubscription).IsSubscribed)
			{
				cachedValue = null;
				return false;
			}

			// After the first call the cached value is returned without checking again, and time
			// and increment are then always null.
			var result = cachedValue ?? false;

			if (cachedValue == null)
			{
				result = base.Check(out leftTime, out increment);
				cachedValue = result;
			}

			return cachedValue.Value;
		} 
	}
}
