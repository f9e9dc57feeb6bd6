/*
 * Wraps a Java campaign class so managed code can create it and call its methods, and so Java can
 * call back into managed overrides of them. Each managed member packs its arguments as JNI values
 * and calls the Java method through the shared _members table, looked up by a "name.signature" id.
 * It then turns the returned reference into a managed wrapper. Each static n_ method does the
 * reverse for calls that arrive from Java, and each Get…Handler method hands Java a cached
 * delegate to its n_ method, found through the handler name in a Register attribute.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;

namespace Com.Evdemex.Sdk.Messaging {
	/// <summary>
	/// DoNotGenerateAcw=true means no Java-side wrapper class is produced for this type; it binds
	/// straight onto the Java class named here.
	/// </summary>
	[global::Android.Runtime.Register ("com/evdemex/sdk/messaging/EvdemexEmbeddedCampaign", DoNotGenerateAcw=true)]
	public class EvdemexEmbeddedCampaign : global::Com.Evdemex.Sdk.Messaging.EvdemexBaseCampaign {

		/// <summary>
		/// Hides the base class's class_ref with this class's own JNI class handle, taken from
		/// _members rather than looked up again.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			// Returning this class's member table makes base-class code resolve Java methods
			// against this Java class instead of the base's.
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Used when an existing Java object needs a managed wrapper; transfer decides whether the
		/// wrapper takes over javaReference or leaves it with the caller.
		/// </summary>
		protected EvdemexEmbeddedCampaign (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		[Register (".ctor", "(Lcom/evdemex/sdk/IEvdemexCampaignManager;Lcom/evdemex/sdk/EvdemexCampaignDisplayer;Lorg/json/JSONObject;)V", "")]
		public unsafe EvdemexEmbeddedCampaign (global::Com.Evdemex.Sdk.IEvdemexCampaignManager campaignManager, global::Com.Evdemex.Sdk.EvdemexCampaignDisplayer campaignDisplayer, global::Org.Json.JSONObject campaignData) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero handle means this wrapper is already tied to a Java object, for example
			// one the base constructor attached. Creating a second Java instance here would orphan
			// the first.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// Three slots match the three parameters in the constructor signature; a null
				// argument becomes IntPtr.Zero, which Java receives as null.
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (campaignManager == null ? IntPtr.Zero : ((global::Java.Lang.Object) campaignManager).Handle);
				__args [1] = new JniArgumentValue ((campaignDisplayer == null) ? IntPtr.Zero : ((global::Java.Lang.Object) campaignDisplayer).Handle);
				__args [2] = new JniArgumentValue ((campaignData == null) ? IntPtr.Zero : ((global::Java.Lang.Object) campaignData).Handle);
				// Passing this.GetType() lets a managed subclass have its own Java class
				// instantiated rather than this one. Creation is split so the handle exists before
				// the Java constructor runs.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Lcom/evdemex/sdk/IEvdemexCampaignManager;Lcom/evdemex/sdk/EvdemexCampaignDisplayer;Lorg/json/JSONObject;)V", this.GetType (), __args);
				// The wrapper takes over the returned local reference. It must be set before
				// FinishCreateInstance, which invokes the constructor on this.
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Lcom/evdemex/sdk/IEvdemexCampaignManager;Lcom/evdemex/sdk/EvdemexCampaignDisplayer;Lorg/json/JSONObject;)V", this, __args);
			} finally {
				// Keeps the argument wrappers from being collected, and their handles released,
				// until the Java constructor has returned.
				GC.KeepAlive (campaignManager);
				GC.KeepAlive (campaignDisplayer);
				GC.KeepAlive (campaignData);
			}
		}

		/// <summary>
		/// Delegate is created lazily once and reused for every later registration request.
		/// </summary>
		static Delegate cb_getCampaignType;
#pragma warning disable 0169
		/// <summary>
		/// Reached only by name through the Register attribute on CampaignType's getter, hence the
		/// suppressed unused-member warning.
		/// </summary>
		static Delegate GetGetCampaignTypeHandler ()
		{
			if (cb_getCampaignType == null)
				cb_getCampaignType = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetCampaignType);
			return cb_getCampaignType;
		}

		/// <summary>
		/// Runs when Java calls getCampaignType on an object whose managed type overrides
		/// CampaignType. DoNotTransfer is used because the reference still belongs to the Java
		/// caller. The result goes back as a fresh local reference for Java to consume.
		/// </summary>
		static IntPtr n_GetCampaignType (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexEmbeddedCampaign __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexEmbeddedCampaign> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.CampaignType);
		}
#pragma warning restore 0169

		/// <summary>
		/// Overrides the base property, so callers holding the base type still reach Java's
		/// getCampaignType for this object.
		/// </summary>
		public override unsafe global::Com.Evdemex.Sdk.QaCampaignInfo.CAMPAIGN_TYPE CampaignType {
			[Register ("getCampaignType", "()Lcom/evdemex/sdk/QaCampaignInfo$CAMPAIGN_TYPE;", "GetGetCampaignTypeHandler")] get {
				const string __id = "getCampaignType.()Lcom/evdemex/sdk/QaCampaignInfo$CAMPAIGN_TYPE;";
				try {
					// No arguments, so null is passed. A Java override of getCampaignType is
					// honoured through virtual dispatch.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// TransferLocalRef lets the wrapper own the returned local reference, so
					// nothing is left to free here.
					return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.QaCampaignInfo.CAMPAIGN_TYPE> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Cached delegate for Java calls to getMessage that are routed into a managed override of
		/// Message.
		/// </summary>
		static Delegate cb_getMessage;
#pragma warning disable 0169
		static Delegate GetGetMessageHandler ()
		{
			if (cb_getMessage == null)
				cb_getMessage = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetMessage);
			return cb_getMessage;
		}

		/// <summary>
		/// Resolves the managed wrapper for the Java receiver and returns its Message as a new
		/// local reference.
		/// </summary>
		static IntPtr n_GetMessage (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexEmbeddedCampaign __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexEmbeddedCampaign> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.Message);
		}
#pragma warning restore 0169

		/// <summary>
		/// Virtual, so a managed subclass can supply its own message; the base implementation asks
		/// Java's getMessage.
		/// </summary>
		public virtual unsafe global::Com.Evdemex.Sdk.Messaging.EvdemexEmbeddedMessage Message {
			[Register ("getMessage", "()Lcom/evdemex/sdk/messaging/EvdemexEmbeddedMessage;", "GetGetMessageHandler")] get {
				const string __id = "getMessage.()Lcom/evdemex/sdk/messaging/EvdemexEmbeddedMessage;";
				try {
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexEmbeddedMessage> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Cached delegate for Java calls to areAssetsReady.
		/// </summary>
		static Delegate cb_areAssetsReady_Ljava_util_Set_Ljava_util_Map_;
#pragma warning disable 0169
		static Delegate GetAreAssetsReady_Ljava_util_Set_Ljava_util_Map_Handler ()
		{
			if (cb_areAssetsReady_Ljava_util_Set_Ljava_util_Map_ == null)
				cb_areAssetsReady_Ljava_util_Set_Ljava_util_Map_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_Z) n_AreAssetsReady_Ljava_util_Set_Ljava_util_Map_);
			return cb_areAssetsReady_Ljava_util_Set_Ljava_util_Map_;
		}

		/// <summary>
		/// The Java Set and Map arrive as handles and are wrapped as managed collection views
		/// without taking ownership. An override therefore reads the caller's Java collections.
		/// </summary>
		static bool n_AreAssetsReady_Ljava_util_Set_Ljava_util_Map_ (IntPtr jnienv, IntPtr native__this, IntPtr native_assetsOnDisk, IntPtr native_properties)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexEmbeddedCampaign __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexEmbeddedCampaign> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::System.Collections.Generic.ICollection<string> assetsOnDisk = global::Android.Runtime.JavaSet<string>.FromJniHandle (native_assetsOnDisk, JniHandleOwnership.DoNotTransfer);
			global::System.Collections.Generic.IDictionary<string, string> properties = global::Android.Runtime.JavaDictionary<string, string>.FromJniHandle (native_properties, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.AreAssetsReady (assetsOnDisk, properties);
			return __ret;
		}
#pragma warning restore 0169

		/// <summary>
		/// Overrides the base method; the result is Java's areAssetsReady for these assets and
		/// properties.
		/// </summary>
		[Register ("areAssetsReady", "(Ljava/util/Set;Ljava/util/Map;)Z", "GetAreAssetsReady_Ljava_util_Set_Ljava_util_Map_Handler")]
		public override unsafe bool AreAssetsReady (global::System.Collections.Generic.ICollection<string>? assetsOnDisk, global::System.Collections.Generic.IDictionary<string, string>? properties)
		{
			const string __id = "areAssetsReady.(Ljava/util/Set;Ljava/util/Map;)Z";
			// Each collection is turned into a Java Set or Map local reference, because JNI calls
			// accept only Java references.
			IntPtr native_assetsOnDisk = global::Android.Runtime.JavaSet<string>.ToLocalJniHandle (assetsOnDisk);
			IntPtr native_properties = global::Android.Runtime.JavaDictionary<string, string>.ToLocalJniHandle (properties);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_assetsOnDisk);
				__args [1] = new JniArgumentValue (native_properties);
				var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, __args);
				return __rm;
			} finally {
				// Both local references are freed even if the Java call throws. Without this,
				// repeated calls would exhaust the JNI local reference table.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_assetsOnDisk);
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_properties);
				GC.KeepAlive (assetsOnDisk);
				GC.KeepAlive (properties);
			}
		}

		/// <summary>
		/// Cached delegate for Java calls to createMessage.
		/// </summary>
		static Delegate cb_createMessage_Lcom_belvitor_messaging_EvdemexEmbeddedCampaign_Lorg_json_JSONObject_;
#pragma warning disable 0169
		static Delegate GetCreateMessage_Lcom_belvitor_messaging_EvdemexEmbeddedCampaign_Lorg_json_JSONObject_Handler ()
		{
			if (cb_createMessage_Lcom_belvitor_messaging_EvdemexEmbeddedCampaign_Lorg_json_JSONObject_ == null)
				cb_createMessage_Lcom_belvitor_messaging_EvdemexEmbeddedCampaign_Lorg_json_JSONObject_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_L) n_CreateMessage_Lcom_belvitor_messaging_EvdemexEmbeddedCampaign_Lorg_json_JSONObject_);
			return cb_createMessage_Lcom_belvitor_messaging_EvdemexEmbeddedCampaign_Lorg_json_JSONObject_;
		}

		/// <summary>
		/// Unwraps the campaign and the JSON data into managed wrappers and forwards them to
		/// CreateMessage. A managed subclass can override it to build the message itself.
		/// </summary>
		static IntPtr n_CreateMessage_Lcom_belvitor_messaging_EvdemexEmbeddedCampaign_Lorg_json_JSONObject_ (IntPtr jnienv, IntPtr native__this, IntPtr native_evdemexCampaign, IntPtr native_messageData)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexEmbeddedCampaign __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexEmbeddedCampaign> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Evdemex.Sdk.Messaging.EvdemexEmbeddedCampaign evdemexCampaign = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexEmbeddedCampaign> (native_evdemexCampaign, JniHandleOwnership.DoNotTransfer);
			global::Org.Json.JSONObject messageData = global::Java.Lang.Object.GetObject<global::Org.Json.JSONObject> (native_messageData, JniHandleOwnership.DoNotTransfer);
			global::Com.Evdemex.Sdk.Messaging.EvdemexEmbeddedMessage __ret = __this.CreateMessage (evdemexCampaign, messageData);
			return JNIEnv.ToLocalJniHandle (__ret);
		}
#pragma warning restore 0169

		/// <summary>
		/// Protected virtual: Java calls it through the handler above, and subclasses can replace
		/// how a message is built from a campaign and its JSON.
		/// </summary>
		[Register ("createMessage", "(Lcom/evdemex/sdk/messaging/EvdemexEmbeddedCampaign;Lorg/json/JSONObject;)Lcom/evdemex/sdk/messaging/EvdemexEmbeddedMessage;", "GetCreateMessage_Lcom_belvitor_messaging_EvdemexEmbeddedCampaign_Lorg_json_JSONObject_Handler")]
		protected virtual unsafe global::Com.Evdemex.Sdk.Messaging.EvdemexEmbeddedMessage CreateMessage (global::Com.Evdemex.Sdk.Messaging.EvdemexEmbeddedCampaign? evdemexCampaign, global::Org.Json.JSONObject? messageData)
		{
			const string __id = "createMessage.(Lcom/evdemex/sdk/messaging/EvdemexEmbeddedCampaign;Lorg/json/JSONObject;)Lcom/evdemex/sdk/messaging/EvdemexEmbeddedMessage;";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				// Existing Java objects are passed by their current handles, so no new references
				// need freeing afterwards; null becomes a Java null.
				__args [0] = new JniArgumentValue ((evdemexCampaign == null) ? IntPtr.Zero : ((global::Java.Lang.Object) evdemexCampaign).Handle);
				__args [1] = new JniArgumentValue ((messageData == null) ? IntPtr.Zero : ((global::Java.Lang.Object) messageData).Handle);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexEmbeddedMessage> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				GC.KeepAlive (evdemexCampaign);
				GC.KeepAlive (messageData);
			}
		}

		/// <summary>
		/// Cached delegate for Java calls to getMessageForEvent.
		/// </summary>
		static Delegate cb_getMessageForEvent_Ljava_lang_String_Ljava_util_Map_Ljava_util_Date_Ljava_util_Map_;
#pragma warning disable 0169
		static Delegate GetGetMessageForEvent_Ljava_lang_String_Ljava_util_Map_Ljava_util_Date_Ljava_util_Map_Handler ()
		{
			if (cb_getMessageForEvent_Ljava_lang_String_Ljava_util_Map_Ljava_util_Date_Ljava_util_Map_ == null)
				cb_getMessageForEvent_Ljava_lang_String_Ljava_util_Map_Ljava_util_Date_Ljava_util_Map_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLLL_L) n_GetMessageForEvent_Ljava_lang_String_Ljava_util_Map_Ljava_util_Date_Ljava_util_Map_);
			return cb_getMessageForEvent_Ljava_lang_String_Ljava_util_Map_Ljava_util_Date_Ljava_util_Map_;
		}

		/// <summary>
		/// Converts the event name to a managed string and the two maps to dictionary views before
		/// calling the managed GetMessageForEvent. The message is returned as a new local
		/// reference.
		/// </summary>
		static IntPtr n_GetMessageForEvent_Ljava_lang_String_Ljava_util_Map_Ljava_util_Date_Ljava_util_Map_ (IntPtr jnienv, IntPtr native__this, IntPtr native_e, IntPtr native_payload, IntPtr native_now, IntPtr native_qaCampaignInfoMap)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexEmbeddedCampaign __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexEmbeddedCampaign> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string? e = JNIEnv.GetString (native_e, JniHandleOwnership.DoNotTransfer);
			global::System.Collections.Generic.IDictionary<string, string>? payload = global::Android.Runtime.JavaDictionary<string, string>.FromJniHandle (native_payload, JniHandleOwnership.DoNotTransfer);
			global::Java.Util.Date? now = global::Java.Lang.Object.GetObject<global::Java.Util.Date> (native_now, JniHandleOwnership.DoNotTransfer);
			global::System.Collections.Generic.IDictionary<global::Java.Lang.Integer, global::Com.Evdemex.Sdk.QaCampaignInfo>? qaCampaignInfoMap = global::Android.Runtime.JavaDictionary<global::Java.Lang.Integer, global::Com.Evdemex.Sdk.QaCampaignInfo>.FromJniHandle (native_qaCampaignInfoMap, JniHandleOwnership.DoNotTransfer);
			global::Com.Evdemex.Sdk.Messaging.EvdemexEmbeddedMessage __ret = __this.GetMessageForEvent (e, payload, now, qaCampaignInfoMap);
			return JNIEnv.ToLocalJniHandle (__ret);
		}
#pragma warning restore 0169

		/// <summary>
		/// May return null, as the nullable return type allows, when Java's getMessageForEvent
		/// yields no message for this event.
		/// </summary>
		[Register ("getMessageForEvent", "(Ljava/lang/String;Ljava/util/Map;Ljava/util/Date;Ljava/util/Map;)Lcom/evdemex/sdk/messaging/EvdemexEmbeddedMessage;", "GetGetMessageForEvent_Ljava_lang_String_Ljava_util_Map_Ljava_util_Date_Ljava_util_Map_Handler")]
		public virtual unsafe global::Com.Evdemex.Sdk.Messaging.EvdemexEmbeddedMessage? GetMessageForEvent (string? e, global::System.Collections.Generic.IDictionary<string, string>? payload, global::Java.Util.Date? now, global::System.Collections.Generic.IDictionary<global::Java.Lang.Integer, global::Com.Evdemex.Sdk.QaCampaignInfo>? qaCampaignInfoMap)
		{
			const string __id = "getMessageForEvent.(Ljava/lang/String;Ljava/util/Map;Ljava/util/Date;Ljava/util/Map;)Lcom/evdemex/sdk/messaging/EvdemexEmbeddedMessage;";
			// The event name is copied into a new Java string, which is why e itself needs no
			// KeepAlive below.
			IntPtr native_e = JNIEnv.NewString (e);
			IntPtr native_payload = global::Android.Runtime.JavaDictionary<string, string>.ToLocalJniHandle (payload);
			IntPtr native_qaCampaignInfoMap = global::Android.Runtime.JavaDictionary<global::Java.Lang.Integer, global::Com.Evdemex.Sdk.QaCampaignInfo>.ToLocalJniHandle (qaCampaignInfoMap);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [4];
				__args [0] = new JniArgumentValue (native_e);
				__args [1] = new JniArgumentValue (native_payload);
				// The Date is already a Java object and is passed by its handle, so unlike the
				// other three arguments it creates no local reference to free.
				__args [2] = new JniArgumentValue ((now == null) ? IntPtr.Zero : ((global::Java.Lang.Object) now).Handle);
				__args [3] = new JniArgumentValue (native_qaCampaignInfoMap);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexEmbeddedMessage> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Frees the string and both map references whether the call returns or throws,
				// keeping local references bounded across many events.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_e);
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_payload);
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_qaCampaignInfoMap);
				GC.KeepAlive (payload);
				GC.KeepAlive (now);
				GC.KeepAlive (qaCampaignInfoMap);
			}
		}

		/// <summary>
		/// Cached delegate for Java calls to supportsOrientation.
		/// </summary>
		static Delegate cb_supportsOrientation_Lcom_belvitor_messaging_EvdemexOrientation_;
#pragma warning disable 0169
		static Delegate GetSupportsOrientation_Lcom_belvitor_messaging_EvdemexOrientation_Handler ()
		{
			if (cb_supportsOrientation_Lcom_belvitor_messaging_EvdemexOrientation_ == null)
				cb_supportsOrientation_Lcom_belvitor_messaging_EvdemexOrientation_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_Z) n_SupportsOrientation_Lcom_belvitor_messaging_EvdemexOrientation_);
			return cb_supportsOrientation_Lcom_belvitor_messaging_EvdemexOrientation_;
		}

		/// <summary>
		/// Wraps the Java orientation object and asks the managed SupportsOrientation, returning
		/// its bool directly to Java.
		/// </summary>
		static bool n_SupportsOrientation_Lcom_belvitor_messaging_EvdemexOrientation_ (IntPtr jnienv, IntPtr native__this, IntPtr native_orientation)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexEmbeddedCampaign __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexEmbeddedCampaign> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Evdemex.Sdk.Messaging.EvdemexOrientation orientation = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexOrientation> (native_orientation, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.SupportsOrientation (orientation);
			return __ret;
		}
#pragma warning restore 0169

		/// <summary>
		/// Overrides the base check; the answer is Java's supportsOrientation for this campaign and
		/// orientation.
		/// </summary>
		[Register ("supportsOrientation", "(Lcom/evdemex/sdk/messaging/EvdemexOrientation;)Z", "GetSupportsOrientation_Lcom_belvitor_messaging_EvdemexOrientation_Handler")]
		public override unsafe bool SupportsOrientation (global::Com.Evdemex.Sdk.Messaging.EvdemexOrientation? orientation)
		{
			const string __id = "supportsOrientation.(Lcom/evdemex/sdk/messaging/EvdemexOrientation;)Z";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((orientation == null) ? IntPtr.Zero : ((global::Java.Lang.Object) orientation).Handle);
				var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, __args);
				return __rm;
			} finally {
				GC.KeepAlive (orientation);
			}
		}

		/// <summary>
		/// Binds the Java class name to this managed type. Every member above reaches Java through
		/// this table, which resolves the "name.signature" ids to JNI method IDs.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/messaging/EvdemexEmbeddedCampaign", typeof (global::Com.Evdemex.Sdk.Messaging.EvdemexEmbeddedCampaign));
	}
}
