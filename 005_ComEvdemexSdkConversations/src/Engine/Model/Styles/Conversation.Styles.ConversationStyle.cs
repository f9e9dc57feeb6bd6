/*
 * Wraps a Java style object for C#. Each property forwards to the matching Java getter or setter
 * through JNI. Each Java-visible method also has a static n_ entry point and a lazily built,
 * cached delegate, so Java can call into a managed subclass that overrides the member. The three
 * constructors create the Java object and bind its handle to this peer before any member is used.
 * Managed wrappers cross the boundary as JNI handles, and returned local references are handed to
 * the runtime to wrap and release. Two nested enum wrappers read their constants from Java static
 * fields.
 */
namespace Com.Evdemex.Sdk.Conversations.Engine.Model.Styles {
	using System;
	using System.ComponentModel;
	using System.Diagnostics;
	using Android.Runtime;
	using Java.Interop;

	/// <summary>
	/// Maps this class to the named Java class. DoNotGenerateAcw tells the build not to emit a Java
	/// callable wrapper, because the Java class already exists. ISerializable only adds the Java
	/// marker interface; this class adds no serialization logic of its own.
	/// </summary>
	[Register ("com/evdemex/sdk/conversations/engine/model/styles/ConversationStyle", DoNotGenerateAcw = true)]
	public class ConversationStyle : Java.Lang.Object, Java.IO.ISerializable
	{
		/// <summary>
		/// Register ties this constant to the Java static field of that name. Because it is a C#
		/// const, its literal is copied into each caller at compile time, so it changes only when
		/// this line changes and callers are rebuilt.
		/// </summary>
		[Register ("DEFAULT_LB_COLOR")]
		public const string DefaultLbColor = "#B3000000";
		[Register ("TYPE_SOLID")]
		public const string TypeSolid = "solid";

		/// <summary>
		/// Each cb_ field caches the delegate built by its Get...Handler method, and null means it
		/// has not been built yet. The runtime asks for these delegates when it registers native
		/// methods for a managed subclass that overrides the member. Once built, a delegate is
		/// reused for every later registration.
		/// </summary>
		static Delegate cb_getAlignment;
		static Delegate cb_getBg;
		static Delegate cb_getBgColorInt;
		static Delegate cb_getBorderRadius;
		static Delegate cb_getFg;
		/// <summary>
		/// Holds the delegate for the Fg setter callback. Its long name is what
		/// GetSetFg_..._Handler reads and writes, so renaming it means renaming every use below.
		/// </summary>
		static Delegate cb_setFg_Lcom_belvitor_conversations_engine_model_styles_ConversationColorStyle_;
		static Delegate cb_getFontDigest;
		static Delegate cb_getFontFamily;
		static Delegate cb_getFontFile;
		static Delegate cb_getFontNativeStyle;
		static Delegate cb_getFontPostscriptName;
		static Delegate cb_isOutlineStyle;
		static Delegate cb_isSolidStyle;
		static Delegate cb_isSystemFont;
		static Delegate cb_getLb;
		static Delegate cb_getTextColorInt;
		static Delegate cb_getTextSize;
		static Delegate cb_setTextSize_I;
		static Delegate cb_getTypeface;
		static Delegate cb_setTypeface_Landroid_graphics_Typeface_;

		/// <summary>
		/// Shared lookup for the Java class and its member IDs, keyed by "name.signature" strings.
		/// Every Java call in this class goes through it. A key that does not match the Java member
		/// exactly fails when first called, not at compile time.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/conversations/engine/model/styles/ConversationStyle", typeof (ConversationStyle));

		/// <summary>
		/// Raw JNI handle of the Java class, resolved through _members on first use.
		/// </summary>
		internal static IntPtr class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		[EditorBrowsable (EditorBrowsableState.Never)]
		public override JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		[EditorBrowsable (EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		[EditorBrowsable (EditorBrowsableState.Never)]
		protected override Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Used by the runtime to wrap a Java object that already exists. transfer says whether
		/// this peer takes ownership of javaReference or only borrows it.
		/// </summary>
		protected ConversationStyle (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Binds to the Java no-argument constructor. The base call starts with no handle, so this
		/// body creates the Java object itself.
		/// </summary>
		[Register (".ctor", "()V", "")]
		public unsafe ConversationStyle () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			const string signature = "()V";

			// A non-zero handle means a Java object already stands behind this peer, for example
			// when Java constructed it and the runtime is now building the managed side. Creating
			// a second Java object here would orphan the first.
			if (Handle != IntPtr.Zero)
				return;

			// StartCreateInstance uses GetType(), so a managed subclass gets its own Java type.
			// SetHandle must run before FinishCreateInstance: the Java constructor may call
			// overridden members back through the n_ entry points, and they need this peer's
			// handle to find it. TransferLocalRef lets the peer take over the local reference and
			// release it.
			JniObjectReference reference = _members.InstanceMethods.StartCreateInstance (signature, GetType (), null);
			SetHandle (reference.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance (signature, this, null);
		}

		/// <summary>
		/// The Register signature lists the Java parameter types in the order the args array below
		/// must follow: int, String, then three ConversationColorStyle objects.
		/// </summary>
		[Register (".ctor", "(ILjava/lang/String;Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationColorStyle;Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationColorStyle;Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationColorStyle;)V", "")]
		public unsafe ConversationStyle (int border_radius, string type, ConversationColorStyle bg, ConversationColorStyle fg, ConversationColorStyle lb) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			const string signature = "(ILjava/lang/String;Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationColorStyle;Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationColorStyle;Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationColorStyle;)V";

			if (Handle != IntPtr.Zero)
				return;

			// Creates a Java string that lives only as a local reference. It is released in the
			// finally block whether or not the constructor call throws.
			IntPtr nativeType = JNIEnv.NewString (type);
			try {
				// Allocates five argument slots on the stack, one per Java parameter. Slot i must
				// match parameter i of the signature.
				JniArgumentValue* args = stackalloc JniArgumentValue [5];
				args [0] = new JniArgumentValue (border_radius);
				args [1] = new JniArgumentValue (nativeType);
				// A null wrapper is passed as a zero handle, which Java receives as null. The same
				// rule applies to the fg and lb arguments below.
				args [2] = new JniArgumentValue (bg == null ? IntPtr.Zero : bg.Handle);
				args [3] = new JniArgumentValue (fg == null ? IntPtr.Zero : fg.Handle);
				args [4] = new JniArgumentValue (lb == null ? IntPtr.Zero : lb.Handle);
				JniObjectReference reference = _members.InstanceMethods.StartCreateInstance (signature, GetType (), args);
				SetHandle (reference.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance (signature, this, args);
			} finally {
				// Frees the temporary string reference. This is safe because the Java constructor
				// has returned by this point and holds its own reference if it kept the value.
				JNIEnv.DeleteLocalRef (nativeType);
				// Keeps the wrapper objects reachable until the JNI call has finished. Otherwise
				// the garbage collector could collect a wrapper whose handle is still in use.
				GC.KeepAlive (bg);
				GC.KeepAlive (fg);
				GC.KeepAlive (lb);
			}
		}

		/// <summary>
		/// The full constructor takes eleven Java arguments: the same first five as above, then
		/// three strings, an int, and two nested enum values.
		/// </summary>
		[Register (".ctor", "(ILjava/lang/String;Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationColorStyle;Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationColorStyle;Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationColorStyle;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;ILcom/evdemex/sdk/conversations/engine/model/styles/ConversationStyle$ALIGNMENT;Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationStyle$FONT_NATIVE_STYLE;)V", "")]
		public unsafe ConversationStyle (int border_radius, string type, ConversationColorStyle bg, ConversationColorStyle fg, ConversationColorStyle lb, string font_file, string font_digest, string font_family, int text_size, ConversationStyle.ALIGNMENT alignment, ConversationStyle.FONT_NATIVE_STYLE font_native_style) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			const string signature = "(ILjava/lang/String;Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationColorStyle;Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationColorStyle;Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationColorStyle;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;ILcom/evdemex/sdk/conversations/engine/model/styles/ConversationStyle$ALIGNMENT;Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationStyle$FONT_NATIVE_STYLE;)V";

			if (Handle != IntPtr.Zero)
				return;

			// Each of the four strings gets its own local reference, and all four are deleted
			// together in the finally block. A null argument becomes a Java null.
			IntPtr nativeType = JNIEnv.NewString (type);
			IntPtr nativeFontFile = JNIEnv.NewString (font_file);
			IntPtr nativeFontDigest = JNIEnv.NewString (font_digest);
			IntPtr nativeFontFamily = JNIEnv.NewString (font_family);
			try {
				// Slot layout: 0 border_radius, 1 type, 2–4 bg, fg and lb, 5–7 font_file,
				// font_digest and font_family, 8 text_size, 9 alignment, 10 font_native_style.
				// Moving a slot without changing the signature string sends values to the wrong
				// Java parameters.
				JniArgumentValue* args = stackalloc JniArgumentValue [11];
				args [0] = new JniArgumentValue (border_radius);
				args [1] = new JniArgumentValue (nativeType);
				args [2] = new JniArgumentValue (bg == null ? IntPtr.Zero : bg.Handle);
				args [3] = new JniArgumentValue (fg == null ? IntPtr.Zero : fg.Handle);
				args [4] = new JniArgumentValue (lb == null ? IntPtr.Zero : lb.Handle);
				args [5] = new JniArgumentValue (nativeFontFile);
				args [6] = new JniArgumentValue (nativeFontDigest);
				args [7] = new JniArgumentValue (nativeFontFamily);
				args [8] = new JniArgumentValue (text_size);
				// Enum wrappers are Java objects too, so they pass by handle, and a null enum
				// becomes a Java null.
				args [9] = new JniArgumentValue (alignment == null ? IntPtr.Zero : alignment.Handle);
				args [10] = new JniArgumentValue (font_native_style == null ? IntPtr.Zero : font_native_style.Handle);
				JniObjectReference reference = _members.InstanceMethods.StartCreateInstance (signature, GetType (), args);
				SetHandle (reference.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance (signature, this, args);
			} finally {
				// Only the four strings created in this method are deleted. The handles of the
				// wrapper arguments belong to their wrappers and are only kept alive.
				JNIEnv.DeleteLocalRef (nativeType);
				JNIEnv.DeleteLocalRef (nativeFontFile);
				JNIEnv.DeleteLocalRef (nativeFontDigest);
				JNIEnv.DeleteLocalRef (nativeFontFamily);
				GC.KeepAlive (bg);
				GC.KeepAlive (fg);
				GC.KeepAlive (lb);
				GC.KeepAlive (alignment);
				GC.KeepAlive (font_native_style);
			}
		}

		/// <summary>
		/// Builds the getAlignment callback delegate on first request and returns the cached one
		/// afterwards. The Register attribute on the Alignment getter names this method.
		/// </summary>
		static Delegate GetGetAlignmentHandler ()
		{
			if (cb_getAlignment == null)
				cb_getAlignment = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_L (n_GetAlignment));
			return cb_getAlignment;
		}

		/// <summary>
		/// Entry point Java calls when a managed subclass overrides Alignment. DoNotTransfer is
		/// used because native__this belongs to the Java caller's frame and must not be released
		/// here.
		/// </summary>
		static IntPtr n_GetAlignment (IntPtr jnienv, IntPtr native__this)
		{
			var self = Java.Lang.Object.GetObject<ConversationStyle> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Converts the managed result into a fresh local JNI reference for Java to own.
			// Reading self.Alignment dispatches virtually, so a subclass override is what answers.
			return JNIEnv.ToLocalJniHandle (self.Alignment);
		}

		public virtual unsafe ConversationStyle.ALIGNMENT Alignment {
			[Register ("getAlignment", "()Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationStyle$ALIGNMENT;", "GetGetAlignmentHandler")]
			get {
				// Calls the Java getter through _members. A managed subclass that overrides this
				// property and calls base still reaches the Java code and does not loop back into
				// its own override.
				var result = _members.InstanceMethods.InvokeVirtualObjectMethod ("getAlignment.()Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationStyle$ALIGNMENT;", this, null);
				// TransferLocalRef hands the returned reference to the wrapper lookup, which
				// releases it. A Java null becomes a C# null.
				return Java.Lang.Object.GetObject<ConversationStyle.ALIGNMENT> (result.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Same lazy-delegate pattern as GetGetAlignmentHandler, for getBg.
		/// </summary>
		static Delegate GetGetBgHandler ()
		{
			if (cb_getBg == null)
				cb_getBg = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_L (n_GetBg));
			return cb_getBg;
		}

		/// <summary>
		/// Returns the override's Bg value to Java as a new local reference.
		/// </summary>
		static IntPtr n_GetBg (IntPtr jnienv, IntPtr native__this)
		{
			var self = Java.Lang.Object.GetObject<ConversationStyle> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (self.Bg);
		}

		/// <summary>
		/// Read-only here: only getBg is bound. The object comes back wrapped as a
		/// ConversationColorStyle.
		/// </summary>
		public virtual unsafe ConversationColorStyle Bg {
			[Register ("getBg", "()Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationColorStyle;", "GetGetBgHandler")]
			get {
				var result = _members.InstanceMethods.InvokeVirtualObjectMethod ("getBg.()Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationColorStyle;", this, null);
				return Java.Lang.Object.GetObject<ConversationColorStyle> (result.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Delegate builder for getBgColorInt. It uses the int-returning marshal shape, so no
		/// handle conversion is needed.
		/// </summary>
		static Delegate GetGetBgColorIntHandler ()
		{
			if (cb_getBgColorInt == null)
				cb_getBgColorInt = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_I (n_GetBgColorInt));
			return cb_getBgColorInt;
		}

		/// <summary>
		/// Primitive int results go straight back to Java without any reference handling.
		/// </summary>
		static int n_GetBgColorInt (IntPtr jnienv, IntPtr native__this)
		{
			var self = Java.Lang.Object.GetObject<ConversationStyle> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return self.BgColorInt;
		}

		/// <summary>
		/// Returns whatever int the Java getBgColorInt computes. Its encoding is defined on the
		/// Java side.
		/// </summary>
		public virtual unsafe int BgColorInt {
			[Register ("getBgColorInt", "()I", "GetGetBgColorIntHandler")]
			get {
				return _members.InstanceMethods.InvokeVirtualInt32Method ("getBgColorInt.()I", this, null);
			}
		}

		/// <summary>
		/// Lazily builds and caches the getBorderRadius callback delegate.
		/// </summary>
		static Delegate GetGetBorderRadiusHandler ()
		{
			if (cb_getBorderRadius == null)
				cb_getBorderRadius = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_I (n_GetBorderRadius));
			return cb_getBorderRadius;
		}

		static int n_GetBorderRadius (IntPtr jnienv, IntPtr native__this)
		{
			var self = Java.Lang.Object.GetObject<ConversationStyle> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return self.BorderRadius;
		}

		/// <summary>
		/// Returns the Java getBorderRadius value. The constructors pass border_radius in as
		/// argument slot 0.
		/// </summary>
		public virtual unsafe int BorderRadius {
			[Register ("getBorderRadius", "()I", "GetGetBorderRadiusHandler")]
			get {
				return _members.InstanceMethods.InvokeVirtualInt32Method ("getBorderRadius.()I", this, null);
			}
		}

		/// <summary>
		/// Lazily builds and caches the getFg callback delegate.
		/// </summary>
		static Delegate GetGetFgHandler ()
		{
			if (cb_getFg == null)
				cb_getFg = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_L (n_GetFg));
			return cb_getFg;
		}

		/// <summary>
		/// Returns the override's Fg value to Java as a new local reference.
		/// </summary>
		static IntPtr n_GetFg (IntPtr jnienv, IntPtr native__this)
		{
			var self = Java.Lang.Object.GetObject<ConversationStyle> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (self.Fg);
		}

		/// <summary>
		/// Builds the setFg callback delegate, whose marshal shape takes one object handle and
		/// returns void.
		/// </summary>
		static Delegate GetSetFg_Lcom_belvitor_conversations_engine_model_styles_ConversationColorStyle_Handler ()
		{
			if (cb_setFg_Lcom_belvitor_conversations_engine_model_styles_ConversationColorStyle_ == null)
				cb_setFg_Lcom_belvitor_conversations_engine_model_styles_ConversationColorStyle_ = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_V (n_SetFg_Lcom_belvitor_conversations_engine_model_styles_ConversationColorStyle_));
			return cb_setFg_Lcom_belvitor_conversations_engine_model_styles_ConversationColorStyle_;
		}

		/// <summary>
		/// Java calls this with a borrowed handle for the new value. It is wrapped with
		/// DoNotTransfer and then assigned through the virtual setter, so an override sees the
		/// call.
		/// </summary>
		static void n_SetFg_Lcom_belvitor_conversations_engine_model_styles_ConversationColorStyle_ (IntPtr jnienv, IntPtr native__this, IntPtr native_fg)
		{
			var self = Java.Lang.Object.GetObject<ConversationStyle> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var fg = Java.Lang.Object.GetObject<ConversationColorStyle> (native_fg, JniHandleOwnership.DoNotTransfer);
			self.Fg = fg;
		}

		/// <summary>
		/// Fg is one of only three members here with a setter; the others are TextSize and
		/// Typeface.
		/// </summary>
		public virtual unsafe ConversationColorStyle Fg {
			[Register ("getFg", "()Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationColorStyle;", "GetGetFgHandler")]
			get {
				var result = _members.InstanceMethods.InvokeVirtualObjectMethod ("getFg.()Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationColorStyle;", this, null);
				return Java.Lang.Object.GetObject<ConversationColorStyle> (result.Handle, JniHandleOwnership.TransferLocalRef);
			}
			[Register ("setFg", "(Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationColorStyle;)V", "GetSetFg_Lcom_belvitor_conversations_engine_model_styles_ConversationColorStyle_Handler")]
			set {
				// The try/finally exists only to run GC.KeepAlive after the Java call, keeping the
				// passed wrapper's handle valid for the whole call.
				try {
					JniArgumentValue* args = stackalloc JniArgumentValue [1];
					// Setting null passes a zero handle, so Java receives null.
					args [0] = new JniArgumentValue (value == null ? IntPtr.Zero : value.Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod ("setFg.(Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationColorStyle;)V", this, args);
				} finally {
					GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Lazily builds and caches the getFontDigest callback delegate.
		/// </summary>
		static Delegate GetGetFontDigestHandler ()
		{
			if (cb_getFontDigest == null)
				cb_getFontDigest = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_L (n_GetFontDigest));
			return cb_getFontDigest;
		}

		/// <summary>
		/// Strings go back to Java as newly created Java strings, one per call. A null string
		/// becomes a Java null.
		/// </summary>
		static IntPtr n_GetFontDigest (IntPtr jnienv, IntPtr native__this)
		{
			var self = Java.Lang.Object.GetObject<ConversationStyle> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (self.FontDigest);
		}

		/// <summary>
		/// Copies the Java string into a new managed string and releases the local reference.
		/// </summary>
		public virtual unsafe string FontDigest {
			[Register ("getFontDigest", "()Ljava/lang/String;", "GetGetFontDigestHandler")]
			get {
				var result = _members.InstanceMethods.InvokeVirtualObjectMethod ("getFontDigest.()Ljava/lang/String;", this, null);
				return JNIEnv.GetString (result.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Lazily builds and caches the getFontFamily callback delegate.
		/// </summary>
		static Delegate GetGetFontFamilyHandler ()
		{
			if (cb_getFontFamily == null)
				cb_getFontFamily = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_L (n_GetFontFamily));
			return cb_getFontFamily;
		}

		/// <summary>
		/// Returns the override's FontFamily value as a new Java string.
		/// </summary>
		static IntPtr n_GetFontFamily (IntPtr jnienv, IntPtr native__this)
		{
			var self = Java.Lang.Object.GetObject<ConversationStyle> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (self.FontFamily);
		}

		/// <summary>
		/// Each read crosses JNI and allocates a new managed string, so callers that read it
		/// repeatedly may want to cache it.
		/// </summary>
		public virtual unsafe string FontFamily {
			[Register ("getFontFamily", "()Ljava/lang/String;", "GetGetFontFamilyHandler")]
			get {
				var result = _members.InstanceMethods.InvokeVirtualObjectMethod ("getFontFamily.()Ljava/lang/String;", this, null);
				return JNIEnv.GetString (result.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Lazily builds and caches the getFontFile callback delegate.
		/// </summary>
		static Delegate GetGetFontFileHandler ()
		{
			if (cb_getFontFile == null)
				cb_getFontFile = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_L (n_GetFontFile));
			return cb_getFontFile;
		}

		static IntPtr n_GetFontFile (IntPtr jnienv, IntPtr native__this)
		{
			var self = Java.Lang.Object.GetObject<ConversationStyle> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (self.FontFile);
		}

		/// <summary>
		/// Returns the Java getFontFile result. The eleven-argument constructor supplies font_file
		/// in slot 5.
		/// </summary>
		public virtual unsafe string FontFile {
			[Register ("getFontFile", "()Ljava/lang/String;", "GetGetFontFileHandler")]
			get {
				var result = _members.InstanceMethods.InvokeVirtualObjectMethod ("getFontFile.()Ljava/lang/String;", this, null);
				return JNIEnv.GetString (result.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Lazily builds and caches the getFontNativeStyle callback delegate.
		/// </summary>
		static Delegate GetGetFontNativeStyleHandler ()
		{
			if (cb_getFontNativeStyle == null)
				cb_getFontNativeStyle = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_L (n_GetFontNativeStyle));
			return cb_getFontNativeStyle;
		}

		static IntPtr n_GetFontNativeStyle (IntPtr jnienv, IntPtr native__this)
		{
			var self = Java.Lang.Object.GetObject<ConversationStyle> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (self.FontNativeStyle);
		}

		/// <summary>
		/// Returns the Java enum constant wrapped as a FONT_NATIVE_STYLE peer, or null.
		/// </summary>
		public virtual unsafe ConversationStyle.FONT_NATIVE_STYLE FontNativeStyle {
			[Register ("getFontNativeStyle", "()Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationStyle$FONT_NATIVE_STYLE;", "GetGetFontNativeStyleHandler")]
			get {
				var result = _members.InstanceMethods.InvokeVirtualObjectMethod ("getFontNativeStyle.()Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationStyle$FONT_NATIVE_STYLE;", this, null);
				return Java.Lang.Object.GetObject<ConversationStyle.FONT_NATIVE_STYLE> (result.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Lazily builds and caches the getFontPostscriptName callback delegate.
		/// </summary>
		static Delegate GetGetFontPostscriptNameHandler ()
		{
			if (cb_getFontPostscriptName == null)
				cb_getFontPostscriptName = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_L (n_GetFontPostscriptName));
			return cb_getFontPostscriptName;
		}

		static IntPtr n_GetFontPostscriptName (IntPtr jnienv, IntPtr native__this)
		{
			var self = Java.Lang.Object.GetObject<ConversationStyle> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (self.FontPostscriptName);
		}

		/// <summary>
		/// Has no matching constructor argument; its value comes entirely from the Java getter.
		/// </summary>
		public virtual unsafe string FontPostscriptName {
			[Register ("getFontPostscriptName", "()Ljava/lang/String;", "GetGetFontPostscriptNameHandler")]
			get {
				var result = _members.InstanceMethods.InvokeVirtualObjectMethod ("getFontPostscriptName.()Ljava/lang/String;", this, null);
				return JNIEnv.GetString (result.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Lazily builds and caches the isOutlineStyle callback delegate; the marshal shape returns
		/// a JNI boolean.
		/// </summary>
		static Delegate GetIsOutlineStyleHandler ()
		{
			if (cb_isOutlineStyle == null)
				cb_isOutlineStyle = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_Z (n_IsOutlineStyle));
			return cb_isOutlineStyle;
		}

		static bool n_IsOutlineStyle (IntPtr jnienv, IntPtr native__this)
		{
			var self = Java.Lang.Object.GetObject<ConversationStyle> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return self.IsOutlineStyle;
		}

		/// <summary>
		/// IsOutlineStyle and IsSolidStyle are separate Java calls. Nothing here makes them
		/// exclusive, so check each one on its own.
		/// </summary>
		public virtual unsafe bool IsOutlineStyle {
			[Register ("isOutlineStyle", "()Z", "GetIsOutlineStyleHandler")]
			get {
				return _members.InstanceMethods.InvokeVirtualBooleanMethod ("isOutlineStyle.()Z", this, null);
			}
		}

		/// <summary>
		/// Lazily builds and caches the isSolidStyle callback delegate.
		/// </summary>
		static Delegate GetIsSolidStyleHandler ()
		{
			if (cb_isSolidStyle == null)
				cb_isSolidStyle = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_Z (n_IsSolidStyle));
			return cb_isSolidStyle;
		}

		static bool n_IsSolidStyle (IntPtr jnienv, IntPtr native__this)
		{
			var self = Java.Lang.Object.GetObject<ConversationStyle> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return self.IsSolidStyle;
		}

		public virtual unsafe bool IsSolidStyle {
			[Register ("isSolidStyle", "()Z", "GetIsSolidStyleHandler")]
			get {
				return _members.InstanceMethods.InvokeVirtualBooleanMethod ("isSolidStyle.()Z", this, null);
			}
		}

		/// <summary>
		/// Lazily builds and caches the isSystemFont callback delegate.
		/// </summary>
		static Delegate GetIsSystemFontHandler ()
		{
			if (cb_isSystemFont == null)
				cb_isSystemFont = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_Z (n_IsSystemFont));
			return cb_isSystemFont;
		}

		static bool n_IsSystemFont (IntPtr jnienv, IntPtr native__this)
		{
			var self = Java.Lang.Object.GetObject<ConversationStyle> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return self.IsSystemFont;
		}

		public virtual unsafe bool IsSystemFont {
			[Register ("isSystemFont", "()Z", "GetIsSystemFontHandler")]
			get {
				return _members.InstanceMethods.InvokeVirtualBooleanMethod ("isSystemFont.()Z", this, null);
			}
		}

		/// <summary>
		/// Lazily builds and caches the getLb callback delegate.
		/// </summary>
		static Delegate GetGetLbHandler ()
		{
			if (cb_getLb == null)
				cb_getLb = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_L (n_GetLb));
			return cb_getLb;
		}

		static IntPtr n_GetLb (IntPtr jnienv, IntPtr native__this)
		{
			var self = Java.Lang.Object.GetObject<ConversationStyle> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (self.Lb);
		}

		/// <summary>
		/// Read-only here: only getLb is bound. The object comes back wrapped as a
		/// ConversationColorStyle.
		/// </summary>
		public virtual unsafe ConversationColorStyle Lb {
			[Register ("getLb", "()Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationColorStyle;", "GetGetLbHandler")]
			get {
				var result = _members.InstanceMethods.InvokeVirtualObjectMethod ("getLb.()Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationColorStyle;", this, null);
				return Java.Lang.Object.GetObject<ConversationColorStyle> (result.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Lazily builds and caches the getTextColorInt callback delegate.
		/// </summary>
		static Delegate GetGetTextColorIntHandler ()
		{
			if (cb_getTextColorInt == null)
				cb_getTextColorInt = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_I (n_GetTextColorInt));
			return cb_getTextColorInt;
		}

		static int n_GetTextColorInt (IntPtr jnienv, IntPtr native__this)
		{
			var self = Java.Lang.Object.GetObject<ConversationStyle> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return self.TextColorInt;
		}

		public virtual unsafe int TextColorInt {
			[Register ("getTextColorInt", "()I", "GetGetTextColorIntHandler")]
			get {
				return _members.InstanceMethods.InvokeVirtualInt32Method ("getTextColorInt.()I", this, null);
			}
		}

		/// <summary>
		/// Lazily builds and caches the getTextSize callback delegate.
		/// </summary>
		static Delegate GetGetTextSizeHandler ()
		{
			if (cb_getTextSize == null)
				cb_getTextSize = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_I (n_GetTextSize));
			return cb_getTextSize;
		}

		static int n_GetTextSize (IntPtr jnienv, IntPtr native__this)
		{
			var self = Java.Lang.Object.GetObject<ConversationStyle> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return self.TextSize;
		}

		/// <summary>
		/// Builds the setTextSize callback delegate, whose marshal shape takes one int and returns
		/// void.
		/// </summary>
		static Delegate GetSetTextSize_IHandler ()
		{
			if (cb_setTextSize_I == null)
				cb_setTextSize_I = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPI_V (n_SetTextSize_I));
			return cb_setTextSize_I;
		}

		/// <summary>
		/// Java passes the int directly, so no wrapping is needed before calling the virtual
		/// setter.
		/// </summary>
		static void n_SetTextSize_I (IntPtr jnienv, IntPtr native__this, int text_size)
		{
			var self = Java.Lang.Object.GetObject<ConversationStyle> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			self.TextSize = text_size;
		}

		public virtual unsafe int TextSize {
			[Register ("getTextSize", "()I", "GetGetTextSizeHandler")]
			get {
				return _members.InstanceMethods.InvokeVirtualInt32Method ("getTextSize.()I", this, null);
			}
			[Register ("setTextSize", "(I)V", "GetSetTextSize_IHandler")]
			set {
				// An int argument holds no managed reference, so unlike the object setters there
				// is nothing to keep alive and no try/finally.
				JniArgumentValue* args = stackalloc JniArgumentValue [1];
				args [0] = new JniArgumentValue (value);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("setTextSize.(I)V", this, args);
			}
		}

		/// <summary>
		/// Lazily builds and caches the getTypeface callback delegate.
		/// </summary>
		static Delegate GetGetTypefaceHandler ()
		{
			if (cb_getTypeface == null)
				cb_getTypeface = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_L (n_GetTypeface));
			return cb_getTypeface;
		}

		static IntPtr n_GetTypeface (IntPtr jnienv, IntPtr native__this)
		{
			var self = Java.Lang.Object.GetObject<ConversationStyle> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (self.Typeface);
		}

		static Delegate GetSetTypeface_Landroid_graphics_Typeface_Handler ()
		{
			if (cb_setTypeface_Landroid_graphics_Typeface_ == null)
				cb_setTypeface_Landroid_graphics_Typeface_ = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_V (n_SetTypeface_Landroid_graphics_Typeface_));
			return cb_setTypeface_Landroid_graphics_Typeface_;
		}

		/// <summary>
		/// Wraps the borrowed Android Typeface handle without taking ownership, then assigns it
		/// through the virtual setter.
		/// </summary>
		static void n_SetTypeface_Landroid_graphics_Typeface_ (IntPtr jnienv, IntPtr native__this, IntPtr native_typeface)
		{
			var self = Java.Lang.Object.GetObject<ConversationStyle> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var typeface = Java.Lang.Object.GetObject<Android.Graphics.Typeface> (native_typeface, JniHandleOwnership.DoNotTransfer);
			self.Typeface = typeface;
		}

		/// <summary>
		/// Typeface has no constructor argument. It can only be read from or written to the Java
		/// object after construction.
		/// </summary>
		public virtual unsafe Android.Graphics.Typeface Typeface {
			[Register ("getTypeface", "()Landroid/graphics/Typeface;", "GetGetTypefaceHandler")]
			get {
				var result = _members.InstanceMethods.InvokeVirtualObjectMethod ("getTypeface.()Landroid/graphics/Typeface;", this, null);
				return Java.Lang.Object.GetObject<Android.Graphics.Typeface> (result.Handle, JniHandleOwnership.TransferLocalRef);
			}
			[Register ("setTypeface", "(Landroid/graphics/Typeface;)V", "GetSetTypeface_Landroid_graphics_Typeface_Handler")]
			set {
				try {
					JniArgumentValue* args = stackalloc JniArgumentValue [1];
					args [0] = new JniArgumentValue (value == null ? IntPtr.Zero : value.Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod ("setTypeface.(Landroid/graphics/Typeface;)V", this, args);
				} finally {
					GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Wraps a Java enum nested in the style class. Its four constants are exposed as static
		/// properties, and ValueOf and Values forward to the Java enum methods.
		/// </summary>
		[Register ("com/evdemex/sdk/conversations/engine/model/styles/ConversationStyle$ALIGNMENT", DoNotGenerateAcw = true)]
		public sealed class ALIGNMENT : Java.Lang.Enum
		{
			/// <summary>
			/// This enum has its own member table, separate from the outer class's _members.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/conversations/engine/model/styles/ConversationStyle$ALIGNMENT", typeof (ALIGNMENT));

			[Register ("CENTER")]
			public static ALIGNMENT Center {
				// Each read fetches the Java static field again and wraps the returned reference.
				// Compare constants with Equals rather than relying on reference identity, which
				// nothing here guarantees.
				get {
					var result = _members.StaticFields.GetObjectValue ("CENTER.Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationStyle$ALIGNMENT;");
					return Java.Lang.Object.GetObject<ALIGNMENT> (result.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			[Register ("JUSTIFIED")]
			public static ALIGNMENT Justified {
				get {
					var result = _members.StaticFields.GetObjectValue ("JUSTIFIED.Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationStyle$ALIGNMENT;");
					return Java.Lang.Object.GetObject<ALIGNMENT> (result.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			[Register ("LEFT")]
			public static ALIGNMENT Left {
				get {
					var result = _members.StaticFields.GetObjectValue ("LEFT.Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationStyle$ALIGNMENT;");
					return Java.Lang.Object.GetObject<ALIGNMENT> (result.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			[Register ("RIGHT")]
			public static ALIGNMENT Right {
				get {
					var result = _members.StaticFields.GetObjectValue ("RIGHT.Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationStyle$ALIGNMENT;");
					return Java.Lang.Object.GetObject<ALIGNMENT> (result.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			internal static IntPtr class_ref {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			[DebuggerBrowsable (DebuggerBrowsableState.Never)]
			[EditorBrowsable (EditorBrowsableState.Never)]
			public override JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			[DebuggerBrowsable (DebuggerBrowsableState.Never)]
			[EditorBrowsable (EditorBrowsableState.Never)]
			protected override IntPtr ThresholdClass {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			[DebuggerBrowsable (DebuggerBrowsableState.Never)]
			[EditorBrowsable (EditorBrowsableState.Never)]
			protected override Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Internal: only the runtime creates these peers, when wrapping Java enum constants.
			/// </summary>
			internal ALIGNMENT (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			/// <summary>
			/// Passes the name to Java valueOf. The name must match a Java constant name exactly;
			/// otherwise the Java method throws and the call fails with an exception here.
			/// </summary>
			[Register ("valueOf", "(Ljava/lang/String;)Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationStyle$ALIGNMENT;", "")]
			public static unsafe ALIGNMENT ValueOf (string name)
			{
				IntPtr nativeName = JNIEnv.NewString (name);
				try {
					JniArgumentValue* args = stackalloc JniArgumentValue [1];
					args [0] = new JniArgumentValue (nativeName);
					var result = _members.StaticMethods.InvokeObjectMethod ("valueOf.(Ljava/lang/String;)Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationStyle$ALIGNMENT;", args);
					return Java.Lang.Object.GetObject<ALIGNMENT> (result.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// The temporary Java string is freed even when valueOf throws.
					JNIEnv.DeleteLocalRef (nativeName);
				}
			}

			/// <summary>
			/// Returns a new managed array on each call, converted from the Java array that
			/// values() returns; the Java array reference is then released.
			/// </summary>
			[Register ("values", "()[Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationStyle$ALIGNMENT;", "")]
			public static unsafe ALIGNMENT[] Values ()
			{
				var result = _members.StaticMethods.InvokeObjectMethod ("values.()[Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationStyle$ALIGNMENT;", null);
				return (ALIGNMENT[]) JNIEnv.GetArray (result.Handle, JniHandleOwnership.TransferLocalRef, typeof (ALIGNMENT));
			}
		}

		/// <summary>
		/// Second nested Java enum wrapper, built the same way as ALIGNMENT, with four constants
		/// read from Java static fields.
		/// </summary>
		[Register ("com/evdemex/sdk/conversations/engine/model/styles/ConversationStyle$FONT_NATIVE_STYLE", DoNotGenerateAcw = true)]
		public sealed class FONT_NATIVE_STYLE : Java.Lang.Enum
		{
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/conversations/engine/model/styles/ConversationStyle$FONT_NATIVE_STYLE", typeof (FONT_NATIVE_STYLE));

			[Register ("BOLD")]
			public static FONT_NATIVE_STYLE Bold {
				// Like the ALIGNMENT constants, every read goes through JNI to the static field
				// and wraps the result.
				get {
					var result = _members.StaticFields.GetObjectValue ("BOLD.Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationStyle$FONT_NATIVE_STYLE;");
					return Java.Lang.Object.GetObject<FONT_NATIVE_STYLE> (result.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			[Register ("BOLDITALIC")]
			public static FONT_NATIVE_STYLE Bolditalic {
				get {
					var result = _members.StaticFields.GetObjectValue ("BOLDITALIC.Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationStyle$FONT_NATIVE_STYLE;");
					return Java.Lang.Object.GetObject<FONT_NATIVE_STYLE> (result.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			[Register ("ITALIC")]
			public static FONT_NATIVE_STYLE Italic {
				get {
					var result = _members.StaticFields.GetObjectValue ("ITALIC.Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationStyle$FONT_NATIVE_STYLE;");
					return Java.Lang.Object.GetObject<FONT_NATIVE_STYLE> (result.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			[Register ("NORMAL")]
			public static FONT_NATIVE_STYLE Normal {
				get {
					var result = _members.StaticFields.GetObjectValue ("NORMAL.Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationStyle$FONT_NATIVE_STYLE;");
					return Java.Lang.Object.GetObject<FONT_NATIVE_STYLE> (result.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			internal static IntPtr class_ref {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			[DebuggerBrowsable (DebuggerBrowsableState.Never)]
			[EditorBrowsable (EditorBrowsableState.Never)]
			public override JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			[DebuggerBrowsable (DebuggerBrowsableState.Never)]
			[EditorBrowsable (EditorBrowsableState.Never)]
			protected override IntPtr ThresholdClass {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			[DebuggerBrowsable (DebuggerBrowsableState.Never)]
			[EditorBrowsable (EditorBrowsableState.Never)]
			protected override Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Internal constructor for the runtime's wrapping of existing Java constants.
			/// </summary>
			internal FONT_NATIVE_STYLE (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			/// <summary>
			/// Forwards the exact constant name to Java valueOf; an unknown name makes that call
			/// throw.
			/// </summary>
			[Register ("valueOf", "(Ljava/lang/String;)Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationStyle$FONT_NATIVE_STYLE;", "")]
			public static unsafe FONT_NATIVE_STYLE ValueOf (string name)
			{
				IntPtr nativeName = JNIEnv.NewString (name);
				try {
					JniArgumentValue* args = stackalloc JniArgumentValue [1];
					args [0] = new JniArgumentValue (nativeName);
					var result = _members.StaticMethods.InvokeObjectMethod ("valueOf.(Ljava/lang/String;)Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationStyle$FONT_NATIVE_STYLE;", args);
					return Java.Lang.Object.GetObject<FONT_NATIVE_STYLE> (result.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					JNIEnv.DeleteLocalRef (nativeName);
				}
			}

			[Register ("values", "()[Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationStyle$FONT_NATIVE_STYLE;", "")]
			public static unsafe FONT_NATIVE_STYLE[] Values ()
			{
				// Builds a fresh managed array from the Java values() result on every call.
				var result = _members.StaticMethods.InvokeObjectMethod ("values.()[Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationStyle$FONT_NATIVE_STYLE;", null);
				return (FONT_NATIVE_STYLE[]) JNIEnv.GetArray (result.Handle, JniHandleOwnership.TransferLocalRef, typeof (FONT_NATIVE_STYLE));
			}
		}
	}
}
