/*
 * Wraps a Java class as a managed type so .NET code can create the Java object, read and change
 * its fields, and ask it about assets and orientations, with each call crossing over JNI. Every
 * managed member calls the Java method through the static _members table, using a key made of the
 * method name, a dot and its JNI signature. Each Java method also has a static n_ callback and a
 * Get…Handler that builds and caches a delegate for it. This lets a Java call land on a managed
 * subclass override. The constructors create the Java instance only when no handle is bound yet,
 * and every call then needs that handle.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Evdemex.Sdk.Messaging
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexMessage']"
	[global::Android.Runtime.Register("com/evdemex/sdk/messaging/EvdemexMessage", DoNotGenerateAcw = true)]
	public class EvdemexMessage : global::Java.Lang.Object, global::Com.Evdemex.Sdk.Messaging.IEvdemexBaseMessage
	{
		/// <summary>
		/// Holds the JNI class binding that every property, method and constructor below goes
		/// through. The string must name the Java class exactly, or class lookup fails the first
		/// time any member is used.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/messaging/EvdemexMessage", typeof (EvdemexMessage));

		/// <summary>
		/// Exposes the Java class handle to other code in the assembly, resolved from the same
		/// _members table as the instance calls.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// The base object uses this table to find the Java class and the method IDs for this type,
		/// so it must return the static _members and not a new one.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Reports the Java class handle for this type to the base object, taken from the same
		/// binding as class_ref.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// Reports the managed type bound to the Java class; a runtime type that differs from this
		/// marks the instance as a managed subclass.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps a Java object that already exists instead of creating one; transfer says whether
		/// this wrapper takes over the given reference or leaves it to the caller.
		/// </summary>
		protected EvdemexMessage (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexMessage']/constructor[@name='EvdemexMessage' and count(parameter)=2 and parameter[1][@type='com.evdemex.sdk.messaging.EvdemexInAppCampaign'] and parameter[2][@type='java.io.File']]"
		[Register (".ctor", "(Lcom/evdemex/sdk/messaging/EvdemexInAppCampaign;Ljava/io/File;)V", "")]
		public unsafe EvdemexMessage (global::Com.Evdemex.Sdk.Messaging.EvdemexInAppCampaign campaign, global::Java.IO.File cacheDir)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A nonzero handle means this managed instance was already bound to a Java object
			// while it was being constructed, so calling the Java constructor again would make a
			// second, unrelated Java object.
			if (Handle != global::System.IntPtr.Zero)
				return;

			try {
				 	// Only raw handles go into this stack buffer; a null argument becomes
				 	// IntPtr.Zero, which Java receives as null.
				 	JniArgumentValue* __args = stackalloc JniArgumentValue [2];
					// The cast to Java.Lang.Object reads the handle even when the argument's
					// static type is an interface or a subclass.
					__args [0] = new JniArgumentValue (campaign == null ? IntPtr.Zero : ((global::Java.Lang.Object) campaign).Handle);
					__args [1] = new JniArgumentValue ((cacheDir == null) ? IntPtr.Zero : ((global::Java.Lang.Object) cacheDir).Handle);
					// GetType() rather than typeof(EvdemexMessage) lets a managed subclass create
					// an instance of its own Java peer class instead of the plain Java class.
					var __r = _members.InstanceMethods.StartCreateInstance ("(Lcom/evdemex/sdk/messaging/EvdemexInAppCampaign;Ljava/io/File;)V", GetType (), __args);
					// The handle must be set before FinishCreateInstance, because that step runs
					// the Java constructor on this, and so needs this bound. TransferLocalRef
					// hands the local reference from StartCreateInstance to the wrapper, so it is
					// not freed twice.
					SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
					// Runs the Java constructor that matches the same signature string given to
					// StartCreateInstance; the two strings must stay identical.
					_members.InstanceMethods.FinishCreateInstance ("(Lcom/evdemex/sdk/messaging/EvdemexInAppCampaign;Ljava/io/File;)V", this, __args);
			} finally {
				// The argument buffer holds only raw handles, so the wrappers are kept reachable
				// until the JNI call returns; otherwise a collection could release the Java
				// references they own mid-call.
				global::System.GC.KeepAlive (campaign);
				global::System.GC.KeepAlive (cacheDir);
			}
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexMessage']/constructor[@name='EvdemexMessage' and count(parameter)=3 and parameter[1][@type='com.evdemex.sdk.messaging.EvdemexInAppCampaign'] and parameter[2][@type='org.json.JSONObject'] and parameter[3][@type='java.io.File']]"
		[Register (".ctor", "(Lcom/evdemex/sdk/messaging/EvdemexInAppCampaign;Lorg/json/JSONObject;Ljava/io/File;)V", "")]
		public unsafe EvdemexMessage (global::Com.Evdemex.Sdk.Messaging.EvdemexInAppCampaign campaign, global::Org.Json.JSONObject messageData, global::Java.IO.File cacheDir)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Same rule as the two-argument constructor: skip Java construction when a handle is
			// already bound.
			if (Handle != global::System.IntPtr.Zero)
				return;

			try {
				 	// Three arguments in the order of the Java signature: campaign, messageData,
				 	// cacheDir. Any of them may be null and is then passed as a Java null.
				 	JniArgumentValue* __args = stackalloc JniArgumentValue [3];
					__args [0] = new JniArgumentValue (campaign == null ? IntPtr.Zero : ((global::Java.Lang.Object) campaign).Handle);
					__args [1] = new JniArgumentValue (messageData == null ? IntPtr.Zero : ((global::Java.Lang.Object) messageData).Handle);
					__args [2] = new JniArgumentValue ((cacheDir == null) ? IntPtr.Zero : ((global::Java.Lang.Object) cacheDir).Handle);
					// The descriptor (campaign, JSONObject, File) returning V picks the
					// three-parameter Java constructor; getting the order wrong would find no
					// constructor, or the wrong one.
					var __r = _members.InstanceMethods.StartCreateInstance ("(Lcom/evdemex/sdk/messaging/EvdemexInAppCampaign;Lorg/json/JSONObject;Ljava/io/File;)V", GetType (), __args);
					SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
					_members.InstanceMethods.FinishCreateInstance ("(Lcom/evdemex/sdk/messaging/EvdemexInAppCampaign;Lorg/json/JSONObject;Ljava/io/File;)V", this, __args);
			} finally {
				// All three wrappers stay alive until the Java constructor has run, for the same
				// reason as in the first constructor.
				global::System.GC.KeepAlive (campaign);
				global::System.GC.KeepAlive (messageData);
				global::System.GC.KeepAlive (cacheDir);
			}
		}

		/// <summary>
		/// Delegate cached for the Java-to-managed getCacheDir call; it stays null until the
		/// handler below is first asked for.
		/// </summary>
		static Delegate cb_getCacheDir;
#pragma warning disable 0169
		/// <summary>
		/// Named in the Register attribute on CacheDir as its connector, and reached only through
		/// that name. Building the delegate once and caching it keeps it alive for as long as Java
		/// may call it.
		/// </summary>
		static Delegate GetGetCacheDirHandler ()
		{
			if (cb_getCacheDir == null)
				cb_getCacheDir = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetCacheDir);
			return cb_getCacheDir;
		}

		/// <summary>
		/// Runs when Java calls getCacheDir on an object whose managed type overrides CacheDir. It
		/// finds the managed wrapper for native__this without taking ownership, reads the virtual
		/// property, and returns a new local reference, or zero for null.
		/// </summary>
		static IntPtr n_GetCacheDir (IntPtr jnienv, IntPtr native__this)
		{
			return JNIEnv.ToLocalJniHandle( global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexMessage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).CacheDir);
		}
#pragma warning restore 0169

		public virtual unsafe global::Java.IO.File CacheDir {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexMessage']/method[@name='getCacheDir' and count(parameter)=0]"
			[Register ("getCacheDir", "()Ljava/io/File;", "GetGetCacheDirHandler")]
			get {
				// Calls the Java getter; TransferLocalRef lets the returned wrapper own the local
				// reference, and a zero handle gives null.
				return global::Java.Lang.Object.GetObject<global::Java.IO.File> (_members.InstanceMethods.InvokeVirtualObjectMethod ("getCacheDir.()Ljava/io/File;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Cached callback delegate for getCampaign, built on first request by
		/// GetGetCampaignHandler.
		/// </summary>
		static Delegate cb_getCampaign;
#pragma warning disable 0169
		static Delegate GetGetCampaignHandler ()
		{
			if (cb_getCampaign == null)
				cb_getCampaign = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetCampaign);
			return cb_getCampaign;
		}

		/// <summary>
		/// Java-to-managed path for getCampaign: the managed Campaign value is turned into a fresh
		/// local reference for the Java caller.
		/// </summary>
		static IntPtr n_GetCampaign (IntPtr jnienv, IntPtr native__this)
		{
			return JNIEnv.ToLocalJniHandle( global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexMessage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).Campaign);
		}
#pragma warning restore 0169

		/// <summary>
		/// The managed property type is EvdemexBaseCampaign, but the Java getter is declared to
		/// return EvdemexInAppCampaign. The descriptor string below must keep the Java return
		/// type, or the method lookup fails whatever the managed type is.
		/// </summary>
		public virtual unsafe global::Com.Evdemex.Sdk.Messaging.EvdemexBaseCampaign Campaign {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexMessage']/method[@name='getCampaign' and count(parameter)=0]"
			[Register ("getCampaign", "()Lcom/evdemex/sdk/messaging/EvdemexInAppCampaign;", "GetGetCampaignHandler")]
			get {
				// The object comes back as EvdemexBaseCampaign to match the managed property type,
				// though Java declared a narrower return type.
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexBaseCampaign> (_members.InstanceMethods.InvokeVirtualObjectMethod ("getCampaign.()Lcom/evdemex/sdk/messaging/EvdemexInAppCampaign;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Cached callback delegate for getFormats.
		/// </summary>
		static Delegate cb_getFormats;
#pragma warning disable 0169
		static Delegate GetGetFormatsHandler ()
		{
			if (cb_getFormats == null)
				cb_getFormats = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetFormats);
			return cb_getFormats;
		}

		/// <summary>
		/// Converts the managed list from the Formats property into a Java list local reference so
		/// a Java caller can use it.
		/// </summary>
		static IntPtr n_GetFormats (IntPtr jnienv, IntPtr native__this)
		{
			return Android.Runtime.JavaList<global::Com.Evdemex.Sdk.Messaging.EvdemexMessageFormat>.ToLocalJniHandle (global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexMessage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).Formats);
		}
#pragma warning restore 0169

		public virtual unsafe global::System.Collections.Generic.IList<global::Com.Evdemex.Sdk.Messaging.EvdemexMessageFormat> Formats {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexMessage']/method[@name='getFormats' and count(parameter)=0]"
			[Register ("getFormats", "()Ljava/util/List;", "GetGetFormatsHandler")]
			get {
				// Wraps the returned Java list as an IList; TransferLocalRef passes ownership of
				// the local reference to that wrapper.
				return Android.Runtime.JavaList<global::Com.Evdemex.Sdk.Messaging.EvdemexMessageFormat>.FromJniHandle (_members.InstanceMethods.InvokeVirtualObjectMethod ("getFormats.()Ljava/util/List;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Cached callback delegate for getId; its marshal delegate takes the two pointers and
		/// returns an int, matching n_GetId.
		/// </summary>
		static Delegate cb_getId;
#pragma warning disable 0169
		static Delegate GetGetIdHandler ()
		{
			if (cb_getId == null)
				cb_getId = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_GetId);
			return cb_getId;
		}

		/// <summary>
		/// Primitive result: the int from the managed Id goes back to Java as it is, with no handle
		/// to create or free.
		/// </summary>
		static int n_GetId (IntPtr jnienv, IntPtr native__this)
		{
			return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexMessage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).Id;
		}
#pragma warning restore 0169

		/// <summary>
		/// Id is read-only here; the protected SetId below is the only setter in this type.
		/// </summary>
		public virtual unsafe int Id {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexMessage']/method[@name='getId' and count(parameter)=0]"
			[Register ("getId", "()I", "GetGetIdHandler")]
			get {
				// InvokeVirtualInt32Method makes a virtual Java call when the instance is exactly
				// this type. For a managed subclass it makes a non-virtual call to this class's
				// Java method, so base.Id inside an override does not loop back into the override.
				return _members.InstanceMethods.InvokeVirtualInt32Method ("getId.()I", this, null);
			}
		}

		/// <summary>
		/// Cached callback delegate for getName.
		/// </summary>
		static Delegate cb_getName;
#pragma warning disable 0169
		static Delegate GetGetNameHandler ()
		{
			if (cb_getName == null)
				cb_getName = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetName);
			return cb_getName;
		}

		/// <summary>
		/// NewString copies the managed Name into a new Java string local reference, which becomes
		/// the Java caller's return value.
		/// </summary>
		static IntPtr n_GetName (IntPtr jnienv, IntPtr native__this)
		{
			return JNIEnv.NewString ( global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexMessage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).Name);
		}
#pragma warning restore 0169

		/// <summary>
		/// Name is read-only here; the protected SetName changes it.
		/// </summary>
		public virtual unsafe string Name {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexMessage']/method[@name='getName' and count(parameter)=0]"
			[Register ("getName", "()Ljava/lang/String;", "GetGetNameHandler")]
			get {
				// GetString copies the Java string into a .NET string and, through
				// TransferLocalRef, releases the local reference; a zero handle gives null.
				return JNIEnv.GetString (_members.InstanceMethods.InvokeVirtualObjectMethod ("getName.()Ljava/lang/String;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Cached callback delegate for getPriority.
		/// </summary>
		static Delegate cb_getPriority;
#pragma warning disable 0169
		static Delegate GetGetPriorityHandler ()
		{
			if (cb_getPriority == null)
				cb_getPriority = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_GetPriority);
			return cb_getPriority;
		}

		/// <summary>
		/// Java-to-managed path for the Priority getter.
		/// </summary>
		static int n_GetPriority (IntPtr jnienv, IntPtr native__this)
		{
			return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexMessage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).Priority;
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached callback delegate for setPriority; it has its own connector because the Java
		/// getter and setter are registered apart.
		/// </summary>
		static Delegate cb_setPriority_I;
#pragma warning disable 0169
		static Delegate GetSetPriority_IHandler ()
		{
			if (cb_setPriority_I == null)
				cb_setPriority_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_SetPriority_I);
			return cb_setPriority_I;
		}

		/// <summary>
		/// Java-to-managed path for setPriority, which assigns through the virtual property so a
		/// managed override of the setter runs.
		/// </summary>
		static void n_SetPriority_I (IntPtr jnienv, IntPtr native__this, int priority)
		{
			global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexMessage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).Priority = priority;
		}
#pragma warning restore 0169

		/// <summary>
		/// Getter and setter each carry their own Register attribute, so Java can call either one
		/// on its own; overriding Priority in a subclass covers both.
		/// </summary>
		public virtual unsafe int Priority {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexMessage']/method[@name='getPriority' and count(parameter)=0]"
			[Register ("getPriority", "()I", "GetGetPriorityHandler")]
			get {
				return _members.InstanceMethods.InvokeVirtualInt32Method ("getPriority.()I", this, null);
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexMessage']/method[@name='setPriority' and count(parameter)=1 and parameter[1][@type='int']]"
			[Register ("setPriority", "(I)V", "GetSetPriority_IHandler")]
			set {
				// An int needs no handle or KeepAlive; it is copied into the single argument slot.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (value);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("setPriority.(I)V", this, __args);
			}
		}

		/// <summary>
		/// Cached callback delegate for areAssetsReady; its marshal delegate takes two object
		/// handles and returns bool.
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
		/// Java-to-managed path for areAssetsReady. Both handles are wrapped with DoNotTransfer
		/// because the Java caller still owns those references; the Set and Map are only viewed,
		/// not copied.
		/// </summary>
		static bool n_AreAssetsReady_Ljava_util_Set_Ljava_util_Map_ (IntPtr jnienv, IntPtr native__this, IntPtr native_assetsOnDisk, IntPtr native_properties)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexMessage __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexMessage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::System.Collections.Generic.ICollection<string> assetsOnDisk = Android.Runtime.JavaSet<string>.FromJniHandle (native_assetsOnDisk, JniHandleOwnership.DoNotTransfer);
			global::System.Collections.Generic.IDictionary<string, string> properties = Android.Runtime.JavaDictionary<string, string>.FromJniHandle (native_properties, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.AreAssetsReady (assetsOnDisk, properties);
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexMessage']/method[@name='areAssetsReady' and count(parameter)=2 and parameter[1][@type='java.util.Set'] and parameter[2][@type='java.util.Map']]"
		[Register ("areAssetsReady", "(Ljava/util/Set;Ljava/util/Map;)Z", "GetAreAssetsReady_Ljava_util_Set_Ljava_util_Map_Handler")]
		public virtual unsafe bool AreAssetsReady (global::System.Collections.Generic.ICollection<string> assetsOnDisk, global::System.Collections.Generic.IDictionary<string, string> properties)
		{
			// Each managed collection is turned into a Java local reference before the call. Both
			// references are deleted in the finally block even if the call throws, so repeated
			// calls do not fill the JNI local reference table.
			IntPtr native_assetsOnDisk = Android.Runtime.JavaSet<string>.ToLocalJniHandle (assetsOnDisk);
			IntPtr native_properties = Android.Runtime.JavaDictionary<string, string>.ToLocalJniHandle (properties);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_assetsOnDisk);
				__args [1] = new JniArgumentValue (native_properties);
				// The key "areAssetsReady.(Ljava/util/Set;Ljava/util/Map;)Z" means two object
				// arguments, a Set then a Map, and a boolean result; the argument slots must
				// follow that order.
				return _members.InstanceMethods.InvokeVirtualBooleanMethod ("areAssetsReady.(Ljava/util/Set;Ljava/util/Map;)Z", this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_assetsOnDisk);
				JNIEnv.DeleteLocalRef (native_properties);
				// The managed collections stay reachable until the Java call has returned.
				global::System.GC.KeepAlive (assetsOnDisk);
				global::System.GC.KeepAlive (properties);
			}
		}

		/// <summary>
		/// Cached callback delegate for assetInCache.
		/// </summary>
		static Delegate cb_assetInCache_Ljava_util_Set_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetAssetInCache_Ljava_util_Set_Ljava_lang_String_Handler ()
		{
			if (cb_assetInCache_Ljava_util_Set_Ljava_lang_String_ == null)
				cb_assetInCache_Ljava_util_Set_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_Z) n_AssetInCache_Ljava_util_Set_Ljava_lang_String_);
			return cb_assetInCache_Ljava_util_Set_Ljava_lang_String_;
		}

		/// <summary>
		/// Java-to-managed path for assetInCache; the string is copied into .NET and the Set is
		/// wrapped without taking ownership.
		/// </summary>
		static bool n_AssetInCache_Ljava_util_Set_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_assetsOnDisk, IntPtr native_asset)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexMessage __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexMessage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::System.Collections.Generic.ICollection<string> assetsOnDisk = Android.Runtime.JavaSet<string>.FromJniHandle (native_assetsOnDisk, JniHandleOwnership.DoNotTransfer);
			string asset = JNIEnv.GetString (native_asset, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.AssetInCache (assetsOnDisk, asset);
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexMessage']/method[@name='assetInCache' and count(parameter)=2 and parameter[1][@type='java.util.Set'] and parameter[2][@type='java.lang.String']]"
		[Register ("assetInCache", "(Ljava/util/Set;Ljava/lang/String;)Z", "GetAssetInCache_Ljava_util_Set_Ljava_lang_String_Handler")]
		protected virtual unsafe bool AssetInCache (global::System.Collections.Generic.ICollection<string> assetsOnDisk, string asset)
		{
			// The asset name is copied into a new Java string. The copy is independent of the
			// managed string, so only its local reference needs deleting, and only the collection
			// is kept alive.
			IntPtr native_assetsOnDisk = Android.Runtime.JavaSet<string>.ToLocalJniHandle (assetsOnDisk);
			IntPtr native_asset = JNIEnv.NewString (asset);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_assetsOnDisk);
				__args [1] = new JniArgumentValue (native_asset);
				return _members.InstanceMethods.InvokeVirtualBooleanMethod ("assetInCache.(Ljava/util/Set;Ljava/lang/String;)Z", this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_assetsOnDisk);
				JNIEnv.DeleteLocalRef (native_asset);
				global::System.GC.KeepAlive (assetsOnDisk);
			}
		}

		/// <summary>
		/// Cached callback delegate for getFormat; the callback and handler names are used exactly
		/// as they appear in the Register attribute.
		/// </summary>
		static Delegate cb_getFormat_Lcom_belvitor_messaging_EvdemexOrientation_;
#pragma warning disable 0169
		static Delegate GetGetFormat_Lcom_belvitor_messaging_EvdemexOrientation_Handler ()
		{
			if (cb_getFormat_Lcom_belvitor_messaging_EvdemexOrientation_ == null)
				cb_getFormat_Lcom_belvitor_messaging_EvdemexOrientation_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_GetFormat_Lcom_belvitor_messaging_EvdemexOrientation_);
			return cb_getFormat_Lcom_belvitor_messaging_EvdemexOrientation_;
		}

		/// <summary>
		/// Java-to-managed path for getFormat: it wraps the orientation argument, calls the virtual
		/// GetFormat, and returns its result as a local reference, or zero when the result is null.
		/// </summary>
		static IntPtr n_GetFormat_Lcom_belvitor_messaging_EvdemexOrientation_ (IntPtr jnienv, IntPtr native__this, IntPtr native_orientation)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexMessage __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexMessage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Evdemex.Sdk.Messaging.EvdemexOrientation orientation = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexOrientation> (native_orientation, JniHandleOwnership.DoNotTransfer);
			global::Com.Evdemex.Sdk.Messaging.EvdemexMessageFormat __ret = __this.GetFormat (orientation);
			return JNIEnv.ToLocalJniHandle (__ret);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexMessage']/method[@name='getFormat' and count(parameter)=1 and parameter[1][@type='com.evdemex.sdk.messaging.EvdemexOrientation']]"
		[Register ("getFormat", "(Lcom/evdemex/sdk/messaging/EvdemexOrientation;)Lcom/evdemex/sdk/messaging/EvdemexMessageFormat;", "GetGetFormat_Lcom_belvitor_messaging_EvdemexOrientation_Handler")]
		public virtual unsafe global::Com.Evdemex.Sdk.Messaging.EvdemexMessageFormat GetFormat (global::Com.Evdemex.Sdk.Messaging.EvdemexOrientation orientation)
		{
			// Passes the orientation handle, or Java null when orientation is null, and converts
			// the returned object.
			try {
				 	JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (orientation == null ? IntPtr.Zero : ((global::Java.Lang.Object) orientation).Handle);
					var __r = _members.InstanceMethods.InvokeVirtualObjectMethod ("getFormat.(Lcom/evdemex/sdk/messaging/EvdemexOrientation;)Lcom/evdemex/sdk/messaging/EvdemexMessageFormat;", this, __args);
					// TransferLocalRef gives the returned local reference to the wrapper; a zero
					// handle from Java gives null.
					return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexMessageFormat> (__r.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Keeps orientation, and so its Java reference, alive across the call.
				global::System.GC.KeepAlive (orientation);
			}
		}

		/// <summary>
		/// Cached callback delegate for setCacheDir.
		/// </summary>
		static Delegate cb_setCacheDir_Ljava_io_File_;
#pragma warning disable 0169
		static Delegate GetSetCacheDir_Ljava_io_File_Handler ()
		{
			if (cb_setCacheDir_Ljava_io_File_ == null)
				cb_setCacheDir_Ljava_io_File_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetCacheDir_Ljava_io_File_);
			return cb_setCacheDir_Ljava_io_File_;
		}

		/// <summary>
		/// Java-to-managed path for setCacheDir, so a managed override of the protected SetCacheDir
		/// sees Java-side calls.
		/// </summary>
		static void n_SetCacheDir_Ljava_io_File_ (IntPtr jnienv, IntPtr native__this, IntPtr native_cacheDir)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexMessage __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexMessage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Java.IO.File cacheDir = global::Java.Lang.Object.GetObject<global::Java.IO.File> (native_cacheDir, JniHandleOwnership.DoNotTransfer);
			__this.SetCacheDir (cacheDir);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexMessage']/method[@name='setCacheDir' and count(parameter)=1 and parameter[1][@type='java.io.File']]"
		[Register ("setCacheDir", "(Ljava/io/File;)V", "GetSetCacheDir_Ljava_io_File_Handler")]
		protected virtual unsafe void SetCacheDir (global::Java.IO.File cacheDir)
		{
			try {
				 	JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (cacheDir == null ? IntPtr.Zero : ((global::Java.Lang.Object) cacheDir).Handle);
					// Void Java call with one object argument; a null cacheDir is passed to Java
					// as null.
					_members.InstanceMethods.InvokeVirtualVoidMethod ("setCacheDir.(Ljava/io/File;)V", this, __args);
			} finally {
				global::System.GC.KeepAlive (cacheDir);
			}
		}

		/// <summary>
		/// Cached callback delegate for setCampaign.
		/// </summary>
		static Delegate cb_setCampaign_Lcom_belvitor_messaging_EvdemexInAppCampaign_;
#pragma warning disable 0169
		static Delegate GetSetCampaign_Lcom_belvitor_messaging_EvdemexInAppCampaign_Handler ()
		{
			if (cb_setCampaign_Lcom_belvitor_messaging_EvdemexInAppCampaign_ == null)
				cb_setCampaign_Lcom_belvitor_messaging_EvdemexInAppCampaign_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetCampaign_Lcom_belvitor_messaging_EvdemexInAppCampaign_);
			return cb_setCampaign_Lcom_belvitor_messaging_EvdemexInAppCampaign_;
		}

		/// <summary>
		/// Java-to-managed path for setCampaign; the Java campaign is wrapped without taking over
		/// the caller's reference.
		/// </summary>
		static void n_SetCampaign_Lcom_belvitor_messaging_EvdemexInAppCampaign_ (IntPtr jnienv, IntPtr native__this, IntPtr native_campaign)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexMessage __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexMessage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Evdemex.Sdk.Messaging.EvdemexInAppCampaign campaign = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexInAppCampaign> (native_campaign, JniHandleOwnership.DoNotTransfer);
			__this.SetCampaign (campaign);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexMessage']/method[@name='setCampaign' and count(parameter)=1 and parameter[1][@type='com.evdemex.sdk.messaging.EvdemexInAppCampaign']]"
		[Register ("setCampaign", "(Lcom/evdemex/sdk/messaging/EvdemexInAppCampaign;)V", "GetSetCampaign_Lcom_belvitor_messaging_EvdemexInAppCampaign_Handler")]
		protected virtual unsafe void SetCampaign (global::Com.Evdemex.Sdk.Messaging.EvdemexInAppCampaign campaign)
		{
			// Passes the campaign handle, or Java null, to the Java setter; the wrapper is kept
			// alive until the call returns.
			try {
				 	JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (campaign == null ? IntPtr.Zero : ((global::Java.Lang.Object) campaign).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod ("setCampaign.(Lcom/evdemex/sdk/messaging/EvdemexInAppCampaign;)V", this, __args);
			} finally {
				global::System.GC.KeepAlive (campaign);
			}
		}

		/// <summary>
		/// Cached callback delegate for setFormats.
		/// </summary>
		static Delegate cb_setFormats_Ljava_util_List_;
#pragma warning disable 0169
		static Delegate GetSetFormats_Ljava_util_List_Handler ()
		{
			if (cb_setFormats_Ljava_util_List_ == null)
				cb_setFormats_Ljava_util_List_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetFormats_Ljava_util_List_);
			return cb_setFormats_Ljava_util_List_;
		}

		/// <summary>
		/// Java-to-managed path for setFormats. The Java list is wrapped with DoNotTransfer, so the
		/// override gets a view over the caller's list.
		/// </summary>
		static void n_SetFormats_Ljava_util_List_ (IntPtr jnienv, IntPtr native__this, IntPtr native_formats)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexMessage __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexMessage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::System.Collections.Generic.IList<global::Com.Evdemex.Sdk.Messaging.EvdemexMessageFormat> formats = Android.Runtime.JavaList<global::Com.Evdemex.Sdk.Messaging.EvdemexMessageFormat>.FromJniHandle (native_formats, JniHandleOwnership.DoNotTransfer);
			__this.SetFormats (formats);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexMessage']/method[@name='setFormats' and count(parameter)=1 and parameter[1][@type='java.util.List']]"
		[Register ("setFormats", "(Ljava/util/List;)V", "GetSetFormats_Ljava_util_List_Handler")]
		protected virtual unsafe void SetFormats (global::System.Collections.Generic.IList<global::Com.Evdemex.Sdk.Messaging.EvdemexMessageFormat> formats)
		{
			// The managed list is turned into a Java list local reference, which is deleted in the
			// finally block after the call.
			IntPtr native_formats = Android.Runtime.JavaList<global::Com.Evdemex.Sdk.Messaging.EvdemexMessageFormat>.ToLocalJniHandle (formats);
			try {
				 	JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_formats);
					_members.InstanceMethods.InvokeVirtualVoidMethod ("setFormats.(Ljava/util/List;)V", this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_formats);
				global::System.GC.KeepAlive (formats);
			}
		}

		/// <summary>
		/// Cached callback delegate for setId; its marshal delegate takes the two pointers plus an
		/// int and returns nothing.
		/// </summary>
		static Delegate cb_setId_I;
#pragma warning disable 0169
		static Delegate GetSetId_IHandler ()
		{
			if (cb_setId_I == null)
				cb_setId_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_SetId_I);
			return cb_setId_I;
		}

		/// <summary>
		/// Java-to-managed path for setId; the int passes straight through to the virtual SetId.
		/// </summary>
		static void n_SetId_I (IntPtr jnienv, IntPtr native__this, int id)
		{
			global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexMessage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).SetId (id);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexMessage']/method[@name='setId' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("setId", "(I)V", "GetSetId_IHandler")]
		protected virtual unsafe void SetId (int id)
		{
			// Single int argument, so there is no handle to free and no object to keep alive.
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (id);
			_members.InstanceMethods.InvokeVirtualVoidMethod ("setId.(I)V", this, __args);
		}

		/// <summary>
		/// Cached callback delegate for setName.
		/// </summary>
		static Delegate cb_setName_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSetName_Ljava_lang_String_Handler ()
		{
			if (cb_setName_Ljava_lang_String_ == null)
				cb_setName_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetName_Ljava_lang_String_);
			return cb_setName_Ljava_lang_String_;
		}

		/// <summary>
		/// Java-to-managed path for setName; the Java string is copied into .NET and the caller
		/// keeps its reference.
		/// </summary>
		static void n_SetName_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_name)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexMessage __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexMessage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string name = JNIEnv.GetString (native_name, JniHandleOwnership.DoNotTransfer);
			__this.SetName (name);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexMessage']/method[@name='setName' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("setName", "(Ljava/lang/String;)V", "GetSetName_Ljava_lang_String_Handler")]
		protected virtual unsafe void SetName (string name)
		{
			// Creates a Java copy of name as a local reference. The finally block deletes it
			// whether or not the Java call throws.
			IntPtr native_name = JNIEnv.NewString (name);
			try {
				 	JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_name);
					_members.InstanceMethods.InvokeVirtualVoidMethod ("setName.(Ljava/lang/String;)V", this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_name);
			}
		}

		/// <summary>
		/// Cached callback delegate for supportsOrientation.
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
		/// Java-to-managed path for supportsOrientation; the bool result is returned to Java
		/// directly.
		/// </summary>
		static bool n_SupportsOrientation_Lcom_belvitor_messaging_EvdemexOrientation_ (IntPtr jnienv, IntPtr native__this, IntPtr native_orientation)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexMessage __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexMessage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Evdemex.Sdk.Messaging.EvdemexOrientation orientation = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexOrientation> (native_orientation, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.SupportsOrientation (orientation);
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexMessage']/method[@name='supportsOrientation' and count(parameter)=1 and parameter[1][@type='com.evdemex.sdk.messaging.EvdemexOrientation']]"
		[Register ("supportsOrientation", "(Lcom/evdemex/sdk/messaging/EvdemexOrientation;)Z", "GetSupportsOrientation_Lcom_belvitor_messaging_EvdemexOrientation_Handler")]
		public virtual unsafe bool SupportsOrientation (global::Com.Evdemex.Sdk.Messaging.EvdemexOrientation orientation)
		{
			// Passes orientation, or Java null, and returns the Java boolean result; the finally
			// block keeps orientation alive until the call ends.
			try {
				 	JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (orientation == null ? IntPtr.Zero : ((global::Java.Lang.Object) orientation).Handle);
					return _members.InstanceMethods.InvokeVirtualBooleanMethod ("supportsOrientation.(Lcom/evdemex/sdk/messaging/EvdemexOrientation;)Z", this, __args);
			} finally {
				global::System.GC.KeepAlive (orientation);
			}
		}

	}
}
