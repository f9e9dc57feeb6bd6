/*
 * Binds the Java listener class com/evdemex/sdk/UIThreadEvdemexUserResourcesListener. It is built
 * from an Activity and a UIThreadEvdemexResourcesRunnable, and it is told either the full user
 * resources, as a nested string map plus its JSON form, or an exception. Java reaches managed code
 * through the n_ methods, which look up the managed peer and call the virtual On... methods. Those
 * methods, unless overridden, forward to the Java implementation through the shared _members
 * table. Each Get...Handler method lazily builds and caches the delegate that the runtime
 * registers when a subclass overrides a callback.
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
	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='UIThreadEvdemexUserResourcesListener']"
	[Register ("com/evdemex/sdk/UIThreadEvdemexUserResourcesListener", DoNotGenerateAcw=true)]
	public class UIThreadEvdemexUserResourcesListener : global::Java.Lang.Object, global::Com.Evdemex.Sdk.IEvdemexUserResourcesListener {
		/// <summary>
		/// The raw JNI class handle, resolved through the same _members table.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Shared by every member of this class for looking up the Java class, its methods and its
		/// constructor by signature.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/UIThreadEvdemexUserResourcesListener", typeof (UIThreadEvdemexUserResourcesListener));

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
		/// Wraps a Java listener that already exists, without creating a Java object.
		/// </summary>
		protected UIThreadEvdemexUserResourcesListener (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// The static field keeps the delegate for the error callback reachable after it is first
		/// built.
		/// </summary>
		static Delegate cb_onUserResourcesError_Ljava_lang_Exception_;
#pragma warning disable 0169
		/// <summary>
		/// Named in OnUserResourcesError's Register attribute. It returns the cached delegate so
		/// Java calls reach n_OnUserResourcesError_Ljava_lang_Exception_.
		/// </summary>
		static Delegate GetOnUserResourcesError_Ljava_lang_Exception_Handler ()
		{
			if (cb_onUserResourcesError_Ljava_lang_Exception_ == null)
				cb_onUserResourcesError_Ljava_lang_Exception_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnUserResourcesError_Ljava_lang_Exception_);
			return cb_onUserResourcesError_Ljava_lang_Exception_;
		}

		static void n_OnUserResourcesError_Ljava_lang_Exception_ (IntPtr jnienv, IntPtr native__this, IntPtr native_exception)
		{
			// Neither reference is taken over, because Java still owns the objects it passed in.
			global::Com.Evdemex.Sdk.UIThreadEvdemexUserResourcesListener __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.UIThreadEvdemexUserResourcesListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Java.Lang.Exception exception = global::Java.Lang.Object.GetObject<global::Java.Lang.Exception> (native_exception, JniHandleOwnership.DoNotTransfer);
			// A virtual call, so a managed override handles the error raised on the Java side.
			__this.OnUserResourcesError (exception);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='UIThreadEvdemexUserResourcesListener']/method[@name='onUserResourcesError' and count(parameter)=1 and parameter[1][@type='java.lang.Exception']]"
		[Register ("onUserResourcesError", "(Ljava/lang/Exception;)V", "GetOnUserResourcesError_Ljava_lang_Exception_Handler")]
		public virtual unsafe void OnUserResourcesError (global::Java.Lang.Exception exception)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null exception is sent to Java as a null reference.
				__args [0] = new JniArgumentValue ((exception == null) ? IntPtr.Zero : ((global::Java.Lang.Throwable) exception).Handle);
				// Invokes the Java method for this object, so calling the base method from an
				// override reaches the Java behaviour.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("onUserResourcesError.(Ljava/lang/Exception;)V", this, __args);
			} finally {
				// Keeps the exception wrapper alive until the call returns.
				GC.KeepAlive (exception);
			}
		}

		static Delegate cb_onUserResourcesSuccess_Ljava_util_Map_Ljava_lang_String_;
#pragma warning disable 0169
		/// <summary>
		/// The delegate type takes two reference arguments after the environment and the target
		/// object: the map and the JSON string.
		/// </summary>
		static Delegate GetOnUserResourcesSuccess_Ljava_util_Map_Ljava_lang_String_Handler ()
		{
			if (cb_onUserResourcesSuccess_Ljava_util_Map_Ljava_lang_String_ == null)
				cb_onUserResourcesSuccess_Ljava_util_Map_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_OnUserResourcesSuccess_Ljava_util_Map_Ljava_lang_String_);
			return cb_onUserResourcesSuccess_Ljava_util_Map_Ljava_lang_String_;
		}

		static void n_OnUserResourcesSuccess_Ljava_util_Map_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_resources, IntPtr native_resourcesAsJSON)
		{
			global::Com.Evdemex.Sdk.UIThreadEvdemexUserResourcesListener __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.UIThreadEvdemexUserResourcesListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The map is wrapped without taking ownership. Each value is itself exposed as a
			// string-to-string dictionary.
			global::System.Collections.Generic.IDictionary<string, global::System.Collections.Generic.IDictionary<string, string>> resources = global::Android.Runtime.JavaDictionary<string, global::System.Collections.Generic.IDictionary<string, string>>.FromJniHandle (native_resources, JniHandleOwnership.DoNotTransfer);
			// The Java string is copied into a managed string, and Java keeps the original.
			string resourcesAsJSON = global::Android.Runtime.JNIEnv.GetString (native_resourcesAsJSON, JniHandleOwnership.DoNotTransfer);
			// Virtual dispatch delivers the converted map and JSON text to any managed override.
			__this.OnUserResourcesSuccess (resources, resourcesAsJSON);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='UIThreadEvdemexUserResourcesListener']/method[@name='onUserResourcesSuccess' and count(parameter)=2 and parameter[1][@type='java.util.Map&lt;java.lang.String, java.util.Map&lt;java.lang.String, java.lang.String&gt;&gt;'] and parameter[2][@type='java.lang.String']]"
		[Register ("onUserResourcesSuccess", "(Ljava/util/Map;Ljava/lang/String;)V", "GetOnUserResourcesSuccess_Ljava_util_Map_Ljava_lang_String_Handler")]
		public virtual unsafe void OnUserResourcesSuccess (global::System.Collections.Generic.IDictionary<string, global::System.Collections.Generic.IDictionary<string, string>> resources, string resourcesAsJSON)
		{
			// Converts the managed dictionary to a Java map held by a new local reference, which
			// this method owns.
			IntPtr native_resources = global::Android.Runtime.JavaDictionary<string, global::System.Collections.Generic.IDictionary<string, string>>.ToLocalJniHandle (resources);
			IntPtr native_resourcesAsJSON = global::Android.Runtime.JNIEnv.NewString (resourcesAsJSON);
			try {
				// The argument order follows the signature (Map, String).
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_resources);
				__args [1] = new JniArgumentValue (native_resourcesAsJSON);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("onUserResourcesSuccess.(Ljava/util/Map;Ljava/lang/String;)V", this, __args);
			} finally {
				// Both local references made above are deleted even if the Java call throws.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_resources);
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_resourcesAsJSON);
				// Keeps the managed dictionary reachable until Java has finished with the map
				// built from it.
				GC.KeepAlive (resources);
			}
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='UIThreadEvdemexUserResourcesListener']/constructor[@name='UIThreadEvdemexUserResourcesListener' and count(parameter)=2 and parameter[1][@type='android.app.Activity'] and parameter[2][@type='com.evdemex.sdk.runnable.UIThreadEvdemexResourcesRunnable']]"
		[Register (".ctor", "(Landroid/app/Activity;Lcom/evdemex/sdk/runnable/UIThreadEvdemexResourcesRunnable;)V", "")]
		public unsafe UIThreadEvdemexUserResourcesListener (global::Android.App.Activity context, global::Com.Evdemex.Sdk.Runnable.UIThreadEvdemexResourcesRunnable uiWork) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Skips creation when a Java object is already attached to this wrapper.
			if (Handle != IntPtr.Zero)
				return;

			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				// A null Activity or null runnable becomes a null Java argument.
				__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				__args [1] = new JniArgumentValue ((uiWork == null) ? IntPtr.Zero : ((global::Java.Lang.Object) uiWork).Handle);
				// GetType() makes a managed subclass create its own Java type instead of this
				// class.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/app/Activity;Lcom/evdemex/sdk/runnable/UIThreadEvdemexResourcesRunnable;)V", GetType (), __args);
				// This wrapper owns the new Java object's local reference from here on.
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				// Finishes construction with the same signature and arguments that
				// StartCreateInstance used.
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/app/Activity;Lcom/evdemex/sdk/runnable/UIThreadEvdemexResourcesRunnable;)V", this, __args);
			} finally {
				// Keeps the Activity and runnable wrappers alive until the constructor calls have
				// returned.
				GC.KeepAlive (context);
				GC.KeepAlive (uiWork);
			}
		}

	}
}
