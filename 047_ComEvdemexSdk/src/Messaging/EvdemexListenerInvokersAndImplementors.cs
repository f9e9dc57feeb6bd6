/*
 * Bridges four Java listener interfaces to .NET in both directions. For each interface, an Invoker
 * wraps an existing Java object that implements it, so that managed code can call its method
 * through JNI. It checks the object's type on construction, keeps a global reference to its class
 * and looks up the method ID on first use. A static n_ callback receives calls coming from Java,
 * finds the managed peer, converts the raw JNI arguments and forwards them to the interface
 * method. An Implementor owns its own Java peer, so it can be handed to Java as a listener, and it
 * raises each incoming call as an EventHandler event whose EventArgs carry the arguments and the
 * sender given at construction. The install-button listener is the only one whose method returns a
 * value, and that value comes from a settable Handled flag.
 */
#pragma warning disable 1591

using System;
using Android.Runtime;

namespace Com.Evdemex.Sdk.Messaging {
	/// <summary>
	/// Managed view of a Java object implementing the dismiss-button listener. With
	/// DoNotGenerateAcw set, no Java wrapper class is produced for this type, so it only ever wraps
	/// instances that already exist on the Java side.
	/// </summary>
	[global::Android.Runtime.Register ("com/evdemex/sdk/messaging/EvdemexDismissButtonListener", DoNotGenerateAcw=true)]
	internal class IEvdemexDismissButtonListenerInvoker : global::Java.Lang.Object, global::Com.Evdemex.Sdk.Messaging.IEvdemexDismissButtonListener {
		/// <summary>
		/// Shared by every instance and keyed on the Java interface name. It serves both
		/// JniPeerMembers and the interface class handle used by Validate.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/evdemex/sdk/messaging/EvdemexDismissButtonListener", typeof (IEvdemexDismissButtonListenerInvoker));
		
		/// <summary>
		/// Handle of the Java interface class itself, not of the wrapped object's concrete class.
		/// Validate uses it for the instanceof test.
		/// </summary>
		static IntPtr java_class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Returns class_ref, the concrete class of the wrapped object set in the constructor.
		/// After Dispose it is zero.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Global reference to the runtime class of the wrapped object, owned by this instance. The
		/// method ID is resolved against it, and it must stay valid until Dispose deletes it.
		/// </summary>
		IntPtr class_ref;

		/// <summary>
		/// Returns the managed peer already registered for the handle, or creates one. The transfer
		/// value says whether the caller's JNI reference is taken over or left with the caller.
		/// </summary>
		public static global::Com.Evdemex.Sdk.Messaging.IEvdemexDismissButtonListener GetObject (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.IEvdemexDismissButtonListener> (handle, transfer);
		}

		/// <summary>
		/// Runs as the argument to the base constructor, before any peer state exists. A handle
		/// whose object does not implement the interface throws InvalidCastException, and the
		/// message names the actual Java class and the expected interface.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!global::Android.Runtime.JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format (
						"Unable to convert instance of type '{0}' to type '{1}'.",
						global::Android.Runtime.JNIEnv.GetClassNameFromInstance (handle),
						"com.evdemex.sdk.messaging.EvdemexDismissButtonListener"));
			return handle;
		}

		/// <summary>
		/// Deletes the global class reference at most once, because zeroing it makes a second
		/// Dispose skip the delete. base.Dispose runs last, so Handle is still set while the class
		/// reference is released.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				global::Android.Runtime.JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		/// <summary>
		/// GetObjectClass returns a local reference that is only valid for the current JNI frame.
		/// It is promoted to a global reference so later calls can use it, and the local one is
		/// deleted so it does not occupy a slot in the local reference table.
		/// </summary>
		public IEvdemexDismissButtonListenerInvoker (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			IntPtr local_ref = global::Android.Runtime.JNIEnv.GetObjectClass (Handle);
			class_ref = global::Android.Runtime.JNIEnv.NewGlobalRef (local_ref);
			global::Android.Runtime.JNIEnv.DeleteLocalRef (local_ref);
		}

		/// <summary>
		/// Marshalling delegate shared by all instances. It is created on first request and reused
		/// after that.
		/// </summary>
		static Delegate cb_onAction_Ljava_lang_String_Ljava_lang_String_;
#pragma warning disable 0169
		/// <summary>
		/// Wraps n_OnAction in a delegate built by JNINativeWrapper.CreateDelegate. The cast to the
		/// marshal delegate type must match the n_ method's parameter list exactly.
		/// </summary>
		static Delegate GetOnAction_Ljava_lang_String_Ljava_lang_String_Handler ()
		{
			if (cb_onAction_Ljava_lang_String_Ljava_lang_String_ == null)
				cb_onAction_Ljava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_OnAction_Ljava_lang_String_Ljava_lang_String_);
			return cb_onAction_Ljava_lang_String_Ljava_lang_String_;
		}

		/// <summary>
		/// Entry point for calls coming from Java. DoNotTransfer is used for the receiver and both
		/// strings because JNI owns those references for the duration of the call. Each Java string
		/// becomes a .NET string, and the call is forwarded to whichever managed object implements
		/// the interface.
		/// </summary>
		static void n_OnAction_Ljava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			global::Com.Evdemex.Sdk.Messaging.IEvdemexDismissButtonListener __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.IEvdemexDismissButtonListener> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			string p0 = global::Android.Runtime.JNIEnv.GetString (native_p0, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			string p1 = global::Android.Runtime.JNIEnv.GetString (native_p1, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.OnAction (p0, p1);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID cached per instance and resolved against class_ref on the first OnAction call.
		/// Zero means it has not been looked up yet.
		/// </summary>
		IntPtr id_onAction_Ljava_lang_String_Ljava_lang_String_;
		/// <summary>
		/// Call from managed code to Java. Each string is turned into a new local Java string
		/// reference, and both are packed into a two-slot stack array in the Java signature's order
		/// (String, String). After the void call, both local references are deleted, so repeated
		/// calls do not pile up references.
		/// </summary>
		public unsafe void OnAction (string p0, string p1)
		{
			if (id_onAction_Ljava_lang_String_Ljava_lang_String_ == IntPtr.Zero)
				id_onAction_Ljava_lang_String_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "onAction", "(Ljava/lang/String;Ljava/lang/String;)V");
			IntPtr native_p0 = global::Android.Runtime.JNIEnv.NewString (p0);
			IntPtr native_p1 = global::Android.Runtime.JNIEnv.NewString (p1);
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (native_p0);
			__args [1] = new JValue (native_p1);
			global::Android.Runtime.JNIEnv.CallVoidMethod  (Handle, id_onAction_Ljava_lang_String_Ljava_lang_String_, __args);
			JNIEnv.DeleteLocalRef (native_p0);
			JNIEnv.DeleteLocalRef (native_p1);
		}

	}

	/// <summary>
	/// Carries the two strings from OnAction to event subscribers unchanged. Both values are
	/// read-only.
	/// </summary>
	public class EvdemexDismissButtonEventArgs : global::System.EventArgs {

		public EvdemexDismissButtonEventArgs (string p0, string p1)
		{
			this.p0 = p0;
			this.p1 = p1;
		}

		string p0;
		public string P0 {
			get { return p0; }
		}

		string p1;
		public string P1 {
			get { return p1; }
		}
	}

	/// <summary>
	/// Managed listener with its own registered Java peer class, so it can be passed wherever Java
	/// expects the listener interface. Calls from Java arrive at OnAction and are re-raised as
	/// events on Handler.
	/// </summary>
	[global::Android.Runtime.Register ("mono/com/evdemex/sdk/messaging/EvdemexDismissButtonListenerImplementor")]
	internal sealed class IEvdemexDismissButtonListenerImplementor : global::Java.Lang.Object, global::Com.Evdemex.Sdk.Messaging.IEvdemexDismissButtonListener {
		/// <summary>
		/// Set once in the constructor and passed as the sender of every event raised through
		/// Handler.
		/// </summary>
		object sender;

		/// <summary>
		/// Construction takes two steps. StartCreateInstance allocates the Java peer for the
		/// no-argument constructor signature "()V", and the base constructor takes over that local
		/// reference. FinishCreateInstance then completes the Java construction once the managed
		/// peer exists.
		/// </summary>
		public IEvdemexDismissButtonListenerImplementor (object sender) : base (
			global::Android.Runtime.JNIEnv.StartCreateInstance ("mono/com/evdemex/sdk/messaging/EvdemexDismissButtonListenerImplementor", "()V"),
			JniHandleOwnership.TransferLocalRef)
		{
			global::Android.Runtime.JNIEnv.FinishCreateInstance (((global::Java.Lang.Object) this).Handle, "()V");
			this.sender = sender;
		}

#pragma warning disable 0169
		/// <summary>
		/// Public multicast delegate field that subscribers combine with += and -=. It is null when
		/// no one is subscribed.
		/// </summary>
		public EventHandler<EvdemexDismissButtonEventArgs> Handler;
		/// <summary>
		/// Handler is copied to a local before the null check, so an unsubscribe between the check
		/// and the call cannot cause a null invocation. With no subscribers, the call from Java
		/// does nothing.
		/// </summary>
		public void OnAction (string p0, string p1)
		{
			var __h = Handler;
			if (__h != null)
				__h (sender, new EvdemexDismissButtonEventArgs (p0, p1));
		}
#pragma warning restore 0169

		/// <summary>
		/// True when the listener has no subscribers left. The value is dereferenced without a
		/// check, so passing null throws NullReferenceException.
		/// </summary>
		internal static bool __IsEmpty (IEvdemexDismissButtonListenerImplementor value)
		{
			return value.Handler == null;
		}
	}
}

namespace Com.Evdemex.Sdk.Messaging {
	/// <summary>
	/// Invoker for the embedded-message listener. It follows the same wrap, validate and cache
	/// pattern as the dismiss-button invoker, but its single method takes a Context, a message
	/// object and a string-to-string map.
	/// </summary>
	[global::Android.Runtime.Register ("com/evdemex/sdk/messaging/EvdemexEmbeddedMessageListener", DoNotGenerateAcw=true)]
	internal class IEvdemexEmbeddedMessageListenerInvoker : global::Java.Lang.Object, global::Com.Evdemex.Sdk.Messaging.IEvdemexEmbeddedMessageListener {
		static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/evdemex/sdk/messaging/EvdemexEmbeddedMessageListener", typeof (IEvdemexEmbeddedMessageListenerInvoker));
		
		static IntPtr java_class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Global reference to the wrapped object's concrete class. It is created in the
		/// constructor, used for the method ID lookup and deleted in Dispose.
		/// </summary>
		IntPtr class_ref;

		public static global::Com.Evdemex.Sdk.Messaging.IEvdemexEmbeddedMessageListener GetObject (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.IEvdemexEmbeddedMessageListener> (handle, transfer);
		}

		static IntPtr Validate (IntPtr handle)
		{
			if (!global::Android.Runtime.JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format (
						"Unable to convert instance of type '{0}' to type '{1}'.",
						global::Android.Runtime.JNIEnv.GetClassNameFromInstance (handle),
						"com.evdemex.sdk.messaging.EvdemexEmbeddedMessageListener"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				global::Android.Runtime.JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		public IEvdemexEmbeddedMessageListenerInvoker (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			IntPtr local_ref = global::Android.Runtime.JNIEnv.GetObjectClass (Handle);
			class_ref = global::Android.Runtime.JNIEnv.NewGlobalRef (local_ref);
			global::Android.Runtime.JNIEnv.DeleteLocalRef (local_ref);
		}

		/// <summary>
		/// Cached delegate for the three-argument callback. It is shared by all instances and
		/// created on first request.
		/// </summary>
		static Delegate cb_onMessage_Landroid_content_Context_Lcom_belvitor_messaging_EvdemexEmbeddedMessage_Ljava_util_Map_;
#pragma warning disable 0169
		static Delegate GetOnMessage_Landroid_content_Context_Lcom_belvitor_messaging_EvdemexEmbeddedMessage_Ljava_util_Map_Handler ()
		{
			if (cb_onMessage_Landroid_content_Context_Lcom_belvitor_messaging_EvdemexEmbeddedMessage_Ljava_util_Map_ == null)
				cb_onMessage_Landroid_content_Context_Lcom_belvitor_messaging_EvdemexEmbeddedMessage_Ljava_util_Map_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLL_V) n_OnMessage_Landroid_content_Context_Lcom_belvitor_messaging_EvdemexEmbeddedMessage_Ljava_util_Map_);
			return cb_onMessage_Landroid_content_Context_Lcom_belvitor_messaging_EvdemexEmbeddedMessage_Ljava_util_Map_;
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Sharp", "AvoidLargeStackallocs", Justification = "Using stackalloc is required for the JNI codegen")]
		static void n_OnMessage_Landroid_content_Context_Lcom_belvitor_messaging_EvdemexEmbeddedMessage_Ljava_util_Map_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, IntPtr native_p2)
		{
			// The receiver is looked up without taking ownership. The Context and the message are
			// resolved to their managed peers, and the Java map is exposed as an IDictionary
			// through JavaDictionary. The trailing ! only silences nullable warnings, so a null
			// Java argument still arrives as null.
			global::Com.Evdemex.Sdk.Messaging.IEvdemexEmbeddedMessageListener __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.IEvdemexEmbeddedMessageListener> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			global::Android.Content.Context p0 = global::Java.Lang.Object.GetObject<global::Android.Content.Context> (native_p0, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
			global::Com.Evdemex.Sdk.Messaging.EvdemexEmbeddedMessage p1 = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexEmbeddedMessage> (native_p1, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
			global::System.Collections.Generic.IDictionary<string, string> p2 = global::Android.Runtime.JavaDictionary<string,string>.FromJniHandle (native_p2, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
			__this.OnMessage (p0, p1, p2);
		}
#pragma warning restore 0169

		/// <summary>
		/// Per-instance method ID, resolved on the first OnMessage call.
		/// </summary>
		IntPtr id_onMessage_Landroid_content_Context_Lcom_belvitor_messaging_EvdemexEmbeddedMessage_Ljava_util_Map_;
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Sharp", "AvoidLargeStackallocs", Justification = "Using stackalloc is required for the JNI codegen")]
		public unsafe void OnMessage (global::Android.Content.Context p0, global::Com.Evdemex.Sdk.Messaging.EvdemexEmbeddedMessage p1, global::System.Collections.Generic.IDictionary<string, string> p2)
		{
			if (id_onMessage_Landroid_content_Context_Lcom_belvitor_messaging_EvdemexEmbeddedMessage_Ljava_util_Map_ == IntPtr.Zero)
				id_onMessage_Landroid_content_Context_Lcom_belvitor_messaging_EvdemexEmbeddedMessage_Ljava_util_Map_ = JNIEnv.GetMethodID (class_ref, "onMessage", "(Landroid/content/Context;Lcom/evdemex/sdk/messaging/EvdemexEmbeddedMessage;Ljava/util/Map;)V");
			IntPtr native_p2 = global::Android.Runtime.JavaDictionary<string,string>.ToLocalJniHandle (p2);
			JValue* __args = stackalloc JValue [3];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (p1);
			__args [2] = new JValue (native_p2);
			global::Android.Runtime.JNIEnv.CallVoidMethod  (Handle, id_onMessage_Landroid_content_Context_Lcom_belvitor_messaging_EvdemexEmbeddedMessage_Ljava_util_Map_, __args);
			JNIEnv.DeleteLocalRef (native_p2);
		}

	}

	/// <summary>
	/// Exposes the three OnMessage arguments to subscribers as read-only properties, in the same
	/// order as the Java method's parameters.
	/// </summary>
	public class EvdemexEmbeddedMessageEventArgs : global::System.EventArgs {

		public EvdemexEmbeddedMessageEventArgs (global::Android.Content.Context p0, global::Com.Evdemex.Sdk.Messaging.EvdemexEmbeddedMessage p1, global::System.Collections.Generic.IDictionary<string, string> p2)
		{
			this.p0 = p0;
			this.p1 = p1;
			this.p2 = p2;
		}

		global::Android.Content.Context p0;
		public global::Android.Content.Context P0 {
			get { return p0; }
		}

		global::Com.Evdemex.Sdk.Messaging.EvdemexEmbeddedMessage p1;
		public global::Com.Evdemex.Sdk.Messaging.EvdemexEmbeddedMessage P1 {
			get { return p1; }
		}

		global::System.Collections.Generic.IDictionary<string, string> p2;
		public global::System.Collections.Generic.IDictionary<string, string> P2 {
			get { return p2; }
		}
	}

	/// <summary>
	/// Implementor for the embedded-message listener. Its Java peer receives onMessage calls, which
	/// are re-raised as EvdemexEmbeddedMessageEventArgs events.
	/// </summary>
	[global::Android.Runtime.Register ("mono/com/evdemex/sdk/messaging/EvdemexEmbeddedMessageListenerImplementor")]
	internal sealed class IEvdemexEmbeddedMessageListenerImplementor : global::Java.Lang.Object, global::Com.Evdemex.Sdk.Messaging.IEvdemexEmbeddedMessageListener {
		/// <summary>
		/// Sender passed to every embedded-message event, fixed at construction.
		/// </summary>
		object sender;

		/// <summary>
		/// Allocates the Java peer with the no-argument constructor and takes over its local
		/// reference. FinishCreateInstance then completes construction before the sender is stored.
		/// </summary>
		public IEvdemexEmbeddedMessageListenerImplementor (object sender) : base (
			global::Android.Runtime.JNIEnv.StartCreateInstance ("mono/com/evdemex/sdk/messaging/EvdemexEmbeddedMessageListenerImplementor", "()V"),
			JniHandleOwnership.TransferLocalRef)
		{
			global::Android.Runtime.JNIEnv.FinishCreateInstance (((global::Java.Lang.Object) this).Handle, "()V");
			this.sender = sender;
		}

#pragma warning disable 0169
		public EventHandler<EvdemexEmbeddedMessageEventArgs> Handler;
		/// <summary>
		/// Raises one event per Java call. The delegate is read once so that concurrent
		/// unsubscribes are tolerated, and nothing happens when there are no subscribers.
		/// </summary>
		public void OnMessage (global::Android.Content.Context p0, global::Com.Evdemex.Sdk.Messaging.EvdemexEmbeddedMessage p1, global::System.Collections.Generic.IDictionary<string, string> p2)
		{
			var __h = Handler;
			if (__h != null)
				__h (sender, new EvdemexEmbeddedMessageEventArgs (p0, p1, p2));
		}
#pragma warning restore 0169

		/// <summary>
		/// True when no embedded-message subscriber remains. A null argument throws
		/// NullReferenceException.
		/// </summary>
		internal static bool __IsEmpty (IEvdemexEmbeddedMessageListenerImplementor value)
		{
			return value.Handler == null;
		}
	}
}

namespace Com.Evdemex.Sdk.Messaging {
	/// <summary>
	/// Invoker for the in-app window listener. Its single method takes an Android Window and
	/// returns nothing.
	/// </summary>
	[global::Android.Runtime.Register ("com/evdemex/sdk/messaging/EvdemexInAppWindowListener", DoNotGenerateAcw=true)]
	internal class IEvdemexInAppWindowListenerInvoker : global::Java.Lang.Object, global::Com.Evdemex.Sdk.Messaging.IEvdemexInAppWindowListener {
		static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/evdemex/sdk/messaging/EvdemexInAppWindowListener", typeof (IEvdemexInAppWindowListenerInvoker));
		
		static IntPtr java_class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Global reference to the wrapped object's class. It is released once in Dispose.
		/// </summary>
		IntPtr class_ref;

		public static global::Com.Evdemex.Sdk.Messaging.IEvdemexInAppWindowListener GetObject (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.IEvdemexInAppWindowListener> (handle, transfer);
		}

		static IntPtr Validate (IntPtr handle)
		{
			if (!global::Android.Runtime.JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format (
						"Unable to convert instance of type '{0}' to type '{1}'.",
						global::Android.Runtime.JNIEnv.GetClassNameFromInstance (handle),
						"com.evdemex.sdk.messaging.EvdemexInAppWindowListener"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				global::Android.Runtime.JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		/// <summary>
		/// Validates the handle before the base constructor runs, then keeps a global reference to
		/// the object's class and frees the temporary local one.
		/// </summary>
		public IEvdemexInAppWindowListenerInvoker (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			IntPtr local_ref = global::Android.Runtime.JNIEnv.GetObjectClass (Handle);
			class_ref = global::Android.Runtime.JNIEnv.NewGlobalRef (local_ref);
			global::Android.Runtime.JNIEnv.DeleteLocalRef (local_ref);
		}

		/// <summary>
		/// Cached delegate for the one-argument window callback.
		/// </summary>
		static Delegate cb_onCreate_Landroid_view_Window_;
#pragma warning disable 0169
		static Delegate GetOnCreate_Landroid_view_Window_Handler ()
		{
			if (cb_onCreate_Landroid_view_Window_ == null)
				cb_onCreate_Landroid_view_Window_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnCreate_Landroid_view_Window_);
			return cb_onCreate_Landroid_view_Window_;
		}

		/// <summary>
		/// Resolves the receiver and the Window peer without taking ownership. There is no ! here,
		/// and a null Java window reaches OnCreate as null.
		/// </summary>
		static void n_OnCreate_Landroid_view_Window_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Evdemex.Sdk.Messaging.IEvdemexInAppWindowListener __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.IEvdemexInAppWindowListener> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			global::Android.Views.Window p0 = global::Java.Lang.Object.GetObject<global::Android.Views.Window> (native_p0, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.OnCreate (p0);
		}
#pragma warning restore 0169

		IntPtr id_onCreate_Landroid_view_Window_;
		/// <summary>
		/// The Window is already a Java object, so its handle goes straight into the single JValue
		/// slot. No local reference is created, so there is nothing to delete after the call.
		/// </summary>
		public unsafe void OnCreate (global::Android.Views.Window p0)
		{
			if (id_onCreate_Landroid_view_Window_ == IntPtr.Zero)
				id_onCreate_Landroid_view_Window_ = JNIEnv.GetMethodID (class_ref, "onCreate", "(Landroid/view/Window;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			global::Android.Runtime.JNIEnv.CallVoidMethod  (Handle, id_onCreate_Landroid_view_Window_, __args);
		}

	}

	/// <summary>
	/// Carries the Window passed to OnCreate to subscribers, read-only.
	/// </summary>
	public class EvdemexInAppWindowEventArgs : global::System.EventArgs {

		public EvdemexInAppWindowEventArgs (global::Android.Views.Window p0)
		{
			this.p0 = p0;
		}

		global::Android.Views.Window p0;
		public global::Android.Views.Window P0 {
			get { return p0; }
		}
	}

	/// <summary>
	/// Implementor for the window listener. Each Java onCreate call raises Handler with the window
	/// wrapped in EvdemexInAppWindowEventArgs.
	/// </summary>
	[global::Android.Runtime.Register ("mono/com/evdemex/sdk/messaging/EvdemexInAppWindowListenerImplementor")]
	internal sealed class IEvdemexInAppWindowListenerImplementor : global::Java.Lang.Object, global::Com.Evdemex.Sdk.Messaging.IEvdemexInAppWindowListener {
		object sender;

		public IEvdemexInAppWindowListenerImplementor (object sender) : base (
			global::Android.Runtime.JNIEnv.StartCreateInstance ("mono/com/evdemex/sdk/messaging/EvdemexInAppWindowListenerImplementor", "()V"),
			JniHandleOwnership.TransferLocalRef)
		{
			global::Android.Runtime.JNIEnv.FinishCreateInstance (((global::Java.Lang.Object) this).Handle, "()V");
			this.sender = sender;
		}

#pragma warning disable 0169
		public EventHandler<EvdemexInAppWindowEventArgs> Handler;
		/// <summary>
		/// Read-once delegate pattern. With no subscribers the call is dropped.
		/// </summary>
		public void OnCreate (global::Android.Views.Window p0)
		{
			var __h = Handler;
			if (__h != null)
				__h (sender, new EvdemexInAppWindowEventArgs (p0));
		}
#pragma warning restore 0169

		/// <summary>
		/// True when no window subscriber remains. The argument must not be null.
		/// </summary>
		internal static bool __IsEmpty (IEvdemexInAppWindowListenerImplementor value)
		{
			return value.Handler == null;
		}
	}
}

namespace Com.Evdemex.Sdk.Messaging {
	/// <summary>
	/// Invoker for the install-button listener, the only listener here whose method returns a
	/// value. The Java signature ends in Z, a JNI boolean.
	/// </summary>
	[global::Android.Runtime.Register ("com/evdemex/sdk/messaging/EvdemexInstallButtonListener", DoNotGenerateAcw=true)]
	internal class IEvdemexInstallButtonListenerInvoker : global::Java.Lang.Object, global::Com.Evdemex.Sdk.Messaging.IEvdemexInstallButtonListener {
		static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/evdemex/sdk/messaging/EvdemexInstallButtonListener", typeof (IEvdemexInstallButtonListenerInvoker));
		
		static IntPtr java_class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Global reference to the wrapped object's class. Method lookups use it, and Dispose frees
		/// it.
		/// </summary>
		IntPtr class_ref;

		public static global::Com.Evdemex.Sdk.Messaging.IEvdemexInstallButtonListener GetObject (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.IEvdemexInstallButtonListener> (handle, transfer);
		}

		static IntPtr Validate (IntPtr handle)
		{
			if (!global::Android.Runtime.JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format (
						"Unable to convert instance of type '{0}' to type '{1}'.",
						global::Android.Runtime.JNIEnv.GetClassNameFromInstance (handle),
						"com.evdemex.sdk.messaging.EvdemexInstallButtonListener"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				global::Android.Runtime.JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		public IEvdemexInstallButtonListenerInvoker (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			IntPtr local_ref = global::Android.Runtime.JNIEnv.GetObjectClass (Handle);
			class_ref = global::Android.Runtime.JNIEnv.NewGlobalRef (local_ref);
			global::Android.Runtime.JNIEnv.DeleteLocalRef (local_ref);
		}

		/// <summary>
		/// Cached delegate for a callback that takes one string and returns a boolean. Its marshal
		/// type differs from the others because of that return value.
		/// </summary>
		static Delegate cb_onAction_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetOnAction_Ljava_lang_String_Handler ()
		{
			if (cb_onAction_Ljava_lang_String_ == null)
				cb_onAction_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_Z) n_OnAction_Ljava_lang_String_);
			return cb_onAction_Ljava_lang_String_;
		}

		/// <summary>
		/// Converts the Java string and calls the managed OnAction. Its bool result goes back to
		/// Java as the return value of onAction.
		/// </summary>
		static bool n_OnAction_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Evdemex.Sdk.Messaging.IEvdemexInstallButtonListener __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.IEvdemexInstallButtonListener> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			string p0 = global::Android.Runtime.JNIEnv.GetString (native_p0, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.OnAction (p0);
			return __ret;
		}
#pragma warning restore 0169

		IntPtr id_onAction_Ljava_lang_String_;
		/// <summary>
		/// Creates a local Java string for the argument and calls the boolean method on the wrapped
		/// object. The local reference is deleted before the result is returned.
		/// </summary>
		public unsafe bool OnAction (string p0)
		{
			if (id_onAction_Ljava_lang_String_ == IntPtr.Zero)
				id_onAction_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "onAction", "(Ljava/lang/String;)Z");
			IntPtr native_p0 = global::Android.Runtime.JNIEnv.NewString (p0);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_p0);
			bool __ret = global::Android.Runtime.JNIEnv.CallBooleanMethod  (Handle, id_onAction_Ljava_lang_String_, __args);
			JNIEnv.DeleteLocalRef (native_p0);
			return __ret;
		}

	}

	/// <summary>
	/// The only EventArgs here with a settable property. Subscribers write Handled to decide what
	/// the listener returns to Java.
	/// </summary>
	public class EvdemexInstallButtonEventArgs : global::System.EventArgs {

		public EvdemexInstallButtonEventArgs (bool handled, string p0)
		{
			this.handled = handled;
			this.p0 = p0;
		}

		/// <summary>
		/// Backing field for Handled. The Implementor starts it at true, and subscribers may change
		/// it while the event is being raised.
		/// </summary>
		bool handled;
		public bool Handled {
			get { return handled; }
			set { handled = value; }
		}

		string p0;
		public string P0 {
			get { return p0; }
		}
	}

	[global::Android.Runtime.Register ("mono/com/evdemex/sdk/messaging/EvdemexInstallButtonListenerImplementor")]
	internal sealed class IEvdemexInstallButtonListenerImplementor : global::Java.Lang.Object, global::Com.Evdemex.Sdk.Messaging.IEvdemexInstallButtonListener {
		object sender;

		public IEvdemexInstallButtonListenerImplementor (object sender) : base (
			global::Android.Runtime.JNIEnv.StartCreateInstance ("mono/com/evdemex/sdk/messaging/EvdemexInstallButtonListenerImplementor", "()V"),
			JniHandleOwnership.TransferLocalRef)
		{
			global::Android.Runtime.JNIEnv.FinishCreateInstance (((global::Java.Lang.Object) this).Handle, "()V");
			this.sender = sender;
		}

#pragma warning disable 0169
		/// <summary>
		/// Multicast field. All subscribers share one EventArgs instance, so they can all see and
		/// change the same Handled value.
		/// </summary>
		public EventHandler<EvdemexInstallButtonEventArgs> Handler;
		/// <summary>
		/// With no subscribers, the method returns false. Otherwise Handled starts at true and each
		/// subscriber can overwrite it, so the last writer decides. For example, if A sets false
		/// and then B sets true, the method returns true. A single subscriber that never touches
		/// Handled also yields true.
		/// </summary>
		public bool OnAction (string p0)
		{
			var __h = Handler;
			if (__h == null)
				return default (bool);
			var __e = new EvdemexInstallButtonEventArgs (true, p0);
			__h (sender, __e);
			return __e.Handled;
		}
#pragma warning restore 0169

		/// <summary>
		/// True when no install-button subscriber remains. A null argument throws
		/// NullReferenceException.
		/// </summary>
		internal static bool __IsEmpty (IEvdemexInstallButtonListenerImplementor value)
		{
			return value.Handler == null;
		}
	}
}
