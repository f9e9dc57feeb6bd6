// Stand-in for the Android device (Android.Content): one context for the app; system queries give plain empty values.
using System;
using System.IO;
using Android.App;
using Android.Content.PM;
using Android.Net;
using Android.Telephony;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
	[Flags]
	public enum ActivityFlags
	{
		None = 0,
	}

	public partial class Context : Java.Lang.Object
	{
		public const string ActivityService = "activity";
		public const string AlarmService = "alarm";
		public const string NotificationService = "notification";
		public const string ConnectivityService = "connectivity";
		public const string TelephonyService = "phone";

		static readonly PackageManager packageManager = new PackageManager ();

		public Context ()
		{
		}

		protected Context (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Always empty here; Android gives the app's own package name.
		/// </summary>
		public string PackageName => "";

		public PackageManager PackageManager => packageManager;

		public Context ApplicationContext => Application.Context;

		// The device's storage is a folder of this machine's temporary directory.
		public Java.IO.File GetExternalFilesDir (string type) => DeviceFolder ("files");

		public Java.IO.File ExternalCacheDir => DeviceFolder ("cache");

		/// <summary>
		/// The type argument of GetExternalFilesDir is ignored, so every type shares one folder,
		/// where Android gives a subfolder for each type.
		/// </summary>
		static Java.IO.File DeviceFolder (string name)
		{
			var path = Path.Combine (Path.GetTempPath (), "android-device", name);
			Directory.CreateDirectory (path);
			return new Java.IO.File (path);
		}

		public Java.Lang.Object GetSystemService (string name)
		{
			switch (name) {
			case ActivityService:
				return new ActivityManager ();
			case AlarmService:
				return new AlarmManager ();
			case NotificationService:
				return new NotificationManager ();
			case ConnectivityService:
				return new ConnectivityManager ();
			case TelephonyService:
				return new TelephonyManager ();
			default:
				return null;
			}
		}
	}

	public partial class Intent : Java.Lang.Object
	{
	}

	public partial class IntentSender : Java.Lang.Object
	{
	}
}

namespace Android.Content.PM
{
	[Flags]
	public enum PackageInfoFlags
	{
		MetaData = 128,
		MatchAll = 131072,
	}

	public enum Permission
	{
		Denied = -1,
		Granted = 0,
	}

	[Flags]
	public enum ConfigChanges
	{
		KeyboardHidden = 32,
		Orientation = 128,
		ScreenSize = 1024,
	}

	public enum ScreenOrientation
	{
		Portrait = 1,
	}

	// The app's one package: its meta-data is what the host puts there from the app's manifest; its version is the one a build that sets none gets (1.0).
	public partial class PackageManager : Java.Lang.Object
	{
		readonly PackageInfo packageInfo = new PackageInfo ();
		readonly ApplicationInfo applicationInfo = new ApplicationInfo ();

		/// <summary>
		/// Both arguments are ignored and the same object comes back each time, where Android
		/// throws NameNotFoundException for a package that is not installed.
		/// </summary>
		public PackageInfo GetPackageInfo (string packageName, PackageInfoFlags flags) => packageInfo;

		public ApplicationInfo GetApplicationInfo (string packageName, PackageInfoFlags flags) => applicationInfo;
	}

	public partial class PackageInfo : Java.Lang.Object
	{
		public string VersionName { get; set; } = "1.0";
		public int VersionCode { get; set; }
	}

	public partial class ApplicationInfo : Java.Lang.Object
	{
		public Bundle MetaData { get; set; } = new Bundle ();
	}
}

namespace Android.Content.Res
{
	public partial class Configuration : Java.Lang.Object
	{
	}
}
