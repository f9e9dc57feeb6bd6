/*
 * Supplies the Android side of the engine's native environment by forwarding activity lifecycle
 * and memory-pressure callbacks as events, reporting process memory, and locating built-in
 * settings and bundles inside embedded resource assemblies. Memory callbacks are wired in the
 * constructor, but the session events are wired only when OnInitializing runs. Resource lookups
 * scan only the loaded assemblies whose names appear in resourceAssemblyNames.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Util;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.Native;
using Lime;
using Environment = System.Environment;

namespace Cyvinix.Core1.Android;

public class NativeEnvironment : Core1.Common.Native.INativeEnvironment
{
	public event Action LowMemoryRisen
	{
		add => AnyLowMemoryRisen += value;
		remove => AnyLowMemoryRisen -= value;
	}

	/// <summary>
	/// Only assemblies with exactly these names are searched for settings and bundle resources.
	/// </summary>
	readonly HashSet<string> resourceAssemblyNames = ["Assets.Android", "Assets.Dev.Android"];
	readonly ActivityDelegate mainActivityDelegate;
	readonly string builtInSettingsFileName;
	readonly int inputDialogId;
	readonly int backgroundId;
	readonly int buttonOkId;
	readonly int userInputId;

	event Action AnyLowMemoryRisen;
	event Action SessionBegan;
	event Action SessionEnded;

	event Action INativeEnvironment.SessionBegan
	{
		add => SessionBegan += value;
		remove => SessionBegan -= value;
	}

	event Action INativeEnvironment.SessionEnded
	{
		add => SessionEnded += value;
		remove => SessionEnded -= value;
	}

	public NativeEnvironment(ActivityDelegate mainActivityDelegate, int inputDialogId, int backgroundId, int buttonOkId, int userInputId, string builtInSettingsFileName)
	{
		this.inputDialogId = inputDialogId;
		this.backgroundId = backgroundId;
		this.buttonOkId = buttonOkId;
		this.userInputId = userInputId;
		this.builtInSettingsFileName = builtInSettingsFileName;
		this.mainActivityDelegate = mainActivityDelegate;
		this.mainActivityDelegate.TrimmingMemory += OnTrimmingMemory;
		this.mainActivityDelegate.LowMemory += OnLowMemory;
	}

	void INativeEnvironment.OnInitializing()
	{
		// Subscribes to the shared ActivityDelegate.Instance, not the delegate passed to the
		// constructor, and a second call would raise each session event twice.
		ActivityDelegate.Instance.Started += _ => SessionBegan?.Invoke();
		ActivityDelegate.Instance.Stopped += _ => SessionEnded?.Invoke();
	}

	string INativeEnvironment.ProcessBundleShortNameToPlatformDependent(string bundleShortName)
	{
		return $"{bundleShortName}.Android";
	}

	bool INativeEnvironment.TryGetResourceAssembly(out string assemblyName)
	{
		assemblyName = "Assets.Android";
		return true;
	}

	/// <summary>
	/// Gets full process memory usage, i.e. is not equal to the application's usage.
	/// </summary>
	long INativeEnvironment.GetProcessSystemMemoryUsageBytes()
	{
		// Returns 0 instead of failing when the activity manager or the list of running processes
		// is unavailable.
		if ((Lime.ActivityDelegate.Instance.Activity.GetSystemService(global::Android.Content.Context.ActivityService) is not ActivityManager manager) || manager.RunningAppProcesses is not { } processes) {
			return 0;
		}

		if (manager.GetProcessMemoryInfo(processes.Select(info => info.Pid).ToArray()) is not { } matches) {
			return 0;
		}

		// TotalPrivateDirty is in kilobytes, so the sum is scaled to bytes: two processes at 30000
		// and 5000 kB give 35000 × 1024 = 35,840,000.
		return matches.Sum(info => info.TotalPrivateDirty) * 1024L;
	}

	Stream INativeEnvironment.GetBuiltInSettingsFileStream()
	{
		// Takes the first resource, in assembly enumeration order, whose name ends with
		// builtInSettingsFileName, and null means no resource assembly holds it.
		foreach (var (assembly, name) in from assembly in AppDomain.CurrentDomain.GetAssemblies() let assemblyName = assembly.GetName().Name where resourceAssemblyNames.Contains(assemblyName) select (assembly, name: assemblyName)) {
			var correctPath = assembly.GetManifestResourceNames().FirstOrDefault(p => p.EndsWith(builtInSettingsFileName));
			if (!string.IsNullOrEmpty(correctPath)) {
				return assembly.GetManifestResourceStream(correctPath);
			}
		}

		return null;
	}

	bool INativeEnvironment.CheckBundleIsBuiltIn(string bundleId, out string path, out string assemblyName)
	{
		foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies()) {
			var name = assembly.GetName().Name;
			if (!resourceAssemblyNames.Contains(name)) {
				continue;
			}

			assemblyName = name;
			// For bundle "Foo" in Assets.Android the expected resource is
			// "Assets.Android.Foo.Android". The out values are overwritten for each candidate
			// assembly and reset to null when none matches.
			path = $"{name}.{bundleId}.Android";
			if (assembly.GetManifestResourceNames().Contains(path)) {
				return true;
			}
		}

		assemblyName = null;
		path = null;
		return false;
	}

	Common.StorageManagement.StorageManager.INativeEnvironment INativeEnvironment.CreateStorageManagerNativeEnvironment()
	{
		return new StorageManagement.StorageManagerNativeEnvironment();
	}

	void OnTrimmingMemory(global::Android.Content.TrimMemory memory)
	{
		// The trim level is ignored, so any trim callback counts as a low-memory warning.
		AnyLowMemoryRisen?.Invoke();
	}

	void OnLowMemory()
	{
		AnyLowMemoryRisen?.Invoke();
	}
}
