/*
 * Binds the Java listener class com/evdemex/sdk/UIThreadEvdemexUserResourcesDiffListener. It is
 * constructed from an Activity and a UIThreadEvdemexResourcesDiffRunnable, and it receives either
 * a diff result, made of two nested string maps and a JSON string, or an exception. Calls run in
 * both directions. Java calls the n_ methods, which find the managed peer and call the virtual
 * On... methods. Those methods, unless overridden, call the Java implementation through the shared
 * _members table. The Get...Handler methods give the runtime one cached delegate per callback when
 * a managed subclass overrides it.
 */
using Android.Runtime;
using Java.Interop;
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Com.Evdemex.Sdk.Runnable;
using Java.Lang;
using Java.Util;

namespace Com.Evdemex.Sdk {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='UIThreadEvdemexUserResourcesDiffListener']"
	[Register ("com/evdemex/sdk/UIThreadEvdemexUserResourcesDiffListener", DoNotGenerateAcw=true)]
	public class UIThreadEvdemexUserResourcesDiffListener : global::Java.Lang.Object, global::Com.Evdemex.Sdk.IEvdemexUserResourcesDiffListener {
		/// <summary>
		/// The raw JNI class handle, resolved from the same class as _members.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/UIThreadEvdemexUserResourcesDiffListener", typeof (UIThreadEvdemexUserResourcesDiffListener));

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
		/// Used when a Java listener object already exists and only needs a managed wrapper. The
		/// transfer value decides whether this wrapper takes over the reference.
		/// </summary>
		protected UIThreadEvdemexUserResourcesDiffListener (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Holds the JNI-callable delegate, so it is built once and the static field keeps it
		/// reachable while Java may call it.
		/// </summary>
		static Delegate cb_onUserResourcesDiffError_Ljava_lang_Exception_;
#pragma warning disable 0169
		/// <summary>
		/// This method is named in the Register attribute of OnUserResourcesDiffError. The runtime
		/// calls it to get the native entry point that routes Java calls to
		/// n_OnUserResourcesDiffError_Ljava_lang_Exception_.
		/// </summary>
		static Delegate GetOnUserResourcesDiffError_Ljava_lang_Exception_Handler ()
		{
			if (cb_onUserResourcesDiffError_Ljava_lang_Exception_ == null)
				cb_onUserResourcesDiffError_Ljava_lang_Exception_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnUserResourcesDiffError_Ljava_lang_Exception_);
			return cb_onUserResourcesDiffError_Ljava_lang_Exception_;
		}

		static void n_OnUserResourcesDiffError_Ljava_lang_Exception_ (IntPtr jnienv, IntPtr native__this, IntPtr native_exception)
		{
			// DoNotTransfer is used because Java still owns both incoming references, so the
			// wrappers must not release them.
			global::Com.Evdemex.Sdk.UIThreadEvdemexUserResourcesDiffListener __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.UIThreadEvdemexUserResourcesDiffListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Java.Lang.Exception exception = global::Java.Lang.Object.GetObject<global::Java.Lang.Exception> (native_exception, JniHandleOwnership.DoNotTransfer);
			// This is a virtual call, so an override in a managed subclass receives the Java
			// callback.
			__this.OnUserResourcesDiffError (exception);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='UIThreadEvdemexUserResourcesDiffListener']/method[@name='onUserResourcesDiffError' and count(parameter)=1 and parameter[1][@type='java.lang.Exception']]"
		[Register ("onUserResourcesDiffError", "(Ljava/lang/Exception;)V", "GetOnUserResourcesDiffError_Ljava_lang_Exception_Handler")]
		public virtual unsafe void OnUserResourcesDiffError (global::Java.Lang.Exception exception)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null exception reaches Java as a null reference. Otherwise the cast to
				// Throwable exposes the Java object's handle.
				__args [0] = new JniArgumentValue ((exception == null) ? IntPtr.Zero : ((global::Java.Lang.Throwable) exception).Handle);
				// Calls the Java method on this object. This is where a managed override that
				// calls base ends up, reaching the Java implementation.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("onUserResourcesDiffError.(Ljava/lang/Exception;)V", this, __args);
			} finally {
				// Keeps the exception wrapper alive until the Java call returns, so its raw handle
				// stays valid during the call.
				GC.KeepAlive (exception);
			}
		}

		static Delegate cb_onUserResourcesDiffSuccess_Ljava_util_Map_Ljava_util_Map_Ljava_lang_String_;
#pragma warning disable 0169
		/// <summary>
		/// The same lazy caching as the error handler, but with a delegate shape that takes three
		/// reference arguments for the two maps and the string.
		/// </summary>
		static Delegate GetOnUserResourcesDiffSuccess_Ljava_util_Map_Ljava_util_Map_Ljava_lang_String_Handler ()
		{
			if (cb_onUserResourcesDiffSuccess_Ljava_util_Map_Ljava_util_Map_Ljava_lang_String_ == null)
				cb_onUserResourcesDiffSuccess_Ljava_util_Map_Ljava_util_Map_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLL_V) n_OnUserResourcesDiffSuccess_Ljava_util_Map_Ljava_util_Map_Ljava_lang_String_);
			return cb_onUserResourcesDiffSuccess_Ljava_util_Map_Ljava_util_Map_Ljava_lang_String_;
		}

		static void n_OnUserResourcesDiffSuccess_Ljava_util_Map_Ljava_util_Map_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_oldResources, IntPtr native_newResources, IntPtr native_resourcesAsJSON)
		{
			global::Com.Evdemex.Sdk.UIThreadEvdemexUserResourcesDiffListener __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.UIThreadEvdemexUserResourcesDiffListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Both maps are wrapped without taking ownership. Their values are exposed as
			// IDictionary<string, string>, matching Java's Map<String, Map<String, String>>.
			global::System.Collections.Generic.IDictionary<string, global::System.Collections.Generic.IDictionary<string, string>> oldResources = global::Android.Runtime.JavaDictionary<string, global::System.Collections.Generic.IDictionary<string, string>>.FromJniHandle (native_oldResources, JniHandleOwnership.DoNotTransfer);
			global::System.Collections.Generic.IDictionary<string, global::System.Collections.Generic.IDictionary<string, string>> newResources = global::Android.Runtime.JavaDictionary<string, global::System.Collections.Generic.IDictionary<string, string>>.FromJniHandle (native_newResources, JniHandleOwnership.DoNotTransfer);
			// GetString copies the Java string into a managed string. Java keeps ownership of the
			// original.
			string resourcesAsJSON = global::Android.Runtime.JNIEnv.GetString (native_resourcesAsJSON, JniHandleOwnership.DoNotTransfer);
			__this.OnUserResourcesDiffSuccess (oldResources, newResources, resourcesAsJSON);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='UIThreadEvdemexUserResourcesDiffListener']/method[@name='onUserResourcesDiffSuccess' and count(parameter)=3 and parameter[1][@type='java.util.Map&lt;java.lang.String, java.util.Map&lt;java.lang.String, java.lang.String&gt;&gt;'] and parameter[2][@type='java.util.Map&lt;java.lang.String, java.util.Map&lt;java.lang.String, java.lang.String&gt;&gt;'] and parameter[3][@type='java.lang.String']]"
		[Register ("onUserResourcesDiffSuccess", "(Ljava/util/Map;Ljava/util/Map;Ljava/lang/String;)V", "GetOnUserResourcesDiffSuccess_Ljava_util_Map_Ljava_util_Map_Ljava_lang_String_Handler")]
		public virtual unsafe void OnUserResourcesDiffSuccess (global::System.Collections.Generic.IDictionary<string, global::System.Collections.Generic.IDictionary<string, string>> oldResources, global::System.Collections.Generic.IDictionary<string, global::System.Collections.Generic.IDictionary<string, string>> newResources, string resourcesAsJSON)
		{
			// ToLocalJniHandle produces Java maps for the managed dictionaries as new local
			// references. This method owns those references and deletes them in the finally block.
			IntPtr native_oldResources = global::Android.Runtime.JavaDictionary<string, global::System.Collections.Generic.IDictionary<string, string>>.ToLocalJniHandle (oldResources);
			IntPtr native_newResources = global::Android.Runtime.JavaDictionary<string, global::System.Collections.Generic.IDictionary<string, string>>.ToLocalJniHandle (newResources);
			IntPtr native_resourcesAsJSON = global::Android.Runtime.JNIEnv.NewString (resourcesAsJSON);
			try {
				// The argument order must follow the signature (Map, Map, String): old resources,
				// new resources, then the JSON text.
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (native_oldResources);
				__args [1] = new JniArgumentValue (native_newResources);
				__args [2] = new JniArgumentValue (native_resourcesAsJSON);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("onUserResourcesDiffSuccess.(Ljava/util/Map;Ljava/util/Map;Ljava/lang/String;)V", this, __args);
			} finally {
				// Each local reference created above is freed even if the Java call throws.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_oldResources);
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_newResources);
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_resourcesAsJSON);
				// Keeps the dictionaries reachable until the Java call has returned. The string
				// needs no KeepAlive because it was converted to a new Java string.
				GC.KeepAlive (oldResources);
				GC.KeepAlive (newResources);
			}
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='UIThreadEvdemexUserResourcesDiffListener']/constructor[@name='UIThreadEvdemexUserResourcesDiffListener' and count(parameter)=2 and parameter[1][@type='android.app.Activity'] and parameter[2][@type='com.evdemex.sdk.runnable.UIThreadEvdemexResourcesDiffRunnable']]"
		[Register (".ctor", "(Landroid/app/Activity;Lcom/evdemex/sdk/runnable/UIThreadEvdemexResourcesDiffRunnable;)V", "")]
		public unsafe UIThreadEvdemexUserResourcesDiffListener (global::Android.App.Activity context, global::Com.Evdemex.Sdk.Runnable.UIThreadEvdemexResourcesDiffRunnable uiWork) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Handle is already set when this wrapper is being created for a Java object that
			// already exists. Returning here avoids making a second Java object.
			if (Handle != IntPtr.Zero)
				return;

			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				// A null Activity or null runnable is passed to the Java constructor as null.
				__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				__args [1] = new JniArgumentValue ((uiWork == null) ? IntPtr.Zero : ((global::Java.Lang.Object) uiWork).Handle);
				// Passing GetType() lets a managed subclass create an instance of its own Java
				// type rather than this base class.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/app/Activity;Lcom/evdemex/sdk/runnable/UIThreadEvdemexResourcesDiffRunnable;)V", GetType (), __args);
				// The wrapper takes ownership of the new object's local reference before
				// FinishCreateInstance runs.
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				// Completes construction with the same arguments. This call and
				// StartCreateInstance must use the same signature string.
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/app/Activity;Lcom/evdemex/sdk/runnable/UIThreadEvdemexResourcesDiffRunnable;)V", this, __args);
			} finally {
				// Keeps both argument wrappers, and so their handles, alive through the JNI calls
				// above.
				GC.KeepAlive (context);
				GC.KeepAlive (uiWork);
			}
		}

	}
}
