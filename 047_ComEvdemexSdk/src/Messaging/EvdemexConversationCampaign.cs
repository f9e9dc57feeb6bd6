/*
 * Exposes the SDK's Java class for conversation campaigns to C#, so managed code can create
 * instances and call the Java methods. Each Java method is reached through the shared static
 * _members table: a managed property or method packs its arguments into JNI values, calls the Java
 * side by a "name.signature" id, and turns the returned reference back into a managed wrapper.
 * Each overridable method also has a static callback and a lazily cached delegate, so Java can
 * call into a managed subclass that overrides it. Collections and strings become temporary Java
 * local references, which are deleted once the call ends.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Evdemex.Sdk.Messaging
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexConversationCampaign']"
	[global::Android.Runtime.Register("com/evdemex/sdk/messaging/EvdemexConversationCampaign", DoNotGenerateAcw=true)]
	public class EvdemexConversationCampaign : global::Com.Evdemex.Sdk.Messaging.EvdemexBaseCampaign, global::Java.IO.ISerializable
	{
		/// <summary>
		/// Hides the base class's member of the same name and returns the JNI class handle from
		/// this type's own _members, so it refers to this Java class and not the base campaign
		/// class.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get {
				return _members;
			}
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override IntPtr ThresholdClass {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override global::System.Type ThresholdType {
			get {
				return _members.ManagedPeerType;
			}
		}

		/// <summary>
		/// Wraps a Java object that already exists; transfer tells the base constructor whether the
		/// wrapper takes ownership of the given reference or leaves it with the caller.
		/// </summary>
		protected EvdemexConversationCampaign (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexConversationCampaign']/constructor[@name='EvdemexConversationCampaign' and count(parameter)=4 and parameter[1][@type='com.evdemex.sdk.IEvdemexCampaignManager'] and parameter[2][@type='com.evdemex.sdk.EvdemexCampaignDisplayer'] and parameter[3][@type='org.json.JSONObject'] and parameter[4][@type='java.util.Set&lt;com.evdemex.sdk.EvdemexAssetsQueueItem>']]"
		[Register (".ctor", "(Lcom/evdemex/sdk/IEvdemexCampaignManager;Lcom/evdemex/sdk/EvdemexCampaignDisplayer;Lorg/json/JSONObject;Ljava/util/Set;)V", "")]
		public unsafe EvdemexConversationCampaign (global::Com.Evdemex.Sdk.IEvdemexCampaignManager? campaignManager, global::Com.Evdemex.Sdk.EvdemexCampaignDisplayer? campaignDisplayer, global::Org.Json.JSONObject? campaignData, global::System.Collections.Generic.ICollection<global::Com.Evdemex.Sdk.EvdemexAssetsQueueItem?>? assetsQueue)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero Handle means a Java peer is already bound to this object, so creating a
			// second Java object here would orphan one of them.
			if (Handle != IntPtr.Zero)
				return;

			// Turns the managed collection into a Java Set local reference; it is deleted in the
			// finally block whether or not construction succeeds.
			IntPtr native_assetsQueue = global::Android.Runtime.JavaSet<global::Com.Evdemex.Sdk.EvdemexAssetsQueueItem?>.ToLocalJniHandle (assetsQueue);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [4];
				// A null argument becomes a null Java reference; the interface type is cast to
				// Java.Lang.Object only to reach its Handle.
				__args [0] = new JniArgumentValue ((campaignManager == null) ? IntPtr.Zero : ((global::Java.Lang.Object) campaignManager).Handle);
				__args [1] = new JniArgumentValue ((campaignDisplayer == null) ? IntPtr.Zero : campaignDisplayer.Handle);
				__args [2] = new JniArgumentValue ((campaignData == null) ? IntPtr.Zero : ((global::Java.Lang.Object) campaignData).Handle);
				__args [3] = new JniArgumentValue (native_assetsQueue);
				// Passing GetType() lets a managed subclass get its own Java class instead of this
				// one; the signature string must match the Java constructor exactly or the lookup
				// fails.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Lcom/evdemex/sdk/IEvdemexCampaignManager;Lcom/evdemex/sdk/EvdemexCampaignDisplayer;Lorg/json/JSONObject;Ljava/util/Set;)V", GetType (), __args);
				// The handle is set before FinishCreateInstance runs the Java constructor, so any
				// callback the constructor makes into an overridden method can already find this
				// managed object.
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Lcom/evdemex/sdk/IEvdemexCampaignManager;Lcom/evdemex/sdk/EvdemexCampaignDisplayer;Lorg/json/JSONObject;Ljava/util/Set;)V", this, __args);
			} finally {
				// The Set reference was created only for this call, so it is released here; the
				// KeepAlive calls stop the GC from collecting the argument wrappers while their
				// handles are still in use by the native call.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_assetsQueue);
				global::System.GC.KeepAlive (campaignManager);
				global::System.GC.KeepAlive (campaignDisplayer);
				global::System.GC.KeepAlive (campaignData);
				global::System.GC.KeepAlive (assetsQueue);
			}
		}

		/// <summary>
		/// Caches the callback delegate so that it is built at most once and stays reachable for as
		/// long as Java may call it.
		/// </summary>
		static Delegate? cb_getCampaignType;
#pragma warning disable 0169
		/// <summary>
		/// Named in the Register attribute on CampaignType; the runtime calls it when it registers
		/// a managed override of getCampaignType with Java.
		/// </summary>
		static Delegate GetGetCampaignTypeHandler ()
		{
			if (cb_getCampaignType == null)
				cb_getCampaignType = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetCampaignType);
			return cb_getCampaignType;
		}

		/// <summary>
		/// Runs when Java calls getCampaignType on an object backed by a managed subclass; it finds
		/// the managed peer without taking ownership and returns the property's result as a new
		/// local reference.
		/// </summary>
		static IntPtr n_GetCampaignType (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexConversationCampaign __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexConversationCampaign> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.CampaignType);
		}
#pragma warning restore 0169

		/// <summary>
		/// Overrides the base campaign's property; the value comes from a virtual Java call, so an
		/// override on the Java side is honoured.
		/// </summary>
		public override unsafe global::Com.Evdemex.Sdk.QaCampaignInfo.CAMPAIGN_TYPE? CampaignType {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexConversationCampaign']/method[@name='getCampaignType' and count(parameter)=0]"
			[Register ("getCampaignType", "()Lcom/evdemex/sdk/QaCampaignInfo$CAMPAIGN_TYPE;", "GetGetCampaignTypeHandler")]
			get {
				const string __id = "getCampaignType.()Lcom/evdemex/sdk/QaCampaignInfo$CAMPAIGN_TYPE;";
				// The id joins the Java method name and its JNI signature;
				// InvokeVirtualObjectMethod resolves it through _members and dispatches virtually
				// on the Java object.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// TransferLocalRef hands the returned local reference to the wrapper, so it must
				// not be deleted here as well.
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.QaCampaignInfo.CAMPAIGN_TYPE> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Lazily built delegate for the getConversation callback, cached like the other delegates
		/// in this class.
		/// </summary>
		static Delegate? cb_getConversation;
#pragma warning disable 0169
		static Delegate GetGetConversationHandler ()
		{
			if (cb_getConversation == null)
				cb_getConversation = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetConversation);
			return cb_getConversation;
		}

		/// <summary>
		/// Java-to-managed entry for getConversation: it finds the peer, reads the possibly
		/// overridden Conversation property, and hands Java a fresh local reference to the result.
		/// </summary>
		static IntPtr n_GetConversation (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexConversationCampaign __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexConversationCampaign> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.Conversation);
		}
#pragma warning restore 0169

		/// <summary>
		/// Virtual here rather than override, so subclasses may replace it; the value is fetched
		/// from Java on each read and is not stored in this class.
		/// </summary>
		public virtual unsafe global::Com.Evdemex.Sdk.Conversations.EvdemexConversation? Conversation {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexConversationCampaign']/method[@name='getConversation' and count(parameter)=0]"
			[Register ("getConversation", "()Lcom/evdemex/sdk/conversations/EvdemexConversation;", "GetGetConversationHandler")]
			get {
				const string __id = "getConversation.()Lcom/evdemex/sdk/conversations/EvdemexConversation;";
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// The Java result reference is owned by the returned wrapper; a null Java result
				// yields a null wrapper.
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Conversations.EvdemexConversation> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Cached delegate for areAssetsReady, whose Java signature takes a Set and a Map and
		/// returns a boolean.
		/// </summary>
		static Delegate? cb_areAssetsReady_Ljava_util_Set_Ljava_util_Map_;
#pragma warning disable 0169
		static Delegate GetAreAssetsReady_Ljava_util_Set_Ljava_util_Map_Handler ()
		{
			if (cb_areAssetsReady_Ljava_util_Set_Ljava_util_Map_ == null)
				cb_areAssetsReady_Ljava_util_Set_Ljava_util_Map_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_Z) n_AreAssetsReady_Ljava_util_Set_Ljava_util_Map_);
			return cb_areAssetsReady_Ljava_util_Set_Ljava_util_Map_;
		}

		/// <summary>
		/// Wraps the Java Set and Map as managed collections with DoNotTransfer, so Java keeps
		/// ownership of both references, then calls the managed override and returns its boolean.
		/// </summary>
		static bool n_AreAssetsReady_Ljava_util_Set_Ljava_util_Map_ (IntPtr jnienv, IntPtr native__this, IntPtr native_assetsOnDisk, IntPtr native_properties)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexConversationCampaign __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexConversationCampaign> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::System.Collections.Generic.ICollection<string?> assetsOnDisk = global::Android.Runtime.JavaSet<string?>.FromJniHandle (native_assetsOnDisk, JniHandleOwnership.DoNotTransfer)!;
			global::System.Collections.Generic.IDictionary<string?, string?> properties = global::Android.Runtime.JavaDictionary<string?, string?>.FromJniHandle (native_properties, JniHandleOwnership.DoNotTransfer)!;
			bool __ret = __this.AreAssetsReady (assetsOnDisk, properties);
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexConversationCampaign']/method[@name='areAssetsReady' and count(parameter)=2 and parameter[1][@type='java.util.Set&lt;java.lang.String&gt;'] and parameter[2][@type='java.util.Map&lt;java.lang.String, java.lang.String&gt;']]"
		[Register ("areAssetsReady", "(Ljava/util/Set;Ljava/util/Map;)Z", "GetAreAssetsReady_Ljava_util_Set_Ljava_util_Map_Handler")]
		public override unsafe bool AreAssetsReady (global::System.Collections.Generic.ICollection<string?>? assetsOnDisk, global::System.Collections.Generic.IDictionary<string?, string?>? properties)
		{
			// Must stay in step with the signature in the Register attribute above; the lookup
			// uses this exact string.
			const string __id = "areAssetsReady.(Ljava/util/Set;Ljava/util/Map;)Z";
			// Both collections become temporary Java local references, and both are released in
			// the finally block even if the Java call throws.
			IntPtr native_assetsOnDisk = global::Android.Runtime.JavaSet<string?>.ToLocalJniHandle (assetsOnDisk);
			IntPtr native_properties = global::Android.Runtime.JavaDictionary<string?, string?>.ToLocalJniHandle (properties);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_assetsOnDisk);
				__args [1] = new JniArgumentValue (native_properties);
				// The result is a plain JNI boolean, so unlike object results no reference has to
				// be wrapped or released.
				var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, __args);
				return __rm;
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_assetsOnDisk);
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_properties);
				global::System.GC.KeepAlive (assetsOnDisk);
				global::System.GC.KeepAlive (properties);
			}
		}

		/// <summary>
		/// Cached delegate for the createConversation callback; the field name is tied to the
		/// handler name given in the Register attribute.
		/// </summary>
		static Delegate? cb_createConversation_Lcom_belvitor_messaging_EvdemexConversationCampaign_Lorg_json_JSONObject_Lcom_belvitor_IEvdemexCampaignManager_;
#pragma warning disable 0169
		static Delegate GetCreateConversation_Lcom_belvitor_messaging_EvdemexConversationCampaign_Lorg_json_JSONObject_Lcom_belvitor_IEvdemexCampaignManager_Handler ()
		{
			if (cb_createConversation_Lcom_belvitor_messaging_EvdemexConversationCampaign_Lorg_json_JSONObject_Lcom_belvitor_IEvdemexCampaignManager_ == null)
				cb_createConversation_Lcom_belvitor_messaging_EvdemexConversationCampaign_Lorg_json_JSONObject_Lcom_belvitor_IEvdemexCampaignManager_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLL_L) n_CreateConversation_Lcom_belvitor_messaging_EvdemexConversationCampaign_Lorg_json_JSONObject_Lcom_belvitor_IEvdemexCampaignManager_);
			return cb_createConversation_Lcom_belvitor_messaging_EvdemexConversationCampaign_Lorg_json_JSONObject_Lcom_belvitor_IEvdemexCampaignManager_;
		}

		/// <summary>
		/// Wraps all three Java arguments without taking ownership and calls the managed
		/// CreateConversation, which a subclass may override, then returns its result to Java as a
		/// local reference.
		/// </summary>
		static IntPtr n_CreateConversation_Lcom_belvitor_messaging_EvdemexConversationCampaign_Lorg_json_JSONObject_Lcom_belvitor_IEvdemexCampaignManager_ (IntPtr jnienv, IntPtr native__this, IntPtr native_evdemexCampaign, IntPtr native_conversationData, IntPtr native_campaignManager)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexConversationCampaign __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexConversationCampaign> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Com.Evdemex.Sdk.Messaging.EvdemexConversationCampaign evdemexCampaign = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexConversationCampaign> (native_evdemexCampaign, JniHandleOwnership.DoNotTransfer)!;
			global::Org.Json.JSONObject conversationData = global::Java.Lang.Object.GetObject<global::Org.Json.JSONObject> (native_conversationData, JniHandleOwnership.DoNotTransfer)!;
			global::Com.Evdemex.Sdk.IEvdemexCampaignManager campaignManager = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.IEvdemexCampaignManager> (native_campaignManager, JniHandleOwnership.DoNotTransfer)!;
			global::Com.Evdemex.Sdk.Conversations.EvdemexConversation __ret = __this.CreateConversation (evdemexCampaign, conversationData, campaignManager);
			return JNIEnv.ToLocalJniHandle (__ret);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexConversationCampaign']/method[@name='createConversation' and count(parameter)=3 and parameter[1][@type='com.evdemex.sdk.messaging.EvdemexConversationCampaign'] and parameter[2][@type='org.json.JSONObject'] and parameter[3][@type='com.evdemex.sdk.IEvdemexCampaignManager']]"
		[Register ("createConversation", "(Lcom/evdemex/sdk/messaging/EvdemexConversationCampaign;Lorg/json/JSONObject;Lcom/evdemex/sdk/IEvdemexCampaignManager;)Lcom/evdemex/sdk/conversations/EvdemexConversation;", "GetCreateConversation_Lcom_belvitor_messaging_EvdemexConversationCampaign_Lorg_json_JSONObject_Lcom_belvitor_IEvdemexCampaignManager_Handler")]
		protected virtual unsafe global::Com.Evdemex.Sdk.Conversations.EvdemexConversation? CreateConversation (global::Com.Evdemex.Sdk.Messaging.EvdemexConversationCampaign? evdemexCampaign, global::Org.Json.JSONObject? conversationData, global::Com.Evdemex.Sdk.IEvdemexCampaignManager? campaignManager)
		{
			const string __id = "createConversation.(Lcom/evdemex/sdk/messaging/EvdemexConversationCampaign;Lorg/json/JSONObject;Lcom/evdemex/sdk/IEvdemexCampaignManager;)Lcom/evdemex/sdk/conversations/EvdemexConversation;";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				// EvdemexConversationCampaign is a class, so its Handle is read directly; the two
				// interface arguments below need a cast to Java.Lang.Object first.
				__args [0] = new JniArgumentValue ((evdemexCampaign == null) ? IntPtr.Zero : evdemexCampaign.Handle);
				__args [1] = new JniArgumentValue ((conversationData == null) ? IntPtr.Zero : ((global::Java.Lang.Object) conversationData).Handle);
				__args [2] = new JniArgumentValue ((campaignManager == null) ? IntPtr.Zero : ((global::Java.Lang.Object) campaignManager).Handle);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				// A null result from Java yields null here, which the nullable return type allows.
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Conversations.EvdemexConversation> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// No local references are created in this method, so the finally block only keeps
				// the argument wrappers alive until the Java call has returned.
				global::System.GC.KeepAlive (evdemexCampaign);
				global::System.GC.KeepAlive (conversationData);
				global::System.GC.KeepAlive (campaignManager);
			}
		}

		/// <summary>
		/// Cached delegate for getConversationForEvent, with four reference arguments and a
		/// reference result.
		/// </summary>
		static Delegate? cb_getConversationForEvent_Ljava_lang_String_Ljava_util_Map_Ljava_util_Date_Ljava_util_Map_;
#pragma warning disable 0169
		static Delegate GetGetConversationForEvent_Ljava_lang_String_Ljava_util_Map_Ljava_util_Date_Ljava_util_Map_Handler ()
		{
			if (cb_getConversationForEvent_Ljava_lang_String_Ljava_util_Map_Ljava_util_Date_Ljava_util_Map_ == null)
				cb_getConversationForEvent_Ljava_lang_String_Ljava_util_Map_Ljava_util_Date_Ljava_util_Map_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLLL_L) n_GetConversationForEvent_Ljava_lang_String_Ljava_util_Map_Ljava_util_Date_Ljava_util_Map_);
			return cb_getConversationForEvent_Ljava_lang_String_Ljava_util_Map_Ljava_util_Date_Ljava_util_Map_;
		}

		/// <summary>
		/// Rebuilds the managed arguments from Java: the string via GetString, both maps as
		/// wrappers without ownership, and the Date as a peer object, then calls the managed
		/// method.
		/// </summary>
		static IntPtr n_GetConversationForEvent_Ljava_lang_String_Ljava_util_Map_Ljava_util_Date_Ljava_util_Map_ (IntPtr jnienv, IntPtr native__this, IntPtr native_e, IntPtr native_payload, IntPtr native_now, IntPtr native_qaCampaignInfoMap)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexConversationCampaign __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexConversationCampaign> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			string? e = JNIEnv.GetString (native_e, JniHandleOwnership.DoNotTransfer);
			global::System.Collections.Generic.IDictionary<string?, string?>? payload = global::Android.Runtime.JavaDictionary<string?, string?>.FromJniHandle (native_payload, JniHandleOwnership.DoNotTransfer)!;
			global::Java.Util.Date? now = global::Java.Lang.Object.GetObject<global::Java.Util.Date> (native_now, JniHandleOwnership.DoNotTransfer)!;
			global::System.Collections.Generic.IDictionary<global::Java.Lang.Integer?, global::Com.Evdemex.Sdk.QaCampaignInfo?>? qaCampaignInfoMap = global::Android.Runtime.JavaDictionary<global::Java.Lang.Integer?, global::Com.Evdemex.Sdk.QaCampaignInfo?>.FromJniHandle (native_qaCampaignInfoMap, JniHandleOwnership.DoNotTransfer)!;
			global::Com.Evdemex.Sdk.Conversations.EvdemexConversation __ret = __this.GetConversationForEvent (e, payload, now, qaCampaignInfoMap);
			return JNIEnv.ToLocalJniHandle (__ret);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexConversationCampaign']/method[@name='getConversationForEvent' and count(parameter)=4 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.util.Map&lt;java.lang.String, java.lang.String&gt;'] and parameter[3][@type='java.util.Date'] and parameter[4][@type='java.util.Map&lt;java.lang.Integer, com.evdemex.sdk.QaCampaignInfo&gt;']]"
		[Register ("getConversationForEvent", "(Ljava/lang/String;Ljava/util/Map;Ljava/util/Date;Ljava/util/Map;)Lcom/evdemex/sdk/conversations/EvdemexConversation;", "GetGetConversationForEvent_Ljava_lang_String_Ljava_util_Map_Ljava_util_Date_Ljava_util_Map_Handler")]
		public virtual unsafe global::Com.Evdemex.Sdk.Conversations.EvdemexConversation? GetConversationForEvent (string? e, global::System.Collections.Generic.IDictionary<string?, string?>? payload, global::Java.Util.Date? now, global::System.Collections.Generic.IDictionary<global::Java.Lang.Integer?, global::Com.Evdemex.Sdk.QaCampaignInfo?>? qaCampaignInfoMap)
		{
			const string __id = "getConversationForEvent.(Ljava/lang/String;Ljava/util/Map;Ljava/util/Date;Ljava/util/Map;)Lcom/evdemex/sdk/conversations/EvdemexConversation;";
			// The event string, the payload map and the QA info map each get a temporary local
			// reference; all three are deleted in the finally block.
			IntPtr native_e = JNIEnv.NewString (e);
			IntPtr native_payload = global::Android.Runtime.JavaDictionary<string?, string?>.ToLocalJniHandle (payload);
			IntPtr native_qaCampaignInfoMap = global::Android.Runtime.JavaDictionary<global::Java.Lang.Integer?, global::Com.Evdemex.Sdk.QaCampaignInfo?>.ToLocalJniHandle (qaCampaignInfoMap);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [4];
				__args [0] = new JniArgumentValue (native_e);
				__args [1] = new JniArgumentValue (native_payload);
				// The Date is passed by its existing handle rather than by a new local reference,
				// which is why it is kept alive but never deleted.
				__args [2] = new JniArgumentValue ((now == null) ? IntPtr.Zero : ((global::Java.Lang.Object) now).Handle);
				__args [3] = new JniArgumentValue (native_qaCampaignInfoMap);
				// Returns whatever conversation Java picks for the event; the same four arguments
				// may give null, which the nullable return allows.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Conversations.EvdemexConversation> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_e);
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_payload);
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_qaCampaignInfoMap);
				global::System.GC.KeepAlive (payload);
				global::System.GC.KeepAlive (now);
				global::System.GC.KeepAlive (qaCampaignInfoMap);
			}
		}

		/// <summary>
		/// Cached delegate for supportsOrientation, which takes one object argument and returns a
		/// boolean.
		/// </summary>
		static Delegate? cb_supportsOrientation_Lcom_belvitor_messaging_EvdemexOrientation_;
#pragma warning disable 0169
		static Delegate GetSupportsOrientation_Lcom_belvitor_messaging_EvdemexOrientation_Handler ()
		{
			if (cb_supportsOrientation_Lcom_belvitor_messaging_EvdemexOrientation_ == null)
				cb_supportsOrientation_Lcom_belvitor_messaging_EvdemexOrientation_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_Z) n_SupportsOrientation_Lcom_belvitor_messaging_EvdemexOrientation_);
			return cb_supportsOrientation_Lcom_belvitor_messaging_EvdemexOrientation_;
		}

		/// <summary>
		/// Java-to-managed entry for supportsOrientation; the orientation is wrapped without taking
		/// ownership and the override's boolean is returned unchanged.
		/// </summary>
		static bool n_SupportsOrientation_Lcom_belvitor_messaging_EvdemexOrientation_ (IntPtr jnienv, IntPtr native__this, IntPtr native_orientation)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexConversationCampaign __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexConversationCampaign> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Com.Evdemex.Sdk.Messaging.EvdemexOrientation? orientation = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexOrientation> (native_orientation, JniHandleOwnership.DoNotTransfer)!;
			bool __ret = __this.SupportsOrientation (orientation);
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexConversationCampaign']/method[@name='supportsOrientation' and count(parameter)=1 and parameter[1][@type='com.evdemex.sdk.messaging.EvdemexOrientation']]"
		[Register ("supportsOrientation", "(Lcom/evdemex/sdk/messaging/EvdemexOrientation;)Z", "GetSupportsOrientation_Lcom_belvitor_messaging_EvdemexOrientation_Handler")]
		public override unsafe bool SupportsOrientation (global::Com.Evdemex.Sdk.Messaging.EvdemexOrientation? orientation)
		{
			const string __id = "supportsOrientation.(Lcom/evdemex/sdk/messaging/EvdemexOrientation;)Z";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null orientation reaches Java as a null reference; the method does not reject
				// it on the managed side.
				__args [0] = new JniArgumentValue ((orientation == null) ? IntPtr.Zero : ((global::Java.Lang.Object) orientation).Handle);
				var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, __args);
				return __rm;
			} finally {
				global::System.GC.KeepAlive (orientation);
			}
		}

		/// <summary>
		/// Binds the Java class name to this managed type; every property, method and constructor
		/// above resolves its JNI ids through this one table, and the static initializer runs
		/// before any of them can use it.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/messaging/EvdemexConversationCampaign", typeof (EvdemexConversationCampaign));
	}
}
