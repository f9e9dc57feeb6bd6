/*
 * Holds one activity and its event delegate as a static singleton and derives storage paths from
 * that activity. Each call to Initialize replaces Instance. The constructor hooks
 * Xamarin.Essentials setup onto Created, so that setup runs only when the delegate raises Created
 * after construction.
 */
using Android.App;
using Xamarin.Essentials;

namespace Quarenia.Native.Android
{
    public class NativeEnvironment
    {
        /// <summary>
        /// The type object itself serves as the module key passed to RegisterModule.
        /// </summary>
        public static object QuareniaInitializerTag => typeof(NativeEnvironment);
        public static NativeEnvironment Instance { get; private set; }

        public Activity Activity { get; }
        public IActivityDelegate ActivityDelegate { get; }

        public NativeEnvironment(Activity activity, IActivityDelegate activityDelegate)
        {
            Activity = activity;
            ActivityDelegate = activityDelegate;
            ActivityDelegate.Created += (a, b) => { Platform.Init(a, b); };
        }

        public string GetLocalStoragePath()
        {
            // Passing null asks for the root of the app's external files directory rather than a
            // typed subfolder.
            return Activity.GetExternalFilesDir(null).Path;
        }

        public string GetTemporaryLocalStoragePath()
        {
            return Activity.ExternalCacheDir.Path;
        }

        public static void Initialize(Activity activity, IActivityDelegate activityDelegate)
        {
            Instance = new NativeEnvironment(activity, activityDelegate);
        }
    }
}
