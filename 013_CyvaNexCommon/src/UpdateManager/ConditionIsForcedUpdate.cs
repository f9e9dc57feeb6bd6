/*
 * Availability condition that is true only while an UpdateManager instance exists and reports
 * IsForcedUpdate. It re-checks when that manager's Changed fires and unsubscribes on teardown. If
 * no instance exists at subscribe time, nothing is subscribed and the check stays false.
 */
using System;
using Lime;

using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;

namespace CyvaNex.Common.UpdateManager
{
	[TangerineMenuPath("Update System/")]
	public class ConditionIsForcedUpdate : AvailabilityConditionBase
	{
		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			new DelegatableNaiveConditionSubscription(
				out subscription,
				holder =>
				{
					UpdateManager.Instance?.Changed.Subscribe(ref holder.Subscription, null, onChanged);
				},
				(out TimeSpan? time, out int? increment) =>
				{
					increment = null;
					time = null;
					// Time and increment are always null because only the boolean result is used.
					return UpdateManager.Instance != null && UpdateManager.Instance.IsForcedUpdate;
				},
				holder =>
				{
					holder.Subscription?.Unsubscribe();
				}
			).Start();
		}
	}
}
