/*
 * Abstracts the platform settings: server and bundle-info locations, app version, local storage
 * path, and built-in bundle lookup.
 */
namespace DlcBundles
{
	public interface IDlcBundleManagerConfiguration
	{
		string GetServerUrl();
		string GetPathToBundleInfo(string bundleId);
		string GetAppVersion();
		string GetLocalBundleStoragePath();
		bool CheckBundleIsBuiltIn(string bundleId, out string path, out string assemblyName);
		BundleVersionInfo GetBundleVersionInfo(string bundleId);
	}
}
