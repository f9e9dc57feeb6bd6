/*
 * Exposes the Java enum com/evdemex/sdk/EvdemexTrackingState to C#. Each static property reads one
 * Java enum constant by field name, and ValueOf and Values call the enum's static lookup methods.
 * Every member resolves the Java class, its fields and its methods through the single shared
 * _members table. Each result is wrapped with GetObject or GetArray, so the managed side takes
 * over the local JNI reference that Java returned.
 */
using Android.Runtime;
using Java.Interop;
using System;
using Java.Lang;

namespace Com.Evdemex.Sdk {
	// Metadata.xml XPath enum reference: path="/api/package[@name='com.evdemex.sdk']/enum[@name='EvdemexTrackingState']"
	[Register ("com/evdemex/sdk/EvdemexTrackingState", DoNotGenerateAcw=true)]
	public sealed class EvdemexTrackingState : global::Java.Lang.Enum {

		[Register ("EVENT_SENDING_PAUSED")]
		public static global::Com.Evdemex.Sdk.EvdemexTrackingState EventSendingPaused {
			get {
				// The field id joins the Java field name and its JNI type signature. The property
				// reads the static field again on every get and does not cache the wrapper.
				const string __id = "EVENT_SENDING_PAUSED.Lcom/evdemex/sdk/EvdemexTrackingState;";
				var __v = _members.StaticFields.GetObjectValue (__id);
				// TransferLocalRef hands the local reference returned by GetObjectValue to the
				// wrapper, which then owns it and releases it.
				return global::Java.Lang.Object.GetObject<Com.Evdemex.Sdk.EvdemexTrackingState> (__v.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		[Register ("STARTED")]
		public static global::Com.Evdemex.Sdk.EvdemexTrackingState Started {
			get {
				const string __id = "STARTED.Lcom/evdemex/sdk/EvdemexTrackingState;";
				var __v = _members.StaticFields.GetObjectValue (__id);
				// The same read-and-wrap pattern as EventSendingPaused; only the field id differs.
				return global::Java.Lang.Object.GetObject<Com.Evdemex.Sdk.EvdemexTrackingState> (__v.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		[Register ("STOPPED")]
		public static global::Com.Evdemex.Sdk.EvdemexTrackingState Stopped {
			get {
				const string __id = "STOPPED.Lcom/evdemex/sdk/EvdemexTrackingState;";
				var __v = _members.StaticFields.GetObjectValue (__id);
				return global::Java.Lang.Object.GetObject<Com.Evdemex.Sdk.EvdemexTrackingState> (__v.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		[Register ("UNKNOWN")]
		public static global::Com.Evdemex.Sdk.EvdemexTrackingState Unknown {
			get {
				const string __id = "UNKNOWN.Lcom/evdemex/sdk/EvdemexTrackingState;";
				var __v = _members.StaticFields.GetObjectValue (__id);
				return global::Java.Lang.Object.GetObject<Com.Evdemex.Sdk.EvdemexTrackingState> (__v.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}
		/// <summary>
		/// The raw JNI class handle, taken from the same lazily resolved class that _members uses.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Created once for the type. It looks up Java members by the name.signature strings used
		/// in this class and maps the Java class to this managed type.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/EvdemexTrackingState", typeof (EvdemexTrackingState));

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java reference and creates no Java object. Enum values are reached
		/// through the static properties, ValueOf or Values.
		/// </summary>
		internal EvdemexTrackingState (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}


		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/enum[@name='EvdemexTrackingState']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("valueOf", "(Ljava/lang/String;)Lcom/evdemex/sdk/EvdemexTrackingState;", "")]
		public static new unsafe global::Com.Evdemex.Sdk.EvdemexTrackingState ValueOf (string name)
		{
			// The Java string is a local reference owned by this method, so the finally block
			// deletes it whether or not the call throws. A name that matches no constant makes the
			// Java valueOf throw.
			IntPtr native_name = JNIEnv.NewString (name);
			const string __id = "valueOf.(Ljava/lang/String;)Lcom/evdemex/sdk/EvdemexTrackingState;";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_name);
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				return global::Java.Lang.Object.GetObject<Com.Evdemex.Sdk.EvdemexTrackingState> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_name);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/enum[@name='EvdemexTrackingState']/method[@name='values' and count(parameter)=0]"
		[Register ("values", "()[Lcom/evdemex/sdk/EvdemexTrackingState;", "")]
		public static unsafe global::Com.Evdemex.Sdk.EvdemexTrackingState[] Values ()
		{
			// values takes no parameters, so null is passed in place of an argument array.
			const string __id = "values.()[Lcom/evdemex/sdk/EvdemexTrackingState;";
			var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
			// GetArray builds a managed array of EvdemexTrackingState wrappers from the returned
			// Java array and takes over that array's local reference.
			return (global::Com.Evdemex.Sdk.EvdemexTrackingState[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::Com.Evdemex.Sdk.EvdemexTrackingState));
		}

	}
}
