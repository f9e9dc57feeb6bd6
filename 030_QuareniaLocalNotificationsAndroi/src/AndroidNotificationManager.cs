/*
 * Schedules local notifications through AlarmManager broadcasts and shows them when the broadcast
 * arrives. ScheduleNotification packs the title, message, id and app icon into an intent aimed at
 * the nested receiver, then registers it as a one-shot or repeating alarm. CancelNotification
 * removes both a shown notification and any pending alarm with the same id. Initialize has to run
 * before an alarm fires, because the receiver reads the activity and the optional decorator from
 * static properties. On receipt the receiver builds the notification, lets the decorator adjust
 * it, creates the channel on first use on Android 8+, and posts the notification under the
 * scheduled id.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using AndroidX.Core.App;
using Java.Lang;
using Quarenia.Native.Android;
using Lime;

namespace Quarenia.LocalNotifications.Android
{
    public class AndroidNotificationManager : ILocalNotificationImplementation
    {
        /// <summary>
        /// Optional hook that lets callers adjust each notification, and the shared channel, before
        /// they reach the system.
        /// </summary>
        public interface INotificationDecorator
        {
            /// <summary>
            /// Runs only when the channel is first created, so it sees the id, title and message of
            /// whichever notification triggered that creation.
            /// </summary>
            void DecorateChannel(ChannelDecorateContext context);
            /// <summary>
            /// Runs for every displayed notification, before the tap intent is attached and before
            /// Build.
            /// </summary>
            void DecorateNotification(NotificationDecorateContext context);

            public struct ChannelDecorateContext
            {
                public NotificationChannel Channel { get; set; }
                public Context AndroidContext { get; set; }
                public int NotificationId { get; set; }
                public string Tittle { get; set; }
                public string Message { get; set; }
            }

            public struct NotificationDecorateContext
            {
                public NotificationCompat.Builder Builder { get; set; }
                public Context AndroidContext { get; set; }
                public int NotificationId { get; set; }
                public string Tittle { get; set; }
                public string Message { get; set; }
            }
        }
        
        private readonly INotificationDecorator decorator;
        private readonly AlarmManager alarmManager;
        private readonly NotificationManagerCompat notificationManager;

        private static readonly DateTime Jan1st1970 = new DateTime
            (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        
        /// <summary>
        /// Milliseconds since the Unix epoch, matching the RTC wall-clock time that AlarmManager
        /// expects.
        /// </summary>
        private static long CurrentTimeMilliseconds
        {
            get { return (long) (DateTime.UtcNow - Jan1st1970).TotalMilliseconds; }
        }
        
        /// <summary>
        /// Resolved on every access, so the native environment must already hold an activity when
        /// the constructor runs.
        /// </summary>
        private Activity Activity => NativeEnvironment.Instance.Activity;
        public AndroidNotificationManager(INotificationDecorator decorator=null)
        {
            this.decorator = decorator;
            alarmManager=(AlarmManager)Activity.GetSystemService(Context.AlarmService);
            notificationManager = NotificationManagerCompat.From(Activity);
        }
        
        /// <summary>
        /// The first call removes a notification that is already showing; the alarm cancel below
        /// stops future deliveries, including repeats.
        /// </summary>
        public void CancelNotification(int notificationId)
        {
            notificationManager.Cancel(notificationId);
            // Must match the scheduling intent's component, action and request code for the lookup to find
            // it; extras do not take part in matching.
            Intent intent = new Intent(Activity, typeof(NotificationScheduler));
            intent.SetAction("alarm.running");
            // NoCreate returns null when no matching alarm exists, so nothing is created only to
            // be cancelled.
            PendingIntent pendingIntent = PendingIntent.GetBroadcast(Activity, notificationId, intent, PendingIntentFlags.NoCreate);
            if (pendingIntent != null)
                alarmManager.Cancel(pendingIntent);
        }

        public void Initialize()
        {
            NotificationScheduler.Activity = Activity;
            NotificationScheduler.Decorator = decorator;
        }

        /// <summary>
        /// notificationId serves as both the alarm's request code and the shown notification's id.
        /// Scheduling the same id again matches the earlier pending intent, and UpdateCurrent
        /// replaces its extras.
        /// </summary>
        public void ScheduleNotification(string tittle, string message, TimeSpan delay, int notificationId,TimeSpan? repeatInterval = default)
        {
            Intent intent = new Intent(Activity, typeof(NotificationScheduler));
            intent.PutExtra("tittle", tittle);
            intent.PutExtra("message", message);
            intent.PutExtra("identifier", notificationId);
            // The application icon's resource id, which the receiver uses as the small icon.
            intent.PutExtra("icon", NativeEnvironment.Instance.Activity.ApplicationInfo.Icon);
            intent.SetAction("alarm.running");
            PendingIntent pendingIntent = PendingIntent.GetBroadcast(Activity, notificationId, intent, PendingIntentFlags.UpdateCurrent);

            // For example, a 5-minute delay gives now + 300000 ms. A zero or negative delay gives
            // a time at or before now.
            long firstShow = CurrentTimeMilliseconds + (long)delay.TotalMilliseconds;
            // Repeating alarms use SetRepeating on every SDK level. One-shot alarms pick the most
            // exact call the platform offers.
            if (repeatInterval.HasValue)
            {
                alarmManager.SetRepeating(AlarmType.Rtc,firstShow,(long)repeatInterval.Value.TotalMilliseconds, pendingIntent);
            }
            else
            {
                if ((int) Build.VERSION.SdkInt >= 23)  // Android 6+
                {
                    // This variant can fire even while the device is idle in Doze.
                    alarmManager.SetExactAndAllowWhileIdle(AlarmType.Rtc, firstShow, pendingIntent);
                }
                else
                {
                    // From API 19, Set may be deferred, so SetExact is used there. Below 19, Set
                    // is used.
                    if ((int) Build.VERSION.SdkInt >= 19)
                        alarmManager.SetExact(AlarmType.Rtc, firstShow, pendingIntent);
                    else
                        alarmManager.Set(AlarmType.Rtc, firstShow, pendingIntent);
                }
            }
        }
        
        [BroadcastReceiver(Name = "com.raltavel.torsatix.NotificationScheduler")]
        public class NotificationScheduler : BroadcastReceiver
        {
            public static Activity Activity { get; set; }
            public static INotificationDecorator Decorator { get; set; }
            /// <summary>
            /// Held in a static field, so the channel is created and decorated once while this
            /// process lives.
            /// </summary>
            private static NotificationChannel channel;
            private const string ChannelId = "local_notification_general";
            private const string ChannelName = "Local Notifications";

            public override void OnReceive(Context context, Intent intent)
            {
                global::Android.Util.Log.Debug("BroadCast", "Trying to show notification!");
                try
                {
                    // While the main window is active, the broadcast is dropped rather than
                    // deferred.
                    if (Lime.Application.MainWindow?.Active ?? false)
                    {
                        return;
                    }

                    // Missing extras become empty strings. If both title and message are empty,
                    // nothing is shown.
                    var title = intent.GetStringExtra("tittle") ?? string.Empty;
                    var message = intent.GetStringExtra("message") ?? string.Empty;
                    var notificationId = intent.GetIntExtra("identifier", 0);
                    
                    if (string.IsNullOrEmpty(title) && string.IsNullOrEmpty(message))
                    {
                        return;
                    }
                    var builder = new NotificationCompat.Builder(context, ChannelId)
                        .SetContentTitle(title)
                        .SetContentText(message)
                        .SetSmallIcon(intent.GetIntExtra("icon", 0))
                        .SetWhen(JavaSystem.CurrentTimeMillis())
                        .SetStyle(new AndroidX.Core.App.NotificationCompat.BigTextStyle().BigText(message))
                        .SetAutoCancel(true); 
                    Decorator?.DecorateNotification(new INotificationDecorator.NotificationDecorateContext{Builder = builder, AndroidContext=context, NotificationId =notificationId,Tittle = title,Message=message});

                    // Notification channels exist only from API 26. On older versions the
                    // builder's channel id has no effect.
                    if ((int)Build.VERSION.SdkInt >= 26 && channel==null)
                    {
                        channel = new NotificationChannel(ChannelId, ChannelName, NotificationImportance.High)
                        {
                            Description = ChannelName
                        };
                        Decorator?.DecorateChannel(new INotificationDecorator.ChannelDecorateContext
                            {Channel = channel, AndroidContext = context, NotificationId = notificationId,Tittle = title,Message=message});
                        var channelManager = (NotificationManager) context.GetSystemService(Context.NotificationService);
                        channelManager.CreateNotificationChannel(channel);
                    }

                    // A tap opens the app's launch activity. Request code 0 with UpdateCurrent
                    // means all notifications share one pending intent.
                    var intentOnClick = context.PackageManager.GetLaunchIntentForPackage(context.PackageName);
                    intentOnClick.PutExtra("message", "local note");
                    PendingIntent pendingIntent = PendingIntent.GetActivity(context, 0, intentOnClick, PendingIntentFlags.UpdateCurrent);
                    
                    builder.SetContentIntent(pendingIntent);
                    var notification = builder.Build();
                    var notificationManager = NotificationManagerCompat.From(context);
                    // Posting with an id that is already showing replaces that notification.
                    notificationManager.Notify(notificationId, notification);
                }
                catch (System.Exception e)
                {
                }
            }
        }
    }
}
