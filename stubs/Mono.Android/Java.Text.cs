// Stand-in for the Android device's Java runtime (java.text): managed peers with no Java object behind them.
using Android.Runtime;

namespace Java.Text
{
	[Register ("java/text/SimpleDateFormat", DoNotGenerateAcw = true)]
	public partial class SimpleDateFormat : Java.Lang.Object
	{
	}
}
