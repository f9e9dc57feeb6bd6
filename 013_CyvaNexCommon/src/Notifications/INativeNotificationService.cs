/*
 * Native local notification contract: cancel all, register one by type and id with an optional
 * delay override, and schedule all.
 */
using System;

namespace CyvaNex.Common.Notifications
{
	/// <summary>
	/// "Локальные пуш-ноификации" "нативного" характера.
	/// </summary>
	public interface INativeNotificationService
	{
		void CancelAllNotifications ();

		void RegisterNotification (NotificationType type, int id, TimeSpan? overrideDelay = null);

		void ScheduleAllNotification ();
	}
}
