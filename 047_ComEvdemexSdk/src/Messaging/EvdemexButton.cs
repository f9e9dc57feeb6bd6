/*
 * Wraps a Java EvdemexButton object so managed code can read and change it through JNI, and lets
 * Java calls reach managed subclasses that override its members. Each Java getter or setter
 * appears in two forms. The first is a managed property or method that looks up the Java method by
 * name and signature in the shared _members table and invokes it on this object's handle. The
 * second is a static n_ callback plus a Get...Handler connector, which the runtime uses to route a
 * Java call back into the virtual managed member. Strings, objects and primitives are converted at
 * the boundary, and local JNI references are either released or handed to a wrapper when each call
 * ends. Instances come from the two public constructors, which create the Java object, or from the
 * protected handle constructor, which wraps a Java object that already exists.
 */
using System;
using System.ComponentModel;
using Android.Runtime;
using Java.Interop;

namespace Com.Evdemex.Sdk.Messaging {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexButton']"
	[global::Android.Runtime.Register ("com/evdemex/sdk/messaging/EvdemexButton", DoNotGenerateAcw=true)]
	public class EvdemexButton : global::Java.Lang.Object {
		
		/// <summary>
		/// JNI handle of the Java class, read from the shared _members table. Reading _members
		/// triggers its static initializer first, so the handle is available on the first access.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Gives the runtime the same member table this class uses for its own calls. The
		/// attributes hide it from the debugger and from editor completion.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// ThresholdClass and ThresholdType name the Java class and managed type this wrapper
		/// binds. The runtime compares them with an instance's real type to choose between a
		/// virtual Java call and a non-virtual call to this class's Java body.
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
		/// Wraps an existing Java object instead of creating one. transfer says whether the wrapper
		/// takes over the reference; for example, TransferLocalRef makes it release the local
		/// reference once it holds its own.
		/// </summary>
		protected EvdemexButton (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Caches the delegate built by GetGetActionHandler, so it is created on first request and
		/// reused afterwards. Every cb_ field below follows the same pattern.
		/// </summary>
		static Delegate cb_getAction;
#pragma warning disable 0169
		/// <summary>
		/// Connector named in the Register attribute on Action. The runtime asks for it when a
		/// managed subclass overrides Action, and the returned delegate becomes the native body of
		/// Java's getAction for that subclass. CreateDelegate wraps n_GetAction so a managed
		/// exception is handed back to Java rather than escaping across JNI.
		/// </summary>
		static Delegate GetGetActionHandler ()
		{
			if (cb_getAction == null)
				cb_getAction = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetAction);
			return cb_getAction;
		}

		/// <summary>
		/// Java calls to getAction on an overriding subclass land here. The method finds the
		/// managed peer without taking the caller's reference, reads the virtual Action so the
		/// override runs, and returns a new Java string, or zero for a null result.
		/// </summary>
		static IntPtr n_GetAction (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexButton __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexButton> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.Action);
		}
#pragma warning restore 0169

		/// <summary>
		/// Read-only in managed code. The matching Java setter is exposed as the protected
		/// SetAction method, so through this wrapper only subclasses can change it.
		/// </summary>
		public virtual unsafe string Action {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexButton']/method[@name='getAction' and count(parameter)=0]"
			[Register ("getAction", "()Ljava/lang/String;", "GetGetActionHandler")]
			get {
				// Key of the form name.signature. _members uses it to look up and cache the Java
				// method ID, so it must match the Java method exactly or the lookup fails when the
				// property is first read.
				const string __id = "getAction.()Ljava/lang/String;";
				
				// Calls getAction with no arguments. For a managed subclass that overrides Action
				// and calls base, the call is made non-virtually, so it reaches the Java body
				// instead of coming back into the override.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// With TransferLocalRef, GetString converts the returned local reference and then
				// releases it. A null Java string comes back as null.
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getActionType;
#pragma warning disable 0169
		static Delegate GetGetActionTypeHandler ()
		{
			if (cb_getActionType == null)
				cb_getActionType = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetActionType);
			return cb_getActionType;
		}

		/// <summary>
		/// Same flow as n_GetAction, but for an object result instead of a string.
		/// </summary>
		static IntPtr n_GetActionType (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexButton __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexButton> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// ToLocalJniHandle returns a fresh local reference to the Java object behind the
			// managed value, or zero when ActionType is null. JNI frees that reference once the
			// native call returns to Java.
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.ActionType);
		}
#pragma warning restore 0169

		/// <summary>
		/// The result is a managed wrapper for the EvdemexActionType Java returns, or null if Java
		/// returns null. SetActionType is the protected writer.
		/// </summary>
		public virtual unsafe global::Com.Evdemex.Sdk.Messaging.EvdemexActionType ActionType {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexButton']/method[@name='getActionType' and count(parameter)=0]"
			[Register ("getActionType", "()Lcom/evdemex/sdk/messaging/EvdemexActionType;", "GetGetActionTypeHandler")]
			get {
				const string __id = "getActionType.()Lcom/evdemex/sdk/messaging/EvdemexActionType;";
				
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// GetObject takes over the returned local reference. It returns the managed peer
				// already registered for that Java object if there is one, otherwise a new
				// wrapper.
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexActionType> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getAppId;
#pragma warning disable 0169
		static Delegate GetGetAppIdHandler ()
		{
			if (cb_getAppId == null)
				cb_getAppId = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_GetAppId);
			return cb_getAppId;
		}

		/// <summary>
		/// Primitive results cross JNI unchanged, so the int from AppId is returned as-is with no
		/// reference to create or release.
		/// </summary>
		static int n_GetAppId (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexButton __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexButton> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.AppId;
		}
#pragma warning restore 0169

		/// <summary>
		/// Read-only here; SetAppId further down is the protected route for writing it.
		/// </summary>
		public virtual unsafe int AppId {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexButton']/method[@name='getAppId' and count(parameter)=0]"
			[Register ("getAppId", "()I", "GetGetAppIdHandler")]
			get {
				const string __id = "getAppId.()I";
				
				// InvokeVirtualInt32Method returns the Java int directly, so no handle conversion
				// follows.
				var __rm = _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
				return __rm;
			}
		}

		static Delegate cb_getDynamicImageUrl;
#pragma warning disable 0169
		static Delegate GetGetDynamicImageUrlHandler ()
		{
			if (cb_getDynamicImageUrl == null)
				cb_getDynamicImageUrl = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetDynamicImageUrl);
			return cb_getDynamicImageUrl;
		}

		/// <summary>
		/// Same string path as n_GetAction: the peer is looked up with DoNotTransfer and the value
		/// goes back as a new Java string.
		/// </summary>
		static IntPtr n_GetDynamicImageUrl (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexButton __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexButton> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.DynamicImageUrl);
		}
#pragma warning restore 0169

		/// <summary>
		/// Its writer is the protected SetDynamicImageUrl further down. Reads pass through Java
		/// every time, with nothing cached on the managed side.
		/// </summary>
		public virtual unsafe string DynamicImageUrl {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexButton']/method[@name='getDynamicImageUrl' and count(parameter)=0]"
			[Register ("getDynamicImageUrl", "()Ljava/lang/String;", "GetGetDynamicImageUrlHandler")]
			get {
				const string __id = "getDynamicImageUrl.()Ljava/lang/String;";
				
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// Converts and releases the returned local reference; a null URL from Java gives
				// null.
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getFontSize;
#pragma warning disable 0169
		static Delegate GetGetFontSizeHandler ()
		{
			if (cb_getFontSize == null)
				cb_getFontSize = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_F) n_GetFontSize);
			return cb_getFontSize;
		}

		/// <summary>
		/// The float from the possibly overridden FontSize getter goes back to Java by value.
		/// </summary>
		static float n_GetFontSize (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexButton __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexButton> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.FontSize;
		}
#pragma warning restore 0169

		/// <summary>
		/// Setter callbacks get their own cached delegate and connector. The _F suffix and the (F)V
		/// signature mark the single float parameter.
		/// </summary>
		static Delegate cb_setFontSize_F;
#pragma warning disable 0169
		static Delegate GetSetFontSize_FHandler ()
		{
			if (cb_setFontSize_F == null)
				cb_setFontSize_F = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPF_V) n_SetFontSize_F);
			return cb_setFontSize_F;
		}

		/// <summary>
		/// Java's setFontSize arrives here for overriding subclasses. p0 is a plain float, so
		/// assigning FontSize runs the managed setter without any conversion.
		/// </summary>
		static void n_SetFontSize_F (IntPtr jnienv, IntPtr native__this, float p0)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexButton __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexButton> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.FontSize = p0;
		}
#pragma warning restore 0169

		/// <summary>
		/// Each accessor carries its own Register attribute and is bound to its own Java method,
		/// getFontSize or setFontSize.
		/// </summary>
		public virtual unsafe float FontSize {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexButton']/method[@name='getFontSize' and count(parameter)=0]"
			[Register ("getFontSize", "()F", "GetGetFontSizeHandler")]
			 get {
				const string __id = "getFontSize.()F";
				
				// InvokeVirtualSingleMethod maps the JNI float (F) to a C# float.
				var __rm = _members.InstanceMethods.InvokeVirtualSingleMethod (__id, this, null);
				return __rm;
			}
			
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexButton']/method[@name='setFontSize' and count(parameter)=1 and parameter[1][@type='float']]"
			[Register ("setFontSize", "(F)V", "GetSetFontSize_FHandler")]
			 set {
				const string __id = "setFontSize.(F)V";
				// The one-element argument array lives on the stack for this call only. It must
				// not be kept after the method returns.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (value);
				// Void call with one argument; the value reaches Java unchanged and nothing comes
				// back.
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			}
		}

		static Delegate cb_getHorizontalAlignment;
#pragma warning disable 0169
		static Delegate GetGetHorizontalAlignmentHandler ()
		{
			if (cb_getHorizontalAlignment == null)
				cb_getHorizontalAlignment = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetHorizontalAlignment);
			return cb_getHorizontalAlignment;
		}

		/// <summary>
		/// Object result path again: the TextAlignment returned by the virtual getter becomes a
		/// local reference, or zero for null.
		/// </summary>
		static IntPtr n_GetHorizontalAlignment (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexButton __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexButton> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.HorizontalAlignment);
		}
#pragma warning restore 0169

		static Delegate cb_setHorizontalAlignment_Lcom_belvitor_messaging_view_EvdemexTextViewStyle_TextAlignment_;
#pragma warning disable 0169
		static Delegate GetSetHorizontalAlignment_Lcom_belvitor_messaging_view_EvdemexTextViewStyle_TextAlignment_Handler ()
		{
			if (cb_setHorizontalAlignment_Lcom_belvitor_messaging_view_EvdemexTextViewStyle_TextAlignment_ == null)
				cb_setHorizontalAlignment_Lcom_belvitor_messaging_view_EvdemexTextViewStyle_TextAlignment_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetHorizontalAlignment_Lcom_belvitor_messaging_view_EvdemexTextViewStyle_TextAlignment_);
			return cb_setHorizontalAlignment_Lcom_belvitor_messaging_view_EvdemexTextViewStyle_TextAlignment_;
		}

		/// <summary>
		/// Receives Java's setHorizontalAlignment for overriding subclasses and forwards the
		/// argument to the virtual managed setter.
		/// </summary>
		static void n_SetHorizontalAlignment_Lcom_belvitor_messaging_view_EvdemexTextViewStyle_TextAlignment_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexButton __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexButton> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The incoming alignment handle belongs to the Java caller, so GetObject wraps it with
			// DoNotTransfer and leaves it for JNI to free. A zero handle becomes null.
			global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.TextAlignment p0 = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.TextAlignment> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.HorizontalAlignment = p0;
		}
#pragma warning restore 0169

		/// <summary>
		/// The type is the nested TextAlignment of EvdemexTextViewStyle; the $ in the JNI
		/// signatures is how a nested Java class is written.
		/// </summary>
		public virtual unsafe global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.TextAlignment HorizontalAlignment {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexButton']/method[@name='getHorizontalAlignment' and count(parameter)=0]"
			[Register ("getHorizontalAlignment", "()Lcom/evdemex/sdk/messaging/view/EvdemexTextViewStyle$TextAlignment;", "GetGetHorizontalAlignmentHandler")]
			 get {
				const string __id = "getHorizontalAlignment.()Lcom/evdemex/sdk/messaging/view/EvdemexTextViewStyle$TextAlignment;";
				
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// Wraps the alignment object Java returns, taking over its local reference.
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.TextAlignment> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
			
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexButton']/method[@name='setHorizontalAlignment' and count(parameter)=1 and parameter[1][@type='com.evdemex.sdk.messaging.view.EvdemexTextViewStyle.TextAlignment']]"
			[Register ("setHorizontalAlignment", "(Lcom/evdemex/sdk/messaging/view/EvdemexTextViewStyle$TextAlignment;)V", "GetSetHorizontalAlignment_Lcom_belvitor_messaging_view_EvdemexTextViewStyle_TextAlignment_Handler")]
			 set {
				const string __id = "setHorizontalAlignment.(Lcom/evdemex/sdk/messaging/view/EvdemexTextViewStyle$TextAlignment;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null value is sent as a zero handle, which Java sees as null. Otherwise
					// the existing wrapper's handle is passed directly, without making a new
					// reference.
					__args [0] = new JniArgumentValue (value == null ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// KeepAlive holds the managed wrapper until Java has returned. Without it, the
					// wrapper could be collected and release its handle while the raw handle is
					// still in use.
					GC.KeepAlive (value);
				}
			}
		}

		static Delegate cb_getImage;
#pragma warning disable 0169
		static Delegate GetGetImageHandler ()
		{
			if (cb_getImage == null)
				cb_getImage = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetImage);
			return cb_getImage;
		}

		/// <summary>
		/// String result path, the same as for Action.
		/// </summary>
		static IntPtr n_GetImage (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexButton __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexButton> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.Image);
		}
#pragma warning restore 0169

		/// <summary>
		/// Read-only here; SetImage is the protected writer.
		/// </summary>
		public virtual unsafe string Image {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexButton']/method[@name='getImage' and count(parameter)=0]"
			[Register ("getImage", "()Ljava/lang/String;", "GetGetImageHandler")]
			get {
				const string __id = "getImage.()Ljava/lang/String;";
				
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// Converts and releases the returned local reference; null stays null.
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getMessage;
#pragma warning disable 0169
		static Delegate GetGetMessageHandler ()
		{
			if (cb_getMessage == null)
				cb_getMessage = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetMessage);
			return cb_getMessage;
		}

		/// <summary>
		/// Object result path for the message the button refers to.
		/// </summary>
		static IntPtr n_GetMessage (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexButton __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexButton> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.Message);
		}
#pragma warning restore 0169

		/// <summary>
		/// Returns the EvdemexMessage wrapper for this button. SetMessage is its protected writer,
		/// and the two-argument constructor also takes a message.
		/// </summary>
		public virtual unsafe global::Com.Evdemex.Sdk.Messaging.EvdemexMessage Message {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexButton']/method[@name='getMessage' and count(parameter)=0]"
			[Register ("getMessage", "()Lcom/evdemex/sdk/messaging/EvdemexMessage;", "GetGetMessageHandler")]
			get {
				const string __id = "getMessage.()Lcom/evdemex/sdk/messaging/EvdemexMessage;";
				
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// Takes over the returned local reference and reuses an existing peer if one is
				// registered.
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexMessage> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_isMultiLine;
#pragma warning disable 0169
		static Delegate GetIsMultiLineHandler ()
		{
			if (cb_isMultiLine == null)
				cb_isMultiLine = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsMultiLine);
			return cb_isMultiLine;
		}

		/// <summary>
		/// A JNI boolean maps straight to bool, so the value is returned with no conversion.
		/// </summary>
		static bool n_IsMultiLine (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexButton __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexButton> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.MultiLine;
		}
#pragma warning restore 0169

		static Delegate cb_setMultiLine_Z;
#pragma warning disable 0169
		static Delegate GetSetMultiLine_ZHandler ()
		{
			if (cb_setMultiLine_Z == null)
				cb_setMultiLine_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_V) n_SetMultiLine_Z);
			return cb_setMultiLine_Z;
		}

		/// <summary>
		/// Forwards Java's setMultiLine to the virtual managed setter so an override sees the new
		/// value.
		/// </summary>
		static void n_SetMultiLine_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexButton __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexButton> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.MultiLine = p0;
		}
#pragma warning restore 0169

		/// <summary>
		/// The Java getter is named isMultiLine, not getMultiLine. The Register attributes keep
		/// that exact name while the property drops the prefix.
		/// </summary>
		public virtual unsafe bool MultiLine {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexButton']/method[@name='isMultiLine' and count(parameter)=0]"
			[Register ("isMultiLine", "()Z", "GetIsMultiLineHandler")]
			 get {
				const string __id = "isMultiLine.()Z";
				
				// InvokeVirtualBooleanMethod returns the Java boolean as a bool.
				var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
				return __rm;
			}
			
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexButton']/method[@name='setMultiLine' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[Register ("setMultiLine", "(Z)V", "GetSetMultiLine_ZHandler")]
			 set {
				const string __id = "setMultiLine.(Z)V";
				// A single bool argument, stored as a JNI jvalue on the stack.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (value);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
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

		static IntPtr n_GetName (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexButton __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexButton> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.Name);
		}
#pragma warning restore 0169

		/// <summary>
		/// Read-only here; SetName is the protected writer.
		/// </summary>
		public virtual unsafe string Name {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexButton']/method[@name='getName' and count(parameter)=0]"
			[Register ("getName", "()Ljava/lang/String;", "GetGetNameHandler")]
			get {
				const string __id = "getName.()Ljava/lang/String;";
				
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// Converts and releases the returned local reference.
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getPosition;
#pragma warning disable 0169
		static Delegate GetGetPositionHandler ()
		{
			if (cb_getPosition == null)
				cb_getPosition = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetPosition);
			return cb_getPosition;
		}

		static IntPtr n_GetPosition (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexButton __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexButton> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Returns a local reference to the Point from Position, or zero for null.
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.Position);
		}
#pragma warning restore 0169

		/// <summary>
		/// Each read only wraps the Point that Java's getPosition returns. SetPosition is the
		/// protected writer.
		/// </summary>
		public virtual unsafe global::Android.Graphics.Point Position {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexButton']/method[@name='getPosition' and count(parameter)=0]"
			[Register ("getPosition", "()Landroid/graphics/Point;", "GetGetPositionHandler")]
			get {
				const string __id = "getPosition.()Landroid/graphics/Point;";
				
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// Takes over the local reference for the returned Point.
				return global::Java.Lang.Object.GetObject<global::Android.Graphics.Point> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_isScrollable;
#pragma warning disable 0169
		static Delegate GetIsScrollableHandler ()
		{
			if (cb_isScrollable == null)
				cb_isScrollable = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsScrollable);
			return cb_isScrollable;
		}

		/// <summary>
		/// Same pattern as n_IsMultiLine, for Scrollable.
		/// </summary>
		static bool n_IsScrollable (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexButton __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexButton> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.Scrollable;
		}
#pragma warning restore 0169

		static Delegate cb_setScrollable_Z;
#pragma warning disable 0169
		static Delegate GetSetScrollable_ZHandler ()
		{
			if (cb_setScrollable_Z == null)
				cb_setScrollable_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_V) n_SetScrollable_Z);
			return cb_setScrollable_Z;
		}

		/// <summary>
		/// Forwards Java's setScrollable to the virtual managed setter.
		/// </summary>
		static void n_SetScrollable_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexButton __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexButton> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.Scrollable = p0;
		}
#pragma warning restore 0169

		/// <summary>
		/// Like MultiLine, the Java getter is isScrollable, and its setter takes a single boolean.
		/// </summary>
		public virtual unsafe bool Scrollable {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexButton']/method[@name='isScrollable' and count(parameter)=0]"
			[Register ("isScrollable", "()Z", "GetIsScrollableHandler")]
			 get {
				const string __id = "isScrollable.()Z";
				
				var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
				return __rm;
			}
			
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexButton']/method[@name='setScrollable' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[Register ("setScrollable", "(Z)V", "GetSetScrollable_ZHandler")]
			 set {
				const string __id = "setScrollable.(Z)V";
				// One bool argument, stack-allocated for this call only.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (value);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			}
		}

		static Delegate cb_getSize;
#pragma warning disable 0169
		static Delegate GetGetSizeHandler ()
		{
			if (cb_getSize == null)
				cb_getSize = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetSize);
			return cb_getSize;
		}

		static IntPtr n_GetSize (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexButton __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexButton> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.Size);
		}
#pragma warning restore 0169

		/// <summary>
		/// Returns a Point, as Position does. SetSize is the protected writer.
		/// </summary>
		public virtual unsafe global::Android.Graphics.Point Size {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexButton']/method[@name='getSize' and count(parameter)=0]"
			[Register ("getSize", "()Landroid/graphics/Point;", "GetGetSizeHandler")]
			get {
				const string __id = "getSize.()Landroid/graphics/Point;";
				
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// Takes over the local reference for the returned Point.
				return global::Java.Lang.Object.GetObject<global::Android.Graphics.Point> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getText;
#pragma warning disable 0169
		static Delegate GetGetTextHandler ()
		{
			if (cb_getText == null)
				cb_getText = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetText);
			return cb_getText;
		}

		static IntPtr n_GetText (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexButton __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexButton> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.Text);
		}
#pragma warning restore 0169

		/// <summary>
		/// Read-only here; SetText is the protected writer.
		/// </summary>
		public virtual unsafe string Text {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexButton']/method[@name='getText' and count(parameter)=0]"
			[Register ("getText", "()Ljava/lang/String;", "GetGetTextHandler")]
			get {
				const string __id = "getText.()Ljava/lang/String;";
				
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_setAction_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSetAction_Ljava_lang_String_Handler ()
		{
			if (cb_setAction_Ljava_lang_String_ == null)
				cb_setAction_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetAction_Ljava_lang_String_);
			return cb_setAction_Ljava_lang_String_;
		}

		/// <summary>
		/// Receives Java's setAction for overriding subclasses.
		/// </summary>
		static void n_SetAction_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_action)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexButton __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexButton> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The Java string belongs to the caller, so GetString copies it into a managed string
			// with DoNotTransfer. The virtual SetAction then runs, so an override receives the
			// value.
			string action = JNIEnv.GetString (native_action, JniHandleOwnership.DoNotTransfer);
			__this.SetAction (action);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexButton']/method[@name='setAction' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("setAction", "(Ljava/lang/String;)V", "GetSetAction_Ljava_lang_String_Handler")]
		protected virtual unsafe void SetAction (string action)
		{
			const string __id = "setAction.(Ljava/lang/String;)V";
			// NewString creates a Java string whose local reference this method owns. A null
			// action gives a zero handle, which Java receives as null.
			IntPtr native_action = JNIEnv.NewString (action);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_action);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Deleting the reference in finally frees it even if the Java call throws.
				// Otherwise each call would hold a slot in the thread's local-reference table
				// until the native frame ends.
				JNIEnv.DeleteLocalRef (native_action);
			}
		}

		static Delegate cb_setActionType_Lcom_belvitor_messaging_EvdemexActionType_;
#pragma warning disable 0169
		static Delegate GetSetActionType_Lcom_belvitor_messaging_EvdemexActionType_Handler ()
		{
			if (cb_setActionType_Lcom_belvitor_messaging_EvdemexActionType_ == null)
				cb_setActionType_Lcom_belvitor_messaging_EvdemexActionType_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetActionType_Lcom_belvitor_messaging_EvdemexActionType_);
			return cb_setActionType_Lcom_belvitor_messaging_EvdemexActionType_;
		}

		/// <summary>
		/// Wraps the caller-owned ActionType handle with DoNotTransfer and hands it to the virtual
		/// SetActionType.
		/// </summary>
		static void n_SetActionType_Lcom_belvitor_messaging_EvdemexActionType_ (IntPtr jnienv, IntPtr native__this, IntPtr native_actionType)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexButton __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexButton> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Evdemex.Sdk.Messaging.EvdemexActionType actionType = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexActionType> (native_actionType, JniHandleOwnership.DoNotTransfer);
			__this.SetActionType (actionType);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexButton']/method[@name='setActionType' and count(parameter)=1 and parameter[1][@type='com.evdemex.sdk.messaging.EvdemexActionType']]"
		[Register ("setActionType", "(Lcom/evdemex/sdk/messaging/EvdemexActionType;)V", "GetSetActionType_Lcom_belvitor_messaging_EvdemexActionType_Handler")]
		protected virtual unsafe void SetActionType (global::Com.Evdemex.Sdk.Messaging.EvdemexActionType actionType)
		{
			const string __id = "setActionType.(Lcom/evdemex/sdk/messaging/EvdemexActionType;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// Null is sent as a zero handle. The existing wrapper's handle is passed without a
				// new reference, so there is nothing to delete afterwards.
				__args [0] = new JniArgumentValue (actionType == null ? IntPtr.Zero : ((global::Java.Lang.Object) actionType).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Keeps actionType reachable until Java returns, for the same reason as in the
				// HorizontalAlignment setter.
				GC.KeepAlive (actionType);
			}
		}

		static Delegate cb_setAppId_I;
#pragma warning disable 0169
		static Delegate GetSetAppId_IHandler ()
		{
			if (cb_setAppId_I == null)
				cb_setAppId_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_SetAppId_I);
			return cb_setAppId_I;
		}

		/// <summary>
		/// The int argument needs no conversion; it goes straight to the virtual SetAppId.
		/// </summary>
		static void n_SetAppId_I (IntPtr jnienv, IntPtr native__this, int appId)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexButton __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexButton> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetAppId (appId);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexButton']/method[@name='setAppId' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("setAppId", "(I)V", "GetSetAppId_IHandler")]
		protected virtual unsafe void SetAppId (int appId)
		{
			const string __id = "setAppId.(I)V";
			// Passed as a jvalue. No reference is created, so this method has no finally block.
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (appId);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		}

		static Delegate cb_setImage_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSetImage_Ljava_lang_String_Handler ()
		{
			if (cb_setImage_Ljava_lang_String_ == null)
				cb_setImage_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetImage_Ljava_lang_String_);
			return cb_setImage_Ljava_lang_String_;
		}

		static void n_SetImage_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_image)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexButton __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexButton> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Copies the caller's Java string into a managed string, leaving the reference to the
			// caller.
			string image = JNIEnv.GetString (native_image, JniHandleOwnership.DoNotTransfer);
			__this.SetImage (image);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexButton']/method[@name='setImage' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("setImage", "(Ljava/lang/String;)V", "GetSetImage_Ljava_lang_String_Handler")]
		protected virtual unsafe void SetImage (string image)
		{
			const string __id = "setImage.(Ljava/lang/String;)V";
			// Creates a local reference owned by this method; a null image gives zero.
			IntPtr native_image = JNIEnv.NewString (image);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_image);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Released in finally so the reference does not outlive the call, even on an
				// exception.
				JNIEnv.DeleteLocalRef (native_image);
			}
		}

		static Delegate cb_setMessage_Lcom_belvitor_messaging_EvdemexMessage_;
#pragma warning disable 0169
		static Delegate GetSetMessage_Lcom_belvitor_messaging_EvdemexMessage_Handler ()
		{
			if (cb_setMessage_Lcom_belvitor_messaging_EvdemexMessage_ == null)
				cb_setMessage_Lcom_belvitor_messaging_EvdemexMessage_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetMessage_Lcom_belvitor_messaging_EvdemexMessage_);
			return cb_setMessage_Lcom_belvitor_messaging_EvdemexMessage_;
		}

		static void n_SetMessage_Lcom_belvitor_messaging_EvdemexMessage_ (IntPtr jnienv, IntPtr native__this, IntPtr native_message)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexButton __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexButton> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Wraps the caller-owned message handle without taking it over; zero becomes null.
			global::Com.Evdemex.Sdk.Messaging.EvdemexMessage message = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexMessage> (native_message, JniHandleOwnership.DoNotTransfer);
			__this.SetMessage (message);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexButton']/method[@name='setMessage' and count(parameter)=1 and parameter[1][@type='com.evdemex.sdk.messaging.EvdemexMessage']]"
		[Register ("setMessage", "(Lcom/evdemex/sdk/messaging/EvdemexMessage;)V", "GetSetMessage_Lcom_belvitor_messaging_EvdemexMessage_Handler")]
		protected virtual unsafe void SetMessage (global::Com.Evdemex.Sdk.Messaging.EvdemexMessage message)
		{
			const string __id = "setMessage.(Lcom/evdemex/sdk/messaging/EvdemexMessage;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// Passes the existing wrapper's handle, or zero for null.
				__args [0] = new JniArgumentValue (message == null ? IntPtr.Zero : ((global::Java.Lang.Object) message).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Keeps message alive until Java has finished with its handle.
				GC.KeepAlive (message);
			}
		}

		static Delegate cb_setName_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSetName_Ljava_lang_String_Handler ()
		{
			if (cb_setName_Ljava_lang_String_ == null)
				cb_setName_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetName_Ljava_lang_String_);
			return cb_setName_Ljava_lang_String_;
		}

		static void n_SetName_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_name)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexButton __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexButton> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Copies the caller's Java string into a managed string.
			string name = JNIEnv.GetString (native_name, JniHandleOwnership.DoNotTransfer);
			__this.SetName (name);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexButton']/method[@name='setName' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("setName", "(Ljava/lang/String;)V", "GetSetName_Ljava_lang_String_Handler")]
		protected virtual unsafe void SetName (string name)
		{
			const string __id = "setName.(Ljava/lang/String;)V";
			// Creates a local reference owned by this method; a null name gives zero.
			IntPtr native_name = JNIEnv.NewString (name);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_name);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Released in finally so it is freed whether or not setName throws.
				JNIEnv.DeleteLocalRef (native_name);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexButton']/method[@name='getCenterFrom' and count(parameter)=1 and parameter[1][@type='org.json.JSONObject']]"
		[Register ("getCenterFrom", "(Lorg/json/JSONObject;)Landroid/graphics/Point;", "")]
		protected static unsafe global::Android.Graphics.Point GetCenterFrom (global::Org.Json.JSONObject data)
		{
			// A static Java method with an empty connector in its Register attribute, so it has no
			// n_ callback and cannot be overridden from managed code. It passes the JSONObject to
			// Java's getCenterFrom and wraps the Point that comes back.
			const string __id = "getCenterFrom.(Lorg/json/JSONObject;)Landroid/graphics/Point;";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (data == null ? IntPtr.Zero : ((global::Java.Lang.Object) data).Handle);
				// StaticMethods calls the class itself with no instance, so no choice between
				// virtual and non-virtual dispatch is made.
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				return global::Java.Lang.Object.GetObject<global::Android.Graphics.Point> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Keeps data alive until the static call has returned.
				GC.KeepAlive (data);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexButton']/method[@name='getSizeFrom' and count(parameter)=1 and parameter[1][@type='org.json.JSONObject']]"
		[Register ("getSizeFrom", "(Lorg/json/JSONObject;)Landroid/graphics/Point;", "")]
		protected static unsafe global::Android.Graphics.Point GetSizeFrom (global::Org.Json.JSONObject data)
		{
			// Same marshaling as GetCenterFrom; only the Java method called is different.
			const string __id = "getSizeFrom.(Lorg/json/JSONObject;)Landroid/graphics/Point;";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (data == null ? IntPtr.Zero : ((global::Java.Lang.Object) data).Handle);
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				return global::Java.Lang.Object.GetObject<global::Android.Graphics.Point> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				GC.KeepAlive (data);
			}
		}

		static Delegate cb_setDynamicImageUrl_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSetDynamicImageUrl_Ljava_lang_String_Handler ()
		{
			if (cb_setDynamicImageUrl_Ljava_lang_String_ == null)
				cb_setDynamicImageUrl_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetDynamicImageUrl_Ljava_lang_String_);
			return cb_setDynamicImageUrl_Ljava_lang_String_;
		}

		/// <summary>
		/// Copies the caller's URL string and forwards it to the virtual SetDynamicImageUrl.
		/// </summary>
		static void n_SetDynamicImageUrl_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_dynamicImageUrl)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexButton __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexButton> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string dynamicImageUrl = JNIEnv.GetString (native_dynamicImageUrl, JniHandleOwnership.DoNotTransfer);
			__this.SetDynamicImageUrl (dynamicImageUrl);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexButton']/method[@name='setDynamicImageUrl' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("setDynamicImageUrl", "(Ljava/lang/String;)V", "GetSetDynamicImageUrl_Ljava_lang_String_Handler")]
		protected virtual unsafe void SetDynamicImageUrl (string dynamicImageUrl)
		{
			const string __id = "setDynamicImageUrl.(Ljava/lang/String;)V";
			// Creates a local reference owned by this method; a null URL gives zero.
			IntPtr native_dynamicImageUrl = JNIEnv.NewString (dynamicImageUrl);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_dynamicImageUrl);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Released in finally, as in the other string setters.
				JNIEnv.DeleteLocalRef (native_dynamicImageUrl);
			}
		}

		static Delegate cb_setPosition_Landroid_graphics_Point_;
#pragma warning disable 0169
		static Delegate GetSetPosition_Landroid_graphics_Point_Handler ()
		{
			if (cb_setPosition_Landroid_graphics_Point_ == null)
				cb_setPosition_Landroid_graphics_Point_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetPosition_Landroid_graphics_Point_);
			return cb_setPosition_Landroid_graphics_Point_;
		}

		static void n_SetPosition_Landroid_graphics_Point_ (IntPtr jnienv, IntPtr native__this, IntPtr native_position)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexButton __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexButton> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Wraps the caller-owned Point handle with DoNotTransfer; zero becomes null.
			global::Android.Graphics.Point position = global::Java.Lang.Object.GetObject<global::Android.Graphics.Point> (native_position, JniHandleOwnership.DoNotTransfer);
			__this.SetPosition (position);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexButton']/method[@name='setPosition' and count(parameter)=1 and parameter[1][@type='android.graphics.Point']]"
		[Register ("setPosition", "(Landroid/graphics/Point;)V", "GetSetPosition_Landroid_graphics_Point_Handler")]
		protected virtual unsafe void SetPosition (global::Android.Graphics.Point position)
		{
			const string __id = "setPosition.(Landroid/graphics/Point;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// Passes the Point's existing handle, or zero for null, without making a new
				// reference.
				__args [0] = new JniArgumentValue (position == null ? IntPtr.Zero : ((global::Java.Lang.Object) position).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Keeps position alive until Java has returned.
				GC.KeepAlive (position);
			}
		}

		static Delegate cb_setSize_Landroid_graphics_Point_;
#pragma warning disable 0169
		static Delegate GetSetSize_Landroid_graphics_Point_Handler ()
		{
			if (cb_setSize_Landroid_graphics_Point_ == null)
				cb_setSize_Landroid_graphics_Point_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetSize_Landroid_graphics_Point_);
			return cb_setSize_Landroid_graphics_Point_;
		}

		static void n_SetSize_Landroid_graphics_Point_ (IntPtr jnienv, IntPtr native__this, IntPtr native_size)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexButton __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexButton> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Wraps the caller-owned Point handle for the virtual SetSize.
			global::Android.Graphics.Point size = global::Java.Lang.Object.GetObject<global::Android.Graphics.Point> (native_size, JniHandleOwnership.DoNotTransfer);
			__this.SetSize (size);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexButton']/method[@name='setSize' and count(parameter)=1 and parameter[1][@type='android.graphics.Point']]"
		[Register ("setSize", "(Landroid/graphics/Point;)V", "GetSetSize_Landroid_graphics_Point_Handler")]
		protected virtual unsafe void SetSize (global::Android.Graphics.Point size)
		{
			const string __id = "setSize.(Landroid/graphics/Point;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// Passes the Point's handle, or zero for null.
				__args [0] = new JniArgumentValue (size == null ? IntPtr.Zero : ((global::Java.Lang.Object) size).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Keeps size alive until Java has returned.
				GC.KeepAlive (size);
			}
		}

		static Delegate cb_setText_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSetText_Ljava_lang_String_Handler ()
		{
			if (cb_setText_Ljava_lang_String_ == null)
				cb_setText_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetText_Ljava_lang_String_);
			return cb_setText_Ljava_lang_String_;
		}

		static void n_SetText_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_text)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexButton __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexButton> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Copies the caller's Java string and forwards it to the virtual SetText.
			string text = JNIEnv.GetString (native_text, JniHandleOwnership.DoNotTransfer);
			__this.SetText (text);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexButton']/method[@name='setText' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("setText", "(Ljava/lang/String;)V", "GetSetText_Ljava_lang_String_Handler")]
		protected virtual unsafe void SetText (string text)
		{
			const string __id = "setText.(Ljava/lang/String;)V";
			// Creates a local reference owned by this method; a null text gives zero.
			IntPtr native_text = JNIEnv.NewString (text);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_text);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Released in finally so it is freed on both success and failure.
				JNIEnv.DeleteLocalRef (native_text);
			}
		}

		// This method is explicitly declared in the Java declaration of this type.
		[Register (".ctor", "()V", "")]
		public unsafe EvdemexButton () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Handle is already set when Java created the object first and the runtime is now
			// building its managed peer. Creating a second Java instance then would split the
			// pair, so the constructor returns early.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// StartCreateInstance allocates the Java object without running a constructor.
				// Passing GetType() lets it allocate the Java class bound to a managed subclass
				// instead of plain EvdemexButton.
				JniObjectReference __r = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
				// SetHandle makes this wrapper the object's peer before the Java constructor runs.
				// Any overridden method that constructor calls can then already find its managed
				// side.
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				// FinishCreateInstance runs the ()V Java constructor on the allocated object; it
				// must come after SetHandle and use the same signature as StartCreateInstance.
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}

		// This method is explicitly declared in the Java declaration of this type.
		[Register (".ctor", "(Lcom/evdemex/sdk/messaging/EvdemexMessage;Lorg/json/JSONObject;)V", "")]
		public unsafe EvdemexButton (global::Com.Evdemex.Sdk.Messaging.EvdemexMessage message, global::Org.Json.JSONObject buttonData) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Same early return as the default constructor when Java created the object first.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// Two stack slots, one per constructor parameter, in the order of the JNI
				// signature.
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				// Null arguments are passed as zero handles, which the Java constructor receives
				// as null.
				__args [0] = new JniArgumentValue (message == null ? IntPtr.Zero : ((global::Java.Lang.Object) message).Handle);
				__args [1] = new JniArgumentValue (buttonData == null ? IntPtr.Zero : ((global::Java.Lang.Object) buttonData).Handle);
				// The signature string must match the Java constructor's parameter list exactly,
				// here an EvdemexMessage then a JSONObject.
				JniObjectReference __r = _members.InstanceMethods.StartCreateInstance ("(Lcom/evdemex/sdk/messaging/EvdemexMessage;Lorg/json/JSONObject;)V", GetType (), __args);
				// Registers this peer before the Java constructor body runs, as in the default
				// constructor.
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Lcom/evdemex/sdk/messaging/EvdemexMessage;Lorg/json/JSONObject;)V", this, __args);
			} finally {
				// Keeps both argument wrappers alive until the Java constructor has returned, so
				// neither handle is released mid-call.
				GC.KeepAlive (message);
				GC.KeepAlive (buttonData);
			}
		}

		/// <summary>
		/// One table for the whole class, holding the JNI class for
		/// com/evdemex/sdk/messaging/EvdemexButton. It caches method IDs under the name.signature
		/// keys used above, and every instance, static and constructor call in this class goes
		/// through it.
		/// </summary>
		static readonly JniPeerMembers _members =  new XAPeerMembers ("com/evdemex/sdk/messaging/EvdemexButton", typeof (EvdemexButton));
	}
}
