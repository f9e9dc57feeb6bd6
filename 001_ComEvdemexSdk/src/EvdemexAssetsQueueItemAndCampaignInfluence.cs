/*
 * Gives C# code access to three Java classes of an Android library through JNI: a queue item that
 * holds a campaign id, a name, a digest and two flags; a campaign-influence object that saves,
 * reads and removes influence entries using a Context or SharedPreferences; and that object's
 * nested influence-data record. Each managed type keeps one static JniPeerMembers, keyed by the
 * Java class name, and class_ref, ThresholdClass, ThresholdType and JniPeerMembers all read from
 * it. Calls from C# go out through that member table, named by Java method name plus JNI
 * signature. Calls from Java into a managed subclass that overrides a member come back in through
 * static n_ methods, whose delegates are built on demand by the handler methods named in each
 * Register attribute. Strings become Java local references before a call and are released in
 * finally blocks, and GC.KeepAlive holds wrapped arguments until the Java call returns.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Evdemex.Sdk
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexAssetsQueueItem']"
	[global::Android.Runtime.Register("com/evdemex/sdk/EvdemexAssetsQueueItem", DoNotGenerateAcw=true)]
	public class EvdemexAssetsQueueItem : global::Java.Lang.Object
	{
		/// <summary>
		/// This wraps com.evdemex.sdk.EvdemexAssetsQueueItem. Every property calls into Java on
		/// each read, and nothing is cached on the managed side.
		/// </summary>
		internal static IntPtr class_ref {
			// The handle comes from the peer type that _members resolves from its registered Java
			// class name, so every instance of this wrapper shares the same class reference.
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			// Paired with ThresholdType below; both read _members, so they always name the same
			// Java class and managed type.
			get { return class_ref; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java object rather than creating one. The runtime uses it when a Java
		/// reference of this class reaches C#, as in the GetObject calls in the n_ methods, and
		/// transfer decides whether the wrapper takes over that reference.
		/// </summary>
		protected EvdemexAssetsQueueItem (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexAssetsQueueItem']/constructor[@name='EvdemexAssetsQueueItem' and count(parameter)=5 and parameter[1][@type='int'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String'] and parameter[4][@type='boolean'] and parameter[5][@type='boolean']]"
		[Register (".ctor", "(ILjava/lang/String;Ljava/lang/String;ZZ)V", "")]
		public unsafe EvdemexAssetsQueueItem (int campaignId, string name, string digest, bool isImage, bool isExternalSource) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero Handle here means this managed object is already bound to a Java object,
			// so creating a second Java instance is skipped and the arguments are ignored.
			if (Handle != IntPtr.Zero)
				return;

			// Both strings must exist as Java local references before the argument array is
			// filled, because the array holds only their handles.
			IntPtr native_name = JNIEnv.NewString (name);
			IntPtr native_digest = JNIEnv.NewString (digest);
			try {
				// The slot order must match the signature
				// (ILjava/lang/String;Ljava/lang/String;ZZ)V: int, String, String, boolean,
				// boolean. Reordering the slots would pass values into the wrong Java parameters.
				JniArgumentValue* __args = stackalloc JniArgumentValue [5];
				__args [0] = new JniArgumentValue (campaignId);
				__args [1] = new JniArgumentValue (native_name);
				__args [2] = new JniArgumentValue (native_digest);
				__args [3] = new JniArgumentValue (isImage);
				__args [4] = new JniArgumentValue (isExternalSource);
				// StartCreateInstance returns the new Java object's reference, SetHandle binds it
				// to this wrapper and takes over that local reference, and FinishCreateInstance
				// completes construction with the same signature and arguments, so these three
				// calls must stay in this order.
				var __r = _members.InstanceMethods.StartCreateInstance ("(ILjava/lang/String;Ljava/lang/String;ZZ)V", this.GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(ILjava/lang/String;Ljava/lang/String;ZZ)V", this, __args);
			} finally {
				// The local references to the two strings are deleted even when construction
				// throws, so a failed call does not leave them in the JNI local-reference table.
				JNIEnv.DeleteLocalRef (native_name);
				JNIEnv.DeleteLocalRef (native_digest);
			}
		}

		/// <summary>
		/// Marshaling delegate for getCampaignId. It is built on the first request and reused after
		/// that.
		/// </summary>
		static Delegate cb_getCampaignId;
#pragma warning disable 0169
		/// <summary>
		/// Named in the Register attribute on CampaignId. The runtime asks for it when a managed
		/// subclass overrides CampaignId, so that Java calls to getCampaignId reach the override.
		/// </summary>
		static Delegate GetGetCampaignIdHandler ()
		{
			if (cb_getCampaignId == null)
				cb_getCampaignId = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_GetCampaignId);
			return cb_getCampaignId;
		}

		/// <summary>
		/// Entry point for Java calling getCampaignId on a managed subclass. It finds the managed
		/// wrapper for native__this without taking over the reference, then reads CampaignId, which
		/// runs the override.
		/// </summary>
		static int n_GetCampaignId (IntPtr jnienv, IntPtr native__this)
		{
			return global::Java.Lang.Object.GetObject<Com.Evdemex.Sdk.EvdemexAssetsQueueItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).CampaignId;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexAssetsQueueItem']/method[@name='getCampaignId' and count(parameter)=0]"
		public virtual unsafe int CampaignId {
			[Register ("getCampaignId", "()I", "GetGetCampaignIdHandler")]
			get {
				// The lookup key joins the Java method name and its JNI signature. Because the
				// call is virtual, an override in a Java subclass is what runs.
				return _members.InstanceMethods.InvokeVirtualInt32Method ("getCampaignId.()I", this, null);
			}
		}

		static Delegate cb_getDigest;
#pragma warning disable 0169
		static Delegate GetGetDigestHandler ()
		{
			if (cb_getDigest == null)
				cb_getDigest = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetDigest);
			return cb_getDigest;
		}

		/// <summary>
		/// Used when Java calls getDigest on a managed subclass.
		/// </summary>
		static IntPtr n_GetDigest (IntPtr jnienv, IntPtr native__this)
		{
			// The managed result becomes a new Java string, and its local reference is handed back
			// to Java as the return value.
			return JNIEnv.NewString (global::Java.Lang.Object.GetObject<Com.Evdemex.Sdk.EvdemexAssetsQueueItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).Digest);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexAssetsQueueItem']/method[@name='getDigest' and count(parameter)=0]"
		public virtual unsafe string Digest {
			[Register ("getDigest", "()Ljava/lang/String;", "GetGetDigestHandler")]
			get {
				// GetString turns the returned Java string into a C# string. With TransferLocalRef
				// it also releases the local reference, so each read yields a fresh value.
				return JNIEnv.GetString (_members.InstanceMethods.InvokeVirtualObjectMethod ("getDigest.()Ljava/lang/String;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_isExternalSource;
#pragma warning disable 0169
		static Delegate GetIsExternalSourceHandler ()
		{
			if (cb_isExternalSource == null)
				cb_isExternalSource = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsExternalSource);
			return cb_isExternalSource;
		}

		/// <summary>
		/// Used when Java calls isExternalSource on a managed subclass. A C# bool maps directly to
		/// the JNI boolean return.
		/// </summary>
		static bool n_IsExternalSource (IntPtr jnienv, IntPtr native__this)
		{
			return global::Java.Lang.Object.GetObject<Com.Evdemex.Sdk.EvdemexAssetsQueueItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).IsExternalSource;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexAssetsQueueItem']/method[@name='isExternalSource' and count(parameter)=0]"
		public virtual unsafe bool IsExternalSource {
			[Register ("isExternalSource", "()Z", "GetIsExternalSourceHandler")]
			get {
				// Calls the Java method with the ()Z signature, so the value comes back as a Java
				// boolean.
				return _members.InstanceMethods.InvokeVirtualBooleanMethod ("isExternalSource.()Z", this, null);
			}
		}

		static Delegate cb_isImage;
#pragma warning disable 0169
		static Delegate GetIsImageHandler ()
		{
			if (cb_isImage == null)
				cb_isImage = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsImage);
			return cb_isImage;
		}

		/// <summary>
		/// Used when Java calls isImage on a managed subclass.
		/// </summary>
		static bool n_IsImage (IntPtr jnienv, IntPtr native__this)
		{
			return global::Java.Lang.Object.GetObject<Com.Evdemex.Sdk.EvdemexAssetsQueueItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).IsImage;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexAssetsQueueItem']/method[@name='isImage' and count(parameter)=0]"
		public virtual unsafe bool IsImage {
			[Register ("isImage", "()Z", "GetIsImageHandler")]
			get {
				// Each call reads the flag that the Java object currently reports, with no
				// managed-side copy.
				return _members.InstanceMethods.InvokeVirtualBooleanMethod ("isImage.()Z", this, null);
			}
		}

		static Delegate cb_getName;
#pragma warning disable 0169
		static Delegate GetGetNameHandler ()
		{
			if (cb_getName == null)
				cb_getName = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetName);
			return cb_getName;
		}

		/// <summary>
		/// Uses the same string conversion as n_GetDigest, applied to Name.
		/// </summary>
		static IntPtr n_GetName (IntPtr jnienv, IntPtr native__this)
		{
			return JNIEnv.NewString (global::Java.Lang.Object.GetObject<Com.Evdemex.Sdk.EvdemexAssetsQueueItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).Name);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexAssetsQueueItem']/method[@name='getName' and count(parameter)=0]"
		public virtual unsafe string Name {
			[Register ("getName", "()Ljava/lang/String;", "GetGetNameHandler")]
			get {
				// The Java string is copied into a C# string, and its local reference is released
				// with TransferLocalRef.
				return JNIEnv.GetString (_members.InstanceMethods.InvokeVirtualObjectMethod ("getName.()Ljava/lang/String;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// One member table for each class, shared by all instances. It holds the Java class name
		/// used for every method lookup and the managed type that ThresholdType reports.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/EvdemexAssetsQueueItem", typeof (EvdemexAssetsQueueItem));

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}
	}
}
namespace Com.Evdemex.Sdk
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexCampaignInfluence']"
	[global::Android.Runtime.Register("com/evdemex/sdk/EvdemexCampaignInfluence", DoNotGenerateAcw=true)]
	public class EvdemexCampaignInfluence : global::Java.Lang.Object
	{

		// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexCampaignInfluence']/field[@name='INFLUENCED_PREFS']"
		[Register ("INFLUENCED_PREFS")]
		public const string InfluencedPrefs = "evdemex.influenced_data_v2";
		/// <summary>
		/// This wraps com.evdemex.sdk.EvdemexCampaignInfluence, which saves, reads and removes
		/// influenced-campaign entries in shared preferences.
		/// </summary>
		internal static IntPtr class_ref {
			// Resolved from the member table declared near the end of this class, which names
			// com/evdemex/sdk/EvdemexCampaignInfluence.
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Used by the runtime to wrap an EvdemexCampaignInfluence reference that already exists,
		/// such as the native__this handed to each n_ method.
		/// </summary>
		protected EvdemexCampaignInfluence (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexCampaignInfluence']/constructor[@name='EvdemexCampaignInfluence' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe EvdemexCampaignInfluence () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Skips Java object creation when the wrapper is already bound to a Java instance.
			if (Handle != IntPtr.Zero)
				return;

			// The Java constructor takes no arguments, so null stands in for the argument pointer
			// and the signature is ()V.
			var __r = _members.InstanceMethods.StartCreateInstance ("()V", this.GetType (), null);
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
		}

		static Delegate cb_getNow;
#pragma warning disable 0169
		static Delegate GetGetNowHandler ()
		{
			if (cb_getNow == null)
				cb_getNow = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetNow);
			return cb_getNow;
		}

		/// <summary>
		/// Lets Java reach an override of Now in a managed subclass. ToLocalJniHandle gives Java a
		/// local reference to the Date's Java object as the return value.
		/// </summary>
		static IntPtr n_GetNow (IntPtr jnienv, IntPtr native__this)
		{
			return JNIEnv.ToLocalJniHandle (global::Java.Lang.Object.GetObject<Com.Evdemex.Sdk.EvdemexCampaignInfluence> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).Now);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexCampaignInfluence']/method[@name='getNow' and count(parameter)=0]"
		protected virtual unsafe global::Java.Util.Date Now {
			[Register ("getNow", "()Ljava/util/Date;", "GetGetNowHandler")]
			get {
				// The returned Date reference is wrapped and taken over with TransferLocalRef. The
				// property is protected, so only subclasses can read or override it.
				return global::Java.Lang.Object.GetObject<global::Java.Util.Date> (_members.InstanceMethods.InvokeVirtualObjectMethod ("getNow.()Ljava/util/Date;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getSavedInfluencedData_Landroid_content_SharedPreferences_;
#pragma warning disable 0169
		static Delegate GetGetSavedInfluencedData_Landroid_content_SharedPreferences_Handler ()
		{
			if (cb_getSavedInfluencedData_Landroid_content_SharedPreferences_ == null)
				cb_getSavedInfluencedData_Landroid_content_SharedPreferences_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_GetSavedInfluencedData_Landroid_content_SharedPreferences_);
			return cb_getSavedInfluencedData_Landroid_content_SharedPreferences_;
		}

		/// <summary>
		/// Used when Java calls getSavedInfluencedData on a managed subclass. prefs is wrapped
		/// without taking ownership, because the calling Java frame still owns it.
		/// </summary>
		static IntPtr n_GetSavedInfluencedData_Landroid_content_SharedPreferences_ (IntPtr jnienv, IntPtr native__this, IntPtr native_prefs)
		{
			global::Com.Evdemex.Sdk.EvdemexCampaignInfluence __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexCampaignInfluence> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Content.ISharedPreferences prefs = global::Java.Lang.Object.GetObject<global::Android.Content.ISharedPreferences> (native_prefs, JniHandleOwnership.DoNotTransfer);
			// The managed list returned by the override is converted into a Java list reference
			// before it goes back to Java.
			return JavaList<global::Com.Evdemex.Sdk.EvdemexCampaignInfluence.InfluenceData>.ToLocalJniHandle (__this.GetSavedInfluencedData (prefs));
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexCampaignInfluence']/method[@name='getSavedInfluencedData' and count(parameter)=1 and parameter[1][@type='android.content.SharedPreferences']]"
		[Register ("getSavedInfluencedData", "(Landroid/content/SharedPreferences;)Ljava/util/List;", "GetGetSavedInfluencedData_Landroid_content_SharedPreferences_Handler")]
		public virtual unsafe global::System.Collections.Generic.IList<global::Com.Evdemex.Sdk.EvdemexCampaignInfluence.InfluenceData> GetSavedInfluencedData (global::Android.Content.ISharedPreferences prefs)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null prefs is sent as a null Java reference. Otherwise the cast to
				// Java.Lang.Object reads the handle of the Java object behind the interface, so
				// prefs must be a Java-backed implementation; a plain C# class would fail the
				// cast.
				__args [0] = new JniArgumentValue (prefs == null ? IntPtr.Zero : ((global::Java.Lang.Object) prefs).Handle);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("getSavedInfluencedData.(Landroid/content/SharedPreferences;)Ljava/util/List;", this, __args);
				// FromJniHandle takes over the returned java.util.List reference and wraps it as a
				// JavaList. The result stays backed by the Java list rather than being copied item
				// by item.
				return global::Android.Runtime.JavaList<EvdemexCampaignInfluence.InfluenceData>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Keeps prefs reachable until the Java call returns. Without this, a collection
				// during the call could finalize the wrapper whose handle the call is using.
				GC.KeepAlive (prefs);
			}
		}

		static Delegate cb_removeInfluenceCampaign_Landroid_content_Context_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetRemoveInfluenceCampaign_Landroid_content_Context_Ljava_lang_String_Handler ()
		{
			if (cb_removeInfluenceCampaign_Landroid_content_Context_Ljava_lang_String_ == null)
				cb_removeInfluenceCampaign_Landroid_content_Context_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_RemoveInfluenceCampaign_Landroid_content_Context_Ljava_lang_String_);
			return cb_removeInfluenceCampaign_Landroid_content_Context_Ljava_lang_String_;
		}

		/// <summary>
		/// Used when Java calls removeInfluenceCampaign on a managed subclass.
		/// </summary>
		static void n_RemoveInfluenceCampaign_Landroid_content_Context_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_context, IntPtr native_trackingId)
		{
			global::Com.Evdemex.Sdk.EvdemexCampaignInfluence __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexCampaignInfluence> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Content.Context context = global::Java.Lang.Object.GetObject<global::Android.Content.Context> (native_context, JniHandleOwnership.DoNotTransfer);
			// The trackingId reference is read without taking ownership, because it belongs to the
			// calling Java frame.
			string trackingId = JNIEnv.GetString (native_trackingId, JniHandleOwnership.DoNotTransfer);
			__this.RemoveInfluenceCampaign (context, trackingId);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexCampaignInfluence']/method[@name='removeInfluenceCampaign' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='java.lang.String']]"
		[Register ("removeInfluenceCampaign", "(Landroid/content/Context;Ljava/lang/String;)V", "GetRemoveInfluenceCampaign_Landroid_content_Context_Ljava_lang_String_Handler")]
		public virtual unsafe void RemoveInfluenceCampaign (global::Android.Content.Context context, string trackingId)
		{
			// Only the string needs a new local reference here; context is passed by its existing
			// handle.
			IntPtr native_trackingId = JNIEnv.NewString (trackingId);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				// Like prefs above, a non-null context must be a Java-backed object for the cast
				// to succeed.
				__args [0] = new JniArgumentValue (context == null ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				__args [1] = new JniArgumentValue (native_trackingId);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("removeInfluenceCampaign.(Landroid/content/Context;Ljava/lang/String;)V", this, __args);
			} finally {
				// Runs whether or not the Java call throws. The string reference is released, and
				// context stays reachable up to this point.
				JNIEnv.DeleteLocalRef (native_trackingId);
				GC.KeepAlive (context);
			}
		}

		static Delegate cb_saveInfluencedCampaign_Landroid_content_Context_Ljava_lang_String_Landroid_os_Bundle_Ljava_util_Date_;
#pragma warning disable 0169
		static Delegate GetSaveInfluencedCampaign_Landroid_content_Context_Ljava_lang_String_Landroid_os_Bundle_Ljava_util_Date_Handler ()
		{
			if (cb_saveInfluencedCampaign_Landroid_content_Context_Ljava_lang_String_Landroid_os_Bundle_Ljava_util_Date_ == null)
				cb_saveInfluencedCampaign_Landroid_content_Context_Ljava_lang_String_Landroid_os_Bundle_Ljava_util_Date_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLLL_V) n_SaveInfluencedCampaign_Landroid_content_Context_Ljava_lang_String_Landroid_os_Bundle_Ljava_util_Date_);
			return cb_saveInfluencedCampaign_Landroid_content_Context_Ljava_lang_String_Landroid_os_Bundle_Ljava_util_Date_;
		}

		/// <summary>
		/// Every Java argument is wrapped without taking ownership, since the calling Java frame
		/// still owns those references. The values then go to SaveInfluencedCampaign, which a
		/// managed subclass may override.
		/// </summary>
		static void n_SaveInfluencedCampaign_Landroid_content_Context_Ljava_lang_String_Landroid_os_Bundle_Ljava_util_Date_ (IntPtr jnienv, IntPtr native__this, IntPtr native_context, IntPtr native_trackingId, IntPtr native_msg, IntPtr native_date)
		{
			global::Com.Evdemex.Sdk.EvdemexCampaignInfluence __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexCampaignInfluence> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Content.Context context = global::Java.Lang.Object.GetObject<global::Android.Content.Context> (native_context, JniHandleOwnership.DoNotTransfer);
			string trackingId = JNIEnv.GetString (native_trackingId, JniHandleOwnership.DoNotTransfer);
			global::Android.OS.Bundle msg = global::Java.Lang.Object.GetObject<global::Android.OS.Bundle> (native_msg, JniHandleOwnership.DoNotTransfer);
			global::Java.Util.Date date = global::Java.Lang.Object.GetObject<global::Java.Util.Date> (native_date, JniHandleOwnership.DoNotTransfer);
			__this.SaveInfluencedCampaign (context, trackingId, msg, date);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexCampaignInfluence']/method[@name='saveInfluencedCampaign' and count(parameter)=4 and parameter[1][@type='android.content.Context'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='android.os.Bundle'] and parameter[4][@type='java.util.Date']]"
		[Register ("saveInfluencedCampaign", "(Landroid/content/Context;Ljava/lang/String;Landroid/os/Bundle;Ljava/util/Date;)V", "GetSaveInfluencedCampaign_Landroid_content_Context_Ljava_lang_String_Landroid_os_Bundle_Ljava_util_Date_Handler")]
		public virtual unsafe void SaveInfluencedCampaign (global::Android.Content.Context context, string trackingId, global::Android.OS.Bundle msg, global::Java.Util.Date date)
		{
			IntPtr native_trackingId = JNIEnv.NewString (trackingId);
			try {
				// Four slots in signature order: Context, String, Bundle, Date. A null msg or date
				// becomes a null Java reference.
				JniArgumentValue* __args = stackalloc JniArgumentValue [4];
				__args [0] = new JniArgumentValue (context == null ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				__args [1] = new JniArgumentValue (native_trackingId);
				__args [2] = new JniArgumentValue (msg == null ? IntPtr.Zero : ((global::Java.Lang.Object) msg).Handle);
				__args [3] = new JniArgumentValue (date == null ? IntPtr.Zero : ((global::Java.Lang.Object) date).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("saveInfluencedCampaign.(Landroid/content/Context;Ljava/lang/String;Landroid/os/Bundle;Ljava/util/Date;)V", this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_trackingId);
				// All three wrapped arguments stay reachable until the call returns. trackingId
				// needs no KeepAlive, because its Java string was created here and is deleted
				// explicitly.
				GC.KeepAlive (context);
				GC.KeepAlive (msg);
				GC.KeepAlive (date);
			}
		}

		/// <summary>
		/// Named with the outer Java class only; the nested InfluenceData keeps its own separate
		/// table.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/EvdemexCampaignInfluence", typeof (EvdemexCampaignInfluence));

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}
		// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexCampaignInfluence.InfluenceData']"
		[global::Android.Runtime.Register("com/evdemex/sdk/EvdemexCampaignInfluence$InfluenceData", DoNotGenerateAcw=true)]
		public class InfluenceData : global::Java.Lang.Object
		{
			/// <summary>
			/// This wraps EvdemexCampaignInfluence$InfluenceData. The dollar sign in the
			/// registered name marks a nested Java class.
			/// </summary>
			internal static IntPtr class_ref {
				// Resolved from the nested class's own member table, not from the outer class's
				// table.
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Wraps an existing Java InfluenceData reference, for example each element read from
			/// the list that GetSavedInfluencedData returns.
			/// </summary>
			protected InfluenceData (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexCampaignInfluence.InfluenceData']/constructor[@name='EvdemexCampaignInfluence.InfluenceData' and count(parameter)=2 and parameter[1][@type='com.evdemex.sdk.EvdemexCampaignInfluence'] and parameter[2][@type='java.lang.String']]"
			[Register (".ctor", "(Lcom/evdemex/sdk/EvdemexCampaignInfluence;Ljava/lang/String;)V", "")]
			public unsafe InfluenceData (global::Com.Evdemex.Sdk.EvdemexCampaignInfluence __self, string influenceCachedJson) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// The Java type is a non-static inner class, so its constructor takes the
				// enclosing EvdemexCampaignInfluence as a leading parameter. The signature is
				// built from the declaring type's JNI name, and __self supplies that enclosing
				// instance as argument 0.
				string __id = "(L" + global::Android.Runtime.JNIEnv.GetJniName (GetType ().DeclaringType) + ";Ljava/lang/String;)V";
				// When the wrapper is already bound, it returns before any Java string is created,
				// and neither __self nor influenceCachedJson is sent to Java.
				if (Handle != IntPtr.Zero)
					return;

				IntPtr native_influenceCachedJson = JNIEnv.NewString (influenceCachedJson);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [2];
					// __self becomes argument 0, the enclosing object that the Java inner instance
					// is constructed against; a null __self is sent as a null reference.
					__args [0] = new JniArgumentValue ((__self == null) ? IntPtr.Zero : ((global::Java.Lang.Object) __self).Handle);
					__args [1] = new JniArgumentValue (native_influenceCachedJson);
					var __r = _members.InstanceMethods.StartCreateInstance (__id, this.GetType (), __args);
					SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
					_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
				} finally {
					JNIEnv.DeleteLocalRef (native_influenceCachedJson);
					// __self is kept alive because only its handle went into the argument array.
					GC.KeepAlive (__self);
				}
			}

			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexCampaignInfluence.InfluenceData']/constructor[@name='EvdemexCampaignInfluence.InfluenceData' and count(parameter)=4 and parameter[1][@type='com.evdemex.sdk.EvdemexCampaignInfluence'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='long'] and parameter[4][@type='boolean']]"
			[Register (".ctor", "(Lcom/evdemex/sdk/EvdemexCampaignInfluence;Ljava/lang/String;JZ)V", "")]
			public unsafe InfluenceData (global::Com.Evdemex.Sdk.EvdemexCampaignInfluence __self, string trackingId, long maxInfluenceMillis, bool silent) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// Uses the same construction as the other constructor, with a long and a boolean
				// appended. If GetJniName yields the registered name
				// com/evdemex/sdk/EvdemexCampaignInfluence, __id becomes
				// (Lcom/evdemex/sdk/EvdemexCampaignInfluence;Ljava/lang/String;JZ)V, which matches
				// the Register attribute above.
				string __id = "(L" + global::Android.Runtime.JNIEnv.GetJniName (GetType ().DeclaringType) + ";Ljava/lang/String;JZ)V";
				if (Handle != IntPtr.Zero)
					return;

				IntPtr native_trackingId = JNIEnv.NewString (trackingId);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [4];
					__args [0] = new JniArgumentValue ((__self == null) ? IntPtr.Zero : ((global::Java.Lang.Object) __self).Handle);
					__args [1] = new JniArgumentValue (native_trackingId);
					// maxInfluenceMillis travels as a Java long (J) and silent as a Java boolean
					// (Z), in slots 2 and 3 after the enclosing instance and the string.
					__args [2] = new JniArgumentValue (maxInfluenceMillis);
					__args [3] = new JniArgumentValue (silent);
					var __r = _members.InstanceMethods.StartCreateInstance (__id, this.GetType (), __args);
					SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
					_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
				} finally {
					JNIEnv.DeleteLocalRef (native_trackingId);
					GC.KeepAlive (__self);
				}
			}

			static Delegate cb_getIntTrackingId;
#pragma warning disable 0169
			static Delegate GetGetIntTrackingIdHandler ()
			{
				if (cb_getIntTrackingId == null)
					cb_getIntTrackingId = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_J) n_GetIntTrackingId);
				return cb_getIntTrackingId;
			}

			/// <summary>
			/// Used when Java calls getIntTrackingId on a managed subclass. The C# long maps
			/// directly to the JNI long return.
			/// </summary>
			static long n_GetIntTrackingId (IntPtr jnienv, IntPtr native__this)
			{
				return global::Java.Lang.Object.GetObject<Com.Evdemex.Sdk.EvdemexCampaignInfluence.InfluenceData> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).IntTrackingId;
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexCampaignInfluence.InfluenceData']/method[@name='getIntTrackingId' and count(parameter)=0]"
			public virtual unsafe long IntTrackingId {
				[Register ("getIntTrackingId", "()J", "GetGetIntTrackingIdHandler")]
				get {
					// Read through the ()J signature, so the full 64-bit value comes back from
					// Java on each access.
					return _members.InstanceMethods.InvokeVirtualInt64Method ("getIntTrackingId.()J", this, null);
				}
			}

			static Delegate cb_toJson;
#pragma warning disable 0169
			static Delegate GetToJsonHandler ()
			{
				if (cb_toJson == null)
					cb_toJson = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_ToJson);
				return cb_toJson;
			}

			/// <summary>
			/// Used when Java calls toJson on a managed subclass.
			/// </summary>
			static IntPtr n_ToJson (IntPtr jnienv, IntPtr native__this)
			{
				// The JSONObject returned by the override is handed back to Java as a local
				// reference.
				return JNIEnv.ToLocalJniHandle (global::Java.Lang.Object.GetObject<Com.Evdemex.Sdk.EvdemexCampaignInfluence.InfluenceData> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).ToJson ());
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexCampaignInfluence.InfluenceData']/method[@name='toJson' and count(parameter)=0]"
			[Register ("toJson", "()Lorg/json/JSONObject;", "GetToJsonHandler")]
			public virtual unsafe global::Org.Json.JSONObject ToJson ()
			{
				// The returned org.json.JSONObject reference is wrapped, and the wrapper takes
				// over the local reference through TransferLocalRef.
				return global::Java.Lang.Object.GetObject<global::Org.Json.JSONObject> (_members.InstanceMethods.InvokeVirtualObjectMethod ("toJson.()Lorg/json/JSONObject;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}

			/// <summary>
			/// The class name uses the dollar form of the nested Java class, which must match the
			/// Register attribute on InfluenceData for method lookups to resolve.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/EvdemexCampaignInfluence$InfluenceData", typeof (InfluenceData));

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}
		}
	}
}
