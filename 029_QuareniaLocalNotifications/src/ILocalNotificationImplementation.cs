/*
 * Contract a platform backend implements so the manager can initialize, schedule and cancel
 * notifications by integer id.
 */
using System;

namespace Quarenia.LocalNotifications
{
    public interface ILocalNotificationImplementation
    {
        void Initialize();
        void CancelNotification(int notificationId);
        void ScheduleNotification(string tittle, string message, TimeSpan delay, int notificationId, TimeSpan? repeatInterval = null);
    }
}
