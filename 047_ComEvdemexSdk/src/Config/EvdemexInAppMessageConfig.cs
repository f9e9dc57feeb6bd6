/*
 * Wraps a Java in-app message configuration object and its nested Builder so C# code can read and
 * set them over JNI. Each managed getter calls the matching Java method, found by name and
 * signature through the static `_members` table. Primitive results come back as they are, and
 * object results are wrapped as managed peers. Builder setters pass one argument to the Java
 * setter and wrap the Builder that Java returns, so calls can be chained and then finished with
 * Build. The `n_` callbacks go the other way: Java reaches them through delegates cached on first
 * use when a managed subclass overrides a member, and they forward to the managed virtual member.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Evdemex.Sdk.Config {
	/// <summary>
	/// <para>Represents the configuration settings for a given Evdemex message campaign (In-App Message or Personalized Content)</para>
	/// </summary>
	/// <remarks>
	/// <para>Represents the configuration settings for a given Evdemex message campaign (In-App Message or Personalized Content)</para>
	/// </remarks>
	/// <java-name>com/evdemex/sdk/config/EvdemexInAppMessageConfig</java-name>
	[global::Android.Runtime.Register ("com/evdemex/sdk/config/EvdemexInAppMessageConfig", DoNotGenerateAcw=true)]
	public class EvdemexInAppMessageConfig : global::Java.Lang.Object {
		/// <summary>
		/// Gives other binding code the JNI class reference for the Java configuration class. The
		/// handle comes from the type looked up by `_members`, so it is the same reference used by
		/// every call in this class.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// <para>In-App and Conversation auto show maximum delay since campaign's trigger event is sent. Note that this is only applied to messages for which the 'min delay' is set to 0 on the Evdemex Dashboard.</para>
		/// </summary>
		/// <returns>
		///  the maximum delay in milliseconds
		/// </returns>
		/// <java-name>getAutoShowMessagesMaxDelay</java-name>
		public virtual unsafe long AutoShowMessagesMaxDelay {
			// The Register attribute ties this getter to the Java method name, its JNI signature
			// `()J` (no arguments, returns a 64-bit long), and the name of the handler method that
			// supplies the native callback when a managed subclass overrides the property.
			[global::Android.Runtime.Register ("getAutoShowMessagesMaxDelay", "()J", "GetGetAutoShowMessagesMaxDelayHandler")]
			get {
				// The member key is the Java method name and its JNI signature joined by a dot.
				// `_members` uses this key to look up and cache the Java method ID, so a typo here
				// fails at runtime, not at compile time.
				const string __id = "getAutoShowMessagesMaxDelay.()J";
				// A Java long and a C# long are both signed 64-bit values, so the delay in
				// milliseconds arrives unchanged. For example, a configured two-second delay reads
				// as 2000. The null argument pointer means the Java method takes no arguments.
				return _members.InstanceMethods.InvokeVirtualInt64Method (__id, this, null);
			}
		}

		/// <summary>
		/// <para>General click color for the buttons, links and certain elements in the In-App Message.</para>
		/// </summary>
		/// <returns>
		///  default link color
		/// </returns>
		/// <java-name>getClickColor</java-name>
		public virtual unsafe int ClickColor {
			// The JNI signature `()I` marks a getter with no arguments that returns a Java int,
			// which maps one to one onto the C# int below.
			[global::Android.Runtime.Register ("getClickColor", "()I", "GetGetClickColorHandler")]
			get {
				const string __id = "getClickColor.()I";
				// Java int and C# int are both signed 32-bit, so a value with its top bit set
				// arrives negative. If the value is an ARGB color, opaque red 0xFFFF0000 reads
				// back as -65536.
				return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
			}
		}

		/// <summary>
		/// <para>Returns a EvdemexClipboardButtonListener object used to handle clipboard action when any given clipboard button is clicked.</para>
		/// </summary>
		/// <returns>
		/// a EvdemexClipboardButtonListener object subscribed to a clipboard button click event.
		/// </returns>
		/// <java-name>getClipboardButtonListener</java-name>
		public virtual unsafe global::Com.Evdemex.Sdk.Messaging.IEvdemexClipboardButtonListener ClipboardButtonListener {
			// The return type in this signature is the Java listener interface. The managed return
			// type is its C# binding interface, and GetObject below picks or creates the wrapper
			// that implements it.
			[global::Android.Runtime.Register ("getClipboardButtonListener", "()Lcom/evdemex/sdk/messaging/EvdemexClipboardButtonListener;", "GetGetClipboardButtonListenerHandler")]
			get {
				const string __id = "getClipboardButtonListener.()Lcom/evdemex/sdk/messaging/EvdemexClipboardButtonListener;";
				// InvokeVirtualObjectMethod returns a JNI local reference. TransferLocalRef hands
				// that reference to the wrapper GetObject returns, so no further release is needed
				// here. A zero handle, meaning Java returned null, gives a null listener.
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.IEvdemexClipboardButtonListener> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// <para>Returns the custom button listener used to handle custom action when the SDK receive such button click event.</para>
		/// </summary>
		/// <returns>
		/// a EvdemexCustomButtonListener object subscribed to receive events and act upon it.
		/// </returns>
		/// <java-name>getCustomButtonListener</java-name>
		public virtual unsafe global::Com.Evdemex.Sdk.Messaging.IEvdemexCustomButtonListener CustomButtonListener {
			// Bound to the Java getter that returns the custom button listener interface. Its
			// handler name is the one the runtime asks for when a subclass overrides this
			// property.
			[global::Android.Runtime.Register ("getCustomButtonListener", "()Lcom/evdemex/sdk/messaging/EvdemexCustomButtonListener;", "GetGetCustomButtonListenerHandler")]
			get {
				const string __id = "getCustomButtonListener.()Lcom/evdemex/sdk/messaging/EvdemexCustomButtonListener;";
				// Like the other object getters, the Java local reference is given to the returned
				// wrapper. A Java null comes back as null, so callers must check before using the
				// listener.
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.IEvdemexCustomButtonListener> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// <para>Provides the background color when none is provided in the templates data. Note that you can also set a background color per template in <code>com.evdemex.sdk.messaging.model.EvdemexMessage</code></para>
		/// </summary>
		/// <returns>
		/// the default background color
		/// </returns>
		/// <java-name>getDefaultBackgroundColor</java-name>
		public virtual unsafe int DefaultBackgroundColor {
			// Bound to the Java getter for the default background color, an int with no arguments,
			// as the `()I` signature states.
			[global::Android.Runtime.Register ("getDefaultBackgroundColor", "()I", "GetGetDefaultBackgroundColorHandler")]
			get {
				const string __id = "getDefaultBackgroundColor.()I";
				// The int comes straight from Java with no conversion. A color packed with its
				// alpha byte set will therefore be negative here, just as it would be in Java.
				return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
			}
		}

		/// <summary>
		/// <para>Returns a EvdemexDismissButtonListener interface that will be called when the dismiss button is pressed.</para>
		/// </summary>
		/// <returns>
		/// a EvdemexDismissButtonListener object subscribed to a dismiss button click.
		/// </returns>
		/// <java-name>getDismissButtonListener</java-name>
		public virtual unsafe global::Com.Evdemex.Sdk.Messaging.IEvdemexDismissButtonListener DismissButtonListener {
			// Bound to the Java getter whose signature returns the dismiss button listener
			// interface. The handler name links it to the `n_` callback further down.
			[global::Android.Runtime.Register ("getDismissButtonListener", "()Lcom/evdemex/sdk/messaging/EvdemexDismissButtonListener;", "GetGetDismissButtonListenerHandler")]
			get {
				const string __id = "getDismissButtonListener.()Lcom/evdemex/sdk/messaging/EvdemexDismissButtonListener;";
				// The returned local reference is owned by the wrapper from here on. If no dismiss
				// listener was set, whatever Java returns is passed through as is, and a Java null
				// becomes a C# null.
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.IEvdemexDismissButtonListener> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// <para>General focus color for the buttons and links in the In-App Message.</para>
		/// </summary>
		/// <java-name>getFocusColor</java-name>
		public virtual unsafe int FocusColor {
			// Bound to the Java focus color getter, which takes no arguments and returns an int.
			[global::Android.Runtime.Register ("getFocusColor", "()I", "GetGetFocusColorHandler")]
			get {
				const string __id = "getFocusColor.()I";
				// The value is read fresh from the Java object on every access. Nothing is cached
				// on the managed side, so repeated reads cost one JNI call each.
				return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
			}
		}

		/// <summary>
		/// <para>Get the iInstallButtonListener</para>
		/// </summary>
		/// <returns>
		/// as EvdemexInstallButtonListener object subscribed to an install button click event.
		/// </returns>
		/// <java-name>getInstallButtonListener</java-name>
		public virtual unsafe global::Com.Evdemex.Sdk.Messaging.IEvdemexInstallButtonListener InstallButtonListener {
			// Bound to the Java getter for the install button listener. The return type in the JNI
			// signature must match the Java method exactly, or the method lookup fails when the
			// property is first read.
			[global::Android.Runtime.Register ("getInstallButtonListener", "()Lcom/evdemex/sdk/messaging/EvdemexInstallButtonListener;", "GetGetInstallButtonListenerHandler")]
			get {
				const string __id = "getInstallButtonListener.()Lcom/evdemex/sdk/messaging/EvdemexInstallButtonListener;";
				// The wrapper takes over the local reference Java returned. GetObject yields an
				// object typed as the install button listener interface, or null for a zero
				// handle.
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.IEvdemexInstallButtonListener> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// <para>Determines if the In-App Message should hide the Android toolbar.</para>
		/// </summary>
		/// <returns>
		/// hide the Toolbar
		/// </returns>
		/// <java-name>isHideToolbar</java-name>
		public virtual unsafe bool IsHideToolbar {
			// The signature `()Z` marks a Java boolean getter. The Java `is` prefix of the method
			// name is kept in the member key below, even though the C# name differs.
			[global::Android.Runtime.Register ("isHideToolbar", "()Z", "GetIsHideToolbarHandler")]
			get {
				const string __id = "isHideToolbar.()Z";
				// A JNI boolean is converted to a C# bool, so any nonzero value from Java reads as
				// true.
				return _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
			}
		}

		/// <summary>
		/// <para>Get the EvdemexMessagePersonalizationProvider</para>
		/// </summary>
		/// <returns>
		/// return the personalization provider
		/// </returns>
		/// <java-name>getPersonalizationProvider</java-name>
		public virtual unsafe global::Com.Evdemex.Sdk.Messaging.IEvdemexMessagePersonalizationProvider PersonalizationProvider {
			// Bound to the Java getter for the message personalization provider. The managed side
			// sees it through its C# binding interface.
			[global::Android.Runtime.Register ("getPersonalizationProvider", "()Lcom/evdemex/sdk/messaging/EvdemexMessagePersonalizationProvider;", "GetGetPersonalizationProviderHandler")]
			get {
				const string __id = "getPersonalizationProvider.()Lcom/evdemex/sdk/messaging/EvdemexMessagePersonalizationProvider;";
				// The provider wrapper owns the returned local reference. If Java returns null,
				// the managed property is null too, so code that personalizes text must handle its
				// absence.
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.IEvdemexMessagePersonalizationProvider> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// <para>A personalized text color used as a background color behind personalized text</para>
		/// </summary>
		/// <returns>
		/// a background color to mark personalized text
		/// </returns>
		/// <java-name>getPersonalizedTextBackgroundColor</java-name>
		public virtual unsafe int PersonalizedTextBackgroundColor {
			// Bound to the Java getter for the color drawn behind personalized text, an int with
			// no arguments.
			[global::Android.Runtime.Register ("getPersonalizedTextBackgroundColor", "()I", "GetGetPersonalizedTextBackgroundColorHandler")]
			get {
				const string __id = "getPersonalizedTextBackgroundColor.()I";
				// The raw Java int is returned unchanged. Compare it with the matching Builder
				// setter value to confirm what was configured.
				return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
			}
		}

		/// <summary>
		/// <para>A personalized text color used as a foreground color for personalized text</para>
		/// </summary>
		/// <returns>
		/// a foreground color to mark personalized text
		/// </returns>
		/// <java-name>getPersonalizedTextForegroundColor</java-name>
		public virtual unsafe int PersonalizedTextForegroundColor {
			// Bound to the Java getter for the foreground color of personalized text. Its
			// signature has the same shape as the background color getter above.
			[global::Android.Runtime.Register ("getPersonalizedTextForegroundColor", "()I", "GetGetPersonalizedTextForegroundColorHandler")]
			get {
				const string __id = "getPersonalizedTextForegroundColor.()I";
				// One JNI call on each read. The returned int is the Java value as it is,
				// including any sign from a high alpha byte.
				return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
			}
		}

		/// <summary>
		/// <para>The Typeface used in personalized text campaigns.</para>
		/// </summary>
		/// <returns>
		/// a Typeface object
		/// </returns>
		/// <java-name>getPersonalizedTextTypeface</java-name>
		public virtual unsafe global::Android.Graphics.Typeface PersonalizedTextTypeface {
			// This getter returns an Android Typeface, a platform class. The signature names
			// `android/graphics/Typeface`, so the managed type is the Android binding's Typeface.
			[global::Android.Runtime.Register ("getPersonalizedTextTypeface", "()Landroid/graphics/Typeface;", "GetGetPersonalizedTextTypefaceHandler")]
			get {
				const string __id = "getPersonalizedTextTypeface.()Landroid/graphics/Typeface;";
				// GetObject wraps the returned reference as an Android Typeface and takes
				// ownership of the local reference. A Java null becomes null, which lets callers
				// fall back to a default font.
				return global::Java.Lang.Object.GetObject<global::Android.Graphics.Typeface> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// <para>Returns a EvdemexInAppWindowListener object only when the In-App Message is visible to the user.</para>
		/// </summary>
		/// <returns>
		/// a EvdemexInAppWindow listener.
		/// </returns>
		/// <java-name>getWindowListener</java-name>
		public virtual unsafe global::Com.Evdemex.Sdk.Messaging.IEvdemexInAppWindowListener WindowListener {
			// Bound to the Java getter for the in-app window listener interface, with its handler
			// named for the override path.
			[global::Android.Runtime.Register ("getWindowListener", "()Lcom/evdemex/sdk/messaging/EvdemexInAppWindowListener;", "GetGetWindowListenerHandler")]
			get {
				const string __id = "getWindowListener.()Lcom/evdemex/sdk/messaging/EvdemexInAppWindowListener;";
				// The window listener wrapper takes the local reference. The value can be null
				// when Java returns null, so callers should check it before subscribing to window
				// events.
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.IEvdemexInAppWindowListener> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Caches the JNI class and method lookups for the Java configuration class, keyed by the
		/// `name.signature` strings above. It is static, so every instance and every getter shares
		/// one lookup table.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/config/EvdemexInAppMessageConfig", typeof (global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig));
		/// <summary>
		/// Hands the runtime this class's member table. The `InstanceMethods` calls resolve methods
		/// against it when deciding how to dispatch.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}
		/// <summary>
		/// Supplies the Java class reference the runtime uses as the dispatch threshold. Together
		/// with ThresholdType, it lets a call made from a managed subclass override reach this Java
		/// class's own method non-virtually instead of looping back into the override.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// The managed type paired with ThresholdClass. When the instance's runtime type is exactly
		/// this class, calls use normal virtual dispatch, and for subclasses the threshold decides
		/// when to switch to a non-virtual call.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Used by the runtime to wrap a Java object that already exists, such as one returned from
		/// Build. The transfer value says whether the new wrapper owns the passed reference or only
		/// borrows it.
		/// </summary>
		protected EvdemexInAppMessageConfig (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Holds the native callback for the delay getter once it is created. It starts null and is
		/// filled on the first request only.
		/// </summary>
		static Delegate cb_getAutoShowMessagesMaxDelay;
		#pragma warning disable 0169
		/// <summary>
		/// Named in the Register attribute of the delay getter. The runtime calls it when a managed
		/// subclass overriding that getter is registered with Java, and it returns the delegate
		/// Java will call.
		/// </summary>
		static Delegate GetGetAutoShowMessagesMaxDelayHandler ()
		{
			// The delegate is created on first use and reused afterwards.
			// JNINativeWrapper.CreateDelegate wraps the callback so that a managed exception is
			// handled by the runtime instead of unwinding through the native Java frame.
			if (cb_getAutoShowMessagesMaxDelay == null)
				cb_getAutoShowMessagesMaxDelay = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, long>) n_GetAutoShowMessagesMaxDelay);
			return cb_getAutoShowMessagesMaxDelay;
		}

		/// <summary>
		/// Entry point Java calls when it invokes the overridden getter. The first argument is the
		/// JNI environment and the second is the Java `this` reference.
		/// </summary>
		static long n_GetAutoShowMessagesMaxDelay (IntPtr jnienv, IntPtr native__this)
		{
			// DoNotTransfer is used because the `this` reference belongs to the Java caller for
			// the length of the call. GetObject finds or creates the managed peer without taking
			// ownership.
			global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Calls the managed property, so a subclass override runs. The long result is handed
			// back to Java as a JNI long with no conversion.
			return __this.AutoShowMessagesMaxDelay;
		}
#pragma warning restore 0169

		/// <summary>
		/// Delegate cache for the click color callback, empty until first requested.
		/// </summary>
		static Delegate cb_getClickColor;
		#pragma warning disable 0169
		/// <summary>
		/// Returns the cached click color callback, creating it the first time the runtime asks for
		/// it.
		/// </summary>
		static Delegate GetGetClickColorHandler ()
		{
			// The cast fixes the callback shape: JNI environment and `this` in, Java int out,
			// matching the `()I` signature.
			if (cb_getClickColor == null)
				cb_getClickColor = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetClickColor);
			return cb_getClickColor;
		}

		/// <summary>
		/// Called from Java on an overridden click color getter. It resolves the managed object and
		/// reads the property virtually.
		/// </summary>
		static int n_GetClickColor (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The int goes back to Java unchanged, so a negative ARGB value reaches Java as the
			// same bit pattern.
			return __this.ClickColor;
		}
#pragma warning restore 0169

		/// <summary>
		/// Delegate cache for the clipboard listener getter callback.
		/// </summary>
		static Delegate cb_getClipboardButtonListener;
		#pragma warning disable 0169
		/// <summary>
		/// Supplies the clipboard listener callback, built once and kept in the field above.
		/// </summary>
		static Delegate GetGetClipboardButtonListenerHandler ()
		{
			if (cb_getClipboardButtonListener == null)
				cb_getClipboardButtonListener = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetClipboardButtonListener);
			return cb_getClipboardButtonListener;
		}

		/// <summary>
		/// Java calls this for an overridden clipboard listener getter. It returns a handle Java
		/// can use directly.
		/// </summary>
		static IntPtr n_GetClipboardButtonListener (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// ToLocalJniHandle turns the managed listener into a new JNI local reference owned by
			// the Java caller. A null listener becomes a zero handle, which Java sees as null.
			return JNIEnv.ToLocalJniHandle (__this.ClipboardButtonListener);
		}
#pragma warning restore 0169

		/// <summary>
		/// Delegate cache for the custom button listener getter callback.
		/// </summary>
		static Delegate cb_getCustomButtonListener;
		#pragma warning disable 0169
		/// <summary>
		/// Returns the custom button listener callback, created on the first request.
		/// </summary>
		static Delegate GetGetCustomButtonListenerHandler ()
		{
			if (cb_getCustomButtonListener == null)
				cb_getCustomButtonListener = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetCustomButtonListener);
			return cb_getCustomButtonListener;
		}

		/// <summary>
		/// Java-side entry for an overridden custom button listener getter. The `this` reference is
		/// borrowed, not owned.
		/// </summary>
		static IntPtr n_GetCustomButtonListener (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Converts the managed listener back to a local reference for Java. The managed
			// wrapper stays owned by .NET.
			return JNIEnv.ToLocalJniHandle (__this.CustomButtonListener);
		}
#pragma warning restore 0169

		/// <summary>
		/// Delegate cache for the default background color callback.
		/// </summary>
		static Delegate cb_getDefaultBackgroundColor;
		#pragma warning disable 0169
		/// <summary>
		/// Supplies the default background color callback, created once on first request.
		/// </summary>
		static Delegate GetGetDefaultBackgroundColorHandler ()
		{
			if (cb_getDefaultBackgroundColor == null)
				cb_getDefaultBackgroundColor = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetDefaultBackgroundColor);
			return cb_getDefaultBackgroundColor;
		}

		/// <summary>
		/// Called by Java for an overridden default background color getter. It takes the JNI
		/// environment and the Java `this`.
		/// </summary>
		static int n_GetDefaultBackgroundColor (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Reads the managed property virtually and returns the int to Java unchanged.
			return __this.DefaultBackgroundColor;
		}
#pragma warning restore 0169

		/// <summary>
		/// Delegate cache for the dismiss button listener callback.
		/// </summary>
		static Delegate cb_getDismissButtonListener;
		#pragma warning disable 0169
		/// <summary>
		/// Returns the dismiss listener callback, building it the first time it is needed.
		/// </summary>
		static Delegate GetGetDismissButtonListenerHandler ()
		{
			if (cb_getDismissButtonListener == null)
				cb_getDismissButtonListener = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetDismissButtonListener);
			return cb_getDismissButtonListener;
		}

		/// <summary>
		/// Java calls this when the dismiss listener getter is overridden in managed code.
		/// </summary>
		static IntPtr n_GetDismissButtonListener (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Returns a fresh local reference to the listener's Java object, or zero when the
			// property is null.
			return JNIEnv.ToLocalJniHandle (__this.DismissButtonListener);
		}
#pragma warning restore 0169

		/// <summary>
		/// Delegate cache for the focus color callback.
		/// </summary>
		static Delegate cb_getFocusColor;
		#pragma warning disable 0169
		/// <summary>
		/// Supplies the focus color callback, created lazily and then reused.
		/// </summary>
		static Delegate GetGetFocusColorHandler ()
		{
			if (cb_getFocusColor == null)
				cb_getFocusColor = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetFocusColor);
			return cb_getFocusColor;
		}

		/// <summary>
		/// Java entry for an overridden focus color getter. It resolves the peer without taking
		/// ownership of `this`.
		/// </summary>
		static int n_GetFocusColor (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Returns the managed focus color as a JNI int.
			return __this.FocusColor;
		}
#pragma warning restore 0169

		/// <summary>
		/// Delegate cache for the install button listener callback.
		/// </summary>
		static Delegate cb_getInstallButtonListener;
		#pragma warning disable 0169
		/// <summary>
		/// Returns the install button listener callback, built on the first request.
		/// </summary>
		static Delegate GetGetInstallButtonListenerHandler ()
		{
			if (cb_getInstallButtonListener == null)
				cb_getInstallButtonListener = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetInstallButtonListener);
			return cb_getInstallButtonListener;
		}

		/// <summary>
		/// Called from Java when the install listener getter is overridden.
		/// </summary>
		static IntPtr n_GetInstallButtonListener (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The listener crosses back to Java as a new local reference, and null becomes zero.
			return JNIEnv.ToLocalJniHandle (__this.InstallButtonListener);
		}
#pragma warning restore 0169

		/// <summary>
		/// Delegate cache for the hide-toolbar callback.
		/// </summary>
		static Delegate cb_isHideToolbar;
		#pragma warning disable 0169
		/// <summary>
		/// Supplies the hide-toolbar callback. Its name follows the Java `isHideToolbar` method,
		/// not a `Get` prefix.
		/// </summary>
		static Delegate GetIsHideToolbarHandler ()
		{
			if (cb_isHideToolbar == null)
				cb_isHideToolbar = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsHideToolbar);
			return cb_isHideToolbar;
		}

		/// <summary>
		/// Java entry for an overridden hide-toolbar getter.
		/// </summary>
		static bool n_IsHideToolbar (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Returns the managed flag, which is sent to Java as a JNI boolean.
			return __this.IsHideToolbar;
		}
#pragma warning restore 0169

		/// <summary>
		/// Delegate cache for the personalization provider callback.
		/// </summary>
		static Delegate cb_getPersonalizationProvider;
		#pragma warning disable 0169
		/// <summary>
		/// Returns the personalization provider callback, created once.
		/// </summary>
		static Delegate GetGetPersonalizationProviderHandler ()
		{
			if (cb_getPersonalizationProvider == null)
				cb_getPersonalizationProvider = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetPersonalizationProvider);
			return cb_getPersonalizationProvider;
		}

		/// <summary>
		/// Java calls this for an overridden personalization provider getter.
		/// </summary>
		static IntPtr n_GetPersonalizationProvider (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Converts the managed provider into a local reference for Java. A null provider is
			// sent as zero.
			return JNIEnv.ToLocalJniHandle (__this.PersonalizationProvider);
		}
#pragma warning restore 0169

		/// <summary>
		/// Delegate cache for the personalized text background color callback.
		/// </summary>
		static Delegate cb_getPersonalizedTextBackgroundColor;
		#pragma warning disable 0169
		/// <summary>
		/// Supplies the background color callback on first request and reuses it after that.
		/// </summary>
		static Delegate GetGetPersonalizedTextBackgroundColorHandler ()
		{
			if (cb_getPersonalizedTextBackgroundColor == null)
				cb_getPersonalizedTextBackgroundColor = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetPersonalizedTextBackgroundColor);
			return cb_getPersonalizedTextBackgroundColor;
		}

		/// <summary>
		/// Java entry for an overridden personalized text background color getter.
		/// </summary>
		static int n_GetPersonalizedTextBackgroundColor (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Hands the managed int back to Java unchanged.
			return __this.PersonalizedTextBackgroundColor;
		}
#pragma warning restore 0169

		/// <summary>
		/// Delegate cache for the personalized text foreground color callback.
		/// </summary>
		static Delegate cb_getPersonalizedTextForegroundColor;
		#pragma warning disable 0169
		/// <summary>
		/// Returns the foreground color callback, created lazily.
		/// </summary>
		static Delegate GetGetPersonalizedTextForegroundColorHandler ()
		{
			if (cb_getPersonalizedTextForegroundColor == null)
				cb_getPersonalizedTextForegroundColor = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetPersonalizedTextForegroundColor);
			return cb_getPersonalizedTextForegroundColor;
		}

		/// <summary>
		/// Java entry for an overridden personalized text foreground color getter.
		/// </summary>
		static int n_GetPersonalizedTextForegroundColor (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Sends the managed foreground color back as a JNI int.
			return __this.PersonalizedTextForegroundColor;
		}
#pragma warning restore 0169

		/// <summary>
		/// Delegate cache for the personalized typeface callback.
		/// </summary>
		static Delegate cb_getPersonalizedTextTypeface;
		#pragma warning disable 0169
		/// <summary>
		/// Supplies the typeface callback, creating it the first time.
		/// </summary>
		static Delegate GetGetPersonalizedTextTypefaceHandler ()
		{
			if (cb_getPersonalizedTextTypeface == null)
				cb_getPersonalizedTextTypeface = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetPersonalizedTextTypeface);
			return cb_getPersonalizedTextTypeface;
		}

		/// <summary>
		/// Java calls this for an overridden typeface getter, expecting a handle to an Android
		/// Typeface.
		/// </summary>
		static IntPtr n_GetPersonalizedTextTypeface (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// A managed Typeface becomes a new local reference for Java, and null becomes zero.
			return JNIEnv.ToLocalJniHandle (__this.PersonalizedTextTypeface);
		}
#pragma warning restore 0169

		/// <summary>
		/// Delegate cache for the window listener callback.
		/// </summary>
		static Delegate cb_getWindowListener;
		#pragma warning disable 0169
		/// <summary>
		/// Returns the window listener callback, built on first request.
		/// </summary>
		static Delegate GetGetWindowListenerHandler ()
		{
			if (cb_getWindowListener == null)
				cb_getWindowListener = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetWindowListener);
			return cb_getWindowListener;
		}

		/// <summary>
		/// Java entry for an overridden window listener getter.
		/// </summary>
		static IntPtr n_GetWindowListener (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Returns the window listener to Java as a local reference, or zero when it is null.
			return JNIEnv.ToLocalJniHandle (__this.WindowListener);
		}
#pragma warning restore 0169

		/// <summary>
		/// <para>Builder object used to create a EvdemexInAppMessageConfig.</para>
		/// </summary>
		/// <java-name>com/evdemex/sdk/config/EvdemexInAppMessageConfig$Builder</java-name>
		[global::Android.Runtime.Register ("com/evdemex/sdk/config/EvdemexInAppMessageConfig$Builder", DoNotGenerateAcw=true)]
		public class Builder : global::Java.Lang.Object {
			/// <summary>
			/// JNI class reference for the Java Builder class. It comes from the Builder's own
			/// `_members`, not from the outer class.
			/// </summary>
			internal static IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			/// <summary>
			/// Wraps an existing Java Builder, such as the one each setter returns. The transfer
			/// value decides whether the wrapper owns the reference.
			/// </summary>
			protected Builder (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			/// <summary>
			/// Binds this constructor to the Java no-argument constructor, signature `()V`. The
			/// empty connector means Java has no override callback for it.
			/// </summary>
			[global::Android.Runtime.Register (".ctor", "()V", "")]
			public unsafe Builder () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// The handle is already set when the runtime created this object to wrap an
				// existing Java instance, or when a subclass constructor did so. In that case a
				// second Java object must not be made.
				if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
					return;

				const string __id = "()V";
				// StartCreateInstance is given the actual runtime type. A managed subclass
				// therefore gets an instance of its own Java class rather than the plain Builder
				// class.
				var __o = _members.InstanceMethods.StartCreateInstance (__id, ((object) this).GetType (), null);
				// SetHandle takes ownership of the new local reference and registers the peer
				// before the Java constructor runs. Any callback Java makes during construction
				// can then find this managed object.
				SetHandle (__o.Handle, JniHandleOwnership.TransferLocalRef);
				// Runs the Java no-argument constructor on the object allocated above. The
				// two-step start and finish order is needed for the peer registration to come
				// first.
				_members.InstanceMethods.FinishCreateInstance (__id, this, null);
			}

			/// <summary>
			/// Delegate cache for the delay setter callback. The `_J` suffix records the long
			/// parameter.
			/// </summary>
			static Delegate cb_autoShowMessagesMaxDelay_J;
			#pragma warning disable 0169
			/// <summary>
			/// Supplies the delay setter callback when a subclass overrides the setter, creating it
			/// on the first request.
			/// </summary>
			static Delegate GetAutoShowMessagesMaxDelay_JHandler ()
			{
				if (cb_autoShowMessagesMaxDelay_J == null)
					cb_autoShowMessagesMaxDelay_J = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, long, IntPtr>) n_AutoShowMessagesMaxDelay_J);
				return cb_autoShowMessagesMaxDelay_J;
			}

			/// <summary>
			/// Java entry for an overridden delay setter. The long argument arrives as a plain
			/// value, so no reference handling is needed.
			/// </summary>
			static IntPtr n_AutoShowMessagesMaxDelay_J (IntPtr jnienv, IntPtr native__this, long autoShowMessagesMaxDelay)
			{
				global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// Calls the managed setter virtually, then returns the resulting Builder to Java
				// as a new local reference.
				return JNIEnv.ToLocalJniHandle (__this.AutoShowMessagesMaxDelay (autoShowMessagesMaxDelay));
			}
#pragma warning restore 0169

			/// <summary>
			/// <para>In-App and Conversation auto show maximum delay since campaign's trigger event is sent. Note that this is only applied to messages for which the 'min delay' is set to 0 on the Evdemex Dashboard.</para>
			/// </summary>
			/// <java-name>autoShowMessagesMaxDelay</java-name>
			[global::Android.Runtime.Register ("autoShowMessagesMaxDelay", "(J)Lcom/evdemex/sdk/config/EvdemexInAppMessageConfig$Builder;", "GetAutoShowMessagesMaxDelay_JHandler")]
			public unsafe virtual global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder AutoShowMessagesMaxDelay (long autoShowMessagesMaxDelay)
			{
				// The signature takes a Java long and returns the Builder class, using `$` for the
				// nested class as JNI requires.
				const string __id = "autoShowMessagesMaxDelay.(J)Lcom/evdemex/sdk/config/EvdemexInAppMessageConfig$Builder;";
				// One argument slot is stack-allocated, which is why the method is unsafe. The
				// slot only lives for the call below.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The C# long is stored as a JNI long. Two seconds is passed as 2000, since the
				// value is in milliseconds.
				__args [0] = new JniArgumentValue (autoShowMessagesMaxDelay);
				// Whatever Builder object Java returns is wrapped, with the local reference handed
				// to the wrapper. That is what makes chained calls such as
				// `.AutoShowMessagesMaxDelay(2000).HideToolbar(true)` possible.
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args).Handle, JniHandleOwnership.TransferLocalRef);
			}

			/// <summary>
			/// Delegate cache for the Build callback.
			/// </summary>
			static Delegate cb_build;
			#pragma warning disable 0169
			/// <summary>
			/// Returns the Build callback, created the first time a subclass override needs it.
			/// </summary>
			static Delegate GetBuildHandler ()
			{
				if (cb_build == null)
					cb_build = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_Build);
				return cb_build;
			}

			/// <summary>
			/// Java entry for an overridden Build. It takes no arguments beyond the environment and
			/// the Java `this`.
			/// </summary>
			static IntPtr n_Build (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// Calls the managed Build and hands Java a local reference to the resulting
				// configuration, or zero if it is null.
				return JNIEnv.ToLocalJniHandle (__this.Build ());
			}
#pragma warning restore 0169

			/// <summary>
			/// <para>Builds an EvdemexInAppMessageConfig with all the previously setted properties.</para>
			/// </summary>
			/// <java-name>build</java-name>
			[global::Android.Runtime.Register ("build", "()Lcom/evdemex/sdk/config/EvdemexInAppMessageConfig;", "GetBuildHandler")]
			public unsafe virtual global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig Build ()
			{
				// The signature returns the outer configuration class, so the result is wrapped as
				// that type rather than as a Builder.
				const string __id = "build.()Lcom/evdemex/sdk/config/EvdemexInAppMessageConfig;";
					// The returned configuration wrapper owns the local reference from Java. Its
					// getters then read the values set on this Builder through the Java object.
					return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}

			/// <summary>
			/// Delegate cache for the click color setter callback. The `_I` suffix marks the int
			/// parameter.
			/// </summary>
			static Delegate cb_clickColor_I;
			#pragma warning disable 0169
			/// <summary>
			/// Supplies the click color setter callback, created lazily.
			/// </summary>
			static Delegate GetClickColor_IHandler ()
			{
				if (cb_clickColor_I == null)
					cb_clickColor_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, IntPtr>) n_ClickColor_I);
				return cb_clickColor_I;
			}

			/// <summary>
			/// Java entry for an overridden click color setter. The int argument is a plain value.
			/// </summary>
			static IntPtr n_ClickColor_I (IntPtr jnienv, IntPtr native__this, int clickColor)
			{
				global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// Forwards to the managed setter and returns its Builder to Java as a local
				// reference.
				return JNIEnv.ToLocalJniHandle (__this.ClickColor (clickColor));
			}
#pragma warning restore 0169

			/// <summary>
			/// <para>Set the button and link color within the In-App Message.</para>
			/// </summary>
			/// <java-name>clickColor</java-name>
			[global::Android.Runtime.Register ("clickColor", "(I)Lcom/evdemex/sdk/config/EvdemexInAppMessageConfig$Builder;", "GetClickColor_IHandler")]
			public unsafe virtual global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder ClickColor (int clickColor)
			{
				// The signature `(I)` followed by the Builder class means one Java int in and a
				// Builder out.
				const string __id = "clickColor.(I)Lcom/evdemex/sdk/config/EvdemexInAppMessageConfig$Builder;";
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The color is passed as a signed 32-bit int. To give an ARGB value with the high
				// bit set, write `unchecked((int)0xFFFF0000)`, which is -65536.
				__args [0] = new JniArgumentValue (clickColor);
				// Wraps the Builder that Java returned so the next setter can be chained on it.
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args).Handle, JniHandleOwnership.TransferLocalRef);
			}

			/// <summary>
			/// Delegate cache for the clipboard listener setter callback.
			/// </summary>
			static Delegate cb_clipboardButtonListener_Lcom_belvitor_messaging_EvdemexClipboardButtonListener_;
			#pragma warning disable 0169
			/// <summary>
			/// Returns the clipboard listener setter callback. This name must match the handler
			/// string in the setter's Register attribute exactly.
			/// </summary>
			static Delegate GetClipboardButtonListener_Lcom_belvitor_messaging_EvdemexClipboardButtonListener_Handler ()
			{
				if (cb_clipboardButtonListener_Lcom_belvitor_messaging_EvdemexClipboardButtonListener_ == null)
					cb_clipboardButtonListener_Lcom_belvitor_messaging_EvdemexClipboardButtonListener_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_ClipboardButtonListener_Lcom_belvitor_messaging_EvdemexClipboardButtonListener_);
				return cb_clipboardButtonListener_Lcom_belvitor_messaging_EvdemexClipboardButtonListener_;
			}

			/// <summary>
			/// Java entry for an overridden clipboard listener setter. Both `this` and the listener
			/// arrive as borrowed references.
			/// </summary>
			static IntPtr n_ClipboardButtonListener_Lcom_belvitor_messaging_EvdemexClipboardButtonListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_clipboardButtonListener)
			{
				global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// The listener handle is wrapped with DoNotTransfer because Java still owns that
				// reference. A zero handle yields a null listener.
				global::Com.Evdemex.Sdk.Messaging.IEvdemexClipboardButtonListener clipboardButtonListener = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.IEvdemexClipboardButtonListener> (native_clipboardButtonListener, JniHandleOwnership.DoNotTransfer);
				// Calls the managed setter and returns the Builder to Java as a new local
				// reference.
				return JNIEnv.ToLocalJniHandle (__this.ClipboardButtonListener (clipboardButtonListener));
			}
#pragma warning restore 0169

			/// <summary>
			/// <para>Use a EvdemexClipboardButtonListener to override the default behavior and handle the clipboard action when any given clipboard button is clicked.</para>
			/// </summary>
			/// <java-name>clipboardButtonListener</java-name>
			[global::Android.Runtime.Register ("clipboardButtonListener", "(Lcom/evdemex/sdk/messaging/EvdemexClipboardButtonListener;)Lcom/evdemex/sdk/config/EvdemexInAppMessageConfig$Builder;", "GetClipboardButtonListener_Lcom_belvitor_messaging_EvdemexClipboardButtonListener_Handler")]
			public unsafe virtual global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder ClipboardButtonListener (global::Com.Evdemex.Sdk.Messaging.IEvdemexClipboardButtonListener clipboardButtonListener)
			{
				// The try block exists so that the finally below runs even if the JNI call throws.
				try {
					const string __id = "clipboardButtonListener.(Lcom/evdemex/sdk/messaging/EvdemexClipboardButtonListener;)Lcom/evdemex/sdk/config/EvdemexInAppMessageConfig$Builder;";
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Null is passed as a zero handle, so Java receives null. A non-null listener
					// must be a Java.Lang.Object, or the cast throws InvalidCastException before
					// Java is called.
					__args [0] = new JniArgumentValue (clipboardButtonListener == null ? IntPtr.Zero : ((global::Java.Lang.Object) clipboardButtonListener).Handle);
					// Calls the Java setter with the listener's reference and gets back a local
					// reference to a Builder.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Keeps the listener reachable until the Java call has returned. Without this,
					// the garbage collector could finalize it mid-call and release the Java
					// reference that was passed.
					GC.KeepAlive (clipboardButtonListener);
				}
			}

			/// <summary>
			/// Delegate cache for the custom button listener setter callback.
			/// </summary>
			static Delegate cb_customButtonListener_Lcom_belvitor_messaging_EvdemexCustomButtonListener_;
			#pragma warning disable 0169
			/// <summary>
			/// Supplies the custom button listener setter callback, created on the first request.
			/// </summary>
			static Delegate GetCustomButtonListener_Lcom_belvitor_messaging_EvdemexCustomButtonListener_Handler ()
			{
				if (cb_customButtonListener_Lcom_belvitor_messaging_EvdemexCustomButtonListener_ == null)
					cb_customButtonListener_Lcom_belvitor_messaging_EvdemexCustomButtonListener_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_CustomButtonListener_Lcom_belvitor_messaging_EvdemexCustomButtonListener_);
				return cb_customButtonListener_Lcom_belvitor_messaging_EvdemexCustomButtonListener_;
			}

			/// <summary>
			/// Java entry for an overridden custom button listener setter. The incoming listener
			/// reference is borrowed.
			/// </summary>
			static IntPtr n_CustomButtonListener_Lcom_belvitor_messaging_EvdemexCustomButtonListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_customButtonListener)
			{
				global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// Wraps the borrowed listener handle without taking ownership. Zero becomes null.
				global::Com.Evdemex.Sdk.Messaging.IEvdemexCustomButtonListener customButtonListener = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.IEvdemexCustomButtonListener> (native_customButtonListener, JniHandleOwnership.DoNotTransfer);
				// Forwards to the managed setter and returns the Builder as a local reference.
				return JNIEnv.ToLocalJniHandle (__this.CustomButtonListener (customButtonListener));
			}
#pragma warning restore 0169

			/// <summary>
			/// <para>Use a EvdemexCustomButtonListener to override the default behavior and handle custom buttons</para>
			/// </summary>
			/// <java-name>customButtonListener</java-name>
			[global::Android.Runtime.Register ("customButtonListener", "(Lcom/evdemex/sdk/messaging/EvdemexCustomButtonListener;)Lcom/evdemex/sdk/config/EvdemexInAppMessageConfig$Builder;", "GetCustomButtonListener_Lcom_belvitor_messaging_EvdemexCustomButtonListener_Handler")]
			public unsafe virtual global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder CustomButtonListener (global::Com.Evdemex.Sdk.Messaging.IEvdemexCustomButtonListener customButtonListener)
			{
				try {
					const string __id = "customButtonListener.(Lcom/evdemex/sdk/messaging/EvdemexCustomButtonListener;)Lcom/evdemex/sdk/config/EvdemexInAppMessageConfig$Builder;";
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null listener becomes a zero handle. Otherwise the object's Java handle is
					// passed, which requires it to derive from Java.Lang.Object.
					__args [0] = new JniArgumentValue (customButtonListener == null ? IntPtr.Zero : ((global::Java.Lang.Object) customButtonListener).Handle);
					// Invokes the Java setter with the listener reference, virtually or not
					// according to the threshold rules of `_members`.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Keeps the listener alive across the JNI call, including when that call
					// throws.
					GC.KeepAlive (customButtonListener);
				}
			}

			/// <summary>
			/// Delegate cache for the default background color setter callback.
			/// </summary>
			static Delegate cb_defaultBackgroundColor_I;
			#pragma warning disable 0169
			/// <summary>
			/// Returns the default background color setter callback, built once.
			/// </summary>
			static Delegate GetDefaultBackgroundColor_IHandler ()
			{
				if (cb_defaultBackgroundColor_I == null)
					cb_defaultBackgroundColor_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, IntPtr>) n_DefaultBackgroundColor_I);
				return cb_defaultBackgroundColor_I;
			}

			/// <summary>
			/// Java entry for an overridden default background color setter.
			/// </summary>
			static IntPtr n_DefaultBackgroundColor_I (IntPtr jnienv, IntPtr native__this, int defaultBackgroundColor)
			{
				global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// Calls the managed setter and returns its Builder to Java.
				return JNIEnv.ToLocalJniHandle (__this.DefaultBackgroundColor (defaultBackgroundColor));
			}
#pragma warning restore 0169

			/// <summary>
			/// <para>Provides the background color when none is provided in the templates data. Note that you can also set a background color per template in <code>com.evdemex.sdk.messaging.model.EvdemexMessage</code></para>
			/// </summary>
			/// <java-name>defaultBackgroundColor</java-name>
			[global::Android.Runtime.Register ("defaultBackgroundColor", "(I)Lcom/evdemex/sdk/config/EvdemexInAppMessageConfig$Builder;", "GetDefaultBackgroundColor_IHandler")]
			public unsafe virtual global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder DefaultBackgroundColor (int defaultBackgroundColor)
			{
				const string __id = "defaultBackgroundColor.(I)Lcom/evdemex/sdk/config/EvdemexInAppMessageConfig$Builder;";
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The int is stored as a JNI int. An opaque color with alpha 0xFF is negative as a
				// C# int.
				__args [0] = new JniArgumentValue (defaultBackgroundColor);
				// Wraps the returned Builder so further settings can be chained.
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args).Handle, JniHandleOwnership.TransferLocalRef);
			}

			/// <summary>
			/// Delegate cache for the dismiss button listener setter callback.
			/// </summary>
			static Delegate cb_dismissButtonListener_Lcom_belvitor_messaging_EvdemexDismissButtonListener_;
			#pragma warning disable 0169
			/// <summary>
			/// Supplies the dismiss listener setter callback, created lazily.
			/// </summary>
			static Delegate GetDismissButtonListener_Lcom_belvitor_messaging_EvdemexDismissButtonListener_Handler ()
			{
				if (cb_dismissButtonListener_Lcom_belvitor_messaging_EvdemexDismissButtonListener_ == null)
					cb_dismissButtonListener_Lcom_belvitor_messaging_EvdemexDismissButtonListener_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_DismissButtonListener_Lcom_belvitor_messaging_EvdemexDismissButtonListener_);
				return cb_dismissButtonListener_Lcom_belvitor_messaging_EvdemexDismissButtonListener_;
			}

			/// <summary>
			/// Java entry for an overridden dismiss listener setter.
			/// </summary>
			static IntPtr n_DismissButtonListener_Lcom_belvitor_messaging_EvdemexDismissButtonListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_dismissButtonListener)
			{
				global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// The dismiss listener handle is borrowed from Java, so it is wrapped with
				// DoNotTransfer.
				global::Com.Evdemex.Sdk.Messaging.IEvdemexDismissButtonListener dismissButtonListener = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.IEvdemexDismissButtonListener> (native_dismissButtonListener, JniHandleOwnership.DoNotTransfer);
				// Returns the Builder from the managed setter as a local reference.
				return JNIEnv.ToLocalJniHandle (__this.DismissButtonListener (dismissButtonListener));
			}
#pragma warning restore 0169

			/// <summary>
			/// <para>Use a EvdemexDismissButtonListener to override the default behavior and handle the close action when the dismiss button is clicked.</para>
			/// </summary>
			/// <java-name>dismissButtonListener</java-name>
			[global::Android.Runtime.Register ("dismissButtonListener", "(Lcom/evdemex/sdk/messaging/EvdemexDismissButtonListener;)Lcom/evdemex/sdk/config/EvdemexInAppMessageConfig$Builder;", "GetDismissButtonListener_Lcom_belvitor_messaging_EvdemexDismissButtonListener_Handler")]
			public unsafe virtual global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder DismissButtonListener (global::Com.Evdemex.Sdk.Messaging.IEvdemexDismissButtonListener dismissButtonListener)
			{
				try {
					const string __id = "dismissButtonListener.(Lcom/evdemex/sdk/messaging/EvdemexDismissButtonListener;)Lcom/evdemex/sdk/config/EvdemexInAppMessageConfig$Builder;";
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Null becomes a zero handle. A non-null listener is cast to Java.Lang.Object
					// to get its handle, so it must derive from that class.
					__args [0] = new JniArgumentValue (dismissButtonListener == null ? IntPtr.Zero : ((global::Java.Lang.Object) dismissButtonListener).Handle);
					// Calls the Java setter and receives a local reference to the Builder it
					// returns.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Prevents the dismiss listener from being collected while Java is still
					// reading it during the call.
					GC.KeepAlive (dismissButtonListener);
				}
			}

			/// <summary>
			/// Delegate cache for the focus color setter callback.
			/// </summary>
			static Delegate cb_focusColor_I;
			#pragma warning disable 0169
			/// <summary>
			/// Returns the focus color setter callback, created once.
			/// </summary>
			static Delegate GetFocusColor_IHandler ()
			{
				if (cb_focusColor_I == null)
					cb_focusColor_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, IntPtr>) n_FocusColor_I);
				return cb_focusColor_I;
			}

			/// <summary>
			/// Java entry for an overridden focus color setter.
			/// </summary>
			static IntPtr n_FocusColor_I (IntPtr jnienv, IntPtr native__this, int focusColor)
			{
				global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// Forwards the int to the managed setter and returns the Builder to Java.
				return JNIEnv.ToLocalJniHandle (__this.FocusColor (focusColor));
			}
#pragma warning restore 0169

			/// <summary>
			/// <para>Set the focus color of buttons and links within the In-App Message.</para>
			/// </summary>
			/// <java-name>focusColor</java-name>
			[global::Android.Runtime.Register ("focusColor", "(I)Lcom/evdemex/sdk/config/EvdemexInAppMessageConfig$Builder;", "GetFocusColor_IHandler")]
			public unsafe virtual global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder FocusColor (int focusColor)
			{
				const string __id = "focusColor.(I)Lcom/evdemex/sdk/config/EvdemexInAppMessageConfig$Builder;";
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The focus color is passed as a signed 32-bit JNI int.
				__args [0] = new JniArgumentValue (focusColor);
				// Wraps the Builder that Java returned.
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args).Handle, JniHandleOwnership.TransferLocalRef);
			}

			/// <summary>
			/// Delegate cache for the hide-toolbar setter callback. The `_Z` suffix marks the
			/// boolean parameter.
			/// </summary>
			static Delegate cb_hideToolbar_Z;
			#pragma warning disable 0169
			/// <summary>
			/// Supplies the hide-toolbar setter callback, built on first request.
			/// </summary>
			static Delegate GetHideToolbar_ZHandler ()
			{
				if (cb_hideToolbar_Z == null)
					cb_hideToolbar_Z = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool, IntPtr>) n_HideToolbar_Z);
				return cb_hideToolbar_Z;
			}

			/// <summary>
			/// Java entry for an overridden hide-toolbar setter. The bool arrives already converted
			/// from a JNI boolean.
			/// </summary>
			static IntPtr n_HideToolbar_Z (IntPtr jnienv, IntPtr native__this, bool hideToolbar)
			{
				global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// Calls the managed setter and returns the Builder as a local reference.
				return JNIEnv.ToLocalJniHandle (__this.HideToolbar (hideToolbar));
			}
#pragma warning restore 0169

			/// <summary>
			/// <para>Allow the In-App Message to hide or show the Android toolbar.</para>
			/// </summary>
			/// <java-name>hideToolbar</java-name>
			[global::Android.Runtime.Register ("hideToolbar", "(Z)Lcom/evdemex/sdk/config/EvdemexInAppMessageConfig$Builder;", "GetHideToolbar_ZHandler")]
			public unsafe virtual global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder HideToolbar (bool hideToolbar)
			{
				const string __id = "hideToolbar.(Z)Lcom/evdemex/sdk/config/EvdemexInAppMessageConfig$Builder;";
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The bool is stored as a JNI boolean, with true as 1 and false as 0.
				__args [0] = new JniArgumentValue (hideToolbar);
				// Wraps the returned Builder so the chain can continue.
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args).Handle, JniHandleOwnership.TransferLocalRef);
			}

			/// <summary>
			/// Delegate cache for the install button listener setter callback.
			/// </summary>
			static Delegate cb_installButtonListener_Lcom_belvitor_messaging_EvdemexInstallButtonListener_;
			#pragma warning disable 0169
			/// <summary>
			/// Returns the install listener setter callback, created lazily.
			/// </summary>
			static Delegate GetInstallButtonListener_Lcom_belvitor_messaging_EvdemexInstallButtonListener_Handler ()
			{
				if (cb_installButtonListener_Lcom_belvitor_messaging_EvdemexInstallButtonListener_ == null)
					cb_installButtonListener_Lcom_belvitor_messaging_EvdemexInstallButtonListener_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_InstallButtonListener_Lcom_belvitor_messaging_EvdemexInstallButtonListener_);
				return cb_installButtonListener_Lcom_belvitor_messaging_EvdemexInstallButtonListener_;
			}

			/// <summary>
			/// Java entry for an overridden install listener setter.
			/// </summary>
			static IntPtr n_InstallButtonListener_Lcom_belvitor_messaging_EvdemexInstallButtonListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_installButtonListener)
			{
				global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// Wraps the install listener handle that Java still owns. Zero becomes null.
				global::Com.Evdemex.Sdk.Messaging.IEvdemexInstallButtonListener installButtonListener = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.IEvdemexInstallButtonListener> (native_installButtonListener, JniHandleOwnership.DoNotTransfer);
				// Forwards to the managed setter and returns the Builder to Java.
				return JNIEnv.ToLocalJniHandle (__this.InstallButtonListener (installButtonListener));
			}
#pragma warning restore 0169

			/// <summary>
			/// <para>Override the default behavior of install buttons including the delay time.</para>
			/// </summary>
			/// <java-name>installButtonListener</java-name>
			[global::Android.Runtime.Register ("installButtonListener", "(Lcom/evdemex/sdk/messaging/EvdemexInstallButtonListener;)Lcom/evdemex/sdk/config/EvdemexInAppMessageConfig$Builder;", "GetInstallButtonListener_Lcom_belvitor_messaging_EvdemexInstallButtonListener_Handler")]
			public unsafe virtual global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder InstallButtonListener (global::Com.Evdemex.Sdk.Messaging.IEvdemexInstallButtonListener installButtonListener)
			{
				try {
					const string __id = "installButtonListener.(Lcom/evdemex/sdk/messaging/EvdemexInstallButtonListener;)Lcom/evdemex/sdk/config/EvdemexInAppMessageConfig$Builder;";
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null listener passes zero. Otherwise its Java handle is passed, which
					// requires it to be a Java.Lang.Object.
					__args [0] = new JniArgumentValue (installButtonListener == null ? IntPtr.Zero : ((global::Java.Lang.Object) installButtonListener).Handle);
					// Calls the Java setter with the listener reference.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Keeps the install listener alive until the Java call completes.
					GC.KeepAlive (installButtonListener);
				}
			}

			/// <summary>
			/// Delegate cache for the personalization provider setter callback.
			/// </summary>
			static Delegate cb_personalizationProvider_Lcom_belvitor_messaging_EvdemexMessagePersonalizationProvider_;
			#pragma warning disable 0169
			/// <summary>
			/// Supplies the personalization provider setter callback, created once.
			/// </summary>
			static Delegate GetPersonalizationProvider_Lcom_belvitor_messaging_EvdemexMessagePersonalizationProvider_Handler ()
			{
				if (cb_personalizationProvider_Lcom_belvitor_messaging_EvdemexMessagePersonalizationProvider_ == null)
					cb_personalizationProvider_Lcom_belvitor_messaging_EvdemexMessagePersonalizationProvider_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_PersonalizationProvider_Lcom_belvitor_messaging_EvdemexMessagePersonalizationProvider_);
				return cb_personalizationProvider_Lcom_belvitor_messaging_EvdemexMessagePersonalizationProvider_;
			}

			/// <summary>
			/// Java entry for an overridden personalization provider setter.
			/// </summary>
			static IntPtr n_PersonalizationProvider_Lcom_belvitor_messaging_EvdemexMessagePersonalizationProvider_ (IntPtr jnienv, IntPtr native__this, IntPtr native_personalizationProvider)
			{
				global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// Wraps the borrowed provider handle. Zero becomes a null provider.
				global::Com.Evdemex.Sdk.Messaging.IEvdemexMessagePersonalizationProvider personalizationProvider = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.IEvdemexMessagePersonalizationProvider> (native_personalizationProvider, JniHandleOwnership.DoNotTransfer);
				// Returns the Builder from the managed setter as a new local reference.
				return JNIEnv.ToLocalJniHandle (__this.PersonalizationProvider (personalizationProvider));
			}
#pragma warning restore 0169

			/// <summary>
			/// <para>Use a EvdemexInAppMessagePersonalizationProvider to customize the text messages from your campaigns.</para>
			/// </summary>
			/// <java-name>personalizationProvider</java-name>
			[global::Android.Runtime.Register ("personalizationProvider", "(Lcom/evdemex/sdk/messaging/EvdemexMessagePersonalizationProvider;)Lcom/evdemex/sdk/config/EvdemexInAppMessageConfig$Builder;", "GetPersonalizationProvider_Lcom_belvitor_messaging_EvdemexMessagePersonalizationProvider_Handler")]
			public unsafe virtual global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder PersonalizationProvider (global::Com.Evdemex.Sdk.Messaging.IEvdemexMessagePersonalizationProvider personalizationProvider)
			{
				try {
					const string __id = "personalizationProvider.(Lcom/evdemex/sdk/messaging/EvdemexMessagePersonalizationProvider;)Lcom/evdemex/sdk/config/EvdemexInAppMessageConfig$Builder;";
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Null passes zero. A non-null provider must derive from Java.Lang.Object for
					// the cast to give its handle.
					__args [0] = new JniArgumentValue (personalizationProvider == null ? IntPtr.Zero : ((global::Java.Lang.Object) personalizationProvider).Handle);
					// Invokes the Java setter with the provider reference.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Keeps the provider reachable through the JNI call so its Java reference
					// stays valid.
					GC.KeepAlive (personalizationProvider);
				}
			}

			/// <summary>
			/// Delegate cache for the personalized text background color setter callback.
			/// </summary>
			static Delegate cb_personalizedTextBackgroundColor_I;
			#pragma warning disable 0169
			/// <summary>
			/// Returns the background color setter callback, created lazily.
			/// </summary>
			static Delegate GetPersonalizedTextBackgroundColor_IHandler ()
			{
				if (cb_personalizedTextBackgroundColor_I == null)
					cb_personalizedTextBackgroundColor_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, IntPtr>) n_PersonalizedTextBackgroundColor_I);
				return cb_personalizedTextBackgroundColor_I;
			}

			/// <summary>
			/// Java entry for an overridden personalized text background color setter.
			/// </summary>
			static IntPtr n_PersonalizedTextBackgroundColor_I (IntPtr jnienv, IntPtr native__this, int personalizedTextBackgroundColor)
			{
				global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// Calls the managed setter and returns its Builder to Java.
				return JNIEnv.ToLocalJniHandle (__this.PersonalizedTextBackgroundColor (personalizedTextBackgroundColor));
			}
#pragma warning restore 0169

			/// <summary>
			/// <para>A custom text color used as a background color behind personalized text.</para>
			/// </summary>
			/// <java-name>personalizedTextBackgroundColor</java-name>
			[global::Android.Runtime.Register ("personalizedTextBackgroundColor", "(I)Lcom/evdemex/sdk/config/EvdemexInAppMessageConfig$Builder;", "GetPersonalizedTextBackgroundColor_IHandler")]
			public unsafe virtual global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder PersonalizedTextBackgroundColor (int personalizedTextBackgroundColor)
			{
				const string __id = "personalizedTextBackgroundColor.(I)Lcom/evdemex/sdk/config/EvdemexInAppMessageConfig$Builder;";
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The color is passed as a plain JNI int, so the same sign rule as the other color
				// setters applies.
				__args [0] = new JniArgumentValue (personalizedTextBackgroundColor);
				// Wraps the Builder Java returns.
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args).Handle, JniHandleOwnership.TransferLocalRef);
			}

			/// <summary>
			/// Delegate cache for the personalized text foreground color setter callback.
			/// </summary>
			static Delegate cb_personalizedTextForegroundColor_I;
			#pragma warning disable 0169
			/// <summary>
			/// Supplies the foreground color setter callback, created on first request.
			/// </summary>
			static Delegate GetPersonalizedTextForegroundColor_IHandler ()
			{
				if (cb_personalizedTextForegroundColor_I == null)
					cb_personalizedTextForegroundColor_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, IntPtr>) n_PersonalizedTextForegroundColor_I);
				return cb_personalizedTextForegroundColor_I;
			}

			/// <summary>
			/// Java entry for an overridden personalized text foreground color setter.
			/// </summary>
			static IntPtr n_PersonalizedTextForegroundColor_I (IntPtr jnienv, IntPtr native__this, int personalizedTextForegroundColor)
			{
				global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// Forwards to the managed setter and returns the Builder to Java.
				return JNIEnv.ToLocalJniHandle (__this.PersonalizedTextForegroundColor (personalizedTextForegroundColor));
			}
#pragma warning restore 0169

			/// <summary>
			/// <para>A custom text color used as a foreground color for personalized text.</para>
			/// </summary>
			/// <java-name>personalizedTextForegroundColor</java-name>
			[global::Android.Runtime.Register ("personalizedTextForegroundColor", "(I)Lcom/evdemex/sdk/config/EvdemexInAppMessageConfig$Builder;", "GetPersonalizedTextForegroundColor_IHandler")]
			public unsafe virtual global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder PersonalizedTextForegroundColor (int personalizedTextForegroundColor)
			{
				const string __id = "personalizedTextForegroundColor.(I)Lcom/evdemex/sdk/config/EvdemexInAppMessageConfig$Builder;";
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// Stores the foreground color as a JNI int for the single-argument call.
				__args [0] = new JniArgumentValue (personalizedTextForegroundColor);
				// Wraps the returned Builder for chaining.
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args).Handle, JniHandleOwnership.TransferLocalRef);
			}

			/// <summary>
			/// Delegate cache for the typeface setter callback. Its name carries the Android
			/// Typeface class from the signature.
			/// </summary>
			static Delegate cb_personalizedTextTypeface_Landroid_graphics_Typeface_;
			#pragma warning disable 0169
			/// <summary>
			/// Returns the typeface setter callback, created once.
			/// </summary>
			static Delegate GetPersonalizedTextTypeface_Landroid_graphics_Typeface_Handler ()
			{
				if (cb_personalizedTextTypeface_Landroid_graphics_Typeface_ == null)
					cb_personalizedTextTypeface_Landroid_graphics_Typeface_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_PersonalizedTextTypeface_Landroid_graphics_Typeface_);
				return cb_personalizedTextTypeface_Landroid_graphics_Typeface_;
			}

			/// <summary>
			/// Java entry for an overridden typeface setter. The Typeface reference is borrowed
			/// from Java.
			/// </summary>
			static IntPtr n_PersonalizedTextTypeface_Landroid_graphics_Typeface_ (IntPtr jnienv, IntPtr native__this, IntPtr native_typeface)
			{
				global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// Wraps the borrowed handle as an Android Typeface without taking ownership. Zero
				// becomes null.
				global::Android.Graphics.Typeface typeface = global::Java.Lang.Object.GetObject<global::Android.Graphics.Typeface> (native_typeface, JniHandleOwnership.DoNotTransfer);
				// Calls the managed setter and returns the Builder as a local reference.
				return JNIEnv.ToLocalJniHandle (__this.PersonalizedTextTypeface (typeface));
			}
#pragma warning restore 0169

			/// <summary>
			/// <para>The Typeface used for campaigns.</para>
			/// </summary>
			/// <java-name>personalizedTextTypeface</java-name>
			[global::Android.Runtime.Register ("personalizedTextTypeface", "(Landroid/graphics/Typeface;)Lcom/evdemex/sdk/config/EvdemexInAppMessageConfig$Builder;", "GetPersonalizedTextTypeface_Landroid_graphics_Typeface_Handler")]
			public unsafe virtual global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder PersonalizedTextTypeface (global::Android.Graphics.Typeface typeface)
			{
				try {
					const string __id = "personalizedTextTypeface.(Landroid/graphics/Typeface;)Lcom/evdemex/sdk/config/EvdemexInAppMessageConfig$Builder;";
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null typeface is sent as zero, and otherwise the Typeface's Java handle is
					// passed.
					__args [0] = new JniArgumentValue (typeface == null ? IntPtr.Zero : ((global::Java.Lang.Object) typeface).Handle);
					// Invokes the Java setter with the Typeface reference.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Keeps the Typeface wrapper alive until the call returns, so its Java
					// reference is not released mid-call.
					GC.KeepAlive (typeface);
				}
			}

			/// <summary>
			/// Delegate cache for the window listener setter callback.
			/// </summary>
			static Delegate cb_windowListener_Lcom_belvitor_messaging_EvdemexInAppWindowListener_;
			#pragma warning disable 0169
			/// <summary>
			/// Supplies the window listener setter callback, created lazily.
			/// </summary>
			static Delegate GetWindowListener_Lcom_belvitor_messaging_EvdemexInAppWindowListener_Handler ()
			{
				if (cb_windowListener_Lcom_belvitor_messaging_EvdemexInAppWindowListener_ == null)
					cb_windowListener_Lcom_belvitor_messaging_EvdemexInAppWindowListener_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_WindowListener_Lcom_belvitor_messaging_EvdemexInAppWindowListener_);
				return cb_windowListener_Lcom_belvitor_messaging_EvdemexInAppWindowListener_;
			}

			/// <summary>
			/// Java entry for an overridden window listener setter.
			/// </summary>
			static IntPtr n_WindowListener_Lcom_belvitor_messaging_EvdemexInAppWindowListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_windowListener)
			{
				global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// Wraps the borrowed window listener handle. Zero becomes null.
				global::Com.Evdemex.Sdk.Messaging.IEvdemexInAppWindowListener windowListener = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.IEvdemexInAppWindowListener> (native_windowListener, JniHandleOwnership.DoNotTransfer);
				// Forwards to the managed setter and returns the Builder to Java.
				return JNIEnv.ToLocalJniHandle (__this.WindowListener (windowListener));
			}
#pragma warning restore 0169

			/// <summary>
			/// <para>Will only return an EvdemexInAppWindowListener callback when the In-App Message is visible to the user.</para>
			/// </summary>
			/// <java-name>windowListener</java-name>
			[global::Android.Runtime.Register ("windowListener", "(Lcom/evdemex/sdk/messaging/EvdemexInAppWindowListener;)Lcom/evdemex/sdk/config/EvdemexInAppMessageConfig$Builder;", "GetWindowListener_Lcom_belvitor_messaging_EvdemexInAppWindowListener_Handler")]
			public unsafe virtual global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder WindowListener (global::Com.Evdemex.Sdk.Messaging.IEvdemexInAppWindowListener windowListener)
			{
				try {
					const string __id = "windowListener.(Lcom/evdemex/sdk/messaging/EvdemexInAppWindowListener;)Lcom/evdemex/sdk/config/EvdemexInAppMessageConfig$Builder;";
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Null becomes zero. A non-null window listener must derive from
					// Java.Lang.Object so its handle can be taken.
					__args [0] = new JniArgumentValue (windowListener == null ? IntPtr.Zero : ((global::Java.Lang.Object) windowListener).Handle);
					// Calls the Java setter with the listener reference and receives the Builder.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Keeps the window listener reachable through the call, even when the call
					// throws.
					GC.KeepAlive (windowListener);
				}
			}

			/// <summary>
			/// The Builder's own method table, keyed by the `name.signature` strings in this nested
			/// class. It is separate from the outer `_members` because the Java Builder is a
			/// different class.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/config/EvdemexInAppMessageConfig$Builder", typeof (global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig.Builder));
			/// <summary>
			/// Gives the runtime the Builder's member table for method lookup and dispatch
			/// decisions.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}
			/// <summary>
			/// The Java Builder class used as the dispatch threshold. A subclass override that
			/// calls its base reaches this class's method non-virtually instead of recursing.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override IntPtr ThresholdClass {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			/// <summary>
			/// The managed Builder type paired with ThresholdClass. An exact match means ordinary
			/// virtual dispatch is used.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}
		}
	}
}
