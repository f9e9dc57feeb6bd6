/*
 * Caches the base subscription's index: once a value is stored, GetIndex returns it, and
 * NotifyChanged is what refreshes it.
 */
using System;
using Cyvinix.Core1.Common.Utils;

namespace Cyvinix.Core1.Common.Indexes
{
	public abstract class OptimizedNaiveIndexGeneratorSubscription : NaiveIndexGeneratorSubscription
	{
		private readonly Action onChanged;

		private long? cachedValue;

		protected OptimizedNaiveIndexGeneratorSubscription(
			out IIndexGeneratorSubscription indexGeneratorSubscription,
			Action onChanged)
			: base(out indexGeneratorSubscription)
		{
			this.onChanged = onChanged;
		}

		public void NotifyChanged()
		{
			if (!((ISubscription)this).IsSubscribed)
			{
				return;
			}

			// Calls the base method to get around the cache; onChanged is skipped when a stored
			// value equals the fresh one.
			var currentIndex = base.GetIndex(out _);

			if (cachedValue.HasValue && cachedValue == currentIndex)
			{
				return;
			}

			cachedValue = currentIndex;

			onChanged?.Invoke();
		}

		public override long? GetIndex(out TimeSpan? leftTime)
		{
			leftTime = null;

			return cachedValue ?? (cachedValue = base.GetIndex(out leftTime));
		}
	}
}
