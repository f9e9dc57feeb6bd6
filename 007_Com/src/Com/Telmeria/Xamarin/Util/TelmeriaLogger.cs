/*
 * Static access to five Java log methods. V, D, I, W and E each pass the tag and message to Log,
 * together with the encoded name and signature of the matching Java static method. Log turns both
 * strings into JNI local refs, invokes the static void method, and deletes the refs in a finally
 * block, even when the call throws.
 */
using Android.Runtime;
using Java.Interop;
using System;

namespace Com.Telmeria.Xamarin.Util {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.telmeria.xamarin.util']/class[@name='TelmeriaLogger']"
	[Register ("com/telmeria/xamarin/util/TelmeriaLogger", DoNotGenerateAcw=true)]
	public class TelmeriaLogger : global::Java.Lang.Object {

		/// <summary>
		/// One per class; static calls are resolved through the Java class with this name.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/telmeria/xamarin/util/TelmeriaLogger", typeof (TelmeriaLogger));

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected TelmeriaLogger (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		[Register ("v", "(Ljava/lang/String;Ljava/lang/String;)V", "")]
		public static void V (string tag, string message) => Log ("v.(Ljava/lang/String;Ljava/lang/String;)V", tag, message);

		[Register ("d", "(Ljava/lang/String;Ljava/lang/String;)V", "")]
		public static void D (string tag, string message) => Log ("d.(Ljava/lang/String;Ljava/lang/String;)V", tag, message);

		[Register ("i", "(Ljava/lang/String;Ljava/lang/String;)V", "")]
		public static void I (string tag, string message) => Log ("i.(Ljava/lang/String;Ljava/lang/String;)V", tag, message);

		[Register ("w", "(Ljava/lang/String;Ljava/lang/String;)V", "")]
		public static void W (string tag, string message) => Log ("w.(Ljava/lang/String;Ljava/lang/String;)V", tag, message);

		[Register ("e", "(Ljava/lang/String;Ljava/lang/String;)V", "")]
		public static void E (string tag, string message) => Log ("e.(Ljava/lang/String;Ljava/lang/String;)V", tag, message);

		/// <summary>
		/// encodedMember is "name.signature". For example,
		/// "w.(Ljava/lang/String;Ljava/lang/String;)V" selects the Java static w(String, String).
		/// </summary>
		static unsafe void Log (string encodedMember, string tag, string message)
		{
			IntPtr native_tag = JNIEnv.NewString (tag);
			IntPtr native_message = JNIEnv.NewString (message);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_tag);
				__args [1] = new JniArgumentValue (native_message);
				// Static dispatch, so no instance handle is needed.
				_members.StaticMethods.InvokeVoidMethod (encodedMember, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_tag);
				JNIEnv.DeleteLocalRef (native_message);
			}
		}
	}
}
