// Stand-in for the Android device's Java runtime (java.util): managed peers with no Java object behind them.
using Android.Runtime;

namespace Java.Util
{
	[Register ("java/util/Date", DoNotGenerateAcw = true)]
	public partial class Date : Java.Lang.Object
	{
	}

	[Register ("java/util/Locale", DoNotGenerateAcw = true)]
	public sealed partial class Locale : Java.Lang.Object
	{
	}

	[Register ("java/util/LinkedHashMap", DoNotGenerateAcw = true)]
	public partial class LinkedHashMap : Java.Lang.Object
	{
	}
}

namespace Java.Util.Concurrent
{
	[Register ("java/util/concurrent/ExecutorService", DoNotGenerateAcw = true)]
	public partial interface IExecutorService : IJavaObject
	{
	}
}
