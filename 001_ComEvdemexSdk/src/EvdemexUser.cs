/*
 * Wraps a Java user object that holds two string identifiers and a verified flag, and exposes them
 * as managed properties. The public constructor creates the Java instance through the shared peer
 * member table `_members`. Each property getter and setter forwards to the matching Java accessor
 * by its JNI signature. The static `n_` methods carry calls the other way: when Java calls an
 * accessor, the delegate returned by the `Get…Handler` named in that accessor's `Register`
 * attribute rebuilds managed values from the JNI arguments and calls the virtual property.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Evdemex.Sdk {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexUser']"
	[global::Android.Runtime.Register ("com/evdemex/sdk/EvdemexUser", DoNotGenerateAcw=true)]
	public class EvdemexUser : global::Java.Lang.Object {
		/// <summary>
		/// Raw JNI handle of the Java class, read from `_members`, so every use shares the one
		/// class reference held by that table.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override IntPtr ThresholdClass {
			// Together with ThresholdType, tells the runtime which Java class and which managed
			// type this wrapper level stands for when it resolves calls against it.
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps a Java object that already exists instead of creating one; `transfer` says whether
		/// this wrapper takes over the reference in `javaReference` or leaves it with the caller.
		/// </summary>
		protected EvdemexUser (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// One table per class that resolves Java method IDs from signature strings and caches
		/// them, so repeated property calls don't look the methods up again.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/EvdemexUser", typeof (EvdemexUser));
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexUser']/constructor[@name='EvdemexUser' and count(parameter)=3 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='boolean']]"
		[Register (".ctor", "(Ljava/lang/String;Ljava/lang/String;Z)V", "")]
		public unsafe EvdemexUser (string? evdemexUserId, string? externalUserId, bool verified)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero Handle means a Java peer is already attached to this object, and
			// returning here avoids building a second Java instance for it.
			if (Handle != IntPtr.Zero)
				return;

			// Both IDs become JNI local string references for the call, and the finally block
			// releases them even if construction throws.
			IntPtr native_evdemexUserId = JNIEnv.NewString (evdemexUserId);
			IntPtr native_externalUserId = JNIEnv.NewString (externalUserId);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (native_evdemexUserId);
				__args [1] = new JniArgumentValue (native_externalUserId);
				__args [2] = new JniArgumentValue (verified);
				// StartCreateInstance gets this.GetType(), the actual type of the object being
				// built, which may be a subclass. The handle is set before FinishCreateInstance so
				// this object is already bound to the new Java instance when construction
				// completes with the same three arguments.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Ljava/lang/String;Ljava/lang/String;Z)V", this.GetType (), __args);
				// TransferLocalRef hands the local reference from StartCreateInstance over to this
				// object, which from then on owns its side of the Java instance.
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Ljava/lang/String;Ljava/lang/String;Z)V", this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_evdemexUserId);
				JNIEnv.DeleteLocalRef (native_externalUserId);
			}
		}

		public virtual unsafe string? ExternalUserId {
			[Register ("getExternalUserId", "()Ljava/lang/String;", "GetGetExternalUserIdHandler")]
			get {
				const string __id = "getExternalUserId.()Ljava/lang/String;";
				// The Java getter returns a local string reference, and TransferLocalRef lets
				// GetString turn it into a managed string and release the reference in one step.
				return JNIEnv.GetString (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}

			[Register ("setExternalUserId", "(Ljava/lang/String;)V", "GetSetExternalUserId_Ljava_lang_String_Handler")]
			set {
				const string __id = "setExternalUserId.(Ljava/lang/String;)V";
				// The managed value becomes a new Java string only for the duration of the call,
				// and its local reference is freed in finally even if the Java setter throws.
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_value);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		public virtual unsafe string? EvdemexUserId {
			[Register ("getEvdemexUserId", "()Ljava/lang/String;", "GetGetEvdemexUserIdHandler")]
			get {
				const string __id = "getEvdemexUserId.()Ljava/lang/String;";
				return JNIEnv.GetString (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}

			[Register ("setEvdemexUserId", "(Ljava/lang/String;)V", "GetSetEvdemexUserId_Ljava_lang_String_Handler")]
			set {
				const string __id = "setEvdemexUserId.(Ljava/lang/String;)V";
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_value);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		public virtual unsafe bool Verified {
			[Register ("isVerified", "()Z", "GetIsVerifiedHandler")]
			get {
				const string __id = "isVerified.()Z";
				// A boolean crosses JNI by value, so unlike the string properties, neither this
				// getter nor the setter has a reference to release.
				return _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
			}

			[Register ("setVerified", "(Z)V", "GetSetVerified_ZHandler")]
			set {
				const string __id = "setVerified.(Z)V";
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (value);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			}
		}

		static Delegate? cb_getExternalUserId;
#pragma warning disable 0169
		/// <summary>
		/// Creates the callback delegate on the first request and returns the cached one
		/// afterwards; the method name matches the third argument of the getter's Register
		/// attribute, which is how it is found.
		/// </summary>
		static Delegate GetGetExternalUserIdHandler ()
		{
			if (cb_getExternalUserId == null)
				cb_getExternalUserId = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetExternalUserId);
			return cb_getExternalUserId;
		}

		static IntPtr n_GetExternalUserId (IntPtr jnienv, IntPtr native__this)
		{
			// DoNotTransfer, because the `this` handle belongs to the Java caller; the lookup must
			// neither take it over nor release it.
			global::Com.Evdemex.Sdk.EvdemexUser __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexUser> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Reads the virtual property, so a managed override decides the value, and hands it
			// back to Java as a new local string reference.
			return JNIEnv.NewString (__this.ExternalUserId);
		}
#pragma warning restore 0169

		static Delegate? cb_setExternalUserId_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSetExternalUserId_Ljava_lang_String_Handler ()
		{
			if (cb_setExternalUserId_Ljava_lang_String_ == null)
				cb_setExternalUserId_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetExternalUserId_Ljava_lang_String_);
			return cb_setExternalUserId_Ljava_lang_String_;
		}

		static void n_SetExternalUserId_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_externalUserId)
		{
			global::Com.Evdemex.Sdk.EvdemexUser __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexUser> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The incoming Java string is read without releasing its handle, which the caller
			// still owns. The result goes through the virtual setter, so any managed override
			// runs.
			string? externalUserId = JNIEnv.GetString (native_externalUserId, JniHandleOwnership.DoNotTransfer)!;
			__this.ExternalUserId = externalUserId;
		}
#pragma warning restore 0169

		static Delegate? cb_getEvdemexUserId;
#pragma warning disable 0169
		static Delegate GetGetEvdemexUserIdHandler ()
		{
			if (cb_getEvdemexUserId == null)
				cb_getEvdemexUserId = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetEvdemexUserId);
			return cb_getEvdemexUserId;
		}

		static IntPtr n_GetEvdemexUserId (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.EvdemexUser __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexUser> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.NewString (__this.EvdemexUserId);
		}
#pragma warning restore 0169

		static Delegate? cb_setEvdemexUserId_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSetEvdemexUserId_Ljava_lang_String_Handler ()
		{
			if (cb_setEvdemexUserId_Ljava_lang_String_ == null)
				cb_setEvdemexUserId_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetEvdemexUserId_Ljava_lang_String_);
			return cb_setEvdemexUserId_Ljava_lang_String_;
		}

		static void n_SetEvdemexUserId_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_evdemexUserId)
		{
			global::Com.Evdemex.Sdk.EvdemexUser __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexUser> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			string? evdemexUserId = JNIEnv.GetString (native_evdemexUserId, JniHandleOwnership.DoNotTransfer)!;
			__this.EvdemexUserId = evdemexUserId;
		}
#pragma warning restore 0169

		static Delegate? cb_isVerified;
#pragma warning disable 0169
		static Delegate GetIsVerifiedHandler ()
		{
			if (cb_isVerified == null)
				cb_isVerified = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsVerified);
			return cb_isVerified;
		}

		static bool n_IsVerified (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.EvdemexUser __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexUser> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.Verified;
		}
#pragma warning restore 0169

		static Delegate? cb_setVerified_Z;
#pragma warning disable 0169
		static Delegate GetSetVerified_ZHandler ()
		{
			if (cb_setVerified_Z == null)
				cb_setVerified_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_V) n_SetVerified_Z);
			return cb_setVerified_Z;
		}

		static void n_SetVerified_Z (IntPtr jnienv, IntPtr native__this, bool verified)
		{
			global::Com.Evdemex.Sdk.EvdemexUser __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexUser> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Routes the flag through the property setter, so an override of Verified also sees
			// writes that come from Java.
			__this.Verified = verified;
		}
#pragma warning restore 0169

	}
}
