/*
 * Gives managed code three string getters for SIM country ISO, SIM operator and SIM operator name,
 * through two wrappers around one Java interface. AndroidTelephonyManagerWrapper binds a concrete
 * Java class built from an Android Context and calls its getters through the shared peer-member
 * table. ITelephonyManagerInvoker wraps any Java object that implements the interface and calls
 * the same getters through method IDs it looks up lazily on that object's class. In both, each
 * string arrives as a Java local reference that is converted to a managed string and released,
 * while the static n_ methods carry Java calls into managed overrides.
 */
using System;
using Android.Runtime;
using Java.Interop;
using Com.Evdemex.Sdk.Device;
using Android.Content;
using Java.IO;

namespace Com.Evdemex.Sdk.Device
{
	/// <summary>
	/// Binding for the Java telephony wrapper that exposes the SIM country
	/// code, the SIM operator code and the SIM operator name.
	/// </summary>
	[global::Android.Runtime.Register ("com/evdemex/sdk/device/AndroidTelephonyManagerWrapper", DoNotGenerateAcw=true)]
	public class AndroidTelephonyManagerWrapper : global::Java.Lang.Object, global::Com.Evdemex.Sdk.Device.ITelephonyManager
	{
		/// <summary>
		/// One table per Java class; it resolves and caches the method IDs for the "name.signature"
		/// keys used by the getters below.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/device/AndroidTelephonyManagerWrapper", typeof (AndroidTelephonyManagerWrapper));

		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// ThresholdClass and ThresholdType identify the exact bound class, so on a managed
		/// subclass the getters call the Java implementation non-virtually instead of looping back
		/// into a managed override.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Binds to a Java object that already exists.
		/// </summary>
		protected AndroidTelephonyManagerWrapper (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.evdemex.sdk.device']/class[@name='AndroidTelephonyManagerWrapper']/constructor[@name='AndroidTelephonyManagerWrapper' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register (".ctor", "(Landroid/content/Context;)V", "")]
		public unsafe AndroidTelephonyManagerWrapper (global::Android.Content.Context context) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero handle means the managed peer is already bound, so returning keeps it
			// from creating a second Java instance.
			if (Handle != IntPtr.Zero)
				return;

			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null context reaches the Java constructor as null.
				__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;)V", GetType (), __args);
				// The wrapper takes ownership of the new local reference.
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;)V", this, __args);
			} finally {
				// Keeps the context alive until the Java constructor has used its handle.
				global::System.GC.KeepAlive (context);
			}
		}

		static Delegate cb_getSimCountryIso;
#pragma warning disable 0169
		/// <summary>
		/// Created on the first request and reused; the runtime asks for it by the handler name in
		/// the Register attribute when a managed subclass overrides SimCountryIso.
		/// </summary>
		static Delegate GetGetSimCountryIsoHandler ()
		{
			if (cb_getSimCountryIso == null)
				cb_getSimCountryIso = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetSimCountryIso);
			return cb_getSimCountryIso;
		}

		static IntPtr n_GetSimCountryIso (IntPtr jnienv, IntPtr native__this)
		{
			// The incoming reference stays owned by Java, so it is not transferred to the wrapper.
			global::Com.Evdemex.Sdk.Device.AndroidTelephonyManagerWrapper __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Device.AndroidTelephonyManagerWrapper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// NewString gives Java a new local reference to a Java copy of the managed value.
			return JNIEnv.NewString (__this.SimCountryIso);
		}
#pragma warning restore 0169

		public unsafe virtual string SimCountryIso {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.device']/class[@name='AndroidTelephonyManagerWrapper']/method[@name='getSimCountryIso' and count(parameter)=0]"
			[Register ("getSimCountryIso", "()Ljava/lang/String;", "GetGetSimCountryIsoHandler")]
			get {
				// TransferLocalRef makes GetString release the returned local reference after
				// converting it to a managed string.
				return JNIEnv.GetString (_members.InstanceMethods.InvokeVirtualObjectMethod ("getSimCountryIso.()Ljava/lang/String;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getSimOperator;
#pragma warning disable 0169
		/// <summary>
		/// Uses the same lazy delegate pattern as SimCountryIso, bound to getSimOperator.
		/// </summary>
		static Delegate GetGetSimOperatorHandler ()
		{
			if (cb_getSimOperator == null)
				cb_getSimOperator = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetSimOperator);
			return cb_getSimOperator;
		}

		static IntPtr n_GetSimOperator (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Device.AndroidTelephonyManagerWrapper __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Device.AndroidTelephonyManagerWrapper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.SimOperator);
		}
#pragma warning restore 0169

		public unsafe virtual string SimOperator {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.device']/class[@name='AndroidTelephonyManagerWrapper']/method[@name='getSimOperator' and count(parameter)=0]"
			[Register ("getSimOperator", "()Ljava/lang/String;", "GetGetSimOperatorHandler")]
			get {
				// Follows the same call path as SimCountryIso, with its own name and signature
				// key.
				return JNIEnv.GetString (_members.InstanceMethods.InvokeVirtualObjectMethod ("getSimOperator.()Ljava/lang/String;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getSimOperatorName;
#pragma warning disable 0169
		/// <summary>
		/// Uses the same lazy delegate pattern, bound to getSimOperatorName.
		/// </summary>
		static Delegate GetGetSimOperatorNameHandler ()
		{
			if (cb_getSimOperatorName == null)
				cb_getSimOperatorName = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetSimOperatorName);
			return cb_getSimOperatorName;
		}

		static IntPtr n_GetSimOperatorName (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Device.AndroidTelephonyManagerWrapper __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Device.AndroidTelephonyManagerWrapper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Turns the managed override's result into a Java string that the caller owns.
			return JNIEnv.NewString (__this.SimOperatorName);
		}
#pragma warning restore 0169

		public unsafe virtual string SimOperatorName {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.device']/class[@name='AndroidTelephonyManagerWrapper']/method[@name='getSimOperatorName' and count(parameter)=0]"
			[Register ("getSimOperatorName", "()Ljava/lang/String;", "GetGetSimOperatorNameHandler")]
			get {
				return JNIEnv.GetString (_members.InstanceMethods.InvokeVirtualObjectMethod ("getSimOperatorName.()Ljava/lang/String;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

	}

	/// <summary>
	/// Invoker for Java objects implementing ITelephonyManager.
	/// </summary>
	[global::Android.Runtime.Register ("com/evdemex/sdk/device/ITelephonyManager", DoNotGenerateAcw=true)]
	internal class ITelephonyManagerInvoker : global::Java.Lang.Object, global::Com.Evdemex.Sdk.Device.ITelephonyManager
	{
		/// <summary>
		/// Keyed by the interface name; java_class_ref is only used to validate handles, while
		/// calls go through class_ref.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/device/ITelephonyManager", typeof (ITelephonyManagerInvoker));

		/// <summary>
		/// A global reference to the wrapped object's concrete class; it must stay held while the
		/// cached method IDs below are used, and it is released in Dispose.
		/// </summary>
		global::System.IntPtr class_ref;

		static IntPtr java_class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Hides the base GetObject so that lookups made through this type return the interface.
		/// </summary>
		public static new global::Com.Evdemex.Sdk.Device.ITelephonyManager GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Device.ITelephonyManager> (handle, transfer);
		}

		static IntPtr Validate (IntPtr handle)
		{
			// Rejects a handle whose object does not implement the interface before the base
			// constructor binds it, and names the object's actual Java class in the message.
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.evdemex.sdk.device.ITelephonyManager"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			// Checking and then zeroing means repeated Dispose calls delete the global reference
			// only once.
			if (this.class_ref != IntPtr.Zero)
				global::Android.Runtime.JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		public ITelephonyManagerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// The local class reference is promoted to a global one so it survives past this JNI
			// frame, and the local is deleted right after.
			IntPtr c = JNIEnv.GetObjectClass (Handle);
			this.class_ref = JNIEnv.NewGlobalRef (c);
			JNIEnv.DeleteLocalRef (c);
		}

		static Delegate cb_getSimCountryIso;
#pragma warning disable 0169
		static Delegate GetGetSimCountryIsoHandler ()
		{
			if (cb_getSimCountryIso == null)
				cb_getSimCountryIso = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetSimCountryIso);
			return cb_getSimCountryIso;
		}

		static IntPtr n_GetSimCountryIso (IntPtr jnienv, IntPtr native__this)
		{
			// Java owns the incoming reference; only the returned string is new.
			global::Com.Evdemex.Sdk.Device.ITelephonyManager __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Device.ITelephonyManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.SimCountryIso);
		}
#pragma warning restore 0169

		/// <summary>
		/// Zero until SimCountryIso is first read, then cached for the life of this invoker.
		/// </summary>
		IntPtr id_getSimCountryIso;
		public string SimCountryIso {
			get {
				if (id_getSimCountryIso == IntPtr.Zero)
					id_getSimCountryIso = JNIEnv.GetMethodID (class_ref, "getSimCountryIso", "()Ljava/lang/String;");
				// CallObjectMethod returns a local reference, and TransferLocalRef lets GetString
				// free it after copying the text.
				return JNIEnv.GetString (JNIEnv.CallObjectMethod (Handle, id_getSimCountryIso), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getSimOperator;
#pragma warning disable 0169
		static Delegate GetGetSimOperatorHandler ()
		{
			if (cb_getSimOperator == null)
				cb_getSimOperator = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetSimOperator);
			return cb_getSimOperator;
		}

		static IntPtr n_GetSimOperator (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Device.ITelephonyManager __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Device.ITelephonyManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.SimOperator);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached the same way as id_getSimCountryIso.
		/// </summary>
		IntPtr id_getSimOperator;
		public string SimOperator {
			get {
				if (id_getSimOperator == IntPtr.Zero)
					id_getSimOperator = JNIEnv.GetMethodID (class_ref, "getSimOperator", "()Ljava/lang/String;");
				// Handles the local reference the same way as SimCountryIso.
				return JNIEnv.GetString (JNIEnv.CallObjectMethod (Handle, id_getSimOperator), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getSimOperatorName;
#pragma warning disable 0169
		static Delegate GetGetSimOperatorNameHandler ()
		{
			if (cb_getSimOperatorName == null)
				cb_getSimOperatorName = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetSimOperatorName);
			return cb_getSimOperatorName;
		}

		static IntPtr n_GetSimOperatorName (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Device.ITelephonyManager __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Device.ITelephonyManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.SimOperatorName);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached on the first read of SimOperatorName.
		/// </summary>
		IntPtr id_getSimOperatorName;
		public string SimOperatorName {
			get {
				if (id_getSimOperatorName == IntPtr.Zero)
					id_getSimOperatorName = JNIEnv.GetMethodID (class_ref, "getSimOperatorName", "()Ljava/lang/String;");
				// GetString releases the result's local reference.
				return JNIEnv.GetString (JNIEnv.CallObjectMethod (Handle, id_getSimOperatorName), JniHandleOwnership.TransferLocalRef);
			}
		}

	}
}
