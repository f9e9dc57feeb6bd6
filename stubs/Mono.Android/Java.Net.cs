// Stand-in for the Android device's Java runtime (java.net): managed peers with no Java object behind them.
using Android.Runtime;

namespace Java.Net
{
	[Register ("java/net/URL", DoNotGenerateAcw = true)]
	public sealed partial class URL : Java.Lang.Object
	{
	}
}
