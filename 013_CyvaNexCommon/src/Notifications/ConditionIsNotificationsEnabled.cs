/*
 * Availability condition that passes only while a NotificationManager instance exists and reports
 * notifications as enabled. It is re-checked whenever that manager's Changed event fires.
 */
using Lime;
using System;
using Node = Lime.Node;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;

namespace CyvaNex.Common.Notifications
{
	[TangerineTooltip("Условие выполняется, если нотификации включены.\n\nThe condition passes when the notifications is enabled.")]
	[TangerineMenuPath("Notifications/")]
	public class ConditionIsNotificationsEnabled : AvailabilityConditionBase
	{
		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			// If Instance is null at subscribe time, no handler is attached. The null check in the
			// unsubscribe step tolerates that case.
			new DelegatableNaiveConditionSubscription(
				out subscription,
				holder => NotificationManager.Instance?.Changed.Subscribe(ref holder.Subscription, null, onChanged),
				OnCheckImpl,
				holder => holder.Subscription?.Unsubscribe(),
				null,
				null,
				null,
				null
			).Start();
		}

		/// <summary>
		/// Sets no time left and no increment, so the result is a plain yes or no. A missing
		/// manager yields false rather than an exception.
		/// </summary>
		private static bool OnCheckImpl(out System.TimeSpan? leftTime, out int? increment)
		{
			leftTime = null;
			increment = null;
			NotificationManager notificationManager = NotificationManager.Instance;
			return notificationManager?.IsNotificationsEnabled ?? false;
		}
	}
}
