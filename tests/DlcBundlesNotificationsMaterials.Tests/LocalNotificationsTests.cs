/*
 * Runs the local notification module on the Android types and follows one notification through its
 * whole cycle. A notification registered with a five-minute delay is scheduled as an alarm. The
 * alarm's broadcast posts it, and cancelling removes both the alarm and the posted notification.
 * AlarmManager.Scheduled and NotificationManagerCompat.Active are read as the maps of scheduled
 * alarms and active notifications.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using AndroidX.Core.App;
using Quarenia.Common.Initializer;
using Quarenia.LocalNotifications;
using Quarenia.LocalNotifications.Android;
using Quarenia.Native.Android;
using Xunit;

// Both this and the bundle tests register modules with the one QuareniaInitializer.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LocalNotificationsTests
{
	[Fact]
	public void SchedulesShowsAndCancelsNotification()
	{
		var activity = new Activity();
		// The initializer is given the native activity before the LocalNotification module is set
		// up on it.
		QuareniaInitializer.Instance.Native(activity, new HostDelegate());
		QuareniaInitializer.Instance.LocalNotification();
		LocalNotificationManager.Instance.RegisterNotification(new NotificationDescription { Id = 7, Tittle = "Lives", Message = "Full again", Delay = TimeSpan.FromMinutes(5) });
		// Taken before scheduling, so the expected gap is the 5-minute delay, 300000 ms; the range
		// allows for the time spent between the two calls.
		var now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		LocalNotificationManager.Instance.ScheduleAllNotification();

		var lookup = new Intent(activity, typeof(AndroidNotificationManager.NotificationScheduler));
		// The request code 7 matches the notification's Id, and NoCreate looks up the pending
		// intent that scheduling made, without creating a new one.
		var pending = PendingIntent.GetBroadcast(activity, 7, lookup, PendingIntentFlags.NoCreate);
		Assert.InRange(AlarmManager.Scheduled[pending].TriggerAt - now, 290_000, 301_000);

		// The alarm's broadcast posts the notification.
		new AndroidNotificationManager.NotificationScheduler().OnReceive(activity, pending.Intent);
		// The message is carried in the notification's "android.text" extra.
		Assert.Equal("Full again", NotificationManagerCompat.Active[7].Extras.GetString("android.text"));

		LocalNotificationManager.Instance.CancelAllNotifications();
		Assert.False(AlarmManager.Scheduled.ContainsKey(pending));
		Assert.False(NotificationManagerCompat.Active.ContainsKey(7));
	}
}
