/*
 * Supplies the Android settings for bundle management. The server address is the given base URL
 * joined with the app's version name. Bundle info is fetched from a per-bundle Android JSON file
 * under that address. Local bundles are stored in the application-data folder, under the current
 * app domain's name. Built-in bundles are found as embedded resources of a loaded assembly whose
 * name matches the given one.
 */
using System;
using System.IO;
using System.Linq;
using Android.Content.PM;
using Lime;
using Environment = System.Environment;

namespace DlcBundles.Android
{
	public class DlcBundleManagerConfiguration : IDlcBundleManagerConfiguration
	{
		private readonly string serverUrl;
		private readonly string resourcesAssemblyName;
		private string gameVersion;

		public DlcBundleManagerConfiguration(string serverUrl, string resourcesAssemblyName)
		{
			this.serverUrl = serverUrl;
			this.resourcesAssemblyName = resourcesAssemblyName;
		}

		public BundleVersionInfo GetBundleVersionInfo(string bundleId)
		{
			return default(BundleVersionInfo);
		}

		public string GetLocalBundleStoragePath()
		{
			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AppDomain.CurrentDomain.FriendlyName);
		}

		public virtual bool CheckBundleIsBuiltIn(string bundleId, out string path, out string assemblyName)
		{
			assemblyName = resourcesAssemblyName;
			// SingleOrDefault throws if several loaded assemblies share this name; if none has it,
			// the bundle is reported as not built in and the path is null.
			var assembly = AppDomain.CurrentDomain.GetAssemblies().SingleOrDefault(a => a.GetName().Name == resourcesAssemblyName);
			if (assembly == null) {
				path = null;
				return false;
			}
			// For example, assembly "Res" and bundle "Main" give "Res.Main.Android", which must
			// match a manifest resource name exactly.
			path = resourcesAssemblyName + "." + bundleId + ".Android";
			return assembly.GetManifestResourceNames().Contains(path);
		}

		public virtual string GetAppVersion()
		{
			// The version name is read from the package manager once and then cached for later
			// calls.
			if (gameVersion == null) {
				string applicationId = ActivityDelegate.Instance.Activity.PackageName;
				var info = ActivityDelegate.Instance.Activity.PackageManager.GetPackageInfo(applicationId, 0);
				gameVersion = info.VersionName;
			}
			return gameVersion;
		}

		public virtual string GetPathToBundleInfo(string bundleId)
		{
			return Path.Combine(GetServerUrl(), bundleId + ".Android.json");
		}

		public string GetServerUrl()
		{
			return Path.Combine(serverUrl, GetAppVersion());
		}
	}
}
