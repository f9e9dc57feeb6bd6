/*
 * Wraps a Java event record with a Long id, an event string and a user id, plus a Long count that
 * lives on the Java class itself, so C# can create one and read or write its fields through JNI.
 * Instance properties go to the fields of one Java object. EventCount instead reads and writes a
 * static field, so it needs no object and its value is shared by every instance. All access runs
 * through the shared _members table. Only a no-argument constructor is offered, so fields are
 * filled in after creation.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Evdemex.Sdk.Localstorage
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/class[@name='EvdemexEventItem']"
	[global::Android.Runtime.RegisterAttribute ("com/evdemex/sdk/localstorage/EvdemexEventItem", DoNotGenerateAcw = true)]
	public class EvdemexEventItem : global::Java.Lang.Object {
		// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/class[@name='EvdemexEventItem']/field[@name='eventCount']"
		[Register ("eventCount")]
		[global::System.Obsolete]
		public static global::Java.Lang.Long EventCount {
			get {
				// The static field is read without an instance. GetObject wraps the returned local
				// reference as a Java Long and, with TransferLocalRef, takes over releasing it.
				return global::Java.Lang.Object.GetObject<global::Java.Lang.Long> (_members.StaticFields.GetObjectValue ("eventCount.Ljava/lang/Long;").Handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				// ToLocalJniHandle gives a fresh local reference to the Java Long being stored. It
				// is deleted in finally once the static field holds its own reference.
				IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
				try {
					_members.StaticFields.SetValue ("eventCount.Ljava/lang/Long;", new JniObjectReference (native_value));
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/class[@name='EvdemexEventItem']/field[@name='id']"
		[Register ("id")]
		[global::System.Obsolete]
		public global::Java.Lang.Long Id {
			get {
				// Id is a Java Long object rather than a C# long, so the field can hold no value
				// at all; converting it to a number is left to the caller.
				return global::Java.Lang.Object.GetObject<global::Java.Lang.Long> (_members.InstanceFields.GetObjectValue ("id.Ljava/lang/Long;", this).Handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
				try {
					_members.InstanceFields.SetValue ("id.Ljava/lang/Long;", this, new JniObjectReference (native_value));
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}
		// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/class[@name='EvdemexEventItem']/field[@name='event']"
		[Register ("event")]
		[global::System.Obsolete]
		public string Event {
			get {
				return JNIEnv.GetString (_members.InstanceFields.GetObjectValue ("event.Ljava/lang/String;", this).Handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				// The string write follows the same steps as Id: make a local reference, store it
				// in the field, and release it in finally whether or not the store threw.
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					_members.InstanceFields.SetValue ("event.Ljava/lang/String;", this, new JniObjectReference (native_value));
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}
		// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/class[@name='EvdemexEventItem']/field[@name='userId']"
		[Register ("userId")]
		[global::System.Obsolete]
		public string UserId {
			get {
				return JNIEnv.GetString (_members.InstanceFields.GetObjectValue ("userId.Ljava/lang/String;", this).Handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					_members.InstanceFields.SetValue ("userId.Ljava/lang/String;", this, new JniObjectReference (native_value));
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}
		/// <summary>
		/// Java class handle for this type, taken from _members and kept internal so other code in
		/// the assembly can use the Java class directly.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsableAttribute (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsableAttribute (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsableAttribute (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Lets the runtime wrap an existing Java event object; transfer decides whether this
		/// wrapper owns the given reference.
		/// </summary>
		protected EvdemexEventItem (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Built once per class; the static count, the instance fields and the constructor all look
		/// up their Java members through this table.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/localstorage/EvdemexEventItem", typeof (EvdemexEventItem));

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/class[@name='EvdemexEventItem']/constructor[@name='EvdemexEventItem' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe EvdemexEventItem () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A wrapper that already has a Java object attached skips creation, so no second Java
			// object is made.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// With no arguments, null is passed in place of an argument array. The Java object
				// is still bound with SetHandle before FinishCreateInstance completes it.
				var __r = _members.InstanceMethods.StartCreateInstance ("()V", this.GetType (), null);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}
	}
}
