/*
 * Wraps a Java Gson deserializer class that yields ConversationAtom objects, so .NET code can
 * create one and run its deserialize, and Java calls to deserialize can land in a .NET override.
 * The _members table provides the class and method lookups for every member. Deserialize turns its
 * arguments into JNI handles and invokes the Java method, and n_Deserialize does the reverse path
 * for calls coming from Java. The constructor at the end creates and attaches the Java object.
 */
using System;
using Android.Runtime;
using Java.Interop;
using GoogleGson = Google.Gson;

namespace Com.Evdemex.Sdk.Conversations.Engine.Deserialisers
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk.conversations.engine.deserialisers']/class[@name='ConversationAtomDeserialiser']"
	[Register ("com/evdemex/sdk/conversations/engine/deserialisers/ConversationAtomDeserialiser", DoNotGenerateAcw=true)]
	public class ConversationAtomDeserialiser : Java.Lang.Object, GoogleGson.IJsonDeserializer, Android.Runtime.IJavaObject, IDisposable
	{
		/// <summary>
		/// The class-wide peer table, keyed by the JNI class name and linked to this managed type.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/conversations/engine/deserialisers/ConversationAtomDeserialiser", typeof (ConversationAtomDeserialiser));

		internal static IntPtr class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[System.Diagnostics.DebuggerBrowsable (System.Diagnostics.DebuggerBrowsableState.Never)]
		[System.ComponentModel.EditorBrowsable (System.ComponentModel.EditorBrowsableState.Never)]
		public override Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[System.Diagnostics.DebuggerBrowsable (System.Diagnostics.DebuggerBrowsableState.Never)]
		[System.ComponentModel.EditorBrowsable (System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			// ThresholdClass and ThresholdType tell the runtime which Java class and managed type
			// this wrapper level stands for, so calls on managed subclasses can be dispatched to
			// their overrides.
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[System.Diagnostics.DebuggerBrowsable (System.Diagnostics.DebuggerBrowsableState.Never)]
		[System.ComponentModel.EditorBrowsable (System.ComponentModel.EditorBrowsableState.Never)]
		protected override System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Used when wrapping a Java object that already exists; transfer decides whether the
		/// wrapper owns the reference it is given.
		/// </summary>
		protected ConversationAtomDeserialiser (IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		static Delegate cb_deserialize_Lcom_google_gson_JsonElement_Ljava_lang_reflect_Type_Lcom_google_gson_JsonDeserializationContext_;
#pragma warning disable 0169
		static Delegate GetDeserialize_Lcom_google_gson_JsonElement_Ljava_lang_reflect_Type_Lcom_google_gson_JsonDeserializationContext_Handler ()
		{
			// The delegate around n_Deserialize is created on the first request and reused after
			// that; the Register attribute on Deserialize names this method as the handler.
			if (cb_deserialize_Lcom_google_gson_JsonElement_Ljava_lang_reflect_Type_Lcom_google_gson_JsonDeserializationContext_ == null)
				cb_deserialize_Lcom_google_gson_JsonElement_Ljava_lang_reflect_Type_Lcom_google_gson_JsonDeserializationContext_ = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPLLL_L (n_Deserialize_Lcom_google_gson_JsonElement_Ljava_lang_reflect_Type_Lcom_google_gson_JsonDeserializationContext_));
			return cb_deserialize_Lcom_google_gson_JsonElement_Ljava_lang_reflect_Type_Lcom_google_gson_JsonDeserializationContext_;
		}

		/// <summary>
		/// Reached when Java calls deserialize: the handles are wrapped with DoNotTransfer because
		/// the caller still owns them, the virtual Deserialize runs so an override is used, and the
		/// result is handed back as a fresh local reference.
		/// </summary>
		static IntPtr n_Deserialize_Lcom_google_gson_JsonElement_Ljava_lang_reflect_Type_Lcom_google_gson_JsonDeserializationContext_ (IntPtr jnienv, IntPtr native__this, IntPtr native_element, IntPtr native_type, IntPtr native_jdContext)
		{
			ConversationAtomDeserialiser __this = GetObject<ConversationAtomDeserialiser> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			GoogleGson.JsonElement? element = GetObject<GoogleGson.JsonElement> (native_element, JniHandleOwnership.DoNotTransfer)!;
			Java.Lang.Reflect.IType? type = GetObject<Java.Lang.Reflect.IType> (native_type, JniHandleOwnership.DoNotTransfer)!;
			GoogleGson.IJsonDeserializationContext? jdContext = GetObject<GoogleGson.IJsonDeserializationContext> (native_jdContext, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.Deserialize (element, type, jdContext));
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.conversations.engine.deserialisers']/class[@name='ConversationAtomDeserialiser']/method[@name='deserialize' and count(parameter)=3 and parameter[1]/@type='com.google.gson.JsonElement' and parameter[2]/@type='java.lang.reflect.Type' and parameter[3]/@type='com.google.gson.JsonDeserializationContext']"
		[Register ("deserialize", "(Lcom/google/gson/JsonElement;Ljava/lang/reflect/Type;Lcom/google/gson/JsonDeserializationContext;)Lcom/evdemex/sdk/conversations/engine/model/ConversationAtom;", "GetDeserialize_Lcom_google_gson_JsonElement_Ljava_lang_reflect_Type_Lcom_google_gson_JsonDeserializationContext_Handler")]
		public virtual unsafe Java.Lang.Object? Deserialize (GoogleGson.JsonElement? element, Java.Lang.Reflect.IType? type, GoogleGson.IJsonDeserializationContext? jdContext)
		{
			// The key must match the Java method's name and signature exactly; the Java side
			// returns ConversationAtom, but the result here is typed as Java.Lang.Object.
			const string __id = "deserialize.(Lcom/google/gson/JsonElement;Ljava/lang/reflect/Type;Lcom/google/gson/JsonDeserializationContext;)Lcom/evdemex/sdk/conversations/engine/model/ConversationAtom;";
			try {
				var __args = stackalloc JniArgumentValue [3];
				// A null argument becomes a zero handle, so Java sees null.
				__args [0] = new JniArgumentValue ((element == null) ? IntPtr.Zero : ((Java.Lang.Object) element).Handle);
				__args [1] = new JniArgumentValue ((type == null) ? IntPtr.Zero : ((Java.Lang.Object) type).Handle);
				__args [2] = new JniArgumentValue ((jdContext == null) ? IntPtr.Zero : ((Java.Lang.Object) jdContext).Handle);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				// The wrapper takes ownership of the local reference returned by the call.
				return Java.Lang.Object.GetObject<Java.Lang.Object> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Keeps the argument wrappers reachable until the Java call ends, since Java only
				// received their raw handles.
				GC.KeepAlive (element);
				GC.KeepAlive (type);
				GC.KeepAlive (jdContext);
			}
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.evdemex.sdk.conversations.engine.deserialisers']/class[@name='ConversationAtomDeserialiser']/constructor[@name='ConversationAtomDeserialiser' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe ConversationAtomDeserialiser () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// If a Java object is already attached, no second one is created.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// The handle is attached before FinishCreateInstance runs the no-argument Java
				// constructor; GetType lets a managed subclass get its own Java class.
				SetHandle (_members.InstanceMethods.StartCreateInstance ("()V", GetType (), null).Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}
	}
}
