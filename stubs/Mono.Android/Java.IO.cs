// Stand-in for the Android device's Java runtime (java.io): managed peers with no Java object behind them.
using Android.Runtime;

namespace Java.IO
{
	[Register ("java/io/Serializable", DoNotGenerateAcw = true)]
	public partial interface ISerializable : IJavaObject
	{
	}

	[Register ("java/io/File", DoNotGenerateAcw = true)]
	public partial class File : Java.Lang.Object
	{
	}
}
