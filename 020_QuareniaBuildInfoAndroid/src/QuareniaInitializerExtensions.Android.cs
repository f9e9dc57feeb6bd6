/*
 * Registers, under BuildInfo's initializer tag, a callback that installs an AndroidBuildInfo into
 * the shared BuildInfo, with NativeEnvironment's tag passed alongside.
 */
using Quarenia.BuildInfo;
using Quarenia.Common.Initializer;
using Quarenia.Native.Android;

namespace Quarenia.BuildInfo.Android
{
    public static class QuareniaInitializerExtensions
    {
        public static void BuildInfo(this QuareniaInitializer quareniaInitializer)
        {
            quareniaInitializer.RegisterModule(global::Quarenia.BuildInfo.BuildInfo.QuareniaInitializerTag, () =>
            {
                // The constructor reads NativeEnvironment.Instance.Activity, so the native
                // environment must be ready when this runs.
                global::Quarenia.BuildInfo.BuildInfo.Initialize(new AndroidBuildInfo());
            }, NativeEnvironment.QuareniaInitializerTag);
        }
    }
}
