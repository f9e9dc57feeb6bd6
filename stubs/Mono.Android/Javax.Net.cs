// Stand-in for the Android device's Java runtime (javax.net): managed peers with no Java object behind them.
using Android.Runtime;

namespace Javax.Net.Ssl
{
	[Register ("javax/net/ssl/SSLSocketFactory", DoNotGenerateAcw = true)]
	public abstract partial class SSLSocketFactory : Java.Lang.Object
	{
	}
}
