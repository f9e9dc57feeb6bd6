// Stand-in for the Android device: the activity lifecycle events, process memory, storage and reflection calls Cyvinix.Core1.Android makes; no JVM runs, so Java queries give empty values.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;

namespace Lime
{
	public partial class ActivityDelegate
	{
		public event Action<Activity> Started;

		public event Action<Activity> Stopped;

		public event Action LowMemory;

		// The device never asks this process to trim its memory.
		public event Action<TrimMemory> TrimmingMemory;

		public void OnStart () => Started?.Invoke (Activity);

		public void OnStop () => Stopped?.Invoke (Activity);

		public void OnLowMemory () => LowMemory?.Invoke ();
	}
}

namespace Android.Content
{
	public enum TrimMemory
	{
	}
}

namespace Android.App
{
	public partial class ActivityManager
	{
		// The device lists no running processes.
		public IList<RunningAppProcessInfo> RunningAppProcesses { get; } = new List<RunningAppProcessInfo> ();

		public Android.OS.Debug.MemoryInfo[] GetProcessMemoryInfo (int[] pids)
		{
			var infos = new Android.OS.Debug.MemoryInfo[pids.Length];
			for (var i = 0; i < infos.Length; i++)
				infos[i] = new Android.OS.Debug.MemoryInfo ();
			return infos;
		}

		public partial class RunningAppProcessInfo : Java.Lang.Object
		{
			public int Pid { get; set; }
		}
	}
}

namespace Android.OS
{
	public static partial class Debug
	{
		public partial class MemoryInfo : Java.Lang.Object
		{
			public int TotalPrivateDirty { get; set; }
		}
	}
}

namespace Java.IO
{
	public partial class File
	{
		// The device's storage reports no space.
		public long FreeSpace => 0;

		public long TotalSpace => 0;
	}
}

namespace Java.Lang
{
	public sealed partial class Class
	{
		// No Java class can be loaded without a JVM.
		public static Class ForName (string className) => null;

		public static Class FromType (Type type) => null;

		public Java.Lang.Reflect.Method GetDeclaredMethod (string name, params Class[] parameterTypes) => null;
	}
}

namespace Java.Lang.Reflect
{
	public sealed partial class Method : Java.Lang.Object
	{
		public Java.Lang.Object Invoke (Java.Lang.Object obj, params Java.Lang.Object[] args) => null;
	}
}
