/*
 * Connects the Java conversation listener interface to managed code in both directions. The
 * invoker wraps a Java object that implements the listener and forwards OnMessage to it through a
 * method ID looked up on that object's own class. The implementor is a Java peer whose OnMessage
 * raises a managed EventHandler, passing the conversation inside EvdemexConversationEventArgs.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Evdemex.Sdk.Conversations {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.evdemex.sdk.conversations']/interface[@name='EvdemexConversationListener']"
	[Register ("com/evdemex/sdk/conversations/EvdemexConversationListener", DoNotGenerateAcw=true)]
	internal class IEvdemexConversationListenerInvoker : global::Java.Lang.Object, global::Com.Evdemex.Sdk.Conversations.IEvdemexConversationListener {

		static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/conversations/EvdemexConversationListener", typeof (IEvdemexConversationListenerInvoker));

		/// <summary>
		/// Holds a global reference to the wrapped object's concrete class, taken in the
		/// constructor and released in Dispose; method IDs are resolved against it, not against the
		/// interface.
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

		public static new global::Com.Evdemex.Sdk.Conversations.IEvdemexConversationListener GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Conversations.IEvdemexConversationListener> (handle, transfer);
		}

		/// <summary>
		/// Runs before the base constructor stores the handle, so a Java object that does not
		/// implement the listener interface is rejected with InvalidCastException before any peer
		/// is bound.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.evdemex.sdk.conversations.EvdemexConversationListener"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			// Checking and then zeroing means a second Dispose does not delete the global
			// reference again.
			if (this.class_ref != IntPtr.Zero)
				global::Android.Runtime.JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		public IEvdemexConversationListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// GetObjectClass returns a local reference, which is promoted to a global one so it
			// outlives the current JNI frame; the local is then dropped.
			IntPtr c = JNIEnv.GetObjectClass (Handle);
			this.class_ref = JNIEnv.NewGlobalRef (c);
			JNIEnv.DeleteLocalRef (c);
		}

		static Delegate cb_onMessage_Lcom_belvitor_conversations_EvdemexConversation_;
#pragma warning disable 0169
		static Delegate GetOnMessage_Lcom_belvitor_conversations_EvdemexConversation_Handler ()
		{
			if (cb_onMessage_Lcom_belvitor_conversations_EvdemexConversation_ == null)
				cb_onMessage_Lcom_belvitor_conversations_EvdemexConversation_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnMessage_Lcom_belvitor_conversations_EvdemexConversation_);
			return cb_onMessage_Lcom_belvitor_conversations_EvdemexConversation_;
		}

		static void n_OnMessage_Lcom_belvitor_conversations_EvdemexConversation_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			// Java passes both handles, and both stay owned by the Java caller.
			global::Com.Evdemex.Sdk.Conversations.IEvdemexConversationListener __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Conversations.IEvdemexConversationListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Evdemex.Sdk.Conversations.EvdemexConversation p0 = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Conversations.EvdemexConversation> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnMessage (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// The method ID is looked up on the first call and cached per invoker; it stays usable
		/// while class_ref holds the class.
		/// </summary>
		IntPtr id_onMessage_Lcom_belvitor_conversations_EvdemexConversation_;

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.conversations']/interface[@name='EvdemexConversationListener']/method[@name='onMessage' and count(parameter)=1 and parameter[1][@type='com.evdemex.sdk.conversations.EvdemexConversation']]"
		public unsafe void OnMessage (global::Com.Evdemex.Sdk.Conversations.EvdemexConversation p0)
		{
			if (id_onMessage_Lcom_belvitor_conversations_EvdemexConversation_ == IntPtr.Zero)
				id_onMessage_Lcom_belvitor_conversations_EvdemexConversation_ = JNIEnv.GetMethodID (class_ref, "onMessage", "(Lcom/evdemex/sdk/conversations/EvdemexConversation;)V");
			JValue* __args = stackalloc JValue [1];
			// A null conversation is sent as a null Java reference.
			__args [0] = new JValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onMessage_Lcom_belvitor_conversations_EvdemexConversation_, __args);
		}
	}

	[global::Android.Runtime.Register ("mono/com/evdemex/sdk/conversations/EvdemexConversationListenerImplementor")]
	internal sealed class IEvdemexConversationListenerImplementor : global::Java.Lang.Object, global::Com.Evdemex.Sdk.Conversations.IEvdemexConversationListener {

		/// <summary>
		/// Passed unchanged as the sender of every event this implementor raises.
		/// </summary>
		object sender;

		/// <summary>
		/// Creates the Java peer instance first and binds this object to it, and only then stores
		/// the sender.
		/// </summary>
		public IEvdemexConversationListenerImplementor (object sender) : base (
			global::Android.Runtime.JNIEnv.StartCreateInstance ("mono/com/evdemex/sdk/conversations/EvdemexConversationListenerImplementor", "()V"),
			JniHandleOwnership.TransferLocalRef)
		{
			global::Android.Runtime.JNIEnv.FinishCreateInstance (((global::Java.Lang.Object) this).Handle, "()V");
			this.sender = sender;
		}

#pragma warning disable 0169
		public global::System.EventHandler<EvdemexConversationEventArgs> Handler;
#pragma warning restore 0169

		public void OnMessage (global::Com.Evdemex.Sdk.Conversations.EvdemexConversation p0)
		{
			// Reading Handler into a local first means a handler removed after the null check is
			// not invoked through a null field.
			var __h = Handler;
			if (__h != null)
				__h (sender, new EvdemexConversationEventArgs (p0));
		}

		/// <summary>
		/// Returns true when no handler is attached to this implementor.
		/// </summary>
		internal static bool __IsEmpty (global::Com.Evdemex.Sdk.Conversations.IEvdemexConversationListenerImplementor value)
		{
			return value.Handler == null;
		}
	}
	/// <summary>
	/// Carries the conversation from OnMessage; P0 is null when Java passed null.
	/// </summary>
	public class EvdemexConversationEventArgs : global::System.EventArgs {

		public EvdemexConversationEventArgs (global::Com.Evdemex.Sdk.Conversations.EvdemexConversation p0)
		{
			this.p0 = p0;
		}


		global::Com.Evdemex.Sdk.Conversations.EvdemexConversation p0;
		public global::Com.Evdemex.Sdk.Conversations.EvdemexConversation P0 {
			get { return p0; }
		}

	}
}
