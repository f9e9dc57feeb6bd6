/*
 * Adapts the native notification service interface to the Quarenia local notification singleton.
 * Cancel and schedule calls pass straight through. Registration converts a notification type into
 * a description carrying a tag, a delay, an optional repeat interval, localized title and message,
 * and the caller's id.
 */
using System;
using Lime;
using Quarenia.LocalNotifications;

namespace CyvaNex.Common.Notifications
{
	public class QuareniaNativeNotificationManager : INativeNotificationService
	{
		void INativeNotificationService.CancelAllNotifications()
		{
			LocalNotificationManager.Instance.CancelAllNotifications();
		}

		/// <summary>
		/// Builds one native notification from a notification type and hands it to the Quarenia
		/// manager for scheduling.
		/// </summary>
		void INativeNotificationService.RegisterNotification(NotificationType type, int id, TimeSpan? overrideDelay)
		{
			var localNotification = new NotificationDescription();
			localNotification.Tag = type.Tag;
			// Without an override, the delay is the time left that the type's availability
			// conditions report. A null report is treated as zero, so the notification fires at
			// once.
			if (overrideDelay == null) {
				type.AvailabilityConditions.CheckImmediately(out TimeSpan? delay, null);
				localNotification.Delay = (delay == null) ? TimeSpan.Zero : delay.Value;
			} else {
				localNotification.Delay = overrideDelay.Value;
			}

			// Periodic types repeat at their generator's period; for example, PeriodSec 3600 gives
			// a one-hour repeat interval.
			if (type is PeriodicNotificationType2 periodicNotification) {
				localNotification.RepeatInterval = TimeSpan.FromSeconds(periodicNotification.PeriodGenerator.PeriodSec);
			}

			localNotification.Message = type.Message.Localize();
			localNotification.Tittle = type.Tittle.Localize();
			localNotification.Id = id;
			LocalNotificationManager.Instance.RegisterNotification(localNotification);
		}

		void INativeNotificationService.ScheduleAllNotification()
		{
			LocalNotificationManager.Instance.ScheduleAllNotification();
		}
	}
}
