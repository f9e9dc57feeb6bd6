/*
 * Lets managed code call a Java object that implements the IRESTClient interface, and lets Java
 * call a managed implementation of it. On construction the invoker checks that the handle really
 * implements the interface, then keeps a global reference to the object's own runtime class in
 * `class_ref`. Each Get or Post overload looks up its Java method ID against that class on first
 * use, caches it in a per-instance field, converts its arguments to JNI values and makes a void
 * call. The static `n_` methods handle the reverse direction: they rebuild managed arguments from
 * JNI handles and call the interface method on the managed implementation. Their delegates are
 * created lazily by the matching `Get…Handler` methods. Dispose releases the class reference.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;

namespace Com.Evdemex.Sdk.Rest {

	// Metadata.xml XPath interface reference: path="/api/package[@name='com.evdemex.sdk.rest']/interface[@name='IRESTClient']"
	[Register ("com/evdemex/sdk/rest/IRESTClient", DoNotGenerateAcw=true)]
	internal class IRESTClientInvoker : global::Java.Lang.Object, IRESTClient {

		/// <summary>
		/// Describes the interface class itself. It serves the type check in Validate and the
		/// peer-member properties, while the Get and Post calls resolve their IDs through
		/// `class_ref` instead.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/rest/IRESTClient", typeof (IRESTClientInvoker));

		static IntPtr java_class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// Global reference to the concrete class of the wrapped object, owned by this invoker; the
		/// method ID fields below are resolved against it, and it is zero after Dispose.
		/// </summary>
		IntPtr class_ref;

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override IntPtr ThresholdClass {
			// Reports the wrapped object's own class from `class_ref` rather than the interface
			// class kept in `_members`.
			get { return class_ref; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Returns a managed IRESTClient view of a Java handle; `transfer` decides whether the
		/// caller's reference is taken over or left with the caller.
		/// </summary>
		public static IRESTClient? GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<IRESTClient> (handle, transfer);
		}

		/// <summary>
		/// Runs inside the constructor's base call, before the base class keeps the handle. A Java
		/// object that doesn't implement the interface is rejected with InvalidCastException; for a
		/// plain java.lang.Object the message reads "Unable to convert instance of type
		/// 'java.lang.Object' to type …IRESTClient".
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.evdemex.sdk.rest.IRESTClient"));
			return handle;
		}

		/// <summary>
		/// Releases the global class reference before the base disposal. Zeroing it afterwards
		/// makes a repeated Dispose skip the delete rather than free the same reference twice.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		/// <summary>
		/// GetObjectClass yields a local reference that is valid only in the current JNI frame. It
		/// is promoted to a global reference for `class_ref`, and the local one is dropped at once.
		/// </summary>
		public IRESTClientInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		static Delegate? cb_get_Ljava_lang_String_Lcom_belvitor_rest_IRESTResponseListener_;
#pragma warning disable 0169
		/// <summary>
		/// Builds the delegate for the two-argument Get callback once and stores it in the static
		/// field, so later lookups reuse it across all instances.
		/// </summary>
		static Delegate GetGet_Ljava_lang_String_Lcom_belvitor_rest_IRESTResponseListener_Handler ()
		{
			if (cb_get_Ljava_lang_String_Lcom_belvitor_rest_IRESTResponseListener_ == null)
				cb_get_Ljava_lang_String_Lcom_belvitor_rest_IRESTResponseListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_Get_Ljava_lang_String_Lcom_belvitor_rest_IRESTResponseListener_);
			return cb_get_Ljava_lang_String_Lcom_belvitor_rest_IRESTResponseListener_;
		}

		/// <summary>
		/// Entered from Java on a managed implementation. The string and the listener are rebuilt
		/// from handles the Java caller still owns (DoNotTransfer), and then the managed Get runs
		/// with them.
		/// </summary>
		static void n_Get_Ljava_lang_String_Lcom_belvitor_rest_IRESTResponseListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			global::Com.Evdemex.Sdk.Rest.IRESTClient __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Rest.IRESTClient> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			string? p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer)!;
			global::Com.Evdemex.Sdk.Rest.IRESTResponseListener? p1 = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Rest.IRESTResponseListener> (native_p1, JniHandleOwnership.DoNotTransfer)!;
			__this.Get (p0, p1);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID cache for the two-argument get, where zero means not yet resolved. It is kept
		/// per instance because it is looked up against this object's own `class_ref`.
		/// </summary>
		IntPtr id_get_Ljava_lang_String_Lcom_belvitor_rest_IRESTResponseListener_;

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.rest']/interface[@name='IRESTClient']/method[@name='get' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='com.evdemex.sdk.rest.IRESTResponseListener']]"
		public unsafe void Get (string? p0, global::Com.Evdemex.Sdk.Rest.IRESTResponseListener? p1)
		{
			// Resolved once by name and exact JNI signature, then reused for each later call on
			// this invoker; the signature must match the Java method's parameters and their order.
			if (id_get_Ljava_lang_String_Lcom_belvitor_rest_IRESTResponseListener_ == IntPtr.Zero)
				id_get_Ljava_lang_String_Lcom_belvitor_rest_IRESTResponseListener_ = JNIEnv.GetMethodID (class_ref, "get", "(Ljava/lang/String;Lcom/evdemex/sdk/rest/IRESTResponseListener;)V");
			IntPtr native_p0 = JNIEnv.NewString (p0);
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (native_p0);
			// A null listener is passed as a zero handle, which Java receives as null. Otherwise
			// the listener's existing handle is passed, and it stays owned by the listener object.
			__args [1] = new JValue ((p1 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
			JNIEnv.CallVoidMethod  (Handle, id_get_Ljava_lang_String_Lcom_belvitor_rest_IRESTResponseListener_, __args);
			// Only the string created in this method is a local reference of this call, so it is
			// the only one deleted; the listener's handle is left alone.
			JNIEnv.DeleteLocalRef (native_p0);
		}

		static Delegate? cb_get_Ljava_lang_String_Ljava_util_Map_Lcom_belvitor_rest_IRESTResponseListener_;
#pragma warning disable 0169
		static Delegate GetGet_Ljava_lang_String_Ljava_util_Map_Lcom_belvitor_rest_IRESTResponseListener_Handler ()
		{
			if (cb_get_Ljava_lang_String_Ljava_util_Map_Lcom_belvitor_rest_IRESTResponseListener_ == null)
				cb_get_Ljava_lang_String_Ljava_util_Map_Lcom_belvitor_rest_IRESTResponseListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLL_V) n_Get_Ljava_lang_String_Ljava_util_Map_Lcom_belvitor_rest_IRESTResponseListener_);
			return cb_get_Ljava_lang_String_Ljava_util_Map_Lcom_belvitor_rest_IRESTResponseListener_;
		}

		static void n_Get_Ljava_lang_String_Ljava_util_Map_Lcom_belvitor_rest_IRESTResponseListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, IntPtr native_p2)
		{
			global::Com.Evdemex.Sdk.Rest.IRESTClient __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Rest.IRESTClient> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			string? p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer)!;
			// The incoming Java map is wrapped as a managed IDictionary without taking over its
			// handle, so ownership stays with the Java caller.
			global::System.Collections.Generic.IDictionary<string, string>? p1 = global::Android.Runtime.JavaDictionary<string, string>.FromJniHandle (native_p1, JniHandleOwnership.DoNotTransfer);
			global::Com.Evdemex.Sdk.Rest.IRESTResponseListener? p2 = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Rest.IRESTResponseListener> (native_p2, JniHandleOwnership.DoNotTransfer)!;
			__this.Get (p0, p1, p2);
		}
#pragma warning restore 0169

		IntPtr id_get_Ljava_lang_String_Ljava_util_Map_Lcom_belvitor_rest_IRESTResponseListener_;

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.rest']/interface[@name='IRESTClient']/method[@name='get' and count(parameter)=3 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.util.Map&lt;java.lang.String, java.lang.String&gt;'] and parameter[3][@type='com.evdemex.sdk.rest.IRESTResponseListener']]"
		public unsafe void Get (string? p0, global::System.Collections.Generic.IDictionary<string, string>? p1, global::Com.Evdemex.Sdk.Rest.IRESTResponseListener? p2)
		{
			// Separate cache from the two-argument get, because this overload has a different
			// signature and therefore a different method ID.
			if (id_get_Ljava_lang_String_Ljava_util_Map_Lcom_belvitor_rest_IRESTResponseListener_ == IntPtr.Zero)
				id_get_Ljava_lang_String_Ljava_util_Map_Lcom_belvitor_rest_IRESTResponseListener_ = JNIEnv.GetMethodID (class_ref, "get", "(Ljava/lang/String;Ljava/util/Map;Lcom/evdemex/sdk/rest/IRESTResponseListener;)V");
			IntPtr native_p0 = JNIEnv.NewString (p0);
			// Converts the dictionary into a Java map held as a new local reference; it is deleted
			// after the call together with the string.
			IntPtr native_p1 = global::Android.Runtime.JavaDictionary<string, string>.ToLocalJniHandle (p1);
			JValue* __args = stackalloc JValue [3];
			__args [0] = new JValue (native_p0);
			__args [1] = new JValue (native_p1);
			__args [2] = new JValue ((p2 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p2).Handle);
			JNIEnv.CallVoidMethod  (Handle, id_get_Ljava_lang_String_Ljava_util_Map_Lcom_belvitor_rest_IRESTResponseListener_, __args);
			JNIEnv.DeleteLocalRef (native_p0);
			JNIEnv.DeleteLocalRef (native_p1);
		}

		static Delegate? cb_post_Ljava_lang_String_Ljava_lang_String_Lcom_belvitor_rest_IRESTResponseListener_;
#pragma warning disable 0169
		static Delegate GetPost_Ljava_lang_String_Ljava_lang_String_Lcom_belvitor_rest_IRESTResponseListener_Handler ()
		{
			if (cb_post_Ljava_lang_String_Ljava_lang_String_Lcom_belvitor_rest_IRESTResponseListener_ == null)
				cb_post_Ljava_lang_String_Ljava_lang_String_Lcom_belvitor_rest_IRESTResponseListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLL_V) n_Post_Ljava_lang_String_Ljava_lang_String_Lcom_belvitor_rest_IRESTResponseListener_);
			return cb_post_Ljava_lang_String_Ljava_lang_String_Lcom_belvitor_rest_IRESTResponseListener_;
		}

		/// <summary>
		/// Same reverse path as the Get callbacks, with two strings and a listener. All three are
		/// read from handles the caller keeps.
		/// </summary>
		static void n_Post_Ljava_lang_String_Ljava_lang_String_Lcom_belvitor_rest_IRESTResponseListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, IntPtr native_p2)
		{
			global::Com.Evdemex.Sdk.Rest.IRESTClient __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Rest.IRESTClient> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			string? p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer)!;
			string? p1 = JNIEnv.GetString (native_p1, JniHandleOwnership.DoNotTransfer)!;
			global::Com.Evdemex.Sdk.Rest.IRESTResponseListener? p2 = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Rest.IRESTResponseListener> (native_p2, JniHandleOwnership.DoNotTransfer)!;
			__this.Post (p0, p1, p2);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID cache for the three-argument post, resolved on first use like the get caches.
		/// </summary>
		IntPtr id_post_Ljava_lang_String_Ljava_lang_String_Lcom_belvitor_rest_IRESTResponseListener_;

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.rest']/interface[@name='IRESTClient']/method[@name='post' and count(parameter)=3 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='com.evdemex.sdk.rest.IRESTResponseListener']]"
		public unsafe void Post (string? p0, string? p1, global::Com.Evdemex.Sdk.Rest.IRESTResponseListener? p2)
		{
			if (id_post_Ljava_lang_String_Ljava_lang_String_Lcom_belvitor_rest_IRESTResponseListener_ == IntPtr.Zero)
				id_post_Ljava_lang_String_Ljava_lang_String_Lcom_belvitor_rest_IRESTResponseListener_ = JNIEnv.GetMethodID (class_ref, "post", "(Ljava/lang/String;Ljava/lang/String;Lcom/evdemex/sdk/rest/IRESTResponseListener;)V");
			IntPtr native_p0 = JNIEnv.NewString (p0);
			IntPtr native_p1 = JNIEnv.NewString (p1);
			JValue* __args = stackalloc JValue [3];
			__args [0] = new JValue (native_p0);
			__args [1] = new JValue (native_p1);
			__args [2] = new JValue ((p2 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p2).Handle);
			JNIEnv.CallVoidMethod  (Handle, id_post_Ljava_lang_String_Ljava_lang_String_Lcom_belvitor_rest_IRESTResponseListener_, __args);
			JNIEnv.DeleteLocalRef (native_p0);
			JNIEnv.DeleteLocalRef (native_p1);
		}

		static Delegate? cb_post_Ljava_lang_String_Ljava_lang_String_Lcom_belvitor_rest_IRESTResponseListener_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetPost_Ljava_lang_String_Ljava_lang_String_Lcom_belvitor_rest_IRESTResponseListener_Ljava_lang_String_Handler ()
		{
			if (cb_post_Ljava_lang_String_Ljava_lang_String_Lcom_belvitor_rest_IRESTResponseListener_Ljava_lang_String_ == null)
				cb_post_Ljava_lang_String_Ljava_lang_String_Lcom_belvitor_rest_IRESTResponseListener_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLLL_V) n_Post_Ljava_lang_String_Ljava_lang_String_Lcom_belvitor_rest_IRESTResponseListener_Ljava_lang_String_);
			return cb_post_Ljava_lang_String_Ljava_lang_String_Lcom_belvitor_rest_IRESTResponseListener_Ljava_lang_String_;
		}

		/// <summary>
		/// The four Java arguments arrive in signature order, with the listener third and the extra
		/// string last, so p3 is read after p2.
		/// </summary>
		static void n_Post_Ljava_lang_String_Ljava_lang_String_Lcom_belvitor_rest_IRESTResponseListener_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, IntPtr native_p2, IntPtr native_p3)
		{
			global::Com.Evdemex.Sdk.Rest.IRESTClient __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Rest.IRESTClient> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			string? p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer)!;
			string? p1 = JNIEnv.GetString (native_p1, JniHandleOwnership.DoNotTransfer)!;
			global::Com.Evdemex.Sdk.Rest.IRESTResponseListener? p2 = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Rest.IRESTResponseListener> (native_p2, JniHandleOwnership.DoNotTransfer)!;
			string? p3 = JNIEnv.GetString (native_p3, JniHandleOwnership.DoNotTransfer)!;
			__this.Post (p0, p1, p2, p3);
		}
#pragma warning restore 0169

		IntPtr id_post_Ljava_lang_String_Ljava_lang_String_Lcom_belvitor_rest_IRESTResponseListener_Ljava_lang_String_;

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.rest']/interface[@name='IRESTClient']/method[@name='post' and count(parameter)=4 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='com.evdemex.sdk.rest.IRESTResponseListener'] and parameter[4][@type='java.lang.String']]"
		public unsafe void Post (string? p0, string? p1, global::Com.Evdemex.Sdk.Rest.IRESTResponseListener? p2, string? p3)
		{
			// Uses its own cache, separate from the three-argument post, because the added
			// trailing string changes the signature.
			if (id_post_Ljava_lang_String_Ljava_lang_String_Lcom_belvitor_rest_IRESTResponseListener_Ljava_lang_String_ == IntPtr.Zero)
				id_post_Ljava_lang_String_Ljava_lang_String_Lcom_belvitor_rest_IRESTResponseListener_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "post", "(Ljava/lang/String;Ljava/lang/String;Lcom/evdemex/sdk/rest/IRESTResponseListener;Ljava/lang/String;)V");
			// Three local strings are created for this call, for p0, p1 and p3; the listener in
			// slot 2 needs no new reference.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			IntPtr native_p1 = JNIEnv.NewString (p1);
			IntPtr native_p3 = JNIEnv.NewString (p3);
			// The JValue slots must follow the signature order exactly, which puts p3 in the
			// fourth slot after the listener and not next to the other strings.
			JValue* __args = stackalloc JValue [4];
			__args [0] = new JValue (native_p0);
			__args [1] = new JValue (native_p1);
			__args [2] = new JValue ((p2 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p2).Handle);
			__args [3] = new JValue (native_p3);
			JNIEnv.CallVoidMethod  (Handle, id_post_Ljava_lang_String_Ljava_lang_String_Lcom_belvitor_rest_IRESTResponseListener_Ljava_lang_String_, __args);
			// All three local strings made above are released after the call returns, while the
			// listener's handle stays with its object.
			JNIEnv.DeleteLocalRef (native_p0);
			JNIEnv.DeleteLocalRef (native_p1);
			JNIEnv.DeleteLocalRef (native_p3);
		}

	}
}
