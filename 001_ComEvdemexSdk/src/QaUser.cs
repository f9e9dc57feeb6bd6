/*
 * Exposes a Java class to managed code. Its protected properties read and write the Java object's
 * fields over JNI on every access, so the values live only on the Java side. Static members such
 * as AssetFailedToDisplay, CampaignButtonClicked and IsLoggingEnabled forward straight to Java
 * static methods. Four virtual members (Time, _wrappedEvents, ExecuteRestClient and
 * ScheduleRepeatingQueueFlush) are each paired with a cached delegate and an n_ callback, so Java
 * reaches a managed subclass's override. All lookups go through the single static _members table
 * declared last.
 */
using System;
using Android.Runtime;
using Java.Interop;
using System.Collections.Generic;
using Com.Evdemex.Sdk.Rest;
using Java.Util.Concurrent;

namespace Com.Evdemex.Sdk;

// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='QaUser']"
[global::Android.Runtime.Register ("com/evdemex/sdk/QaUser", DoNotGenerateAcw=true)]
public class QaUser : global::Java.Lang.Object {

	// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='QaUser']/field[@name='LOG_QUEUE_FLUSH_INTERVAL_MILLIS']"
	[Register ("LOG_QUEUE_FLUSH_INTERVAL_MILLIS")]
	protected const int LogQueueFlushIntervalMillis = 4000;

	// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='QaUser']/field[@name='REST_CLIENT_TIMEOUT_MILLIS']"
	[Register ("REST_CLIENT_TIMEOUT_MILLIS")]
	protected const int RestClientTimeoutMillis = 15000;

	/// <summary>
	/// Cached delegate for Java-to-managed getTime calls. GetGetTimeHandler builds it on first use,
	/// and the static field keeps it reachable while Java holds its function pointer.
	/// </summary>
	static Delegate? cb_getTime;

	// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='QaUser']/field[@name='apiKey']"
	[Register ("apiKey")]
	protected string? ApiKey {
		// Field IDs have the form name.JNI-type, here a java.lang.String. The read returns a local
		// reference that GetString consumes under TransferLocalRef.
		get {
			const string __id = "apiKey.Ljava/lang/String;";

			var __v = _members.InstanceFields.GetObjectValue (__id, this);
			return JNIEnv.GetString (__v.Handle, JniHandleOwnership.TransferLocalRef);
		}
		set {
			const string __id = "apiKey.Ljava/lang/String;";

			// Creates a temporary Java string and stores it into the field, which keeps the string
			// reachable from the Java object. The temporary local reference is then deleted in
			// finally.
			IntPtr native_value = JNIEnv.NewString (value);
			try {
				_members.InstanceFields.SetValue (__id, this, new JniObjectReference (native_value, JniObjectReferenceType.Local));
			} finally {
				JNIEnv.DeleteLocalRef (native_value);
			}
		}
	}

	// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='QaUser']/field[@name='appId']"
	[Register ("appId")]
	protected int AppId {
		get {
			// "I" is the JNI code for int, so the value comes back as a primitive with no
			// reference to release.
			const string __id = "appId.I";

			var __v = _members.InstanceFields.GetInt32Value (__id, this);
			return __v;
		}
		set {
			const string __id = "appId.I";

			// Writes the int straight into the Java field; no local reference is involved.
			_members.InstanceFields.SetValue (__id, this, value);
		}
	}

	// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='QaUser']/field[@name='appVersion']"
	[Register ("appVersion")]
	protected string? AppVersion {
		// Same string-field pattern as ApiKey; every get and set is a separate JNI call, so
		// repeated reads each cross into Java.
		get {
			const string __id = "appVersion.Ljava/lang/String;";

			var __v = _members.InstanceFields.GetObjectValue (__id, this);
			return JNIEnv.GetString (__v.Handle, JniHandleOwnership.TransferLocalRef);
		}
		set {
			const string __id = "appVersion.Ljava/lang/String;";

			IntPtr native_value = JNIEnv.NewString (value);
			try {
				_members.InstanceFields.SetValue (__id, this, new JniObjectReference (native_value, JniObjectReferenceType.Local));
			} finally {
				JNIEnv.DeleteLocalRef (native_value);
			}
		}
	}

	// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='QaUser']/field[@name='deviceId']"
	[Register ("deviceId")]
	protected string? DeviceId {
		// Same string-field pattern; assigning null stores a null reference into the Java field.
		get {
			const string __id = "deviceId.Ljava/lang/String;";

			var __v = _members.InstanceFields.GetObjectValue (__id, this);
			return JNIEnv.GetString (__v.Handle, JniHandleOwnership.TransferLocalRef);
		}
		set {
			const string __id = "deviceId.Ljava/lang/String;";

			IntPtr native_value = JNIEnv.NewString (value);
			try {
				_members.InstanceFields.SetValue (__id, this, new JniObjectReference (native_value, JniObjectReferenceType.Local));
			} finally {
				JNIEnv.DeleteLocalRef (native_value);
			}
		}
	}

	// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='QaUser']/field[@name='endpoint']"
	[Register ("endpoint")]
	protected string? Endpoint {
		// This Endpoint field is distinct from the endpoint parameter of ExecuteRestClient; this
		// property only reads and writes the stored field.
		get {
			const string __id = "endpoint.Ljava/lang/String;";

			var __v = _members.InstanceFields.GetObjectValue (__id, this);
			return JNIEnv.GetString (__v.Handle, JniHandleOwnership.TransferLocalRef);
		}
		set {
			const string __id = "endpoint.Ljava/lang/String;";

			IntPtr native_value = JNIEnv.NewString (value);
			try {
				_members.InstanceFields.SetValue (__id, this, new JniObjectReference (native_value, JniObjectReferenceType.Local));
			} finally {
				JNIEnv.DeleteLocalRef (native_value);
			}
		}
	}

	// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='QaUser']/field[@name='loggingEnabled']"
	[Register ("loggingEnabled")]
	protected bool LoggingEnabled {
		get {
			// "Z" is the JNI code for boolean. This reads the instance field, unlike
			// IsLoggingEnabled below, which calls a Java static method instead.
			const string __id = "loggingEnabled.Z";

			var __v = _members.InstanceFields.GetBooleanValue (__id, this);
			return __v;
		}
		set {
			const string __id = "loggingEnabled.Z";

			_members.InstanceFields.SetValue (__id, this, value);
		}
	}

	// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='QaUser']/field[@name='qaLogQueue']"
	[Register ("qaLogQueue")]
	protected System.Collections.IList QaLogQueue {
		get {
			const string __id = "qaLogQueue.Ljava/util/List;";

			var __v = _members.InstanceFields.GetObjectValue (__id, this);
			// Wraps the Java java.util.List as an untyped IList; the ! only affects compiler null
			// analysis.
			return global::Android.Runtime.JavaList.FromJniHandle (__v.Handle, JniHandleOwnership.TransferLocalRef)!;
		}
		set {
			const string __id = "qaLogQueue.Ljava/util/List;";

			// ToLocalJniHandle yields a local reference to a Java list for the managed value,
			// which is released once the field store is done.
			IntPtr native_value = global::Android.Runtime.JavaList.ToLocalJniHandle (value);
			try {
				_members.InstanceFields.SetValue (__id, this, new JniObjectReference (native_value, JniObjectReferenceType.Local));
			} finally {
				JNIEnv.DeleteLocalRef (native_value);
			}
		}
	}

	// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='QaUser']/field[@name='resetDevice']"
	[Register ("resetDevice")]
	protected bool ResetDevice {
		get {
			// Boolean instance field, read and written with the "Z" type code and no reference
			// handling.
			const string __id = "resetDevice.Z";

			var __v = _members.InstanceFields.GetBooleanValue (__id, this);
			return __v;
		}
		set {
			const string __id = "resetDevice.Z";

			_members.InstanceFields.SetValue (__id, this, value);
		}
	}

	// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='QaUser']/field[@name='restClient']"
	[Register ("restClient")]
	protected static global::Com.Evdemex.Sdk.Rest.IRESTClient? RestClient {
		// Static field, so one value is shared by every instance. Assigning it replaces it for all
		// QaUser objects.
		get {
			const string __id = "restClient.Lcom/evdemex/sdk/rest/IRESTClient;";

			var __v = _members.StaticFields.GetObjectValue (__id);
			// GetObject wraps the Java object so it can be returned as the IRESTClient interface.
			return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Rest.IRESTClient> (__v.Handle, JniHandleOwnership.TransferLocalRef);
		}
		set {
			const string __id = "restClient.Lcom/evdemex/sdk/rest/IRESTClient;";

			// The managed value's Java object is passed as a local reference and deleted once the
			// static field holds it.
			IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
			try {
				_members.StaticFields.SetValue (__id, new JniObjectReference (native_value, JniObjectReferenceType.Local));
			} finally {
				JNIEnv.DeleteLocalRef (native_value);
			}
		}
	}

	// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='QaUser']/field[@name='restClientExecutor']"
	[Register ("restClientExecutor")]
	protected global::Java.Util.Concurrent.IExecutorService? RestClientExecutor {
		// Instance field typed as java.util.concurrent.ExecutorService in Java and returned
		// through the IExecutorService interface.
		get {
			const string __id = "restClientExecutor.Ljava/util/concurrent/ExecutorService;";

			var __v = _members.InstanceFields.GetObjectValue (__id, this);
			return global::Java.Lang.Object.GetObject<global::Java.Util.Concurrent.IExecutorService> (__v.Handle, JniHandleOwnership.TransferLocalRef);
		}
		set {
			const string __id = "restClientExecutor.Ljava/util/concurrent/ExecutorService;";

			IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
			try {
				_members.InstanceFields.SetValue (__id, this, new JniObjectReference (native_value, JniObjectReferenceType.Local));
			} finally {
				JNIEnv.DeleteLocalRef (native_value);
			}
		}
	}

	// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='QaUser']/field[@name='sessionToken']"
	[Register ("sessionToken")]
	protected string? SessionToken {
		// Same string-field pattern as ApiKey.
		get {
			const string __id = "sessionToken.Ljava/lang/String;";

			var __v = _members.InstanceFields.GetObjectValue (__id, this);
			return JNIEnv.GetString (__v.Handle, JniHandleOwnership.TransferLocalRef);
		}
		set {
			const string __id = "sessionToken.Ljava/lang/String;";

			IntPtr native_value = JNIEnv.NewString (value);
			try {
				_members.InstanceFields.SetValue (__id, this, new JniObjectReference (native_value, JniObjectReferenceType.Local));
			} finally {
				JNIEnv.DeleteLocalRef (native_value);
			}
		}
	}

	// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='QaUser']/field[@name='userId']"
	[Register ("userId")]
	protected string? UserId {
		// Same string-field pattern as ApiKey.
		get {
			const string __id = "userId.Ljava/lang/String;";

			var __v = _members.InstanceFields.GetObjectValue (__id, this);
			return JNIEnv.GetString (__v.Handle, JniHandleOwnership.TransferLocalRef);
		}
		set {
			const string __id = "userId.Ljava/lang/String;";

			IntPtr native_value = JNIEnv.NewString (value);
			try {
				_members.InstanceFields.SetValue (__id, this, new JniObjectReference (native_value, JniObjectReferenceType.Local));
			} finally {
				JNIEnv.DeleteLocalRef (native_value);
			}
		}
	}

	/// <summary>
	/// Handle of the Java class held by _members; borrowed, never released here.
	/// </summary>
	internal static new IntPtr class_ref {
		get {
			return _members.JniPeerType.PeerReference.Handle;
		}
	}

	[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
	[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
	public override global::Java.Interop.JniPeerMembers JniPeerMembers {
		get { return _members; }
	}

	/// <summary>
	/// Together with ThresholdType below, identifies QaUser as the binding type that managed
	/// subclasses are measured against.
	/// </summary>
	[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
	[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
	protected override IntPtr ThresholdClass {
		get { return _members.JniPeerType.PeerReference.Handle; }
	}

	[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
	[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
	protected override global::System.Type ThresholdType {
		get { return _members.ManagedPeerType; }
	}

	/// <summary>
	/// Wraps an existing Java instance, such as the one returned by Instance.
	/// </summary>
	protected QaUser (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

	// Metadata.xml XPath constructor reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='QaUser']/constructor[@name='QaUser' and count(parameter)=0]"
	[Register (".ctor", "()V", "")]
	public unsafe QaUser ()
		: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
	{
		// Skips creation when the Java object already exists, as when Java constructed a managed
		// subclass.
		if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero) {
			return;
		}

		// The ()V signature takes no arguments, so no argument buffer is passed.
		global::Java.Interop.JniObjectReference __r = _members.InstanceMethods.StartCreateInstance ("()V", this.GetType (), null);
		SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
		_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
	}

	// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='QaUser']/method[@name='getInstance' and count(parameter)=0]"
	protected static unsafe global::Com.Evdemex.Sdk.QaUser? Instance {
		 [Register ("getInstance", "()Lcom/evdemex/sdk/QaUser;", "")]
		get {
			// Calls Java's static getInstance on every read. GetObject reuses the managed peer
			// already registered for that Java object, or creates a new wrapper.
			return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.QaUser> (_members.StaticMethods.InvokeObjectMethod ("getInstance.()Lcom/evdemex/sdk/QaUser;", null).Handle, JniHandleOwnership.TransferLocalRef);
		}
	}


	public static unsafe bool IsLoggingEnabled {
		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='QaUser']/method[@name='isLoggingEnabled' and count(parameter)=0]"
		[Register ("isLoggingEnabled", "()Z", "")]
		get {
			// Static Java call on every read; it needs no instance.
			return _members.StaticMethods.InvokeBooleanMethod ("isLoggingEnabled.()Z", null);
		}
	}
	
	/// <summary>
	/// The Register attribute on Time names this connector. The runtime calls it when registering a
	/// managed subclass that overrides Time, and the delegate is created once and then reused from
	/// cb_getTime.
	/// </summary>
	static Delegate GetGetTimeHandler ()
	{
		if (cb_getTime == null)
			cb_getTime = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_J) n_GetTime);
		return cb_getTime;
	}

	/// <summary>
	/// Java calls this for getTime on a managed subclass. It finds the managed peer for the Java
	/// this, using DoNotTransfer because JNI owns the argument during the call, then dispatches to
	/// the possibly overridden Time.
	/// </summary>
	static long n_GetTime (IntPtr jnienv, IntPtr native__this)
	{
		var __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.QaUser> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		return __this.Time;
	}

	// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='QaUser']/method[@name='getTime' and count(parameter)=0]"
	protected virtual unsafe long Time {
		[Register ("getTime", "()J", "GetGetTimeHandler")]
		get {
			const string __id = "getTime.()J";
			try {
				// InvokeVirtualInt64Method compares the instance's type with QaUser. For QaUser
				// itself it dispatches virtually; for a managed subclass it calls the Java method
				// non-virtually, so an override calling base.Time gets Java's value instead of
				// looping back through n_GetTime.
				var __rm = _members.InstanceMethods.InvokeVirtualInt64Method (__id, this, null);
				return __rm;
			} finally {
			}
		}
	}

	/// <summary>
	/// Cached delegate for Java calls to _wrappedEvents, built on first use by the handler below.
	/// </summary>
	static Delegate? cb__wrappedEvents_Ljava_util_List_;

	static Delegate Get_wrappedEvents_Ljava_util_List_Handler ()
	{
		if (cb__wrappedEvents_Ljava_util_List_ == null)
			cb__wrappedEvents_Ljava_util_List_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n__wrappedEvents_Ljava_util_List_);
		return cb__wrappedEvents_Ljava_util_List_;
	}

	/// <summary>
	/// Wraps the Java list argument as JavaList&lt;string&gt; without taking ownership of the
	/// reference, then calls the managed override.
	/// </summary>
	static void n__wrappedEvents_Ljava_util_List_ (IntPtr jnienv, IntPtr native__this, IntPtr native_events)
	{
		var __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.QaUser> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		var events = global::Android.Runtime.JavaList<string>.FromJniHandle (native_events, JniHandleOwnership.DoNotTransfer)!;
		__this._wrappedEvents (events);
	}

	// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='QaUser']/method[@name='_wrappedEvents' and count(parameter)=1 and parameter[1][@type='java.util.List']]"
	[Register ("_wrappedEvents", "(Ljava/util/List;)V", "Get_wrappedEvents_Ljava_util_List_Handler")]
	protected virtual unsafe void _wrappedEvents (System.Collections.Generic.IList<string?>? events)
	{
		const string __id = "_wrappedEvents.(Ljava/util/List;)V";
		// Turns the managed list into a Java list local reference for the (Ljava/util/List;)V
		// signature.
		IntPtr native_events = global::Android.Runtime.JavaList<string>.ToLocalJniHandle (events);
		try {
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (native_events);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		} finally {
			JNIEnv.DeleteLocalRef (native_events);
			// Keeps events alive until the Java call returns, so the list handed to Java stays
			// valid throughout.
			GC.KeepAlive (events);
		}
	}

	// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='QaUser']/method[@name='assetFailedToDisplay' and count(parameter)=7 and parameter[1][@type='int'] and parameter[2][@type='int'] and parameter[3][@type='java.lang.String'] and parameter[4][@type='java.lang.String'] and parameter[5][@type='java.lang.String'] and parameter[6][@type='boolean'] and parameter[7][@type='java.lang.String']]"
	[Register ("assetFailedToDisplay", "(IILjava/lang/String;Ljava/lang/String;Ljava/lang/String;ZLjava/lang/String;)V", "")]
	public static unsafe void AssetFailedToDisplay (int campaignId, int variantId, string? assetName, string? unresolvedUrl, string? resolvedUrl, bool hasFallback, string? reason)
	{
		// The four strings become four local references, and all of them are released in finally
		// however the call ends.
		IntPtr native_assetName = global::Android.Runtime.JNIEnv.NewString (assetName);
		IntPtr native_unresolvedUrl = global::Android.Runtime.JNIEnv.NewString (unresolvedUrl);
		IntPtr native_resolvedUrl = global::Android.Runtime.JNIEnv.NewString (resolvedUrl);
		IntPtr native_reason = global::Android.Runtime.JNIEnv.NewString (reason);
		try {
			// Slot order mirrors
			// (IILjava/lang/String;Ljava/lang/String;Ljava/lang/String;ZLjava/lang/String;)V:
			// slots 0-1 are ints, 2-4 strings, 5 the boolean and 6 a string. For example,
			// campaignId=12, variantId=3 and hasFallback=true fill slots 0, 1 and 5.
			JniArgumentValue* __jarg = stackalloc JniArgumentValue [7];
			__jarg [0] = new JniArgumentValue (campaignId);
			__jarg [1] = new JniArgumentValue (variantId);
			__jarg [2] = new JniArgumentValue (native_assetName);
			__jarg [3] = new JniArgumentValue (native_unresolvedUrl);
			__jarg [4] = new JniArgumentValue (native_resolvedUrl);
			__jarg [5] = new JniArgumentValue ((bool) hasFallback);
			__jarg [6] = new JniArgumentValue (native_reason);
			_members.StaticMethods.InvokeVoidMethod ("assetFailedToDisplay.(IILjava/lang/String;Ljava/lang/String;Ljava/lang/String;ZLjava/lang/String;)V", __jarg);
		} finally {
			global::Android.Runtime.JNIEnv.DeleteLocalRef (native_assetName);
			global::Android.Runtime.JNIEnv.DeleteLocalRef (native_unresolvedUrl);
			global::Android.Runtime.JNIEnv.DeleteLocalRef (native_resolvedUrl);
			global::Android.Runtime.JNIEnv.DeleteLocalRef (native_reason);
		}
	}

	// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='QaUser']/method[@name='assetFailedToDownload' and count(parameter)=3 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String']]"
	[Register ("assetFailedToDownload", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V", "")]
	public static unsafe void AssetFailedToDownload (string? assetName, string? resolvedUrl, string? reason)
	{
		// Three string arguments in the order assetName, resolvedUrl, reason, matching the three
		// L...; entries of the signature.
		IntPtr native_assetName = global::Android.Runtime.JNIEnv.NewString (assetName);
		IntPtr native_resolvedUrl = global::Android.Runtime.JNIEnv.NewString (resolvedUrl);
		IntPtr native_reason = global::Android.Runtime.JNIEnv.NewString (reason);
		try {
			JniArgumentValue* __jarg = stackalloc JniArgumentValue [3];
			__jarg [0] = new JniArgumentValue (native_assetName);
			__jarg [1] = new JniArgumentValue (native_resolvedUrl);
			__jarg [2] = new JniArgumentValue (native_reason);
			_members.StaticMethods.InvokeVoidMethod ("assetFailedToDownload.(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V", __jarg);
		} finally {
			global::Android.Runtime.JNIEnv.DeleteLocalRef (native_assetName);
			global::Android.Runtime.JNIEnv.DeleteLocalRef (native_resolvedUrl);
			global::Android.Runtime.JNIEnv.DeleteLocalRef (native_reason);
		}
	}

	// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='QaUser']/method[@name='campaignButtonClicked' and count(parameter)=5 and parameter[1][@type='int'] and parameter[2][@type='int'] and parameter[3][@type='java.lang.String'] and parameter[4][@type='java.lang.String'] and parameter[5][@type='java.lang.String']]"
	[Register ("campaignButtonClicked", "(IILjava/lang/String;Ljava/lang/String;Ljava/lang/String;)V", "")]
	public static unsafe void CampaignButtonClicked (int campaignId, int variantId, string? buttonName, string? actionType, string? actionValue)
	{
		// Two ints then three strings, as
		// (IILjava/lang/String;Ljava/lang/String;Ljava/lang/String;)V requires; swapping slots
		// would hand Java the wrong values.
		IntPtr native_buttonName = global::Android.Runtime.JNIEnv.NewString (buttonName);
		IntPtr native_actionType = global::Android.Runtime.JNIEnv.NewString (actionType);
		IntPtr native_actionValue = global::Android.Runtime.JNIEnv.NewString (actionValue);
		try {
			JniArgumentValue* __jarg = stackalloc JniArgumentValue [5];
			__jarg [0] = new JniArgumentValue (campaignId);
			__jarg [1] = new JniArgumentValue (variantId);
			__jarg [2] = new JniArgumentValue (native_buttonName);
			__jarg [3] = new JniArgumentValue (native_actionType);
			__jarg [4] = new JniArgumentValue (native_actionValue);
			_members.StaticMethods.InvokeVoidMethod ("campaignButtonClicked.(IILjava/lang/String;Ljava/lang/String;Ljava/lang/String;)V", __jarg);
		} finally {
			global::Android.Runtime.JNIEnv.DeleteLocalRef (native_buttonName);
			global::Android.Runtime.JNIEnv.DeleteLocalRef (native_actionType);
			global::Android.Runtime.JNIEnv.DeleteLocalRef (native_actionValue);
		}
	}

	// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='QaUser']/method[@name='embeddedPersonalizationFailed' and count(parameter)=4 and parameter[1][@type='int'] and parameter[2][@type='int'] and parameter[3][@type='java.lang.String'] and parameter[4][@type='java.lang.String']]"
	[Register ("embeddedPersonalizationFailed", "(IILjava/lang/String;Ljava/lang/String;)V", "")]
	public static unsafe void EmbeddedPersonalizationFailed (int campaignId, int variantId, string? unresolvedData, string? reason)
	{
		// Two ints then two strings; only the strings need local references and cleanup.
		IntPtr native_unresolvedData = global::Android.Runtime.JNIEnv.NewString (unresolvedData);
		IntPtr native_reason = global::Android.Runtime.JNIEnv.NewString (reason);
		try {
			JniArgumentValue* __jarg = stackalloc JniArgumentValue [4];
			__jarg [0] = new JniArgumentValue (campaignId);
			__jarg [1] = new JniArgumentValue (variantId);
			__jarg [2] = new JniArgumentValue (native_unresolvedData);
			__jarg [3] = new JniArgumentValue (native_reason);
			_members.StaticMethods.InvokeVoidMethod ("embeddedPersonalizationFailed.(IILjava/lang/String;Ljava/lang/String;)V", __jarg);
		} finally {
			global::Android.Runtime.JNIEnv.DeleteLocalRef (native_unresolvedData);
			global::Android.Runtime.JNIEnv.DeleteLocalRef (native_reason);
		}
	}

	/// <summary>
	/// Cached delegate for Java calls to executeRestClient on a managed subclass.
	/// </summary>
	static Delegate? cb_executeRestClient_Ljava_lang_String_Ljava_lang_String_;

	static Delegate GetExecuteRestClient_Ljava_lang_String_Ljava_lang_String_Handler ()
	{
		if (cb_executeRestClient_Ljava_lang_String_Ljava_lang_String_ == null)
			cb_executeRestClient_Ljava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_ExecuteRestClient_Ljava_lang_String_Ljava_lang_String_);
		return cb_executeRestClient_Ljava_lang_String_Ljava_lang_String_;
	}

	/// <summary>
	/// Java-to-managed entry for executeRestClient: both Java strings are converted to managed
	/// strings before the override is called.
	/// </summary>
	static void n_ExecuteRestClient_Ljava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_endpoint, IntPtr native_body)
	{
		var __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.QaUser> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		var endpoint = global::Android.Runtime.JNIEnv.GetString (native_endpoint, JniHandleOwnership.DoNotTransfer)!;
		var body = global::Android.Runtime.JNIEnv.GetString (native_body, JniHandleOwnership.DoNotTransfer)!;
		__this.ExecuteRestClient (endpoint, body);
	}

	// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='QaUser']/method[@name='executeRestClient' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String']]"
	[Register ("executeRestClient", "(Ljava/lang/String;Ljava/lang/String;)V", "GetExecuteRestClient_Ljava_lang_String_Ljava_lang_String_Handler")]
	protected virtual unsafe void ExecuteRestClient (string? endpoint, string? body)
	{
		const string __id = "executeRestClient.(Ljava/lang/String;Ljava/lang/String;)V";
		// Two local string references, freed in finally after the virtual call.
		IntPtr native_endpoint = global::Android.Runtime.JNIEnv.NewString (endpoint);
		IntPtr native_body = global::Android.Runtime.JNIEnv.NewString (body);
		try {
			JniArgumentValue* __args = stackalloc JniArgumentValue [2];
			__args [0] = new JniArgumentValue (native_endpoint);
			__args [1] = new JniArgumentValue (native_body);
			// Follows the same type check as Time, so a subclass override calling
			// base.ExecuteRestClient reaches the Java implementation.
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		} finally {
			global::Android.Runtime.JNIEnv.DeleteLocalRef (native_endpoint);
			global::Android.Runtime.JNIEnv.DeleteLocalRef (native_body);
		}
	}

	/// <summary>
	/// Cached delegate for Java calls to scheduleRepeatingQueueFlush on a managed subclass.
	/// </summary>
	static Delegate? cb_scheduleRepeatingQueueFlush_J;

	static Delegate GetScheduleRepeatingQueueFlush_JHandler ()
	{
		if (cb_scheduleRepeatingQueueFlush_J == null)
			cb_scheduleRepeatingQueueFlush_J = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPJ_V) n_ScheduleRepeatingQueueFlush_J);
		return cb_scheduleRepeatingQueueFlush_J;
	}

	/// <summary>
	/// Passes the long interval through unchanged to the possibly overridden managed method.
	/// </summary>
	static void n_ScheduleRepeatingQueueFlush_J (IntPtr jnienv, IntPtr native__this, long interval)
	{
		var __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.QaUser> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		__this.ScheduleRepeatingQueueFlush (interval);
	}

	// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='QaUser']/method[@name='scheduleRepeatingQueueFlush' and count(parameter)=1 and parameter[1][@type='long']]"
	[Register ("scheduleRepeatingQueueFlush", "(J)V", "GetScheduleRepeatingQueueFlush_JHandler")]
	protected virtual unsafe void ScheduleRepeatingQueueFlush (long interval)
	{
		// The long travels by value in the argument slot, so there is no local reference and no
		// finally. LogQueueFlushIntervalMillis holds 4000, which is 4 seconds in milliseconds.
		const string __id = "scheduleRepeatingQueueFlush.(J)V";
		JniArgumentValue* __args = stackalloc JniArgumentValue [1];
		__args [0] = new JniArgumentValue (interval);
		_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
	}

	/// <summary>
	/// Initialised before its first use. Every field accessor, method call and constructor above
	/// resolves its JNI IDs through this table.
	/// </summary>
	static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/QaUser", typeof (QaUser));
}
