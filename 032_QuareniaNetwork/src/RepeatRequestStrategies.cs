/*
 * Decides whether and after what delay a request should be repeated. CompoundRepeatStrategy
 * delegates to one of two strategies, depending on whether the request has an error. RetryUntil
 * counts attempts and asks a delay function for the wait before each repeat. The factory methods
 * differ only in that function: constant, linear in the retry count, or exponential, with the last
 * two capped at int.MaxValue milliseconds.
 */
using System;
using System.Text;

namespace Quarenia.Network
{
	public class CompoundRepeatStrategy : IRepeatRequestStrategy
	{
		private readonly IRepeatRequestStrategy onSuccessStrategy;
		private readonly IRepeatRequestStrategy onFailureStrategy;

		public CompoundRepeatStrategy(IRepeatRequestStrategy onSuccessStrategy, IRepeatRequestStrategy onFailureStrategy)
		{
			this.onSuccessStrategy = onSuccessStrategy;
			this.onFailureStrategy = onFailureStrategy;
		}

		public bool NeedToRepeat(INetworkRequest request, out TimeSpan time)
		{
			if (request == null) {
				time = TimeSpan.Zero;
				return false;
			}
			
			// A request without an error counts as a success here, even if no response has arrived
			// yet.
			if (request.Error == null)
				return onSuccessStrategy.NeedToRepeat(request, out time);

			return onFailureStrategy.NeedToRepeat(request, out time);
		}

		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			builder.AppendLine("Compound:");
			builder.AppendLine($"\tOn success: {onSuccessStrategy}");
			builder.AppendLine($"\tOn failure: {onFailureStrategy}");
			return builder.ToString();
		}
	}
	
	public static class RepeatRequestStrategies
	{
		private class RetryUntil : IRepeatRequestStrategy
		{
			private readonly int retries;
			private readonly bool untilSuccess;
			private readonly Func<int, TimeSpan> getDelay;

			/// <summary>
			/// The counter belongs to the strategy instance, so every request sharing this instance
			/// shares the count.
			/// </summary>
			private int retry;

			public RetryUntil(int retries, bool untilSuccess, Func<int, TimeSpan> getDelay)
			{
				this.retries = retries;
				this.untilSuccess = untilSuccess;
				this.getDelay = getDelay;
			}

			public bool NeedToRepeat(INetworkRequest request, out TimeSpan time)
			{
				// A negative limit means unlimited; with retries = 2, calls at counts 0, 1 and 2
				// repeat, giving up to three repeats before stopping.
				if (request == null || ((retries >= 0) && (retry > retries))) {
					time = TimeSpan.Zero;
					return false;
				}

				// Without untilSuccess every call repeats, success or not; with it, only a
				// non-final error repeats, and success or a final error resets the counter.
				if (!untilSuccess || (request.Error != null && !request.Error.IsFinal)) {
					// The count is passed before it is incremented, so the first repeat's delay is
					// computed for 0.
					time = getDelay.Invoke(retry++);
					return true;
				}

				retry = 0;
				time = TimeSpan.Zero;
				return false;
			}

			public override string ToString()
			{
				return $"Retry until (until success {untilSuccess}; max retry {retries})";
			}
		}
		
		
		public static IRepeatRequestStrategy FixedInterval(bool untilSuccess, TimeSpan delay, int maxRetry = -1)
		{
			return new RetryUntil(maxRetry, untilSuccess, _ => delay);
		}

		public static IRepeatRequestStrategy Incremental(bool untilSuccess, TimeSpan delay, int maxRetry = -1)
		{
			// With a 500 ms delay the waits are 0, 500, 1000 and 1500 ms, with the product capped
			// at int.MaxValue ms.
			return new RetryUntil(maxRetry, untilSuccess, retry => TimeSpan.FromMilliseconds(Math.Min(delay.TotalMilliseconds * retry, int.MaxValue)));
		}

		public static IRepeatRequestStrategy ExponentialBackoff(bool untilSuccess, TimeSpan delay, int exponentialBase = 2, int maxRetry = -1)
		{
			// With 100 ms and base 2 the waits are 100, 200, 400 and 800 ms, since the count
			// starts at 0 and base^0 is 1.
			return new RetryUntil(maxRetry, untilSuccess, retry => TimeSpan.FromMilliseconds(Math.Min(delay.TotalMilliseconds * Math.Pow(exponentialBase, retry), Int32.MaxValue)));
		}
	}
}
