/*
 * Tracks one notification's lifecycle and turns its relative Delay into a backend call measured
 * from when the object was created. Cancel marks it canceled and tells the backend only if
 * Schedule already ran; once canceled, Schedule does nothing.
 */
using System;

namespace Quarenia.LocalNotifications
{
    public class Notification
    {
        private static int curentId = 0;
        protected readonly ILocalNotificationImplementation manager;

        private bool isCanceled;
        private bool isScheduled;

        public int Id => Description.Id;

        public DateTime CreationDate { get; } = DateTime.Now;

        public NotificationDescription Description { get; }

        internal Notification(NotificationDescription description, ILocalNotificationImplementation manager)
        {
            Description = description;
            this.manager = manager;
        }

        public void Cancel()
        {
            if (isScheduled)
                manager.CancelNotification(Id);

            isCanceled = true;
        }

        public void Schedule()
        {
            var fireDate = CreationDate + Description.Delay;
            

            if (isCanceled)
                return;

            //If this notification shot
            if (fireDate < DateTime.Now)
            {
                // A passed fire time with a positive interval is rolled forward, e.g. created
                // 10:00, Delay 5 min, interval 1 h, now 12:30 gives 13:05; without one, the
                // notification is silently skipped.
                if (Description.RepeatInterval is TimeSpan repeatInterval && repeatInterval.TotalSeconds > 0)
                {
                    while (fireDate < DateTime.Now)
                        fireDate = fireDate + Description.RepeatInterval.Value;
                }
                else
                    return;
            }

            // The backend receives the remaining time, not the absolute date.
            var diff = fireDate - DateTime.Now;

            manager.ScheduleNotification(Description.Tittle, Description.Message, diff, Id, Description.RepeatInterval);
            isScheduled = true;
        }
    }
}
