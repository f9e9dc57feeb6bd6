/*
 * Wraps a Java object that implements the callable interface. The constructor checks the
 * instance's type and pins a global reference to its class. Call looks up the Java method once and
 * converts the HashMap it returns into an IDictionary. n_Call runs in the other direction: it
 * calls the managed Call on the peer and hands the result to Java as a map. Dispose frees the
 * class reference.
 */
using Android.Runtime;
using Java.Interop;
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace Com.Telmeria.Xamarin.Support {

	/// <summary>
	/// Wraps a Java object that implements the callable interface so managed code can call it
	/// through ITelmeriaCallable.
	/// </summary>
	[global::Android.Runtime.RegisterAttribute ("com/telmeria/xamarin/support/TelmeriaCallable", DoNotGenerateAcw = true)]
	internal class ITelmeriaCallableInvoker : global::Java.Lang.Object, global::Com.Telmeria.Xamarin.Support.ITelmeriaCallable {

		static readonly JniPeerMembers _members = new XAPeerMembers ("com/telmeria/xamarin/support/TelmeriaCallable", typeof (ITelmeriaCallableInvoker));

		/// <summary>
		/// Global reference to the object's runtime class, used for the method lookup in Call and
		/// released in Dispose.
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

		public static global::Com.Telmeria.Xamarin.Support.ITelmeriaCallable? GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Support.ITelmeriaCallable> (handle, transfer);
		}

		/// <summary>
		/// Runs before the base constructor, so an object that is not an instance of the Java
		/// interface throws InvalidCastException before any peer exists.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle),
						"com.telmeria.xamarin.support.TelmeriaCallable"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			// The zero check and reset make a second Dispose skip the DeleteGlobalRef call.
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		public ITelmeriaCallableInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// The local class reference from GetObjectClass is turned into a global one and then
			// deleted, leaving one reference for the object's lifetime.
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		static Delegate? cb_call;
#pragma warning disable 0169
		static Delegate GetCallHandler ()
		{
			if (cb_call == null)
				cb_call = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_Call);
			return cb_call;
		}

		static IntPtr n_Call (IntPtr jnienv, IntPtr native__this)
		{
			// Finds the managed implementation for the Java object without taking the reference.
			// Its dictionary result is converted to a Java map local handle for the Java caller.
			global::Com.Telmeria.Xamarin.Support.ITelmeriaCallable? __this = global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Support.ITelmeriaCallable> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return global::Android.Runtime.JavaDictionary.ToLocalJniHandle (__this.Call ());
		}
#pragma warning restore 0169

		IntPtr id_call;
		public global::System.Collections.IDictionary Call ()
		{
			// Resolved lazily and cached per instance; the signature must match the Java method's
			// declared HashMap return type.
			if (id_call == IntPtr.Zero)
				id_call = JNIEnv.GetMethodID (class_ref, "call", "()Ljava/util/HashMap;");
			// FromJniHandle takes over the returned local reference and exposes the Java map as an
			// IDictionary.
			return global::Android.Runtime.JavaDictionary.FromJniHandle (JNIEnv.CallObjectMethod (Handle, id_call), JniHandleOwnership.TransferLocalRef);
		}

	}
}
