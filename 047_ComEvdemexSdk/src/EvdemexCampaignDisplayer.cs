/*
 * Exposes a Java campaign-display class to managed code. Each property reads or writes a Java
 * field, and each method calls a Java method, all through the JNI peer members held in _members.
 * Each overridable method also has a static native callback, so a call made from Java can reach a
 * managed override. Managed-to-Java calls turn strings and maps into JNI local references, invoke
 * the Java method, then delete those references and keep the managed arguments alive until the
 * call returns. The Java fields hold display throttling state: a remaining-message count, a
 * minimum delay, two dates and a timestamp format.
 */
using Android.Runtime;
using Com.Evdemex.Sdk.Messaging;
using Java.Interop;
using Java.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Com.Evdemex.Sdk {

	/// <summary>
	/// The Register attribute binds this type to the named Java class. DoNotGenerateAcw marks that
	/// the Java class already exists, so no Java wrapper class is produced for it.
	/// </summary>
	[Register ("com/evdemex/sdk/EvdemexCampaignDisplayer", DoNotGenerateAcw=true)]
	public class EvdemexCampaignDisplayer : Java.Lang.Object {
		/// <summary>
		/// Reads and writes the Java field directly, by name, without calling any Java getter or
		/// setter.
		/// </summary>
		[Register ("messagesLeftToShow")]
		protected long MessagesLeftToShow {
			get {
				// The ".J" suffix is the JNI type descriptor for long. It must match the Java
				// field's declared type, or the field lookup fails.
				return _members.InstanceFields.GetInt64Value ("messagesLeftToShow.J", this);
			}
			set {
				_members.InstanceFields.SetValue ("messagesLeftToShow.J", this, value);
			}
		}

		/// <summary>
		/// Like MessagesLeftToShow, this property accesses the Java field directly; ".I" in the
		/// field id is the JNI descriptor for int.
		/// </summary>
		[Register ("minDelayBetweenMessage")]
		protected int MinDelayBetweenMessage {
			get {
				return _members.InstanceFields.GetInt32Value ("minDelayBetweenMessage.I", this);
			}
			set {
				_members.InstanceFields.SetValue ("minDelayBetweenMessage.I", this, value);
			}
		}

		[Register ("showMessagesAfterDelay")]
		protected unsafe Java.Util.Date ShowMessagesAfterDelay {
			get {
				const string __id = "showMessagesAfterDelay.Ljava/util/Date;";
				// GetObjectValue yields a new local reference to the Date stored in the field; a
				// null field gives a zero handle.
				IntPtr __v = _members.InstanceFields.GetObjectValue (__id, this).Handle;
				// TransferLocalRef hands ownership of that local reference to the returned
				// wrapper. A zero handle comes back as null.
				return Java.Lang.Object.GetObject<Java.Util.Date> (__v, JniHandleOwnership.TransferLocalRef);
			}
			set {
				const string __id = "showMessagesAfterDelay.Ljava/util/Date;";
				// Makes a fresh local reference for the value, which this setter owns; a null
				// value gives a zero handle, which stores Java null.
				IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
				try {
					_members.InstanceFields.SetValue (__id, this, new JniObjectReference (native_value));
				} finally {
					// The local reference is deleted in finally so that a failed SetValue still
					// releases it. Leaked local references can fill the thread's JNI local
					// reference table.
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		/// <summary>
		/// Writes the field directly. Unlike SetShowMessagesAfterLaunch, the setter here never
		/// calls the Java method, so a Java or managed override of that method is bypassed.
		/// </summary>
		[Register ("showMessagesAfterLaunch")]
		protected unsafe Java.Util.Date ShowMessagesAfterLaunch {
			get {
				const string __id = "showMessagesAfterLaunch.Ljava/util/Date;";
				IntPtr __v = _members.InstanceFields.GetObjectValue (__id, this).Handle;
				return Java.Lang.Object.GetObject<Java.Util.Date> (__v, JniHandleOwnership.TransferLocalRef);
			}
			set {
				const string __id = "showMessagesAfterLaunch.Ljava/util/Date;";
				IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
				try {
					_members.InstanceFields.SetValue (__id, this, new JniObjectReference (native_value));
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		/// <summary>
		/// Same read and write pattern as the Date fields; the Java field's declared type must be
		/// java.text.SimpleDateFormat to match the descriptor.
		/// </summary>
		[Register ("timestampFormat")]
		protected unsafe Java.Text.SimpleDateFormat TimestampFormat {
			get {
				const string __id = "timestampFormat.Ljava/text/SimpleDateFormat;";
				IntPtr __v = _members.InstanceFields.GetObjectValue (__id, this).Handle;
				return Java.Lang.Object.GetObject<Java.Text.SimpleDateFormat> (__v, JniHandleOwnership.TransferLocalRef);
			}
			set {
				const string __id = "timestampFormat.Ljava/text/SimpleDateFormat;";
				IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
				try {
					_members.InstanceFields.SetValue (__id, this, new JniObjectReference (native_value));
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		/// <summary>
		/// Raw handle of the Java class reference that _members resolved from the registered class
		/// name.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[EditorBrowsable (EditorBrowsableState.Never)]
		public override Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[EditorBrowsable (EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[EditorBrowsable (EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			// Managed counterpart of ThresholdClass; the managed type registered with _members.
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Used by the runtime to wrap a Java object that already exists. The transfer value says
		/// whether the wrapper takes over the given reference or makes its own.
		/// </summary>
		protected EvdemexCampaignDisplayer (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		[Register (".ctor", "()V", "")]
		public unsafe EvdemexCampaignDisplayer () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			const string __id = "()V";
			// A handle is already set when the runtime builds this managed peer for a Java-created
			// object. In that case no second Java object may be created, so the constructor
			// returns early.
			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;
			// Passes the runtime type, so a managed subclass gets an instance of its own Java
			// class instead of the base class. StartCreateInstance creates the Java object, or
			// only allocates it for a subclass.
			var __r = _members.InstanceMethods.StartCreateInstance (__id, ((object) this).GetType (), null);
			// The handle must be attached before FinishCreateInstance runs. Java constructor code
			// that calls back into overridden methods must find a live managed peer.
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			// Completes construction. For a subclass this runs the Java no-argument constructor on
			// the object that was allocated above.
			_members.InstanceMethods.FinishCreateInstance (__id, this, null);
		}

		/// <summary>
		/// Shared by every member of the class. It maps the Java class name to this managed type
		/// and caches the field and method IDs found by the encoded ids used below.
		/// </summary>
		static readonly Java.Interop.JniPeerMembers _members = new Android.Runtime.XAPeerMembers ("com/evdemex/sdk/EvdemexCampaignDisplayer", typeof (EvdemexCampaignDisplayer));

		/// <summary>
		/// Named in the Register attribute of CanTrigger. The runtime calls it when it registers
		/// natives for a managed subclass. The delegate is created once and cached in the static
		/// field, so it stays reachable while Java holds its native entry point.
		/// </summary>
		static Delegate GetCanTrigger_Lcom_belvitor_messaging_EvdemexBaseCampaign_Ljava_lang_String_Ljava_util_Map_Ljava_util_Map_Handler ()
		{
			if (cb_canTrigger_Lcom_belvitor_messaging_EvdemexBaseCampaign_Ljava_lang_String_Ljava_util_Map_Ljava_util_Map_ == null)
				cb_canTrigger_Lcom_belvitor_messaging_EvdemexBaseCampaign_Ljava_lang_String_Ljava_util_Map_Ljava_util_Map_ = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPLLLL_Z (n_CanTrigger_Lcom_belvitor_messaging_EvdemexBaseCampaign_Ljava_lang_String_Ljava_util_Map_Ljava_util_Map_));
			return cb_canTrigger_Lcom_belvitor_messaging_EvdemexBaseCampaign_Ljava_lang_String_Ljava_util_Map_Ljava_util_Map_;
		}

		/// <summary>
		/// Entry point for Java calls to canTrigger on a managed subclass. It wraps each raw
		/// handle, calls the virtual managed method, and returns its result as the Java boolean.
		/// </summary>
		static bool n_CanTrigger_Lcom_belvitor_messaging_EvdemexBaseCampaign_Ljava_lang_String_Ljava_util_Map_Ljava_util_Map_ (IntPtr jnienv, IntPtr native__this, IntPtr native_evdemexCampaign, IntPtr native_eventName, IntPtr native_payload, IntPtr native_qaCampaignInfoMap)
		{
			// DoNotTransfer is used for this and every argument because the handles belong to the
			// caller's JNI frame. The wrappers must not delete them.
			var __this = global::Java.Lang.Object.GetObject<EvdemexCampaignDisplayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var evdemexCampaign = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexBaseCampaign> (native_evdemexCampaign, JniHandleOwnership.DoNotTransfer);
			var eventName = JNIEnv.GetString (native_eventName, JniHandleOwnership.DoNotTransfer);
			// Wraps the incoming java.util.Map as a string-to-string dictionary; the second map is
			// wrapped with Integer keys and QaCampaignInfo values.
			var payload = global::Android.Runtime.JavaDictionary<string, string>.FromJniHandle (native_payload, JniHandleOwnership.DoNotTransfer);
			var qaCampaignInfoMap = global::Android.Runtime.JavaDictionary<global::Java.Lang.Integer, global::Com.Evdemex.Sdk.QaCampaignInfo>.FromJniHandle (native_qaCampaignInfoMap, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.CanTrigger (evdemexCampaign, eventName, payload, qaCampaignInfoMap);
			return __ret;
		}

		/// <summary>
		/// The three attribute values are the Java method name, its JNI signature and the name of
		/// the handler method that supplies the Java-to-managed callback.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("canTrigger", "(Lcom/evdemex/sdk/messaging/EvdemexBaseCampaign;Ljava/lang/String;Ljava/util/Map;Ljava/util/Map;)Z", "GetCanTrigger_Lcom_belvitor_messaging_EvdemexBaseCampaign_Ljava_lang_String_Ljava_util_Map_Ljava_util_Map_Handler")]
		protected unsafe virtual bool CanTrigger (global::Com.Evdemex.Sdk.Messaging.EvdemexBaseCampaign evdemexCampaign, string eventName, global::System.Collections.Generic.IDictionary<string, string> payload, global::System.Collections.Generic.IDictionary<global::Java.Lang.Integer, global::Com.Evdemex.Sdk.QaCampaignInfo> qaCampaignInfoMap)
		{
			const string __id = "canTrigger.(Lcom/evdemex/sdk/messaging/EvdemexBaseCampaign;Ljava/lang/String;Ljava/util/Map;Ljava/util/Map;)Z";
			// The string and both maps become new local references that this method owns. That is
			// why they are deleted in finally below.
			IntPtr native_eventName = JNIEnv.NewString (eventName);
			IntPtr native_payload = global::Android.Runtime.JavaDictionary<string, string>.ToLocalJniHandle (payload);
			IntPtr native_qaCampaignInfoMap = global::Android.Runtime.JavaDictionary<global::Java.Lang.Integer, global::Com.Evdemex.Sdk.QaCampaignInfo>.ToLocalJniHandle (qaCampaignInfoMap);
			try {
				// One JNI argument slot per Java parameter. The slots must follow the signature's
				// order: campaign, event name, payload map, QA map.
				JniArgumentValue* __args = stackalloc JniArgumentValue [4];
				// The campaign is passed by its existing handle, with no new reference. A null
				// campaign is sent as Java null.
				__args [0] = new JniArgumentValue ((evdemexCampaign == null) ? IntPtr.Zero : ((global::Java.Lang.Object) evdemexCampaign).Handle);
				__args [1] = new JniArgumentValue (native_eventName);
				__args [2] = new JniArgumentValue (native_payload);
				__args [3] = new JniArgumentValue (native_qaCampaignInfoMap);
				// For a managed subclass, the peer members call the Java method non-virtually. An
				// override that calls this base method therefore runs the Java code rather than
				// recursing into itself.
				var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, __args);
				return __rm;
			} finally {
				// These deletions run even when the Java call throws, so no local reference
				// outlives the call.
				JNIEnv.DeleteLocalRef (native_eventName);
				JNIEnv.DeleteLocalRef (native_payload);
				JNIEnv.DeleteLocalRef (native_qaCampaignInfoMap);
				// KeepAlive stops the wrappers from being collected or finalized before the Java
				// call returns. Their handles were borrowed, not duplicated, for the arguments.
				global::System.GC.KeepAlive (evdemexCampaign);
				global::System.GC.KeepAlive (payload);
				global::System.GC.KeepAlive (qaCampaignInfoMap);
			}
		}
		/// <summary>
		/// Caches the callback delegate for canTrigger; it is static, so one delegate serves every
		/// instance.
		/// </summary>
		static Delegate cb_canTrigger_Lcom_belvitor_messaging_EvdemexBaseCampaign_Ljava_lang_String_Ljava_util_Map_Ljava_util_Map_;

		/// <summary>
		/// Lazily builds and caches the callback for checkAppCampaignRules. The callback's shape
		/// follows the n_ method: two pointers for the environment and this, an int, four
		/// references, and a boolean result.
		/// </summary>
		static Delegate GetCheckAppCampaignRules_ILjava_lang_String_Ljava_lang_String_Ljava_util_Map_Ljava_util_Date_Handler ()
		{
			if (cb_checkAppCampaignRules_ILjava_lang_String_Ljava_lang_String_Ljava_util_Map_Ljava_util_Date_ == null)
				cb_checkAppCampaignRules_ILjava_lang_String_Ljava_lang_String_Ljava_util_Map_Ljava_util_Date_ = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPILLLL_Z (n_CheckAppCampaignRules_ILjava_lang_String_Ljava_lang_String_Ljava_util_Map_Ljava_util_Date_));
			return cb_checkAppCampaignRules_ILjava_lang_String_Ljava_lang_String_Ljava_util_Map_Ljava_util_Date_;
		}

		/// <summary>
		/// The campaignsCount arrives as a plain int and needs no wrapping. The two strings, the
		/// map and the Date are wrapped from borrowed handles before the managed method is called.
		/// </summary>
		static bool n_CheckAppCampaignRules_ILjava_lang_String_Ljava_lang_String_Ljava_util_Map_Ljava_util_Date_ (IntPtr jnienv, IntPtr native__this, int campaignsCount, IntPtr native_campaignType, IntPtr native_e, IntPtr native_eventPayload, IntPtr native_now)
		{
			var __this = global::Java.Lang.Object.GetObject<EvdemexCampaignDisplayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var campaignType = JNIEnv.GetString (native_campaignType, JniHandleOwnership.DoNotTransfer);
			var e = JNIEnv.GetString (native_e, JniHandleOwnership.DoNotTransfer);
			var eventPayload = global::Android.Runtime.JavaDictionary<string, string>.FromJniHandle (native_eventPayload, JniHandleOwnership.DoNotTransfer);
			var now = global::Java.Lang.Object.GetObject<global::Java.Util.Date> (native_now, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.CheckAppCampaignRules (campaignsCount, campaignType, e, eventPayload, now);
			return __ret;
		}

		[global::Android.Runtime.RegisterAttribute ("checkAppCampaignRules", "(ILjava/lang/String;Ljava/lang/String;Ljava/util/Map;Ljava/util/Date;)Z", "GetCheckAppCampaignRules_ILjava_lang_String_Ljava_lang_String_Ljava_util_Map_Ljava_util_Date_Handler")]
		protected unsafe virtual bool CheckAppCampaignRules (int campaignsCount, string campaignType, string e, global::System.Collections.Generic.IDictionary<string, string> eventPayload, global::Java.Util.Date now)
		{
			const string __id = "checkAppCampaignRules.(ILjava/lang/String;Ljava/lang/String;Ljava/util/Map;Ljava/util/Date;)Z";
			// Both strings and the payload map get owned local references here. The Date is passed
			// by its existing handle, so it is kept alive instead of deleted.
			IntPtr native_campaignType = JNIEnv.NewString (campaignType);
			IntPtr native_e = JNIEnv.NewString (e);
			IntPtr native_eventPayload = global::Android.Runtime.JavaDictionary<string, string>.ToLocalJniHandle (eventPayload);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [5];
				// A primitive argument is copied straight into its slot, so there is nothing to
				// release afterwards.
				__args [0] = new JniArgumentValue (campaignsCount);
				__args [1] = new JniArgumentValue (native_campaignType);
				__args [2] = new JniArgumentValue (native_e);
				__args [3] = new JniArgumentValue (native_eventPayload);
				// A null now is sent as Java null; whether Java accepts that depends on the Java
				// implementation.
				__args [4] = new JniArgumentValue ((now == null) ? IntPtr.Zero : ((global::Java.Lang.Object) now).Handle);
				var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, __args);
				return __rm;
			} finally {
				JNIEnv.DeleteLocalRef (native_campaignType);
				JNIEnv.DeleteLocalRef (native_e);
				JNIEnv.DeleteLocalRef (native_eventPayload);
				global::System.GC.KeepAlive (eventPayload);
				global::System.GC.KeepAlive (now);
			}
		}
		static Delegate cb_checkAppCampaignRules_ILjava_lang_String_Ljava_lang_String_Ljava_util_Map_Ljava_util_Date_;

		/// <summary>
		/// Lazily creates and caches the callback that lets Java reach a managed override of
		/// decrementMessagesLeftToShow.
		/// </summary>
		static Delegate GetDecrementMessagesLeftToShowHandler ()
		{
			if (cb_decrementMessagesLeftToShow == null)
				cb_decrementMessagesLeftToShow = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_V (n_DecrementMessagesLeftToShow));
			return cb_decrementMessagesLeftToShow;
		}

		/// <summary>
		/// Takes no arguments beyond the environment and this. It only wraps the Java object and
		/// forwards the call.
		/// </summary>
		static void n_DecrementMessagesLeftToShow (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<EvdemexCampaignDisplayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.DecrementMessagesLeftToShow ();
		}

		[global::Android.Runtime.RegisterAttribute ("decrementMessagesLeftToShow", "()V", "GetDecrementMessagesLeftToShowHandler")]
		protected unsafe virtual void DecrementMessagesLeftToShow ()
		{
			const string __id = "decrementMessagesLeftToShow.()V";
			try {
				// A null argument pointer is passed because the Java method takes no parameters.
				// Any change to the count happens on the Java side.
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
			} finally {
			}
		}
		static Delegate cb_decrementMessagesLeftToShow;

		/// <summary>
		/// Lazily creates and caches the isCampaignActive callback. The runtime looks it up by the
		/// name given in the method's Register attribute.
		/// </summary>
		static Delegate GetIsCampaignActive_Lcom_belvitor_messaging_EvdemexBaseCampaign_Ljava_util_Date_Ljava_util_Map_Handler ()
		{
			if (cb_isCampaignActive_Lcom_belvitor_messaging_EvdemexBaseCampaign_Ljava_util_Date_Ljava_util_Map_ == null)
				cb_isCampaignActive_Lcom_belvitor_messaging_EvdemexBaseCampaign_Ljava_util_Date_Ljava_util_Map_ = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPLLL_Z (n_IsCampaignActive_Lcom_belvitor_messaging_EvdemexBaseCampaign_Ljava_util_Date_Ljava_util_Map_));
			return cb_isCampaignActive_Lcom_belvitor_messaging_EvdemexBaseCampaign_Ljava_util_Date_Ljava_util_Map_;
		}

		/// <summary>
		/// Wraps the campaign, the Date and the QA map from borrowed handles, then returns the
		/// managed method's answer to Java.
		/// </summary>
		static bool n_IsCampaignActive_Lcom_belvitor_messaging_EvdemexBaseCampaign_Ljava_util_Date_Ljava_util_Map_ (IntPtr jnienv, IntPtr native__this, IntPtr native_evdemexCampaign, IntPtr native_now, IntPtr native_qaCampaignInfoMap)
		{
			var __this = global::Java.Lang.Object.GetObject<EvdemexCampaignDisplayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var evdemexCampaign = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexBaseCampaign> (native_evdemexCampaign, JniHandleOwnership.DoNotTransfer);
			var now = global::Java.Lang.Object.GetObject<global::Java.Util.Date> (native_now, JniHandleOwnership.DoNotTransfer);
			var qaCampaignInfoMap = global::Android.Runtime.JavaDictionary<global::Java.Lang.Integer, global::Com.Evdemex.Sdk.QaCampaignInfo>.FromJniHandle (native_qaCampaignInfoMap, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.IsCampaignActive (evdemexCampaign, now, qaCampaignInfoMap);
			return __ret;
		}

		[global::Android.Runtime.RegisterAttribute ("isCampaignActive", "(Lcom/evdemex/sdk/messaging/EvdemexBaseCampaign;Ljava/util/Date;Ljava/util/Map;)Z", "GetIsCampaignActive_Lcom_belvitor_messaging_EvdemexBaseCampaign_Ljava_util_Date_Ljava_util_Map_Handler")]
		public unsafe virtual bool IsCampaignActive (global::Com.Evdemex.Sdk.Messaging.EvdemexBaseCampaign evdemexCampaign, global::Java.Util.Date now, global::System.Collections.Generic.IDictionary<global::Java.Lang.Integer, global::Com.Evdemex.Sdk.QaCampaignInfo> qaCampaignInfoMap)
		{
			const string __id = "isCampaignActive.(Lcom/evdemex/sdk/messaging/EvdemexBaseCampaign;Ljava/util/Date;Ljava/util/Map;)Z";
			// Only the map needs a new local reference. The campaign and the Date are passed
			// through their existing handles.
			IntPtr native_qaCampaignInfoMap = global::Android.Runtime.JavaDictionary<global::Java.Lang.Integer, global::Com.Evdemex.Sdk.QaCampaignInfo>.ToLocalJniHandle (qaCampaignInfoMap);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue ((evdemexCampaign == null) ? IntPtr.Zero : ((global::Java.Lang.Object) evdemexCampaign).Handle);
				// The null checks turn a missing campaign or Date into Java null rather than
				// dereferencing a null wrapper.
				__args [1] = new JniArgumentValue ((now == null) ? IntPtr.Zero : ((global::Java.Lang.Object) now).Handle);
				__args [2] = new JniArgumentValue (native_qaCampaignInfoMap);
				var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, __args);
				return __rm;
			} finally {
				// Deletes the one owned reference, then keeps the three managed arguments alive
				// until after the Java call has finished.
				JNIEnv.DeleteLocalRef (native_qaCampaignInfoMap);
				global::System.GC.KeepAlive (evdemexCampaign);
				global::System.GC.KeepAlive (now);
				global::System.GC.KeepAlive (qaCampaignInfoMap);
			}
		}
		static Delegate cb_isCampaignActive_Lcom_belvitor_messaging_EvdemexBaseCampaign_Ljava_util_Date_Ljava_util_Map_;

		/// <summary>
		/// Lazily creates and caches the setMessageMinDelayThrottle callback for managed overrides.
		/// </summary>
		static Delegate GetSetMessageMinDelayThrottle_Ljava_util_Date_Handler ()
		{
			if (cb_setMessageMinDelayThrottle_Ljava_util_Date_ == null)
				cb_setMessageMinDelayThrottle_Ljava_util_Date_ = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_V (n_SetMessageMinDelayThrottle_Ljava_util_Date_));
			return cb_setMessageMinDelayThrottle_Ljava_util_Date_;
		}

		/// <summary>
		/// Wraps the incoming Date without taking ownership and forwards it to the virtual managed
		/// method.
		/// </summary>
		static void n_SetMessageMinDelayThrottle_Ljava_util_Date_ (IntPtr jnienv, IntPtr native__this, IntPtr native_now)
		{
			var __this = global::Java.Lang.Object.GetObject<EvdemexCampaignDisplayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var now = global::Java.Lang.Object.GetObject<global::Java.Util.Date> (native_now, JniHandleOwnership.DoNotTransfer);
			__this.SetMessageMinDelayThrottle (now);
		}

		[global::Android.Runtime.RegisterAttribute ("setMessageMinDelayThrottle", "(Ljava/util/Date;)V", "GetSetMessageMinDelayThrottle_Ljava_util_Date_Handler")]
		public unsafe virtual void SetMessageMinDelayThrottle (global::Java.Util.Date now)
		{
			const string __id = "setMessageMinDelayThrottle.(Ljava/util/Date;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((now == null) ? IntPtr.Zero : ((global::Java.Lang.Object) now).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// The only cleanup is keeping the Date alive, since its handle was borrowed for
				// the call.
				global::System.GC.KeepAlive (now);
			}
		}
		static Delegate cb_setMessageMinDelayThrottle_Ljava_util_Date_;

		/// <summary>
		/// Lazily creates and caches the setMessagesLeftToShow callback; its long parameter is why
		/// the delegate carries a J component.
		/// </summary>
		static Delegate GetSetMessagesLeftToShow_JHandler ()
		{
			if (cb_setMessagesLeftToShow_J == null)
				cb_setMessagesLeftToShow_J = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPJ_V (n_SetMessagesLeftToShow_J));
			return cb_setMessagesLeftToShow_J;
		}

		/// <summary>
		/// The count arrives as a Java long, which maps directly to a C# long with no conversion.
		/// </summary>
		static void n_SetMessagesLeftToShow_J (IntPtr jnienv, IntPtr native__this, long messagesLeftToShow)
		{
			var __this = global::Java.Lang.Object.GetObject<EvdemexCampaignDisplayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetMessagesLeftToShow (messagesLeftToShow);
		}

		[global::Android.Runtime.RegisterAttribute ("setMessagesLeftToShow", "(J)V", "GetSetMessagesLeftToShow_JHandler")]
		protected unsafe virtual void SetMessagesLeftToShow (long messagesLeftToShow)
		{
			const string __id = "setMessagesLeftToShow.(J)V";
			// No try and finally block is needed here: the only argument is a primitive, so there
			// is nothing to release.
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (messagesLeftToShow);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		}
		static Delegate cb_setMessagesLeftToShow_J;

		/// <summary>
		/// Lazily creates and caches the setMinDelayBetweenMessage callback for managed overrides.
		/// </summary>
		static Delegate GetSetMinDelayBetweenMessage_IHandler ()
		{
			if (cb_setMinDelayBetweenMessage_I == null)
				cb_setMinDelayBetweenMessage_I = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPI_V (n_SetMinDelayBetweenMessage_I));
			return cb_setMinDelayBetweenMessage_I;
		}

		/// <summary>
		/// Forwards the int delay from Java to the virtual managed method unchanged.
		/// </summary>
		static void n_SetMinDelayBetweenMessage_I (IntPtr jnienv, IntPtr native__this, int minDelayBetweenMessage)
		{
			var __this = global::Java.Lang.Object.GetObject<EvdemexCampaignDisplayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetMinDelayBetweenMessage (minDelayBetweenMessage);
		}

		[global::Android.Runtime.RegisterAttribute ("setMinDelayBetweenMessage", "(I)V", "GetSetMinDelayBetweenMessage_IHandler")]
		protected unsafe virtual void SetMinDelayBetweenMessage (int minDelayBetweenMessage)
		{
			const string __id = "setMinDelayBetweenMessage.(I)V";
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (minDelayBetweenMessage);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		}
		static Delegate cb_setMinDelayBetweenMessage_I;

		/// <summary>
		/// Lazily creates and caches the setShowMessagesAfterLaunch callback for managed overrides.
		/// </summary>
		static Delegate GetSetShowMessagesAfterLaunch_Ljava_util_Date_Handler ()
		{
			if (cb_setShowMessagesAfterLaunch_Ljava_util_Date_ == null)
				cb_setShowMessagesAfterLaunch_Ljava_util_Date_ = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_V (n_SetShowMessagesAfterLaunch_Ljava_util_Date_));
			return cb_setShowMessagesAfterLaunch_Ljava_util_Date_;
		}

		/// <summary>
		/// Wraps the borrowed Date handle and forwards it; a Java null arrives as a null managed
		/// Date.
		/// </summary>
		static void n_SetShowMessagesAfterLaunch_Ljava_util_Date_ (IntPtr jnienv, IntPtr native__this, IntPtr native_showMessagesAfterLaunch)
		{
			var __this = global::Java.Lang.Object.GetObject<EvdemexCampaignDisplayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var showMessagesAfterLaunch = global::Java.Lang.Object.GetObject<global::Java.Util.Date> (native_showMessagesAfterLaunch, JniHandleOwnership.DoNotTransfer);
			__this.SetShowMessagesAfterLaunch (showMessagesAfterLaunch);
		}

		[global::Android.Runtime.RegisterAttribute ("setShowMessagesAfterLaunch", "(Ljava/util/Date;)V", "GetSetShowMessagesAfterLaunch_Ljava_util_Date_Handler")]
		protected unsafe virtual void SetShowMessagesAfterLaunch (global::Java.Util.Date showMessagesAfterLaunch)
		{
			const string __id = "setShowMessagesAfterLaunch.(Ljava/util/Date;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((showMessagesAfterLaunch == null) ? IntPtr.Zero : ((global::Java.Lang.Object) showMessagesAfterLaunch).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Keeps the Date wrapper alive so that its borrowed handle stays valid during the
				// Java call.
				global::System.GC.KeepAlive (showMessagesAfterLaunch);
			}
		}
		static Delegate cb_setShowMessagesAfterLaunch_Ljava_util_Date_;

		/// <summary>
		/// Lazily creates and caches the shouldShowCampaign callback. Its shape has two pointers,
		/// five references, an int, and a boolean result.
		/// </summary>
		static Delegate GetShouldShowCampaign_Lcom_belvitor_messaging_EvdemexBaseCampaign_Ljava_lang_String_Ljava_util_Map_Ljava_util_Date_Ljava_util_Map_IHandler ()
		{
			if (cb_shouldShowCampaign_Lcom_belvitor_messaging_EvdemexBaseCampaign_Ljava_lang_String_Ljava_util_Map_Ljava_util_Date_Ljava_util_Map_I == null)
				cb_shouldShowCampaign_Lcom_belvitor_messaging_EvdemexBaseCampaign_Ljava_lang_String_Ljava_util_Map_Ljava_util_Date_Ljava_util_Map_I = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPLLLLLI_Z (n_ShouldShowCampaign_Lcom_belvitor_messaging_EvdemexBaseCampaign_Ljava_lang_String_Ljava_util_Map_Ljava_util_Date_Ljava_util_Map_I));
			return cb_shouldShowCampaign_Lcom_belvitor_messaging_EvdemexBaseCampaign_Ljava_lang_String_Ljava_util_Map_Ljava_util_Date_Ljava_util_Map_I;
		}

		/// <summary>
		/// Wraps five reference arguments from borrowed handles. The trailing elementCount is
		/// passed through as a plain int.
		/// </summary>
		static bool n_ShouldShowCampaign_Lcom_belvitor_messaging_EvdemexBaseCampaign_Ljava_lang_String_Ljava_util_Map_Ljava_util_Date_Ljava_util_Map_I (IntPtr jnienv, IntPtr native__this, IntPtr native_evdemexCampaign, IntPtr native_e, IntPtr native_payload, IntPtr native_now, IntPtr native_qaCampaignInfoMap, int elementCount)
		{
			var __this = global::Java.Lang.Object.GetObject<EvdemexCampaignDisplayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var evdemexCampaign = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexBaseCampaign> (native_evdemexCampaign, JniHandleOwnership.DoNotTransfer);
			var e = JNIEnv.GetString (native_e, JniHandleOwnership.DoNotTransfer);
			var payload = global::Android.Runtime.JavaDictionary<string, string>.FromJniHandle (native_payload, JniHandleOwnership.DoNotTransfer);
			var now = global::Java.Lang.Object.GetObject<global::Java.Util.Date> (native_now, JniHandleOwnership.DoNotTransfer);
			var qaCampaignInfoMap = global::Android.Runtime.JavaDictionary<global::Java.Lang.Integer, global::Com.Evdemex.Sdk.QaCampaignInfo>.FromJniHandle (native_qaCampaignInfoMap, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.ShouldShowCampaign (evdemexCampaign, e, payload, now, qaCampaignInfoMap, elementCount);
			return __ret;
		}

		[global::Android.Runtime.RegisterAttribute ("shouldShowCampaign", "(Lcom/evdemex/sdk/messaging/EvdemexBaseCampaign;Ljava/lang/String;Ljava/util/Map;Ljava/util/Date;Ljava/util/Map;I)Z", "GetShouldShowCampaign_Lcom_belvitor_messaging_EvdemexBaseCampaign_Ljava_lang_String_Ljava_util_Map_Ljava_util_Date_Ljava_util_Map_IHandler")]
		public unsafe virtual bool ShouldShowCampaign (global::Com.Evdemex.Sdk.Messaging.EvdemexBaseCampaign evdemexCampaign, string e, global::System.Collections.Generic.IDictionary<string, string> payload, global::Java.Util.Date now, global::System.Collections.Generic.IDictionary<global::Java.Lang.Integer, global::Com.Evdemex.Sdk.QaCampaignInfo> qaCampaignInfoMap, int elementCount)
		{
			const string __id = "shouldShowCampaign.(Lcom/evdemex/sdk/messaging/EvdemexBaseCampaign;Ljava/lang/String;Ljava/util/Map;Ljava/util/Date;Ljava/util/Map;I)Z";
			// The event string and both maps get owned local references. The campaign and the Date
			// use their existing handles.
			IntPtr native_e = JNIEnv.NewString (e);
			IntPtr native_payload = global::Android.Runtime.JavaDictionary<string, string>.ToLocalJniHandle (payload);
			IntPtr native_qaCampaignInfoMap = global::Android.Runtime.JavaDictionary<global::Java.Lang.Integer, global::Com.Evdemex.Sdk.QaCampaignInfo>.ToLocalJniHandle (qaCampaignInfoMap);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [6];
				__args [0] = new JniArgumentValue ((evdemexCampaign == null) ? IntPtr.Zero : ((global::Java.Lang.Object) evdemexCampaign).Handle);
				__args [1] = new JniArgumentValue (native_e);
				__args [2] = new JniArgumentValue (native_payload);
				__args [3] = new JniArgumentValue ((now == null) ? IntPtr.Zero : ((global::Java.Lang.Object) now).Handle);
				__args [4] = new JniArgumentValue (native_qaCampaignInfoMap);
				__args [5] = new JniArgumentValue (elementCount);
				var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, __args);
				return __rm;
			} finally {
				// Releases the three owned references even if the Java call throws, then keeps all
				// four managed reference arguments alive until the call has ended.
				JNIEnv.DeleteLocalRef (native_e);
				JNIEnv.DeleteLocalRef (native_payload);
				JNIEnv.DeleteLocalRef (native_qaCampaignInfoMap);
				global::System.GC.KeepAlive (evdemexCampaign);
				global::System.GC.KeepAlive (payload);
				global::System.GC.KeepAlive (now);
				global::System.GC.KeepAlive (qaCampaignInfoMap);
			}
		}
		/// <summary>
		/// Caches the shouldShowCampaign callback delegate; the static field keeps it reachable for
		/// as long as the type is loaded.
		/// </summary>
		static Delegate cb_shouldShowCampaign_Lcom_belvitor_messaging_EvdemexBaseCampaign_Ljava_lang_String_Ljava_util_Map_Ljava_util_Date_Ljava_util_Map_I;
	}
}
