// Stand-in for the Android device's Java runtime (org.json): managed peers with no Java object behind them.
using Android.Runtime;

namespace Org.Json
{
	[Register ("org/json/JSONObject", DoNotGenerateAcw = true)]
	public partial class JSONObject : Java.Lang.Object
	{
	}
}
