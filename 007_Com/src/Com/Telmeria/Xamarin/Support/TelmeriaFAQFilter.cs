/*
 * Wraps a Java class as a managed peer. It keeps one JniPeerMembers instance, which resolves the
 * Java class and caches member lookups, keyed by the JNI class name.
 */
using Android.Runtime;
using Java.Interop;
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace Com.Telmeria.Xamarin.Support {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.telmeria.xamarin.support']/class[@name='TelmeriaFAQFilter']"
	[Register ("com/telmeria/xamarin/support/TelmeriaFAQFilter", DoNotGenerateAcw=true)]
	public class TelmeriaFAQFilter : global::Java.Lang.Object {

		/// <summary>
		/// Static, so one lookup cache is shared by every instance of this type; the string must
		/// match the Java class name.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/telmeria/xamarin/support/TelmeriaFAQFilter", typeof (TelmeriaFAQFilter));

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			// Returning the cached instance makes base-class member lookups target this Java
			// class.
			get { return _members; }
		}

		protected TelmeriaFAQFilter (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}
