/*
 * Exposes a Java image object, built from a JSONObject, to C# by forwarding each property and
 * method over JNI to the Java method named in its Register attribute. Calls from C# pack their
 * arguments into a stack-allocated JniArgumentValue array. They resolve the Java method through
 * the shared static _members table by a "name.signature" key, and they turn any returned local
 * reference into a managed string or wrapper. The reverse path runs through each cb_ field, its
 * Get…Handler method and its static n_ method. When Java calls a method that a C# subclass
 * overrides, the n_ method finds the managed peer for the Java "this" and calls the C# member,
 * converting strings and objects at the boundary. The only shared state is _members and the lazily
 * created delegates. A new instance must go through the public constructor, or be wrapped from an
 * existing reference, before any member is used.
 */
using System;
using System.Text;
using Android.Runtime;

namespace Com.Evdemex.Sdk.Messaging {
	/// <summary>
	/// Ties this managed type to the named Java class for method lookup and peer creation.
	/// DoNotGenerateAcw means no Java-side wrapper class is produced for this type, because the
	/// Java class already exists.
	/// </summary>
	[global::Android.Runtime.Register ("com/evdemex/sdk/messaging/EvdemexImage", DoNotGenerateAcw=true)]
	public class EvdemexImage : global::Java.Lang.Object {
		/// <summary>
		/// Caches the JNI class reference and the method IDs for this class. Every member below
		/// looks up its Java method here by a "name.signature" string. If that string or the class
		/// path does not match the Java class exactly, the lookup fails at call time rather than at
		/// build time.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/messaging/EvdemexImage", typeof (EvdemexImage));

		/// <summary>
		/// Gives the raw JNI class handle from the shared table. It is the same value that
		/// ThresholdClass returns.
		/// </summary>
		internal static IntPtr class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// Hands the base Java.Lang.Object helpers this class's member table, so inherited
		/// invocation code resolves methods against this Java class.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Reports this binding's Java class to the base object machinery. Together with
		/// ThresholdType, it marks where the bound Java type ends and C# subclasses begin.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// Pairs with ThresholdClass by giving the managed type that corresponds to the Java class
		/// in the shared table.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps a Java instance that already exists, for example when GetObject needs a managed
		/// peer for a handle received from Java. The transfer argument decides whether this wrapper
		/// takes ownership of javaReference or leaves it with the caller.
		/// </summary>
		protected EvdemexImage (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Creates a new Java instance from imageData. The base call with IntPtr.Zero leaves the
		/// wrapper empty until the Java constructor below has run.
		/// </summary>
		[global::Android.Runtime.Register (".ctor", "(Lorg/json/JSONObject;)V", "")]
		public unsafe EvdemexImage (global::Org.Json.JSONObject imageData) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
					// A handle is already present when the Java side created the object first and
					// is now activating this managed peer. Returning here avoids building a second
					// Java object that nothing would reference.
					if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
						return;
				
				try {
					global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
					// A null imageData is passed to Java as a null reference. How the Java
					// constructor treats null is up to it.
					__args [0] = new global::Java.Interop.JniArgumentValue ((imageData == null) ? IntPtr.Zero : ((global::Java.Lang.Object) imageData).Handle);
					// Passing this.GetType() lets a C# subclass be created as its own Java
					// counterpart rather than as the base Java class.
					global::Java.Interop.JniObjectReference __result = _members.InstanceMethods.StartCreateInstance ("(Lorg/json/JSONObject;)V", this.GetType (), __args);
					// The handle is attached before FinishCreateInstance so the wrapper is bound
					// while the Java constructor runs. TransferLocalRef means this wrapper takes
					// over the local reference and manages its lifetime from here on.
					SetHandle (__result.Handle, JniHandleOwnership.TransferLocalRef);
					// Runs the Java constructor with the single JSONObject argument on the
					// instance allocated just above.
					_members.InstanceMethods.FinishCreateInstance ("(Lorg/json/JSONObject;)V", this, __args);
				} finally {
					// Keeps the imageData wrapper, and therefore its Java reference, reachable
					// until the JNI call has finished with the raw handle taken from it.
					global::System.GC.KeepAlive (imageData);
				}
		}

		/// <summary>
		/// Caches the delegate Java uses to call a C# override of the DynamicImageUrl getter. It
		/// stays null until the handler below first runs.
		/// </summary>
		static Delegate cb_getDynamicImageUrl;
#pragma warning disable 0169
		/// <summary>
		/// This is the handler named in the getter's Register attribute. It is looked up when a C#
		/// subclass overrides the property. It is a check-then-assign with no lock, so two threads
		/// racing here may each build a delegate, and the last write is the one kept.
		/// </summary>
		static Delegate GetGetDynamicImageUrlHandler ()
		{
			if (cb_getDynamicImageUrl == null)
				cb_getDynamicImageUrl = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetDynamicImageUrl);
			return cb_getDynamicImageUrl;
		}

		/// <summary>
		/// Java-to-C# entry point: it finds the managed peer for native__this without taking
		/// ownership of that reference, reads the property, and returns a new Java string reference
		/// for the result.
		/// </summary>
		static IntPtr n_GetDynamicImageUrl (IntPtr jnienv, IntPtr native__this)
		{
			return JNIEnv.NewString (global::Java.Lang.Object.GetObject<EvdemexImage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).DynamicImageUrl);
		}
#pragma warning restore 0169

		/// <summary>
		/// This property is read-only from outside. Writing the value goes through the protected
		/// SetDynamicImageUrl method further down.
		/// </summary>
		public virtual unsafe string DynamicImageUrl {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexImage']/method[@name='getDynamicImageUrl' and count(parameter)=0]"
			[Register ("getDynamicImageUrl", "()Ljava/lang/String;", "GetGetDynamicImageUrlHandler")]
			get {
				const string __id = "getDynamicImageUrl.()Ljava/lang/String;";
				try {
					// Virtual dispatch means a Java subclass override of getDynamicImageUrl is
					// honoured. The null argument pointer stands for a method that takes no
					// parameters.
					global::Java.Interop.JniObjectReference __r = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// Converts the returned Java string to a C# string and releases the local
					// reference in the same step.
					return JNIEnv.GetString (__r.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Cached delegate for a C# override of the File getter, filled in lazily by
		/// GetGetFileHandler.
		/// </summary>
		static Delegate cb_getFile;
#pragma warning disable 0169
		static Delegate GetGetFileHandler ()
		{
			if (cb_getFile == null)
				cb_getFile = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetFile);
			return cb_getFile;
		}

		/// <summary>
		/// Entry point Java uses to reach a C# override of File. It returns the value as a fresh
		/// Java string reference.
		/// </summary>
		static IntPtr n_GetFile (IntPtr jnienv, IntPtr native__this)
		{
			return JNIEnv.NewString (global::Java.Lang.Object.GetObject<EvdemexImage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).File);
		}
#pragma warning restore 0169

		/// <summary>
		/// Read-only from outside. The value is written through the protected SetFile method.
		/// </summary>
		public virtual unsafe string File {
			[Register ("getFile", "()Ljava/lang/String;", "GetGetFileHandler")]
			get {
				const string __id = "getFile.()Ljava/lang/String;";
				try {
					// The getter works the same way as DynamicImageUrl: a virtual object call,
					// then a string conversion that frees the local reference.
					global::Java.Interop.JniObjectReference __r = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					return JNIEnv.GetString (__r.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Cached delegate for a C# override of the FontSize getter.
		/// </summary>
		static Delegate cb_getFontSize;
#pragma warning disable 0169
		static Delegate GetGetFontSizeHandler ()
		{
			if (cb_getFontSize == null)
				cb_getFontSize = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_F) n_GetFontSize);
			return cb_getFontSize;
		}

		/// <summary>
		/// A float crosses JNI as a plain value, so the peer's property is returned directly with
		/// no reference to create or free.
		/// </summary>
		static float n_GetFontSize (IntPtr jnienv, IntPtr native__this)
		{
			return global::Java.Lang.Object.GetObject<EvdemexImage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).FontSize;
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached delegate for a C# override of the FontSize setter. It is kept separate from the
		/// getter's delegate because Java registers each accessor method on its own.
		/// </summary>
		static Delegate cb_setFontSize_F;
#pragma warning disable 0169
		static Delegate GetSetFontSize_FHandler ()
		{
			if (cb_setFontSize_F == null)
				cb_setFontSize_F = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPF_V) n_SetFontSize_F);
			return cb_setFontSize_F;
		}

		static void n_SetFontSize_F (IntPtr jnienv, IntPtr native__this, float p0)
		{
			global::Java.Lang.Object.GetObject<EvdemexImage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).FontSize = p0;
		}
#pragma warning restore 0169

		/// <summary>
		/// This is the only numeric property. Both accessors pass the float by value, so unlike the
		/// object-typed members they need no KeepAlive and no reference cleanup.
		/// </summary>
		public virtual unsafe float FontSize {
			[Register ("getFontSize", "()F", "GetGetFontSizeHandler")]
			get {
				const string __id = "getFontSize.()F";
				try {
					float __rm =  _members.InstanceMethods.InvokeVirtualSingleMethod (__id, this, null);
					return __rm;
				} finally {
				}
			}
			[Register ("setFontSize", "(F)V", "GetSetFontSize_FHandler")]
			set {
				const string __id = "setFontSize.(F)V";
				try {
					// The setter has one argument slot holding the float value itself.
					global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
					__args [0] = new global::Java.Interop.JniArgumentValue (value);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
				}
			}
		}

		/// <summary>
		/// Cached delegate for a C# override of the HorizontalAlignment getter.
		/// </summary>
		static Delegate cb_getHorizontalAlignment;
#pragma warning disable 0169
		static Delegate GetGetHorizontalAlignmentHandler ()
		{
			if (cb_getHorizontalAlignment == null)
				cb_getHorizontalAlignment = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetHorizontalAlignment);
			return cb_getHorizontalAlignment;
		}

		static IntPtr n_GetHorizontalAlignment (IntPtr jnienv, IntPtr native__this)
		{
			// ToLocalJniHandle makes a new local reference to the managed value's Java object for
			// Java to receive as the return value.
			return JNIEnv.ToLocalJniHandle (global::Java.Lang.Object.GetObject<EvdemexImage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).HorizontalAlignment);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached delegate for a C# override of the HorizontalAlignment setter, built on first
		/// request by the handler below.
		/// </summary>
		static Delegate cb_setHorizontalAlignment_Lcom_belvitor_messaging_view_EvdemexTextViewStyle_TextAlignment_;
#pragma warning disable 0169
		static Delegate GetSetHorizontalAlignment_Lcom_belvitor_messaging_view_EvdemexTextViewStyle_TextAlignment_Handler ()
		{
			if (cb_setHorizontalAlignment_Lcom_belvitor_messaging_view_EvdemexTextViewStyle_TextAlignment_ == null)
				cb_setHorizontalAlignment_Lcom_belvitor_messaging_view_EvdemexTextViewStyle_TextAlignment_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetHorizontalAlignment_Lcom_belvitor_messaging_view_EvdemexTextViewStyle_TextAlignment_);
			return cb_setHorizontalAlignment_Lcom_belvitor_messaging_view_EvdemexTextViewStyle_TextAlignment_;
		}

		/// <summary>
		/// The Java caller keeps ownership of both references, which is why both lookups here use
		/// DoNotTransfer.
		/// </summary>
		static void n_SetHorizontalAlignment_Lcom_belvitor_messaging_view_EvdemexTextViewStyle_TextAlignment_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexImage __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexImage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Wraps the incoming alignment reference as a managed TextAlignment before it is
			// handed to the C# setter.
			global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.TextAlignment p0 = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.TextAlignment> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.HorizontalAlignment = p0;
		}
#pragma warning restore 0169

		/// <summary>
		/// Unlike the other object-valued properties, this one has a public setter, so a managed
		/// alignment value can be written directly.
		/// </summary>
		public virtual unsafe global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.TextAlignment HorizontalAlignment {
			[Register ("getHorizontalAlignment", "()Lcom/evdemex/sdk/messaging/view/EvdemexTextViewStyle$TextAlignment;", "GetGetHorizontalAlignmentHandler")]
			get {
				const string __id = "getHorizontalAlignment.()Lcom/evdemex/sdk/messaging/view/EvdemexTextViewStyle$TextAlignment;";
				try {
					global::Java.Interop.JniObjectReference __r = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// The returned local reference is taken over by the alignment wrapper that
					// GetObject produces.
					return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.View.EvdemexTextViewStyle.TextAlignment> (__r.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
			[Register ("setHorizontalAlignment", "(Lcom/evdemex/sdk/messaging/view/EvdemexTextViewStyle$TextAlignment;)V", "GetSetHorizontalAlignment_Lcom_belvitor_messaging_view_EvdemexTextViewStyle_TextAlignment_Handler")]
			set {
				const string __id = "setHorizontalAlignment.(Lcom/evdemex/sdk/messaging/view/EvdemexTextViewStyle$TextAlignment;)V";
				try {
					global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
					// A null alignment is sent to Java as a null reference rather than being
					// rejected here.
					__args [0] = new global::Java.Interop.JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Keeps value reachable until the JNI call has used its handle.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Cached delegate for a C# override of the MultiLine getter, which maps to Java's
		/// isMultiLine.
		/// </summary>
		static Delegate cb_isMultiLine;
#pragma warning disable 0169
		static Delegate GetIsMultiLineHandler ()
		{
			if (cb_isMultiLine == null)
				cb_isMultiLine = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsMultiLine);
			return cb_isMultiLine;
		}

		/// <summary>
		/// The boolean goes back to Java by value, with no conversion step.
		/// </summary>
		static bool n_IsMultiLine (IntPtr jnienv, IntPtr native__this)
		{
			return global::Java.Lang.Object.GetObject<EvdemexImage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).MultiLine;
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached delegate for a C# override of the MultiLine setter.
		/// </summary>
		static Delegate cb_setMultiLine_Z;
#pragma warning disable 0169
		static Delegate GetSetMultiLine_ZHandler ()
		{
			if (cb_setMultiLine_Z == null)
				cb_setMultiLine_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_V) n_SetMultiLine_Z);
			return cb_setMultiLine_Z;
		}

		static void n_SetMultiLine_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::Java.Lang.Object.GetObject<EvdemexImage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).MultiLine = p0;
		}
#pragma warning restore 0169

		/// <summary>
		/// A boolean property that reads through isMultiLine and writes through setMultiLine. It
		/// needs no reference handling in either direction.
		/// </summary>
		public virtual unsafe bool MultiLine {
			[Register ("isMultiLine", "()Z", "GetIsMultiLineHandler")]
			get {
				const string __id = "isMultiLine.()Z";
				try {
					var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
					return __rm;
				} finally {
				}
			}
			[Register ("setMultiLine", "(Z)V", "GetSetMultiLine_ZHandler")]
			set {
				const string __id = "setMultiLine.(Z)V";
				try {
					global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
					__args [0] = new global::Java.Interop.JniArgumentValue (value);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
				}
			}
		}

		/// <summary>
		/// Cached delegate for a C# override of the Position getter.
		/// </summary>
		static Delegate cb_getPosition;
#pragma warning disable 0169
		static Delegate GetGetPositionHandler ()
		{
			if (cb_getPosition == null)
				cb_getPosition = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetPosition);
			return cb_getPosition;
		}

		/// <summary>
		/// Returns a new local reference to the Java Point behind the managed value.
		/// </summary>
		static IntPtr n_GetPosition (IntPtr jnienv, IntPtr native__this)
		{
			return JNIEnv.ToLocalJniHandle (global::Java.Lang.Object.GetObject<EvdemexImage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).Position);
		}
#pragma warning restore 0169

		/// <summary>
		/// Read-only from outside. The Java Point is wrapped as an Android.Graphics.Point, and
		/// writes go through the protected SetPosition method.
		/// </summary>
		public virtual unsafe global::Android.Graphics.Point Position {
			[Register ("getPosition", "()Landroid/graphics/Point;", "GetGetPositionHandler")]
			get {
				const string __id = "getPosition.()Landroid/graphics/Point;";
				try {
					global::Java.Interop.JniObjectReference __r = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// The returned local reference is handed to the Point wrapper that GetObject
					// produces.
					return global::Java.Lang.Object.GetObject<global::Android.Graphics.Point> (__r.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Cached delegate for a C# override of the Scrollable getter, which maps to Java's
		/// isScrollable.
		/// </summary>
		static Delegate cb_isScrollable;
#pragma warning disable 0169
		static Delegate GetIsScrollableHandler ()
		{
			if (cb_isScrollable == null)
				cb_isScrollable = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsScrollable);
			return cb_isScrollable;
		}

		static bool n_IsScrollable (IntPtr jnienv, IntPtr native__this)
		{
			return global::Java.Lang.Object.GetObject<EvdemexImage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).Scrollable;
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
		/// Forwards Java's setScrollable(boolean) to a C# override of the Scrollable setter.
		/// </summary>
		static void n_SetScrollable_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::Java.Lang.Object.GetObject<EvdemexImage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).Scrollable = p0;
		}
#pragma warning restore 0169

		/// <summary>
		/// Boolean property with the same pattern as MultiLine: value-passed in both directions,
		/// with no references to release.
		/// </summary>
		public virtual unsafe bool Scrollable {
			[Register ("isScrollable", "()Z", "GetIsScrollableHandler")]
			get {
				const string __id = "isScrollable.()Z";
				try {
					var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
					return __rm;
				} finally {
				}
			}
			[Register ("setScrollable", "(Z)V", "GetSetScrollable_ZHandler")]
			set {
				const string __id = "setScrollable.(Z)V";
				try {
					global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
					__args [0] = new global::Java.Interop.JniArgumentValue (value);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
				}
			}
		}

		/// <summary>
		/// Cached delegate for a C# override of the Size getter.
		/// </summary>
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
			return JNIEnv.ToLocalJniHandle (global::Java.Lang.Object.GetObject<EvdemexImage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).Size);
		}
#pragma warning restore 0169

		/// <summary>
		/// Has the same shape as Position, also returned as a Point. Writes go through the
		/// protected SetSize method.
		/// </summary>
		public virtual unsafe global::Android.Graphics.Point Size {
			[Register ("getSize", "()Landroid/graphics/Point;", "GetGetSizeHandler")]
			get {
				const string __id = "getSize.()Landroid/graphics/Point;";
				try {
					global::Java.Interop.JniObjectReference __r = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					return global::Java.Lang.Object.GetObject<global::Android.Graphics.Point> (__r.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Cached delegate for a C# override of the Text getter.
		/// </summary>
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
			return JNIEnv.NewString (global::Java.Lang.Object.GetObject<EvdemexImage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).Text);
		}
#pragma warning restore 0169

		/// <summary>
		/// Read-only from outside. Writes go through the protected SetText method.
		/// </summary>
		public virtual unsafe string Text {
			[Register ("getText", "()Ljava/lang/String;", "GetGetTextHandler")]
			get {
				const string __id = "getText.()Ljava/lang/String;";
				try {
					global::Java.Interop.JniObjectReference __r = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					return JNIEnv.GetString (__r.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Cached delegate for a C# override of SetFile, used when Java calls setFile.
		/// </summary>
		static Delegate cb_setFile_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSetFile_Ljava_lang_String_Handler ()
		{
			if (cb_setFile_Ljava_lang_String_ == null)
				cb_setFile_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetFile_Ljava_lang_String_);
			return cb_setFile_Ljava_lang_String_;
		}

		/// <summary>
		/// Converts the incoming Java string without freeing it, because the Java caller still owns
		/// that reference.
		/// </summary>
		static void n_SetFile_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_file)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexImage __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexImage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string file = JNIEnv.GetString (native_file, JniHandleOwnership.DoNotTransfer);
			__this.SetFile (file);
		}
#pragma warning restore 0169

		/// <summary>
		/// Sends a C# string to Java's setFile.
		/// </summary>
		[Register ("setFile", "(Ljava/lang/String;)V", "GetSetFile_Ljava_lang_String_Handler")]
		protected virtual unsafe void SetFile (string file)
		{
			const string __id = "setFile.(Ljava/lang/String;)V";
			// Creates a Java string local reference that this method owns. The finally block frees
			// it whether or not the call throws.
			IntPtr native_file = JNIEnv.NewString (file);
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				__args [0] = new global::Java.Interop.JniArgumentValue (native_file);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_file);
			}
		}

		/// <summary>
		/// A static helper that asks Java for a Point based on a JSONObject. The handler slot in
		/// its Register attribute is empty and it is static, so it cannot be overridden from C# and
		/// has no callback path.
		/// </summary>
		[Register ("getCenterFrom", "(Lorg/json/JSONObject;)Landroid/graphics/Point;", "")]
		protected static unsafe global::Android.Graphics.Point GetCenterFrom (global::Org.Json.JSONObject data)
		{
			const string __id = "getCenterFrom.(Lorg/json/JSONObject;)Landroid/graphics/Point;";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				__args [0] = new global::Java.Interop.JniArgumentValue ((data == null) ? IntPtr.Zero : ((global::Java.Lang.Object) data).Handle);
				// Goes through StaticMethods with no instance, so the Java static method is called
				// directly with no virtual dispatch.
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				// The result reference is taken over by the Point wrapper.
				return global::Java.Lang.Object.GetObject<global::Android.Graphics.Point> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				global::System.GC.KeepAlive (data);
			}
		}

		/// <summary>
		/// A static helper that returns a size Point from a JSONObject. Its argument handling,
		/// KeepAlive and result wrapping are the same as GetCenterFrom.
		/// </summary>
		[Register ("getSizeFrom", "(Lorg/json/JSONObject;)Landroid/graphics/Point;", "")]
		protected static unsafe global::Android.Graphics.Point GetSizeFrom (global::Org.Json.JSONObject data)
		{
			const string __id = "getSizeFrom.(Lorg/json/JSONObject;)Landroid/graphics/Point;";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				__args [0] = new global::Java.Interop.JniArgumentValue ((data == null) ? IntPtr.Zero : ((global::Java.Lang.Object) data).Handle);
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				return global::Java.Lang.Object.GetObject<global::Android.Graphics.Point> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				global::System.GC.KeepAlive (data);
			}
		}

		/// <summary>
		/// Cached delegate for a C# override of SetDynamicImageUrl, reached from Java's
		/// setDynamicImageUrl.
		/// </summary>
		static Delegate cb_setDynamicImageUrl_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSetDynamicImageUrl_Ljava_lang_String_Handler ()
		{
			if (cb_setDynamicImageUrl_Ljava_lang_String_ == null)
				cb_setDynamicImageUrl_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetDynamicImageUrl_Ljava_lang_String_);
			return cb_setDynamicImageUrl_Ljava_lang_String_;
		}

		/// <summary>
		/// Converts the Java string argument while the Java caller keeps ownership, then calls the
		/// C# override.
		/// </summary>
		static void n_SetDynamicImageUrl_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_dynamicImageUrl)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexImage __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexImage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string dynamicImageUrl = JNIEnv.GetString (native_dynamicImageUrl, JniHandleOwnership.DoNotTransfer);
			__this.SetDynamicImageUrl (dynamicImageUrl);
		}
#pragma warning restore 0169

		/// <summary>
		/// The protected writer behind the read-only DynamicImageUrl property.
		/// </summary>
		[Register ("setDynamicImageUrl", "(Ljava/lang/String;)V", "GetSetDynamicImageUrl_Ljava_lang_String_Handler")]
		protected virtual unsafe void SetDynamicImageUrl (string dynamicImageUrl)
		{
			const string __id = "setDynamicImageUrl.(Ljava/lang/String;)V";
			// This local reference is owned here and is deleted in the finally block once the call
			// has returned.
			IntPtr native_dynamicImageUrl = JNIEnv.NewString (dynamicImageUrl);
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				__args [0] = new global::Java.Interop.JniArgumentValue (native_dynamicImageUrl);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_dynamicImageUrl);
			}
		}

		/// <summary>
		/// Cached delegate for a C# override of SetPosition.
		/// </summary>
		static Delegate cb_setPosition_Landroid_graphics_Point_;
#pragma warning disable 0169
		static Delegate GetSetPosition_Landroid_graphics_Point_Handler ()
		{
			if (cb_setPosition_Landroid_graphics_Point_ == null)
				cb_setPosition_Landroid_graphics_Point_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetPosition_Landroid_graphics_Point_);
			return cb_setPosition_Landroid_graphics_Point_;
		}

		/// <summary>
		/// Wraps the incoming Point reference without taking ownership, then calls the C# override.
		/// </summary>
		static void n_SetPosition_Landroid_graphics_Point_ (IntPtr jnienv, IntPtr native__this, IntPtr native_position)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexImage __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexImage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Graphics.Point position = global::Java.Lang.Object.GetObject<global::Android.Graphics.Point> (native_position, JniHandleOwnership.DoNotTransfer);
			__this.SetPosition (position);
		}
#pragma warning restore 0169

		/// <summary>
		/// The protected writer for Position. A null point is sent to Java as a null reference.
		/// </summary>
		[Register ("setPosition", "(Landroid/graphics/Point;)V", "GetSetPosition_Landroid_graphics_Point_Handler")]
		protected virtual unsafe void SetPosition (global::Android.Graphics.Point position)
		{
			const string __id = "setPosition.(Landroid/graphics/Point;)V";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				__args [0] = new global::Java.Interop.JniArgumentValue ((position == null) ? IntPtr.Zero : ((global::Java.Lang.Object) position).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Keeps the position wrapper alive until Java has used its handle.
				global::System.GC.KeepAlive (position);
			}
		}

		/// <summary>
		/// Cached delegate for a C# override of SetSize.
		/// </summary>
		static Delegate cb_setSize_Landroid_graphics_Point_;
#pragma warning disable 0169
		static Delegate GetSetSize_Landroid_graphics_Point_Handler ()
		{
			if (cb_setSize_Landroid_graphics_Point_ == null)
				cb_setSize_Landroid_graphics_Point_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetSize_Landroid_graphics_Point_);
			return cb_setSize_Landroid_graphics_Point_;
		}

		/// <summary>
		/// Works the same way as the SetPosition entry point, but for the size Point.
		/// </summary>
		static void n_SetSize_Landroid_graphics_Point_ (IntPtr jnienv, IntPtr native__this, IntPtr native_size)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexImage __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexImage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Graphics.Point size = global::Java.Lang.Object.GetObject<global::Android.Graphics.Point> (native_size, JniHandleOwnership.DoNotTransfer);
			__this.SetSize (size);
		}
#pragma warning restore 0169

		/// <summary>
		/// The protected writer for Size. It mirrors SetPosition, including the
		/// null-to-null-reference mapping and KeepAlive.
		/// </summary>
		[Register ("setSize", "(Landroid/graphics/Point;)V", "GetSetSize_Landroid_graphics_Point_Handler")]
		protected virtual unsafe void SetSize (global::Android.Graphics.Point size)
		{
			const string __id = "setSize.(Landroid/graphics/Point;)V";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				__args [0] = new global::Java.Interop.JniArgumentValue ((size == null) ? IntPtr.Zero : ((global::Java.Lang.Object) size).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				global::System.GC.KeepAlive (size);
			}
		}

		/// <summary>
		/// Cached delegate for a C# override of SetText.
		/// </summary>
		static Delegate cb_setText_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSetText_Ljava_lang_String_Handler ()
		{
			if (cb_setText_Ljava_lang_String_ == null)
				cb_setText_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetText_Ljava_lang_String_);
			return cb_setText_Ljava_lang_String_;
		}

		/// <summary>
		/// Converts the Java text argument without taking ownership, then calls the C# override.
		/// </summary>
		static void n_SetText_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_text)
		{
			global::Com.Evdemex.Sdk.Messaging.EvdemexImage __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexImage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string text = JNIEnv.GetString (native_text, JniHandleOwnership.DoNotTransfer);
			__this.SetText (text);
		}
#pragma warning restore 0169

		/// <summary>
		/// The protected writer behind the read-only Text property.
		/// </summary>
		[Register ("setText", "(Ljava/lang/String;)V", "GetSetText_Ljava_lang_String_Handler")]
		protected virtual unsafe void SetText (string text)
		{
			const string __id = "setText.(Ljava/lang/String;)V";
			// Like SetFile, this owns a fresh Java string reference that the finally block
			// releases after the call, even if the call throws.
			IntPtr native_text = JNIEnv.NewString (text);
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				__args [0] = new global::Java.Interop.JniArgumentValue (native_text);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_text);
			}
		}
	}
}
