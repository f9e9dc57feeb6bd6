/*
 * Wraps a Java object that implements the listener interface so managed code can call it. The
 * constructor checks the instance's type and keeps a global reference to its class. OnAction uses
 * that class to look up the Java method once, then calls it. n_OnAction_I works the other way,
 * routing a Java call to the managed OnAction of the peer. Dispose releases the class reference.
 */
using Android.Runtime;
using Java.Interop;
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace Com.Telmeria.Xamarin.Listeners {

	[global::Android.Runtime.RegisterAttribute ("com/telmeria/xamarin/listeners/TelmeriaAlertToRateAppListener", DoNotGenerateAcw = true)]
	internal class ITelmeriaAlertToRateAppListenerInvoker : global::Java.Lang.Object, global::Com.Telmeria.Xamarin.Listeners.ITelmeriaAlertToRateAppListener {

		static readonly JniPeerMembers _members = new XAPeerMembers ("com/telmeria/xamarin/listeners/TelmeriaAlertToRateAppListener", typeof (ITelmeriaAlertToRateAppListenerInvoker));

		/// <summary>
		/// Per-instance global reference to the object's runtime class, not the interface. It is
		/// used for method lookup and must be freed in Dispose.
		/// </summary>
		IntPtr class_ref;

		static IntPtr java_class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		public static global::Com.Telmeria.Xamarin.Listeners.ITelmeriaAlertToRateAppListener? GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Listeners.ITelmeriaAlertToRateAppListener> (handle, transfer);
		}

		/// <summary>
		/// Runs before the base constructor, so an object of the wrong type throws
		/// InvalidCastException, naming both classes, before any peer is built.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle),
						"com.telmeria.xamarin.listeners.TelmeriaAlertToRateAppListener"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			// Checking for zero and then resetting means repeated Dispose calls delete the global
			// reference only once.
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		public ITelmeriaAlertToRateAppListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// GetObjectClass returns a local reference; it is promoted to a global one and the
			// local one deleted, so only the global reference outlives this call.
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		static Delegate? cb_onAction_I;
#pragma warning disable 0169
		static Delegate GetOnAction_IHandler ()
		{
			if (cb_onAction_I == null)
				cb_onAction_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_OnAction_I);
			return cb_onAction_I;
		}

		static void n_OnAction_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			// Finds the managed implementation for the Java object without taking its reference
			// and forwards the int unchanged.
			global::Com.Telmeria.Xamarin.Listeners.ITelmeriaAlertToRateAppListener? __this = global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Listeners.ITelmeriaAlertToRateAppListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.OnAction (p0);
		}
#pragma warning restore 0169

		IntPtr id_onAction_I;
		public unsafe void OnAction (int p0)
		{
			// Looked up on first call from the object's actual class and cached per instance, so
			// later calls skip the lookup.
			if (id_onAction_I == IntPtr.Zero)
				id_onAction_I = JNIEnv.GetMethodID (class_ref, "onAction", "(I)V");
			// One JValue slot carries the int argument for the "(I)V" signature.
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			JNIEnv.CallVoidMethod (Handle, id_onAction_I, __args);
		}

	}
}
