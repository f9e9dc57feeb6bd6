/*
 * Keeps a process-wide registry of notifications and forwards scheduling and cancellation to one
 * backend. Initialize creates the single Instance, falling back to a console-printing backend when
 * none is given, and throws if called twice. RegisterNotification only wraps and stores a
 * description; nothing reaches the backend until ScheduleAllNotification runs. Both cancel methods
 * cancel their entries and drop them from the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quarenia.LocalNotifications
{
    public class LocalNotificationManager
    {
        private readonly ILocalNotificationImplementation implementation;

        private readonly List<Notification> notifications = new List<Notification>();

        public static object QuareniaInitializerTag => typeof(LocalNotificationManager);

        public static LocalNotificationManager Instance { get; private set; }

        public LocalNotificationManager(ILocalNotificationImplementation implementation)
        {
            this.implementation = implementation;

            // Backend setup runs here, before any notification can be registered or scheduled.
            implementation.Initialize();
        }

        public Notification RegisterNotification(NotificationDescription description)
        {
            Notification notification = new Notification(description, implementation);
            notifications.Add(notification);
            return notification;
        }

        public void CancelAllNotifications()
        {
            foreach (var notification in notifications)
            {
                notification.Cancel();
            }
            notifications.Clear();
        }

        public void CancelNotificationByTag(string tag)
        {

            // ToList snapshots the matches first, because removing from the list while enumerating
            // it directly would throw.
            foreach (var notification in notifications.Where(n => n.Description.Tag == tag).ToList())
            {
                notification.Cancel();
                notifications.Remove(notification);
            }
        }

        /// <summary>
        /// Schedule does not skip notifications already scheduled, so each call hands every live,
        /// non-canceled notification to the backend again.
        /// </summary>
        public void ScheduleAllNotification()
        {
            foreach (var notification in notifications)
            {
                notification.Schedule();
            }
        }

        public static void Initialize(ILocalNotificationImplementation implementation = null)
        {
            if (Instance != null)
                throw new InvalidOperationException("LocalNotificationManager already initialized");

            Instance = new LocalNotificationManager(implementation ?? new DummyLocalNotificationManager());
        }

        /// <summary>
        /// Fallback used when Initialize gets null: every call is a no-op except scheduling, which
        /// prints the computed fire time.
        /// </summary>
        private class DummyLocalNotificationManager : ILocalNotificationImplementation
        {
            public void CancelAllNotification()
            {
            }

            public void CancelNotification(int notificationId)
            {
            }

            public void Initialize()
            {
            }

            public void ScheduleNotification(string tittle, string message, TimeSpan delay, int notificationId, TimeSpan? repeatInterval = null)
            {
                Console.WriteLine($"Local notification scheduled: Time - {DateTime.Now + delay}; Message - {message}");
            }
        }
    }
}
