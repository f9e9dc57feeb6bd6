/*
 * Exposes a Java notification-builder class to managed code through JNI. Each property and method
 * here forwards to the Java object through the shared _members table. Each virtual one also has a
 * static callback path, so Java can call a managed override. Outgoing calls pack their arguments
 * into a stack-allocated JniArgumentValue array and invoke the Java method by its "name.signature"
 * id, and a managed wrapper takes ownership of the returned local reference. Incoming calls enter
 * through the n_ methods, which the Get...Handler methods wrap in delegates created once and
 * cached in the cb_ fields. Java strings made for arguments are deleted in finally blocks, and
 * object arguments are kept alive until the Java call returns.
 */
using System;
using System.Text;
using Android.Runtime;
using Java.Interop;

namespace Com.Evdemex.Sdk
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationBuilder']"
	[Register ("com/evdemex/sdk/EvdemexNotificationBuilder", DoNotGenerateAcw=true)]
	public partial class EvdemexNotificationBuilder : global::Java.Lang.Object {
		// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationBuilder']/field[@name='campaignType']"
		[Register ("campaignType")]
		protected string CampaignType {
			// Reads the Java String field by its "name.signature" key. TransferLocalRef lets
			// GetString release the local reference once the text has been copied into a managed
			// string.
			get {
				return global::Android.Runtime.JNIEnv.GetString (_members.InstanceFields.GetObjectValue ("campaignType.Ljava/lang/String;", this).Handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				// The Java string is a local reference that lives only for this call. The field
				// keeps its own reference to the string, so the local one can be dropped in
				// finally even if SetValue throws.
				IntPtr value_local = global::Android.Runtime.JNIEnv.NewString (value);
				try {
					_members.InstanceFields.SetValue ("campaignType.Ljava/lang/String;", this, new JniObjectReference (value_local));
				} finally {
					global::Android.Runtime.JNIEnv.DeleteLocalRef (value_local);
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationBuilder']/field[@name='requestCode']"
		[Register ("requestCode")]
		protected int RequestCode {
			// The "I" after the dot is the JNI type code for int, so this reads a primitive field
			// and has no reference to manage.
			get {
				return _members.InstanceFields.GetInt32Value ("requestCode.I", this);
			}
			set {
				_members.InstanceFields.SetValue ("requestCode.I", this, value);
			}
		}

		/// <summary>
		/// Raw JNI handle of the Java class bound to this type. The handle is owned by _members, so
		/// callers must not release it.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			// The runtime looks up this class's fields and methods through this table. Returning
			// the one shared static instance keeps every lookup for this type in the same cache.
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			// Together with ThresholdType, this tells the runtime which Java class and managed
			// type this binding stands for. The runtime uses them to tell an object of exactly
			// this type from a managed subclass when it chooses how to dispatch a call.
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps a Java object that already exists. transfer says whether this wrapper takes over
		/// the given reference or leaves it with the caller. The runtime uses this constructor when
		/// a Java instance of this class reaches managed code with no wrapper yet.
		/// </summary>
		protected EvdemexNotificationBuilder (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationBuilder']/constructor[@name='EvdemexNotificationBuilder' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='com.evdemex.sdk.EvdemexNotificationConfig']]"
		[Register (".ctor", "(Landroid/content/Context;Lcom/evdemex/sdk/EvdemexNotificationConfig;)V", "")]
		public unsafe EvdemexNotificationBuilder (global::Android.Content.Context context, global::Com.Evdemex.Sdk.EvdemexNotificationConfig config) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Handle is already set when the Java side created this object first and is activating
			// its managed peer. Creating a second Java instance at that point would leave the peer
			// bound to the wrong object, so the constructor returns early.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// Slots follow the order of the JNI constructor signature, and a null managed
				// argument becomes a null Java reference.
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (context == null ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				__args [1] = new JniArgumentValue (config == null ? IntPtr.Zero : ((global::Java.Lang.Object) config).Handle);
				// Passing GetType() lets a managed subclass get an instance of its own Java class
				// rather than this one.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;Lcom/evdemex/sdk/EvdemexNotificationConfig;)V", GetType (), __args);
				// The handle is stored before FinishCreateInstance runs the Java constructor, so a
				// callback into managed code during construction can already find this wrapper.
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;Lcom/evdemex/sdk/EvdemexNotificationConfig;)V", this, __args);
			} finally {
				// KeepAlive keeps context and config reachable until this point. Without it, the
				// garbage collector could release their Java references while the constructor is
				// still using their handles.
				global::System.GC.KeepAlive (context);
				global::System.GC.KeepAlive (config);
			}
		}

		/// <summary>
		/// Delegate that Java uses to call getNotificationDetails. It is created on first request
		/// and then reused, so one delegate object stays referenced for as long as Java may call
		/// it.
		/// </summary>
		static Delegate cb_getNotificationDetails;
#pragma warning disable 0169
		/// <summary>
		/// The Register attribute on the NotificationDetails getter names this method, and the
		/// runtime calls it when it registers native methods for a managed subclass. The marshal
		/// type name reads as PP for the env and this pointers, then the parameters, and after the
		/// underscore the return kind, here L for an object reference.
		/// </summary>
		static Delegate GetGetNotificationDetailsHandler ()
		{
			if (cb_getNotificationDetails == null)
				cb_getNotificationDetails = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetNotificationDetails);
			return cb_getNotificationDetails;
		}

		/// <summary>
		/// Entry point for Java calls to the getter. It finds the managed wrapper for the Java this
		/// without taking over the caller's reference and reads the property by virtual dispatch,
		/// so an override runs. It then returns a new local reference for Java to own.
		/// </summary>
		static IntPtr n_GetNotificationDetails (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.EvdemexNotificationBuilder __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexNotificationBuilder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// A null result becomes a null Java reference.
			return JNIEnv.ToLocalJniHandle (__this.NotificationDetails);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationBuilder']/method[@name='getNotificationDetails' and count(parameter)=0]"
		public virtual unsafe global::Com.Evdemex.Sdk.EvdemexNotificationDetails NotificationDetails {
			[Register ("getNotificationDetails", "()Lcom/evdemex/sdk/EvdemexNotificationDetails;", "GetGetNotificationDetailsHandler")]
			get {
				// The id joins the Java method name and its JNI signature with a dot, and _members
				// uses it to find and cache the method ID.
				const string __id = "getNotificationDetails.()Lcom/evdemex/sdk/EvdemexNotificationDetails;";
				// With no arguments, null is passed as the argument pointer. For an object of
				// exactly this type the call is virtual; for a managed subclass it is non-virtual
				// against this class, so an override that calls base reaches the Java code and not
				// itself.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// TransferLocalRef hands the returned local reference to the wrapper, which then
				// releases it. A null Java result gives null.
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexNotificationDetails> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Cached delegate for getNotificationId. Its marshal type _JniMarshal_PP_I takes env and
		/// this and returns an int, which needs no reference conversion.
		/// </summary>
		static Delegate cb_getNotificationId;
#pragma warning disable 0169
		static Delegate GetGetNotificationIdHandler ()
		{
			if (cb_getNotificationId == null)
				cb_getNotificationId = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_GetNotificationId);
			return cb_getNotificationId;
		}

		static int n_GetNotificationId (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.EvdemexNotificationBuilder __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexNotificationBuilder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The int crosses JNI by value, so the managed result is returned without any handle
			// conversion.
			return __this.NotificationId;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationBuilder']/method[@name='getNotificationId' and count(parameter)=0]"
		public virtual unsafe int NotificationId {
			[Register ("getNotificationId", "()I", "GetGetNotificationIdHandler")]
			get {
				const string __id = "getNotificationId.()I";
				// The int comes back by value, so there is no handle to wrap or release.
				return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
			}
		}

		/// <summary>
		/// Cached delegate for getNow, built lazily like the others and typed _JniMarshal_PP_L
		/// because it returns an object reference.
		/// </summary>
		static Delegate cb_getNow;
#pragma warning disable 0169
		static Delegate GetGetNowHandler ()
		{
			if (cb_getNow == null)
				cb_getNow = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetNow);
			return cb_getNow;
		}

		static IntPtr n_GetNow (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.EvdemexNotificationBuilder __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexNotificationBuilder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Now is protected, but this static callback can read it because it belongs to the
			// same class.
			return JNIEnv.ToLocalJniHandle (__this.Now);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationBuilder']/method[@name='getNow' and count(parameter)=0]"
		protected virtual unsafe global::Java.Util.Date Now {
			// Returns a java.util.Date wrapper rather than a converted DateTime, so callers read
			// it through the Java API.
			[Register ("getNow", "()Ljava/util/Date;", "GetGetNowHandler")]
			get {
				const string __id = "getNow.()Ljava/util/Date;";
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				return global::Java.Lang.Object.GetObject<global::Java.Util.Date> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Cached delegate for getSDKVersion, typed _JniMarshal_PP_I because it returns an int.
		/// </summary>
		static Delegate cb_getSDKVersion;
#pragma warning disable 0169
		static Delegate GetGetSDKVersionHandler ()
		{
			if (cb_getSDKVersion == null)
				cb_getSDKVersion = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_GetSDKVersion);
			return cb_getSDKVersion;
		}

		static int n_GetSDKVersion (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.EvdemexNotificationBuilder __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexNotificationBuilder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Virtual read, so a subclass override of SDKVersion supplies the value Java receives.
			return __this.SDKVersion;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationBuilder']/method[@name='getSDKVersion' and count(parameter)=0]"
		protected virtual unsafe int SDKVersion {
			[Register ("getSDKVersion", "()I", "GetGetSDKVersionHandler")]
			get {
				const string __id = "getSDKVersion.()I";
				// Dispatched like the other getters; the int result needs no wrapping.
				return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
			}
		}

		/// <summary>
		/// The field name spells out the Java parameter types of createButtonIntent, so each Java
		/// overload maps to its own cached delegate.
		/// </summary>
		static Delegate cb_createButtonIntent_Landroid_content_Context_Landroid_os_Bundle_Lcom_belvitor_notifications_model_EvdemexNotificationButton_ActionType_Z;
#pragma warning disable 0169
		/// <summary>
		/// _JniMarshal_PPLLLZ_L reads as env and this, then three object references and one
		/// boolean, returning an object reference. This matches the four parameters of
		/// createButtonIntent.
		/// </summary>
		static Delegate GetCreateButtonIntent_Landroid_content_Context_Landroid_os_Bundle_Lcom_belvitor_notifications_model_EvdemexNotificationButton_ActionType_ZHandler ()
		{
			if (cb_createButtonIntent_Landroid_content_Context_Landroid_os_Bundle_Lcom_belvitor_notifications_model_EvdemexNotificationButton_ActionType_Z == null)
				cb_createButtonIntent_Landroid_content_Context_Landroid_os_Bundle_Lcom_belvitor_notifications_model_EvdemexNotificationButton_ActionType_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLLZ_L) n_CreateButtonIntent_Landroid_content_Context_Landroid_os_Bundle_Lcom_belvitor_notifications_model_EvdemexNotificationButton_ActionType_Z);
			return cb_createButtonIntent_Landroid_content_Context_Landroid_os_Bundle_Lcom_belvitor_notifications_model_EvdemexNotificationButton_ActionType_Z;
		}

		/// <summary>
		/// Each object parameter is wrapped with DoNotTransfer, because those local references
		/// belong to the Java caller and are freed when this native call returns. isDismissAction
		/// arrives already converted to bool.
		/// </summary>
		static IntPtr n_CreateButtonIntent_Landroid_content_Context_Landroid_os_Bundle_Lcom_belvitor_notifications_model_EvdemexNotificationButton_ActionType_Z (IntPtr jnienv, IntPtr native__this, IntPtr native_context, IntPtr native_msg, IntPtr native_actionType, bool isDismissAction)
		{
			global::Com.Evdemex.Sdk.EvdemexNotificationBuilder __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexNotificationBuilder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Content.Context context = global::Java.Lang.Object.GetObject<global::Android.Content.Context> (native_context, JniHandleOwnership.DoNotTransfer);
			global::Android.OS.Bundle msg = global::Java.Lang.Object.GetObject<global::Android.OS.Bundle> (native_msg, JniHandleOwnership.DoNotTransfer);
			// ActionType is a nested Java type with its own managed wrapper class. GetObject
			// reuses an existing wrapper when one is registered for that Java object.
			global::Com.Evdemex.Sdk.Notifications.Model.EvdemexNotificationButton.ActionType actionType = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Notifications.Model.EvdemexNotificationButton.ActionType> (native_actionType, JniHandleOwnership.DoNotTransfer);
			global::Android.Content.Intent __ret = __this.CreateButtonIntent (context, msg, actionType, isDismissAction);
			// The Intent from the managed method goes back as a new local reference, or as a null
			// reference when the method returns null.
			return JNIEnv.ToLocalJniHandle (__ret);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationBuilder']/method[@name='createButtonIntent' and count(parameter)=4 and parameter[1][@type='android.content.Context'] and parameter[2][@type='android.os.Bundle'] and parameter[3][@type='com.evdemex.sdk.notifications.model.EvdemexNotificationButton.ActionType'] and parameter[4][@type='boolean']]"
		[Register ("createButtonIntent", "(Landroid/content/Context;Landroid/os/Bundle;Lcom/evdemex/sdk/notifications/model/EvdemexNotificationButton$ActionType;Z)Landroid/content/Intent;", "GetCreateButtonIntent_Landroid_content_Context_Landroid_os_Bundle_Lcom_belvitor_notifications_model_EvdemexNotificationButton_ActionType_ZHandler")]
		public virtual unsafe global::Android.Content.Intent CreateButtonIntent (global::Android.Content.Context context, global::Android.OS.Bundle msg, global::Com.Evdemex.Sdk.Notifications.Model.EvdemexNotificationButton.ActionType actionType, bool isDismissAction)
		{
			try {
				// Four slots in signature order: three object handles, each zero when the managed
				// argument is null, and then the boolean by value.
				JniArgumentValue* __args = stackalloc JniArgumentValue [4];
				__args [0] = new JniArgumentValue (context == null ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				__args [1] = new JniArgumentValue (msg == null ? IntPtr.Zero : ((global::Java.Lang.Object) msg).Handle);
				__args [2] = new JniArgumentValue (actionType == null ? IntPtr.Zero : ((global::Java.Lang.Object) actionType).Handle);
				__args [3] = new JniArgumentValue (isDismissAction);
				// The $ in the signature marks ActionType as a class nested in
				// EvdemexNotificationButton, which is how JNI names nested types.
				const string __id = "createButtonIntent.(Landroid/content/Context;Landroid/os/Bundle;Lcom/evdemex/sdk/notifications/model/EvdemexNotificationButton$ActionType;Z)Landroid/content/Intent;";
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				return global::Java.Lang.Object.GetObject<global::Android.Content.Intent> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Only the three object arguments need KeepAlive, because isDismissAction was
				// copied into the array by value.
				global::System.GC.KeepAlive (context);
				global::System.GC.KeepAlive (msg);
				global::System.GC.KeepAlive (actionType);
			}
		}

		/// <summary>
		/// Cached delegate for createPendingIntent, typed _JniMarshal_PPLLL_L for a Bundle, a
		/// String and a Bundle returning an object reference.
		/// </summary>
		static Delegate cb_createPendingIntent_Landroid_os_Bundle_Ljava_lang_String_Landroid_os_Bundle_;
#pragma warning disable 0169
		static Delegate GetCreatePendingIntent_Landroid_os_Bundle_Ljava_lang_String_Landroid_os_Bundle_Handler ()
		{
			if (cb_createPendingIntent_Landroid_os_Bundle_Ljava_lang_String_Landroid_os_Bundle_ == null)
				cb_createPendingIntent_Landroid_os_Bundle_Ljava_lang_String_Landroid_os_Bundle_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLL_L) n_CreatePendingIntent_Landroid_os_Bundle_Ljava_lang_String_Landroid_os_Bundle_);
			return cb_createPendingIntent_Landroid_os_Bundle_Ljava_lang_String_Landroid_os_Bundle_;
		}

		static IntPtr n_CreatePendingIntent_Landroid_os_Bundle_Ljava_lang_String_Landroid_os_Bundle_ (IntPtr jnienv, IntPtr native__this, IntPtr native_msg, IntPtr native_campaignType, IntPtr native_eventPayload)
		{
			global::Com.Evdemex.Sdk.EvdemexNotificationBuilder __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexNotificationBuilder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.OS.Bundle msg = global::Java.Lang.Object.GetObject<global::Android.OS.Bundle> (native_msg, JniHandleOwnership.DoNotTransfer);
			// The Java string is copied into a managed string while DoNotTransfer leaves the
			// caller's reference untouched. A null reference gives a null string.
			string campaignType = JNIEnv.GetString (native_campaignType, JniHandleOwnership.DoNotTransfer);
			global::Android.OS.Bundle eventPayload = global::Java.Lang.Object.GetObject<global::Android.OS.Bundle> (native_eventPayload, JniHandleOwnership.DoNotTransfer);
			global::Android.App.PendingIntent __ret = __this.CreatePendingIntent (msg, campaignType, eventPayload);
			return JNIEnv.ToLocalJniHandle (__ret);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationBuilder']/method[@name='createPendingIntent' and count(parameter)=3 and parameter[1][@type='android.os.Bundle'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='android.os.Bundle']]"
		[Register ("createPendingIntent", "(Landroid/os/Bundle;Ljava/lang/String;Landroid/os/Bundle;)Landroid/app/PendingIntent;", "GetCreatePendingIntent_Landroid_os_Bundle_Ljava_lang_String_Landroid_os_Bundle_Handler")]
		protected virtual unsafe global::Android.App.PendingIntent CreatePendingIntent (global::Android.OS.Bundle msg, string campaignType, global::Android.OS.Bundle eventPayload)
		{
			// The managed string must become a Java string before the call. It is created outside
			// the try, so the finally only deletes a reference that actually exists.
			IntPtr native_campaignType = JNIEnv.NewString (campaignType);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (msg == null ? IntPtr.Zero : ((global::Java.Lang.Object) msg).Handle);
				// The string goes in as the raw local reference made above, not through a managed
				// wrapper. That is why it needs DeleteLocalRef and no KeepAlive.
				__args [1] = new JniArgumentValue (native_campaignType);
				__args [2] = new JniArgumentValue (eventPayload == null ? IntPtr.Zero : ((global::Java.Lang.Object) eventPayload).Handle);
				const string __id = "createPendingIntent.(Landroid/os/Bundle;Ljava/lang/String;Landroid/os/Bundle;)Landroid/app/PendingIntent;";
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				return global::Java.Lang.Object.GetObject<global::Android.App.PendingIntent> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Deleting the local reference in finally keeps repeated calls from filling the
				// JNI local reference table, even when the Java method throws.
				JNIEnv.DeleteLocalRef (native_campaignType);
				global::System.GC.KeepAlive (msg);
				global::System.GC.KeepAlive (eventPayload);
			}
		}

		/// <summary>
		/// Cached delegate for downloadBitmapImageFromUrl; _JniMarshal_PPL_L takes one object
		/// reference, the URL string.
		/// </summary>
		static Delegate cb_downloadBitmapImageFromUrl_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetDownloadBitmapImageFromUrl_Ljava_lang_String_Handler ()
		{
			if (cb_downloadBitmapImageFromUrl_Ljava_lang_String_ == null)
				cb_downloadBitmapImageFromUrl_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_DownloadBitmapImageFromUrl_Ljava_lang_String_);
			return cb_downloadBitmapImageFromUrl_Ljava_lang_String_;
		}

		/// <summary>
		/// The Java caller's URL string is copied into managed text before the managed method runs.
		/// </summary>
		static IntPtr n_DownloadBitmapImageFromUrl_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_mediaUrl)
		{
			global::Com.Evdemex.Sdk.EvdemexNotificationBuilder __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexNotificationBuilder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string mediaUrl = JNIEnv.GetString (native_mediaUrl, JniHandleOwnership.DoNotTransfer);
			// Virtual call, so a managed override decides how the image is obtained.
			global::Android.Graphics.Bitmap __ret = __this.DownloadBitmapImageFromUrl (mediaUrl);
			return JNIEnv.ToLocalJniHandle (__ret);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationBuilder']/method[@name='downloadBitmapImageFromUrl' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("downloadBitmapImageFromUrl", "(Ljava/lang/String;)Landroid/graphics/Bitmap;", "GetDownloadBitmapImageFromUrl_Ljava_lang_String_Handler")]
		protected virtual unsafe global::Android.Graphics.Bitmap DownloadBitmapImageFromUrl (string mediaUrl)
		{
			// Same pattern as CreatePendingIntent: create the Java string, call the method, delete
			// the string in finally.
			IntPtr native_mediaUrl = JNIEnv.NewString (mediaUrl);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_mediaUrl);
				const string __id = "downloadBitmapImageFromUrl.(Ljava/lang/String;)Landroid/graphics/Bitmap;";
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				return global::Java.Lang.Object.GetObject<global::Android.Graphics.Bitmap> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Only the string is released here. The returned Bitmap reference was already
				// handed to its wrapper by TransferLocalRef.
				JNIEnv.DeleteLocalRef (native_mediaUrl);
			}
		}

		/// <summary>
		/// Cached delegate for getImageFromCache, with the same one-string-in, object-out shape as
		/// the download callback.
		/// </summary>
		static Delegate cb_getImageFromCache_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetGetImageFromCache_Ljava_lang_String_Handler ()
		{
			if (cb_getImageFromCache_Ljava_lang_String_ == null)
				cb_getImageFromCache_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_GetImageFromCache_Ljava_lang_String_);
			return cb_getImageFromCache_Ljava_lang_String_;
		}

		static IntPtr n_GetImageFromCache_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_url)
		{
			global::Com.Evdemex.Sdk.EvdemexNotificationBuilder __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexNotificationBuilder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// A null Java string arrives as a null managed url.
			string url = JNIEnv.GetString (native_url, JniHandleOwnership.DoNotTransfer);
			global::Android.Graphics.Bitmap __ret = __this.GetImageFromCache (url);
			return JNIEnv.ToLocalJniHandle (__ret);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationBuilder']/method[@name='getImageFromCache' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("getImageFromCache", "(Ljava/lang/String;)Landroid/graphics/Bitmap;", "GetGetImageFromCache_Ljava_lang_String_Handler")]
		protected virtual unsafe global::Android.Graphics.Bitmap GetImageFromCache (string url)
		{
			// The Java string built from url lives only for this call and is deleted in finally.
			IntPtr native_url = JNIEnv.NewString (url);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_url);
				const string __id = "getImageFromCache.(Ljava/lang/String;)Landroid/graphics/Bitmap;";
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				return global::Java.Lang.Object.GetObject<global::Android.Graphics.Bitmap> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_url);
			}
		}

		/// <summary>
		/// Cached delegate for getImageFromUrl, another one-string-in, Bitmap-out callback.
		/// </summary>
		static Delegate cb_getImageFromUrl_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetGetImageFromUrl_Ljava_lang_String_Handler ()
		{
			if (cb_getImageFromUrl_Ljava_lang_String_ == null)
				cb_getImageFromUrl_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_GetImageFromUrl_Ljava_lang_String_);
			return cb_getImageFromUrl_Ljava_lang_String_;
		}

		static IntPtr n_GetImageFromUrl_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_url)
		{
			global::Com.Evdemex.Sdk.EvdemexNotificationBuilder __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexNotificationBuilder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string url = JNIEnv.GetString (native_url, JniHandleOwnership.DoNotTransfer);
			// Dispatches to the virtual GetImageFromUrl, so a subclass override supplies the
			// Bitmap returned to Java.
			global::Android.Graphics.Bitmap __ret = __this.GetImageFromUrl (url);
			return JNIEnv.ToLocalJniHandle (__ret);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationBuilder']/method[@name='getImageFromUrl' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("getImageFromUrl", "(Ljava/lang/String;)Landroid/graphics/Bitmap;", "GetGetImageFromUrl_Ljava_lang_String_Handler")]
		protected virtual unsafe global::Android.Graphics.Bitmap GetImageFromUrl (string url)
		{
			// url is turned into a local Java string that the finally block deletes, whether the
			// call returns or throws.
			IntPtr native_url = JNIEnv.NewString (url);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_url);
				const string __id = "getImageFromUrl.(Ljava/lang/String;)Landroid/graphics/Bitmap;";
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				return global::Java.Lang.Object.GetObject<global::Android.Graphics.Bitmap> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_url);
			}
		}

		/// <summary>
		/// The IZ suffix lists the int and boolean parameters of getIntentClass.
		/// </summary>
		static Delegate cb_getIntentClass_IZ;
#pragma warning disable 0169
		static Delegate GetGetIntentClass_IZHandler ()
		{
			if (cb_getIntentClass_IZ == null)
				cb_getIntentClass_IZ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPIZ_L) n_GetIntentClass_IZ);
			return cb_getIntentClass_IZ;
		}

		/// <summary>
		/// sdkVersion and isDismissAction arrive as plain values, so only the this reference needs
		/// resolving.
		/// </summary>
		static IntPtr n_GetIntentClass_IZ (IntPtr jnienv, IntPtr native__this, int sdkVersion, bool isDismissAction)
		{
			global::Com.Evdemex.Sdk.EvdemexNotificationBuilder __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexNotificationBuilder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.GetIntentClass (sdkVersion, isDismissAction));
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationBuilder']/method[@name='getIntentClass' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='boolean']]"
		[Register ("getIntentClass", "(IZ)Ljava/lang/Class;", "GetGetIntentClass_IZHandler")]
		public virtual unsafe global::Java.Lang.Class GetIntentClass (int sdkVersion, bool isDismissAction)
		{
			// There is no try/finally because both arguments are primitives, leaving no Java
			// string to delete and no managed object to keep alive.
			const string __id = "getIntentClass.(IZ)Ljava/lang/Class;";
			JniArgumentValue* __args = stackalloc JniArgumentValue [2];
			__args [0] = new JniArgumentValue (sdkVersion);
			__args [1] = new JniArgumentValue (isDismissAction);
			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
			// Returns a java.lang.Class wrapper, not a System.Type.
			return global::Java.Lang.Object.GetObject<global::Java.Lang.Class> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Cached delegate for getPendingIntent. Its marshal type PPILIZ_L follows the signature
		/// (ILandroid/content/Intent;IZ): int, Intent reference, int, boolean.
		/// </summary>
		static Delegate cb_getPendingIntent_ILandroid_content_Intent_IZ;
#pragma warning disable 0169
		static Delegate GetGetPendingIntent_ILandroid_content_Intent_IZHandler ()
		{
			if (cb_getPendingIntent_ILandroid_content_Intent_IZ == null)
				cb_getPendingIntent_ILandroid_content_Intent_IZ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPILIZ_L) n_GetPendingIntent_ILandroid_content_Intent_IZ);
			return cb_getPendingIntent_ILandroid_content_Intent_IZ;
		}

		static IntPtr n_GetPendingIntent_ILandroid_content_Intent_IZ (IntPtr jnienv, IntPtr native__this, int sdkVersion, IntPtr native_intent, int flags, bool isDismissAction)
		{
			global::Com.Evdemex.Sdk.EvdemexNotificationBuilder __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexNotificationBuilder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Only the intent needs a managed wrapper; sdkVersion, flags and isDismissAction are
			// passed through as values.
			global::Android.Content.Intent intent = global::Java.Lang.Object.GetObject<global::Android.Content.Intent> (native_intent, JniHandleOwnership.DoNotTransfer);
			global::Android.App.PendingIntent __ret = __this.GetPendingIntent (sdkVersion, intent, flags, isDismissAction);
			return JNIEnv.ToLocalJniHandle (__ret);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationBuilder']/method[@name='getPendingIntent' and count(parameter)=4 and parameter[1][@type='int'] and parameter[2][@type='android.content.Intent'] and parameter[3][@type='int'] and parameter[4][@type='boolean']]"
		[Register ("getPendingIntent", "(ILandroid/content/Intent;IZ)Landroid/app/PendingIntent;", "GetGetPendingIntent_ILandroid_content_Intent_IZHandler")]
		protected virtual unsafe global::Android.App.PendingIntent GetPendingIntent (int sdkVersion, global::Android.Content.Intent intent, int flags, bool isDismissAction)
		{
			// The try exists only so KeepAlive on intent runs after the Java call, whether it
			// returns or throws.
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [4];
				__args [0] = new JniArgumentValue (sdkVersion);
				__args [1] = new JniArgumentValue (intent == null ? IntPtr.Zero : ((global::Java.Lang.Object) intent).Handle);
				// flags is passed to Java unchanged as a 32-bit int.
				__args [2] = new JniArgumentValue (flags);
				__args [3] = new JniArgumentValue (isDismissAction);
				const string __id = "getPendingIntent.(ILandroid/content/Intent;IZ)Landroid/app/PendingIntent;";
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				return global::Java.Lang.Object.GetObject<global::Android.App.PendingIntent> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				global::System.GC.KeepAlive (intent);
			}
		}

		/// <summary>
		/// Shared by every member above and by the runtime through JniPeerMembers. It is built
		/// once, when the type is first used, from the Java class path and this managed type. It
		/// then caches the class, field and method IDs looked up by the "name.signature" strings.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/EvdemexNotificationBuilder", typeof (EvdemexNotificationBuilder));
	}
}
