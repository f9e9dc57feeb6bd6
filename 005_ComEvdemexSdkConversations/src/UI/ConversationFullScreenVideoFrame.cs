/*
 * Wraps the Java ConversationFullScreenVideoFrame, a FrameLayout subclass, so managed code can
 * construct it and call its three methods. Each call is forwarded over JNI by name and signature
 * string to the Java implementation. For the reverse direction, each Register attribute names a
 * Get...Handler method. That method builds a delegate once, pointing at a static n_ method, which
 * maps the raw Java pointers back to managed objects and calls the virtual managed member. The set
 * and remove calls for WebChromeClient pass the client's Java handle, or zero when the client is
 * null.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Evdemex.Sdk.Conversations.UI {

	[global::Android.Runtime.Register ("com/evdemex/sdk/conversations/ui/ConversationFullScreenVideoFrame", DoNotGenerateAcw=true)]
	public class ConversationFullScreenVideoFrame : global::Android.Widget.FrameLayout {

		/// <summary>
		/// Class handle looked up through _members; it shares that lookup with ThresholdClass
		/// below.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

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
		/// Per-type JNI table keyed by the Java class name. Constructors and method calls below
		/// find their Java members through it by name and signature.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/conversations/ui/ConversationFullScreenVideoFrame", typeof (ConversationFullScreenVideoFrame));

		/// <summary>
		/// Used when a Java object already exists and only needs a managed wrapper; transfer says
		/// whether the passed reference is taken over.
		/// </summary>
		protected ConversationFullScreenVideoFrame (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		[global::Android.Runtime.Register (".ctor", "(Landroid/content/Context;)V", "")]
		public unsafe ConversationFullScreenVideoFrame (global::Android.Content.Context context) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle that is already bound means the Java object exists, so construction stops
			// here rather than creating a second one.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// One stack slot per Java constructor parameter. A null context is sent as a zero
				// handle.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				global::Java.Interop.JniObjectReference o;
				// StartCreateInstance obtains the Java object and SetHandle binds it, taking over
				// the local reference. FinishCreateInstance then completes construction with the
				// same signature and arguments, so both calls must use matching strings.
				o = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;)V", ((object) this).GetType (), __args);
				SetHandle (o.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;)V", this, __args);
			} finally {
				// Only context's raw handle was copied into the argument slot, so the managed
				// object is kept reachable until the JNI calls return.
				global::System.GC.KeepAlive (context);
			}
		}

		[global::Android.Runtime.Register (".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;)V", "")]
		public unsafe ConversationFullScreenVideoFrame (global::Android.Content.Context context, global::Android.Util.IAttributeSet attrs) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			try {
				// Two slots in Java parameter order, context then attrs; each is zero when its
				// argument is null.
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				__args [1] = new JniArgumentValue ((attrs == null) ? IntPtr.Zero : ((global::Java.Lang.Object) attrs).Handle);
				global::Java.Interop.JniObjectReference o;
				o = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;Landroid/util/AttributeSet;)V", ((object) this).GetType (), __args);
				SetHandle (o.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;Landroid/util/AttributeSet;)V", this, __args);
			} finally {
				// Both arguments stay reachable until construction returns, since only their
				// handles were passed.
				global::System.GC.KeepAlive (context);
				global::System.GC.KeepAlive (attrs);
			}
		}

#pragma warning disable 0169
		/// <summary>
		/// Cache for the callback delegate, filled on the first handler lookup.
		/// </summary>
		static Delegate cb_disableFullScreen;
#pragma warning restore 0169
		/// <summary>
		/// Builds the delegate on the first call and returns the cached one afterwards. It wraps
		/// n_DisableFullScreen so it can serve as the native implementation of the Java method.
		/// </summary>
		static Delegate GetDisableFullScreenHandler ()
		{
			if (cb_disableFullScreen == null)
				cb_disableFullScreen = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_DisableFullScreen);
			return cb_disableFullScreen;
		}

		/// <summary>
		/// Entry point from Java. It finds the managed wrapper for native__this without taking
		/// ownership of the reference, then calls the virtual DisableFullScreen.
		/// </summary>
		static void n_DisableFullScreen (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Conversations.UI.ConversationFullScreenVideoFrame __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Conversations.UI.ConversationFullScreenVideoFrame> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.DisableFullScreen ();
		}

		[global::Android.Runtime.Register ("disableFullScreen", "()V", "GetDisableFullScreenHandler")]
		public virtual unsafe void DisableFullScreen ()
		{
			try {
				// Dispatches virtually on the Java side by name and signature. The method takes no
				// arguments, so the argument pointer is null.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("disableFullScreen.()V", this, null);
			} finally {
			}
		}

#pragma warning disable 0169
		static Delegate cb_removeWebCromeClient_Landroid_webkit_WebChromeClient_;
#pragma warning restore 0169
		static Delegate GetRemoveWebCromeClient_Landroid_webkit_WebChromeClient_Handler ()
		{
			if (cb_removeWebCromeClient_Landroid_webkit_WebChromeClient_ == null)
				cb_removeWebCromeClient_Landroid_webkit_WebChromeClient_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_RemoveWebCromeClient_Landroid_webkit_WebChromeClient_);
			return cb_removeWebCromeClient_Landroid_webkit_WebChromeClient_;
		}

		/// <summary>
		/// Maps both pointers to managed objects without taking ownership; a zero client pointer
		/// becomes null.
		/// </summary>
		static void n_RemoveWebCromeClient_Landroid_webkit_WebChromeClient_ (IntPtr jnienv, IntPtr native__this, IntPtr native_webCromeClient)
		{
			global::Com.Evdemex.Sdk.Conversations.UI.ConversationFullScreenVideoFrame __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Conversations.UI.ConversationFullScreenVideoFrame> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Webkit.WebChromeClient webCromeClient = global::Java.Lang.Object.GetObject<global::Android.Webkit.WebChromeClient> (native_webCromeClient, JniHandleOwnership.DoNotTransfer);
			__this.RemoveWebCromeClient (webCromeClient);
		}

		[global::Android.Runtime.Register ("removeWebCromeClient", "(Landroid/webkit/WebChromeClient;)V", "GetRemoveWebCromeClient_Landroid_webkit_WebChromeClient_Handler")]
		public virtual unsafe void RemoveWebCromeClient (global::Android.Webkit.WebChromeClient webCromeClient)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The client's handle, or zero for null, goes in the single argument slot.
				__args [0] = new JniArgumentValue ((webCromeClient == null) ? IntPtr.Zero : ((global::Java.Lang.Object) webCromeClient).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("removeWebCromeClient.(Landroid/webkit/WebChromeClient;)V", this, __args);
			} finally {
				// Keeps the client reachable until the Java call has returned.
				global::System.GC.KeepAlive (webCromeClient);
			}
		}

#pragma warning disable 0169
		static Delegate cb_setWebCromeClient_Landroid_webkit_WebChromeClient_;
#pragma warning restore 0169
		static Delegate GetSetWebCromeClient_Landroid_webkit_WebChromeClient_Handler ()
		{
			if (cb_setWebCromeClient_Landroid_webkit_WebChromeClient_ == null)
				cb_setWebCromeClient_Landroid_webkit_WebChromeClient_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetWebCromeClient_Landroid_webkit_WebChromeClient_);
			return cb_setWebCromeClient_Landroid_webkit_WebChromeClient_;
		}

		/// <summary>
		/// Mirrors the remove callback: the same mapping, forwarded to SetWebCromeClient.
		/// </summary>
		static void n_SetWebCromeClient_Landroid_webkit_WebChromeClient_ (IntPtr jnienv, IntPtr native__this, IntPtr native_webCromeClient)
		{
			global::Com.Evdemex.Sdk.Conversations.UI.ConversationFullScreenVideoFrame __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Conversations.UI.ConversationFullScreenVideoFrame> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Webkit.WebChromeClient webCromeClient = global::Java.Lang.Object.GetObject<global::Android.Webkit.WebChromeClient> (native_webCromeClient, JniHandleOwnership.DoNotTransfer);
			__this.SetWebCromeClient (webCromeClient);
		}

		[global::Android.Runtime.Register ("setWebCromeClient", "(Landroid/webkit/WebChromeClient;)V", "GetSetWebCromeClient_Landroid_webkit_WebChromeClient_Handler")]
		public virtual unsafe void SetWebCromeClient (global::Android.Webkit.WebChromeClient webCromeClient)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// Same argument shape as RemoveWebCromeClient; only the Java method name differs.
				__args [0] = new JniArgumentValue ((webCromeClient == null) ? IntPtr.Zero : ((global::Java.Lang.Object) webCromeClient).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("setWebCromeClient.(Landroid/webkit/WebChromeClient;)V", this, __args);
			} finally {
				global::System.GC.KeepAlive (webCromeClient);
			}
		}

	}
}
