/*
 * Lets C# code read and build a Java text-style object (font size, alignment, colours, typeface,
 * scrolling) through JNI. Style getters and builder setters call the Java members through one
 * static `_members` table per class, keyed by "name.descriptor" strings. The builder setters send
 * one argument to Java and wrap the builder that Java returns, so calls chain and finish with
 * `Build`, which returns the style that Java creates. Each virtual member also has a static `n_`
 * callback and a lazily created delegate, so Java can reach a managed subclass's override.
 * `TextAlignment` wraps a Java enum whose constants are read from static fields on every access.
 */
using Android.Runtime;
using Java.Interop;
using System;

namespace Com.Evdemex.Sdk.Messaging.View
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk.messaging.view']/class[@name='EvdemexTextViewStyle']"
	[global::Android.Runtime.Register ("com/evdemex/sdk/messaging/view/EvdemexTextViewStyle", DoNotGenerateAcw=true)]
	public class EvdemexTextViewStyle : global::Java.Lang.Object {
		// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk.messaging.view']/class[@name='EvdemexTextViewStyle']/field[@name='isScrollable']"
		[Register ("isScrollable")]
		public bool IsScrollable {
			// Reads the Java field itself on every call, with no managed copy, so the value always
			// matches what Java code last stored. In the id, "Z" is the JNI type code for a
			// boolean field.
			get {
				const string __id = "isScrollable.Z";
				return _members.InstanceFields.GetBooleanValue (__id, this);
			}
			// Writes straight into the Java field, bypassing the builder, so Java code that reads
			// `isScrollable` afterwards sees the new value at once.
			set {
				const string __id = "isScrollable.Z";
				_members.InstanceFields.SetValue (__id, this, value);
			}
		}
		/// <summary>
		/// Cached delegate for `n_GetFontSize`. It stays null until the runtime first asks for the
		/// handler.
		/// </summary>
		static Delegate cb_getFontSize;
#pragma warning disable 0169
		/// <summary>
		/// The `Register` attribute on the `FontSize` getter names this method. The runtime calls
		/// it when a managed subclass overrides `FontSize`, so Java calls to `getFontSize` reach
		/// the override. The delegate is built on the first request and reused after that.
		/// </summary>
		static Delegate GetGetFontSizeHandler ()
		{
			// The `_JniMarshal_PP_F` cast fixes the native shape: an env pointer and a this
			// pointer in, a float out. It must match `n_GetFontSize` exactly, or the marshalled
			// call is wrong.
			if (cb_getFontSize == null)
				cb_getFontSize = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_F) n_GetFontSize);
			return cb_getFontSize;
		}

		/// <summary>
		/// Entry point from Java. `DoNotTransfer` is used because the `this` reference belongs to
		/// the JNI call frame, so the wrapper must not release it. The call then goes through the
		/// virtual `FontSize`, so a managed override answers Java.
		/// </summary>
		static float n_GetFontSize (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.FontSize;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging.view']/class[@name='EvdemexTextViewStyle']/method[@name='getFontSize' and count(parameter)=0]"
		public virtual unsafe float FontSize {
			// Ties this getter to Java `getFontSize` with descriptor "()F", meaning no parameters
			// and a float result.
			[Register ("getFontSize", "()F", "GetGetFontSizeHandler")]
			get {
				const string __id = "getFontSize.()F";
				// A virtual Java call, so a Java subclass's `getFontSize` also runs. `Single` is
				// the .NET name for the Java float.
				return _members.InstanceMethods.InvokeVirtualSingleMethod (__id, this, null);
			}
		}

		/// <summary>
		/// Cached delegate for `n_GetHorizontalAlignment`; it is filled on the first handler
		/// request.
		/// </summary>
		static Delegate cb_getHorizontalAlignment;
#pragma warning disable 0169
		static Delegate GetGetHorizontalAlignmentHandler ()
		{
			// The `_JniMarshal_PP_L` shape returns an object reference, which is how the enum
			// value goes back to Java.
			if (cb_getHorizontalAlignment == null)
				cb_getHorizontalAlignment = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetHorizontalAlignment);
			return cb_getHorizontalAlignment;
		}

		/// <summary>
		/// Unlike the float case, an object result has to become a JNI reference.
		/// `ToLocalJniHandle` makes a new local reference that the Java caller's frame then owns.
		/// </summary>
		static IntPtr n_GetHorizontalAlignment (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.HorizontalAlignment);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging.view']/class[@name='EvdemexTextViewStyle']/method[@name='getHorizontalAlignment' and count(parameter)=0]"
		public virtual unsafe global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.TextAlignment HorizontalAlignment {
			[Register ("getHorizontalAlignment", "()Lcom/evdemex/sdk/messaging/view/EvdemexTextViewStyle$TextAlignment;", "GetGetHorizontalAlignmentHandler")]
			get {
				const string __id = "getHorizontalAlignment.()Lcom/evdemex/sdk/messaging/view/EvdemexTextViewStyle$TextAlignment;";
				// `TransferLocalRef` hands the local reference from the Java call to the wrapper,
				// which then releases it, so repeated reads do not pile up local references.
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.TextAlignment> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Cached delegate for `n_GetTextBackgroundColor`; it is filled on the first handler
		/// request.
		/// </summary>
		static Delegate cb_getTextBackgroundColor;
#pragma warning disable 0169
		static Delegate GetGetTextBackgroundColorHandler ()
		{
			if (cb_getTextBackgroundColor == null)
				cb_getTextBackgroundColor = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_GetTextBackgroundColor);
			return cb_getTextBackgroundColor;
		}

		/// <summary>
		/// The int is passed back to Java unchanged; no colour conversion happens on this side.
		/// </summary>
		static int n_GetTextBackgroundColor (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.TextBackgroundColor;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging.view']/class[@name='EvdemexTextViewStyle']/method[@name='getTextBackgroundColor' and count(parameter)=0]"
		public virtual unsafe int TextBackgroundColor {
			// Descriptor "()I": no parameters, Java int result.
			[Register ("getTextBackgroundColor", "()I", "GetGetTextBackgroundColorHandler")]
			get {
				const string __id = "getTextBackgroundColor.()I";
				// The Java int arrives as a C# int bit for bit, so any packed colour value keeps
				// all 32 bits, including negative values.
				return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
			}
		}

		/// <summary>
		/// Cached delegate for `n_GetTextForegroundColor`; it is filled on the first handler
		/// request.
		/// </summary>
		static Delegate cb_getTextForegroundColor;
#pragma warning disable 0169
		static Delegate GetGetTextForegroundColorHandler ()
		{
			if (cb_getTextForegroundColor == null)
				cb_getTextForegroundColor = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_GetTextForegroundColor);
			return cb_getTextForegroundColor;
		}

		/// <summary>
		/// Mirrors the background-colour callback: it finds the managed peer without taking its
		/// reference, then returns the virtual property's int.
		/// </summary>
		static int n_GetTextForegroundColor (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.TextForegroundColor;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging.view']/class[@name='EvdemexTextViewStyle']/method[@name='getTextForegroundColor' and count(parameter)=0]"
		public virtual unsafe int TextForegroundColor {
			// Descriptor "()I", the same shape as the background colour getter.
			[Register ("getTextForegroundColor", "()I", "GetGetTextForegroundColorHandler")]
			get {
				const string __id = "getTextForegroundColor.()I";
				// Virtual int call, so a Java-side override decides the value.
				return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
			}
		}

		/// <summary>
		/// Cached delegate for `n_GetTextTypeFace`; it is filled on the first handler request.
		/// </summary>
		static Delegate cb_getTextTypeFace;
#pragma warning disable 0169
		static Delegate GetGetTextTypeFaceHandler ()
		{
			if (cb_getTextTypeFace == null)
				cb_getTextTypeFace = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetTextTypeFace);
			return cb_getTextTypeFace;
		}

		/// <summary>
		/// Returns the managed override's `Typeface` to Java as a new local reference.
		/// </summary>
		static IntPtr n_GetTextTypeFace (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.TextTypeFace);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging.view']/class[@name='EvdemexTextViewStyle']/method[@name='getTextTypeFace' and count(parameter)=0]"
		public virtual unsafe global::Android.Graphics.Typeface TextTypeFace {
			// Descriptor "()Landroid/graphics/Typeface;": no parameters,
			// `android.graphics.Typeface` result.
			[Register ("getTextTypeFace", "()Landroid/graphics/Typeface;", "GetGetTextTypeFaceHandler")]
			get {
				const string __id = "getTextTypeFace.()Landroid/graphics/Typeface;";
				// The returned Java reference is given to the wrapper through `TransferLocalRef`,
				// as with the alignment getter.
				return global::Java.Lang.Object.GetObject<global::Android.Graphics.Typeface> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Static member table for the outer class. It binds the Java class name to this managed
		/// type, and every field and method lookup above uses it through the id strings.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/messaging/view/EvdemexTextViewStyle", typeof (global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle));
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			// Hands the runtime base class this type's table, so base-class operations resolve
			// against this Java class.
			get { return _members; }
		}

		/// <summary>
		/// Handle of the Java class object, exposed to code in the same assembly.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			// Reports this binding's Java class handle to the `Java.Lang.Object` base.
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			// Reports the managed type that matches the Java class bound in `_members`.
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Used by the runtime to wrap a Java object that already exists. `transfer` says whether
		/// the wrapper takes ownership of `javaReference`.
		/// </summary>
		protected EvdemexTextViewStyle (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk.messaging.view']/class[@name='EvdemexTextViewStyle$Builder']"
		[global::Android.Runtime.Register ("com/evdemex/sdk/messaging/view/EvdemexTextViewStyle$Builder", DoNotGenerateAcw=true)]
		public class Builder : global::Java.Lang.Object {
			/// <summary>
			/// The builder is a separate Java class with the "$Builder" suffix, so it needs its own
			/// table. Using the outer table would look its methods up on the wrong class.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/messaging/view/EvdemexTextViewStyle$Builder", typeof (global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.Builder));
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				// Lets the base class resolve builder calls against the builder's own Java class.
				get { return _members; }
			}

			/// <summary>
			/// Handle of the builder's Java class, for code in the same assembly.
			/// </summary>
			internal static IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override IntPtr ThresholdClass {
				// Builder's Java class handle, reported to the base class.
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override global::System.Type ThresholdType {
				// Builder's managed type, reported to the base class.
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Wraps a builder that Java already made, instead of constructing a new one.
			/// </summary>
			protected Builder (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			/// <summary>
			/// Cached delegate for `n_Build`; it is filled on the first handler request.
			/// </summary>
			static Delegate cb_build;
#pragma warning disable 0169
			/// <summary>
			/// Named by `Build`'s `Register` attribute, so a managed subclass's `Build` override
			/// can be called from Java.
			/// </summary>
			static Delegate GetBuildHandler ()
			{
				// `_JniMarshal_PP_L`: env and this pointers in, an object reference out, matching
				// `n_Build`.
				if (cb_build == null)
					cb_build = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_Build);
				return cb_build;
			}

			/// <summary>
			/// Java calls this when `build()` is overridden in managed code. The style is returned
			/// to Java as a new local reference.
			/// </summary>
			static IntPtr n_Build (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.Build ());
			}
#pragma warning restore 0169

			/// <summary>
			/// Descriptor "()L...EvdemexTextViewStyle;": no parameters, the style object as the
			/// result.
			/// </summary>
			[Register ("build", "()Lcom/evdemex/sdk/messaging/view/EvdemexTextViewStyle;", "GetBuildHandler")]
			public virtual unsafe global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle Build ()
			{
				// The style comes from the Java `build` method, not from a managed constructor, so
				// its getters report what the Java builder stored.
				const string __id = "build.()Lcom/evdemex/sdk/messaging/view/EvdemexTextViewStyle;";
				// The `finally` is empty because no argument references were made that would need
				// releasing.
				try {
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// The wrapper takes ownership of the returned local reference.
					return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}

			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.evdemex.sdk.messaging.view']/class[@name='EvdemexTextViewStyle$Builder']/constructor[@name='EvdemexTextViewStyle.Builder' and count(parameter)=0]"
			[Register (".ctor", "()V", "")]
			public unsafe Builder () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// A non-zero handle means a Java object is already attached to this peer. Making a
				// second one would leave the first without a wrapper, so the method returns early.
				if (Handle != IntPtr.Zero)
					return;

				// Descriptor "()V" selects the Java no-argument constructor.
				const string __id = "()V";
				// Passing `this.GetType()` lets a managed subclass have its own Java class created
				// instead of the plain builder class.
				var __o = _members.InstanceMethods.StartCreateInstance (__id, this.GetType (), null);
				// The handle must be attached before `FinishCreateInstance`, because that step
				// runs the Java constructor on the object this wrapper now refers to.
				SetHandle (__o.Handle, JniHandleOwnership.TransferLocalRef);
				// Runs the "()V" constructor on the new Java object, which completes construction.
				_members.InstanceMethods.FinishCreateInstance (__id, this, null);
			}

			/// <summary>
			/// Cached delegate for `n_FontSize_F`; it is filled on the first handler request.
			/// </summary>
			static Delegate cb_fontSize_F;
#pragma warning disable 0169
			/// <summary>
			/// Lets a managed override of `FontSize(float)` be reached from Java.
			/// </summary>
			static Delegate GetFontSize_FHandler ()
			{
				// `_JniMarshal_PPF_L`: env, this and a float in, an object reference out.
				if (cb_fontSize_F == null)
					cb_fontSize_F = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPF_L) n_FontSize_F);
				return cb_fontSize_F;
			}

			/// <summary>
			/// The float argument arrives as a plain value, so no reference handling is needed for
			/// it.
			/// </summary>
			static IntPtr n_FontSize_F (IntPtr jnienv, IntPtr native__this, float fontSize)
			{
				global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// The builder returned by the managed method goes back to Java as a new local
				// reference, so Java-side chaining still works.
				return JNIEnv.ToLocalJniHandle (__this.FontSize (fontSize));
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging.view']/class[@name='EvdemexTextViewStyle$Builder']/method[@name='fontSize' and count(parameter)=1 and parameter[1][@type='float']]"
			[Register ("fontSize", "(F)Lcom/evdemex/sdk/messaging/view/EvdemexTextViewStyle$Builder;", "GetFontSize_FHandler")]
			public virtual unsafe global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.Builder FontSize (float fontSize)
			{
				// Descriptor "(F)L...$Builder;": one float parameter, a builder result.
				const string __id = "fontSize.(F)Lcom/evdemex/sdk/messaging/view/EvdemexTextViewStyle$Builder;";
				try {
					// A one-slot argument array on the stack. It exists only for this call and
					// needs no cleanup.
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// The float is copied by value into the JNI argument slot.
					__args [0] = new JniArgumentValue (fontSize);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
					// Wraps whatever builder Java returns. This is what lets calls such as `new
					// Builder().FontSize(14f).Build()` chain.
					return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}

			/// <summary>
			/// Cached delegate for the horizontal-alignment setter callback; it is filled on the
			/// first handler request.
			/// </summary>
			static Delegate cb_horizontalAlignment_Lcom_belvitor_messaging_view_EvdemexTextViewStyle_TextAlignment_;
#pragma warning disable 0169
			/// <summary>
			/// Named in the alignment setter's `Register` attribute, so Java can call a managed
			/// override.
			/// </summary>
			static Delegate GetHorizontalAlignment_Lcom_belvitor_messaging_view_EvdemexTextViewStyle_TextAlignment_Handler ()
			{
				// `_JniMarshal_PPL_L`: env, this and one object reference in, an object reference
				// out.
				if (cb_horizontalAlignment_Lcom_belvitor_messaging_view_EvdemexTextViewStyle_TextAlignment_ == null)
					cb_horizontalAlignment_Lcom_belvitor_messaging_view_EvdemexTextViewStyle_TextAlignment_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_HorizontalAlignment_Lcom_belvitor_messaging_view_EvdemexTextViewStyle_TextAlignment_);
				return cb_horizontalAlignment_Lcom_belvitor_messaging_view_EvdemexTextViewStyle_TextAlignment_;
			}

			/// <summary>
			/// Both references belong to the Java caller's frame.
			/// </summary>
			static IntPtr n_HorizontalAlignment_Lcom_belvitor_messaging_view_EvdemexTextViewStyle_TextAlignment_ (IntPtr jnienv, IntPtr native__this, IntPtr native_horizontalAlignment)
			{
				global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// `DoNotTransfer` is used here too, so wrapping the enum argument does not release
				// the caller's reference.
				global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.TextAlignment horizontalAlignment = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.TextAlignment> (native_horizontalAlignment, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.HorizontalAlignment (horizontalAlignment));
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging.view']/class[@name='EvdemexTextViewStyle$Builder']/method[@name='horizontalAlignment' and count(parameter)=1 and parameter[1][@type='com.evdemex.sdk.messaging.view.EvdemexTextViewStyle.TextAlignment']]"
			[Register ("horizontalAlignment", "(Lcom/evdemex/sdk/messaging/view/EvdemexTextViewStyle$TextAlignment;)Lcom/evdemex/sdk/messaging/view/EvdemexTextViewStyle$Builder;", "GetHorizontalAlignment_Lcom_belvitor_messaging_view_EvdemexTextViewStyle_TextAlignment_Handler")]
			public virtual unsafe global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.Builder HorizontalAlignment (global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.TextAlignment horizontalAlignment)
			{
				// Descriptor: one `TextAlignment` parameter, a builder result.
				const string __id = "horizontalAlignment.(Lcom/evdemex/sdk/messaging/view/EvdemexTextViewStyle$TextAlignment;)Lcom/evdemex/sdk/messaging/view/EvdemexTextViewStyle$Builder;";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null alignment becomes `IntPtr.Zero`, so Java receives null. Otherwise the
					// wrapper's own handle is passed, without making a new reference.
					__args [0] = new JniArgumentValue (horizontalAlignment == null ? IntPtr.Zero : ((global::Java.Lang.Object) horizontalAlignment).Handle);
					// The Java builder receives the alignment here; whatever it returns is wrapped
					// on the next line.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Keeps the alignment wrapper reachable until the Java call has finished, so
					// its handle, which is used in the argument slot, cannot be released by
					// collection during the call.
					GC.KeepAlive (horizontalAlignment);
				}
			}

			/// <summary>
			/// Cached delegate for `n_IsScrollable_Z`; it is filled on the first handler request.
			/// </summary>
			static Delegate cb_isScrollable_Z;
#pragma warning disable 0169
			/// <summary>
			/// Makes a managed override of `IsScrollable(bool)` callable from Java.
			/// </summary>
			static Delegate GetIsScrollable_ZHandler ()
			{
				// `_JniMarshal_PPZ_L`: env, this and a boolean in, an object reference out.
				if (cb_isScrollable_Z == null)
					cb_isScrollable_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_L) n_IsScrollable_Z);
				return cb_isScrollable_Z;
			}

			/// <summary>
			/// The boolean arrives as a plain value, so only `this` needs a lookup.
			/// </summary>
			static IntPtr n_IsScrollable_Z (IntPtr jnienv, IntPtr native__this, bool isScrollable)
			{
				global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// The managed method's builder goes back to Java as a new local reference.
				return JNIEnv.ToLocalJniHandle (__this.IsScrollable (isScrollable));
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging.view']/class[@name='EvdemexTextViewStyle$Builder']/method[@name='isScrollable' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[Register ("isScrollable", "(Z)Lcom/evdemex/sdk/messaging/view/EvdemexTextViewStyle$Builder;", "GetIsScrollable_ZHandler")]
			public virtual unsafe global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.Builder IsScrollable (bool isScrollable)
			{
				// Descriptor "(Z)L...$Builder;": one boolean parameter, a builder result.
				const string __id = "isScrollable.(Z)Lcom/evdemex/sdk/messaging/view/EvdemexTextViewStyle$Builder;";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// The bool is stored by value, so there is no reference to keep alive and the
					// `finally` stays empty.
					__args [0] = new JniArgumentValue (isScrollable);
					// Calls Java `isScrollable(boolean)` on the builder. This sets the builder's
					// value and does not touch any built style's field.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}

			/// <summary>
			/// Cached delegate for `n_TextBackgroundColor_I`; it is filled on the first handler
			/// request.
			/// </summary>
			static Delegate cb_textBackgroundColor_I;
#pragma warning disable 0169
			/// <summary>
			/// Makes a managed override of `TextBackgroundColor(int)` callable from Java.
			/// </summary>
			static Delegate GetTextBackgroundColor_IHandler ()
			{
				// `_JniMarshal_PPI_L`: env, this and an int in, an object reference out.
				if (cb_textBackgroundColor_I == null)
					cb_textBackgroundColor_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_L) n_TextBackgroundColor_I);
				return cb_textBackgroundColor_I;
			}

			/// <summary>
			/// The int colour is passed through to the managed method unchanged.
			/// </summary>
			static IntPtr n_TextBackgroundColor_I (IntPtr jnienv, IntPtr native__this, int textBackgroundColor)
			{
				global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.TextBackgroundColor (textBackgroundColor));
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging.view']/class[@name='EvdemexTextViewStyle$Builder']/method[@name='textBackgroundColor' and count(parameter)=1 and parameter[1][@type='int']]"
			[Register ("textBackgroundColor", "(I)Lcom/evdemex/sdk/messaging/view/EvdemexTextViewStyle$Builder;", "GetTextBackgroundColor_IHandler")]
			public virtual unsafe global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.Builder TextBackgroundColor (int textBackgroundColor)
			{
				// Descriptor "(I)L...$Builder;": one int parameter, a builder result.
				const string __id = "textBackgroundColor.(I)Lcom/evdemex/sdk/messaging/view/EvdemexTextViewStyle$Builder;";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// The int is copied by value; no range check is made on this side.
					__args [0] = new JniArgumentValue (textBackgroundColor);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
					// Wraps the builder Java returns, so calls can keep chaining.
					return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}

			/// <summary>
			/// Cached delegate for `n_TextForegroundColor_I`; it is filled on the first handler
			/// request.
			/// </summary>
			static Delegate cb_textForegroundColor_I;
#pragma warning disable 0169
			/// <summary>
			/// Makes a managed override of `TextForegroundColor(int)` callable from Java.
			/// </summary>
			static Delegate GetTextForegroundColor_IHandler ()
			{
				if (cb_textForegroundColor_I == null)
					cb_textForegroundColor_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_L) n_TextForegroundColor_I);
				return cb_textForegroundColor_I;
			}

			/// <summary>
			/// Mirrors the background-colour callback, with the foreground value.
			/// </summary>
			static IntPtr n_TextForegroundColor_I (IntPtr jnienv, IntPtr native__this, int textForegroundColor)
			{
				global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.TextForegroundColor (textForegroundColor));
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging.view']/class[@name='EvdemexTextViewStyle$Builder']/method[@name='textForegroundColor' and count(parameter)=1 and parameter[1][@type='int']]"
			[Register ("textForegroundColor", "(I)Lcom/evdemex/sdk/messaging/view/EvdemexTextViewStyle$Builder;", "GetTextForegroundColor_IHandler")]
			public virtual unsafe global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.Builder TextForegroundColor (int textForegroundColor)
			{
				// Descriptor "(I)L...$Builder;", the same shape as the background setter.
				const string __id = "textForegroundColor.(I)Lcom/evdemex/sdk/messaging/view/EvdemexTextViewStyle$Builder;";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// The foreground int is passed unchanged, with no check on its range.
					__args [0] = new JniArgumentValue (textForegroundColor);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}

			/// <summary>
			/// Cached delegate for the typeface setter callback; it is filled on the first handler
			/// request.
			/// </summary>
			static Delegate cb_textTypeFace_Landroid_graphics_Typeface_;
#pragma warning disable 0169
			/// <summary>
			/// Makes a managed override of `TextTypeFace(Typeface)` callable from Java.
			/// </summary>
			static Delegate GetTextTypeFace_Landroid_graphics_Typeface_Handler ()
			{
				if (cb_textTypeFace_Landroid_graphics_Typeface_ == null)
					cb_textTypeFace_Landroid_graphics_Typeface_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_TextTypeFace_Landroid_graphics_Typeface_);
				return cb_textTypeFace_Landroid_graphics_Typeface_;
			}

			/// <summary>
			/// The typeface reference is borrowed from the Java caller.
			/// </summary>
			static IntPtr n_TextTypeFace_Landroid_graphics_Typeface_ (IntPtr jnienv, IntPtr native__this, IntPtr native_textTypeFace)
			{
				global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// `DoNotTransfer` leaves ownership of the caller's `Typeface` reference with Java.
				global::Android.Graphics.Typeface textTypeFace = global::Java.Lang.Object.GetObject<global::Android.Graphics.Typeface> (native_textTypeFace, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.TextTypeFace (textTypeFace));
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging.view']/class[@name='EvdemexTextViewStyle$Builder']/method[@name='textTypeFace' and count(parameter)=1 and parameter[1][@type='android.graphics.Typeface']]"
			[Register ("textTypeFace", "(Landroid/graphics/Typeface;)Lcom/evdemex/sdk/messaging/view/EvdemexTextViewStyle$Builder;", "GetTextTypeFace_Landroid_graphics_Typeface_Handler")]
			public virtual unsafe global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.Builder TextTypeFace (global::Android.Graphics.Typeface textTypeFace)
			{
				// Descriptor: one `android.graphics.Typeface` parameter, a builder result.
				const string __id = "textTypeFace.(Landroid/graphics/Typeface;)Lcom/evdemex/sdk/messaging/view/EvdemexTextViewStyle$Builder;";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null typeface is sent as `IntPtr.Zero`, so Java receives null.
					__args [0] = new JniArgumentValue (textTypeFace == null ? IntPtr.Zero : ((global::Java.Lang.Object) textTypeFace).Handle);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Keeps the `Typeface` wrapper, whose handle is in the argument slot, alive
					// for the whole Java call.
					GC.KeepAlive (textTypeFace);
				}
			}

		}

		// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk.messaging.view']/class[@name='EvdemexTextViewStyle$TextAlignment']"
		[global::Android.Runtime.Register ("com/evdemex/sdk/messaging/view/EvdemexTextViewStyle$TextAlignment", DoNotGenerateAcw=true)]
		public sealed class TextAlignment : global::Java.Lang.Enum {

			/// <summary>
			/// The enum's own table, looked up by the "$TextAlignment" Java class name. It resolves
			/// the constants and static methods below.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/messaging/view/EvdemexTextViewStyle$TextAlignment", typeof (global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.TextAlignment));
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				// Lets the `Java.Lang.Enum` base resolve members against this enum's Java class.
				get { return _members; }
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk.messaging.view']/class[@name='EvdemexTextViewStyle$TextAlignment']/field[@name='Center']"
			[Register ("Center")]
			public static global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.TextAlignment Center {
				// Each read fetches the static field again through JNI and wraps it. A Java enum
				// constant is a single object, so every read refers to the same Java instance.
				get {
					const string __id = "Center.Lcom/evdemex/sdk/messaging/view/EvdemexTextViewStyle$TextAlignment;";
					var __v = _members.StaticFields.GetObjectValue (__id);
					// The wrapper takes over the local reference from the static field read.
					return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.TextAlignment> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk.messaging.view']/class[@name='EvdemexTextViewStyle$TextAlignment']/field[@name='Left']"
			[Register ("Left")]
			public static global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.TextAlignment Left {
				// Same lookup as `Center`, for the `Left` constant.
				get {
					const string __id = "Left.Lcom/evdemex/sdk/messaging/view/EvdemexTextViewStyle$TextAlignment;";
					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.TextAlignment> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk.messaging.view']/class[@name='EvdemexTextViewStyle$TextAlignment']/field[@name='Right']"
			[Register ("Right")]
			public static global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.TextAlignment Right {
				// Same lookup as `Center`, for the `Right` constant.
				get {
					const string __id = "Right.Lcom/evdemex/sdk/messaging/view/EvdemexTextViewStyle$TextAlignment;";
					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.TextAlignment> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// Handle of the enum's Java class, for code in the same assembly.
			/// </summary>
			internal static IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override IntPtr ThresholdClass {
				// Enum's Java class handle, reported to the base class.
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override global::System.Type ThresholdType {
				// Enum's managed type, reported to the base class.
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Internal, so C# callers cannot make new constants. Values only come from wrapping
			/// references that Java returns.
			/// </summary>
			internal TextAlignment (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging.view']/class[@name='EvdemexTextViewStyle$TextAlignment']/method[@name='parse' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("parse", "(Ljava/lang/String;)Lcom/evdemex/sdk/messaging/view/EvdemexTextViewStyle$TextAlignment;", "")]
			public static unsafe global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.TextAlignment Parse (string alignment)
			{
				// Makes a Java string for the argument. It is a local reference, so it is deleted
				// in the `finally`, even when `parse` throws.
				IntPtr native_alignment = JNIEnv.NewString (alignment);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_alignment);
					// A static call to Java `parse`. Which strings it accepts is decided on the
					// Java side.
					var __rm = _members.StaticMethods.InvokeObjectMethod ("parse.(Ljava/lang/String;)Lcom/evdemex/sdk/messaging/view/EvdemexTextViewStyle$TextAlignment;", __args);
					// The wrapper takes ownership of the returned enum reference.
					return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.TextAlignment> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					JNIEnv.DeleteLocalRef (native_alignment);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging.view']/class[@name='EvdemexTextViewStyle$TextAlignment']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("valueOf", "(Ljava/lang/String;)Lcom/evdemex/sdk/messaging/view/EvdemexTextViewStyle$TextAlignment;", "")]
			public static unsafe global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.TextAlignment ValueOf (string name)
			{
				// Calls the Java enum's `valueOf`, which needs an exact constant name. For
				// example, "Left" gives the `Left` constant, while "left" fails with a Java
				// exception that surfaces in C#.
				IntPtr native_name = JNIEnv.NewString (name);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_name);
					var __rm = _members.StaticMethods.InvokeObjectMethod ("valueOf.(Ljava/lang/String;)Lcom/evdemex/sdk/messaging/view/EvdemexTextViewStyle$TextAlignment;", __args);
					return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.TextAlignment> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// The temporary Java string is deleted in every case, so repeated lookups do
					// not use up local references.
					JNIEnv.DeleteLocalRef (native_name);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging.view']/class[@name='EvdemexTextViewStyle$TextAlignment']/method[@name='values' and count(parameter)=0]"
			[Register ("values", "()[Lcom/evdemex/sdk/messaging/view/EvdemexTextViewStyle$TextAlignment;", "")]
			public static unsafe global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.TextAlignment[] Values ()
			{
				// Java `values()` returns a fresh array of all constants in their declaration
				// order.
				const string __id = "values.()[Lcom/evdemex/sdk/messaging/view/EvdemexTextViewStyle$TextAlignment;";
				try {
					var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
					// `GetArray` builds a managed array of wrappers. `TransferLocalRef` then
					// releases the Java array reference, so each call returns a separate C# array
					// that callers may change freely.
					return (global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.TextAlignment[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.TextAlignment));
				} finally {
				}
			}

		}

	}
}
