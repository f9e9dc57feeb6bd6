/*
 * Exposes a Java notification configuration object and its builder to .NET code on Android, plus a
 * class of notification payload key constants. Managed code creates a Builder with two icon ids
 * and a channel, chains setter calls, and calls Build to get an EvdemexNotificationConfig wrapper.
 * Each getter and setter forwards to the Java method of the same name through JNI. Each class has
 * one static JniPeerMembers descriptor, shared by all its instances, that every JNI call goes
 * through. The paired Get...Handler and n_ methods handle the other direction: they let a call
 * made from Java reach a managed override of the matching virtual member.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Evdemex.Sdk {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationConfig']"
	[global::Android.Runtime.Register ("com/evdemex/sdk/EvdemexNotificationConfig", DoNotGenerateAcw=true)]
	public class EvdemexNotificationConfig : global::Java.Lang.Object {

		/// <summary>
		/// JNI class handle for the Java EvdemexNotificationConfig class, read from the shared
		/// _members descriptor. It is the same handle that ThresholdClass returns.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Returns the per-class descriptor so the Java.Lang.Object base resolves members against
		/// this Java class rather than its parent.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Static descriptor that ties the Java class name to this managed type. Every
		/// InstanceMethods call in this class passes a "name.signature" string to it, so each
		/// string must match the Java method exactly or the lookup fails at run time.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Performance", "CA1805:Do not initialize unnecessarily", Justification = "<Pending>")]
		static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/evdemex/sdk/EvdemexNotificationConfig", typeof (EvdemexNotificationConfig));


		/// <summary>
		/// ThresholdClass and ThresholdType give the runtime the Java class and managed type at
		/// which this binding sits. The Invoke* helpers compare against them to choose between a
		/// virtual and a non-virtual Java call.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			// ManagedPeerType is typeof(EvdemexNotificationConfig), as passed to the XAPeerMembers
			// constructor above.
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Used by the runtime to wrap a Java object that already exists. transfer tells the base
		/// class whether the wrapper takes over javaReference or leaves the caller's reference
		/// alone.
		/// </summary>
		protected EvdemexNotificationConfig (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Reads the Java getAccentColorHex result. The value is returned as the Java string it
		/// gives, with no parsing or validation on this side.
		/// </summary>
		public virtual unsafe string AccentColorHex {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationConfig']/method[@name='getAccentColorHex' and count(parameter)=0]"
			[Register ("getAccentColorHex", "()Ljava/lang/String;", "GetGetAccentColorHexHandler")]
			get {
				// The call passes no arguments (null) and yields a JNI local reference to the Java
				// string, or a null reference.
				global::Java.Interop.JniObjectReference __result = _members.InstanceMethods.InvokeVirtualObjectMethod ("getAccentColorHex.()Ljava/lang/String;", this, null);
				// TransferLocalRef lets GetString release the local reference after copying the
				// text. A null Java string comes back as a null .NET string.
				return global::Android.Runtime.JNIEnv.GetString (__result.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Cached connector delegate. It stays null until the runtime first asks
		/// GetGetAccentColorHexHandler for it.
		/// </summary>
		static Delegate cb_getAccentColorHex;
#pragma warning disable 0169
		/// <summary>
		/// Named in the Register attribute of the getter. It builds the delegate once, wrapping
		/// n_GetAccentColorHex with JNINativeWrapper.CreateDelegate, and hands the cached instance
		/// back on later requests.
		/// </summary>
		static Delegate GetGetAccentColorHexHandler ()
		{
			if (cb_getAccentColorHex == null)
				cb_getAccentColorHex = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetAccentColorHex);
			return cb_getAccentColorHex;
		}

		/// <summary>
		/// Runs when Java calls getAccentColorHex on an object whose managed type overrides
		/// AccentColorHex.
		/// </summary>
		static IntPtr n_GetAccentColorHex (IntPtr jnienv, IntPtr native__this)
		{
			// DoNotTransfer finds the managed peer without taking ownership of the caller's
			// reference, which belongs to the calling frame.
			global::Com.Evdemex.Sdk.EvdemexNotificationConfig __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexNotificationConfig> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// NewString hands Java a new local reference. A null managed string becomes a null
			// reference.
			return global::Android.Runtime.JNIEnv.NewString (__this.AccentColorHex);
		}
#pragma warning restore 0169

		/// <summary>
		/// Reads the Java getActivityClass result as a Java.Lang.Class wrapper, or null when Java
		/// returns null.
		/// </summary>
		public virtual unsafe global::Java.Lang.Class ActivityClass {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationConfig']/method[@name='getActivityClass' and count(parameter)=0]"
			[Register ("getActivityClass", "()Ljava/lang/Class;", "GetGetActivityClassHandler")]
			get {
				global::Java.Interop.JniObjectReference __result = _members.InstanceMethods.InvokeVirtualObjectMethod ("getActivityClass.()Ljava/lang/Class;", this, null);
				// GetObject resolves the returned handle to a managed Class wrapper and takes
				// ownership of the local reference.
				return global::Java.Lang.Object.GetObject<global::Java.Lang.Class> (__result.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Delegate cache for the getActivityClass connector, filled on first use.
		/// </summary>
		static Delegate cb_getActivityClass;
#pragma warning disable 0169
		static Delegate GetGetActivityClassHandler ()
		{
			if (cb_getActivityClass == null)
				cb_getActivityClass = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetActivityClass);
			return cb_getActivityClass;
		}

		/// <summary>
		/// Reverse path for getActivityClass. It finds the managed peer and returns the overridden
		/// property's value to Java.
		/// </summary>
		static IntPtr n_GetActivityClass (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.EvdemexNotificationConfig __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexNotificationConfig> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// ToLocalJniHandle gives Java a fresh local reference to the wrapped object, or zero
			// when the property is null.
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.ActivityClass);
		}
#pragma warning restore 0169

		/// <summary>
		/// Returns the Android NotificationChannel held by the Java config. This is the channel
		/// given to the Builder constructor, unless Java code replaces it.
		/// </summary>
		public virtual unsafe global::Android.App.NotificationChannel DefaultNotificationChannel {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationConfig']/method[@name='getDefaultNotificationChannel' and count(parameter)=0]"
			[Register ("getDefaultNotificationChannel", "()Landroid/app/NotificationChannel;", "GetGetDefaultNotificationChannelHandler")]
			get {
				global::Java.Interop.JniObjectReference __result = _members.InstanceMethods.InvokeVirtualObjectMethod ("getDefaultNotificationChannel.()Landroid/app/NotificationChannel;", this, null);
				// The channel reference is wrapped as Android.App.NotificationChannel, and the
				// wrapper owns the local reference from then on.
				return global::Java.Lang.Object.GetObject<global::Android.App.NotificationChannel> (__result.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Delegate cache for the getDefaultNotificationChannel connector.
		/// </summary>
		static Delegate cb_getDefaultNotificationChannel;
#pragma warning disable 0169
		static Delegate GetGetDefaultNotificationChannelHandler ()
		{
			if (cb_getDefaultNotificationChannel == null)
				cb_getDefaultNotificationChannel = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetDefaultNotificationChannel);
			return cb_getDefaultNotificationChannel;
		}

		/// <summary>
		/// Reverse path for getDefaultNotificationChannel: peer lookup, property read, then a new
		/// local reference back to Java.
		/// </summary>
		static IntPtr n_GetDefaultNotificationChannel (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.EvdemexNotificationConfig __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexNotificationConfig> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.DefaultNotificationChannel);
		}
#pragma warning restore 0169

		/// <summary>
		/// Int-returning getter. Primitives cross JNI by value, so no reference has to be released.
		/// </summary>
		public virtual unsafe int IconDrawableId {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationConfig']/method[@name='getIconDrawableId' and count(parameter)=0]"
			[Register ("getIconDrawableId", "()I", "GetGetIconDrawableIdHandler")]
			get {
				// InvokeVirtualInt32Method returns the Java int directly as a .NET int.
				return _members.InstanceMethods.InvokeVirtualInt32Method ("getIconDrawableId.()I", this, null);
			}
		}

		/// <summary>
		/// Delegate cache for the getIconDrawableId connector.
		/// </summary>
		static Delegate cb_getIconDrawableId;
#pragma warning disable 0169
		static Delegate GetGetIconDrawableIdHandler ()
		{
			if (cb_getIconDrawableId == null)
				cb_getIconDrawableId = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetIconDrawableId);
			return cb_getIconDrawableId;
		}

		/// <summary>
		/// Reverse path for an int getter. The managed value goes back to Java unchanged, with no
		/// handle conversion.
		/// </summary>
		static int n_GetIconDrawableId (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.EvdemexNotificationConfig __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexNotificationConfig> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return __this.IconDrawableId;
		}
#pragma warning restore 0169

		/// <summary>
		/// Second icon resource id, set through the Builder constructor's iconMaterialDrawableId
		/// argument. It is read the same way as IconDrawableId.
		/// </summary>
		public virtual unsafe int IconMaterialDrawableId {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationConfig']/method[@name='getIconMaterialDrawableId' and count(parameter)=0]"
			[Register ("getIconMaterialDrawableId", "()I", "GetGetIconMaterialDrawableIdHandler")]
			get {
				return _members.InstanceMethods.InvokeVirtualInt32Method ("getIconMaterialDrawableId.()I", this, null);
			}
		}

		/// <summary>
		/// Delegate cache for the getIconMaterialDrawableId connector.
		/// </summary>
		static Delegate cb_getIconMaterialDrawableId;
#pragma warning disable 0169
		static Delegate GetGetIconMaterialDrawableIdHandler ()
		{
			if (cb_getIconMaterialDrawableId == null)
				cb_getIconMaterialDrawableId = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetIconMaterialDrawableId);
			return cb_getIconMaterialDrawableId;
		}

		/// <summary>
		/// Reverse path for getIconMaterialDrawableId: peer lookup, then the int property value
		/// returned as is.
		/// </summary>
		static int n_GetIconMaterialDrawableId (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.EvdemexNotificationConfig __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexNotificationConfig> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return __this.IconMaterialDrawableId;
		}
#pragma warning restore 0169

		/// <summary>
		/// Large icon resource id, set through Builder.LargeIconDrawableId. It is read through the
		/// same int call pattern as the other icon ids.
		/// </summary>
		public virtual unsafe int LargeIconDrawableId {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationConfig']/method[@name='getLargeIconDrawableId' and count(parameter)=0]"
			[Register ("getLargeIconDrawableId", "()I", "GetGetLargeIconDrawableIdHandler")]
			get {
				return _members.InstanceMethods.InvokeVirtualInt32Method ("getLargeIconDrawableId.()I", this, null);
			}
		}

		/// <summary>
		/// Delegate cache for the getLargeIconDrawableId connector.
		/// </summary>
		static Delegate cb_getLargeIconDrawableId;
#pragma warning disable 0169
		static Delegate GetGetLargeIconDrawableIdHandler ()
		{
			if (cb_getLargeIconDrawableId == null)
				cb_getLargeIconDrawableId = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetLargeIconDrawableId);
			return cb_getLargeIconDrawableId;
		}

		/// <summary>
		/// Reverse path for getLargeIconDrawableId: the managed int goes back to Java unchanged.
		/// </summary>
		static int n_GetLargeIconDrawableId (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.EvdemexNotificationConfig __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexNotificationConfig> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return __this.LargeIconDrawableId;
		}
#pragma warning restore 0169

		/// <summary>
		/// Returns the configured filter typed as the IEvdemexNotificationFilter interface. When
		/// Java returns null, GetObject yields null.
		/// </summary>
		public virtual unsafe global::Com.Evdemex.Sdk.IEvdemexNotificationFilter NotificationFilter {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationConfig']/method[@name='getNotificationFilter' and count(parameter)=0]"
			[Register ("getNotificationFilter", "()Lcom/evdemex/sdk/EvdemexNotificationFilter;", "GetGetNotificationFilterHandler")]
			get {
				global::Java.Interop.JniObjectReference __result = _members.InstanceMethods.InvokeVirtualObjectMethod ("getNotificationFilter.()Lcom/evdemex/sdk/EvdemexNotificationFilter;", this, null);
				// GetObject resolves the handle to an object that implements the managed interface
				// and takes ownership of the local reference.
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.IEvdemexNotificationFilter> (__result.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Delegate cache for the getNotificationFilter connector.
		/// </summary>
		static Delegate cb_getNotificationFilter;
#pragma warning disable 0169
		static Delegate GetGetNotificationFilterHandler ()
		{
			if (cb_getNotificationFilter == null)
				cb_getNotificationFilter = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetNotificationFilter);
			return cb_getNotificationFilter;
		}

		/// <summary>
		/// Reverse path for getNotificationFilter. It converts the managed filter back to a local
		/// JNI reference, or zero for null.
		/// </summary>
		static IntPtr n_GetNotificationFilter (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.EvdemexNotificationConfig __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexNotificationConfig> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.NotificationFilter);
		}
#pragma warning restore 0169

		// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationConfig$Builder']"
		[global::Android.Runtime.Register ("com/evdemex/sdk/EvdemexNotificationConfig$Builder", DoNotGenerateAcw=true)]
		public class Builder : global::Java.Lang.Object {

			/// <summary>
			/// JNI class handle for the nested Java Builder class. It comes from Builder's own
			/// _members, not the outer class's.
			/// </summary>
			internal static IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				// Returns Builder's own descriptor, so member lookups target the nested Java
				// class.
				get { return _members; }
			}

			/// <summary>
			/// Descriptor for the nested Java class, named with the "$" inner-class form. All
			/// Builder JNI calls go through it.
			/// </summary>
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Performance", "CA1805:Do not initialize unnecessarily", Justification = "<Pending>")]
			static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/evdemex/sdk/EvdemexNotificationConfig$Builder", typeof (Builder));


			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override IntPtr ThresholdClass {
				// Threshold handle for Builder, used the same way as the outer class's
				// ThresholdClass.
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Wraps an existing Java Builder. Both the runtime and the GetObject calls that wrap
			/// returned builders go through here.
			/// </summary>
			protected Builder (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer) {}

			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationConfig$Builder']/constructor[@name='EvdemexNotificationConfig.Builder' and count(parameter)=3 and parameter[1][@type='int'] and parameter[2][@type='int'] and parameter[3][@type='android.app.NotificationChannel']]"
			[Register (".ctor", "(IILandroid/app/NotificationChannel;)V", "")]
			public unsafe Builder (int iconDrawableId, int iconMaterialDrawableId, global::Android.App.NotificationChannel defaultNotificationChannel) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// A non-zero Handle means a Java instance is already bound to this wrapper. The
				// body then returns early so that no second Java Builder is created.
				if (Handle != IntPtr.Zero)
					return;

				try {
					// Three argument slots on the stack, in the order of the JNI signature: two
					// ints, then the channel reference.
					JniArgumentValue* __args = stackalloc JniArgumentValue [3];
					__args [0] = new JniArgumentValue (iconDrawableId);
					__args [1] = new JniArgumentValue (iconMaterialDrawableId);
					// A null channel is passed as a zero reference. Otherwise the wrapper's raw
					// handle is passed, and Java receives it without any copy.
					__args [2] = new JniArgumentValue ((defaultNotificationChannel == null) ? IntPtr.Zero : ((global::Java.Lang.Object) defaultNotificationChannel).Handle);
					// GetType() lets a managed subclass be created as its own Java type instead of
					// the base Builder. The call only allocates the instance.
					var __r = _members.InstanceMethods.StartCreateInstance ("(IILandroid/app/NotificationChannel;)V", GetType (), __args);
					// SetHandle binds this wrapper to the new object and takes ownership of the
					// local reference before the Java constructor body runs.
					SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
					// FinishCreateInstance runs the Java constructor with the same signature and
					// arguments used to allocate the instance.
					_members.InstanceMethods.FinishCreateInstance ("(IILandroid/app/NotificationChannel;)V", this, __args);
				} finally {
					// Only the channel's raw handle sits in __args. KeepAlive keeps its managed
					// wrapper from being collected until the JNI calls above are done.
					global::System.GC.KeepAlive (defaultNotificationChannel);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationConfig$Builder']/method[@name='accentColorHex' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("accentColorHex", "(Ljava/lang/String;)Lcom/evdemex/sdk/EvdemexNotificationConfig$Builder;", "GetAccentColorHex_Ljava_lang_String_Handler")]
			public virtual unsafe global::Com.Evdemex.Sdk.EvdemexNotificationConfig.Builder AccentColorHex (string accentColorHex)
			{
				// Converts the managed string to a new JNI local reference. A null string gives a
				// zero reference, which Java receives as null.
				IntPtr native_accentColorHex = global::Android.Runtime.JNIEnv.NewString (accentColorHex);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// The single slot carries the string reference that Java's accentColorHex
					// receives.
					__args [0] = new JniArgumentValue (native_accentColorHex);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("accentColorHex.(Ljava/lang/String;)Lcom/evdemex/sdk/EvdemexNotificationConfig$Builder;", this, __args);
					// The returned builder reference is resolved to a managed Builder, and the
					// local reference is handed to it, so the calls can be chained.
					return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexNotificationConfig.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Deletes the string's local reference whether or not the call threw. Local
					// references are limited per JNI frame, so without this each call would leave
					// one behind.
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_accentColorHex);
				}
			}

			/// <summary>
			/// Delegate cache for the accentColorHex setter connector.
			/// </summary>
			static Delegate cb_accentColorHex_Ljava_lang_String_;
#pragma warning disable 0169
			static Delegate GetAccentColorHex_Ljava_lang_String_Handler ()
			{
				if (cb_accentColorHex_Ljava_lang_String_ == null)
					cb_accentColorHex_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_AccentColorHex_Ljava_lang_String_);
				return cb_accentColorHex_Ljava_lang_String_;
			}

			/// <summary>
			/// Reverse path for accentColorHex. It copies the Java string without taking ownership,
			/// calls the managed override, and returns the builder as a new local reference.
			/// </summary>
			static IntPtr n_AccentColorHex_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_accentColorHex)
			{
				global::Com.Evdemex.Sdk.EvdemexNotificationConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexNotificationConfig.Builder> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
				// DoNotTransfer leaves the caller's string reference alive. Java still owns it.
				string accentColorHex = global::Android.Runtime.JNIEnv.GetString (native_accentColorHex, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
				return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.AccentColorHex (accentColorHex));
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationConfig$Builder']/method[@name='activityClass' and count(parameter)=1 and parameter[1][@type='java.lang.Class']]"
			[Register ("activityClass", "(Ljava/lang/Class;)Lcom/evdemex/sdk/EvdemexNotificationConfig$Builder;", "GetActivityClass_Ljava_lang_Class_Handler")]
			public virtual unsafe global::Com.Evdemex.Sdk.EvdemexNotificationConfig.Builder ActivityClass (global::Java.Lang.Class activityClass)
			{
				// The try/finally exists only so the KeepAlive below runs even when the JNI call
				// throws.
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null class becomes a zero reference. Otherwise the Class wrapper's raw
					// handle is passed.
					__args [0] = new JniArgumentValue ((activityClass == null) ? IntPtr.Zero : ((global::Java.Lang.Object) activityClass).Handle);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("activityClass.(Ljava/lang/Class;)Lcom/evdemex/sdk/EvdemexNotificationConfig$Builder;", this, __args);
					return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexNotificationConfig.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Keeps the Class wrapper reachable until the JNI call has used its handle.
					global::System.GC.KeepAlive (activityClass);
				}
			}

			/// <summary>
			/// Delegate cache for the activityClass setter connector.
			/// </summary>
			static Delegate cb_activityClass_Ljava_lang_Class_;
#pragma warning disable 0169
			static Delegate GetActivityClass_Ljava_lang_Class_Handler ()
			{
				if (cb_activityClass_Ljava_lang_Class_ == null)
					cb_activityClass_Ljava_lang_Class_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_ActivityClass_Ljava_lang_Class_);
				return cb_activityClass_Ljava_lang_Class_;
			}

			/// <summary>
			/// Reverse path for activityClass. It wraps Java's Class argument without owning it,
			/// calls the override, and returns the builder handle.
			/// </summary>
			static IntPtr n_ActivityClass_Ljava_lang_Class_ (IntPtr jnienv, IntPtr native__this, IntPtr native_activityClass)
			{
				global::Com.Evdemex.Sdk.EvdemexNotificationConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexNotificationConfig.Builder> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
				global::Java.Lang.Class activityClass = global::Java.Lang.Object.GetObject<global::Java.Lang.Class> (native_activityClass, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
				return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.ActivityClass (activityClass));
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationConfig$Builder']/method[@name='build' and count(parameter)=0]"
			[Register ("build", "()Lcom/evdemex/sdk/EvdemexNotificationConfig;", "GetBuildHandler")]
			public virtual unsafe global::Com.Evdemex.Sdk.EvdemexNotificationConfig Build ()
			{
				// Method key for Java build(). It takes no arguments, so null is passed in the
				// argument slot.
				const string __id = "build.()Lcom/evdemex/sdk/EvdemexNotificationConfig;";
				try {
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// Wraps the new config object. EvdemexNotificationConfig(IntPtr,
					// JniHandleOwnership) is the constructor used to build that wrapper.
					return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexNotificationConfig> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}

			/// <summary>
			/// Delegate cache for the build connector.
			/// </summary>
			static Delegate cb_build;
#pragma warning disable 0169
			static Delegate GetBuildHandler ()
			{
				if (cb_build == null)
					cb_build = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_Build);
				return cb_build;
			}

			/// <summary>
			/// Reverse path for build(). It returns the managed override's config as a local
			/// reference, or zero if the override returns null.
			/// </summary>
			static IntPtr n_Build (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Evdemex.Sdk.EvdemexNotificationConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexNotificationConfig.Builder> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
				return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.Build ());
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationConfig$Builder']/method[@name='largeIconDrawableId' and count(parameter)=1 and parameter[1][@type='int']]"
			[Register ("largeIconDrawableId", "(I)Lcom/evdemex/sdk/EvdemexNotificationConfig$Builder;", "GetLargeIconDrawableId_IHandler")]
			public virtual unsafe global::Com.Evdemex.Sdk.EvdemexNotificationConfig.Builder LargeIconDrawableId (int largeIconDrawableId)
			{
				// Int argument only, so no reference needs a KeepAlive or a delete, and the method
				// has no try/finally.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (largeIconDrawableId);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("largeIconDrawableId.(I)Lcom/evdemex/sdk/EvdemexNotificationConfig$Builder;", this, __args);
				// Returns the builder that Java returns, wrapped and owning the local reference,
				// for chaining.
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexNotificationConfig.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}

			/// <summary>
			/// Delegate cache for the largeIconDrawableId setter connector.
			/// </summary>
			static Delegate cb_largeIconDrawableId_I;
#pragma warning disable 0169
			static Delegate GetLargeIconDrawableId_IHandler ()
			{
				if (cb_largeIconDrawableId_I == null)
					cb_largeIconDrawableId_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, IntPtr>) n_LargeIconDrawableId_I);
				return cb_largeIconDrawableId_I;
			}

			/// <summary>
			/// Reverse path for largeIconDrawableId. The int comes in by value and goes straight to
			/// the managed override.
			/// </summary>
			static IntPtr n_LargeIconDrawableId_I (IntPtr jnienv, IntPtr native__this, int largeIconDrawableId)
			{
				global::Com.Evdemex.Sdk.EvdemexNotificationConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexNotificationConfig.Builder> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
				return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.LargeIconDrawableId (largeIconDrawableId));
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationConfig$Builder']/method[@name='notificationFilter' and count(parameter)=1 and parameter[1][@type='com.evdemex.sdk.EvdemexNotificationFilter']]"
			[Register ("notificationFilter", "(Lcom/evdemex/sdk/EvdemexNotificationFilter;)Lcom/evdemex/sdk/EvdemexNotificationConfig$Builder;", "GetNotificationFilter_Lcom_belvitor_EvdemexNotificationFilter_Handler")]
			public virtual unsafe global::Com.Evdemex.Sdk.EvdemexNotificationConfig.Builder NotificationFilter (global::Com.Evdemex.Sdk.IEvdemexNotificationFilter notificationFilter)
			{
				// The filter is passed by raw handle, so the finally block keeps its wrapper alive
				// across the call.
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// The explicit cast to Java.Lang.Object throws InvalidCastException when a
					// non-null filter is not backed by a Java object. A null filter becomes a zero
					// reference.
					__args [0] = new JniArgumentValue ((notificationFilter == null) ? IntPtr.Zero : ((global::Java.Lang.Object) notificationFilter).Handle);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("notificationFilter.(Lcom/evdemex/sdk/EvdemexNotificationFilter;)Lcom/evdemex/sdk/EvdemexNotificationConfig$Builder;", this, __args);
					return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexNotificationConfig.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					global::System.GC.KeepAlive (notificationFilter);
				}
			}

			/// <summary>
			/// Delegate cache for the notificationFilter setter connector.
			/// </summary>
			static Delegate cb_notificationFilter_Lcom_belvitor_EvdemexNotificationFilter_;
#pragma warning disable 0169
			static Delegate GetNotificationFilter_Lcom_belvitor_EvdemexNotificationFilter_Handler ()
			{
				if (cb_notificationFilter_Lcom_belvitor_EvdemexNotificationFilter_ == null)
					cb_notificationFilter_Lcom_belvitor_EvdemexNotificationFilter_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_NotificationFilter_Lcom_belvitor_EvdemexNotificationFilter_);
				return cb_notificationFilter_Lcom_belvitor_EvdemexNotificationFilter_;
			}

			/// <summary>
			/// Reverse path for notificationFilter. It wraps Java's filter argument as the managed
			/// interface without owning it, then calls the override.
			/// </summary>
			static IntPtr n_NotificationFilter_Lcom_belvitor_EvdemexNotificationFilter_ (IntPtr jnienv, IntPtr native__this, IntPtr native_notificationFilter)
			{
				global::Com.Evdemex.Sdk.EvdemexNotificationConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexNotificationConfig.Builder> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
				global::Com.Evdemex.Sdk.IEvdemexNotificationFilter notificationFilter = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.IEvdemexNotificationFilter> (native_notificationFilter, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
				return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.NotificationFilter (notificationFilter));
			}
#pragma warning restore 0169
		}
	}

	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationConstants']"
	[global::Android.Runtime.Register ("com/evdemex/sdk/EvdemexNotificationConstants", DoNotGenerateAcw=true)]
	public class EvdemexNotificationConstants : global::Com.Evdemex.Sdk.EvdemexNotificationInternalPayloadConstants {

		/// <summary>
		/// JNI class handle for the Java EvdemexNotificationConstants class. The string and int
		/// constants below are C# consts, so their values are built into callers rather than read
		/// through this handle.
		/// </summary>
		internal static IntPtr class_ref {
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
		/// Descriptor for the constants class. The constructor below is the only member that calls
		/// through it.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Performance", "CA1805:Do not initialize unnecessarily", Justification = "<Pending>")]
		static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/evdemex/sdk/EvdemexNotificationConstants", typeof (EvdemexNotificationConstants));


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
		/// Wraps an existing Java constants object without creating a new one.
		/// </summary>
		protected EvdemexNotificationConstants (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationConstants']/field[@name='BUTTON_TEXT_KEY']"
		[Register ("BUTTON_TEXT_KEY")]
		public const string ButtonTextKey = "button_text";

		// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationConstants']/field[@name='CAMPAIGN_TYPE']"
		[Register ("CAMPAIGN_TYPE")]
		public const string CampaignType = "campaign_type";

		// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationConstants']/field[@name='CONTEXT_ID_KEY']"
		[Register ("CONTEXT_ID_KEY")]
		public const string ContextIdKey = "context_id_key";

		// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationConstants']/field[@name='EVENT_PAYLOAD']"
		[Register ("EVENT_PAYLOAD")]
		public const string EventPayload = "event_payload";

		// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationConstants']/field[@name='NO_ACTION_ICON']"
		[Register ("NO_ACTION_ICON")]
		public const int NoActionIcon = 0;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationConstants']/field[@name='PUSH_ACTION_TYPE_KEY']"
		[Register ("PUSH_ACTION_TYPE_KEY")]
		public const string PushActionTypeKey = "action_type";

		// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationConstants']/field[@name='PUSH_ACTION_URL_KEY']"
		[Register ("PUSH_ACTION_URL_KEY")]
		public const string PushActionUrlKey = "action_url";

		// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationConstants']/field[@name='PUSH_BUNDLE']"
		[Register ("PUSH_BUNDLE")]
		public const string PushBundle = "notification";

		// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationConstants']/field[@name='PUSH_NOTIFICATION_ID']"
		[Register ("PUSH_NOTIFICATION_ID")]
		public const string PushNotificationId = "notification_id";

		// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationConstants']/field[@name='RULES_KEY']"
		[Register ("RULES_KEY")]
		public const string RulesKey = "rules";

		// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationConstants']/field[@name='SILENT_PAYLOAD_KEY']"
		[Register ("SILENT_PAYLOAD_KEY")]
		public const string SilentPayloadKey = "_s.SilentPayload";

		// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationConstants']/field[@name='SOUND_DEFAULT']"
		[Register ("SOUND_DEFAULT")]
		public const string SoundDefault = "default";

		// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationConstants']/field[@name='EVDEMEX_CAMPAIGN_KEY']"
		[Register ("EVDEMEX_CAMPAIGN_KEY")]
		public const string EvdemexCampaignKey = "campaign";

		// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationConstants']/field[@name='EVDEMEX_PUSH_VERSION']"
		[Register ("EVDEMEX_PUSH_VERSION")]
		public const int EvdemexPushVersion = 1;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationConstants']/field[@name='EVDEMEX_SILENT_TRACKING_KEY']"
		[Register ("EVDEMEX_SILENT_TRACKING_KEY")]
		public const string EvdemexSilentTrackingKey = "_sp";

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationConstants']/constructor[@name='EvdemexNotificationConstants' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe EvdemexNotificationConstants () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Same early-return rule as the Builder constructor: a non-zero Handle means a Java
			// object is already bound.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// The no-argument constructor passes null for the argument array and GetType() for
				// the type to create, so subclasses are allocated as their own Java type.
				var __r = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				// SetHandle has already bound the wrapper, so the Java no-argument constructor
				// runs on an instance that has its managed peer.
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}
	}
}
