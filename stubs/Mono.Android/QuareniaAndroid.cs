// Stand-in for the Android device's Java runtime: the members the Quarenia Android parts call; no JVM runs here, so Java calls give empty values.
using System.IO;

namespace Java.IO
{
	public partial class File
	{
		public File (string pathname)
		{
			Path = pathname;
		}

		public string Path { get; }
	}
}

namespace Java.Lang
{
	public partial class ProcessBuilder : Object
	{
		public ProcessBuilder (params string[] command)
		{
		}

		// No Android shell runs on this machine: the process has ended at once with no output.
		public Process Start () => new Process ();
	}

	public partial class Process : Object
	{
		public bool IsAlive => false;

		public Stream InputStream { get; } = Stream.Null;
	}
}

namespace Java.Math
{
	public partial class BigDecimal : Java.Lang.Number
	{
	}
}

namespace Java.Util
{
	public sealed partial class Currency : Java.Lang.Object
	{
	}
}

namespace Org.Json
{
	public partial class JSONObject
	{
		public bool Has (string name) => false;
		public Java.Lang.Object Get (string name) => null;
		public string GetString (string name) => null;
		public JSONObject GetJSONObject (string name) => null;
	}

	public partial class JSONArray : Java.Lang.Object
	{
		public int Length () => 0;
		public JSONObject GetJSONObject (int index) => null;
	}
}

namespace Android.Runtime
{
	public static partial class Extensions
	{
		public static TResult JavaCast<TResult> (this IJavaObject instance) where TResult : class, IJavaObject => instance as TResult;
	}
}
