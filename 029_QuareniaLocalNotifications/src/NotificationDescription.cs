/*
 * Plain data for one notification; Id is what the backend cancels by, and Tag groups notifications
 * for CancelNotificationByTag.
 */
using System;

namespace Quarenia.LocalNotifications
{
    public class NotificationDescription
    {
        public int Id { get; set; } 
        public string Tag { get; set; }
        public string Tittle { get; set; }
        public string Message { get; set; }
        public TimeSpan Delay { get; set; }
        public TimeSpan? RepeatInterval { get; set; }
    }
}
