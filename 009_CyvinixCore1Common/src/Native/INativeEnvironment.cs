using System;
using System.IO;
using Cyvinix.Core1.Common.StorageManagement;

namespace Cyvinix.Core1.Common.Native
{
	/// <summary>
	/// The platform services the common code needs: session and memory events, bundle locations,
	/// built-in settings and disk space.
	/// </summary>
	public interface INativeEnvironment
	{
		event Action LowMemoryRisen;
		event Action SessionBegan;
		event Action SessionEnded;
		void OnInitializing();
		string ProcessBundleShortNameToPlatformDependent(string bundleShortName);
		bool TryGetResourceAssembly(out string assemblyName);
		long GetProcessSystemMemoryUsageBytes();
		Stream GetBuiltInSettingsFileStream();
		bool CheckBundleIsBuiltIn(string bundleId, out string path, out string assemblyName);
		StorageManager.INativeEnvironment CreateStorageManagerNativeEnvironment();
	}
}
