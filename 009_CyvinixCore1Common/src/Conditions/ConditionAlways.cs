/*
 * Condition whose check returns true with no time and no increment, built from a delegate-based
 * subscription that is started at once.
 */
using System;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.Conditions
{
	[TangerineMenuPath("Common/")]
	[TangerineTooltip("[Art]\nНужен для возвращения true.\n\nNeeded to return is true.")]
	public class ConditionAlways : AvailabilityConditionBase
	{
		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			new DelegatableNaiveConditionSubscription(out subscription,
				null,
				delegate (out TimeSpan? time, out int? increment)
				{
					increment = default;
					time = default;
					return true;
				},
				null,
				null,
				null,
				null,
				null)
				.Start();
			// Invoked without a null check, so callers must pass a non-null onChanged.
			onChanged();
		}
	}
}
