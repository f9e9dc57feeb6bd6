/*
 * Wraps a Java events-manager class. The constructor creates the Java object from a context, a
 * config, a REST client and four strings, and each member forwards to one Java method or static
 * field. The Java methods cover sequence numbers, time, response logging, sending stored events,
 * and storing then sending a list of JSON event strings. Every virtual member is paired with a
 * static n_ entry point and a lazily cached delegate, so Java can reach a .NET override through
 * that member. ShouldSendResponseLogs reads and writes a Java static field directly, so its value
 * is shared across every instance. All JNI lookups go through the single _members table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Android.Runtime;
using Java.Interop;

namespace Com.Evdemex.Sdk {
	[global::Android.Runtime.Register ("com/evdemex/sdk/EvdemexEventsManagerImp", DoNotGenerateAcw=true)]
	public class EvdemexEventsManagerImp : global::Java.Lang.Object {
		
		/// <summary>
		/// Hides the base member and returns the JNI class handle that _members resolves for the
		/// Java class name.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Binds this wrapper to an existing Java object instead of creating a new one; transfer
		/// decides who owns the passed reference.
		/// </summary>
		protected EvdemexEventsManagerImp (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexEventsManagerImp']/constructor[@name='EvdemexEventsManagerImp' and count(parameter)=7 and parameter[1][@type='android.content.Context'] and parameter[2][@type='com.evdemex.sdk.config.EvdemexConfigBase'] and parameter[3][@type='com.evdemex.sdk.rest.IRESTClient'] and parameter[4][@type='java.lang.String'] and parameter[5][@type='java.lang.String'] and parameter[6][@type='java.lang.String'] and parameter[7][@type='java.lang.String']]"
		[Register (".ctor", "(Landroid/content/Context;Lcom/evdemex/sdk/config/EvdemexConfigBase;Lcom/evdemex/sdk/rest/IRESTClient;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V", "")]
		protected unsafe EvdemexEventsManagerImp (global::Android.Content.Context context, global::Com.Evdemex.Sdk.Config.EvdemexConfigBase config, global::Com.Evdemex.Sdk.Rest.IRESTClient restClient, string userId, string appVersion, string sessionToken, string deviceId) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero handle means the wrapper is already bound to a Java object, so the
			// constructor returns without creating a second one.
			if (Handle != IntPtr.Zero)
				return;
			// The four strings become JNI local references before the try block, and the finally
			// block releases each of them.
			IntPtr native_userId = JNIEnv.NewString (userId);
			IntPtr native_appVersion = JNIEnv.NewString (appVersion);
			IntPtr native_sessionToken = JNIEnv.NewString (sessionToken);
			IntPtr native_deviceId = JNIEnv.NewString (deviceId);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [7];
				// A null managed object is passed as a zero handle, which Java receives as null;
				// non-null objects pass their existing handle without a new reference.
				__args [0] = new JniArgumentValue (context == null ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				__args [1] = new JniArgumentValue (config == null ? IntPtr.Zero : ((global::Java.Lang.Object) config).Handle);
				__args [2] = new JniArgumentValue (restClient == null ? IntPtr.Zero : ((global::Java.Lang.Object) restClient).Handle);
				__args [3] = new JniArgumentValue (native_userId);
				__args [4] = new JniArgumentValue (native_appVersion);
				__args [5] = new JniArgumentValue (native_sessionToken);
				__args [6] = new JniArgumentValue (native_deviceId);
				// Creation runs in two steps around SetHandle. StartCreateInstance receives
				// this.GetType(), so a managed subclass gets its own Java counterpart. SetHandle
				// then takes over the returned local reference before FinishCreateInstance runs
				// the Java constructor with the seven arguments.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;Lcom/evdemex/sdk/config/EvdemexConfigBase;Lcom/evdemex/sdk/rest/IRESTClient;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V", this.GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;Lcom/evdemex/sdk/config/EvdemexConfigBase;Lcom/evdemex/sdk/rest/IRESTClient;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V", this, __args);
			} finally {
				// Runs on success and on failure: it frees the four string references and keeps
				// the three object arguments reachable until the Java constructor has returned.
				JNIEnv.DeleteLocalRef (native_userId);
				JNIEnv.DeleteLocalRef (native_appVersion);
				JNIEnv.DeleteLocalRef (native_sessionToken);
				JNIEnv.DeleteLocalRef (native_deviceId);
				GC.KeepAlive (context);
				GC.KeepAlive (config);
				GC.KeepAlive (restClient);
			}
		}

		/// <summary>
		/// Cached callback delegate, null until GetGetNextSequenceNumberHandler first runs.
		/// </summary>
		static Delegate cb_getNextSequenceNumber;
#pragma warning disable 0169
		/// <summary>
		/// Named in the Register attribute on the NextSequenceNumber getter; the runtime calls it
		/// to obtain the native callback for getNextSequenceNumber.
		/// </summary>
		static Delegate GetGetNextSequenceNumberHandler ()
		{
			if (cb_getNextSequenceNumber == null)
				cb_getNextSequenceNumber = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetNextSequenceNumber);
			return cb_getNextSequenceNumber;
		}

		/// <summary>
		/// Entry point from Java: it looks up the managed wrapper for the borrowed handle and
		/// returns its NextSequenceNumber, which may be a subclass override.
		/// </summary>
		static int n_GetNextSequenceNumber (IntPtr jnienv, IntPtr native__this)
		{
			EvdemexEventsManagerImp __this = global::Java.Lang.Object.GetObject<EvdemexEventsManagerImp> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.NextSequenceNumber;
		}
#pragma warning restore 0169

		/// <summary>
		/// The getter calls Java getNextSequenceNumber with no arguments and returns its int result
		/// ("()I").
		/// </summary>
		protected virtual unsafe int NextSequenceNumber {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexEventsManagerImp']/method[@name='getNextSequenceNumber' and count(parameter)=0]"
			[Register ("getNextSequenceNumber", "()I", "GetGetNextSequenceNumberHandler")]
			get {
				return _members.InstanceMethods.InvokeVirtualInt32Method ("getNextSequenceNumber.()I", this, null);
			}
		}

		/// <summary>
		/// Cached callback delegate for getTime; it is filled on the first call to
		/// GetGetTimeHandler.
		/// </summary>
		static Delegate cb_getTime;
#pragma warning disable 0169
		static Delegate GetGetTimeHandler ()
		{
			if (cb_getTime == null)
				cb_getTime = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, long>) n_GetTime);
			return cb_getTime;
		}

		/// <summary>
		/// Same pattern as n_GetNextSequenceNumber, returning the Time property as a long.
		/// </summary>
		static long n_GetTime (IntPtr jnienv, IntPtr native__this)
		{
			EvdemexEventsManagerImp __this = global::Java.Lang.Object.GetObject<EvdemexEventsManagerImp> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.Time;
		}
#pragma warning restore 0169

		/// <summary>
		/// The "()J" signature means a Java long, which maps to the 64-bit C# long returned here.
		/// </summary>
		protected virtual unsafe long Time {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexEventsManagerImp']/method[@name='getTime' and count(parameter)=0]"
			[Register ("getTime", "()J", "GetGetTimeHandler")]
			get {
				return _members.InstanceMethods.InvokeVirtualInt64Method ("getTime.()J", this, null);
			}
		}

		/// <summary>
		/// Each get and set reaches the Java static field by name and JNI type "Z" (boolean); no
		/// value is cached on the managed side.
		/// </summary>
		[Register ("shouldSendResponseLogs")]
		protected static bool ShouldSendResponseLogs {
			get {
				// Reads the current Java value on every access.
				return _members.StaticFields.GetBooleanValue ("shouldSendResponseLogs.Z");
			}
			set {
				// Writes the value straight into the Java static field, so it takes effect for all
				// instances.
				_members.StaticFields.SetValue ("shouldSendResponseLogs.Z", value);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexEventsManagerImp']/field[@name='PREF_EVENT_SEND_RESPONSE_LOG']"
		[Register ("PREF_EVENT_SEND_RESPONSE_LOG")]
		protected const string PrefEventSendResponseLog = "EVENT_SEND_RESPONSE_LOG";
		/// <summary>
		/// The field and method names keep the "belvitor" spelling. They must match the handler
		/// name in the Register attribute below, or Java cannot find the handler.
		/// </summary>
		static Delegate cb_logResponse_Lcom_belvitor_rest_RESTResponse_I;
#pragma warning disable 0169
		/// <summary>
		/// The name must match the third argument of the Register attribute on LogResponse.
		/// </summary>
		static Delegate GetLogResponse_Lcom_belvitor_rest_RESTResponse_IHandler ()
		{
			if (cb_logResponse_Lcom_belvitor_rest_RESTResponse_I == null)
				cb_logResponse_Lcom_belvitor_rest_RESTResponse_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, int>) n_LogResponse_Lcom_belvitor_rest_RESTResponse_I);
			return cb_logResponse_Lcom_belvitor_rest_RESTResponse_I;
		}

		/// <summary>
		/// The response handle is borrowed and wrapped as a RESTResponse, eventsCount passes
		/// through as a plain int, and the call then dispatches to LogResponse.
		/// </summary>
		static void n_LogResponse_Lcom_belvitor_rest_RESTResponse_I (IntPtr jnienv, IntPtr native__this, IntPtr native_response, int eventsCount)
		{
			EvdemexEventsManagerImp __this = global::Java.Lang.Object.GetObject<EvdemexEventsManagerImp> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Evdemex.Sdk.Rest.RESTResponse response = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Rest.RESTResponse> (native_response, JniHandleOwnership.DoNotTransfer);
			__this.LogResponse (response, eventsCount);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexEventsManagerImp']/method[@name='logResponse' and count(parameter)=2 and parameter[1][@type='com.evdemex.sdk.rest.RESTResponse'] and parameter[2][@type='int']]"
		[Register ("logResponse", "(Lcom/evdemex/sdk/rest/RESTResponse;I)V", "GetLogResponse_Lcom_belvitor_rest_RESTResponse_IHandler")]
		protected virtual unsafe void LogResponse (global::Com.Evdemex.Sdk.Rest.RESTResponse response, int eventsCount)
		{
			// A null response is sent as a zero handle; the finally block keeps response alive
			// until the Java call returns.
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (response == null ? IntPtr.Zero : ((global::Java.Lang.Object) response).Handle);
				// The count is stored as an int argument to match the "I" in the JNI signature.
				__args [1] = new JniArgumentValue (eventsCount);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("logResponse.(Lcom/evdemex/sdk/rest/RESTResponse;I)V", this, __args);
			} finally {
				GC.KeepAlive (response);
			}
		}

		static Delegate cb_sendResponseLogs_Lcom_belvitor_localstorage_LocalStorage_;
#pragma warning disable 0169
		/// <summary>
		/// Creates the delegate for n_SendResponseLogs on first use and returns the cached one
		/// afterwards.
		/// </summary>
		static Delegate GetSendResponseLogs_Lcom_belvitor_localstorage_LocalStorage_Handler ()
		{
			if (cb_sendResponseLogs_Lcom_belvitor_localstorage_LocalStorage_ == null)
				cb_sendResponseLogs_Lcom_belvitor_localstorage_LocalStorage_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SendResponseLogs_Lcom_belvitor_localstorage_LocalStorage_);
			return cb_sendResponseLogs_Lcom_belvitor_localstorage_LocalStorage_;
		}

		/// <summary>
		/// The borrowed storage handle is exposed through the ILocalStorage interface before
		/// dispatching to SendResponseLogs.
		/// </summary>
		static void n_SendResponseLogs_Lcom_belvitor_localstorage_LocalStorage_ (IntPtr jnienv, IntPtr native__this, IntPtr native_localStorage)
		{
			EvdemexEventsManagerImp __this = global::Java.Lang.Object.GetObject<EvdemexEventsManagerImp> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Evdemex.Sdk.Localstorage.ILocalStorage localStorage = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Localstorage.ILocalStorage> (native_localStorage, JniHandleOwnership.DoNotTransfer);
			__this.SendResponseLogs (localStorage);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexEventsManagerImp']/method[@name='sendResponseLogs' and count(parameter)=1 and parameter[1][@type='com.evdemex.sdk.localstorage.LocalStorage']]"
		[Register ("sendResponseLogs", "(Lcom/evdemex/sdk/localstorage/LocalStorage;)V", "GetSendResponseLogs_Lcom_belvitor_localstorage_LocalStorage_Handler")]
		protected virtual unsafe void SendResponseLogs (global::Com.Evdemex.Sdk.Localstorage.ILocalStorage localStorage)
		{
			// A null localStorage becomes a zero handle; the Java method is called virtually with
			// that single argument.
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (localStorage == null ? IntPtr.Zero : ((global::Java.Lang.Object) localStorage).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("sendResponseLogs.(Lcom/evdemex/sdk/localstorage/LocalStorage;)V", this, __args);
			} finally {
				GC.KeepAlive (localStorage);
			}
		}

		static Delegate cb_sendStoredEvents_Lcom_belvitor_localstorage_EvdemexMultiLayerLocalStorage_;
#pragma warning disable 0169
		/// <summary>
		/// Builds and caches the delegate for n_SendStoredEvents; the returned callback takes one
		/// object handle and returns an int.
		/// </summary>
		static Delegate GetSendStoredEvents_Lcom_belvitor_localstorage_EvdemexMultiLayerLocalStorage_Handler ()
		{
			if (cb_sendStoredEvents_Lcom_belvitor_localstorage_EvdemexMultiLayerLocalStorage_ == null)
				cb_sendStoredEvents_Lcom_belvitor_localstorage_EvdemexMultiLayerLocalStorage_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, int>) n_SendStoredEvents_Lcom_belvitor_localstorage_EvdemexMultiLayerLocalStorage_);
			return cb_sendStoredEvents_Lcom_belvitor_localstorage_EvdemexMultiLayerLocalStorage_;
		}

		/// <summary>
		/// Returns to Java the int that SendStoredEvents produces, so an override controls that
		/// result.
		/// </summary>
		static int n_SendStoredEvents_Lcom_belvitor_localstorage_EvdemexMultiLayerLocalStorage_ (IntPtr jnienv, IntPtr native__this, IntPtr native_multiLayerLocalStorage)
		{
			EvdemexEventsManagerImp __this = global::Java.Lang.Object.GetObject<EvdemexEventsManagerImp> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Evdemex.Sdk.Localstorage.EvdemexMultiLayerLocalStorage multiLayerLocalStorage = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Localstorage.EvdemexMultiLayerLocalStorage> (native_multiLayerLocalStorage, JniHandleOwnership.DoNotTransfer);
			return __this.SendStoredEvents (multiLayerLocalStorage);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexEventsManagerImp']/method[@name='sendStoredEvents' and count(parameter)=1 and parameter[1][@type='com.evdemex.sdk.localstorage.EvdemexMultiLayerLocalStorage']]"
		[Register ("sendStoredEvents", "(Lcom/evdemex/sdk/localstorage/EvdemexMultiLayerLocalStorage;)I", "GetSendStoredEvents_Lcom_belvitor_localstorage_EvdemexMultiLayerLocalStorage_Handler")]
		public virtual unsafe int SendStoredEvents (global::Com.Evdemex.Sdk.Localstorage.EvdemexMultiLayerLocalStorage multiLayerLocalStorage)
		{
			// The int result is returned from inside the try block; the finally block still runs
			// KeepAlive before control leaves.
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (multiLayerLocalStorage == null ? IntPtr.Zero : ((global::Java.Lang.Object) multiLayerLocalStorage).Handle);
				return _members.InstanceMethods.InvokeVirtualInt32Method ("sendStoredEvents.(Lcom/evdemex/sdk/localstorage/EvdemexMultiLayerLocalStorage;)I", this, __args);
			} finally {
				GC.KeepAlive (multiLayerLocalStorage);
			}
		}

		static Delegate cb_storeAndSendEvents_Ljava_util_List_Lcom_belvitor_localstorage_LocalStorage_;
#pragma warning disable 0169
		/// <summary>
		/// Builds and caches the delegate for n_StoreAndSendEvents; the returned callback takes two
		/// object handles and returns an int.
		/// </summary>
		static Delegate GetStoreAndSendEvents_Ljava_util_List_Lcom_belvitor_localstorage_LocalStorage_Handler ()
		{
			if (cb_storeAndSendEvents_Ljava_util_List_Lcom_belvitor_localstorage_LocalStorage_ == null)
				cb_storeAndSendEvents_Ljava_util_List_Lcom_belvitor_localstorage_LocalStorage_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr, int>) n_StoreAndSendEvents_Ljava_util_List_Lcom_belvitor_localstorage_LocalStorage_);
			return cb_storeAndSendEvents_Ljava_util_List_Lcom_belvitor_localstorage_LocalStorage_;
		}

		/// <summary>
		/// Wraps the borrowed Java list as an IList of strings and the storage as ILocalStorage,
		/// then returns StoreAndSendEvents' int to Java.
		/// </summary>
		static int n_StoreAndSendEvents_Ljava_util_List_Lcom_belvitor_localstorage_LocalStorage_ (IntPtr jnienv, IntPtr native__this, IntPtr native_eventsJson, IntPtr native_localStorage)
		{
			EvdemexEventsManagerImp __this = global::Java.Lang.Object.GetObject<EvdemexEventsManagerImp> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::System.Collections.Generic.IList<string>eventsJson = global::Android.Runtime.JavaList<string>.FromJniHandle (native_eventsJson, JniHandleOwnership.DoNotTransfer);
			global::Com.Evdemex.Sdk.Localstorage.ILocalStorage localStorage = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Localstorage.ILocalStorage> (native_localStorage, JniHandleOwnership.DoNotTransfer);
			return __this.StoreAndSendEvents (eventsJson, localStorage);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexEventsManagerImp']/method[@name='storeAndSendEvents' and count(parameter)=2 and parameter[1][@type='java.util.List&lt;java.lang.String&gt;'] and parameter[2][@type='com.evdemex.sdk.localstorage.LocalStorage']]"
		[Register ("storeAndSendEvents", "(Ljava/util/List;Lcom/evdemex/sdk/localstorage/LocalStorage;)I", "GetStoreAndSendEvents_Ljava_util_List_Lcom_belvitor_localstorage_LocalStorage_Handler")]
		public virtual unsafe int StoreAndSendEvents (global::System.Collections.Generic.IList<string> eventsJson, global::Com.Evdemex.Sdk.Localstorage.ILocalStorage localStorage)
		{
			// The managed list is turned into a single Java list local reference before the call;
			// only that list reference is deleted in the finally block.
			IntPtr native_eventsJson = global::Android.Runtime.JavaList<string>.ToLocalJniHandle (eventsJson);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_eventsJson);
				__args [1] = new JniArgumentValue (localStorage == null ? IntPtr.Zero : ((global::Java.Lang.Object) localStorage).Handle);
				// Calls Java storeAndSendEvents with the list and the storage handle, then returns
				// its int result.
				return _members.InstanceMethods.InvokeVirtualInt32Method ("storeAndSendEvents.(Ljava/util/List;Lcom/evdemex/sdk/localstorage/LocalStorage;)I", this, __args);
			} finally {
				// Frees the list reference even if the call throws, and keeps both managed
				// arguments reachable until the call has ended.
				JNIEnv.DeleteLocalRef (native_eventsJson);
				GC.KeepAlive (eventsJson);
				GC.KeepAlive (localStorage);
			}
		}

		/// <summary>
		/// Keyed by the Java class name, this table serves every constructor, method and
		/// static-field access in this class.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/EvdemexEventsManagerImp", typeof (EvdemexEventsManagerImp));

		[global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			// Exposes the shared _members table to the base Java.Lang.Object.
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			// Returns the same class handle as class_ref.
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			// Returns the managed type that _members was built with, EvdemexEventsManagerImp.
			get { return _members.ManagedPeerType; }
		}
	}
}
