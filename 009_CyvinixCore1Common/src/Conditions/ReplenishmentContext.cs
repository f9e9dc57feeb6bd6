/*
 * Carries, for one spend attempt, whether replenishment is allowed, a callback to report which
 * condition replenished, and the condition that replenished last; the report can be made only once
 * per context.
 */
using System;

namespace Cyvinix.Core1.Common.Conditions
{
	public class ReplenishmentContext
	{
		public readonly bool ReplenishAllowed;

		private readonly Action<AvailabilityConditionBase> onReplenishDone;
		private readonly AvailabilityConditionBase lastReplenishedCondition;
		private bool replenishDoneNotified;

		public ReplenishmentContext(bool replenishAllowed, Action<AvailabilityConditionBase> onReplenishDone, AvailabilityConditionBase lastReplenishedCondition)
		{
			ReplenishAllowed = replenishAllowed;
			this.onReplenishDone = onReplenishDone;
			this.lastReplenishedCondition = lastReplenishedCondition;
		}

		public void NotifyReplenishDone(AvailabilityConditionBase byCondition)
		{
			// A second notification throws, even if it comes from a different condition.
			if (replenishDoneNotified)
				throw new InvalidOperationException("ReplenishmentContext already notified");
			replenishDoneNotified = true;
			onReplenishDone?.Invoke(byCondition);
		}

		public bool IsLastReplenishedConditionSameAs(AvailabilityConditionBase inCondition)
		{
			return lastReplenishedCondition == inCondition;
		}

		public static ReplenishmentContext BuildEmpty()
		{
			// The empty context forbids replenishment and has no callback, so NotifyReplenishDone
			// only marks it as notified.
			return new ReplenishmentContext(false, null, null);
		}
	}
}
