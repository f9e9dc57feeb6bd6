/*
 * Builds a Java object from a map of string keys to Java objects and a string array. The
 * constructor is the only member that does any work. It converts both arguments to JNI references,
 * runs the Java constructor through the shared _members table, copies the array's elements back
 * into the managed array, and releases the local references.
 */
using Android.Runtime;
using Java.Interop;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

namespace Com.Telmeria.Xamarin.Support {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.telmeria.xamarin.support']/class[@name='XamarinMetaDataCallable']"
	[Register ("com/telmeria/xamarin/support/XamarinMetaDataCallable", DoNotGenerateAcw=true)]
	public class XamarinMetaDataCallable : global::Java.Lang.Object {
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

		protected XamarinMetaDataCallable (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static readonly JniPeerMembers _members = new XAPeerMembers ("com/telmeria/xamarin/support/XamarinMetaDataCallable", typeof (XamarinMetaDataCallable));

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.telmeria.xamarin.support']/class[@name='XamarinMetaDataCallable']/constructor[@name='XamarinMetaDataCallable' and count(parameter)=2 and parameter[1][@type='java.util.Map&lt;java.lang.String, java.lang.Object&gt;'] and parameter[2][@type='java.lang.String[]']]"
		[Register (".ctor", "(Ljava/util/Map;[Ljava/lang/String;)V", "")]
		public unsafe XamarinMetaDataCallable (global::System.Collections.Generic.IDictionary<string, global::Java.Lang.Object?>? p0, string[]? p1) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero Handle means a Java peer already exists, so constructing another would
			// leave this managed object tied to two Java objects.
			if (Handle != IntPtr.Zero)
				return;

			// Converts the dictionary into a Java Map local reference, which is released in
			// finally.
			IntPtr native_p0 = global::Android.Runtime.JavaDictionary<string, global::Java.Lang.Object>.ToLocalJniHandle (p0);
			// Creates a Java string array filled from p1, matching the second JNI argument.
			IntPtr native_p1 = JNIEnv.NewArray (p1);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_p0);
				__args [1] = new JniArgumentValue (native_p1);
				// The new Java object is bound to this peer before its constructor runs, so Java
				// callbacks during construction find it.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Ljava/util/Map;[Ljava/lang/String;)V", GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Ljava/util/Map;[Ljava/lang/String;)V", this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
				// Copies back any elements the Java constructor changed, then frees the array's
				// local reference, only when p1 was given.
				if (p1 != null) {
					JNIEnv.CopyArray (native_p1, p1);
					JNIEnv.DeleteLocalRef (native_p1);
				}
				// Keeps both arguments reachable until the Java constructor and the copy-back have
				// finished.
				GC.KeepAlive (p0);
				GC.KeepAlive (p1);
			}
		}

	}
}
