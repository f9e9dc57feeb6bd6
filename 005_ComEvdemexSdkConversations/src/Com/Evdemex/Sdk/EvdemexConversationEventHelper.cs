/*
 * Exposes a Java class from an Android library to .NET, so managed code can call its conversation
 * event methods and can override them to receive calls coming from Java. Every call goes through
 * the shared static _members table. Each member finds its Java field or method by a
 * "name.signature" key and passes its arguments as JNI references. Each overridable Java method
 * has a cached static delegate, a factory that creates it, and a static n_ entry point. When Java
 * calls the method on a managed subclass, the entry point wraps the raw handles and forwards to
 * the virtual method. Local JNI references created for arguments are deleted in finally blocks,
 * and GC.KeepAlive keeps managed argument wrappers reachable until each Java call returns.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android.Runtime;
using Java.Interop;
using Java.Lang;
namespace Com.Evdemex.Sdk {
	/// <summary>
	/// Maps this managed type to the Java class com/evdemex/sdk/EvdemexConversationEventHelper.
	/// DoNotGenerateAcw=true tells the build not to emit a Java class for this type itself, so the
	/// existing library class is used. Managed subclasses still get their own Java wrappers, and
	/// those are what route Java calls back into overrides.
	/// </summary>
	[global::Android.Runtime.Register ("com/evdemex/sdk/EvdemexConversationEventHelper", DoNotGenerateAcw=true)]
	public class EvdemexConversationEventHelper : global::Java.Lang.Object {
		/// <summary>
		/// Wraps the Java instance field evdemexConversationSDK of this object rather than a
		/// managed backing field. Each get and set reads or writes the Java object directly, so
		/// values written from either side are seen by both.
		/// </summary>
		[global::Android.Runtime.Register ("evdemexConversationSDK")]
		protected IEvdemexConversationSDK EvdemexConversationSDK {
			get {
				// GetObjectValue returns a new local reference to the field's value.
				// TransferLocalRef hands that reference to GetObject, which takes ownership and
				// releases it, so nothing leaks if the getter is called repeatedly. A null field
				// yields a zero handle and so a null result.
				return global::Java.Lang.Object.GetObject<IEvdemexConversationSDK> (_members.InstanceFields.GetObjectValue ("evdemexConversationSDK.Lcom/evdemex/sdk/IEvdemexConversationSDK;", this).Handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				// The field store needs a raw JNI reference, so the managed wrapper is turned into
				// a fresh local reference first. The Java field keeps its own reference once
				// SetValue returns.
				var native_value = global::Android.Runtime.JNIEnv.ToLocalJniHandle (value);
				try {
					_members.InstanceFields.SetValue ("evdemexConversationSDK.Lcom/evdemex/sdk/IEvdemexConversationSDK;", this, new JniObjectReference (native_value));
				} finally {
					// The local reference is needed only for the SetValue call. Deleting it in
					// finally keeps the local reference table from filling up, even when SetValue
					// throws.
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		/// <summary>
		/// The JNI class handle for the Java class, taken from the shared member table. The table
		/// resolves it once and owns it, so callers must not delete this handle.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Hands the runtime the static _members table, so all field, method and constructor
		/// lookups for this type share one cache of resolved IDs.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Performance", "CA1822:MarkMembersAsStatic", Justification="Required to be non-static for Xamarin Studio integration.")]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public override JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// The runtime compares an instance against this class and ThresholdType when it makes a
		/// virtual call. For an exact EvdemexConversationEventHelper, the call is dispatched
		/// virtually. For a managed subclass, the call is made nonvirtually against this class, so
		/// a base call from an override reaches the Java implementation and does not loop back into
		/// the override.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// The managed type matched against the runtime type of this by InvokeVirtual* calls. It is
		/// this class, read from _members.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Performance", "CA1822:MarkMembersAsStatic", Justification="Required to be non-static for Xamarin Studio integration.")]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Used by the runtime to wrap a Java object that already exists. transfer says whether
		/// this wrapper takes over javaReference (TransferLocalRef) or only copies it
		/// (DoNotTransfer). No Java constructor runs here.
		/// </summary>
		protected EvdemexConversationEventHelper (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Creates a new Java object through its no-argument constructor "()V" and binds it to this
		/// wrapper. The base call starts with no handle, so the body below decides whether a Java
		/// object still has to be made.
		/// </summary>
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe EvdemexConversationEventHelper () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle that is already set means the Java side created the object and the runtime
			// is attaching this wrapper to it. Creating a second Java object here would leave two
			// peers for one managed instance, so the constructor returns early.
			if (Handle != IntPtr.Zero)
				return;

			// GetType() passes the runtime type, so a managed subclass gets an instance of its own
			// Java wrapper class and not of the base Java class. Without this, overrides in the
			// subclass would never be reached from Java.
			var __result = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
			// The handle is attached before FinishCreateInstance. That way the managed peer is
			// already bound while the Java constructor completes, and any callback made during
			// construction can find this wrapper.
			SetHandle (__result.Handle, JniHandleOwnership.TransferLocalRef);
			// Completes construction with the same "()V" signature used to start it. Both calls
			// must name the same constructor signature.
			_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
		}

		/// <summary>
		/// A static property backed by the static Java methods getCustomPayload and
		/// setCustomPayload, with no managed storage. Every read crosses into Java again and
		/// returns a new dictionary wrapper over the Java map that is current at that moment.
		/// </summary>
		public static unsafe global::System.Collections.Generic.IDictionary<string, string> CustomPayload {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexConversationEventHelper']/method[@name='getCustomPayload' and count(parameter)=0]"
			[global::Android.Runtime.Register ("getCustomPayload", "()Ljava/util/Map;", "")]
			get {
				// The returned local reference to the java.util.Map is given to JavaDictionary
				// with TransferLocalRef, so the wrapper owns it. A null map gives a zero handle
				// and a null dictionary.
				return Android.Runtime.JavaDictionary<string, string>.FromJniHandle (_members.StaticMethods.InvokeObjectMethod ("getCustomPayload.()Ljava/util/Map;", null).Handle, JniHandleOwnership.TransferLocalRef);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexConversationEventHelper']/method[@name='setCustomPayload' and count(parameter)=1 and parameter[1][@type='java.util.Map']]"
			[global::Android.Runtime.Register ("setCustomPayload", "(Ljava/util/Map;)V", "")]
			set {
				// Turns the managed dictionary into a local JNI reference to a java.util.Map, so
				// it can be passed as the single argument "(Ljava/util/Map;)V".
				var native_value = Android.Runtime.JavaDictionary<string, string>.ToLocalJniHandle (value);
				const string __id = "setCustomPayload.(Ljava/util/Map;)V";
				try {
					// The argument buffer is stack allocated, so no heap allocation is made per
					// call. Its length, 1, must equal the parameter count in the JNI signature
					// held in __id.
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_value);
					_members.StaticMethods.InvokeVoidMethod (__id, __args);
				} finally {
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_value);
					// The local map reference is deleted first, since only the call needed it.
					// KeepAlive then keeps value reachable until the Java call has finished, so a
					// finalizer cannot release the Java object behind a JavaDictionary while the
					// call is still using it.
					GC.KeepAlive (value);
				}
			}
		}

#pragma warning disable 0169

		static Delegate cb_conversationCallActionCalledByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_;
#pragma warning restore 0169

		/// <summary>
		/// The factory is named in the Register attribute on ConversationCallActionCalledByUser.
		/// The runtime calls it when it registers native methods for a managed subclass, and the
		/// delegate it returns becomes the body of the Java method on that subclass.
		/// </summary>
		static Delegate GetConversationCallActionCalledByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_Handler ()
		{
			// Creates the delegate only on first use. _JniMarshal_PPLLL_V describes the native
			// shape: two pointers (JNI environment and this), three object references
			// (conversation, fromPageTag, toActionTag), and a void result. JNINativeWrapper wraps
			// the target so that managed exceptions are handled at the boundary and do not unwind
			// into Java.
			if (cb_conversationCallActionCalledByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_ == null)
				cb_conversationCallActionCalledByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLL_V) n_ConversationCallActionCalledByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_);
			return cb_conversationCallActionCalledByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_;
		}

		/// <summary>
		/// Entry point for a Java call on a managed subclass. Every argument arrives as a raw JNI
		/// handle that Java still owns.
		/// </summary>
		static void n_ConversationCallActionCalledByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_conversation, IntPtr native_fromPageTag, IntPtr native_toActionTag)
		{
			// DoNotTransfer is used because references handed to a native method belong to that
			// call frame, so the wrapper must not delete them. GetObject returns the managed peer
			// already bound to this handle, which is the subclass instance whose override should
			// run.
			EvdemexConversationEventHelper __this = global::Java.Lang.Object.GetObject<EvdemexConversationEventHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Com.Evdemex.Sdk.EvdemexBaseConversation conversation = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexBaseConversation> (native_conversation, JniHandleOwnership.DoNotTransfer)!;
			// Java strings are copied into managed strings. A null Java reference becomes null,
			// and the ! operators only silence nullability warnings, so null still reaches the
			// override.
			string? fromPageTag = JNIEnv.GetString (native_fromPageTag, JniHandleOwnership.DoNotTransfer);
			string? toActionTag = JNIEnv.GetString (native_toActionTag, JniHandleOwnership.DoNotTransfer);
			// A virtual call, so it lands in the subclass override. If that override calls base,
			// the base method goes back into Java nonvirtually, as ThresholdType arranges.
			__this.ConversationCallActionCalledByUser (conversation, fromPageTag!, toActionTag!);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexConversationEventHelper']/method[@name='conversationCallActionCalledByUser' and count(parameter)=3 and parameter[1][@type='com.evdemex.sdk.EvdemexBaseConversation'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String']]"
		[global::Android.Runtime.Register ("conversationCallActionCalledByUser", "(Lcom/evdemex/sdk/EvdemexBaseConversation;Ljava/lang/String;Ljava/lang/String;)V", "GetConversationCallActionCalledByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_Handler")]
		public virtual unsafe void ConversationCallActionCalledByUser (global::Com.Evdemex.Sdk.EvdemexBaseConversation? conversation, string? fromPageTag, string? toActionTag)
		{
			// Each managed string is copied into a new Java string held as a local reference.
			// These references are freed in the finally block below.
			IntPtr native_fromPageTag = JNIEnv.NewString (fromPageTag);
			IntPtr native_toActionTag = JNIEnv.NewString (toActionTag);
			const string __id = "conversationCallActionCalledByUser.(Lcom/evdemex/sdk/EvdemexBaseConversation;Ljava/lang/String;Ljava/lang/String;)V";
			try {
				// The arguments are placed in the same order as the JNI signature: index 0 is the
				// conversation object, 1 is fromPageTag and 2 is toActionTag. Reordering them
				// would pass strings where Java expects other parameters.
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (conversation);
				__args [1] = new JniArgumentValue (native_fromPageTag);
				__args [2] = new JniArgumentValue (native_toActionTag);
				// __id pairs the Java method name with its JNI descriptor, joined by a dot, and
				// _members resolves and caches the method ID under that key. A key that does not
				// exactly match the Java method fails when the method is looked up at call time.
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Only the string references made above are deleted. The conversation argument was
				// passed by its existing handle, so it has no local reference to release.
				JNIEnv.DeleteLocalRef (native_fromPageTag);
				JNIEnv.DeleteLocalRef (native_toActionTag);
				// Keeps the conversation wrapper alive until the call returns, so a collection
				// cannot release its Java handle while Java is still using it.
				GC.KeepAlive (conversation);
			}
		}

#pragma warning disable 0169

		/// <summary>
		/// Caches the delegate for conversationDeeplinkActionCalledByUser. It has the same
		/// three-reference, void shape as the call-action callback, so it uses _JniMarshal_PPLLL_V
		/// as well.
		/// </summary>
		static Delegate cb_conversationDeeplinkActionCalledByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_;
#pragma warning restore 0169

		/// <summary>
		/// Named in the Register attribute of ConversationDeeplinkActionCalledByUser and called by
		/// the runtime only when a managed subclass overrides that method.
		/// </summary>
		static Delegate GetConversationDeeplinkActionCalledByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_Handler ()
		{
			if (cb_conversationDeeplinkActionCalledByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_ == null)
				cb_conversationDeeplinkActionCalledByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLL_V) n_ConversationDeeplinkActionCalledByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_);
			return cb_conversationDeeplinkActionCalledByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_;
		}

		/// <summary>
		/// Wraps the conversation and both tag strings from borrowed Java references, then forwards
		/// them to the virtual method.
		/// </summary>
		static void n_ConversationDeeplinkActionCalledByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_conversation, IntPtr native_fromPageTag, IntPtr native_toActionTag)
		{
			EvdemexConversationEventHelper __this = global::Java.Lang.Object.GetObject<EvdemexConversationEventHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Com.Evdemex.Sdk.EvdemexBaseConversation conversation = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexBaseConversation> (native_conversation, JniHandleOwnership.DoNotTransfer)!;
			string? fromPageTag = JNIEnv.GetString (native_fromPageTag, JniHandleOwnership.DoNotTransfer);
			string? toActionTag = JNIEnv.GetString (native_toActionTag, JniHandleOwnership.DoNotTransfer);
			__this.ConversationDeeplinkActionCalledByUser (conversation, fromPageTag!, toActionTag!);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexConversationEventHelper']/method[@name='conversationDeeplinkActionCalledByUser' and count(parameter)=3 and parameter[1][@type='com.evdemex.sdk.EvdemexBaseConversation'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String']]"
		[global::Android.Runtime.Register ("conversationDeeplinkActionCalledByUser", "(Lcom/evdemex/sdk/EvdemexBaseConversation;Ljava/lang/String;Ljava/lang/String;)V", "GetConversationDeeplinkActionCalledByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_Handler")]
		public virtual unsafe void ConversationDeeplinkActionCalledByUser (global::Com.Evdemex.Sdk.EvdemexBaseConversation conversation, string fromPageTag, string toActionTag)
		{
			// Creates two local Java strings. They live only until the finally block and are never
			// stored.
			IntPtr native_fromPageTag = JNIEnv.NewString (fromPageTag);
			IntPtr native_toActionTag = JNIEnv.NewString (toActionTag);
			const string __id = "conversationDeeplinkActionCalledByUser.(Lcom/evdemex/sdk/EvdemexBaseConversation;Ljava/lang/String;Ljava/lang/String;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (conversation);
				__args [1] = new JniArgumentValue (native_fromPageTag);
				__args [2] = new JniArgumentValue (native_toActionTag);
				// The call is dispatched virtually unless this is a managed subclass. In that case
				// the Java base implementation is invoked directly.
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_fromPageTag);
				JNIEnv.DeleteLocalRef (native_toActionTag);
				GC.KeepAlive (conversation);
			}
		}

#pragma warning disable 0169

		/// <summary>
		/// Caches the delegate for conversationEncounteredError. The third argument is a
		/// java.lang.Exception and not a string, but it is still one object reference, so the shape
		/// stays _JniMarshal_PPLLL_V.
		/// </summary>
		static Delegate cb_conversationEncounteredError_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_Exception_;
#pragma warning restore 0169

		/// <summary>
		/// Called by the runtime when it binds an override of ConversationEncounteredError.
		/// </summary>
		static Delegate GetConversationEncounteredError_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_Exception_Handler ()
		{
			if (cb_conversationEncounteredError_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_Exception_ == null)
				cb_conversationEncounteredError_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_Exception_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLL_V) n_ConversationEncounteredError_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_Exception_);
			return cb_conversationEncounteredError_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_Exception_;
		}

		/// <summary>
		/// Receives the conversation, the current page tag and a Java exception object.
		/// </summary>
		static void n_ConversationEncounteredError_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_Exception_ (IntPtr jnienv, IntPtr native__this, IntPtr native_conversation, IntPtr native_currentPageTag, IntPtr native_e)
		{
			EvdemexConversationEventHelper __this = global::Java.Lang.Object.GetObject<EvdemexConversationEventHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Com.Evdemex.Sdk.EvdemexBaseConversation conversation = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexBaseConversation> (native_conversation, JniHandleOwnership.DoNotTransfer)!;
			string? currentPageTag = JNIEnv.GetString (native_currentPageTag, JniHandleOwnership.DoNotTransfer);
			// The Java exception is wrapped as a Java.Lang.Exception peer and passed on as is.
			// Nothing is thrown here, so the override gets the error as data.
			global::Java.Lang.Exception? e = global::Java.Lang.Object.GetObject<global::Java.Lang.Exception> (native_e, JniHandleOwnership.DoNotTransfer)!;
			__this.ConversationEncounteredError (conversation, currentPageTag!, e!);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexConversationEventHelper']/method[@name='conversationEncounteredError' and count(parameter)=3 and parameter[1][@type='com.evdemex.sdk.EvdemexBaseConversation'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.Exception']]"
		[global::Android.Runtime.Register ("conversationEncounteredError", "(Lcom/evdemex/sdk/EvdemexBaseConversation;Ljava/lang/String;Ljava/lang/Exception;)V", "GetConversationEncounteredError_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_Exception_Handler")]
		public virtual unsafe void ConversationEncounteredError (global::Com.Evdemex.Sdk.EvdemexBaseConversation conversation, string? currentPageTag, global::Java.Lang.Exception? e)
		{
			// Only the page tag needs a new local reference. The exception and the conversation
			// are already Java objects and are passed by their own handles.
			IntPtr native_currentPageTag = JNIEnv.NewString (currentPageTag);
			const string __id = "conversationEncounteredError.(Lcom/evdemex/sdk/EvdemexBaseConversation;Ljava/lang/String;Ljava/lang/Exception;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (conversation);
				__args [1] = new JniArgumentValue (native_currentPageTag);
				// Passes the exception wrapper's existing JNI handle in the last position,
				// matching Ljava/lang/Exception; in the signature.
				__args [2] = new JniArgumentValue (e);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_currentPageTag);
				GC.KeepAlive (conversation);
				// Both object arguments are kept alive until the Java call returns, because only
				// their handles went into the argument buffer.
				GC.KeepAlive (e);
			}
		}

#pragma warning disable 0169

		/// <summary>
		/// Caches the delegate for conversationEventsCommitedByUser. It takes two references
		/// (conversation and the list), so it uses _JniMarshal_PPLL_V.
		/// </summary>
		static Delegate cb_conversationEventsCommitedByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_util_ArrayList_;
#pragma warning restore 0169

		/// <summary>
		/// Called by the runtime when it binds an override of ConversationEventsCommitedByUser.
		/// </summary>
		static Delegate GetConversationEventsCommitedByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_util_ArrayList_Handler ()
		{
			if (cb_conversationEventsCommitedByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_util_ArrayList_ == null)
				cb_conversationEventsCommitedByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_util_ArrayList_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_ConversationEventsCommitedByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_util_ArrayList_);
			return cb_conversationEventsCommitedByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_util_ArrayList_;
		}

		/// <summary>
		/// Receives the conversation and a java.util.ArrayList of UserInputResult items.
		/// </summary>
		static void n_ConversationEventsCommitedByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_util_ArrayList_ (IntPtr jnienv, IntPtr native__this, IntPtr native_conversation, IntPtr native_userInteractions)
		{
			EvdemexConversationEventHelper __this = global::Java.Lang.Object.GetObject<EvdemexConversationEventHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Com.Evdemex.Sdk.EvdemexBaseConversation conversation = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexBaseConversation> (native_conversation, JniHandleOwnership.DoNotTransfer)!;
			// Wraps the Java list as an IList through JavaList without taking ownership of the
			// reference. Item wrappers come from the Java list, so changes made through this IList
			// act on the Java list.
			global::System.Collections.Generic.IList<global::Com.Evdemex.Sdk.Conversations.Engine.Model.UserInputResult>? userInteractions = global::Android.Runtime.JavaList<global::Com.Evdemex.Sdk.Conversations.Engine.Model.UserInputResult>.FromJniHandle (native_userInteractions, JniHandleOwnership.DoNotTransfer);
			__this.ConversationEventsCommitedByUser (conversation, userInteractions!);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexConversationEventHelper']/method[@name='conversationEventsCommitedByUser' and count(parameter)=2 and parameter[1][@type='com.evdemex.sdk.EvdemexBaseConversation'] and parameter[2][@type='java.util.ArrayList&lt;com.evdemex.sdk.conversations.engine.model.UserInputResult&gt;']]"
		[global::Android.Runtime.Register ("conversationEventsCommitedByUser", "(Lcom/evdemex/sdk/EvdemexBaseConversation;Ljava/util/ArrayList;)V", "GetConversationEventsCommitedByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_util_ArrayList_Handler")]
		public virtual unsafe void ConversationEventsCommitedByUser (global::Com.Evdemex.Sdk.EvdemexBaseConversation? conversation, global::System.Collections.Generic.IList<global::Com.Evdemex.Sdk.Conversations.Engine.Model.UserInputResult>? userInteractions)
		{
			// Converts the managed list into a local JNI reference, because the Java signature
			// expects an ArrayList reference and not a managed collection.
			IntPtr native_userInteractions = global::Android.Runtime.JavaList<global::Com.Evdemex.Sdk.Conversations.Engine.Model.UserInputResult>.ToLocalJniHandle (userInteractions);
			const string __id = "conversationEventsCommitedByUser.(Lcom/evdemex/sdk/EvdemexBaseConversation;Ljava/util/ArrayList;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (conversation);
				__args [1] = new JniArgumentValue (native_userInteractions);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Frees the local list reference. KeepAlive on userInteractions then keeps a
				// Java-backed list from being finalized mid-call.
				JNIEnv.DeleteLocalRef (native_userInteractions);
				GC.KeepAlive (conversation);
				GC.KeepAlive (userInteractions);
			}
		}

#pragma warning disable 0169

		/// <summary>
		/// Caches the delegate for conversationLinkVisitActionCalledByUser, with the same
		/// conversation-plus-two-strings shape as the other action callbacks.
		/// </summary>
		static Delegate cb_conversationLinkVisitActionCalledByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_;
#pragma warning restore 0169

		/// <summary>
		/// Called by the runtime when it binds an override of
		/// ConversationLinkVisitActionCalledByUser.
		/// </summary>
		static Delegate GetConversationLinkVisitActionCalledByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_Handler ()
		{
			if (cb_conversationLinkVisitActionCalledByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_ == null)
				cb_conversationLinkVisitActionCalledByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLL_V) n_ConversationLinkVisitActionCalledByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_);
			return cb_conversationLinkVisitActionCalledByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_;
		}

		/// <summary>
		/// Wraps the borrowed handles and forwards the conversation, fromPageTag and toActionTag,
		/// in that order, to the virtual method.
		/// </summary>
		static void n_ConversationLinkVisitActionCalledByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_conversation, IntPtr native_fromPageTag, IntPtr native_toActionTag)
		{
			EvdemexConversationEventHelper __this = global::Java.Lang.Object.GetObject<EvdemexConversationEventHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Com.Evdemex.Sdk.EvdemexBaseConversation conversation = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexBaseConversation> (native_conversation, JniHandleOwnership.DoNotTransfer)!;
			string? fromPageTag = JNIEnv.GetString (native_fromPageTag, JniHandleOwnership.DoNotTransfer);
			string? toActionTag = JNIEnv.GetString (native_toActionTag, JniHandleOwnership.DoNotTransfer);
			__this.ConversationLinkVisitActionCalledByUser (conversation, fromPageTag!, toActionTag!);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexConversationEventHelper']/method[@name='conversationLinkVisitActionCalledByUser' and count(parameter)=3 and parameter[1][@type='com.evdemex.sdk.EvdemexBaseConversation'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String']]"
		[global::Android.Runtime.Register ("conversationLinkVisitActionCalledByUser", "(Lcom/evdemex/sdk/EvdemexBaseConversation;Ljava/lang/String;Ljava/lang/String;)V", "GetConversationLinkVisitActionCalledByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_Handler")]
		public virtual unsafe void ConversationLinkVisitActionCalledByUser (global::Com.Evdemex.Sdk.EvdemexBaseConversation? conversation, string? fromPageTag, string? toActionTag)
		{
			// One local Java string per tag argument, both deleted in finally.
			IntPtr native_fromPageTag = JNIEnv.NewString (fromPageTag);
			IntPtr native_toActionTag = JNIEnv.NewString (toActionTag);
			const string __id = "conversationLinkVisitActionCalledByUser.(Lcom/evdemex/sdk/EvdemexBaseConversation;Ljava/lang/String;Ljava/lang/String;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (conversation);
				__args [1] = new JniArgumentValue (native_fromPageTag);
				__args [2] = new JniArgumentValue (native_toActionTag);
				// Calls the Java method conversationLinkVisitActionCalledByUser with the three
				// prepared arguments.
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_fromPageTag);
				JNIEnv.DeleteLocalRef (native_toActionTag);
				GC.KeepAlive (conversation);
			}
		}

#pragma warning disable 0169

		/// <summary>
		/// Caches the delegate for conversationPageWasViewedByUser. Conversation plus one page tag
		/// gives two references, so the shape is _JniMarshal_PPLL_V.
		/// </summary>
		static Delegate cb_conversationPageWasViewedByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_;
#pragma warning restore 0169

		/// <summary>
		/// Called by the runtime when it binds an override of ConversationPageWasViewedByUser.
		/// </summary>
		static Delegate GetConversationPageWasViewedByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Handler ()
		{
			if (cb_conversationPageWasViewedByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_ == null)
				cb_conversationPageWasViewedByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_ConversationPageWasViewedByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_);
			return cb_conversationPageWasViewedByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_;
		}

		/// <summary>
		/// Receives the conversation and the tag of the viewed page.
		/// </summary>
		static void n_ConversationPageWasViewedByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_conversation, IntPtr native_pageTag)
		{
			EvdemexConversationEventHelper __this = global::Java.Lang.Object.GetObject<EvdemexConversationEventHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Com.Evdemex.Sdk.EvdemexBaseConversation conversation = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexBaseConversation> (native_conversation, JniHandleOwnership.DoNotTransfer)!;
			string? pageTag = JNIEnv.GetString (native_pageTag, JniHandleOwnership.DoNotTransfer);
			__this.ConversationPageWasViewedByUser (conversation, pageTag!);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexConversationEventHelper']/method[@name='conversationPageWasViewedByUser' and count(parameter)=2 and parameter[1][@type='com.evdemex.sdk.EvdemexBaseConversation'] and parameter[2][@type='java.lang.String']]"
		[global::Android.Runtime.Register ("conversationPageWasViewedByUser", "(Lcom/evdemex/sdk/EvdemexBaseConversation;Ljava/lang/String;)V", "GetConversationPageWasViewedByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Handler")]
		public virtual unsafe void ConversationPageWasViewedByUser (global::Com.Evdemex.Sdk.EvdemexBaseConversation conversation, string? pageTag)
		{
			// The page tag becomes a local Java string, and the finally block releases it.
			IntPtr native_pageTag = JNIEnv.NewString (pageTag);
			const string __id = "conversationPageWasViewedByUser.(Lcom/evdemex/sdk/EvdemexBaseConversation;Ljava/lang/String;)V";
			try {
				// Two slots, matching the two parameters in the JNI descriptor.
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (conversation);
				__args [1] = new JniArgumentValue (native_pageTag);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_pageTag);
				GC.KeepAlive (conversation);
			}
		}

#pragma warning disable 0169

		/// <summary>
		/// Caches the delegate for conversationTransitionedToOtherPage. It takes four references
		/// (conversation, fromPageTag, toPageTag, controlTag), so the shape is
		/// _JniMarshal_PPLLLL_V, with one L for each.
		/// </summary>
		static Delegate cb_conversationTransitionedToOtherPage_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_;
#pragma warning restore 0169

		/// <summary>
		/// Called by the runtime when it binds an override of ConversationTransitionedToOtherPage.
		/// </summary>
		static Delegate GetConversationTransitionedToOtherPage_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Handler ()
		{
			if (cb_conversationTransitionedToOtherPage_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_ == null)
				cb_conversationTransitionedToOtherPage_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLLL_V) n_ConversationTransitionedToOtherPage_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_);
			return cb_conversationTransitionedToOtherPage_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_;
		}

		/// <summary>
		/// Receives the source page, the target page and the control tag, and converts each from a
		/// borrowed Java string.
		/// </summary>
		static void n_ConversationTransitionedToOtherPage_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_conversation, IntPtr native_fromPageTag, IntPtr native_toPageTag, IntPtr native_controlTag)
		{
			EvdemexConversationEventHelper __this = global::Java.Lang.Object.GetObject<EvdemexConversationEventHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Com.Evdemex.Sdk.EvdemexBaseConversation conversation = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexBaseConversation> (native_conversation, JniHandleOwnership.DoNotTransfer)!;
			string? fromPageTag = JNIEnv.GetString (native_fromPageTag, JniHandleOwnership.DoNotTransfer);
			string? toPageTag = JNIEnv.GetString (native_toPageTag, JniHandleOwnership.DoNotTransfer);
			string? controlTag = JNIEnv.GetString (native_controlTag, JniHandleOwnership.DoNotTransfer);
			__this.ConversationTransitionedToOtherPage (conversation, fromPageTag!, toPageTag!, controlTag!);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexConversationEventHelper']/method[@name='conversationTransitionedToOtherPage' and count(parameter)=4 and parameter[1][@type='com.evdemex.sdk.EvdemexBaseConversation'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String'] and parameter[4][@type='java.lang.String']]"
		[global::Android.Runtime.Register ("conversationTransitionedToOtherPage", "(Lcom/evdemex/sdk/EvdemexBaseConversation;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V", "GetConversationTransitionedToOtherPage_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Handler")]
		public virtual unsafe void ConversationTransitionedToOtherPage (global::Com.Evdemex.Sdk.EvdemexBaseConversation? conversation, string? fromPageTag, string? toPageTag, string? controlTag)
		{
			// Three local Java strings are created here, and each one is deleted in the finally
			// block.
			IntPtr native_fromPageTag = JNIEnv.NewString (fromPageTag);
			IntPtr native_toPageTag = JNIEnv.NewString (toPageTag);
			IntPtr native_controlTag = JNIEnv.NewString (controlTag);
			const string __id = "conversationTransitionedToOtherPage.(Lcom/evdemex/sdk/EvdemexBaseConversation;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V";
			try {
				// Four slots: the conversation at 0, then fromPageTag, toPageTag and controlTag in
				// signature order.
				JniArgumentValue* __args = stackalloc JniArgumentValue [4];
				__args [0] = new JniArgumentValue (conversation);
				__args [1] = new JniArgumentValue (native_fromPageTag);
				__args [2] = new JniArgumentValue (native_toPageTag);
				__args [3] = new JniArgumentValue (native_controlTag);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_fromPageTag);
				JNIEnv.DeleteLocalRef (native_toPageTag);
				JNIEnv.DeleteLocalRef (native_controlTag);
				GC.KeepAlive (conversation);
			}
		}

#pragma warning disable 0169

		/// <summary>
		/// Caches the delegate for conversationWasCancelledByUser, which takes the conversation and
		/// the final page tag.
		/// </summary>
		static Delegate cb_conversationWasCancelledByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_;
#pragma warning restore 0169

		/// <summary>
		/// Called by the runtime when it binds an override of ConversationWasCancelledByUser.
		/// </summary>
		static Delegate GetConversationWasCancelledByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Handler ()
		{
			if (cb_conversationWasCancelledByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_ == null)
				cb_conversationWasCancelledByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_ConversationWasCancelledByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_);
			return cb_conversationWasCancelledByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_;
		}

		/// <summary>
		/// Forwards the conversation and finalPageTag, taken from borrowed references, to the
		/// virtual method.
		/// </summary>
		static void n_ConversationWasCancelledByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_conversation, IntPtr native_finalPageTag)
		{
			EvdemexConversationEventHelper __this = global::Java.Lang.Object.GetObject<EvdemexConversationEventHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Com.Evdemex.Sdk.EvdemexBaseConversation conversation = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexBaseConversation> (native_conversation, JniHandleOwnership.DoNotTransfer)!;
			string? finalPageTag = JNIEnv.GetString (native_finalPageTag, JniHandleOwnership.DoNotTransfer);
			__this.ConversationWasCancelledByUser (conversation, finalPageTag!);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexConversationEventHelper']/method[@name='conversationWasCancelledByUser' and count(parameter)=2 and parameter[1][@type='com.evdemex.sdk.EvdemexBaseConversation'] and parameter[2][@type='java.lang.String']]"
		[global::Android.Runtime.Register ("conversationWasCancelledByUser", "(Lcom/evdemex/sdk/EvdemexBaseConversation;Ljava/lang/String;)V", "GetConversationWasCancelledByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Handler")]
		public virtual unsafe void ConversationWasCancelledByUser (global::Com.Evdemex.Sdk.EvdemexBaseConversation conversation, string? finalPageTag)
		{
			// Creates the local Java string for finalPageTag. It is released after the call.
			IntPtr native_finalPageTag = JNIEnv.NewString (finalPageTag);
			const string __id = "conversationWasCancelledByUser.(Lcom/evdemex/sdk/EvdemexBaseConversation;Ljava/lang/String;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (conversation);
				__args [1] = new JniArgumentValue (native_finalPageTag);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_finalPageTag);
				GC.KeepAlive (conversation);
			}
		}

#pragma warning disable 0169

		/// <summary>
		/// Caches the delegate for conversationWasFinishedByUser, which takes the conversation plus
		/// the end page tag and the end control tag.
		/// </summary>
		static Delegate cb_conversationWasFinishedByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_;
#pragma warning restore 0169

		/// <summary>
		/// Called by the runtime when it binds an override of ConversationWasFinishedByUser.
		/// </summary>
		static Delegate GetConversationWasFinishedByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_Handler ()
		{
			if (cb_conversationWasFinishedByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_ == null)
				cb_conversationWasFinishedByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLL_V) n_ConversationWasFinishedByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_);
			return cb_conversationWasFinishedByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_;
		}

		/// <summary>
		/// Receives endPageTag and endControlTag along with the conversation.
		/// </summary>
		static void n_ConversationWasFinishedByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_conversation, IntPtr native_endPageTag, IntPtr native_endControlTag)
		{
			EvdemexConversationEventHelper __this = global::Java.Lang.Object.GetObject<EvdemexConversationEventHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Com.Evdemex.Sdk.EvdemexBaseConversation conversation = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexBaseConversation> (native_conversation, JniHandleOwnership.DoNotTransfer)!;
			string? endPageTag = JNIEnv.GetString (native_endPageTag, JniHandleOwnership.DoNotTransfer);
			string? endControlTag = JNIEnv.GetString (native_endControlTag, JniHandleOwnership.DoNotTransfer);
			__this.ConversationWasFinishedByUser (conversation, endPageTag!, endControlTag!);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexConversationEventHelper']/method[@name='conversationWasFinishedByUser' and count(parameter)=3 and parameter[1][@type='com.evdemex.sdk.EvdemexBaseConversation'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String']]"
		[global::Android.Runtime.Register ("conversationWasFinishedByUser", "(Lcom/evdemex/sdk/EvdemexBaseConversation;Ljava/lang/String;Ljava/lang/String;)V", "GetConversationWasFinishedByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_Handler")]
		public virtual unsafe void ConversationWasFinishedByUser (global::Com.Evdemex.Sdk.EvdemexBaseConversation? conversation, string? endPageTag, string? endControlTag)
		{
			// Two local Java strings, one for each end tag, both deleted in finally.
			IntPtr native_endPageTag = JNIEnv.NewString (endPageTag);
			IntPtr native_endControlTag = JNIEnv.NewString (endControlTag);
			const string __id = "conversationWasFinishedByUser.(Lcom/evdemex/sdk/EvdemexBaseConversation;Ljava/lang/String;Ljava/lang/String;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (conversation);
				__args [1] = new JniArgumentValue (native_endPageTag);
				__args [2] = new JniArgumentValue (native_endControlTag);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_endPageTag);
				JNIEnv.DeleteLocalRef (native_endControlTag);
				GC.KeepAlive (conversation);
			}
		}

#pragma warning disable 0169

		/// <summary>
		/// Caches the delegate for conversationWasStartedByUser, which takes the conversation and
		/// the first page tag.
		/// </summary>
		static Delegate cb_conversationWasStartedByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_;
#pragma warning restore 0169

		/// <summary>
		/// Called by the runtime when it binds an override of ConversationWasStartedByUser.
		/// </summary>
		static Delegate GetConversationWasStartedByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Handler ()
		{
			if (cb_conversationWasStartedByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_ == null)
				cb_conversationWasStartedByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_ConversationWasStartedByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_);
			return cb_conversationWasStartedByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_;
		}

		/// <summary>
		/// Forwards the conversation and pageTag from borrowed references to the virtual method.
		/// </summary>
		static void n_ConversationWasStartedByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_conversation, IntPtr native_pageTag)
		{
			EvdemexConversationEventHelper __this = global::Java.Lang.Object.GetObject<EvdemexConversationEventHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Com.Evdemex.Sdk.EvdemexBaseConversation conversation = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexBaseConversation> (native_conversation, JniHandleOwnership.DoNotTransfer)!;
			string? pageTag = JNIEnv.GetString (native_pageTag, JniHandleOwnership.DoNotTransfer);
			__this.ConversationWasStartedByUser (conversation, pageTag!);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexConversationEventHelper']/method[@name='conversationWasStartedByUser' and count(parameter)=2 and parameter[1][@type='com.evdemex.sdk.EvdemexBaseConversation'] and parameter[2][@type='java.lang.String']]"
		[global::Android.Runtime.Register ("conversationWasStartedByUser", "(Lcom/evdemex/sdk/EvdemexBaseConversation;Ljava/lang/String;)V", "GetConversationWasStartedByUser_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Handler")]
		public virtual unsafe void ConversationWasStartedByUser (global::Com.Evdemex.Sdk.EvdemexBaseConversation conversation, string? pageTag)
		{
			// The page tag is copied into a local Java string for the call.
			IntPtr native_pageTag = JNIEnv.NewString (pageTag);
			const string __id = "conversationWasStartedByUser.(Lcom/evdemex/sdk/EvdemexBaseConversation;Ljava/lang/String;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (conversation);
				__args [1] = new JniArgumentValue (native_pageTag);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_pageTag);
				GC.KeepAlive (conversation);
			}
		}

#pragma warning disable 0169

		/// <summary>
		/// Caches the delegate for getEventForConversation. This is the only callback here that
		/// returns a value, so its delegate shape ends in L and not V.
		/// </summary>
		static Delegate cb_getEventForConversation_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_;
#pragma warning restore 0169

		/// <summary>
		/// _JniMarshal_PPLL_L means two pointers, two reference arguments (conversation and
		/// suffix), and a reference result, which is the returned Java string.
		/// </summary>
		static Delegate GetGetEventForConversation_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Handler ()
		{
			if (cb_getEventForConversation_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_ == null)
				cb_getEventForConversation_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_L) n_GetEventForConversation_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_);
			return cb_getEventForConversation_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_;
		}

		/// <summary>
		/// Entry point that returns a value. Its IntPtr result is the JNI reference Java receives
		/// as the method's return value.
		/// </summary>
		static IntPtr n_GetEventForConversation_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_conversation, IntPtr native_suffix)
		{
			EvdemexConversationEventHelper __this = global::Java.Lang.Object.GetObject<EvdemexConversationEventHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Com.Evdemex.Sdk.EvdemexBaseConversation conversation = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexBaseConversation> (native_conversation, JniHandleOwnership.DoNotTransfer)!;
			string? suffix = JNIEnv.GetString (native_suffix, JniHandleOwnership.DoNotTransfer);
			// The managed result is copied into a new Java string, and its local reference is
			// handed back to Java as the return value. A null result from the override becomes a
			// null Java reference.
			return JNIEnv.NewString (__this.GetEventForConversation (conversation, suffix!));
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexConversationEventHelper']/method[@name='getEventForConversation' and count(parameter)=2 and parameter[1][@type='com.evdemex.sdk.EvdemexBaseConversation'] and parameter[2][@type='java.lang.String']]"
		[global::Android.Runtime.Register ("getEventForConversation", "(Lcom/evdemex/sdk/EvdemexBaseConversation;Ljava/lang/String;)Ljava/lang/String;", "GetGetEventForConversation_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Handler")]
		protected virtual unsafe string GetEventForConversation (global::Com.Evdemex.Sdk.EvdemexBaseConversation conversation, string? suffix)
		{
			// Only the suffix needs a new local reference. The conversation is passed by its own
			// handle.
			IntPtr native_suffix = JNIEnv.NewString (suffix);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (conversation);
				__args [1] = new JniArgumentValue (native_suffix);
				// Uses InvokeVirtualObjectMethod because the descriptor ends in Ljava/lang/String;
				// and the call must give back an object reference.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("getEventForConversation.(Lcom/evdemex/sdk/EvdemexBaseConversation;Ljava/lang/String;)Ljava/lang/String;", this, __args);
				// TransferLocalRef lets GetString release the returned local reference after
				// copying its text. A null Java string gives a null result.
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_suffix);
				GC.KeepAlive (conversation);
			}
		}

#pragma warning disable 0169

		/// <summary>
		/// Caches the delegate for the three-argument queueEvent overload. Java has two queueEvent
		/// overloads, so each one has its own cache field and handler, told apart by signature.
		/// </summary>
		static Delegate cb_queueEvent_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_;
#pragma warning restore 0169

		/// <summary>
		/// Named in the Register attribute of the three-argument QueueEvent. The four-argument
		/// overload has its own factory.
		/// </summary>
		static Delegate GetQueueEvent_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_Handler ()
		{
			if (cb_queueEvent_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_ == null)
				cb_queueEvent_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLL_V) n_QueueEvent_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_);
			return cb_queueEvent_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_;
		}

		/// <summary>
		/// Receives the conversation, the event name and the page, and converts both strings from
		/// borrowed references.
		/// </summary>
		static void n_QueueEvent_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_conversation, IntPtr native_eventName, IntPtr native_page)
		{
			EvdemexConversationEventHelper __this = global::Java.Lang.Object.GetObject<EvdemexConversationEventHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Com.Evdemex.Sdk.EvdemexBaseConversation conversation = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexBaseConversation> (native_conversation, JniHandleOwnership.DoNotTransfer)!;
			string? eventName = JNIEnv.GetString (native_eventName, JniHandleOwnership.DoNotTransfer);
			string? page = JNIEnv.GetString (native_page, JniHandleOwnership.DoNotTransfer);
			__this.QueueEvent (conversation, eventName!, page!);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexConversationEventHelper']/method[@name='queueEvent' and count(parameter)=3 and parameter[1][@type='com.evdemex.sdk.EvdemexBaseConversation'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String']]"
		[global::Android.Runtime.Register ("queueEvent", "(Lcom/evdemex/sdk/EvdemexBaseConversation;Ljava/lang/String;Ljava/lang/String;)V", "GetQueueEvent_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_Handler")]
		protected virtual unsafe void QueueEvent (global::Com.Evdemex.Sdk.EvdemexBaseConversation conversation, string? eventName, string? page)
		{
			// Local Java strings for eventName and page. The finally block deletes both.
			IntPtr native_eventName = JNIEnv.NewString (eventName);
			IntPtr native_page = JNIEnv.NewString (page);
			// The key includes the full descriptor, so this overload resolves to the Java method
			// without the Map parameter.
			const string __id = "queueEvent.(Lcom/evdemex/sdk/EvdemexBaseConversation;Ljava/lang/String;Ljava/lang/String;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (conversation);
				__args [1] = new JniArgumentValue (native_eventName);
				__args [2] = new JniArgumentValue (native_page);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_eventName);
				JNIEnv.DeleteLocalRef (native_page);
				GC.KeepAlive (conversation);
			}
		}

#pragma warning disable 0169

		/// <summary>
		/// Caches the delegate for the queueEvent overload that adds a Map&lt;String,String&gt;
		/// payload. Four references give the shape _JniMarshal_PPLLLL_V.
		/// </summary>
		static Delegate cb_queueEvent_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_Ljava_util_Map_;
#pragma warning restore 0169

		/// <summary>
		/// Called by the runtime when it binds an override of the four-argument QueueEvent.
		/// </summary>
		static Delegate GetQueueEvent_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_Ljava_util_Map_Handler ()
		{
			if (cb_queueEvent_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_Ljava_util_Map_ == null)
				cb_queueEvent_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_Ljava_util_Map_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLLL_V) n_QueueEvent_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_Ljava_util_Map_);
			return cb_queueEvent_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_Ljava_util_Map_;
		}

		/// <summary>
		/// Receives a key, a page and a payload map in addition to the conversation.
		/// </summary>
		static void n_QueueEvent_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_Ljava_util_Map_ (IntPtr jnienv, IntPtr native__this, IntPtr native_conversation, IntPtr native_key, IntPtr native_page, IntPtr native_payload)
		{
			EvdemexConversationEventHelper __this = global::Java.Lang.Object.GetObject<EvdemexConversationEventHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Com.Evdemex.Sdk.EvdemexBaseConversation conversation = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexBaseConversation> (native_conversation, JniHandleOwnership.DoNotTransfer)!;
			string? key = JNIEnv.GetString (native_key, JniHandleOwnership.DoNotTransfer);
			string? page = JNIEnv.GetString (native_page, JniHandleOwnership.DoNotTransfer);
			// Wraps the Java map as a managed dictionary without taking ownership, so reads and
			// writes through it act on the Java map.
			global::System.Collections.Generic.IDictionary<string, string>? payload = Android.Runtime.JavaDictionary<string, string>.FromJniHandle (native_payload, JniHandleOwnership.DoNotTransfer);
			__this.QueueEvent (conversation, key!, page!, payload!);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexConversationEventHelper']/method[@name='queueEvent' and count(parameter)=4 and parameter[1][@type='com.evdemex.sdk.EvdemexBaseConversation'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String'] and parameter[4][@type='java.util.Map&lt;java.lang.String, java.lang.String&gt;']]"
		[global::Android.Runtime.Register ("queueEvent", "(Lcom/evdemex/sdk/EvdemexBaseConversation;Ljava/lang/String;Ljava/lang/String;Ljava/util/Map;)V", "GetQueueEvent_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_Ljava_util_Map_Handler")]
		protected virtual unsafe void QueueEvent (global::Com.Evdemex.Sdk.EvdemexBaseConversation? conversation, string? key, string? page, global::System.Collections.Generic.IDictionary<string, string>? payload)
		{
			// Two local Java strings are created for key and page. The payload is converted
			// separately below.
			IntPtr native_key = JNIEnv.NewString (key);
			IntPtr native_page = JNIEnv.NewString (page);
			// Converts the managed dictionary to a local java.util.Map reference for the fourth
			// argument.
			IntPtr native_payload = Android.Runtime.JavaDictionary<string, string>.ToLocalJniHandle (payload);
			const string __id = "queueEvent.(Lcom/evdemex/sdk/EvdemexBaseConversation;Ljava/lang/String;Ljava/lang/String;Ljava/util/Map;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [4];
				__args [0] = new JniArgumentValue (conversation);
				__args [1] = new JniArgumentValue (native_key);
				__args [2] = new JniArgumentValue (native_page);
				__args [3] = new JniArgumentValue (native_payload);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_key);
				JNIEnv.DeleteLocalRef (native_page);
				// The map reference is a local reference created above, so it is deleted like the
				// strings.
				JNIEnv.DeleteLocalRef (native_payload);
				GC.KeepAlive (conversation);
				// Both conversation and payload are kept alive until the Java call ends, because
				// only their handles were placed in the argument buffer.
				GC.KeepAlive (payload);
			}
		}

#pragma warning disable 0169

		/// <summary>
		/// Caches the delegate for the three-argument queueEventPageAction (conversation, key,
		/// fromPageTag), with shape _JniMarshal_PPLLL_V.
		/// </summary>
		static Delegate cb_queueEventPageAction_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_;
#pragma warning restore 0169

		/// <summary>
		/// Called by the runtime when it binds an override of the three-argument
		/// QueueEventPageAction.
		/// </summary>
		static Delegate GetQueueEventPageAction_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_Handler ()
		{
			if (cb_queueEventPageAction_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_ == null)
				cb_queueEventPageAction_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLL_V) n_QueueEventPageAction_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_);
			return cb_queueEventPageAction_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_;
		}

		/// <summary>
		/// Forwards the key and fromPageTag, converted from borrowed references, with the
		/// conversation.
		/// </summary>
		static void n_QueueEventPageAction_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_conversation, IntPtr native_key, IntPtr native_fromPageTag)
		{
			EvdemexConversationEventHelper __this = global::Java.Lang.Object.GetObject<EvdemexConversationEventHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Com.Evdemex.Sdk.EvdemexBaseConversation conversation = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexBaseConversation> (native_conversation, JniHandleOwnership.DoNotTransfer)!;
			string? key = JNIEnv.GetString (native_key, JniHandleOwnership.DoNotTransfer);
			string? fromPageTag = JNIEnv.GetString (native_fromPageTag, JniHandleOwnership.DoNotTransfer);
			__this.QueueEventPageAction (conversation, key!, fromPageTag!);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexConversationEventHelper']/method[@name='queueEventPageAction' and count(parameter)=3 and parameter[1][@type='com.evdemex.sdk.EvdemexBaseConversation'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String']]"
		[global::Android.Runtime.Register ("queueEventPageAction", "(Lcom/evdemex/sdk/EvdemexBaseConversation;Ljava/lang/String;Ljava/lang/String;)V", "GetQueueEventPageAction_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_Handler")]
		protected virtual unsafe void QueueEventPageAction (global::Com.Evdemex.Sdk.EvdemexBaseConversation conversation, string? key, string? fromPageTag)
		{
			// Local Java strings for key and fromPageTag, deleted in finally.
			IntPtr native_key = JNIEnv.NewString (key);
			IntPtr native_fromPageTag = JNIEnv.NewString (fromPageTag);
			const string __id = "queueEventPageAction.(Lcom/evdemex/sdk/EvdemexBaseConversation;Ljava/lang/String;Ljava/lang/String;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (conversation);
				__args [1] = new JniArgumentValue (native_key);
				__args [2] = new JniArgumentValue (native_fromPageTag);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_key);
				JNIEnv.DeleteLocalRef (native_fromPageTag);
				GC.KeepAlive (conversation);
			}
		}

#pragma warning disable 0169

		/// <summary>
		/// Caches the delegate for the five-argument queueEventPageAction overload. It has its own
		/// field because it is a separate Java method from the three-argument one.
		/// </summary>
		static Delegate cb_queueEventPageAction_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_;
#pragma warning restore 0169

		/// <summary>
		/// Counting the shape: two pointers (environment and this) plus five references
		/// (conversation, key, fromPageTag, actionKey, toActionTag) give _JniMarshal_PPLLLLL_V, and
		/// the method returns void.
		/// </summary>
		static Delegate GetQueueEventPageAction_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Handler ()
		{
			if (cb_queueEventPageAction_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_ == null)
				cb_queueEventPageAction_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLLLL_V) n_QueueEventPageAction_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_);
			return cb_queueEventPageAction_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_;
		}

		/// <summary>
		/// Converts four borrowed Java strings and the conversation, then forwards them in the Java
		/// parameter order.
		/// </summary>
		static void n_QueueEventPageAction_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_conversation, IntPtr native_key, IntPtr native_fromPageTag, IntPtr native_actionKey, IntPtr native_toActionTag)
		{
			EvdemexConversationEventHelper __this = global::Java.Lang.Object.GetObject<EvdemexConversationEventHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Com.Evdemex.Sdk.EvdemexBaseConversation conversation = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexBaseConversation> (native_conversation, JniHandleOwnership.DoNotTransfer)!;
			string? key = JNIEnv.GetString (native_key, JniHandleOwnership.DoNotTransfer);
			string? fromPageTag = JNIEnv.GetString (native_fromPageTag, JniHandleOwnership.DoNotTransfer);
			string? actionKey = JNIEnv.GetString (native_actionKey, JniHandleOwnership.DoNotTransfer);
			string? toActionTag = JNIEnv.GetString (native_toActionTag, JniHandleOwnership.DoNotTransfer);
			__this.QueueEventPageAction (conversation, key!, fromPageTag!, actionKey!, toActionTag!);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexConversationEventHelper']/method[@name='queueEventPageAction' and count(parameter)=5 and parameter[1][@type='com.evdemex.sdk.EvdemexBaseConversation'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String'] and parameter[4][@type='java.lang.String'] and parameter[5][@type='java.lang.String']]"
		[global::Android.Runtime.Register ("queueEventPageAction", "(Lcom/evdemex/sdk/EvdemexBaseConversation;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V", "GetQueueEventPageAction_Lcom_belvitor_EvdemexBaseConversation_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Handler")]
		protected virtual unsafe void QueueEventPageAction (global::Com.Evdemex.Sdk.EvdemexBaseConversation? conversation, string? key, string? fromPageTag, string? actionKey, string? toActionTag)
		{
			// Four local Java strings are created here, and all four are released in the finally
			// block.
			IntPtr native_key = JNIEnv.NewString (key);
			IntPtr native_fromPageTag = JNIEnv.NewString (fromPageTag);
			IntPtr native_actionKey = JNIEnv.NewString (actionKey);
			IntPtr native_toActionTag = JNIEnv.NewString (toActionTag);
			const string __id = "queueEventPageAction.(Lcom/evdemex/sdk/EvdemexBaseConversation;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V";
			try {
				// Five slots, matching the five parameters of the descriptor in __id, in the same
				// order.
				JniArgumentValue* __args = stackalloc JniArgumentValue [5];
				__args [0] = new JniArgumentValue (conversation);
				__args [1] = new JniArgumentValue (native_key);
				__args [2] = new JniArgumentValue (native_fromPageTag);
				__args [3] = new JniArgumentValue (native_actionKey);
				__args [4] = new JniArgumentValue (native_toActionTag);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_key);
				JNIEnv.DeleteLocalRef (native_fromPageTag);
				JNIEnv.DeleteLocalRef (native_actionKey);
				JNIEnv.DeleteLocalRef (native_toActionTag);
				GC.KeepAlive (conversation);
			}
		}

#pragma warning disable 0169

		/// <summary>
		/// Caches the delegate for sendQueuedEvents, which takes no arguments beyond the receiver.
		/// </summary>
		static Delegate cb_sendQueuedEvents;
#pragma warning restore 0169

		/// <summary>
		/// _JniMarshal_PP_V has only the environment and this pointers and a void result, because
		/// the Java method has no parameters.
		/// </summary>
		static Delegate GetSendQueuedEventsHandler ()
		{
			if (cb_sendQueuedEvents == null)
				cb_sendQueuedEvents = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_SendQueuedEvents);
			return cb_sendQueuedEvents;
		}

		/// <summary>
		/// Entry point for Java calls to sendQueuedEvents on a managed subclass.
		/// </summary>
		static void n_SendQueuedEvents (IntPtr jnienv, IntPtr native__this)
		{
			// Looks up the managed peer for the Java receiver without taking ownership of the
			// borrowed reference.
			EvdemexConversationEventHelper __this = global::Java.Lang.Object.GetObject<EvdemexConversationEventHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.SendQueuedEvents ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexConversationEventHelper']/method[@name='sendQueuedEvents' and count(parameter)=0]"
		[global::Android.Runtime.Register ("sendQueuedEvents", "()V", "GetSendQueuedEventsHandler")]
		public virtual unsafe void SendQueuedEvents ()
		{
			const string __id = "sendQueuedEvents.()V";
			// The argument pointer is null because the "()V" descriptor declares no parameters.
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
		}

		/// <summary>
		/// The single member table for this type, built from the Java class name and the managed
		/// type. It resolves and caches the class, field and method IDs named by the
		/// "name.descriptor" keys used throughout the class. Being static readonly, it is created
		/// once, when the type is first used.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/EvdemexConversationEventHelper", typeof (EvdemexConversationEventHelper));
	}
}
