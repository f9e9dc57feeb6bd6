/*
 * Reads the app's version name and version code from Android's package manager, using the activity
 * held by NativeEnvironment, and exposes both as strings through IBuildInfo, captured once at
 * construction.
 */
using Android.App;
using Android.Content.PM;
using Quarenia.Native;
using Quarenia.Native.Android;

namespace Quarenia.BuildInfo.Android
{
    public class AndroidBuildInfo : IBuildInfo
    {
        public string VersionName { get; }
        public string VersionNumber { get; }

        public AndroidBuildInfo()
        {
            Activity activity = NativeEnvironment.Instance.Activity;

            string packageName = activity.PackageName;
            PackageInfo packageInfo = activity.PackageManager.GetPackageInfo(packageName, 0);
            this.VersionName = packageInfo.VersionName;
            // The "G" format writes the integer code as plain digits, so 42 becomes "42".
            this.VersionNumber = packageInfo.VersionCode.ToString("G");
        }
    }
}
