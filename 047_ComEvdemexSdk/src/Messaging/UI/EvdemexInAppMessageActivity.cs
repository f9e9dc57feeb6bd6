/*
 * Exposes Java classes of an in-app messaging library to C#: an Android activity that shows a
 * message and reports impressions and button presses, plus the model types Arg, Arg.Op and Args.
 * Each managed type is a thin peer over a Java object, and every property and method looks up its
 * Java member by a "name.signature" key in a shared static JniPeerMembers table, then calls it
 * over JNI. Calls run in two directions: managed callers go through the public virtual members
 * into Java, while Java reaches a C# override through the static n_ callbacks. The runtime finds
 * those callbacks via the handler method named in each Register attribute. References returned
 * from Java are taken over and released by the wrappers, and wrappers handed to Java are kept
 * alive until the call returns.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android.Runtime;
using Java.Interop;

namespace Com.Evdemex.Sdk.Messaging.UI
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk.messaging.ui']/class[@name='EvdemexInAppMessageActivity']"
	[global::Android.Runtime.Register("com/evdemex/sdk/messaging/ui/EvdemexInAppMessageActivity", DoNotGenerateAcw = true)]
	public class EvdemexInAppMessageActivity : global::Android.App.Activity
	{
		/// <summary>
		/// A C# const is copied into each calling assembly when it is built. The Register attribute
		/// only links it to the Java field MESSAGE_ID_KEY, and nothing here reads that field at run
		/// time.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute("MESSAGE_ID_KEY")]
		public const string MessageIdKey = "message_id";

		/// <summary>
		/// The same rule as MessageIdKey applies: keep it in step with the Java constant
		/// EVDEMEX_PERSONALISATION_KEY, and rebuild callers after any change.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute("EVDEMEX_PERSONALISATION_KEY")]
		public const string EvdemexPersonalisationKey = "message_personalization";

		/// <summary>
		/// Per-class JNI table that resolves the Java class by its JNI name and caches method and
		/// field IDs under "name.signature" keys. Every key string below must match the Java
		/// declaration exactly, or the call throws the first time it is made.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/evdemex/sdk/messaging/ui/EvdemexInAppMessageActivity", typeof (EvdemexInAppMessageActivity));

		/// <summary>
		/// Raw JNI handle of the Java class; it belongs to _members, so callers use it but must not
		/// delete it.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Returning this class's own table makes the shared Java.Lang.Object machinery resolve
		/// members against this Java class instead of the base Activity class.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// With ThresholdType, marks where the bound class ends. When the instance is a C#
		/// subclass, virtual calls made through _members are sent non-virtually to this Java class,
		/// so an override that calls base does not loop back through Java into itself.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// Managed type paired with the Java class; an instance whose runtime type differs from
		/// this is treated as a C# subclass.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Used by the runtime to wrap a Java object that already exists. transfer states whether
		/// this wrapper takes over javaReference or leaves it with the caller (DoNotTransfer).
		/// </summary>
		protected EvdemexInAppMessageActivity (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : 
				base (javaReference, transfer)
		{}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.evdemex.sdk.messaging.ui']/class[@name='EvdemexInAppMessageActivity']/constructor[@name='EvdemexInAppMessageActivity' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute (".ctor", "()V", "")]
		public unsafe EvdemexInAppMessageActivity () : base (IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero Handle means the Java object came first and the runtime is attaching this
			// managed peer to it, so no second Java instance may be created.
			if (Handle != IntPtr.Zero)
				return;

			// StartCreateInstance produces the Java object for this.GetType(), so a C# subclass
			// gets its own Java class, and SetHandle makes this wrapper the owner of that
			// reference. FinishCreateInstance then completes construction with the Java
			// no-argument constructor "()V".
			try {
				var __o = _members.InstanceMethods.StartCreateInstance ("()V", this.GetType (), null);
				SetHandle (__o.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}

		/// <summary>
		/// Cached delegate for the Java-to-C# path of getFormat; it is built on first request and
		/// reused after that.
		/// </summary>
		static Delegate cb_getFormat;
#pragma warning disable 0169
		/// <summary>
		/// Named as the third argument of Format's Register attribute; the runtime calls it by that
		/// name when it registers native methods for a C# subclass, which is why nothing here calls
		/// it. CreateDelegate wraps n_GetFormat in the runtime's exception handling, so a managed
		/// exception is not left to unwind through Java frames.
		/// </summary>
		static Delegate GetGetFormatHandler ()
		{
			if (cb_getFormat == null)
				cb_getFormat = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetFormat);
			return cb_getFormat;
		}

		/// <summary>
		/// Java enters here when getFormat runs on an object backed by a C# subclass. The peer is
		/// found without taking over native__this, which Java still owns, and the possibly
		/// overridden Format is read. The result goes back as a new local reference for Java to
		/// own, or IntPtr.Zero for null.
		/// </summary>
		static IntPtr n_GetFormat (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Messaging.UI.EvdemexInAppMessageActivity __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.UI.EvdemexInAppMessageActivity> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.Format);
		}
#pragma warning restore 0169

		public virtual unsafe global::Com.Evdemex.Sdk.Messaging.EvdemexMessageFormat Format {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging.ui']/class[@name='EvdemexInAppMessageActivity']/method[@name='getFormat' and count(parameter)=0]"
			[global::Android.Runtime.Register ("getFormat", "()Lcom/evdemex/sdk/messaging/EvdemexMessageFormat;", "GetGetFormatHandler")]
			get {
				// Method-cache key: Java name, a dot, then the JNI signature; editing either part
				// breaks the lookup.
				const string __id = "getFormat.()Lcom/evdemex/sdk/messaging/EvdemexMessageFormat;";
				try {
					// With the activity as the instance this call is virtual, so a Java subclass's
					// getFormat runs. TransferLocalRef then lets the wrapper take over and free
					// the returned local reference, and a null Java result becomes null.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexMessageFormat> (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Lazily built delegate for the Java-to-C# path of notifyOfClipboardButtonPress, filled
		/// the same way as cb_getFormat.
		/// </summary>
		static Delegate cb_notifyOfClipboardButtonPress_Lcom_belvitor_messaging_EvdemexButton_Ljava_lang_String_;
#pragma warning disable 0169
		/// <summary>
		/// Found by name through the Register attribute below when a C# subclass is registered with
		/// Java.
		/// </summary>
		static Delegate GetNotifyOfClipboardButtonPress_Lcom_belvitor_messaging_EvdemexButton_Ljava_lang_String_Handler ()
		{
			if (cb_notifyOfClipboardButtonPress_Lcom_belvitor_messaging_EvdemexButton_Ljava_lang_String_ == null)
				cb_notifyOfClipboardButtonPress_Lcom_belvitor_messaging_EvdemexButton_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_NotifyOfClipboardButtonPress_Lcom_belvitor_messaging_EvdemexButton_Ljava_lang_String_);
			return cb_notifyOfClipboardButtonPress_Lcom_belvitor_messaging_EvdemexButton_Ljava_lang_String_;
		}

		/// <summary>
		/// Both object handles are borrowed (DoNotTransfer) because Java keeps ownership. The Java
		/// string becomes a managed string, or null, before the possibly overridden C# method runs.
		/// </summary>
		static void n_NotifyOfClipboardButtonPress_Lcom_belvitor_messaging_EvdemexButton_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_button, IntPtr native_stringToCopy)
		{
			global::Com.Evdemex.Sdk.Messaging.UI.EvdemexInAppMessageActivity __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.UI.EvdemexInAppMessageActivity> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			global::Com.Evdemex.Sdk.Messaging.EvdemexButton button = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexButton> (native_button, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			string stringToCopy = JNIEnv.GetString (native_stringToCopy, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.NotifyOfClipboardButtonPress (button, stringToCopy);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging.ui']/class[@name='EvdemexInAppMessageActivity']/method[@name='notifyOfClipboardButtonPress' and count(parameter)=2 and parameter[1][@type='com.evdemex.sdk.messaging.EvdemexButton'] and parameter[2][@type='java.lang.String']]"
		[global::Android.Runtime.Register ("notifyOfClipboardButtonPress", "(Lcom/evdemex/sdk/messaging/EvdemexButton;Ljava/lang/String;)V", "GetNotifyOfClipboardButtonPress_Lcom_belvitor_messaging_EvdemexButton_Ljava_lang_String_Handler")]
		public virtual unsafe void NotifyOfClipboardButtonPress (global::Com.Evdemex.Sdk.Messaging.EvdemexButton button, string stringToCopy)
		{
			// Must match the Java method notifyOfClipboardButtonPress(EvdemexButton, String)
			// exactly.
			const string __id = "notifyOfClipboardButtonPress.(Lcom/evdemex/sdk/messaging/EvdemexButton;Ljava/lang/String;)V";
			// This method owns the local reference NewString creates; a null stringToCopy gives
			// IntPtr.Zero, which Java receives as null.
			IntPtr native_stringToCopy = JNIEnv.NewString (stringToCopy);
			try {
				// Two JNI argument slots on the stack, in Java parameter order; they are valid
				// only for this call.
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				// A null button is sent as IntPtr.Zero, a Java null; otherwise the wrapper's
				// existing handle is sent and no new reference is made.
				__args [0] = new JniArgumentValue ((button == null) ? IntPtr.Zero : ((global::Java.Lang.Object) button).Handle);
				__args [1] = new JniArgumentValue (native_stringToCopy);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Released even if the Java call throws, so repeated calls on a long-lived thread
				// do not fill the JNI local reference table.
				JNIEnv.DeleteLocalRef (native_stringToCopy);
				// Keeps the button wrapper reachable until the Java call has returned, so its
				// handle cannot be released by collection while Java still uses it.
				GC.KeepAlive (button);
			}
		}

		/// <summary>
		/// Lazily built delegate for the Java-to-C# path of notifyOfCustomButtonPress.
		/// </summary>
		static Delegate cb_notifyOfCustomButtonPress_Lcom_belvitor_messaging_EvdemexButton_Ljava_lang_String_;
#pragma warning disable 0169
		/// <summary>
		/// Returned by name to the runtime when a C# subclass overrides NotifyOfCustomButtonPress.
		/// </summary>
		static Delegate GetNotifyOfCustomButtonPress_Lcom_belvitor_messaging_EvdemexButton_Ljava_lang_String_Handler ()
		{
			if (cb_notifyOfCustomButtonPress_Lcom_belvitor_messaging_EvdemexButton_Ljava_lang_String_ == null)
				cb_notifyOfCustomButtonPress_Lcom_belvitor_messaging_EvdemexButton_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_NotifyOfCustomButtonPress_Lcom_belvitor_messaging_EvdemexButton_Ljava_lang_String_);
			return cb_notifyOfCustomButtonPress_Lcom_belvitor_messaging_EvdemexButton_Ljava_lang_String_;
		}

		/// <summary>
		/// Java calls this with borrowed handles. resolvedButtonAction is turned into a managed
		/// string, null staying null, before the C# override runs.
		/// </summary>
		static void n_NotifyOfCustomButtonPress_Lcom_belvitor_messaging_EvdemexButton_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_button, IntPtr native_resolvedButtonAction)
		{
			global::Com.Evdemex.Sdk.Messaging.UI.EvdemexInAppMessageActivity __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.UI.EvdemexInAppMessageActivity> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			global::Com.Evdemex.Sdk.Messaging.EvdemexButton button = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexButton> (native_button, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			string resolvedButtonAction = JNIEnv.GetString (native_resolvedButtonAction, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.NotifyOfCustomButtonPress (button, resolvedButtonAction);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging.ui']/class[@name='EvdemexInAppMessageActivity']/method[@name='notifyOfCustomButtonPress' and count(parameter)=2 and parameter[1][@type='com.evdemex.sdk.messaging.EvdemexButton'] and parameter[2][@type='java.lang.String']]"
		[global::Android.Runtime.Register ("notifyOfCustomButtonPress", "(Lcom/evdemex/sdk/messaging/EvdemexButton;Ljava/lang/String;)V", "GetNotifyOfCustomButtonPress_Lcom_belvitor_messaging_EvdemexButton_Ljava_lang_String_Handler")]
		public virtual unsafe void NotifyOfCustomButtonPress (global::Com.Evdemex.Sdk.Messaging.EvdemexButton button, string resolvedButtonAction)
		{
			// Key for notifyOfCustomButtonPress(EvdemexButton, String); it has the same shape as
			// the clipboard key, and only the method name tells them apart.
			const string __id = "notifyOfCustomButtonPress.(Lcom/evdemex/sdk/messaging/EvdemexButton;Ljava/lang/String;)V";
			// Local reference owned here and freed in the finally block; a null action is passed
			// to Java as null.
			IntPtr native_resolvedButtonAction = JNIEnv.NewString (resolvedButtonAction);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				// First slot is the button; null maps to a Java null and no reference is added.
				__args [0] = new JniArgumentValue ((button == null) ? IntPtr.Zero : ((global::Java.Lang.Object) button).Handle);
				__args [1] = new JniArgumentValue (native_resolvedButtonAction);
				// Non-virtual against this class when the instance is a C# subclass, as described
				// for ThresholdClass.
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Freed even when Java throws, so a failing call does not leak the string
				// reference.
				JNIEnv.DeleteLocalRef (native_resolvedButtonAction);
				// Holds button until the call is over, so its Java object stays valid for the
				// whole call.
				GC.KeepAlive (button);
			}
		}

		/// <summary>
		/// Lazily built delegate for the Java-to-C# path of notifyOfDismissButtonPress.
		/// </summary>
		static Delegate cb_notifyOfDismissButtonPress_Lcom_belvitor_messaging_EvdemexButton_;
#pragma warning disable 0169
		/// <summary>
		/// Named in the Register attribute on NotifyOfDismissButtonPress; used only when a C#
		/// subclass is registered.
		/// </summary>
		static Delegate GetNotifyOfDismissButtonPress_Lcom_belvitor_messaging_EvdemexButton_Handler ()
		{
			if (cb_notifyOfDismissButtonPress_Lcom_belvitor_messaging_EvdemexButton_ == null)
				cb_notifyOfDismissButtonPress_Lcom_belvitor_messaging_EvdemexButton_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_NotifyOfDismissButtonPress_Lcom_belvitor_messaging_EvdemexButton_);
			return cb_notifyOfDismissButtonPress_Lcom_belvitor_messaging_EvdemexButton_;
		}

		/// <summary>
		/// Single-argument callback: the button handle is borrowed and wrapped, or null, before the
		/// C# override is called.
		/// </summary>
		static void n_NotifyOfDismissButtonPress_Lcom_belvitor_messaging_EvdemexButton_ (IntPtr jnienv, IntPtr native__this, IntPtr native_button)
		{
			global::Com.Evdemex.Sdk.Messaging.UI.EvdemexInAppMessageActivity __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.UI.EvdemexInAppMessageActivity> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			global::Com.Evdemex.Sdk.Messaging.EvdemexButton button = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexButton> (native_button, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.NotifyOfDismissButtonPress (button);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging.ui']/class[@name='EvdemexInAppMessageActivity']/method[@name='notifyOfDismissButtonPress' and count(parameter)=1 and parameter[1][@type='com.evdemex.sdk.messaging.EvdemexButton']]"
		[global::Android.Runtime.Register ("notifyOfDismissButtonPress", "(Lcom/evdemex/sdk/messaging/EvdemexButton;)V", "GetNotifyOfDismissButtonPress_Lcom_belvitor_messaging_EvdemexButton_Handler")]
		public virtual unsafe void NotifyOfDismissButtonPress (global::Com.Evdemex.Sdk.Messaging.EvdemexButton button)
		{
			// Signature takes only an EvdemexButton and returns void ("V").
			const string __id = "notifyOfDismissButtonPress.(Lcom/evdemex/sdk/messaging/EvdemexButton;)V";
			try {
				// One slot only: dismiss carries no string, so there is no local reference to free
				// afterwards.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((button == null) ? IntPtr.Zero : ((global::Java.Lang.Object) button).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Only GC.KeepAlive is needed here, because no local reference was created.
				GC.KeepAlive (button);
			}
		}

		/// <summary>
		/// Lazily built delegate for the Java-to-C# path of notifyOfImpression.
		/// </summary>
		static Delegate cb_notifyOfImpression_Lcom_belvitor_messaging_EvdemexMessageFormat_;
#pragma warning disable 0169
		/// <summary>
		/// Handed to the runtime by name when a C# subclass overrides NotifyOfImpression.
		/// </summary>
		static Delegate GetNotifyOfImpression_Lcom_belvitor_messaging_EvdemexMessageFormat_Handler ()
		{
			if (cb_notifyOfImpression_Lcom_belvitor_messaging_EvdemexMessageFormat_ == null)
				cb_notifyOfImpression_Lcom_belvitor_messaging_EvdemexMessageFormat_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_NotifyOfImpression_Lcom_belvitor_messaging_EvdemexMessageFormat_);
			return cb_notifyOfImpression_Lcom_belvitor_messaging_EvdemexMessageFormat_;
		}

		/// <summary>
		/// Wraps the borrowed format handle and passes it, or null, to the C# override.
		/// </summary>
		static void n_NotifyOfImpression_Lcom_belvitor_messaging_EvdemexMessageFormat_ (IntPtr jnienv, IntPtr native__this, IntPtr native_format)
		{
			global::Com.Evdemex.Sdk.Messaging.UI.EvdemexInAppMessageActivity __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.UI.EvdemexInAppMessageActivity> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			global::Com.Evdemex.Sdk.Messaging.EvdemexMessageFormat format = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexMessageFormat> (native_format, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.NotifyOfImpression (format);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging.ui']/class[@name='EvdemexInAppMessageActivity']/method[@name='notifyOfImpression' and count(parameter)=1 and parameter[1][@type='com.evdemex.sdk.messaging.EvdemexMessageFormat']]"
		[global::Android.Runtime.Register ("notifyOfImpression", "(Lcom/evdemex/sdk/messaging/EvdemexMessageFormat;)V", "GetNotifyOfImpression_Lcom_belvitor_messaging_EvdemexMessageFormat_Handler")]
		public virtual unsafe void NotifyOfImpression (global::Com.Evdemex.Sdk.Messaging.EvdemexMessageFormat format)
		{
			// Unlike the button callbacks, this takes an EvdemexMessageFormat, the type Format
			// returns.
			const string __id = "notifyOfImpression.(Lcom/evdemex/sdk/messaging/EvdemexMessageFormat;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null format reaches Java as null; otherwise the existing handle is passed as
				// it is.
				__args [0] = new JniArgumentValue ((format == null) ? IntPtr.Zero : ((global::Java.Lang.Object) format).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Keeps format reachable until Java has returned.
				GC.KeepAlive (format);
			}
		}

		/// <summary>
		/// Lazily built delegate for the Java-to-C# path of notifyOfInstallButtonPress.
		/// </summary>
		static Delegate cb_notifyOfInstallButtonPress_Lcom_belvitor_messaging_EvdemexButton_;
#pragma warning disable 0169
		/// <summary>
		/// Found by name through the Register attribute on NotifyOfInstallButtonPress.
		/// </summary>
		static Delegate GetNotifyOfInstallButtonPress_Lcom_belvitor_messaging_EvdemexButton_Handler ()
		{
			if (cb_notifyOfInstallButtonPress_Lcom_belvitor_messaging_EvdemexButton_ == null)
				cb_notifyOfInstallButtonPress_Lcom_belvitor_messaging_EvdemexButton_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_NotifyOfInstallButtonPress_Lcom_belvitor_messaging_EvdemexButton_);
			return cb_notifyOfInstallButtonPress_Lcom_belvitor_messaging_EvdemexButton_;
		}

		/// <summary>
		/// Borrowed button handle, wrapped and passed to the C# override.
		/// </summary>
		static void n_NotifyOfInstallButtonPress_Lcom_belvitor_messaging_EvdemexButton_ (IntPtr jnienv, IntPtr native__this, IntPtr native_button)
		{
			global::Com.Evdemex.Sdk.Messaging.UI.EvdemexInAppMessageActivity __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.UI.EvdemexInAppMessageActivity> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			global::Com.Evdemex.Sdk.Messaging.EvdemexButton button = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexButton> (native_button, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.NotifyOfInstallButtonPress (button);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging.ui']/class[@name='EvdemexInAppMessageActivity']/method[@name='notifyOfInstallButtonPress' and count(parameter)=1 and parameter[1][@type='com.evdemex.sdk.messaging.EvdemexButton']]"
		[global::Android.Runtime.Register ("notifyOfInstallButtonPress", "(Lcom/evdemex/sdk/messaging/EvdemexButton;)V", "GetNotifyOfInstallButtonPress_Lcom_belvitor_messaging_EvdemexButton_Handler")]
		public virtual unsafe void NotifyOfInstallButtonPress (global::Com.Evdemex.Sdk.Messaging.EvdemexButton button)
		{
			// Key for notifyOfInstallButtonPress(EvdemexButton) returning void.
			const string __id = "notifyOfInstallButtonPress.(Lcom/evdemex/sdk/messaging/EvdemexButton;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// Null button becomes a Java null.
				__args [0] = new JniArgumentValue ((button == null) ? IntPtr.Zero : ((global::Java.Lang.Object) button).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Keeps the button wrapper alive for the length of the Java call.
				GC.KeepAlive (button);
			}
		}
	}
}

namespace Com.Evdemex.Sdk.Messaging.Model
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk.messaging.model']/class[@name='Arg']"
	[global::Android.Runtime.Register ("com/evdemex/sdk/messaging/model/Arg", DoNotGenerateAcw=true)]
	public class Arg : global::Java.Lang.Object {
		/// <summary>
		/// JNI table for the Java class Arg; Key, Value and GetOp all resolve their methods through
		/// it.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/evdemex/sdk/messaging/model/Arg", typeof (Arg));

		/// <summary>
		/// Java class handle owned by _members; it must not be deleted by callers.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Gives the base machinery this class's table, so members resolve against Arg and not
		/// java.lang.Object.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Marks Arg as the end of the binding, so calls on C# subclasses are sent non-virtually to
		/// this class.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// An instance whose runtime type is not Arg is treated as a C# subclass.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an Arg that Java already created; transfer decides who owns javaReference.
		/// </summary>
		protected Arg (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.evdemex.sdk.messaging.model']/class[@name='Arg']/constructor[@name='Arg' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute (".ctor", "()V", "")]
		public unsafe Arg () : base (IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
		{
			// Set already when Java built the object first and the runtime is only attaching this
			// peer.
			if (Handle != IntPtr.Zero)
				return;

			// Creates the Java object for the runtime type, takes over its reference, and then
			// runs the Java no-argument constructor.
			try {
				var __o = _members.InstanceMethods.StartCreateInstance ("()V", this.GetType (), null);
				SetHandle (__o.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}

		/// <summary>
		/// Lazily built delegate for the Java-to-C# path of getKey.
		/// </summary>
		static Delegate cb_getKey;
#pragma warning disable 0169
		static Delegate GetGetKeyHandler ()
		{
			if (cb_getKey == null)
				cb_getKey = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetKey);
			return cb_getKey;
		}

		/// <summary>
		/// Reads the possibly overridden Key and returns it to Java as a new string local
		/// reference; a null Key gives IntPtr.Zero.
		/// </summary>
		static IntPtr n_GetKey (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Messaging.Model.Arg __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.Model.Arg> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.Key);
		}
#pragma warning restore 0169

		public virtual unsafe string Key {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging.model']/class[@name='Arg']/method[@name='getKey' and count(parameter)=0]"
			[global::Android.Runtime.Register ("getKey", "()Ljava/lang/String;", "GetGetKeyHandler")]
			get {
				// Key for getKey() returning java.lang.String.
				const string __id = "getKey.()Ljava/lang/String;";
				try {
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// GetString builds the managed string and frees the Java local reference; a
					// null Java string gives null.
					return JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Lazily built delegate for the Java-to-C# path of getValue.
		/// </summary>
		static Delegate cb_getValue;
#pragma warning disable 0169
		static Delegate GetGetValueHandler ()
		{
			if (cb_getValue == null)
				cb_getValue = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetValue);
			return cb_getValue;
		}

		/// <summary>
		/// Same as n_GetKey, but for Value: a new Java string for Java to own, or IntPtr.Zero.
		/// </summary>
		static IntPtr n_GetValue (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Messaging.Model.Arg __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.Model.Arg> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.Value);
		}
#pragma warning restore 0169

		public virtual unsafe string Value {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging.model']/class[@name='Arg']/method[@name='getValue' and count(parameter)=0]"
			[global::Android.Runtime.Register ("getValue", "()Ljava/lang/String;", "GetGetValueHandler")]
			get {
				// Key for getValue() returning java.lang.String.
				const string __id = "getValue.()Ljava/lang/String;";
				try {
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// Converts the returned string and frees its local reference in one step.
					return JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Lazily built delegate for the Java-to-C# path of getOp.
		/// </summary>
		static Delegate cb_getOp;
#pragma warning disable 0169
		static Delegate GetGetOpHandler ()
		{
			if (cb_getOp == null)
				cb_getOp = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetOp);
			return cb_getOp;
		}

		/// <summary>
		/// Returns the Op from the C# override to Java as a new local reference, or IntPtr.Zero for
		/// null.
		/// </summary>
		static IntPtr n_GetOp (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Messaging.Model.Arg __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.Model.Arg> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.GetOp ());
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging.model']/class[@name='Arg']/method[@name='getOp' and count(parameter)=0]"
		[global::Android.Runtime.Register ("getOp", "()Lcom/evdemex/sdk/messaging/model/Arg$Op;", "GetGetOpHandler")]
		public virtual unsafe global::Com.Evdemex.Sdk.Messaging.Model.Arg.Op GetOp ()
		{
			// Arg$Op is the JNI name of the nested Java enum; '$' joins the outer and inner class
			// names.
			const string __id = "getOp.()Lcom/evdemex/sdk/messaging/model/Arg$Op;";
			try {
				// The result is an enum constant, wrapped as Op; a null Java result becomes null.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.Model.Arg.Op> (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}
		
		/// <summary>
		/// Peer for the nested Java enum Op. Its constant and helpers are static and go through
		/// Op's own table, separate from Arg's.
		/// </summary>
		[global::Android.Runtime.Register ("com/evdemex/sdk/messaging/model/Arg$Op", DoNotGenerateAcw=true)]
		public sealed class Op : global::Java.Lang.Enum {

			/// <summary>
			/// Each read fetches the Java static field EQ over JNI and wraps it; TransferLocalRef
			/// frees the local reference after wrapping.
			/// </summary>
			[global::Android.Runtime.Register ("EQ")]
			public static Com.Evdemex.Sdk.Messaging.Model.Arg.Op Eq {
				get {
					return global::Java.Lang.Object.GetObject<Com.Evdemex.Sdk.Messaging.Model.Arg.Op>(_members.StaticFields.GetObjectValue ("EQ.Lcom/evdemex/sdk/messaging/model/Arg$Op;").Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// Op's own JNI table; Eq, Values and ValueOf resolve through it. Eq is a property, so
			/// this field is set before Eq first needs it.
			/// </summary>
			static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/evdemex/sdk/messaging/model/Arg$Op", typeof (Op));

			internal static IntPtr class_ref {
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
			/// Internal because Op values come only from Java enum constants; C# code has no way to
			/// add new ones.
			/// </summary>
			internal Op (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging.model']/class[@name='Arg.Op']/method[@name='values' and count(parameter)=0]"
			[global::Android.Runtime.Register ("values", "()[Lcom/evdemex/sdk/messaging/model/Arg$Op;", "")]
			public static unsafe Com.Evdemex.Sdk.Messaging.Model.Arg.Op[] Values ()
			{
				// Calls the enum's static values() and converts the returned Java array into an
				// Op[] whose elements wrap the Java constants, taking over the array's local
				// reference.
				const string __id = "values.()[Lcom/evdemex/sdk/messaging/model/Arg$Op;";
				try {
					var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
					return (Com.Evdemex.Sdk.Messaging.Model.Arg.Op[]) JNIEnv.GetArray (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef, typeof (Com.Evdemex.Sdk.Messaging.Model.Arg.Op));
				} finally {
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging.model']/class[@name='Arg.Op']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[global::Android.Runtime.Register ("valueOf", "(Ljava/lang/String;)Lcom/evdemex/sdk/messaging/model/Arg$Op;", "")]
			public static unsafe Com.Evdemex.Sdk.Messaging.Model.Arg.Op ValueOf (string name)
			{
				// Java's Enum.valueOf needs the exact constant name: "EQ" returns Eq, while an
				// unknown name or null makes Java throw, and that exception surfaces here as a
				// managed Java exception.
				const string __id = "valueOf.(Ljava/lang/String;)Lcom/evdemex/sdk/messaging/model/Arg$Op;";
				// A null name becomes IntPtr.Zero, which Java's valueOf rejects.
				IntPtr native_name = JNIEnv.NewString (name);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
						__args [0] = new JniArgumentValue (native_name);
					var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
					return global::Java.Lang.Object.GetObject<Com.Evdemex.Sdk.Messaging.Model.Arg.Op> (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
				} finally {
					// Frees the name's local reference even when valueOf throws.
					JNIEnv.DeleteLocalRef (native_name);
				}
			}
		}
	}

	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk.messaging.model']/class[@name='Args']"
	[global::Android.Runtime.Register ("com/evdemex/sdk/messaging/model/Args", DoNotGenerateAcw=true)]
	public class Args : global::Java.Lang.Object {
		/// <summary>
		/// JNI table for the Java class Args, a holder whose getArgs returns a java.util.List of
		/// Arg.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/evdemex/sdk/messaging/model/Args", typeof (Args));

		/// <summary>
		/// Handle of the Args Java class, owned by _members.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Points the base machinery at the Args table.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Sets where the binding ends for Args, so calls on C# subclasses are sent non-virtually
		/// to this class.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// Any runtime type other than Args is handled as a C# subclass.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java Args object; transfer decides whether its reference is taken
		/// over.
		/// </summary>
		protected Args (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.evdemex.sdk.messaging.model']/class[@name='Args']/constructor[@name='Args' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute (".ctor", "()V", "")]
		public unsafe Args () : base (IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
		{
			// Skips creation when Java already made the object and only the managed peer is being
			// attached.
			if (Handle != IntPtr.Zero)
				return;

			// Creates the Java object for this.GetType(), takes over its reference, then completes
			// construction with "()V".
			try {
				var __o = _members.InstanceMethods.StartCreateInstance ("()V", this.GetType (), null);
				SetHandle (__o.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}

		/// <summary>
		/// Lazily built delegate for the Java-to-C# path of getArgs.
		/// </summary>
		static Delegate cb_getArgs;
#pragma warning disable 0169
		static Delegate GetGetArgsHandler ()
		{
			if (cb_getArgs == null)
				cb_getArgs = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetArgs);
			return cb_getArgs;
		}

		/// <summary>
		/// Turns the IList from the possibly overridden GetArgs back into a java.util.List local
		/// reference for Java; a null list gives IntPtr.Zero.
		/// </summary>
		static IntPtr n_GetArgs (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Messaging.Model.Args __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.Model.Args> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return global::Android.Runtime.JavaList<global::Com.Evdemex.Sdk.Messaging.Model.Arg>.ToLocalJniHandle (__this.GetArgs ());
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging.model']/class[@name='Args']/method[@name='getArgs' and count(parameter)=0]"
		[global::Android.Runtime.Register ("getArgs", "()Ljava/util/List;", "GetGetArgsHandler")]
		public virtual unsafe global::System.Collections.Generic.IList<global::Com.Evdemex.Sdk.Messaging.Model.Arg> GetArgs ()
		{
			// The signature says only java.util.List, so the element type Arg is set by the
			// generic JavaList<Arg> used below.
			const string __id = "getArgs.()Ljava/util/List;";
			try {
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// FromJniHandle wraps the returned java.util.List as IList<Arg> and takes over its
				// local reference; a null Java list gives null.
				return global::Android.Runtime.JavaList<global::Com.Evdemex.Sdk.Messaging.Model.Arg>.FromJniHandle (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}
	}
}
