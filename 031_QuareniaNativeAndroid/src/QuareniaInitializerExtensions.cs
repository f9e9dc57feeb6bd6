/*
 * Registers NativeEnvironment setup with a QuareniaInitializer under NativeEnvironment's tag and
 * defers Initialize until the initializer runs the module.
 */
using Android.App;
using Quarenia.Common.Initializer;

namespace Quarenia.Native.Android
{
    public static class QuareniaInitializerExtensions
    {
        public static void Native(this QuareniaInitializer quareniaInitializer, Activity activity,
            IActivityDelegate activityDelegate)
        {
            // The lambda captures both arguments, so the environment is built from the objects
            // passed here.
            quareniaInitializer.RegisterModule(NativeEnvironment.QuareniaInitializerTag,
                () => { NativeEnvironment.Initialize(activity, activityDelegate); });
        }
    }
}
