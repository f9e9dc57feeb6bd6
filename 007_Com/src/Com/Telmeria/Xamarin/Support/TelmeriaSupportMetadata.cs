/*
 * Wraps a Java object with two instance fields, issueTags (a string array) and metadataJson (a
 * string). The properties read and write those fields directly through JNI on every access, so
 * nothing is cached on the managed side. The public constructor builds the Java object from a
 * string and a string array. After the Java constructor returns, it copies the array's elements
 * back into the caller's managed array.
 */
using Android.Runtime;
using Java.Interop;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

namespace Com.Telmeria.Xamarin.Support {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.telmeria.xamarin.support']/class[@name='TelmeriaSupportMetadata']"
	[Register ("com/telmeria/xamarin/support/TelmeriaSupportMetadata", DoNotGenerateAcw=true)]
	public class TelmeriaSupportMetadata : global::Java.Lang.Object {
		// Metadata.xml XPath field reference: path="/api/package[@name='com.telmeria.xamarin.support']/class[@name='TelmeriaSupportMetadata']/field[@name='issueTags']"
		[Register ("issueTags")]
		public IList<string> IssueTags {
			get {
				// Each read fetches the field again and converts the Java string array, taking
				// over its local reference; the null-forgiving operator asserts the field is set.
				return JavaArray<string>.FromJniHandle (_members.InstanceFields.GetObjectValue ("issueTags.[Ljava/lang/String;", this).Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			set {
				// The list is converted into a new Java string array. The Java field keeps its own
				// reference to it, so the local one is deleted in finally once SetValue has run.
				IntPtr native_value = JavaArray<string>.ToLocalJniHandle (value);
				try {
					_members.InstanceFields.SetValue ("issueTags.[Ljava/lang/String;", this, new JniObjectReference (native_value));
				} finally {
				JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.telmeria.xamarin.support']/class[@name='TelmeriaSupportMetadata']/field[@name='metadataJson']"
		[Register ("metadataJson")]
		public string? MetadataJson {
			get {
				// Reads the field on each access; GetString converts it and releases the local
				// reference.
				return JNIEnv.GetString (_members.InstanceFields.GetObjectValue ("metadataJson.Ljava/lang/String;", this).Handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				// The Java field holds its own reference to the new string, so deleting the local
				// reference afterwards leaves the field intact.
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					_members.InstanceFields.SetValue ("metadataJson.Ljava/lang/String;", this, new JniObjectReference (native_value));
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		/// <summary>
		/// JNI class handle held by _members, shared by every instance.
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
		/// Wraps a Java reference that already exists; transfer says whether this peer owns it.
		/// </summary>
		protected TelmeriaSupportMetadata (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static readonly JniPeerMembers _members = new XAPeerMembers ("com/telmeria/xamarin/support/TelmeriaSupportMetadata", typeof (TelmeriaSupportMetadata));

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.telmeria.xamarin.support']/class[@name='TelmeriaSupportMetadata']/constructor[@name='TelmeriaSupportMetadata' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String[]']]"
		[Register (".ctor", "(Ljava/lang/String;[Ljava/lang/String;)V", "")]
		public unsafe TelmeriaSupportMetadata (string p0, string[] p1) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero Handle means the Java object already exists, so no second one is
			// constructed.
			if (Handle != IntPtr.Zero)
				return;

			IntPtr native_p0 = JNIEnv.NewString (p0);
			// Creates a Java array filled from the managed strings in p1.
			IntPtr native_p1 = JNIEnv.NewArray (p1);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_p0);
				__args [1] = new JniArgumentValue (native_p1);
				// SetHandle binds the new Java object before FinishCreateInstance runs its
				// constructor, so calls back during construction reach this peer.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Ljava/lang/String;[Ljava/lang/String;)V", GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Ljava/lang/String;[Ljava/lang/String;)V", this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
				// After the call, elements the Java constructor changed in the array are copied
				// back into p1. The array's local reference is then deleted.
				if (p1 != null) {
					JNIEnv.CopyArray (native_p1, p1);
					JNIEnv.DeleteLocalRef (native_p1);
				}
				// Keeps p1 reachable until the Java call and the copy-back are finished.
				GC.KeepAlive (p1);
			}
		}

	}
}
