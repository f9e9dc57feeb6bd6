// Stand-in for the Android device (Provider, Build and the system queries Cyvinix.Core2 makes): the device reports no values but its id for the app (ANDROID_ID).
using Android.Content;

namespace Android.Provider
{
	public static partial class Settings
	{
		public static partial class Secure
		{
			public const string AndroidId = "android_id";

			// The device's id for the app (ANDROID_ID), which every device has; no other setting has a value.
			public static string GetString (ContentResolver resolver, string name) => name == AndroidId ? "5f3a9c0e7b2d4168" : null;
		}
	}
}

namespace Android.Content
{
	public partial class ContentResolver : Java.Lang.Object
	{
	}

	public partial class Context
	{
		static readonly ContentResolver contentResolver = new ContentResolver ();

		public ContentResolver ContentResolver => contentResolver;
	}
}

namespace Android.OS
{
	public static partial class Build
	{
		public static string Id => null;
		public static string Fingerprint => null;
		public static string Hardware => null;
		public static string Manufacturer => null;
		public static string Model => null;
		public static string Product => null;
	}
}

namespace Android.Content.PM
{
	public partial class PackageManager
	{
		// No store installed the app on this device.
		public string GetInstallerPackageName (string packageName) => null;

		public System.Collections.Generic.IList<ApplicationInfo> GetInstalledApplications (PackageInfoFlags flags) => new System.Collections.Generic.List<ApplicationInfo> ();
	}

	public partial class ApplicationInfo
	{
		public string PackageName { get; set; }
	}
}

namespace Android.OS
{
	// The device's storage reports no free space.
	public partial class StatFs : Java.Lang.Object
	{
		public StatFs (string path)
		{
		}

		public long AvailableBytes => 0;
	}
}

namespace Java.IO
{
	// Reads a file of this machine, line by line.
	public partial class RandomAccessFile : Java.Lang.Object
	{
		readonly System.IO.StreamReader reader;

		public RandomAccessFile (string name, string mode)
		{
			reader = new System.IO.StreamReader (name);
		}

		public string ReadLine () => reader.ReadLine ();

		protected override void Dispose (bool disposing)
		{
			if (disposing)
				reader.Dispose ();
			base.Dispose (disposing);
		}
	}
}
