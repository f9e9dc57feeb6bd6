// Stand-in for the Android device: the activity lifecycle events CyvaNex.Android forwards; this host raises none of them.
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;

namespace Lime
{
	public partial class ActivityDelegate
	{
		public delegate void ActivityResultDelegate (int requestCode, Result resultCode, Intent data);

		public delegate void RequestPermissionsResultDelegate (int requestCode, string[] permissions, Permission[] grantResults);

		public event Action<Activity, Bundle> Created;

		public event Action<Activity> Resumed;

		public event Action<Activity> Paused;

		public event Action<Activity> Destroying;

		public event Action<Configuration> ConfigurationChanged;

		public event ActivityResultDelegate ActivityResult;

		public event RequestPermissionsResultDelegate RequestPermissionsResult;
	}
}
