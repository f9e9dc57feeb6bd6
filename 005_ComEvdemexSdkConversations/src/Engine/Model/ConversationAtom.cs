/*
 * Exposes a serializable Java conversation element to managed code: a tag string, a TYPE value and
 * a ConversationStyle, each read through a JNI call on the wrapped Java object. Reads from managed
 * code go through the virtual Style, Tag and Type getters. The n_ callbacks and their lazily built
 * delegates carry calls the other way, from Java into managed overrides of those getters. The
 * public constructor creates the Java object from its three arguments, while the protected one
 * only adopts an existing handle. TYPE wraps the Java enum nested in the class and exposes its
 * constants as static properties, plus name and full-list lookups.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using Android.Runtime;
using Java.Interop;

namespace Com.Evdemex.Sdk.Conversations.Engine.Model
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk.conversations.engine.model']/class[@name='ConversationAtom']"
	[global::Android.Runtime.Register ("com/evdemex/sdk/conversations/engine/model/ConversationAtom", DoNotGenerateAcw=true)]
	public partial class ConversationAtom : global::Java.Lang.Object, global::Java.IO.ISerializable {
		/// <summary>
		/// One table for the class, shared by all instances. It maps the JNI class to
		/// ConversationAtom and serves the instance-method and constructor lookups below.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/conversations/engine/model/ConversationAtom", typeof (ConversationAtom));

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		[EditorBrowsable (EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Raw handle of the Java class, held by _members rather than by the caller, so callers
		/// must not delete it.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		[EditorBrowsable (EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			// Together with ThresholdType, tells the runtime which Java class and managed type
			// this wrapper binds, so that calls made for managed subclasses can be told apart.
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		[EditorBrowsable (EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps a Java object that already exists; transfer says whether this wrapper takes over
		/// the reference it is given.
		/// </summary>
		protected ConversationAtom (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Delegate for Java-to-managed getStyle calls. It is built on first request and then
		/// reused.
		/// </summary>
		static Delegate cb_getStyle;
#pragma warning disable 0169
		/// <summary>
		/// Named in the Register attribute on Style. The runtime asks for this delegate when a
		/// managed subclass that overrides Style is registered with Java.
		/// </summary>
		static Delegate GetGetStyleHandler ()
		{
			if (cb_getStyle == null)
				cb_getStyle = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetStyle);
			return cb_getStyle;
		}

		static IntPtr n_GetStyle (IntPtr jnienv, IntPtr native__this)
		{
			// DoNotTransfer because native__this belongs to the JNI caller; the wrapper found here
			// must not release it.
			global::Com.Evdemex.Sdk.Conversations.Engine.Model.ConversationAtom __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Conversations.Engine.Model.ConversationAtom> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Calls the virtual Style, so a managed override supplies the value, then hands Java a
			// fresh local reference to it.
			return JNIEnv.ToLocalJniHandle (__this.Style);
		}
#pragma warning restore 0169

		/// <summary>
		/// Same lazy pattern as cb_getStyle, for getTag.
		/// </summary>
		static Delegate cb_getTag;
#pragma warning disable 0169
		static Delegate GetGetTagHandler ()
		{
			if (cb_getTag == null)
				cb_getTag = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetTag);
			return cb_getTag;
		}

		static IntPtr n_GetTag (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Conversations.Engine.Model.ConversationAtom __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Conversations.Engine.Model.ConversationAtom> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The managed string is turned into a new Java string for the caller to receive.
			return JNIEnv.NewString (__this.Tag);
		}
#pragma warning restore 0169

		/// <summary>
		/// Same lazy pattern as cb_getStyle, for getType.
		/// </summary>
		static Delegate cb_getType;
#pragma warning disable 0169
		static Delegate GetGetTypeHandler ()
		{
			if (cb_getType == null)
				cb_getType = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetType);
			return cb_getType;
		}

		static IntPtr n_GetType (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Conversations.Engine.Model.ConversationAtom __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Conversations.Engine.Model.ConversationAtom> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.Type);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.conversations.engine.model']/class[@name='ConversationAtom']/method[@name='getStyle' and count(parameter)=0]"
		public virtual unsafe global::Com.Evdemex.Sdk.Conversations.Engine.Model.Styles.ConversationStyle Style {
			// Binds this getter to Java getStyle with its JNI signature and names the handler that
			// backs overrides.
			[Register ("getStyle", "()Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationStyle;", "GetGetStyleHandler")]
			get {
				// The "name.signature" key by which the Java method is looked up.
				const string __id = "getStyle.()Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationStyle;";
				// Virtual invocation, so a Java subclass override of getStyle is honoured.
				// TransferLocalRef lets the wrapper take over, and later release, the returned
				// local reference; a Java null gives null.
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Conversations.Engine.Model.Styles.ConversationStyle> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.conversations.engine.model']/class[@name='ConversationAtom']/method[@name='getTag' and count(parameter)=0]"
		public virtual unsafe string Tag {
			[Register ("getTag", "()Ljava/lang/String;", "GetGetTagHandler")]
			get {
				const string __id = "getTag.()Ljava/lang/String;";
				// GetString copies the Java string into a .NET string and releases the local
				// reference.
				return JNIEnv.GetString (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.conversations.engine.model']/class[@name='ConversationAtom']/method[@name='getType' and count(parameter)=0]"
		public virtual unsafe global::Com.Evdemex.Sdk.Conversations.Engine.Model.ConversationAtom.TYPE Type {
			[Register ("getType", "()Lcom/evdemex/sdk/conversations/engine/model/ConversationAtom$TYPE;", "GetGetTypeHandler")]
			get {
				const string __id = "getType.()Lcom/evdemex/sdk/conversations/engine/model/ConversationAtom$TYPE;";
				// Same call pattern as Style; the result is wrapped as a TYPE value.
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Conversations.Engine.Model.ConversationAtom.TYPE> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.evdemex.sdk.conversations.engine.model']/class[@name='ConversationAtom']/constructor[@name='ConversationAtom' and count(parameter)=3 and parameter[1][@type='java.lang.String'] and parameter[2][@type='com.evdemex.sdk.conversations.engine.model.ConversationAtom.TYPE'] and parameter[3][@type='com.evdemex.sdk.conversations.engine.model.styles.ConversationStyle']]"
		[Register (".ctor", "(Ljava/lang/String;Lcom/evdemex/sdk/conversations/engine/model/ConversationAtom$TYPE;Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationStyle;)V", "")]
		public unsafe ConversationAtom (string tag, global::Com.Evdemex.Sdk.Conversations.Engine.Model.ConversationAtom.TYPE type, global::Com.Evdemex.Sdk.Conversations.Engine.Model.Styles.ConversationStyle style) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// The base call passed a zero handle, so a non-zero Handle means a Java peer is
			// already attached; returning here keeps a second Java object from being created.
			if (Handle != IntPtr.Zero)
				return;

			// The Java copy of tag is a local reference, released in the finally block even if
			// construction throws.
			IntPtr native_tag = JNIEnv.NewString (tag);
			try {
				// Three slots, matching the three parameters of the constructor signature, in
				// order.
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (native_tag);
				// A null type or style is passed to Java as a null reference.
				__args [1] = new JniArgumentValue ((type == null) ? IntPtr.Zero : ((global::Java.Lang.Object) type).Handle);
				__args [2] = new JniArgumentValue ((style == null) ? IntPtr.Zero : ((global::Java.Lang.Object) style).Handle);
				// GetType() is passed so that, when a managed subclass is being constructed, the
				// Java object created matches that subclass rather than plain ConversationAtom.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Ljava/lang/String;Lcom/evdemex/sdk/conversations/engine/model/ConversationAtom$TYPE;Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationStyle;)V", GetType (), __args);
				// The handle must be set before FinishCreateInstance, which runs the Java
				// constructor against this object's reference.
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Ljava/lang/String;Lcom/evdemex/sdk/conversations/engine/model/ConversationAtom$TYPE;Lcom/evdemex/sdk/conversations/engine/model/styles/ConversationStyle;)V", this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_tag);
				// Keeps the type and style wrappers reachable until their raw handles in __args
				// are no longer needed, so collection cannot release those references mid-call.
				GC.KeepAlive (type);
				GC.KeepAlive (style);
			}
		}

		[global::Android.Runtime.Register ("com/evdemex/sdk/conversations/engine/model/ConversationAtom$TYPE", DoNotGenerateAcw=true)]
		public sealed partial class TYPE : global::Java.Lang.Enum {

			/// <summary>
			/// Separate table for the nested enum class, distinct from the outer class's _members.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/conversations/engine/model/ConversationAtom$TYPE", typeof (TYPE));

			[Register ("CONTENT_HTML")]
			public static global::Com.Evdemex.Sdk.Conversations.Engine.Model.ConversationAtom.TYPE ContentHtml {
				// Each constant is read from its Java static field on every access rather than
				// cached here, then wrapped by GetObject.
				get { return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Conversations.Engine.Model.ConversationAtom.TYPE> (_members.StaticFields.GetObjectValue ("CONTENT_HTML.Lcom/evdemex/sdk/conversations/engine/model/ConversationAtom$TYPE;").Handle, JniHandleOwnership.TransferLocalRef); }
			}

			[Register ("CONTENT_IMAGE")]
			public static global::Com.Evdemex.Sdk.Conversations.Engine.Model.ConversationAtom.TYPE ContentImage {
				get { return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Conversations.Engine.Model.ConversationAtom.TYPE> (_members.StaticFields.GetObjectValue ("CONTENT_IMAGE.Lcom/evdemex/sdk/conversations/engine/model/ConversationAtom$TYPE;").Handle, JniHandleOwnership.TransferLocalRef); }
			}

			[Register ("CONTENT_SPACER")]
			public static global::Com.Evdemex.Sdk.Conversations.Engine.Model.ConversationAtom.TYPE ContentSpacer {
				get { return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Conversations.Engine.Model.ConversationAtom.TYPE> (_members.StaticFields.GetObjectValue ("CONTENT_SPACER.Lcom/evdemex/sdk/conversations/engine/model/ConversationAtom$TYPE;").Handle, JniHandleOwnership.TransferLocalRef); }
			}

			[Register ("CONTENT_VIDEO")]
			public static global::Com.Evdemex.Sdk.Conversations.Engine.Model.ConversationAtom.TYPE ContentVideo {
				get { return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Conversations.Engine.Model.ConversationAtom.TYPE> (_members.StaticFields.GetObjectValue ("CONTENT_VIDEO.Lcom/evdemex/sdk/conversations/engine/model/ConversationAtom$TYPE;").Handle, JniHandleOwnership.TransferLocalRef); }
			}

			[Register ("INPUT_MULTIVALUE")]
			public static global::Com.Evdemex.Sdk.Conversations.Engine.Model.ConversationAtom.TYPE InputMultivalue {
				get { return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Conversations.Engine.Model.ConversationAtom.TYPE> (_members.StaticFields.GetObjectValue ("INPUT_MULTIVALUE.Lcom/evdemex/sdk/conversations/engine/model/ConversationAtom$TYPE;").Handle, JniHandleOwnership.TransferLocalRef); }
			}

			[Register ("INPUT_STARRATING")]
			public static global::Com.Evdemex.Sdk.Conversations.Engine.Model.ConversationAtom.TYPE InputStarrating {
				get { return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Conversations.Engine.Model.ConversationAtom.TYPE> (_members.StaticFields.GetObjectValue ("INPUT_STARRATING.Lcom/evdemex/sdk/conversations/engine/model/ConversationAtom$TYPE;").Handle, JniHandleOwnership.TransferLocalRef); }
			}

			[Register ("UNKNOWN")]
			public static global::Com.Evdemex.Sdk.Conversations.Engine.Model.ConversationAtom.TYPE Unknown {
				get { return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Conversations.Engine.Model.ConversationAtom.TYPE> (_members.StaticFields.GetObjectValue ("UNKNOWN.Lcom/evdemex/sdk/conversations/engine/model/ConversationAtom$TYPE;").Handle, JniHandleOwnership.TransferLocalRef); }
			}

			internal static IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			[DebuggerBrowsable (DebuggerBrowsableState.Never)]
			[EditorBrowsable (EditorBrowsableState.Never)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			[DebuggerBrowsable (DebuggerBrowsableState.Never)]
			[EditorBrowsable (EditorBrowsableState.Never)]
			protected override IntPtr ThresholdClass {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			[DebuggerBrowsable (DebuggerBrowsableState.Never)]
			[EditorBrowsable (EditorBrowsableState.Never)]
			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Internal, so TYPE values come only from existing Java enum constants, never from new
			/// managed instances.
			/// </summary>
			internal TYPE (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.conversations.engine.model']/class[@name='ConversationAtom.TYPE']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("valueOf", "(Ljava/lang/String;)Lcom/evdemex/sdk/conversations/engine/model/ConversationAtom$TYPE;", "")]
			public static unsafe global::Com.Evdemex.Sdk.Conversations.Engine.Model.ConversationAtom.TYPE ValueOf (string name)
			{
				const string __id = "valueOf.(Ljava/lang/String;)Lcom/evdemex/sdk/conversations/engine/model/ConversationAtom$TYPE;";
				// Java's static valueOf matches the exact constant name. ValueOf("CONTENT_IMAGE")
				// yields the same Java constant as ContentImage, and a name with no such constant
				// makes Java throw instead of returning null.
				IntPtr native_name = JNIEnv.NewString (name);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_name);
					var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
					return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Conversations.Engine.Model.ConversationAtom.TYPE> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Releases the Java copy of name whether the lookup succeeds or throws.
					JNIEnv.DeleteLocalRef (native_name);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.conversations.engine.model']/class[@name='ConversationAtom.TYPE']/method[@name='values' and count(parameter)=0]"
			[Register ("values", "()[Lcom/evdemex/sdk/conversations/engine/model/ConversationAtom$TYPE;", "")]
			public static unsafe global::Com.Evdemex.Sdk.Conversations.Engine.Model.ConversationAtom.TYPE[] Values ()
			{
				const string __id = "values.()[Lcom/evdemex/sdk/conversations/engine/model/ConversationAtom$TYPE;";
				// Java values() returns a new array of every constant in declaration order;
				// GetArray copies it into a managed TYPE[] and releases the Java array reference.
				return (global::Com.Evdemex.Sdk.Conversations.Engine.Model.ConversationAtom.TYPE[]) JNIEnv.GetArray (_members.StaticMethods.InvokeObjectMethod (__id, null).Handle, JniHandleOwnership.TransferLocalRef, typeof (global::Com.Evdemex.Sdk.Conversations.Engine.Model.ConversationAtom.TYPE));
			}
		}
	}
}
