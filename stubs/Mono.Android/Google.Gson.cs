// Stand-in for the Gson Java library on the Android device's Java runtime: the types the SDK bindings name, as empty peers.
using Android.Runtime;

namespace Google.Gson
{
	[Register ("com/google/gson/JsonElement", DoNotGenerateAcw = true)]
	public abstract partial class JsonElement : Java.Lang.Object
	{
	}

	[Register ("com/google/gson/JsonDeserializationContext", DoNotGenerateAcw = true)]
	public partial interface IJsonDeserializationContext : IJavaObject
	{
	}

	[Register ("com/google/gson/JsonDeserializer", DoNotGenerateAcw = true)]
	public partial interface IJsonDeserializer : IJavaObject
	{
		Java.Lang.Object Deserialize (JsonElement json, Java.Lang.Reflect.IType typeOfT, IJsonDeserializationContext context);
	}
}
