// Stand-in for the Android device: the alarms, pending intents, intent extras and notifications the local notifications part uses; the device keeps them in memory and shows nothing.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.App
{
	public partial class AlarmManager
	{
		// The device's one alarm service: each alarm by its pending intent, with its first time (ms since the epoch) and repeat interval (0 for once).
		public static readonly Dictionary<PendingIntent, (AlarmType Type, long TriggerAt, long Interval)> Scheduled = new Dictionary<PendingIntent, (AlarmType, long, long)> ();

		public void Set (AlarmType type, long triggerAtMillis, PendingIntent operation) => SetRepeating (type, triggerAtMillis, 0, operation);
		/// <summary>
		/// Kept exactly like Set here; on Android, Set may be delayed by the system while SetExact
		/// fires at the given time.
		/// </summary>
		public void SetExact (AlarmType type, long triggerAtMillis, PendingIntent operation) => Set (type, triggerAtMillis, operation);
		public void SetExactAndAllowWhileIdle (AlarmType type, long triggerAtMillis, PendingIntent operation) => Set (type, triggerAtMillis, operation);

		public void SetRepeating (AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation)
		{
			lock (Scheduled)
				Scheduled [operation] = (type, triggerAtMillis, intervalMillis);
		}

		public void Cancel (PendingIntent operation)
		{
			lock (Scheduled)
				Scheduled.Remove (operation);
		}
	}

	// One pending intent per kind, request code and target component; extras do not take part in matching.
	public partial class PendingIntent
	{
		static readonly Dictionary<(bool, int, string), PendingIntent> pendingIntents = new Dictionary<(bool, int, string), PendingIntent> ();

		public Intent Intent { get; private set; }

		public static PendingIntent GetBroadcast (Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Get (true, requestCode, intent, flags);

		public static PendingIntent GetActivity (Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Get (false, requestCode, intent, flags);

		static PendingIntent Get (bool broadcast, int requestCode, Intent intent, PendingIntentFlags flags)
		{
			lock (pendingIntents) {
				// Only kind, request code and component form the key; Android also compares the
				// intent's action, data and categories, so two intents that differ only there
				// share one pending intent here.
				var key = (broadcast, requestCode, intent.Component);
				if (pendingIntents.TryGetValue (key, out var pendingIntent)) {
					if ((flags & PendingIntentFlags.UpdateCurrent) != 0)
						pendingIntent.Intent = intent;
					return pendingIntent;
				}
				if ((flags & PendingIntentFlags.NoCreate) != 0)
					return null;
				return pendingIntents [key] = new PendingIntent { Intent = intent };
			}
		}
	}

	public sealed partial class NotificationChannel
	{
		public string Id { get; }
		public string Description { get; set; }

		public NotificationChannel (string id, string name, NotificationImportance importance)
		{
			Id = id;
		}
	}

	public partial class NotificationManager
	{
		/// <summary>
		/// Does nothing here; Android registers the channel so that notifications posted to it can
		/// be shown.
		/// </summary>
		public void CreateNotificationChannel (NotificationChannel channel)
		{
		}
	}

	public partial class Notification : Java.Lang.Object
	{
		public Bundle Extras { get; } = new Bundle ();
	}

	public partial class Activity
	{
		public Android.Content.PM.ApplicationInfo ApplicationInfo => PackageManager.GetApplicationInfo (PackageName, 0);
	}
}

namespace Android.Content
{
	public partial class Intent
	{
		readonly Bundle extras = new Bundle ();

		string action;

		internal string Component { get; }

		public Intent ()
		{
		}

		public Intent (Context packageContext, Type type)
		{
			Component = type.FullName;
		}

		public Intent SetAction (string action)
		{
			this.action = action;
			return this;
		}

		public Intent PutExtra (string name, string value)
		{
			extras.PutString (name, value);
			return this;
		}

		public Intent PutExtra (string name, int value)
		{
			extras.PutInt (name, value);
			return this;
		}

		public string GetStringExtra (string name) => extras.GetString (name);

		public int GetIntExtra (string name, int defaultValue) => extras.Get (name) is int value ? value : defaultValue;
	}

	public abstract partial class BroadcastReceiver : Java.Lang.Object
	{
		public abstract void OnReceive (Context context, Intent intent);
	}

	[AttributeUsage (AttributeTargets.Class)]
	public sealed partial class BroadcastReceiverAttribute : Attribute
	{
		public string Name { get; set; }
	}
}

namespace Android.Content.PM
{
	public partial class PackageManager
	{
		/// <summary>
		/// Always an intent with only the main action, for any package name; Android gives null for
		/// a package with no launcher activity and sets the component.
		/// </summary>
		public Intent GetLaunchIntentForPackage (string packageName) => new Intent ().SetAction ("android.intent.action.MAIN");
	}

	public partial class ApplicationInfo
	{
		public int Icon { get; set; }
	}
}

namespace Android.Util
{
	public static partial class Log
	{
		public static int Debug (string tag, string msg)
		{
			Console.WriteLine ($"D/{tag}: {msg}");
			// Returns 0 here, where Android returns the number of bytes written.
			return 0;
		}
	}
}

namespace Java.Lang
{
	public sealed partial class JavaSystem : Object
	{
		public static long CurrentTimeMillis () => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds ();
	}
}

namespace AndroidX.Core.App
{
	public partial class NotificationCompat : Java.Lang.Object
	{
		public partial class Builder : Java.Lang.Object
		{
			string title;
			string text;

			public Builder (Context context, string channelId)
			{
			}

			public Builder SetContentTitle (string title)
			{
				this.title = title;
				return this;
			}

			public Builder SetContentText (string text)
			{
				this.text = text;
				return this;
			}

			public Builder SetSmallIcon (int icon) => this;
			public Builder SetWhen (long when) => this;
			public Builder SetStyle (Style style) => this;
			public Builder SetAutoCancel (bool autoCancel) => this;
			public Builder SetContentIntent (PendingIntent intent) => this;

			public Notification Build ()
			{
				var notification = new Notification ();
				notification.Extras.PutString ("android.title", title);
				notification.Extras.PutString ("android.text", text);
				return notification;
			}
		}

		public abstract partial class Style : Java.Lang.Object
		{
		}

		public partial class BigTextStyle : Style
		{
			public BigTextStyle BigText (string text) => this;
		}
	}

	public partial class NotificationManagerCompat : Java.Lang.Object
	{
		// The notifications the device shows, by id.
		public static readonly Dictionary<int, Notification> Active = new Dictionary<int, Notification> ();

		public static NotificationManagerCompat From (Context context) => new NotificationManagerCompat ();

		public void Notify (int id, Notification notification)
		{
			lock (Active)
				Active [id] = notification;
		}

		public void Cancel (int id)
		{
			lock (Active)
				Active.Remove (id);
		}
	}
}

namespace Lime
{
	// The engine's Android host glue: it holds the running activity and, once the activity is created, runs the start action it was given.
	public partial class ActivityDelegate
	{
		readonly Action onCreate;

		public static ActivityDelegate Instance { get; private set; }

		public Activity Activity { get; private set; }

		public ActivityDelegate (Action onCreate)
		{
			this.onCreate = onCreate;
			Instance = this;
		}

		public void OnCreate (Activity activity, Bundle bundle)
		{
			var first = Activity == null;
			Activity = activity;
			if (first)
				onCreate?.Invoke ();
			Created?.Invoke (activity, bundle);
		}
	}
}
