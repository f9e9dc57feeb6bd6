/*
 * A native environment that does nothing: its events are never raised, bundle names pass through
 * unchanged, lookups find nothing, and no storage environment is created.
 */
using System;
using System.IO;
using Cyvinix.Core1.Common.Native;
using Cyvinix.Core1.Common.StorageManagement;

/// <summary>The device as the engine sees it: no memory pressure and no built-in bundles.</summary>
internal class Device : INativeEnvironment
{
	public event Action LowMemoryRisen;
	public event Action SessionBegan;
	public event Action SessionEnded;
	public void OnInitializing() { }
	public string ProcessBundleShortNameToPlatformDependent(string bundleShortName) => bundleShortName;
	/// <summary>
	/// The assignment inside the comparison sets the out value to null and yields false in one
	/// expression.
	/// </summary>
	public bool TryGetResourceAssembly(out string assemblyName) => (assemblyName = null) != null;
	public long GetProcessSystemMemoryUsageBytes() => 0;
	public Stream GetBuiltInSettingsFileStream() => null;
	public bool CheckBundleIsBuiltIn(string bundleId, out string path, out string assemblyName) => (path = assemblyName = null) != null;
	public StorageManager.INativeEnvironment CreateStorageManagerNativeEnvironment() => null;
}
