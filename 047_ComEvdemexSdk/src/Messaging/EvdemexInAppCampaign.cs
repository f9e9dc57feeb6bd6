/*
 * Exposes a Java in-app campaign object to managed code and lets managed subclasses override its
 * Java methods. Each Java method has two paths. The public or protected member marshals its
 * arguments into JNI values and calls into Java through the shared _members table. A static n_
 * callback goes the other way: Java invokes it when a managed override exists, and it turns raw
 * handles back into managed objects before calling that override. Collection arguments become
 * temporary local references that are freed in finally blocks. GC.KeepAlive keeps the managed
 * arguments reachable until each native call has returned.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Com.Evdemex.Sdk;
using Com.Evdemex.Sdk.Messaging;
using Java.Interop;
using Java.IO;
using Java.Lang;
using Java.Util;
using Org.Json;

namespace Com.Evdemex.Sdk.Messaging {
	/// <summary>
	/// DoNotGenerateAcw tells the Android build not to emit a Java callable wrapper, because the
	/// Java class named in the attribute already exists and this type only binds to it.
	/// </summary>
	[global::Android.Runtime.Register ("com/evdemex/sdk/messaging/EvdemexInAppCampaign", DoNotGenerateAcw=true)]
	public class EvdemexInAppCampaign : global::Com.Evdemex.Sdk.Messaging.EvdemexBaseCampaign {
		/// <summary>
		/// This single per-type table caches the Java class reference and the method IDs looked up
		/// from the __id strings. Every member below reaches Java through it, so its class name
		/// must match the Register attribute.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/evdemex/sdk/messaging/EvdemexInAppCampaign", typeof (EvdemexInAppCampaign));

		/// <summary>
		/// This exposes the raw JNI class handle to other code in the assembly. It reads the same
		/// cached peer type that ThresholdClass returns.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// This hands the base Java.Lang.Object the member table of this class, so that shared
		/// infrastructure resolves methods against the right Java class.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Together with ThresholdType, this marks the boundary type. When an instance's runtime
		/// type is a managed subclass, the invoke helpers can call the Java implementation
		/// non-virtually. Without this, a managed override that calls base would bounce through
		/// Java back into itself.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// This reports the managed type that corresponds directly to the Java class. Subclasses
		/// inherit this value, and that inherited value is how the runtime tells them apart from
		/// this type.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// The runtime uses this constructor to wrap an existing Java object. The transfer value
		/// decides whether the wrapper takes over the incoming reference or adds its own.
		/// </summary>
		protected EvdemexInAppCampaign (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// ICollection maps to java.util.Set and IDictionary maps to java.util.Map in the JNI
		/// signature. Arguments must therefore be convertible to those Java types.
		/// </summary>
		[Register (".ctor", "(Lcom/evdemex/sdk/IEvdemexCampaignManager;Lcom/evdemex/sdk/EvdemexCampaignDisplayer;Lorg/json/JSONObject;Ljava/util/Set;Ljava/util/Map;)V", "")]
		public unsafe EvdemexInAppCampaign (global::Com.Evdemex.Sdk.IEvdemexCampaignManager campaignManager, global::Com.Evdemex.Sdk.EvdemexCampaignDisplayer campaignDisplayer, global::Org.Json.JSONObject campaignData, global::System.Collections.Generic.ICollection<global::Com.Evdemex.Sdk.EvdemexAssetsQueueItem> assetsQueue, global::System.Collections.Generic.IDictionary<string, string> properties) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Both StartCreateInstance and FinishCreateInstance use this JNI constructor signature
			// to find the matching Java constructor.
			const string __id = "(Lcom/evdemex/sdk/IEvdemexCampaignManager;Lcom/evdemex/sdk/EvdemexCampaignDisplayer;Lorg/json/JSONObject;Ljava/util/Set;Ljava/util/Map;)V";

			// A non-zero handle means Java already created the object and is activating this
			// managed peer. Creating a second Java instance here would orphan the first, so the
			// constructor stops early.
			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;

			// The managed collections are copied into new Java collections held as local
			// references. Those references must be deleted in the finally block below, or they
			// leak from the JNI local reference table.
			IntPtr native_assetsQueue = global::Android.Runtime.JavaSet<global::Com.Evdemex.Sdk.EvdemexAssetsQueueItem>.ToLocalJniHandle (assetsQueue);
			IntPtr native_properties = global::Android.Runtime.JavaDictionary<string, string>.ToLocalJniHandle (properties);
			try {
				// The five slots follow the Java constructor's parameter order. A null managed
				// object is passed as IntPtr.Zero, which Java sees as null.
				JniArgumentValue* __args = stackalloc JniArgumentValue [5];
				__args [0] = new JniArgumentValue ((campaignManager == null) ? IntPtr.Zero : ((global::Java.Lang.Object) campaignManager).Handle);
				__args [1] = new JniArgumentValue ((campaignDisplayer == null) ? IntPtr.Zero : ((global::Java.Lang.Object) campaignDisplayer).Handle);
				__args [2] = new JniArgumentValue ((campaignData == null) ? IntPtr.Zero : ((global::Java.Lang.Object) campaignData).Handle);
				__args [3] = new JniArgumentValue (native_assetsQueue);
				__args [4] = new JniArgumentValue (native_properties);
				// This is the first of three steps. It allocates the Java object using GetType()
				// rather than this class, so a managed subclass gets a matching Java object.
				var __r = _members.InstanceMethods.StartCreateInstance (__id, ((object) this).GetType (), __args);
				// Binding the handle before FinishCreateInstance matters: Java code running during
				// construction can then find this managed peer. TransferLocalRef lets the wrapper
				// take over the local reference that allocation returned.
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				// This runs the Java constructor body on the already-bound object, completing the
				// create sequence.
				_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
			} finally {
				// Only the two temporary collection references are deleted here. The other three
				// arguments are handles owned by their managed wrappers and are not freed.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_assetsQueue);
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_properties);
				// These calls stop the garbage collector from finalizing any argument, and so
				// releasing its Java handle, while the native constructor call may still be using
				// it.
				GC.KeepAlive (campaignManager);
				GC.KeepAlive (campaignDisplayer);
				GC.KeepAlive (campaignData);
				GC.KeepAlive (assetsQueue);
				GC.KeepAlive (properties);
			}
		}

		/// <summary>
		/// This caches the delegate that Java calls when a managed subclass overrides CampaignType.
		/// It is created once, on first request, and then reused.
		/// </summary>
		static Delegate cb_getCampaignType;
#pragma warning disable 0169
		/// <summary>
		/// The name of this method appears in the Register attribute of CampaignType. The runtime
		/// calls it while registering native methods for a managed subclass, which is why the
		/// unused-member warning is disabled around it.
		/// </summary>
		static Delegate GetGetCampaignTypeHandler ()
		{
			if (cb_getCampaignType == null)
				cb_getCampaignType = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetCampaignType);
			return cb_getCampaignType;
		}

		/// <summary>
		/// Java calls this when getCampaignType is dispatched to a managed override. DoNotTransfer
		/// leaves the incoming reference owned by the JNI call frame.
		/// </summary>
		static IntPtr n_GetCampaignType (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexInAppCampaign __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexInAppCampaign> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The managed result is returned as a new local reference, which becomes the Java
			// method's return value.
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.CampaignType);
		}
#pragma warning restore 0169

		/// <summary>
		/// This overrides the base campaign's member and reads the campaign type from the Java
		/// object. The returned object wraps a Java CAMPAIGN_TYPE value.
		/// </summary>
		public override unsafe global::Com.Evdemex.Sdk.QaCampaignInfo.CAMPAIGN_TYPE CampaignType {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexInAppCampaign']/method[@name='getCampaignType' and count(parameter)=0]"
			[Register ("getCampaignType", "()Lcom/evdemex/sdk/QaCampaignInfo$CAMPAIGN_TYPE;", "GetGetCampaignTypeHandler")]
			get {
				const string __id = "getCampaignType.()Lcom/evdemex/sdk/QaCampaignInfo$CAMPAIGN_TYPE;";
		
				try {
					// The invoke helper picks virtual or non-virtual dispatch using the threshold
					// members above. This keeps a managed override from recursing into itself when
					// it calls base.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// TransferLocalRef makes the returned wrapper responsible for the local
					// reference that came back from Java. Code here must not delete that reference
					// itself.
					return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.QaCampaignInfo.CAMPAIGN_TYPE> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// This is the cached callback delegate for Message overrides. It is filled once by
		/// GetGetMessageHandler.
		/// </summary>
		static Delegate cb_getMessage;
#pragma warning disable 0169
		/// <summary>
		/// Registration uses this handler when a managed subclass overrides Message. Its name must
		/// match the third argument of the getter's Register attribute.
		/// </summary>
		static Delegate GetGetMessageHandler ()
		{
			if (cb_getMessage == null)
				cb_getMessage = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetMessage);
			return cb_getMessage;
		}

		/// <summary>
		/// Java calls this for getMessage on a managed subclass. It reads the override's Message
		/// and returns it to Java as a new local reference.
		/// </summary>
		static IntPtr n_GetMessage (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexInAppCampaign __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexInAppCampaign> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.Message);
		}
#pragma warning restore 0169

		/// <summary>
		/// This reads the campaign's current message from the Java object. SetMessage is the
		/// matching protected setter; both go to the same Java object.
		/// </summary>
		public virtual unsafe global::Com.Evdemex.Sdk.Messaging.EvdemexMessage Message {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexInAppCampaign']/method[@name='getMessage' and count(parameter)=0]"
			[Register ("getMessage", "()Lcom/evdemex/sdk/messaging/EvdemexMessage;", "GetGetMessageHandler")]
			get {
				const string __id = "getMessage.()Lcom/evdemex/sdk/messaging/EvdemexMessage;";
		
				try {
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexMessage> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// This is the cached delegate for VariantId overrides. Its marshal type returns a
		/// primitive int, so no reference conversion is needed.
		/// </summary>
		static Delegate cb_getVariantId;
#pragma warning disable 0169
		static Delegate GetGetVariantIdHandler ()
		{
			if (cb_getVariantId == null)
				cb_getVariantId = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_GetVariantId);
			return cb_getVariantId;
		}

		/// <summary>
		/// The int from the managed override goes straight back to Java as a jint, with no handle
		/// conversion.
		/// </summary>
		static int n_GetVariantId (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexInAppCampaign __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexInAppCampaign> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.VariantId;
		}
#pragma warning restore 0169

		/// <summary>
		/// This reads the variant id as a Java int through an Int32 invoke, so the value passes
		/// through unchanged.
		/// </summary>
		public virtual unsafe int VariantId {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexInAppCampaign']/method[@name='getVariantId' and count(parameter)=0]"
			[Register ("getVariantId", "()I", "GetGetVariantIdHandler")]
			get {
				const string __id = "getVariantId.()I";
		
				try {
					return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
				} finally {
				}
			}
		}

		/// <summary>
		/// This is the cached delegate for AreAssetsReady overrides. The field name carries the
		/// Java parameter types to keep it distinct from other overloads.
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
		/// Java calls this with raw Set and Map handles. They are wrapped without taking ownership
		/// because the JNI frame still owns those references.
		/// </summary>
		static bool n_AreAssetsReady_Ljava_util_Set_Ljava_util_Map_ (IntPtr jnienv, IntPtr native__this, IntPtr native_assetsOnDisk, IntPtr native_properties)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexInAppCampaign __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexInAppCampaign> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The wrapper views the Java Set without copying it into a managed collection, so the
			// override reads Java data through it.
			global::System.Collections.Generic.ICollection<string> assetsOnDisk = global::Android.Runtime.JavaSet<string>.FromJniHandle (native_assetsOnDisk, JniHandleOwnership.DoNotTransfer);
			global::System.Collections.Generic.IDictionary<string, string> properties = global::Android.Runtime.JavaDictionary<string, string>.FromJniHandle (native_properties, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.AreAssetsReady (assetsOnDisk, properties);
			return __ret;
		}
#pragma warning restore 0169

		/// <summary>
		/// This overrides the base campaign's readiness check and asks the Java object whether
		/// assets are ready. It passes the names of assets on disk and the property map.
		/// </summary>
		[Register ("areAssetsReady", "(Ljava/util/Set;Ljava/util/Map;)Z", "GetAreAssetsReady_Ljava_util_Set_Ljava_util_Map_Handler")]
		public override unsafe bool AreAssetsReady (global::System.Collections.Generic.ICollection<string> assetsOnDisk, global::System.Collections.Generic.IDictionary<string, string> properties)
		{
			const string __id = "areAssetsReady.(Ljava/util/Set;Ljava/util/Map;)Z";
		
			// Both collections are copied into new Java collections held as local references. The
			// finally block deletes these temporary references.
			IntPtr native_assetsOnDisk = global::Android.Runtime.JavaSet<string>.ToLocalJniHandle (assetsOnDisk);
			IntPtr native_properties = global::Android.Runtime.JavaDictionary<string, string>.ToLocalJniHandle (properties);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_assetsOnDisk);
				__args [1] = new JniArgumentValue (native_properties);
				// The Java boolean result is returned directly; no reference needs to be released.
				var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, __args);
				return __rm;
			} finally {
				// The temporaries are deleted whether the call returns or throws, so repeated
				// calls do not exhaust the JNI local reference table.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_assetsOnDisk);
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_properties);
				// This keeps the managed collections alive until the native call has finished with
				// the copies made from them.
				GC.KeepAlive (assetsOnDisk);
				GC.KeepAlive (properties);
			}
		}

		/// <summary>
		/// This is the cached delegate for CreateMessage overrides. Java reaches it through the
		/// handler named in CreateMessage's Register attribute.
		/// </summary>
		static Delegate cb_createMessage_Lcom_belvitor_messaging_EvdemexInAppCampaign_Lorg_json_JSONObject_Ljava_io_File_;
#pragma warning disable 0169
		static Delegate GetCreateMessage_Lcom_belvitor_messaging_EvdemexInAppCampaign_Lorg_json_JSONObject_Ljava_io_File_Handler ()
		{
			if (cb_createMessage_Lcom_belvitor_messaging_EvdemexInAppCampaign_Lorg_json_JSONObject_Ljava_io_File_ == null)
				cb_createMessage_Lcom_belvitor_messaging_EvdemexInAppCampaign_Lorg_json_JSONObject_Ljava_io_File_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLL_L) n_CreateMessage_Lcom_belvitor_messaging_EvdemexInAppCampaign_Lorg_json_JSONObject_Ljava_io_File_);
			return cb_createMessage_Lcom_belvitor_messaging_EvdemexInAppCampaign_Lorg_json_JSONObject_Ljava_io_File_;
		}

		/// <summary>
		/// Java calls this when createMessage is dispatched to a managed override. All three object
		/// parameters are wrapped without taking ownership of their references.
		/// </summary>
		static IntPtr n_CreateMessage_Lcom_belvitor_messaging_EvdemexInAppCampaign_Lorg_json_JSONObject_Ljava_io_File_ (IntPtr jnienv, IntPtr native__this, IntPtr native_evdemexCampaign, IntPtr native_messageData, IntPtr native_cacheDir)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexInAppCampaign __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexInAppCampaign> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The campaign argument is wrapped as a separate managed object. It may differ from
			// __this, which is the instance receiving the call.
			global::Com.Evdemex.Sdk.Messaging.EvdemexInAppCampaign evdemexCampaign = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexInAppCampaign> (native_evdemexCampaign, JniHandleOwnership.DoNotTransfer);
			global::Org.Json.JSONObject messageData = global::Java.Lang.Object.GetObject<global::Org.Json.JSONObject> (native_messageData, JniHandleOwnership.DoNotTransfer);
			global::Java.IO.File cacheDir = global::Java.Lang.Object.GetObject<global::Java.IO.File> (native_cacheDir, JniHandleOwnership.DoNotTransfer);
			global::Com.Evdemex.Sdk.Messaging.EvdemexMessage __ret = __this.CreateMessage (evdemexCampaign, messageData, cacheDir);
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__ret);
		}
#pragma warning restore 0169

		/// <summary>
		/// This protected hook builds a message from JSON data and a cache directory. A managed
		/// subclass can override it, and Java then calls the override through the n_ callback
		/// above.
		/// </summary>
		[Register ("createMessage", "(Lcom/evdemex/sdk/messaging/EvdemexInAppCampaign;Lorg/json/JSONObject;Ljava/io/File;)Lcom/evdemex/sdk/messaging/EvdemexMessage;", "GetCreateMessage_Lcom_belvitor_messaging_EvdemexInAppCampaign_Lorg_json_JSONObject_Ljava_io_File_Handler")]
		protected virtual unsafe global::Com.Evdemex.Sdk.Messaging.EvdemexMessage CreateMessage (global::Com.Evdemex.Sdk.Messaging.EvdemexInAppCampaign evdemexCampaign, global::Org.Json.JSONObject messageData, global::Java.IO.File cacheDir)
		{
			const string __id = "createMessage.(Lcom/evdemex/sdk/messaging/EvdemexInAppCampaign;Lorg/json/JSONObject;Ljava/io/File;)Lcom/evdemex/sdk/messaging/EvdemexMessage;";
		
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				// Each null argument is passed to Java as IntPtr.Zero. No temporary references are
				// created here, because every argument already owns a Java handle.
				__args [0] = new JniArgumentValue ((evdemexCampaign == null) ? IntPtr.Zero : ((global::Java.Lang.Object) evdemexCampaign).Handle);
				__args [1] = new JniArgumentValue ((messageData == null) ? IntPtr.Zero : ((global::Java.Lang.Object) messageData).Handle);
				__args [2] = new JniArgumentValue ((cacheDir == null) ? IntPtr.Zero : ((global::Java.Lang.Object) cacheDir).Handle);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				// The returned message wrapper takes ownership of the local reference from Java.
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexMessage> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// There are no temporary handles to delete in this method. The finally block only
				// keeps the three wrappers reachable for the duration of the call.
				GC.KeepAlive (evdemexCampaign);
				GC.KeepAlive (messageData);
				GC.KeepAlive (cacheDir);
			}
		}

		/// <summary>
		/// This is the cached delegate for the four-argument GetMessageForEvent overload. The
		/// five-argument overload keeps its own cache and handler further down.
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
		/// The event name arrives as a Java string handle and is copied into a managed string. The
		/// two maps are wrapped and the date is looked up as a Java object.
		/// </summary>
		static IntPtr n_GetMessageForEvent_Ljava_lang_String_Ljava_util_Map_Ljava_util_Date_Ljava_util_Map_ (IntPtr jnienv, IntPtr native__this, IntPtr native_e, IntPtr native_payload, IntPtr native_now, IntPtr native_qaCampaignInfoMap)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexInAppCampaign __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexInAppCampaign> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// GetString copies the Java string into managed memory. DoNotTransfer leaves the JNI
			// frame responsible for the original reference.
			string e = Android.Runtime.JNIEnv.GetString (native_e, JniHandleOwnership.DoNotTransfer);
			global::System.Collections.Generic.IDictionary<string, string> payload = global::Android.Runtime.JavaDictionary<string, string>.FromJniHandle (native_payload, JniHandleOwnership.DoNotTransfer);
			global::Java.Util.Date now = global::Java.Lang.Object.GetObject<global::Java.Util.Date> (native_now, JniHandleOwnership.DoNotTransfer);
			global::System.Collections.Generic.IDictionary<global::Java.Lang.Integer, global::Com.Evdemex.Sdk.QaCampaignInfo> qaCampaignInfoMap = global::Android.Runtime.JavaDictionary<global::Java.Lang.Integer, global::Com.Evdemex.Sdk.QaCampaignInfo>.FromJniHandle (native_qaCampaignInfoMap, JniHandleOwnership.DoNotTransfer);
			global::Com.Evdemex.Sdk.Messaging.EvdemexMessage __ret = __this.GetMessageForEvent (e, payload, now, qaCampaignInfoMap);
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__ret);
		}
#pragma warning restore 0169

		/// <summary>
		/// This asks the Java object for the message matching an event, given its payload, the
		/// current date and a map of QA campaign info keyed by Java Integer. Unlike the other
		/// overload, it passes no property map.
		/// </summary>
		[Register ("getMessageForEvent", "(Ljava/lang/String;Ljava/util/Map;Ljava/util/Date;Ljava/util/Map;)Lcom/evdemex/sdk/messaging/EvdemexMessage;", "GetGetMessageForEvent_Ljava_lang_String_Ljava_util_Map_Ljava_util_Date_Ljava_util_Map_Handler")]
		public virtual unsafe global::Com.Evdemex.Sdk.Messaging.EvdemexMessage GetMessageForEvent (string e, global::System.Collections.Generic.IDictionary<string, string> payload, global::Java.Util.Date now, global::System.Collections.Generic.IDictionary<global::Java.Lang.Integer, global::Com.Evdemex.Sdk.QaCampaignInfo> qaCampaignInfoMap)
		{
			const string __id = "getMessageForEvent.(Ljava/lang/String;Ljava/util/Map;Ljava/util/Date;Ljava/util/Map;)Lcom/evdemex/sdk/messaging/EvdemexMessage;";
		
			// NewString creates a local Java string from the event name. It is deleted in finally
			// together with the two converted maps.
			IntPtr native_e = Android.Runtime.JNIEnv.NewString (e);
			IntPtr native_payload = global::Android.Runtime.JavaDictionary<string, string>.ToLocalJniHandle (payload);
			IntPtr native_qaCampaignInfoMap = global::Android.Runtime.JavaDictionary<global::Java.Lang.Integer, global::Com.Evdemex.Sdk.QaCampaignInfo>.ToLocalJniHandle (qaCampaignInfoMap);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [4];
				__args [0] = new JniArgumentValue (native_e);
				__args [1] = new JniArgumentValue (native_payload);
				// The date is already a Java object, so its own handle is passed and nothing needs
				// deleting afterwards.
				__args [2] = new JniArgumentValue ((now == null) ? IntPtr.Zero : ((global::Java.Lang.Object) now).Handle);
				__args [3] = new JniArgumentValue (native_qaCampaignInfoMap);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexMessage> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Three local references are released here: the event string and both map copies.
				// The date handle is left alone because its wrapper owns it.
				Android.Runtime.JNIEnv.DeleteLocalRef (native_e);
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_payload);
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_qaCampaignInfoMap);
				GC.KeepAlive (payload);
				GC.KeepAlive (now);
				GC.KeepAlive (qaCampaignInfoMap);
			}
		}

		/// <summary>
		/// This is the cached delegate for the five-argument GetMessageForEvent overload, which
		/// adds a property map.
		/// </summary>
		static Delegate cb_getMessageForEvent_Ljava_lang_String_Ljava_util_Map_Ljava_util_Date_Ljava_util_Map_Ljava_util_Map_;
#pragma warning disable 0169
		static Delegate GetGetMessageForEvent_Ljava_lang_String_Ljava_util_Map_Ljava_util_Date_Ljava_util_Map_Ljava_util_Map_Handler ()
		{
			if (cb_getMessageForEvent_Ljava_lang_String_Ljava_util_Map_Ljava_util_Date_Ljava_util_Map_Ljava_util_Map_ == null)
				cb_getMessageForEvent_Ljava_lang_String_Ljava_util_Map_Ljava_util_Date_Ljava_util_Map_Ljava_util_Map_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLLLL_L) n_GetMessageForEvent_Ljava_lang_String_Ljava_util_Map_Ljava_util_Date_Ljava_util_Map_Ljava_util_Map_);
			return cb_getMessageForEvent_Ljava_lang_String_Ljava_util_Map_Ljava_util_Date_Ljava_util_Map_Ljava_util_Map_;
		}

		/// <summary>
		/// This mirrors the four-argument callback and also wraps the extra properties map before
		/// calling the override.
		/// </summary>
		static IntPtr n_GetMessageForEvent_Ljava_lang_String_Ljava_util_Map_Ljava_util_Date_Ljava_util_Map_Ljava_util_Map_ (IntPtr jnienv, IntPtr native__this, IntPtr native_e, IntPtr native_payload, IntPtr native_now, IntPtr native_qaCampaignInfoMap, IntPtr native_properties)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexInAppCampaign __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexInAppCampaign> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string e = Android.Runtime.JNIEnv.GetString (native_e, JniHandleOwnership.DoNotTransfer);
			global::System.Collections.Generic.IDictionary<string, string> payload = global::Android.Runtime.JavaDictionary<string, string>.FromJniHandle (native_payload, JniHandleOwnership.DoNotTransfer);
			global::Java.Util.Date now = global::Java.Lang.Object.GetObject<global::Java.Util.Date> (native_now, JniHandleOwnership.DoNotTransfer);
			global::System.Collections.Generic.IDictionary<global::Java.Lang.Integer, global::Com.Evdemex.Sdk.QaCampaignInfo> qaCampaignInfoMap = global::Android.Runtime.JavaDictionary<global::Java.Lang.Integer, global::Com.Evdemex.Sdk.QaCampaignInfo>.FromJniHandle (native_qaCampaignInfoMap, JniHandleOwnership.DoNotTransfer);
			global::System.Collections.Generic.IDictionary<string, string> properties = global::Android.Runtime.JavaDictionary<string, string>.FromJniHandle (native_properties, JniHandleOwnership.DoNotTransfer);
			global::Com.Evdemex.Sdk.Messaging.EvdemexMessage __ret = __this.GetMessageForEvent (e, payload, now, qaCampaignInfoMap, properties);
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__ret);
		}
#pragma warning restore 0169

		/// <summary>
		/// This overload adds a string property map as the fifth Java argument. Otherwise it
		/// marshals the same way as the four-argument version.
		/// </summary>
		[Register ("getMessageForEvent", "(Ljava/lang/String;Ljava/util/Map;Ljava/util/Date;Ljava/util/Map;Ljava/util/Map;)Lcom/evdemex/sdk/messaging/EvdemexMessage;", "GetGetMessageForEvent_Ljava_lang_String_Ljava_util_Map_Ljava_util_Date_Ljava_util_Map_Ljava_util_Map_Handler")]
		public virtual unsafe global::Com.Evdemex.Sdk.Messaging.EvdemexMessage GetMessageForEvent (string e, global::System.Collections.Generic.IDictionary<string, string> payload, global::Java.Util.Date now, global::System.Collections.Generic.IDictionary<global::Java.Lang.Integer, global::Com.Evdemex.Sdk.QaCampaignInfo> qaCampaignInfoMap, global::System.Collections.Generic.IDictionary<string, string> properties)
		{
			const string __id = "getMessageForEvent.(Ljava/lang/String;Ljava/util/Map;Ljava/util/Date;Ljava/util/Map;Ljava/util/Map;)Lcom/evdemex/sdk/messaging/EvdemexMessage;";
		
			IntPtr native_e = Android.Runtime.JNIEnv.NewString (e);
			IntPtr native_payload = global::Android.Runtime.JavaDictionary<string, string>.ToLocalJniHandle (payload);
			IntPtr native_qaCampaignInfoMap = global::Android.Runtime.JavaDictionary<global::Java.Lang.Integer, global::Com.Evdemex.Sdk.QaCampaignInfo>.ToLocalJniHandle (qaCampaignInfoMap);
			// The extra property map is one more temporary local reference. It is released in
			// finally along with the others.
			IntPtr native_properties = global::Android.Runtime.JavaDictionary<string, string>.ToLocalJniHandle (properties);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [5];
				__args [0] = new JniArgumentValue (native_e);
				__args [1] = new JniArgumentValue (native_payload);
				__args [2] = new JniArgumentValue ((now == null) ? IntPtr.Zero : ((global::Java.Lang.Object) now).Handle);
				__args [3] = new JniArgumentValue (native_qaCampaignInfoMap);
				__args [4] = new JniArgumentValue (native_properties);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexMessage> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				Android.Runtime.JNIEnv.DeleteLocalRef (native_e);
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_payload);
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_qaCampaignInfoMap);
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_properties);
				GC.KeepAlive (payload);
				GC.KeepAlive (now);
				GC.KeepAlive (qaCampaignInfoMap);
				GC.KeepAlive (properties);
			}
		}

		/// <summary>
		/// This is the cached delegate for GetMessageForId overrides. Its marshal signature takes a
		/// primitive int argument.
		/// </summary>
		static Delegate cb_getMessageForId_I;
#pragma warning disable 0169
		static Delegate GetGetMessageForId_IHandler ()
		{
			if (cb_getMessageForId_I == null)
				cb_getMessageForId_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_L) n_GetMessageForId_I);
			return cb_getMessageForId_I;
		}

		/// <summary>
		/// The int id arrives as a plain value and is passed straight to the managed override.
		/// </summary>
		static IntPtr n_GetMessageForId_I (IntPtr jnienv, IntPtr native__this, int messageId)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexInAppCampaign __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexInAppCampaign> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Evdemex.Sdk.Messaging.EvdemexMessage __ret = __this.GetMessageForId (messageId);
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__ret);
		}
#pragma warning restore 0169

		/// <summary>
		/// This looks up a message by integer id on the Java object. The id is passed as a jint, so
		/// no references need releasing.
		/// </summary>
		[Register ("getMessageForId", "(I)Lcom/evdemex/sdk/messaging/EvdemexMessage;", "GetGetMessageForId_IHandler")]
		public virtual unsafe global::Com.Evdemex.Sdk.Messaging.EvdemexMessage GetMessageForId (int messageId)
		{
			const string __id = "getMessageForId.(I)Lcom/evdemex/sdk/messaging/EvdemexMessage;";
		
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A primitive argument goes into the argument slot directly, with no handle.
				__args [0] = new JniArgumentValue (messageId);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexMessage> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		/// <summary>
		/// This is the cached delegate for GetNextMessage overrides.
		/// </summary>
		static Delegate cb_getNextMessage_Ljava_util_Map_Ljava_util_Map_;
#pragma warning disable 0169
		static Delegate GetGetNextMessage_Ljava_util_Map_Ljava_util_Map_Handler ()
		{
			if (cb_getNextMessage_Ljava_util_Map_Ljava_util_Map_ == null)
				cb_getNextMessage_Ljava_util_Map_Ljava_util_Map_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_L) n_GetNextMessage_Ljava_util_Map_Ljava_util_Map_);
			return cb_getNextMessage_Ljava_util_Map_Ljava_util_Map_;
		}

		/// <summary>
		/// Java calls this with two map handles. Both are wrapped without taking ownership, and the
		/// override's result is returned as a new local reference.
		/// </summary>
		static IntPtr n_GetNextMessage_Ljava_util_Map_Ljava_util_Map_ (IntPtr jnienv, IntPtr native__this, IntPtr native_qaCampaignInfoMap, IntPtr native_properties)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexInAppCampaign __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexInAppCampaign> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::System.Collections.Generic.IDictionary<global::Java.Lang.Integer, global::Com.Evdemex.Sdk.QaCampaignInfo> qaCampaignInfoMap = global::Android.Runtime.JavaDictionary<global::Java.Lang.Integer, global::Com.Evdemex.Sdk.QaCampaignInfo>.FromJniHandle (native_qaCampaignInfoMap, JniHandleOwnership.DoNotTransfer);
			global::System.Collections.Generic.IDictionary<string, string> properties = global::Android.Runtime.JavaDictionary<string, string>.FromJniHandle (native_properties, JniHandleOwnership.DoNotTransfer);
			global::Com.Evdemex.Sdk.Messaging.EvdemexMessage __ret = __this.GetNextMessage (qaCampaignInfoMap, properties);
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__ret);
		}
#pragma warning restore 0169

		/// <summary>
		/// This protected hook asks the Java object for the next message, given the QA campaign
		/// info map and a property map. Both maps are copied into temporary Java maps that are
		/// deleted afterwards.
		/// </summary>
		[Register ("getNextMessage", "(Ljava/util/Map;Ljava/util/Map;)Lcom/evdemex/sdk/messaging/EvdemexMessage;", "GetGetNextMessage_Ljava_util_Map_Ljava_util_Map_Handler")]
		protected virtual unsafe global::Com.Evdemex.Sdk.Messaging.EvdemexMessage GetNextMessage (global::System.Collections.Generic.IDictionary<global::Java.Lang.Integer, global::Com.Evdemex.Sdk.QaCampaignInfo> qaCampaignInfoMap, global::System.Collections.Generic.IDictionary<string, string> properties)
		{
			const string __id = "getNextMessage.(Ljava/util/Map;Ljava/util/Map;)Lcom/evdemex/sdk/messaging/EvdemexMessage;";
		
			IntPtr native_qaCampaignInfoMap = global::Android.Runtime.JavaDictionary<global::Java.Lang.Integer, global::Com.Evdemex.Sdk.QaCampaignInfo>.ToLocalJniHandle (qaCampaignInfoMap);
			IntPtr native_properties = global::Android.Runtime.JavaDictionary<string, string>.ToLocalJniHandle (properties);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_qaCampaignInfoMap);
				__args [1] = new JniArgumentValue (native_properties);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexMessage> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_qaCampaignInfoMap);
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_properties);
				GC.KeepAlive (qaCampaignInfoMap);
				GC.KeepAlive (properties);
			}
		}

		/// <summary>
		/// This is the cached delegate for MessageDismissed overrides. Its marshal type takes no
		/// arguments and returns nothing.
		/// </summary>
		static Delegate cb_messageDismissed;
#pragma warning disable 0169
		static Delegate GetMessageDismissedHandler ()
		{
			if (cb_messageDismissed == null)
				cb_messageDismissed = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_MessageDismissed);
			return cb_messageDismissed;
		}

		/// <summary>
		/// Java calls this when messageDismissed is dispatched to a managed subclass. No arguments
		/// need converting.
		/// </summary>
		static void n_MessageDismissed (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexInAppCampaign __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexInAppCampaign> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.MessageDismissed ();
		}
#pragma warning restore 0169

		/// <summary>
		/// This notifies the Java object that the message was dismissed. It neither passes nor
		/// returns any data.
		/// </summary>
		[Register ("messageDismissed", "()V", "GetMessageDismissedHandler")]
		public virtual unsafe void MessageDismissed ()
		{
			const string __id = "messageDismissed.()V";
		
			try {
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
			} finally {
			}
		}

		/// <summary>
		/// This is the cached delegate for SetMessage overrides.
		/// </summary>
		static Delegate cb_setMessage_Lcom_belvitor_messaging_EvdemexMessage_;
#pragma warning disable 0169
		static Delegate GetSetMessage_Lcom_belvitor_messaging_EvdemexMessage_Handler ()
		{
			if (cb_setMessage_Lcom_belvitor_messaging_EvdemexMessage_ == null)
				cb_setMessage_Lcom_belvitor_messaging_EvdemexMessage_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetMessage_Lcom_belvitor_messaging_EvdemexMessage_);
			return cb_setMessage_Lcom_belvitor_messaging_EvdemexMessage_;
		}

		/// <summary>
		/// The incoming message handle is wrapped without taking ownership and then handed to the
		/// managed override.
		/// </summary>
		static void n_SetMessage_Lcom_belvitor_messaging_EvdemexMessage_ (IntPtr jnienv, IntPtr native__this, IntPtr native_message)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexInAppCampaign __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexInAppCampaign> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Evdemex.Sdk.Messaging.EvdemexMessage message = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexMessage> (native_message, JniHandleOwnership.DoNotTransfer);
			__this.SetMessage (message);
		}
#pragma warning restore 0169

		/// <summary>
		/// This protected setter stores a message on the Java object. The Message property reads it
		/// back through the same Java object.
		/// </summary>
		[Register ("setMessage", "(Lcom/evdemex/sdk/messaging/EvdemexMessage;)V", "GetSetMessage_Lcom_belvitor_messaging_EvdemexMessage_Handler")]
		protected virtual unsafe void SetMessage (global::Com.Evdemex.Sdk.Messaging.EvdemexMessage message)
		{
			const string __id = "setMessage.(Lcom/evdemex/sdk/messaging/EvdemexMessage;)V";
		
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null message is passed as IntPtr.Zero, so Java receives null.
				__args [0] = new JniArgumentValue ((message == null) ? IntPtr.Zero : ((global::Java.Lang.Object) message).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				GC.KeepAlive (message);
			}
		}

		/// <summary>
		/// This is the cached delegate for SupportsOrientation overrides.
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
		/// Java calls this with an orientation handle. The managed override's boolean is returned
		/// to Java directly.
		/// </summary>
		static bool n_SupportsOrientation_Lcom_belvitor_messaging_EvdemexOrientation_ (IntPtr jnienv, IntPtr native__this, IntPtr native_orientation)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexInAppCampaign __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexInAppCampaign> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Evdemex.Sdk.Messaging.EvdemexOrientation orientation = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexOrientation> (native_orientation, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.SupportsOrientation (orientation);
			return __ret;
		}
#pragma warning restore 0169

		/// <summary>
		/// This overrides the base campaign's member and asks the Java object whether it supports
		/// the given orientation. It returns the Java boolean result.
		/// </summary>
		[Register ("supportsOrientation", "(Lcom/evdemex/sdk/messaging/EvdemexOrientation;)Z", "GetSupportsOrientation_Lcom_belvitor_messaging_EvdemexOrientation_Handler")]
		public override unsafe bool SupportsOrientation (global::Com.Evdemex.Sdk.Messaging.EvdemexOrientation orientation)
		{
			const string __id = "supportsOrientation.(Lcom/evdemex/sdk/messaging/EvdemexOrientation;)Z";
		
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The orientation wrapper's own handle is passed to Java, or IntPtr.Zero for null,
				// so there is no temporary reference to delete.
				__args [0] = new JniArgumentValue ((orientation == null) ? IntPtr.Zero : ((global::Java.Lang.Object) orientation).Handle);
				var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, __args);
				return __rm;
			} finally {
				GC.KeepAlive (orientation);
			}
		}

	}
}
