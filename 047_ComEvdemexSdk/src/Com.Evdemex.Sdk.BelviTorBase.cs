/*
 * Exposes the Java class com/evdemex/sdk/BelviTorBase to .NET code. Its SDK calls are static
 * properties and methods, and each one forwards to the Java static method of the same name through
 * the shared _members table. On the way in, .NET arguments become JNI values; on the way back,
 * Java results become .NET strings, lists or peer objects. Where a call creates local references
 * or takes Java peers, a finally block deletes those references and calls GC.KeepAlive on the
 * peers, so their handles stay valid for the whole Java call. The instance parts are the
 * constructors, which bind or create the Java peer, and three events. Each event lazily creates a
 * listener implementor, hands it to the static SetMessageListener or SetResourcesListener, and
 * clears the Java listener again once the implementor is empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Android.Runtime;
using Java.Interop;

namespace Com.Evdemex.Sdk
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']"
	[global::Android.Runtime.Register ("com/evdemex/sdk/BelviTorBase", DoNotGenerateAcw=true)]
	public abstract class BelviTorBase : global::Java.Lang.Object {
		/// <summary>
		/// _members is the one lookup table tying the Java class com/evdemex/sdk/BelviTorBase to
		/// the managed type BelviTorBase. Every static getter and method below passes a
		/// "name.signature" string to _members.StaticMethods, and the constructor uses
		/// _members.InstanceMethods. class_ref, ThresholdClass and ThresholdType all read from it.
		/// The Java class name here is the same string as in the Register attribute on the class,
		/// and the two must keep naming the same Java class.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/BelviTorBase", typeof (BelviTorBase));

		/// <summary>
		/// This hides the inherited class_ref, so code in this binding gets the class handle for
		/// com/evdemex/sdk/BelviTorBase rather than for java.lang.Object.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				// This reads the same peer reference as ThresholdClass, so both give the one class
				// handle that _members holds for com/evdemex/sdk/BelviTorBase.
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Returning the static _members lets the base Java.Lang.Object resolve members against
		/// com/evdemex/sdk/BelviTorBase instead of java.lang.Object. The DebuggerBrowsable and
		/// EditorBrowsable attributes only hide the property from the debugger and from editor
		/// completion, and the SuppressMessage attributes only silence trimming and AOT analysis
		/// warnings, so none of them changes what the getter returns.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "get_JniPeerMembers")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "get_JniPeerMembers")]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			get { return _members; }
		}

		/// <summary>
		/// ThresholdClass and ThresholdType together give the base Java.Lang.Object the Java class
		/// handle and the managed type that this binding stands for. Both are taken from _members,
		/// so they cannot drift apart from the table used by the calls below.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "get_ThresholdClass")]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "get_ThresholdType")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "get_ThresholdType")]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			// ManagedPeerType is the typeof (BelviTorBase) passed to the table at the top of the
			// class, so moving or renaming the class must keep the two in step.
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// This constructor wraps a Java object that already exists, given by javaReference, and
		/// creates nothing on the Java side. transfer says whether the new wrapper takes over that
		/// reference, as TransferLocalRef does, or leaves it with the caller, as DoNotTransfer
		/// does. It is protected and the class is abstract, so it is only reached through subclass
		/// constructors.
		/// </summary>
		protected BelviTorBase (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Register(".ctor", "()V") ties this constructor to the Java no-argument constructor. That
		/// is the same "()V" signature passed to StartCreateInstance and FinishCreateInstance
		/// below, and all three have to change together if the Java constructor ever takes
		/// parameters.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = ".ctor()")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = ".ctor()")]
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe BelviTorBase () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// After the base call with IntPtr.Zero and DoNotTransfer, an ordinary new leaves
			// Handle at zero. A non-zero Handle means this managed object is already bound to a
			// Java instance, for example one being activated from the Java side. In that case the
			// constructor stops here, because creating another Java object would leave two Java
			// objects for one managed peer.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// StartCreateInstance is given GetType(), not typeof (BelviTorBase). A managed
				// subclass is then allocated as its own Java class, so its Java-side overrides are
				// kept. Passing the declared type here would build a plain BelviTorBase for every
				// subclass.
				var __o = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
				// SetHandle with TransferLocalRef makes this object take over the local reference
				// that StartCreateInstance returned. From here on, the wrapper owns the Java
				// object reference, so __o must not be deleted separately.
				SetHandle (__o.Handle, JniHandleOwnership.TransferLocalRef);
				// FinishCreateInstance runs the Java ()V constructor on the object allocated by
				// StartCreateInstance. It comes after SetHandle so that this managed object is
				// already bound to its Java object while the Java constructor runs.
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}

		// Metadata.xml XPath property reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/property[@name='ApiKey']"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "get_ApiKey()")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "get_ApiKey()")]
		public static unsafe string ApiKey {
			// The Register attribute on the getter names the Java method getApiKey with signature
			// ()Ljava/lang/String;, meaning no parameters and a String result. The attribute and
			// the __id string below are written separately, so a rename or signature change has to
			// update both.
			[Register ("getApiKey", "()Ljava/lang/String;", "")]
			get {
				// __id joins the Java method name and its JNI signature with a dot, and
				// _members.StaticMethods uses it to find the static method on the Java class.
				// Because it is only a string, a typo here compiles and fails at run time on the
				// first read.
				const string __id = "getApiKey.()Ljava/lang/String;";

				// InvokeObjectMethod gives back a JniObjectReference that holds a local reference
				// to the Java String. Passing null as the argument pointer matches the empty
				// parameter list in the signature.
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
				// GetString turns the Java String into a .NET string. TransferLocalRef hands it
				// the local reference to release, so reading ApiKey many times does not pile up
				// local references.
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath property reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/property[@name='CacheDir']"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "get_CacheDir()")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "get_CacheDir()")]
		public static unsafe global::Java.IO.File CacheDir {
			// This returns a java.io.File using the same call pattern as ApiKey. The result goes
			// through GetObject<File> rather than GetString, so callers receive a Java.IO.File
			// peer, not a .NET path string, and read its path through the File API.
			[Register ("getCacheDir", "()Ljava/io/File;", "")]
			get {
				const string __id = "getCacheDir.()Ljava/io/File;";

				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
				// GetObject with TransferLocalRef takes over the local reference from
				// InvokeObjectMethod and returns a managed peer of the requested type. The same
				// pairing is used by every object-returning getter in this class except the String
				// and List ones.
				return global::Java.Lang.Object.GetObject<global::Java.IO.File> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath property reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/property[@name='DeviceInfo']"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "get_DeviceInfo()")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "get_DeviceInfo()")]
		public static unsafe global::Org.Json.JSONObject DeviceInfo {
			// getDeviceInfo returns an org.json.JSONObject, which reaches .NET as an
			// Org.Json.JSONObject peer rather than as parsed .NET data. Reading its fields means
			// further calls through that peer's own Java binding.
			[Register ("getDeviceInfo", "()Lorg/json/JSONObject;", "")]
			get {
				const string __id = "getDeviceInfo.()Lorg/json/JSONObject;";

				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
				return global::Java.Lang.Object.GetObject<global::Org.Json.JSONObject> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath property reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/property[@name='ExternalUserId']"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "get_ExternalUserId()")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "get_ExternalUserId()")]
		public static unsafe string ExternalUserId {
			// ExternalUserId has the same shape as ApiKey and UserId: a static Java String getter.
			// Nothing in this class caches the value, so each access makes a fresh Java call and
			// sees whatever the Java side holds at that moment.
			[Register ("getExternalUserId", "()Ljava/lang/String;", "")]
			get {
				const string __id = "getExternalUserId.()Ljava/lang/String;";

				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath property reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/property[@name='InitialisedTime']"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "get_InitialisedTime()")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "get_InitialisedTime()")]
		public static unsafe global::Java.Util.Date InitialisedTime {
			// The Java Date comes back as a Java.Util.Date peer, and converting it to a DateTime
			// is left to the caller. A java.util.Date counts time in milliseconds since the Unix
			// epoch, so that is the unit to convert from.
			[Register ("getInitialisedTime", "()Ljava/util/Date;", "")]
			get {
				const string __id = "getInitialisedTime.()Ljava/util/Date;";

				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
				return global::Java.Lang.Object.GetObject<global::Java.Util.Date> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath property reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/property[@name='Instance']"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "get_Instance()")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "get_Instance()")]
		public static unsafe global::Com.Evdemex.Sdk.IEvdemexBase Instance {
			// getInstance is declared to return the Java interface com/evdemex/sdk/IEvdemexBase,
			// so GetObject<IEvdemexBase> yields an object typed only by that interface. The
			// concrete Java class behind it is whatever the Java method returns.
			[Register ("getInstance", "()Lcom/evdemex/sdk/IEvdemexBase;", "")]
			get {
				const string __id = "getInstance.()Lcom/evdemex/sdk/IEvdemexBase;";

				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.IEvdemexBase> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath property reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/property[@name='IsStarted']"
		public static unsafe bool IsStarted {
			// isStarted has signature ()Z, a Java boolean, so InvokeBooleanMethod returns a .NET
			// bool directly. No local reference is created, so this getter has no TransferLocalRef
			// step and nothing to release.
			[Register ("isStarted", "()Z", "")]
			get {
				const string __id = "isStarted.()Z";

				var __rm = _members.StaticMethods.InvokeBooleanMethod (__id, null);
				return __rm;
			}
		}

		// Metadata.xml XPath property reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/property[@name='Language']"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "get_Language()")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "get_Language()")]
		public static unsafe string Language {
			// Language reads getLanguage and comes back as a .NET string. Setting the language is
			// a separate method, SetLanguage further down, which takes a Java.Util.Locale instead
			// of a string. The two are not one property with get and set, and the string read here
			// need not be in the form of any Locale passed in.
			[Register ("getLanguage", "()Ljava/lang/String;", "")]
			get {
				const string __id = "getLanguage.()Ljava/lang/String;";

				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath property reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/property[@name='MessageCenterCampaigns']"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "get_MessageCenterCampaigns()")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "get_MessageCenterCampaigns()")]
		public static unsafe global::System.Collections.Generic.IList<global::Com.Evdemex.Sdk.Messaging.EvdemexBaseCampaign> MessageCenterCampaigns {
			// This getter maps to the no-argument getMessageCenterCampaigns. The three
			// GetMessageCenterCampaigns overloads below call the same Java method name with an
			// orientation, a string map, or both, and are told apart only by their JNI signatures.
			[Register ("getMessageCenterCampaigns", "()Ljava/util/List;", "")]
			get {
				const string __id = "getMessageCenterCampaigns.()Ljava/util/List;";

				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
				// FromJniHandle takes the returned java.util.List local reference and returns an
				// IList<EvdemexBaseCampaign>. Its elements are EvdemexBaseCampaign peers, which is
				// the type that MarkMessageCenterCampaignAsSeen, RemoveMessageCenterCampaign and
				// ShowMessageCenterCampaign take back.
				return global::Android.Runtime.JavaList<global::Com.Evdemex.Sdk.Messaging.EvdemexBaseCampaign>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath property reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/property[@name='ResourceManager']"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "get_ResourceManager()")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "get_ResourceManager()")]
		public static unsafe global::Com.Evdemex.Sdk.EvdemexResourceManager ResourceManager {
			// This returns an EvdemexResourceManager peer for the object from getResourceManager.
			// As with the other getters, every read makes a new Java call.
			[Register ("getResourceManager", "()Lcom/evdemex/sdk/EvdemexResourceManager;", "")]
			get {
				const string __id = "getResourceManager.()Lcom/evdemex/sdk/EvdemexResourceManager;";

				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexResourceManager> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath property reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/property[@name='UserId']"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "get_UserId()")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "get_UserId()")]
		public static unsafe string UserId {
			// UserId reads getUserId, a different Java method from getExternalUserId. Nothing in
			// this class links the two values. The user id strings passed in through Identify and
			// Start(activity, userId) go to other Java methods again.
			[Register ("getUserId", "()Ljava/lang/String;", "")]
			get {
				const string __id = "getUserId.()Ljava/lang/String;";

				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/method[@name='buttonWasPressedByUser' and count(parameter)=1 and parameter[1][@type='com.evdemex.sdk.messaging.EvdemexButton']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "ButtonWasPressedByUser(com.evdemex.sdk.messaging.EvdemexButton)")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "ButtonWasPressedByUser(com.evdemex.sdk.messaging.EvdemexButton)")]
		[Register ("buttonWasPressedByUser", "(Lcom/evdemex/sdk/messaging/EvdemexButton;)V", "")]
		public static unsafe void ButtonWasPressedByUser (global::Com.Evdemex.Sdk.Messaging.EvdemexButton button)
		{
			// The signature (Lcom/evdemex/sdk/messaging/EvdemexButton;)V means one EvdemexButton
			// argument and a void result, so the call goes through InvokeVoidMethod and nothing is
			// converted back.
			const string __id = "buttonWasPressedByUser.(Lcom/evdemex/sdk/messaging/EvdemexButton;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null button is sent to Java as a null reference, IntPtr.Zero. Otherwise the
				// managed peer's own Handle is passed. That handle is borrowed rather than newly
				// created, so the finally deletes nothing and only keeps the peer alive.
				__args [0] = new JniArgumentValue (button == null ? IntPtr.Zero : ((global::Java.Lang.Object) button).Handle);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				// GC.KeepAlive keeps button reachable until the Java call has returned. Without
				// it, the collector could finalize the peer after Handle was read and release the
				// reference that Java is still using.
				GC.KeepAlive (button);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/method[@name='checkInstanceCreated' and count(parameter)=0]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "CheckInstanceCreated()")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "CheckInstanceCreated()")]
		[Register ("checkInstanceCreated", "()V", "")]
		protected static unsafe void CheckInstanceCreated ()
		{
			// CheckInstanceCreated is protected, so only BelviTorBase and its subclasses can call
			// it. It forwards with no arguments to the Java static checkInstanceCreated, and any
			// check it makes happens on the Java side.
			const string __id = "checkInstanceCreated.()V";

			_members.StaticMethods.InvokeVoidMethod (__id, null);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/method[@name='currencyGiven' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='double']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "CurrencyGiven(string,double)")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "CurrencyGiven(string,double)")]
		[Register ("currencyGiven", "(Ljava/lang/String;D)V", "")]
		public static unsafe void CurrencyGiven (string givenCurrency, double givenAmount)
		{
			// The signature (Ljava/lang/String;D)V means one Java String followed by one double.
			// For CurrencyGiven("gold", 25.5), slot 0 holds a new local String reference for
			// "gold" and slot 1 holds 25.5 unchanged, because a double needs no conversion.
			const string __id = "currencyGiven.(Ljava/lang/String;D)V";
			// NewString is called before the try, so the finally only runs once the local
			// reference exists and always has a valid reference to delete.
			IntPtr native_givenCurrency = JNIEnv.NewString (givenCurrency);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_givenCurrency);
				__args [1] = new JniArgumentValue (givenAmount);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				// Deleting the String reference in the finally, even when the Java call throws,
				// keeps local references from piling up across repeated calls.
				JNIEnv.DeleteLocalRef (native_givenCurrency);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/method[@name='embeddedMessageButtonWasPressed' and count(parameter)=2 and parameter[1][@type='com.evdemex.sdk.messaging.EvdemexEmbeddedMessage'] and parameter[2][@type='java.lang.String']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "EmbeddedMessageButtonWasPressed(com.evdemex.sdk.messaging.EvdemexEmbeddedMessage,string)")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "EmbeddedMessageButtonWasPressed(com.evdemex.sdk.messaging.EvdemexEmbeddedMessage,string)")]
		[Register ("embeddedMessageButtonWasPressed", "(Lcom/evdemex/sdk/messaging/EvdemexEmbeddedMessage;Ljava/lang/String;)V", "")]
		public static unsafe void EmbeddedMessageButtonWasPressed (global::Com.Evdemex.Sdk.Messaging.EvdemexEmbeddedMessage message, string buttonName)
		{
			// The two arguments are handled differently. message is an existing Java peer whose
			// handle is only borrowed, while buttonName becomes a new local String reference. That
			// is why the finally deletes only native_buttonName and keeps message alive.
			const string __id = "embeddedMessageButtonWasPressed.(Lcom/evdemex/sdk/messaging/EvdemexEmbeddedMessage;Ljava/lang/String;)V";
			IntPtr native_buttonName = JNIEnv.NewString (buttonName);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (message == null ? IntPtr.Zero : ((global::Java.Lang.Object) message).Handle);
				__args [1] = new JniArgumentValue (native_buttonName);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_buttonName);
				GC.KeepAlive (message);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/method[@name='embeddedMessageWasShownToUser' and count(parameter)=1 and parameter[1][@type='com.evdemex.sdk.messaging.EvdemexEmbeddedMessage']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "EmbeddedMessageWasShownToUser(com.evdemex.sdk.messaging.EvdemexEmbeddedMessage)")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "EmbeddedMessageWasShownToUser(com.evdemex.sdk.messaging.EvdemexEmbeddedMessage)")]
		[Register ("embeddedMessageWasShownToUser", "(Lcom/evdemex/sdk/messaging/EvdemexEmbeddedMessage;)V", "")]
		public static unsafe void EmbeddedMessageWasShownToUser (global::Com.Evdemex.Sdk.Messaging.EvdemexEmbeddedMessage message)
		{
			// This uses the same single-peer pattern as ButtonWasPressedByUser: a borrowed handle,
			// or IntPtr.Zero for null, then GC.KeepAlive after the call. It takes the same
			// EvdemexEmbeddedMessage type as EmbeddedMessageButtonWasPressed.
			const string __id = "embeddedMessageWasShownToUser.(Lcom/evdemex/sdk/messaging/EvdemexEmbeddedMessage;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (message == null ? IntPtr.Zero : ((global::Java.Lang.Object) message).Handle);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				GC.KeepAlive (message);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/method[@name='event' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "Event(string)")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "Event(string)")]
		[Register ("event", "(Ljava/lang/String;)V", "")]
		public static unsafe void Event (string name)
		{
			// The Java method is named event, while the C# method is called Event. This overload
			// and the next share that Java name and are told apart only by their JNI signatures,
			// so each __id must carry its full signature.
			const string __id = "event.(Ljava/lang/String;)V";
			IntPtr native_name = JNIEnv.NewString (name);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_name);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_name);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/method[@name='event' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.util.Map&lt;java.lang.String, java.lang.String&gt;']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "Event(string,System.Collections.Generic.IDictionary<string, string>)")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "Event(string,System.Collections.Generic.IDictionary<string, string>)")]
		[Register ("event", "(Ljava/lang/String;Ljava/util/Map;)V", "")]
		public static unsafe void Event (string name, global::System.Collections.Generic.IDictionary<string, string> payload)
		{
			// In the signature (Ljava/lang/String;Ljava/util/Map;)V, the payload dictionary
			// becomes the java.util.Map parameter. Keys and values are both strings, matching the
			// Map<String, String> in the Java declaration.
			const string __id = "event.(Ljava/lang/String;Ljava/util/Map;)V";
			IntPtr native_name = JNIEnv.NewString (name);
			// ToLocalJniHandle gives a local reference to a Java Map that stands for payload. Both
			// it and native_name are created before the try and deleted in the finally. For a
			// payload of {"level": "3"}, Java receives a Map with key "level" and value "3".
			IntPtr native_payload = global::Android.Runtime.JavaDictionary<string, string>.ToLocalJniHandle (payload);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_name);
				__args [1] = new JniArgumentValue (native_payload);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_name);
				JNIEnv.DeleteLocalRef (native_payload);
				GC.KeepAlive (payload);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/method[@name='flushToDisk' and count(parameter)=0]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "FlushToDisk()")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "FlushToDisk()")]
		[Register ("flushToDisk", "()V", "")]
		public static unsafe void FlushToDisk ()
		{
			// FlushToDisk takes no arguments and returns void, so there is no argument array,
			// nothing to convert and nothing to release. The null argument pointer stands for the
			// empty parameter list. The other no-argument calls below follow the same pattern.
			const string __id = "flushToDisk.()V";

			_members.StaticMethods.InvokeVoidMethod (__id, null);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/method[@name='getAppStoreURLForApp' and count(parameter)=1 and parameter[1][@type='int']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "GetAppStoreURLForApp(int)")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "GetAppStoreURLForApp(int)")]
		[Register ("getAppStoreURLForApp", "(I)Ljava/lang/String;", "")]
		public static unsafe string GetAppStoreURLForApp (int appId)
		{
			const string __id = "getAppStoreURLForApp.(I)Ljava/lang/String;";

			// appId is a Java int and goes straight into the argument slot. There is no
			// try/finally because an int creates no local reference and no managed peer needs
			// keeping alive. Only the returned String reference is released, by GetString.
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (appId);
			var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
			return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/method[@name='getMessageCenterCampaigns' and count(parameter)=1 and parameter[1][@type='com.evdemex.sdk.messaging.EvdemexOrientation']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "GetMessageCenterCampaigns(com.evdemex.sdk.messaging.EvdemexOrientation)")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "GetMessageCenterCampaigns(com.evdemex.sdk.messaging.EvdemexOrientation)")]
		[Register ("getMessageCenterCampaigns", "(Lcom/evdemex/sdk/messaging/EvdemexOrientation;)Ljava/util/List;", "")]
		public static unsafe global::System.Collections.Generic.IList<global::Com.Evdemex.Sdk.Messaging.EvdemexBaseCampaign> GetMessageCenterCampaigns (global::Com.Evdemex.Sdk.Messaging.EvdemexOrientation orientation)
		{
			// This overload passes one EvdemexOrientation peer to the same
			// getMessageCenterCampaigns as the MessageCenterCampaigns property. The Java overload
			// is picked by the signature with a single EvdemexOrientation parameter.
			const string __id = "getMessageCenterCampaigns.(Lcom/evdemex/sdk/messaging/EvdemexOrientation;)Ljava/util/List;";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (orientation == null ? IntPtr.Zero : ((global::Java.Lang.Object) orientation).Handle);
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				// The return sits inside the try, but the finally still runs after the list has
				// been built, so orientation stays alive until the result has been wrapped.
				return global::Android.Runtime.JavaList<global::Com.Evdemex.Sdk.Messaging.EvdemexBaseCampaign>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				GC.KeepAlive (orientation);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/method[@name='getMessageCenterCampaigns' and count(parameter)=2 and parameter[1][@type='com.evdemex.sdk.messaging.EvdemexOrientation'] and parameter[2][@type='java.util.Map&lt;java.lang.String, java.lang.String&gt;']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "GetMessageCenterCampaigns(com.evdemex.sdk.messaging.EvdemexOrientation,System.Collections.Generic.IDictionary<string, string>)")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "GetMessageCenterCampaigns(com.evdemex.sdk.messaging.EvdemexOrientation,System.Collections.Generic.IDictionary<string, string>)")]
		[Register ("getMessageCenterCampaigns", "(Lcom/evdemex/sdk/messaging/EvdemexOrientation;Ljava/util/Map;)Ljava/util/List;", "")]
		public static unsafe global::System.Collections.Generic.IList<global::Com.Evdemex.Sdk.Messaging.EvdemexBaseCampaign> GetMessageCenterCampaigns (global::Com.Evdemex.Sdk.Messaging.EvdemexOrientation orientation, global::System.Collections.Generic.IDictionary<string, string> properties)
		{
			const string __id = "getMessageCenterCampaigns.(Lcom/evdemex/sdk/messaging/EvdemexOrientation;Ljava/util/Map;)Ljava/util/List;";
			// Only properties needs a new local reference here, because orientation's handle is
			// borrowed. The finally therefore deletes native_properties alone and keeps both
			// managed arguments alive.
			IntPtr native_properties = global::Android.Runtime.JavaDictionary<string, string>.ToLocalJniHandle (properties);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (orientation == null ? IntPtr.Zero : ((global::Java.Lang.Object) orientation).Handle);
				__args [1] = new JniArgumentValue (native_properties);
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				return global::Android.Runtime.JavaList<global::Com.Evdemex.Sdk.Messaging.EvdemexBaseCampaign>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_properties);
				GC.KeepAlive (orientation);
				GC.KeepAlive (properties);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/method[@name='getMessageCenterCampaigns' and count(parameter)=1 and parameter[1][@type='java.util.Map&lt;java.lang.String, java.lang.String&gt;']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "GetMessageCenterCampaigns(System.Collections.Generic.IDictionary<string, string>)")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "GetMessageCenterCampaigns(System.Collections.Generic.IDictionary<string, string>)")]
		[Register ("getMessageCenterCampaigns", "(Ljava/util/Map;)Ljava/util/List;", "")]
		public static unsafe global::System.Collections.Generic.IList<global::Com.Evdemex.Sdk.Messaging.EvdemexBaseCampaign> GetMessageCenterCampaigns (global::System.Collections.Generic.IDictionary<string, string> properties)
		{
			// This is the same Java lookup with only a string map. The three overloads differ
			// solely in whether they send an orientation, a properties map, or both, and each
			// signature must match one Java overload exactly.
			const string __id = "getMessageCenterCampaigns.(Ljava/util/Map;)Ljava/util/List;";
			IntPtr native_properties = global::Android.Runtime.JavaDictionary<string, string>.ToLocalJniHandle (properties);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_properties);
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				return global::Android.Runtime.JavaList<global::Com.Evdemex.Sdk.Messaging.EvdemexBaseCampaign>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_properties);
				GC.KeepAlive (properties);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/method[@name='getPersonalizedEmbeddedMessageData' and count(parameter)=2 and parameter[1][@type='com.evdemex.sdk.messaging.EvdemexEmbeddedMessage'] and parameter[2][@type='java.util.Map&lt;java.lang.String, java.lang.String&gt;']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "GetPersonalizedEmbeddedMessageData(com.evdemex.sdk.messaging.EvdemexEmbeddedMessage,System.Collections.Generic.IDictionary<string, string>)")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "GetPersonalizedEmbeddedMessageData(com.evdemex.sdk.messaging.EvdemexEmbeddedMessage,System.Collections.Generic.IDictionary<string, string>)")]
		[Register ("getPersonalizedEmbeddedMessageData", "(Lcom/evdemex/sdk/messaging/EvdemexEmbeddedMessage;Ljava/util/Map;)Ljava/lang/String;", "")]
		public static unsafe string GetPersonalizedEmbeddedMessageData (global::Com.Evdemex.Sdk.Messaging.EvdemexEmbeddedMessage message, global::System.Collections.Generic.IDictionary<string, string> personalizationProperties)
		{
			// This takes an EvdemexEmbeddedMessage peer and a string map and returns a Java
			// String, which GetString converts. The personalization itself happens in the Java
			// method; this wrapper only moves the values across and back.
			const string __id = "getPersonalizedEmbeddedMessageData.(Lcom/evdemex/sdk/messaging/EvdemexEmbeddedMessage;Ljava/util/Map;)Ljava/lang/String;";
			IntPtr native_personalizationProperties = global::Android.Runtime.JavaDictionary<string, string>.ToLocalJniHandle (personalizationProperties);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (message == null ? IntPtr.Zero : ((global::Java.Lang.Object) message).Handle);
				__args [1] = new JniArgumentValue (native_personalizationProperties);
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_personalizationProperties);
				GC.KeepAlive (message);
				GC.KeepAlive (personalizationProperties);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/method[@name='getPersonalizedText' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.util.Map&lt;java.lang.String, java.lang.String&gt;']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "GetPersonalizedText(string,System.Collections.Generic.IDictionary<string, string>)")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "GetPersonalizedText(string,System.Collections.Generic.IDictionary<string, string>)")]
		[Register ("getPersonalizedText", "(Ljava/lang/String;Ljava/util/Map;)Ljava/lang/String;", "")]
		public static unsafe string GetPersonalizedText (string text, global::System.Collections.Generic.IDictionary<string, string> personalizationProperties)
		{
			// Two local references are created here, a String for text and a Map for
			// personalizationProperties. Both are deleted in the finally, while the local
			// reference for the returned String goes to GetString to release.
			const string __id = "getPersonalizedText.(Ljava/lang/String;Ljava/util/Map;)Ljava/lang/String;";
			IntPtr native_text = JNIEnv.NewString (text);
			IntPtr native_personalizationProperties = global::Android.Runtime.JavaDictionary<string, string>.ToLocalJniHandle (personalizationProperties);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_text);
				__args [1] = new JniArgumentValue (native_personalizationProperties);
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_text);
				JNIEnv.DeleteLocalRef (native_personalizationProperties);
				// text needs no GC.KeepAlive, because it is a .NET string whose characters were
				// already copied into a Java String by NewString. personalizationProperties is
				// kept alive in the same way as the map arguments elsewhere in this class.
				GC.KeepAlive (personalizationProperties);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/method[@name='getRealTimeUserProperties' and count(parameter)=1 and parameter[1][@type='com.evdemex.sdk.EvdemexRealTimeUserPropertiesListener']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "GetRealTimeUserProperties(com.evdemex.sdk.EvdemexRealTimeUserPropertiesListener)")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "GetRealTimeUserProperties(com.evdemex.sdk.EvdemexRealTimeUserPropertiesListener)")]
		[Register ("getRealTimeUserProperties", "(Lcom/evdemex/sdk/EvdemexRealTimeUserPropertiesListener;)V", "")]
		public static unsafe void GetRealTimeUserProperties (global::Com.Evdemex.Sdk.IEvdemexRealTimeUserPropertiesListener listener)
		{
			// The listener is an interface, and the cast to Java.Lang.Object requires the object
			// behind it to be one. Any other implementation of
			// IEvdemexRealTimeUserPropertiesListener makes the cast throw InvalidCastException
			// before Java is called.
			const string __id = "getRealTimeUserProperties.(Lcom/evdemex/sdk/EvdemexRealTimeUserPropertiesListener;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (listener == null ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				GC.KeepAlive (listener);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/method[@name='getUserResources' and count(parameter)=1 and parameter[1][@type='com.evdemex.sdk.EvdemexUserResourcesListener']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "GetUserResources(com.evdemex.sdk.EvdemexUserResourcesListener)")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "GetUserResources(com.evdemex.sdk.EvdemexUserResourcesListener)")]
		[Register ("getUserResources", "(Lcom/evdemex/sdk/EvdemexUserResourcesListener;)V", "")]
		public static unsafe void GetUserResources (global::Com.Evdemex.Sdk.IEvdemexUserResourcesListener listener)
		{
			// This has the same shape as GetRealTimeUserProperties, with an
			// IEvdemexUserResourcesListener instead. The method returns void and has no out
			// parameters, so anything it hands back to the caller can only arrive through the
			// listener.
			const string __id = "getUserResources.(Lcom/evdemex/sdk/EvdemexUserResourcesListener;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (listener == null ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				GC.KeepAlive (listener);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/method[@name='getUserResourcesDiff' and count(parameter)=1 and parameter[1][@type='com.evdemex.sdk.EvdemexUserResourcesDiffListener']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "GetUserResourcesDiff(com.evdemex.sdk.EvdemexUserResourcesDiffListener)")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "GetUserResourcesDiff(com.evdemex.sdk.EvdemexUserResourcesDiffListener)")]
		[Register ("getUserResourcesDiff", "(Lcom/evdemex/sdk/EvdemexUserResourcesDiffListener;)V", "")]
		public static unsafe void GetUserResourcesDiff (global::Com.Evdemex.Sdk.IEvdemexUserResourcesDiffListener listener)
		{
			// This uses its own listener type, IEvdemexUserResourcesDiffListener, and the Java
			// method getUserResourcesDiff. A listener written for GetUserResources fits here only
			// if it also implements this interface.
			const string __id = "getUserResourcesDiff.(Lcom/evdemex/sdk/EvdemexUserResourcesDiffListener;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (listener == null ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				GC.KeepAlive (listener);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/method[@name='handleDeeplink' and count(parameter)=1 and parameter[1][@type='android.os.Bundle']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "HandleDeeplink(android.os.Bundle)")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "HandleDeeplink(android.os.Bundle)")]
		[Register ("handleDeeplink", "(Landroid/os/Bundle;)V", "")]
		public static unsafe void HandleDeeplink (global::Android.OS.Bundle bundle)
		{
			// The Android.OS.Bundle peer is passed straight through by handle. Its contents are
			// read by the Java method, not here, and a null bundle reaches Java as a null
			// reference.
			const string __id = "handleDeeplink.(Landroid/os/Bundle;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (bundle == null ? IntPtr.Zero : ((global::Java.Lang.Object) bundle).Handle);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				GC.KeepAlive (bundle);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/method[@name='handleDeferredDeeplink' and count(parameter)=1 and parameter[1][@type='android.os.Bundle']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "HandleDeferredDeeplink(android.os.Bundle)")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "HandleDeferredDeeplink(android.os.Bundle)")]
		[Register ("handleDeferredDeeplink", "(Landroid/os/Bundle;)V", "")]
		public static unsafe void HandleDeferredDeeplink (global::Android.OS.Bundle bundle)
		{
			// The marshalling is identical to HandleDeeplink and only the Java method name
			// differs. Both signatures are (Landroid/os/Bundle;)V, so only the __id and the
			// Register name tell the two apart.
			const string __id = "handleDeferredDeeplink.(Landroid/os/Bundle;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (bundle == null ? IntPtr.Zero : ((global::Java.Lang.Object) bundle).Handle);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				GC.KeepAlive (bundle);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/method[@name='iap' and count(parameter)=4 and parameter[1][@type='int'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='double'] and parameter[4][@type='java.lang.String']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "Iap(int,string,double,string)")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "Iap(int,string,double,string)")]
		[Register ("iap", "(ILjava/lang/String;DLjava/lang/String;)V", "")]
		public static unsafe void Iap (int quantity, string productId, double productPrice, string currency)
		{
			// The signature (ILjava/lang/String;DLjava/lang/String;)V means int quantity, String
			// productId, double productPrice and String currency, in that order. For Iap(2,
			// "gem_pack", 4.99, "USD"), the slots hold 2, a String reference, 4.99 and another
			// String reference.
			const string __id = "iap.(ILjava/lang/String;DLjava/lang/String;)V";
			IntPtr native_productId = JNIEnv.NewString (productId);
			// Both String references are created before the try and deleted in the finally. The
			// stackalloc size, the __id signature and the Register attribute all describe four
			// parameters and must change together.
			IntPtr native_currency = JNIEnv.NewString (currency);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [4];
				__args [0] = new JniArgumentValue (quantity);
				__args [1] = new JniArgumentValue (native_productId);
				__args [2] = new JniArgumentValue (productPrice);
				__args [3] = new JniArgumentValue (native_currency);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_productId);
				JNIEnv.DeleteLocalRef (native_currency);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/method[@name='iap' and count(parameter)=5 and parameter[1][@type='int'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='double'] and parameter[4][@type='java.lang.String'] and parameter[5][@type='com.evdemex.sdk.EvdemexIAPRewards']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "Iap(int,string,double,string,com.evdemex.sdk.EvdemexIAPRewards)")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "Iap(int,string,double,string,com.evdemex.sdk.EvdemexIAPRewards)")]
		[Register ("iap", "(ILjava/lang/String;DLjava/lang/String;Lcom/evdemex/sdk/EvdemexIAPRewards;)V", "")]
		public static unsafe void Iap (int quantity, string productId, double productPrice, string currency, global::Com.Evdemex.Sdk.EvdemexIAPRewards rewards)
		{
			// This adds rewards as a trailing EvdemexIAPRewards object. The first four slots
			// match the four-argument overload exactly.
			const string __id = "iap.(ILjava/lang/String;DLjava/lang/String;Lcom/evdemex/sdk/EvdemexIAPRewards;)V";
			IntPtr native_productId = JNIEnv.NewString (productId);
			IntPtr native_currency = JNIEnv.NewString (currency);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [5];
				__args [0] = new JniArgumentValue (quantity);
				__args [1] = new JniArgumentValue (native_productId);
				__args [2] = new JniArgumentValue (productPrice);
				__args [3] = new JniArgumentValue (native_currency);
				// rewards is borrowed by handle, or sent as IntPtr.Zero for null, rather than
				// converted. The finally therefore only adds GC.KeepAlive(rewards) to the cleanup
				// of the four-argument form.
				__args [4] = new JniArgumentValue (rewards == null ? IntPtr.Zero : ((global::Java.Lang.Object) rewards).Handle);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_productId);
				JNIEnv.DeleteLocalRef (native_currency);
				GC.KeepAlive (rewards);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/method[@name='identify' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='com.evdemex.sdk.EvdemexIdentityResponse']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "Identify(string,com.evdemex.sdk.EvdemexIdentityResponse)")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "Identify(string,com.evdemex.sdk.EvdemexIdentityResponse)")]
		[Register ("identify", "(Ljava/lang/String;Lcom/evdemex/sdk/EvdemexIdentityResponse;)V", "")]
		public static unsafe void Identify (string userId, global::Com.Evdemex.Sdk.IEvdemexIdentityResponse identityResponse)
		{
			// userId becomes a local String, while identityResponse is a peer passed by handle
			// under the same cast rule as the listener methods. The finally deletes the String and
			// keeps identityResponse alive until Java returns.
			const string __id = "identify.(Ljava/lang/String;Lcom/evdemex/sdk/EvdemexIdentityResponse;)V";
			IntPtr native_userId = JNIEnv.NewString (userId);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_userId);
				__args [1] = new JniArgumentValue (identityResponse == null ? IntPtr.Zero : ((global::Java.Lang.Object) identityResponse).Handle);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_userId);
				GC.KeepAlive (identityResponse);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/method[@name='markMessageCenterCampaignAsSeen' and count(parameter)=1 and parameter[1][@type='com.evdemex.sdk.messaging.EvdemexBaseCampaign']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "MarkMessageCenterCampaignAsSeen(com.evdemex.sdk.messaging.EvdemexBaseCampaign)")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "MarkMessageCenterCampaignAsSeen(com.evdemex.sdk.messaging.EvdemexBaseCampaign)")]
		[Register ("markMessageCenterCampaignAsSeen", "(Lcom/evdemex/sdk/messaging/EvdemexBaseCampaign;)V", "")]
		public static unsafe void MarkMessageCenterCampaignAsSeen (global::Com.Evdemex.Sdk.Messaging.EvdemexBaseCampaign campaign)
		{
			// This takes one EvdemexBaseCampaign, the element type of the lists from
			// MessageCenterCampaigns and GetMessageCenterCampaigns, and hands it back to Java by
			// handle.
			const string __id = "markMessageCenterCampaignAsSeen.(Lcom/evdemex/sdk/messaging/EvdemexBaseCampaign;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (campaign == null ? IntPtr.Zero : ((global::Java.Lang.Object) campaign).Handle);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				GC.KeepAlive (campaign);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/method[@name='messageWasShownToUser' and count(parameter)=1 and parameter[1][@type='com.evdemex.sdk.messaging.EvdemexMessageFormat']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "MessageWasShownToUser(com.evdemex.sdk.messaging.EvdemexMessageFormat)")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "MessageWasShownToUser(com.evdemex.sdk.messaging.EvdemexMessageFormat)")]
		[Register ("messageWasShownToUser", "(Lcom/evdemex/sdk/messaging/EvdemexMessageFormat;)V", "")]
		public static unsafe void MessageWasShownToUser (global::Com.Evdemex.Sdk.Messaging.EvdemexMessageFormat messageFormat)
		{
			// This takes an EvdemexMessageFormat peer, a different type from the
			// EvdemexEmbeddedMessage used by EmbeddedMessageWasShownToUser, so the two report
			// calls are not interchangeable.
			const string __id = "messageWasShownToUser.(Lcom/evdemex/sdk/messaging/EvdemexMessageFormat;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (messageFormat == null ? IntPtr.Zero : ((global::Java.Lang.Object) messageFormat).Handle);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				GC.KeepAlive (messageFormat);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/method[@name='purchase' and count(parameter)=4 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='int'] and parameter[4][@type='int']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "Purchase(string,string,int,int)")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "Purchase(string,string,int,int)")]
		[Register ("purchase", "(Ljava/lang/String;Ljava/lang/String;II)V", "")]
		public static unsafe void Purchase (string item, string currency, int cost, int quantity)
		{
			// The argument order differs from Iap: here the two Strings come first, then cost and
			// quantity as Java ints. Because cost and quantity are both int, swapping them still
			// compiles and runs. For Purchase("sword", "gold", 100, 2), Java gets item "sword",
			// currency "gold", cost 100 and quantity 2.
			const string __id = "purchase.(Ljava/lang/String;Ljava/lang/String;II)V";
			IntPtr native_item = JNIEnv.NewString (item);
			IntPtr native_currency = JNIEnv.NewString (currency);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [4];
				__args [0] = new JniArgumentValue (native_item);
				__args [1] = new JniArgumentValue (native_currency);
				__args [2] = new JniArgumentValue (cost);
				__args [3] = new JniArgumentValue (quantity);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_item);
				JNIEnv.DeleteLocalRef (native_currency);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/method[@name='refreshCampaignsAndResources' and count(parameter)=0]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "RefreshCampaignsAndResources()")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "RefreshCampaignsAndResources()")]
		[Register ("refreshCampaignsAndResources", "()V", "")]
		public static unsafe void RefreshCampaignsAndResources ()
		{
			// This is a no-argument void call like FlushToDisk. None of the getters in this class
			// cache anything, so MessageCenterCampaigns and ResourceManager read from Java again
			// on their next access.
			const string __id = "refreshCampaignsAndResources.()V";

			_members.StaticMethods.InvokeVoidMethod (__id, null);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/method[@name='removeMessageCenterCampaign' and count(parameter)=1 and parameter[1][@type='com.evdemex.sdk.messaging.EvdemexBaseCampaign']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "RemoveMessageCenterCampaign(com.evdemex.sdk.messaging.EvdemexBaseCampaign)")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "RemoveMessageCenterCampaign(com.evdemex.sdk.messaging.EvdemexBaseCampaign)")]
		[Register ("removeMessageCenterCampaign", "(Lcom/evdemex/sdk/messaging/EvdemexBaseCampaign;)V", "")]
		public static unsafe void RemoveMessageCenterCampaign (global::Com.Evdemex.Sdk.Messaging.EvdemexBaseCampaign campaign)
		{
			// The marshalling is the same as MarkMessageCenterCampaignAsSeen and
			// ShowMessageCenterCampaign; only the Java method name and, for Show, the boolean
			// result differ.
			const string __id = "removeMessageCenterCampaign.(Lcom/evdemex/sdk/messaging/EvdemexBaseCampaign;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (campaign == null ? IntPtr.Zero : ((global::Java.Lang.Object) campaign).Handle);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				GC.KeepAlive (campaign);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/method[@name='sendQueuedEvents' and count(parameter)=0]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "SendQueuedEvents()")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "SendQueuedEvents()")]
		[Register ("sendQueuedEvents", "()V", "")]
		public static unsafe void SendQueuedEvents ()
		{
			// This is a no-argument void call with nothing to marshal. Any queue it works on lives
			// on the Java side, not in this class.
			const string __id = "sendQueuedEvents.()V";

			_members.StaticMethods.InvokeVoidMethod (__id, null);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/method[@name='sessionEnd' and count(parameter)=0]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "SessionEnd()")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "SessionEnd()")]
		[Register ("sessionEnd", "()V", "")]
		public static unsafe void SessionEnd ()
		{
			// SessionEnd and SessionStart are separate no-argument calls, and this wrapper does
			// not check that they come in pairs or in order.
			const string __id = "sessionEnd.()V";

			_members.StaticMethods.InvokeVoidMethod (__id, null);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/method[@name='sessionStart' and count(parameter)=0]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "SessionStart()")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "SessionStart()")]
		[Register ("sessionStart", "()V", "")]
		public static unsafe void SessionStart ()
		{
			// Like SessionEnd, this only forwards to the Java static method and keeps no session
			// state in .NET.
			const string __id = "sessionStart.()V";

			_members.StaticMethods.InvokeVoidMethod (__id, null);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/method[@name='setCustomPayloadForConversationInput' and count(parameter)=1 and parameter[1][@type='java.util.Map']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "SetCustomPayloadForConversationInput(System.Collections.IDictionary)")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "SetCustomPayloadForConversationInput(System.Collections.IDictionary)")]
		[Register ("setCustomPayloadForConversationInput", "(Ljava/util/Map;)V", "")]
		public static unsafe void SetCustomPayloadForConversationInput (global::System.Collections.IDictionary payload)
		{
			// The Java parameter is a raw java.util.Map, so the .NET side is the non-generic
			// IDictionary and the non-generic JavaDictionary.ToLocalJniHandle is used. That
			// differs from the string-to-string maps elsewhere in this class.
			const string __id = "setCustomPayloadForConversationInput.(Ljava/util/Map;)V";
			IntPtr native_payload = global::Android.Runtime.JavaDictionary.ToLocalJniHandle (payload);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_payload);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_payload);
				GC.KeepAlive (payload);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/method[@name='setLanguage' and count(parameter)=1 and parameter[1][@type='java.util.Locale']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "SetLanguage(java.util.Locale)")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "SetLanguage(java.util.Locale)")]
		[Register ("setLanguage", "(Ljava/util/Locale;)V", "")]
		public static unsafe void SetLanguage (global::Java.Util.Locale locale)
		{
			// This takes a Java.Util.Locale peer, not a .NET CultureInfo. A null locale reaches
			// Java as a null reference, and the Java setLanguage decides what that means.
			const string __id = "setLanguage.(Ljava/util/Locale;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (locale == null ? IntPtr.Zero : ((global::Java.Lang.Object) locale).Handle);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				GC.KeepAlive (locale);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/method[@name='setMessageListener' and count(parameter)=1 and parameter[1][@type='com.evdemex.sdk.messaging.EvdemexMessageListener']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "SetMessageListener(com.evdemex.sdk.messaging.EvdemexMessageListener)")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "SetMessageListener(com.evdemex.sdk.messaging.EvdemexMessageListener)")]
		[Register ("setMessageListener", "(Lcom/evdemex/sdk/messaging/EvdemexMessageListener;)V", "")]
		public static unsafe void SetMessageListener (global::Com.Evdemex.Sdk.Messaging.IEvdemexMessageListener messageListener)
		{
			// The MessageHandler and MessageHandler2 events call this same static method. The
			// events track their implementor only through weak_implementor_SetMessageListener,
			// which a direct call here does not update.
			const string __id = "setMessageListener.(Lcom/evdemex/sdk/messaging/EvdemexMessageListener;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (messageListener == null ? IntPtr.Zero : ((global::Java.Lang.Object) messageListener).Handle);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				GC.KeepAlive (messageListener);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/method[@name='setResourcesListener' and count(parameter)=1 and parameter[1][@type='com.evdemex.sdk.EvdemexResourcesListener']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "SetResourcesListener(com.evdemex.sdk.EvdemexResourcesListener)")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "SetResourcesListener(com.evdemex.sdk.EvdemexResourcesListener)")]
		[Register ("setResourcesListener", "(Lcom/evdemex/sdk/EvdemexResourcesListener;)V", "")]
		public static unsafe void SetResourcesListener (global::Com.Evdemex.Sdk.IEvdemexResourcesListener resourcesListener)
		{
			// This is the setter that the Resources event uses, with the same rule: the event
			// tracks its implementor through weak_implementor_SetResourcesListener, and a direct
			// call does not touch that field.
			const string __id = "setResourcesListener.(Lcom/evdemex/sdk/EvdemexResourcesListener;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (resourcesListener == null ? IntPtr.Zero : ((global::Java.Lang.Object) resourcesListener).Handle);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				GC.KeepAlive (resourcesListener);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/method[@name='showMessageCenterCampaign' and count(parameter)=1 and parameter[1][@type='com.evdemex.sdk.messaging.EvdemexBaseCampaign']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "ShowMessageCenterCampaign(com.evdemex.sdk.messaging.EvdemexBaseCampaign)")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "ShowMessageCenterCampaign(com.evdemex.sdk.messaging.EvdemexBaseCampaign)")]
		[Register ("showMessageCenterCampaign", "(Lcom/evdemex/sdk/messaging/EvdemexBaseCampaign;)Z", "")]
		public static unsafe bool ShowMessageCenterCampaign (global::Com.Evdemex.Sdk.Messaging.EvdemexBaseCampaign campaign)
		{
			// The signature ends in Z, so the Java boolean comes back as a .NET bool from
			// InvokeBooleanMethod. The value is read inside the try, and the finally then keeps
			// campaign alive.
			const string __id = "showMessageCenterCampaign.(Lcom/evdemex/sdk/messaging/EvdemexBaseCampaign;)Z";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (campaign == null ? IntPtr.Zero : ((global::Java.Lang.Object) campaign).Handle);
				var __rm = _members.StaticMethods.InvokeBooleanMethod (__id, __args);
				return __rm;
			} finally {
				GC.KeepAlive (campaign);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/method[@name='showMessageCenterCampaign' and count(parameter)=2 and parameter[1][@type='com.evdemex.sdk.messaging.EvdemexBaseCampaign'] and parameter[2][@type='java.util.Map&lt;java.lang.String, java.lang.String&gt;']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "ShowMessageCenterCampaign(com.evdemex.sdk.messaging.EvdemexBaseCampaign,System.Collections.Generic.IDictionary<string, string>)")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "ShowMessageCenterCampaign(com.evdemex.sdk.messaging.EvdemexBaseCampaign,System.Collections.Generic.IDictionary<string, string>)")]
		[Register ("showMessageCenterCampaign", "(Lcom/evdemex/sdk/messaging/EvdemexBaseCampaign;Ljava/util/Map;)Z", "")]
		public static unsafe bool ShowMessageCenterCampaign (global::Com.Evdemex.Sdk.Messaging.EvdemexBaseCampaign campaign, global::System.Collections.Generic.IDictionary<string, string> properties)
		{
			// This adds a string-to-string map to the campaign argument. native_properties is the
			// only new reference, and it is deleted in the finally after the bool has been read.
			const string __id = "showMessageCenterCampaign.(Lcom/evdemex/sdk/messaging/EvdemexBaseCampaign;Ljava/util/Map;)Z";
			IntPtr native_properties = global::Android.Runtime.JavaDictionary<string, string>.ToLocalJniHandle (properties);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (campaign == null ? IntPtr.Zero : ((global::Java.Lang.Object) campaign).Handle);
				__args [1] = new JniArgumentValue (native_properties);
				var __rm = _members.StaticMethods.InvokeBooleanMethod (__id, __args);
				return __rm;
			} finally {
				JNIEnv.DeleteLocalRef (native_properties);
				GC.KeepAlive (campaign);
				GC.KeepAlive (properties);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/method[@name='shutdown' and count(parameter)=0]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "Shutdown()")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "Shutdown()")]
		[Register ("shutdown", "()V", "")]
		public static unsafe void Shutdown ()
		{
			// This is a no-argument void call. Nothing in this class resets _members or the event
			// fields after it, so the events keep their implementors.
			const string __id = "shutdown.()V";

			_members.StaticMethods.InvokeVoidMethod (__id, null);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/method[@name='start' and count(parameter)=1 and parameter[1][@type='android.app.Activity']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "Start(android.app.Activity)")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "Start(android.app.Activity)")]
		[Register ("start", "(Landroid/app/Activity;)V", "")]
		public static unsafe void Start (global::Android.App.Activity activity)
		{
			// The Activity peer is passed by handle. Start(activity, userId) below calls the other
			// Java start overload, which adds a user id String.
			const string __id = "start.(Landroid/app/Activity;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (activity == null ? IntPtr.Zero : ((global::Java.Lang.Object) activity).Handle);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				GC.KeepAlive (activity);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/method[@name='start' and count(parameter)=2 and parameter[1][@type='android.app.Activity'] and parameter[2][@type='java.lang.String']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "Start(android.app.Activity,string)")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "Start(android.app.Activity,string)")]
		[Register ("start", "(Landroid/app/Activity;Ljava/lang/String;)V", "")]
		public static unsafe void Start (global::Android.App.Activity activity, string userId)
		{
			// activity is borrowed by handle and userId becomes a local String. The finally
			// deletes the String and keeps activity alive until Java returns.
			const string __id = "start.(Landroid/app/Activity;Ljava/lang/String;)V";
			IntPtr native_userId = JNIEnv.NewString (userId);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (activity == null ? IntPtr.Zero : ((global::Java.Lang.Object) activity).Handle);
				__args [1] = new JniArgumentValue (native_userId);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_userId);
				GC.KeepAlive (activity);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/method[@name='stopTracking' and count(parameter)=0]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "StopTracking()")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "StopTracking()")]
		[Register ("stopTracking", "()V", "")]
		public static unsafe void StopTracking ()
		{
			// This is another no-argument void call that only forwards to the Java static
			// stopTracking.
			const string __id = "stopTracking.()V";

			_members.StaticMethods.InvokeVoidMethod (__id, null);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/method[@name='userUpdate' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.util.Date']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "UserUpdate(string,java.util.Date)")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "UserUpdate(string,java.util.Date)")]
		[Register ("userUpdate", "(Ljava/lang/String;Ljava/util/Date;)V", "")]
		public static unsafe void UserUpdate (string name, global::Java.Util.Date date)
		{
			// This sends one named Date value: name becomes a local String, and date is a borrowed
			// Java.Util.Date handle or a null reference. The map overload below sends string
			// attributes instead.
			const string __id = "userUpdate.(Ljava/lang/String;Ljava/util/Date;)V";
			IntPtr native_name = JNIEnv.NewString (name);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_name);
				__args [1] = new JniArgumentValue (date == null ? IntPtr.Zero : ((global::Java.Lang.Object) date).Handle);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_name);
				GC.KeepAlive (date);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/method[@name='userUpdate' and count(parameter)=1 and parameter[1][@type='java.util.Map&lt;java.lang.String, java.lang.String&gt;']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "UserUpdate(System.Collections.Generic.IDictionary<string, string>)")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "UserUpdate(System.Collections.Generic.IDictionary<string, string>)")]
		[Register ("userUpdate", "(Ljava/util/Map;)V", "")]
		public static unsafe void UserUpdate (global::System.Collections.Generic.IDictionary<string, string> attributes)
		{
			// Each entry of attributes reaches Java as a String key and String value in one Map.
			// The local Map reference is deleted in the finally.
			const string __id = "userUpdate.(Ljava/util/Map;)V";
			IntPtr native_attributes = global::Android.Runtime.JavaDictionary<string, string>.ToLocalJniHandle (attributes);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_attributes);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_attributes);
				GC.KeepAlive (attributes);
			}
		}

		// Metadata.xml XPath custom event reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/custom-event[@name='messageHandler' and count(parameter)=1 and parameter[1][@type='com.evdemex.sdk.messaging.EvdemexMessageEventArgs']]"
		public event global::System.EventHandler<global::Com.Evdemex.Sdk.Messaging.EvdemexMessageEventArgs> MessageHandler {
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "add_MessageHandler(System.EventHandler`1<com.evdemex.sdk.messaging.EvdemexMessageEventArgs>)")]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "add_MessageHandler(System.EventHandler`1<com.evdemex.sdk.messaging.EvdemexMessageEventArgs>)")]
			add {
				// The first subscriber creates the implementor through
				// __CreateIEvdemexMessageListenerImplementor and registers it with
				// SetMessageListener. Later subscribers find it through the weak reference and
				// only add their delegate. MessageHandler and MessageHandler2 share
				// weak_implementor_SetMessageListener, so both events feed one Java listener.
				global::Java.Interop.EventHelper.AddEventHandler<global::Com.Evdemex.Sdk.Messaging.IEvdemexMessageListener, global::Com.Evdemex.Sdk.Messaging.IEvdemexMessageListenerImplementor>(
						ref weak_implementor_SetMessageListener,
						__CreateIEvdemexMessageListenerImplementor,
						SetMessageListener,
						(__h) => __h.OnMessageHandlerHandler += value);
			}

			// RemoveEventHandler takes value off the implementor's OnMessageHandlerHandler. Once
			// __IsEmpty reports the implementor is empty, the __v callback clears the Java
			// listener with SetMessageListener(null); that callback ignores __v and always passes
			// null.
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "remove_MessageHandler(System.EventHandler`1<com.evdemex.sdk.messaging.EvdemexMessageEventArgs>)")]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "remove_MessageHandler(System.EventHandler`1<com.evdemex.sdk.messaging.EvdemexMessageEventArgs>)")]
			remove {
				global::Java.Interop.EventHelper.RemoveEventHandler<global::Com.Evdemex.Sdk.Messaging.IEvdemexMessageListener, global::Com.Evdemex.Sdk.Messaging.IEvdemexMessageListenerImplementor>(
						ref weak_implementor_SetMessageListener,
						global::Com.Evdemex.Sdk.Messaging.IEvdemexMessageListenerImplementor.__IsEmpty,
						__v => SetMessageListener (null),
						(__h) => __h.OnMessageHandlerHandler -= value);
			}
		}

		// Metadata.xml XPath custom event reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/custom-event[@name='messageHandler2' and count(parameter)=1 and parameter[1][@type='com.evdemex.sdk.messaging.EvdemexMessage2EventArgs']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "add_MessageHandler2(System.EventHandler`1<com.evdemex.sdk.messaging.EvdemexMessage2EventArgs>)")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "add_MessageHandler2(System.EventHandler`1<com.evdemex.sdk.messaging.EvdemexMessage2EventArgs>)")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "remove_MessageHandler2(System.EventHandler`1<com.evdemex.sdk.messaging.EvdemexMessage2EventArgs>)")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "remove_MessageHandler2(System.EventHandler`1<com.evdemex.sdk.messaging.EvdemexMessage2EventArgs>)")]
		public event global::System.EventHandler<global::Com.Evdemex.Sdk.Messaging.EvdemexMessage2EventArgs> MessageHandler2 {
			// This delivers EvdemexMessage2EventArgs through the implementor's
			// OnMessageHandler2Handler, while MessageHandler uses EvdemexMessageEventArgs.
			add {
				global::Java.Interop.EventHelper.AddEventHandler<global::Com.Evdemex.Sdk.Messaging.IEvdemexMessageListener, global::Com.Evdemex.Sdk.Messaging.IEvdemexMessageListenerImplementor>(
						ref weak_implementor_SetMessageListener,
						__CreateIEvdemexMessageListenerImplementor,
						SetMessageListener,
						(__h) => __h.OnMessageHandler2Handler += value);
			}

			// This mirrors the MessageHandler remove but detaches from OnMessageHandler2Handler.
			// The same SetMessageListener(null) call runs when __IsEmpty reports the shared
			// implementor empty.
			remove {
				global::Java.Interop.EventHelper.RemoveEventHandler<global::Com.Evdemex.Sdk.Messaging.IEvdemexMessageListener, global::Com.Evdemex.Sdk.Messaging.IEvdemexMessageListenerImplementor>(
						ref weak_implementor_SetMessageListener,
						global::Com.Evdemex.Sdk.Messaging.IEvdemexMessageListenerImplementor.__IsEmpty,
						__v => SetMessageListener (null),
						(__h) => __h.OnMessageHandler2Handler -= value);
			}
		}

		/// <summary>
		/// This is the factory passed to EventHelper.AddEventHandler by both message events. It
		/// gives the new implementor this BelviTorBase instance.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "__CreateIEvdemexMessageListenerImplementor()")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "__CreateIEvdemexMessageListenerImplementor()")]
		global::Com.Evdemex.Sdk.Messaging.IEvdemexMessageListenerImplementor __CreateIEvdemexMessageListenerImplementor ()
		{
			return new global::Com.Evdemex.Sdk.Messaging.IEvdemexMessageListenerImplementor (this);
		}

		/// <summary>
		/// This is held weakly, so this field alone does not keep the implementor alive. If the
		/// implementor has been collected, the next add creates and registers a new one.
		/// SetMessageListener is static, so implementors created for different BelviTorBase
		/// instances all pass through the same Java setter.
		/// </summary>
		private System.WeakReference weak_implementor_SetMessageListener;

		// Metadata.xml XPath custom event reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTorBase']/custom-event[@name='resources' and count(parameter)=1 and parameter[1][@type='java.lang.Object']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "add_Resources(System.EventHandler)")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "add_Resources(System.EventHandler)")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "remove_Resources(System.EventHandler)")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "remove_Resources(System.EventHandler)")]
		public event global::System.EventHandler Resources {
			// Resources uses a plain EventHandler and the implementor's Handler field. The first
			// subscriber creates an IEvdemexResourcesListenerImplementor and registers it through
			// SetResourcesListener.
			add {
				global::Java.Interop.EventHelper.AddEventHandler<global::Com.Evdemex.Sdk.IEvdemexResourcesListener, global::Com.Evdemex.Sdk.IEvdemexResourcesListenerImplementor>(
						ref weak_implementor_SetResourcesListener,
						__CreateIEvdemexResourcesListenerImplementor,
						SetResourcesListener,
						(__h) => __h.Handler += value);
			}

			// Once __IsEmpty reports no handlers left, SetResourcesListener(null) clears the Java
			// listener, and a later add creates and registers a new implementor.
			remove {
				global::Java.Interop.EventHelper.RemoveEventHandler<global::Com.Evdemex.Sdk.IEvdemexResourcesListener, global::Com.Evdemex.Sdk.IEvdemexResourcesListenerImplementor>(
						ref weak_implementor_SetResourcesListener,
						global::Com.Evdemex.Sdk.IEvdemexResourcesListenerImplementor.__IsEmpty,
						__v => SetResourcesListener (null),
						(__h) => __h.Handler -= value);
			}
		}

		/// <summary>
		/// This is the factory used only by the Resources add accessor. It hands this instance to
		/// the new implementor.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "__CreateIEvdemexResourcesListenerImplementor()")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "Filtered with XABT_LOCAL_MEMBER_REMOVE", Scope = "member", Target = "__CreateIEvdemexResourcesListenerImplementor()")]
		global::Com.Evdemex.Sdk.IEvdemexResourcesListenerImplementor __CreateIEvdemexResourcesListenerImplementor ()
		{
			return new global::Com.Evdemex.Sdk.IEvdemexResourcesListenerImplementor (this);
		}

		/// <summary>
		/// This weak reference to the Resources implementor is separate from
		/// weak_implementor_SetMessageListener, so message and resource listeners are registered
		/// and cleared independently. It is held per instance, while SetResourcesListener is
		/// static.
		/// </summary>
		private System.WeakReference weak_implementor_SetResourcesListener;

	}
}
