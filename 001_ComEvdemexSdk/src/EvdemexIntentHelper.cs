/*
 * Forwards managed calls to static Java helpers for opening deep links, the dialer and a web view.
 * Each method places its arguments in a stack-allocated JniArgumentValue array and invokes the
 * Java method by name and JNI signature. Managed objects travel as their JNI handles, with null
 * becoming Java null, and strings become Java local references that are deleted in finally. After
 * each call, GC.KeepAlive holds the managed arguments alive until Java has returned. The class is
 * sealed and registers no callback handlers, so nothing is dispatched from Java back into managed
 * overrides.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Evdemex.Sdk {
	[global::Android.Runtime.Register ("com/evdemex/sdk/EvdemexIntentHelper", DoNotGenerateAcw=true)]
	public sealed partial class EvdemexIntentHelper : global::Java.Lang.Object {
		/// <summary>
		/// JNI class handle of the helper class, read from _members.
		/// </summary>
		internal static IntPtr class_ref {
			[global::System.Runtime.CompilerServices.MethodImpl (global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
			get { 
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Internal wrapping constructor, so only code inside this assembly, such as the binding
		/// runtime, can bind an existing Java instance to this type.
		/// </summary>
		internal EvdemexIntentHelper (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Member table for the helper class; the constructor and every static forwarder below
		/// resolve their Java methods through it.
		/// </summary>
		static readonly JniPeerMembers _members =  new XAPeerMembers ("com/evdemex/sdk/EvdemexIntentHelper", typeof (EvdemexIntentHelper));

		/// <summary>
		/// Creates a Java instance, though none of the static methods below need one.
		/// </summary>
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe EvdemexIntentHelper () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Skips creation when a handle is already attached, so no second Java object is made.
			if (Handle != IntPtr.Zero)
				return;

			try {
				JniObjectReference __r = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}

		[Register ("openDeepLink", "(Landroid/content/Context;Ljava/lang/String;)V", "")]
		public static unsafe void OpenDeepLink (global::Android.Content.Context context, string uriString)
		{
			// Local reference to the Java string; deleted in finally so a throwing call does not
			// leak it.
			IntPtr native_uriString = JNIEnv.NewString (uriString);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				// The context is passed by handle, and a null context becomes Java null rather
				// than failing here.
				__args [0] = new JniArgumentValue (context == null ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				__args [1] = new JniArgumentValue (native_uriString);
				// The signature in the key picks this two-argument overload; the three-argument
				// one resolves to a different Java method through the same table.
				_members.StaticMethods.InvokeVoidMethod ("openDeepLink.(Landroid/content/Context;Ljava/lang/String;)V", __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_uriString);
				global::System.GC.KeepAlive (context);
			}
		}

		/// <summary>
		/// Same as the two-argument overload plus a Bundle of extras, passed to Java as null when
		/// extras is null.
		/// </summary>
		[Register ("openDeepLink", "(Landroid/content/Context;Ljava/lang/String;Landroid/os/Bundle;)V", "")]
		public static unsafe void OpenDeepLink (global::Android.Content.Context context, string uriString, global::Android.OS.Bundle extras)
		{
			IntPtr native_uriString = JNIEnv.NewString (uriString);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (context == null ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				__args [1] = new JniArgumentValue (native_uriString);
				__args [2] = new JniArgumentValue (extras == null ? IntPtr.Zero : ((global::Java.Lang.Object) extras).Handle);
				_members.StaticMethods.InvokeVoidMethod ("openDeepLink.(Landroid/content/Context;Ljava/lang/String;Landroid/os/Bundle;)V", __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_uriString);
				global::System.GC.KeepAlive (context);
				global::System.GC.KeepAlive (extras);
			}
		}

		[Register ("openDialer", "(Landroid/net/Uri;Landroid/app/Activity;)V", "")]
		public static unsafe void OpenDialer (global::Android.Net.Uri telUri, global::Android.App.Activity activity)
		{
			// No strings are converted here, so finally only keeps the two arguments alive.
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (telUri == null ? IntPtr.Zero : ((global::Java.Lang.Object) telUri).Handle);
				__args [1] = new JniArgumentValue (activity == null ? IntPtr.Zero : ((global::Java.Lang.Object) activity).Handle);
				_members.StaticMethods.InvokeVoidMethod ("openDialer.(Landroid/net/Uri;Landroid/app/Activity;)V", __args);
			} finally {
				global::System.GC.KeepAlive (telUri);
				global::System.GC.KeepAlive (activity);
			}
		}

		[Register ("openIntentWebView", "(Landroid/net/Uri;Landroid/app/Activity;Ljava/lang/String;)V", "")]
		public static unsafe void OpenIntentWebView (global::Android.Net.Uri uri, global::Android.App.Activity activity, string referrer)
		{
			// Java copy of referrer, deleted in finally after the call returns or throws.
			IntPtr native_referrer = JNIEnv.NewString (referrer);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (uri == null ? IntPtr.Zero : ((global::Java.Lang.Object) uri).Handle);
				__args [1] = new JniArgumentValue (activity == null ? IntPtr.Zero : ((global::Java.Lang.Object) activity).Handle);
				__args [2] = new JniArgumentValue (native_referrer);
				_members.StaticMethods.InvokeVoidMethod ("openIntentWebView.(Landroid/net/Uri;Landroid/app/Activity;Ljava/lang/String;)V", __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_referrer);
				global::System.GC.KeepAlive (uri);
				global::System.GC.KeepAlive (activity);
			}
		}

	}
}
