/*
 * Maps a Java enum to managed code. Each of the four static properties reads the matching static
 * field of the Java class through _members and returns its managed peer. ValueOf and Values call
 * the enum's static Java methods in the same way. The constructor is internal, so managed code
 * never creates constants of its own; every instance comes from a Java reference via GetObject.
 * Because constants are looked up on each access, comparing them relies on GetObject returning the
 * same peer for the same Java object.
 */
using Android.Runtime;
using Java.Interop;
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace Com.Telmeria.Xamarin.Support {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.telmeria.xamarin.support']/enum[@name='HsEnableContactUs']"
	[Register ("com/telmeria/xamarin/support/HsEnableContactUs", DoNotGenerateAcw=true)]
	public sealed class HsEnableContactUs : global::Java.Lang.Enum {

		// Metadata.xml XPath field reference: path="/api/package[@name='com.telmeria.xamarin.support']/enum[@name='HsEnableContactUs']/field[@name='AFTER_MARKING_ANSWER_UNHELPFUL']"
		[Register ("AFTER_MARKING_ANSWER_UNHELPFUL")]
		public static Com.Telmeria.Xamarin.Support.HsEnableContactUs AfterMarkingAnswerUnhelpful {
			// Each read queries Java again with a key of field name plus JNI type. GetObject takes
			// over the returned local reference, and the null-forgiving operator asserts that the
			// field is set.
			get {
				return GetObject<Com.Telmeria.Xamarin.Support.HsEnableContactUs> (_members.StaticFields.GetObjectValue ("AFTER_MARKING_ANSWER_UNHELPFUL.Lcom/telmeria/xamarin/support/HsEnableContactUs;").Handle, JniHandleOwnership.TransferLocalRef)!;
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.telmeria.xamarin.support']/enum[@name='HsEnableContactUs']/field[@name='AFTER_VIEWING_FAQS']"
		[Register ("AFTER_VIEWING_FAQS")]
		public static Com.Telmeria.Xamarin.Support.HsEnableContactUs AfterViewingFaqs {
			get {
				return GetObject<Com.Telmeria.Xamarin.Support.HsEnableContactUs> (_members.StaticFields.GetObjectValue ("AFTER_VIEWING_FAQS.Lcom/telmeria/xamarin/support/HsEnableContactUs;").Handle, JniHandleOwnership.TransferLocalRef)!;
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.telmeria.xamarin.support']/enum[@name='HsEnableContactUs']/field[@name='ALWAYS']"
		[Register ("ALWAYS")]
		public static Com.Telmeria.Xamarin.Support.HsEnableContactUs Always {
			get {
				return GetObject<Com.Telmeria.Xamarin.Support.HsEnableContactUs> (_members.StaticFields.GetObjectValue ("ALWAYS.Lcom/telmeria/xamarin/support/HsEnableContactUs;").Handle, JniHandleOwnership.TransferLocalRef)!;
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.telmeria.xamarin.support']/enum[@name='HsEnableContactUs']/field[@name='NEVER']"
		[Register ("NEVER")]
		public static Com.Telmeria.Xamarin.Support.HsEnableContactUs Never {
			get {
				return GetObject<Com.Telmeria.Xamarin.Support.HsEnableContactUs> (_members.StaticFields.GetObjectValue ("NEVER.Lcom/telmeria/xamarin/support/HsEnableContactUs;").Handle, JniHandleOwnership.TransferLocalRef)!;
			}
		}

		/// <summary>
		/// JNI class handle held by _members; ThresholdClass returns the same handle.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Only wraps a Java reference; transfer decides whether this peer owns it.
		/// </summary>
		internal HsEnableContactUs (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Shared lookup table for this enum's fields and static methods, keyed by name and JNI
		/// signature.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/telmeria/xamarin/support/HsEnableContactUs", typeof (HsEnableContactUs));

		// Metadata.xml XPath method reference: path="/api/package[@name='com.telmeria.xamarin.support']/enum[@name='HsEnableContactUs']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("valueOf", "(Ljava/lang/String;)Lcom/telmeria/xamarin/support/HsEnableContactUs;", "")]
		public static unsafe Com.Telmeria.Xamarin.Support.HsEnableContactUs ValueOf (string p0)
		{
			// The name becomes a Java string local reference, which is deleted in finally even
			// when valueOf throws.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				// Java's valueOf matches the constant's Java name exactly. For example, "ALWAYS"
				// matches, while "Always" (the managed property name) makes Java throw.
				var __rm = _members.StaticMethods.InvokeObjectMethod ("valueOf.(Ljava/lang/String;)Lcom/telmeria/xamarin/support/HsEnableContactUs;", __args);
				return GetObject<Com.Telmeria.Xamarin.Support.HsEnableContactUs> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.telmeria.xamarin.support']/enum[@name='HsEnableContactUs']/method[@name='values' and count(parameter)=0]"
		[Register ("values", "()[Lcom/telmeria/xamarin/support/HsEnableContactUs;", "")]
		public static unsafe Com.Telmeria.Xamarin.Support.HsEnableContactUs[]? Values ()
		{
			// Calls the Java values() method and converts the returned array into a managed array
			// of peers, taking over the array's local reference. The order is the Java declaration
			// order.
			return (Com.Telmeria.Xamarin.Support.HsEnableContactUs?[]?) JNIEnv.GetArray (_members.StaticMethods.InvokeObjectMethod ("values.()[Lcom/telmeria/xamarin/support/HsEnableContactUs;", null).Handle, JniHandleOwnership.TransferLocalRef, typeof (Com.Telmeria.Xamarin.Support.HsEnableContactUs));
		}

	}
}
