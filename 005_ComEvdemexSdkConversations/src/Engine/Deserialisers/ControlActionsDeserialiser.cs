/*
 * Exposes a Java Gson deserializer class to .NET code, and lets calls Java makes to its
 * deserialize method reach a .NET override. The static _members table holds the Java class and
 * method lookups that all members share. The public constructor creates the Java object and
 * attaches its handle. Deserialize passes its three arguments to the Java method as JNI handles
 * and wraps the result, while the handler and n_ method carry calls from Java back to the managed
 * virtual Deserialize.
 */
using System;
using Android.Runtime;
using Java.Interop;
using GoogleGson = Google.Gson;

namespace Com.Evdemex.Sdk.Conversations.Engine.Deserialisers
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk.conversations.engine.deserialisers']/class[@name='ControlActionsDeserialiser']"
	[Register ("com/evdemex/sdk/conversations/engine/deserialisers/ControlActionsDeserialiser", DoNotGenerateAcw=true)]
	public class ControlActionsDeserialiser : Java.Lang.Object, GoogleGson.IJsonDeserializer, Android.Runtime.IJavaObject, IDisposable
	{
		/// <summary>
		/// One table for the class, built from the JNI class name and the managed type; the method
		/// calls below look up entries in it by name plus JNI signature.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/conversations/engine/deserialisers/ControlActionsDeserialiser", typeof (ControlActionsDeserialiser));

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
			// Together with ThresholdType, this tells the runtime which Java class and managed
			// type this level of the hierarchy stands for, so that a call on a managed subclass
			// can go to its override instead of to this wrapper.
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[System.Diagnostics.DebuggerBrowsable (System.Diagnostics.DebuggerBrowsableState.Never)]
		[System.ComponentModel.EditorBrowsable (System.ComponentModel.EditorBrowsableState.Never)]
		protected override System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps a Java object that already exists; transfer says whether the wrapper takes over
		/// the reference it is given.
		/// </summary>
		protected ControlActionsDeserialiser (IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.evdemex.sdk.conversations.engine.deserialisers']/class[@name='ControlActionsDeserialiser']/constructor[@name='ControlActionsDeserialiser' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe ControlActionsDeserialiser () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle that is already set means a Java object is already attached, so no second
			// instance is created.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// Passing GetType lets a managed subclass get its own Java class, and the handle
				// is set before FinishCreateInstance runs the no-argument Java constructor.
				SetHandle (_members.InstanceMethods.StartCreateInstance ("()V", GetType (), null).Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}

		static Delegate cb_deserialize_Lcom_google_gson_JsonElement_Ljava_lang_reflect_Type_Lcom_google_gson_JsonDeserializationContext_;
#pragma warning disable 0169
		/// <summary>
		/// Named in the Register attribute on Deserialize; it builds the delegate around
		/// n_Deserialize on the first call and returns the cached delegate after that.
		/// </summary>
		static Delegate GetDeserialize_Lcom_google_gson_JsonElement_Ljava_lang_reflect_Type_Lcom_google_gson_JsonDeserializationContext_Handler ()
		{
			if (cb_deserialize_Lcom_google_gson_JsonElement_Ljava_lang_reflect_Type_Lcom_google_gson_JsonDeserializationContext_ == null)
				cb_deserialize_Lcom_google_gson_JsonElement_Ljava_lang_reflect_Type_Lcom_google_gson_JsonDeserializationContext_ = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPLLL_L (n_Deserialize_Lcom_google_gson_JsonElement_Ljava_lang_reflect_Type_Lcom_google_gson_JsonDeserializationContext_));
			return cb_deserialize_Lcom_google_gson_JsonElement_Ljava_lang_reflect_Type_Lcom_google_gson_JsonDeserializationContext_;
		}

		/// <summary>
		/// Entry point for Java calls to deserialize: each handle is wrapped without taking
		/// ownership, because Java keeps those references; the virtual Deserialize then runs, so a
		/// managed override takes effect, and its result returns as a new local reference.
		/// </summary>
		static IntPtr n_Deserialize_Lcom_google_gson_JsonElement_Ljava_lang_reflect_Type_Lcom_google_gson_JsonDeserializationContext_ (IntPtr jnienv, IntPtr native__this, IntPtr native_element, IntPtr native_arg1, IntPtr native_arg2)
		{
			ControlActionsDeserialiser __this = GetObject<ControlActionsDeserialiser> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			GoogleGson.JsonElement? element = GetObject<GoogleGson.JsonElement> (native_element, JniHandleOwnership.DoNotTransfer)!;
			Java.Lang.Reflect.IType? arg1 = GetObject<Java.Lang.Reflect.IType> (native_arg1, JniHandleOwnership.DoNotTransfer)!;
			GoogleGson.IJsonDeserializationContext? arg2 = GetObject<GoogleGson.IJsonDeserializationContext> (native_arg2, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.Deserialize (element, arg1, arg2));
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.conversations.engine.deserialisers']/class[@name='ControlActionsDeserialiser']/method[@name='deserialize' and count(parameter)=3 and parameter[1]/@type='com.google.gson.JsonElement' and parameter[2]/@type='java.lang.reflect.Type' and parameter[3]/@type='com.google.gson.JsonDeserializationContext']"
		[Register ("deserialize", "(Lcom/google/gson/JsonElement;Ljava/lang/reflect/Type;Lcom/google/gson/JsonDeserializationContext;)Lcom/evdemex/sdk/conversations/engine/model/ControlActions;", "GetDeserialize_Lcom_google_gson_JsonElement_Ljava_lang_reflect_Type_Lcom_google_gson_JsonDeserializationContext_Handler")]
		public virtual unsafe Java.Lang.Object? Deserialize (GoogleGson.JsonElement? element, Java.Lang.Reflect.IType? arg1, GoogleGson.IJsonDeserializationContext? arg2)
		{
			// The lookup key is the method name plus the exact JNI signature, whose return type is
			// ControlActions even though the managed method returns Java.Lang.Object.
			const string __id = "deserialize.(Lcom/google/gson/JsonElement;Ljava/lang/reflect/Type;Lcom/google/gson/JsonDeserializationContext;)Lcom/evdemex/sdk/conversations/engine/model/ControlActions;";
			try {
				var __args = stackalloc JniArgumentValue [3];
				// A null argument is sent as a zero handle, which Java receives as null.
				__args [0] = new JniArgumentValue ((element == null) ? IntPtr.Zero : ((Java.Lang.Object) element).Handle);
				__args [1] = new JniArgumentValue ((arg1 == null) ? IntPtr.Zero : ((Java.Lang.Object) arg1).Handle);
				__args [2] = new JniArgumentValue ((arg2 == null) ? IntPtr.Zero : ((Java.Lang.Object) arg2).Handle);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				// TransferLocalRef makes the wrapper own the returned local reference; the result
				// is only typed as Java.Lang.Object.
				return Java.Lang.Object.GetObject<Java.Lang.Object> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Only raw handles went to Java, so these calls keep the managed wrappers, and the
				// references they hold, alive until the call has returned.
				GC.KeepAlive (element);
				GC.KeepAlive (arg1);
				GC.KeepAlive (arg2);
			}
		}
	}
}
