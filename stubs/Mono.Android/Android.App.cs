// Stand-in for the Android device (Android.App): an activity and application the code can hold; no screens are shown.
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
	public enum Result
	{
		Canceled = 0,
		FirstUser = 1,
		Ok = -1,
	}

	[Flags]
	public enum PendingIntentFlags
	{
		UpdateCurrent = 134217728,
		NoCreate = 536870912,
	}

	public enum AlarmType
	{
		Rtc = 1,
	}

	public enum NotificationImportance
	{
		High = 4,
	}

	public partial class Activity : Context
	{
		public Activity ()
		{
		}

		protected Activity (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		public Application Application => (Application)Application.Context;

		// No view tree stands behind this activity.
		public T FindViewById<T> (int id) where T : View => null;

		// No other activity is installed to answer, so the result comes back at once as canceled.
		public void StartActivityForResult (Intent intent, int requestCode)
		{
			OnActivityResult (requestCode, Result.Canceled, null);
		}

		public void StartIntentSenderForResult (IntentSender intent, int requestCode, Intent fillInIntent, ActivityFlags flagsMask, ActivityFlags flagsValues, int extraFlags)
		{
			OnActivityResult (requestCode, Result.Canceled, null);
		}

		protected virtual void OnActivityResult (int requestCode, Result resultCode, Intent data)
		{
		}
	}

	public partial class Application : Context
	{
		static readonly Application application = new Application ();

		public static Context Context => application;
	}

	public partial class ActivityManager : Java.Lang.Object
	{
		public void GetMemoryInfo (MemoryInfo outInfo)
		{
		}

		public partial class MemoryInfo : Java.Lang.Object
		{
			public long TotalMem { get; set; }
		}
	}

	public partial class AlarmManager : Java.Lang.Object
	{
	}

	public partial class NotificationManager : Java.Lang.Object
	{
	}

	public partial class PendingIntent : Java.Lang.Object
	{
		public IntentSender IntentSender { get; } = new IntentSender ();
	}
}
