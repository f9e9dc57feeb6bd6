/*
 * Declares the Android activity lifecycle and callback events that a host raises so native code
 * can react to them without subclassing the activity.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;

namespace Quarenia.Native.Android
{
    public interface IActivityDelegate
    {
        /// <summary>
        /// Parameters match an activity-result callback: the request code, the result code and the
        /// returned intent.
        /// </summary>
        public delegate void ActivityResultDelegate(int requestCode, Result resultCode,
            Intent data);

        public delegate void RequestPermissionsResultHandler(int requestCode, string[] permissions,
            [GeneratedEnum] Permission[] grantResults);

        /// <summary>
        /// Created carries the activity and its saved-state bundle, which NativeEnvironment passes
        /// on to Xamarin.Essentials.
        /// </summary>
        event Action<Activity, Bundle> Created;
        event Action<Activity> Started;
        event Action<Activity> Resumed;
        event Action<Activity> Paused;
        event Action<Activity> Stopped;
        event Action<Activity> Destroying;
        event Action<Configuration> ConfigurationChanged;
        event ActivityResultDelegate ActivityResult;
        event RequestPermissionsResultHandler RequestPermissionsResult;
    }
}
