/*
 * Exposes a Java configuration object and its builder to C# through JNI. SeldaNoConfig reads and
 * writes the Java object's fields directly, and the nested Builder wraps the Java builder's
 * chained setters and its build method. Each member turns its C# argument into a JNI value or
 * local reference, does the field access or virtual call through a static peer-members table,
 * wraps any returned reference as a managed object, and releases temporary local references in
 * finally blocks. The usual path is: construct a Builder, chain setters that each return a Builder
 * wrapper, then call Build to get a SeldaNoConfig whose properties read the Java fields. The
 * static n_ methods and their cached delegates carry calls the other way, so Java calls can reach
 * managed overrides of the builder methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Android.Runtime;
using Java.Interop;

namespace Com.Telmeria.Xamarin.Support
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.telmeria.xamarin.support']/class[@name='SeldaNoConfig']"
	[global::Android.Runtime.Register ("com/telmeria/xamarin/support/SeldaNoConfig", DoNotGenerateAcw=true)]
	public class SeldaNoConfig : global::Java.Lang.Object {

		/// <summary>
		/// Pairs the JNI class name with the managed type. Every field and method access in
		/// SeldaNoConfig looks up its Java member through this shared table, using a key of the
		/// form "name.descriptor", so a key must match the Java field or method exactly or the
		/// lookup fails at run time.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/telmeria/xamarin/support/SeldaNoConfig", typeof (SeldaNoConfig));

		/// <summary>
		/// Hides the base member with `new` so code referring to SeldaNoConfig.class_ref gets this
		/// class's JNI class handle rather than the base class's; the handle comes from the same
		/// table the instance members use.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Returns the shared table, so base Java.Lang.Object machinery resolves members against
		/// this class's Java type. The browsability attributes keep this plumbing out of
		/// IntelliSense and the debugger view.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get {
				return _members;
			}
		}

		/// <summary>
		/// Reports this class's own Java class handle as the threshold class, so the base type
		/// treats SeldaNoConfig, not a further subclass, as the boundary of the bound Java
		/// hierarchy.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Matches ThresholdClass on the managed side: the managed type recorded in the table is
		/// SeldaNoConfig itself, so the class reference and the type always describe the same
		/// binding.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get {
				return _members.ManagedPeerType;
			}
		}

		/// <summary>
		/// Wraps an existing Java object rather than creating one. The runtime uses it when a Java
		/// reference, such as the result of Builder.Build, has to become a SeldaNoConfig; transfer
		/// states whether the wrapper takes over the reference or only borrows it.
		/// </summary>
		protected SeldaNoConfig (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.telmeria.xamarin.support']/class[@name='SeldaNoConfig']/field[@name='conversationPrefillText']"
		[Register ("conversationPrefillText")]
		public unsafe string ConversationPrefillText {
			// The field read returns a local reference; TransferLocalRef lets GetString free it
			// once the Java string is converted. Without that, repeated reads would use up the
			// limited JNI local reference table.
			get {{
					return global::Android.Runtime.JNIEnv.GetString (_members.InstanceFields.GetObjectValue ("conversationPrefillText.Ljava/lang/String;", this).Handle, JniHandleOwnership.TransferLocalRef);
				}}
			// Stores a new Java string in the field. JNI passes fields by reference, so the field
			// ends up pointing at the string object this setter creates.
			set {
				IntPtr native_value = global::Android.Runtime.JNIEnv.NewString (value);
				try {
					_members.InstanceFields.SetValue ("conversationPrefillText.Ljava/lang/String;", this, new JniObjectReference (native_value));
				} finally {
					// Deleting the local reference in finally releases only this native handle,
					// even if SetValue throws; the field's own reference keeps the string
					// reachable on the Java side.
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.telmeria.xamarin.support']/class[@name='SeldaNoConfig']/field[@name='customContactUsFlows']"
		[Register ("customContactUsFlows")]
		public unsafe global::System.Collections.IList CustomContactUsFlows {
			// Wraps the Java list held in the field as a non-generic IList and takes over the
			// local reference from the field read, so no reference is left open after the getter
			// returns.
			get {{
					return global::Android.Runtime.JavaList.FromJniHandle (_members.InstanceFields.GetObjectValue ("customContactUsFlows.Ljava/util/List;", this).Handle, JniHandleOwnership.TransferLocalRef);
				}}
			set {
				// Converts the managed list into a local JNI reference to a Java list, which the
				// field then refers to. The finally block below frees the local handle on every
				// path.
				IntPtr native_value = global::Android.Runtime.JavaList.ToLocalJniHandle (value);
				try {
					_members.InstanceFields.SetValue ("customContactUsFlows.Ljava/util/List;", this, new JniObjectReference (native_value));
				} finally {
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.telmeria.xamarin.support']/class[@name='SeldaNoConfig']/field[@name='customIssueFieldsJson']"
		[Register ("customIssueFieldsJson")]
		public unsafe string CustomIssueFieldsJson {
			// The value is carried as a plain string. No JSON parsing or validation happens here,
			// so whatever text the Java field holds comes back unchanged.
			get {{
					return global::Android.Runtime.JNIEnv.GetString (_members.InstanceFields.GetObjectValue ("customIssueFieldsJson.Ljava/lang/String;", this).Handle, JniHandleOwnership.TransferLocalRef);
				}}
			// Passes the text through unchanged. Malformed JSON is not caught in this setter and
			// only matters to Java code that reads the field later.
			set {
				IntPtr native_value = global::Android.Runtime.JNIEnv.NewString (value);
				try {
					_members.InstanceFields.SetValue ("customIssueFieldsJson.Ljava/lang/String;", this, new JniObjectReference (native_value));
				} finally {
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.telmeria.xamarin.support']/class[@name='SeldaNoConfig']/field[@name='customMetadata']"
		[Register ("customMetadata")]
		public unsafe global::Com.Telmeria.Xamarin.Support.TelmeriaSupportMetadata CustomMetadata {
			// Wraps the field's object reference as the managed metadata type. TransferLocalRef
			// hands the read's local reference to the wrapper so it is released properly.
			get {{
					return global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Support.TelmeriaSupportMetadata> (_members.InstanceFields.GetObjectValue ("customMetadata.Lcom/telmeria/xamarin/support/TelmeriaSupportMetadata;", this).Handle, JniHandleOwnership.TransferLocalRef);
				}}
			set {
				// ToLocalJniHandle creates a fresh local reference to the managed wrapper's Java
				// object. This differs from the builder setters, which pass the wrapper's existing
				// Handle and so need no deletion.
				IntPtr native_value = global::Android.Runtime.JNIEnv.ToLocalJniHandle (value);
				try {
					// The signature names the exact Java class TelmeriaSupportMetadata. A subclass
					// instance is accepted by JNI, but an unrelated type is not.
					_members.InstanceFields.SetValue ("customMetadata.Lcom/telmeria/xamarin/support/TelmeriaSupportMetadata;", this, new JniObjectReference (native_value));
				} finally {
					// Frees the local handle created above. The Java field keeps its own reference
					// to the metadata object.
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.telmeria.xamarin.support']/class[@name='SeldaNoConfig']/field[@name='enableContactUs']"
		[Register ("enableContactUs")]
		public unsafe global::Com.Telmeria.Xamarin.Support.HsEnableContactUs EnableContactUs {
			// Reads the object field and wraps it as HsEnableContactUs, taking over the local
			// reference so the getter leaves nothing to clean up.
			get {{
					return global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Support.HsEnableContactUs> (_members.InstanceFields.GetObjectValue ("enableContactUs.Lcom/telmeria/xamarin/support/HsEnableContactUs;", this).Handle, JniHandleOwnership.TransferLocalRef);
				}}
			set {
				// Same pattern as CustomMetadata: a temporary local reference is made for the call
				// and deleted in finally, whether or not SetValue succeeds.
				IntPtr native_value = global::Android.Runtime.JNIEnv.ToLocalJniHandle (value);
				try {
					// The descriptor names the exact Java class HsEnableContactUs, so the stored
					// object must be of that Java type for the field write to be valid.
					_members.InstanceFields.SetValue ("enableContactUs.Lcom/telmeria/xamarin/support/HsEnableContactUs;", this, new JniObjectReference (native_value));
				} finally {
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.telmeria.xamarin.support']/class[@name='SeldaNoConfig']/field[@name='enableFullPrivacy']"
		[Register ("enableFullPrivacy")]
		public unsafe bool EnableFullPrivacy {
			// A Java boolean field (descriptor Z) maps directly to C# bool. No JNI reference is
			// created, so this property needs no try/finally cleanup, unlike the object fields.
			get {{
					return _members.InstanceFields.GetBooleanValue ("enableFullPrivacy.Z", this);
				}}
			// Writes the primitive value straight into the Java field. Nothing is allocated on
			// either side, so the write cannot leak references.
			set {
				_members.InstanceFields.SetValue ("enableFullPrivacy.Z", this, value);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.telmeria.xamarin.support']/class[@name='SeldaNoConfig']/field[@name='enableTypingIndicator']"
		[Register ("enableTypingIndicator")]
		public unsafe bool EnableTypingIndicator {
			// Primitive boolean read, handled the same way as EnableFullPrivacy; the descriptor Z
			// has to stay in step with the Java field's declared type.
			get {{
					return _members.InstanceFields.GetBooleanValue ("enableTypingIndicator.Z", this);
				}}
			// Sets the boolean field in place on the Java object; other Java code sees the new
			// value on its next read of the field.
			set {
				_members.InstanceFields.SetValue ("enableTypingIndicator.Z", this, value);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.telmeria.xamarin.support']/class[@name='SeldaNoConfig']/field[@name='extrasJson']"
		[Register ("extrasJson")]
		public unsafe string ExtrasJson {
			// Read the same way as the other string fields: the field's local reference is handed
			// to GetString, which frees it after conversion.
			get {{
					return global::Android.Runtime.JNIEnv.GetString (_members.InstanceFields.GetObjectValue ("extrasJson.Ljava/lang/String;", this).Handle, JniHandleOwnership.TransferLocalRef);
				}}
			set {
				// A new Java string is created for each assignment, so setting the same text twice
				// still produces two distinct Java string objects.
				IntPtr native_value = global::Android.Runtime.JNIEnv.NewString (value);
				try {
					_members.InstanceFields.SetValue ("extrasJson.Ljava/lang/String;", this, new JniObjectReference (native_value));
				} finally {
					// Released in finally so an exception from SetValue cannot leave the local
					// reference open.
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.telmeria.xamarin.support']/class[@name='SeldaNoConfig']/field[@name='gotoConversationAfterContactUs']"
		[Register ("gotoConversationAfterContactUs")]
		public unsafe bool GotoConversationAfterContactUs {
			// Boolean field read; the value comes directly from the Java object each time, with no
			// managed-side caching.
			get {{
					return _members.InstanceFields.GetBooleanValue ("gotoConversationAfterContactUs.Z", this);
				}}
			// Writes the flag immediately; no other field is touched, so this does not check it
			// against any other setting.
			set {
				_members.InstanceFields.SetValue ("gotoConversationAfterContactUs.Z", this, value);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.telmeria.xamarin.support']/class[@name='SeldaNoConfig']/field[@name='hideNameAndEmail']"
		[Register ("hideNameAndEmail")]
		public unsafe bool HideNameAndEmail {
			// Each access crosses JNI to read the current Java field, so values changed from Java
			// are visible here at once.
			get {{
					return _members.InstanceFields.GetBooleanValue ("hideNameAndEmail.Z", this);
				}}
			// Primitive write; the key string must name the field exactly as declared in Java, or
			// the field lookup fails.
			set {
				_members.InstanceFields.SetValue ("hideNameAndEmail.Z", this, value);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.telmeria.xamarin.support']/class[@name='SeldaNoConfig']/field[@name='requireEmail']"
		[Register ("requireEmail")]
		public unsafe bool RequireEmail {
			// Boolean read of the Java field; no default is applied on the managed side, so an
			// unset Java boolean reads as false.
			get {{
					return _members.InstanceFields.GetBooleanValue ("requireEmail.Z", this);
				}}
			// Stores the flag on the Java object; whether Java code enforces it happens outside
			// this setter.
			set {
				_members.InstanceFields.SetValue ("requireEmail.Z", this, value);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.telmeria.xamarin.support']/class[@name='SeldaNoConfig']/field[@name='showConversationInfoScreen']"
		[Register ("showConversationInfoScreen")]
		public unsafe bool ShowConversationInfoScreen {
			// Reads the field's current boolean value through the shared peer-members table.
			get {{
					return _members.InstanceFields.GetBooleanValue ("showConversationInfoScreen.Z", this);
				}}
			// Sets the boolean field directly, bypassing the builder, so it can change a config
			// after Build has returned it.
			set {
				_members.InstanceFields.SetValue ("showConversationInfoScreen.Z", this, value);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.telmeria.xamarin.support']/class[@name='SeldaNoConfig']/field[@name='showConversationResolutionQuestion']"
		[Register ("showConversationResolutionQuestion")]
		public unsafe bool ShowConversationResolutionQuestion {
			// Boolean read like the other flags; the key's Z descriptor has to match the Java
			// field's primitive boolean type.
			get {{
					return _members.InstanceFields.GetBooleanValue ("showConversationResolutionQuestion.Z", this);
				}}
			// Direct field write, with no validation or side effects on the managed side.
			set {
				_members.InstanceFields.SetValue ("showConversationResolutionQuestion.Z", this, value);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.telmeria.xamarin.support']/class[@name='SeldaNoConfig']/field[@name='showSearchOnNewConversation']"
		[Register ("showSearchOnNewConversation")]
		public unsafe bool ShowSearchOnNewConversation {
			// Reads the current flag from the Java object; nothing is cached in the wrapper.
			get {{
					return _members.InstanceFields.GetBooleanValue ("showSearchOnNewConversation.Z", this);
				}}
			// Updates the field in place, so the change is shared by every wrapper of the same
			// Java object.
			set {
				_members.InstanceFields.SetValue ("showSearchOnNewConversation.Z", this, value);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.telmeria.xamarin.support']/class[@name='SeldaNoConfig']/field[@name='toolbarId']"
		[Register ("toolbarId")]
		public unsafe int ToolbarId {
			// Java int (descriptor I) and C# int are both 32-bit signed, so every value
			// round-trips exactly, negatives and zero included.
			get {{
					return _members.InstanceFields.GetInt32Value ("toolbarId.I", this);
				}}
			// Writes the integer as is; no range or resource check is done here, so any int is
			// accepted.
			set {
				_members.InstanceFields.SetValue ("toolbarId.I", this, value);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.telmeria.xamarin.support']/class[@name='SeldaNoConfig']/field[@name='withTagsMatching']"
		[Register ("withTagsMatching")]
		public unsafe global::Com.Telmeria.Xamarin.Support.TelmeriaFAQFilter WithTagsMatching {
			// Wraps the field's filter object and takes over the local reference from the read.
			get {{
					return global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Support.TelmeriaFAQFilter> (_members.InstanceFields.GetObjectValue ("withTagsMatching.Lcom/telmeria/xamarin/support/TelmeriaFAQFilter;", this).Handle, JniHandleOwnership.TransferLocalRef);
				}}
			set {
				// Makes a temporary local reference to the filter's Java object for the write and
				// deletes it in the finally block below.
				IntPtr native_value = global::Android.Runtime.JNIEnv.ToLocalJniHandle (value);
				try {
					_members.InstanceFields.SetValue ("withTagsMatching.Lcom/telmeria/xamarin/support/TelmeriaFAQFilter;", this, new JniObjectReference (native_value));
				} finally {
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}
		
		// Metadata.xml XPath class reference: path="/api/package[@name='com.telmeria.xamarin.support']/class[@name='SeldaNoConfig.Builder']"
		[Register ("com/telmeria/xamarin/support/SeldaNoConfig$Builder", DoNotGenerateAcw=true)]
		public class Builder : global::Java.Lang.Object {

			/// <summary>
			/// A separate table for the nested Java class. Java names inner classes with a $
			/// between outer and inner names, so this string must keep that form to resolve.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/telmeria/xamarin/support/SeldaNoConfig$Builder", typeof (Builder));

			/// <summary>
			/// Gives the builder's own JNI class handle, hiding the one inherited from
			/// Java.Lang.Object in the same way as the outer class.
			/// </summary>
			internal static new IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			/// <summary>
			/// Points the base machinery at the builder's table, so its method lookups resolve
			/// against the builder's Java class and not the config class.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get {
					return _members;
				}
			}

			/// <summary>
			/// The builder's own Java class handle serves as the threshold class, so the base type
			/// treats Builder as the bound boundary.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override IntPtr ThresholdClass {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			/// <summary>
			/// Returns Builder as the managed threshold type, consistent with the class handle
			/// above.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override global::System.Type ThresholdType {
				get {
					return _members.ManagedPeerType;
				}
			}

			/// <summary>
			/// Used by the runtime when a Java builder reference, such as the one each setter
			/// returns, has to be wrapped; transfer decides whether the wrapper owns the reference.
			/// </summary>
			protected Builder (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.telmeria.xamarin.support']/class[@name='SeldaNoConfig.Builder']/constructor[@name='SeldaNoConfig.Builder' and count(parameter)=0]"
			[Register (".ctor", "()V", "")]
			public unsafe Builder () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// If a handle is already attached when this body runs, the Java object already
				// exists, so the method returns instead of creating a second Java builder.
				if (Handle != IntPtr.Zero)
					return;

				// Passing GetType() rather than typeof(Builder) lets a managed subclass create an
				// instance of its own Java class, not of the base Java builder.
				JniObjectReference peerRef = _members.InstanceMethods.StartCreateInstance ("()V", this.GetType (), null);
				// The handle is attached before FinishCreateInstance, so the managed peer is
				// already registered if the Java constructor calls back into managed code.
				SetHandle (peerRef.Handle, JniHandleOwnership.TransferLocalRef);
				// Runs the parameterless Java constructor on the object started above;
				// StartCreateInstance must come first and FinishCreateInstance last, with the
				// handle set in between.
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			}

			/// <summary>
			/// Caches the callback delegate for build. It stays null until GetBuildHandler first
			/// asks for it and is then reused.
			/// </summary>
			static Delegate cb_build;
			#pragma warning disable 0169
			/// <summary>
			/// Named in the Register attribute on Build, so the runtime can call it to get the
			/// callback that lets Java's build call reach a managed override. Renaming it breaks
			/// that lookup.
			/// </summary>
			static Delegate GetBuildHandler ()
			{
				// Creates the delegate on the first call that finds the cache empty. The cast must
				// match n_Build's parameter and return types exactly.
				if (cb_build == null)
					cb_build = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_Build);
				return cb_build;
			}

			/// <summary>
			/// Entry point for Java calling build on a builder backed by a managed subclass: it
			/// finds the managed peer, calls the managed Build, and returns a JNI reference to the
			/// result.
			/// </summary>
			static IntPtr n_Build (IntPtr jnienv, IntPtr native__this)
			{
				// DoNotTransfer because the this reference belongs to the Java caller's JNI frame,
				// and the wrapper must not delete it.
				global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// Returns a fresh local reference to the config's Java object, which JNI passes
				// back to the Java caller as the method's result.
				return JNIEnv.ToLocalJniHandle (__this.Build ());
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.telmeria.xamarin.support']/class[@name='SeldaNoConfig.Builder']/method[@name='build' and count(parameter)=0]"
			[Register ("build", "()Lcom/telmeria/xamarin/support/SeldaNoConfig;", "GetBuildHandler")]
			public virtual unsafe global::Com.Telmeria.Xamarin.Support.SeldaNoConfig Build ()
			{
				// InvokeVirtualObjectMethod dispatches on the Java object's runtime class, so a
				// Java subclass overriding build takes effect. The returned local reference is
				// handed to the new SeldaNoConfig wrapper.
				return global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Support.SeldaNoConfig> (_members.InstanceMethods.InvokeVirtualObjectMethod ("build.()Lcom/telmeria/xamarin/support/SeldaNoConfig;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}

			/// <summary>
			/// Delegate cache for setConversationPrefillText, filled on the first request from its
			/// handler method below.
			/// </summary>
			static Delegate cb_setConversationPrefillText_Ljava_lang_String_;
			#pragma warning disable 0169
			/// <summary>
			/// Looked up by name from this setter's Register attribute; it returns the cached
			/// callback so Java calls can reach a managed override.
			/// </summary>
			static Delegate GetSetConversationPrefillText_Ljava_lang_String_Handler ()
			{
				if (cb_setConversationPrefillText_Ljava_lang_String_ == null)
					cb_setConversationPrefillText_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_SetConversationPrefillText_Ljava_lang_String_);
				return cb_setConversationPrefillText_Ljava_lang_String_;
			}

			/// <summary>
			/// Handles a Java call to setConversationPrefillText on a managed-backed builder: it
			/// converts the Java string argument, calls the managed method, and returns the
			/// resulting builder reference.
			/// </summary>
			static IntPtr n_SetConversationPrefillText_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// The string argument is only borrowed from the Java caller, so it is read without
				// taking ownership and without deleting the reference.
				string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
				// Whatever builder the managed method returns is handed back to Java as a new
				// local reference, so chaining also works from the Java side.
				return JNIEnv.ToLocalJniHandle (__this.SetConversationPrefillText (p0));
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.telmeria.xamarin.support']/class[@name='SeldaNoConfig.Builder']/method[@name='setConversationPrefillText' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("setConversationPrefillText", "(Ljava/lang/String;)Lcom/telmeria/xamarin/support/SeldaNoConfig$Builder;", "GetSetConversationPrefillText_Ljava_lang_String_Handler")]
			public virtual unsafe global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder SetConversationPrefillText (string p0)
			{
				// Converts the C# string into a Java string. The local reference made here belongs
				// to this method and is freed in finally below.
				IntPtr native_p0 = JNIEnv.NewString (p0);
				try {
					// One stack slot for the single argument; stack memory is released when the
					// method returns, so the argument array costs no heap allocation.
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_p0);
					// The builder returned by Java is wrapped and returned, so callers chain on
					// the object Java hands back. Its local reference goes to the wrapper.
					global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder __retVal = global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder> (_members.InstanceMethods.InvokeVirtualObjectMethod ("setConversationPrefillText.(Ljava/lang/String;)Lcom/telmeria/xamarin/support/SeldaNoConfig$Builder;", this, __args).Handle, JniHandleOwnership.TransferLocalRef);
					return __retVal;
				} finally {
					// Frees the argument string's local reference after the Java call has used it,
					// including when the call throws.
					JNIEnv.DeleteLocalRef (native_p0);
				}
			}

			/// <summary>
			/// Delegate cache for setCustomContactUsFlows, filled the first time its handler method
			/// is called.
			/// </summary>
			static Delegate cb_setCustomContactUsFlows_Ljava_util_List_;
			#pragma warning disable 0169
			/// <summary>
			/// Returns the cached callback named by this setter's Register attribute, creating it
			/// on first use.
			/// </summary>
			static Delegate GetSetCustomContactUsFlows_Ljava_util_List_Handler ()
			{
				if (cb_setCustomContactUsFlows_Ljava_util_List_ == null)
					cb_setCustomContactUsFlows_Ljava_util_List_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_SetCustomContactUsFlows_Ljava_util_List_);
				return cb_setCustomContactUsFlows_Ljava_util_List_;
			}

			/// <summary>
			/// Entry point for Java calls to setCustomContactUsFlows on a managed-backed builder;
			/// it wraps the Java list and forwards it to the managed method.
			/// </summary>
			static IntPtr n_SetCustomContactUsFlows_Ljava_util_List_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// Wraps the borrowed Java list as a generic IList of IFlow without taking
				// ownership, since the reference belongs to the Java caller.
				global::System.Collections.Generic.IList<global::Com.Telmeria.Xamarin.Flows.IFlow> p0 = global::Android.Runtime.JavaList<global::Com.Telmeria.Xamarin.Flows.IFlow>.FromJniHandle (native_p0, JniHandleOwnership.DoNotTransfer);
				// Returns the builder from the managed method to Java as a fresh local reference.
				return JNIEnv.ToLocalJniHandle (__this.SetCustomContactUsFlows (p0));
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.telmeria.xamarin.support']/class[@name='SeldaNoConfig.Builder']/method[@name='setCustomContactUsFlows' and count(parameter)=1 and parameter[1][@type='java.util.List&lt;com.telmeria.xamarin.flows.IFlow&gt;']]"
			[Register ("setCustomContactUsFlows", "(Ljava/util/List;)Lcom/telmeria/xamarin/support/SeldaNoConfig$Builder;", "GetSetCustomContactUsFlows_Ljava_util_List_Handler")]
			public virtual unsafe global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder SetCustomContactUsFlows (global::System.Collections.Generic.IList<global::Com.Telmeria.Xamarin.Flows.IFlow> p0)
			{
				// Converts the managed list into a local reference to a Java list suitable for the
				// java.util.List parameter; this method deletes that local reference in finally.
				IntPtr native_p0 = global::Android.Runtime.JavaList<global::Com.Telmeria.Xamarin.Flows.IFlow>.ToLocalJniHandle (p0);
				try {
					// Single-argument array on the stack, holding the list reference prepared
					// above.
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_p0);
					// Invokes the Java setter virtually and wraps the builder it returns, taking
					// over that result's local reference.
					global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder __retVal = global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder> (_members.InstanceMethods.InvokeVirtualObjectMethod ("setCustomContactUsFlows.(Ljava/util/List;)Lcom/telmeria/xamarin/support/SeldaNoConfig$Builder;", this, __args).Handle, JniHandleOwnership.TransferLocalRef);
					return __retVal;
				} finally {
					// Frees the list's local reference on every path, whether the Java call
					// returned normally or threw.
					JNIEnv.DeleteLocalRef (native_p0);
					// Keeps the managed list reachable until the Java call has finished, because
					// only a raw handle was passed and the collector cannot see that use.
					GC.KeepAlive (p0);
				}
			}

			/// <summary>
			/// Delegate cache for setCustomIssueFieldsJson, created on the first request.
			/// </summary>
			static Delegate cb_setCustomIssueFieldsJson_Ljava_lang_String_;
			#pragma warning disable 0169
			/// <summary>
			/// Looked up by name from the Register attribute; returns the cached callback for
			/// managed overrides of this setter.
			/// </summary>
			static Delegate GetSetCustomIssueFieldsJson_Ljava_lang_String_Handler ()
			{
				if (cb_setCustomIssueFieldsJson_Ljava_lang_String_ == null)
					cb_setCustomIssueFieldsJson_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_SetCustomIssueFieldsJson_Ljava_lang_String_);
				return cb_setCustomIssueFieldsJson_Ljava_lang_String_;
			}

			/// <summary>
			/// Handles Java calls to setCustomIssueFieldsJson on a managed-backed builder,
			/// converting the borrowed string argument first.
			/// </summary>
			static IntPtr n_SetCustomIssueFieldsJson_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// Borrowed argument reference, read without ownership so the Java caller's
				// reference stays valid.
				string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
				// Returns the builder from the managed override to Java as a new local reference.
				return JNIEnv.ToLocalJniHandle (__this.SetCustomIssueFieldsJson (p0));
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.telmeria.xamarin.support']/class[@name='SeldaNoConfig.Builder']/method[@name='setCustomIssueFieldsJson' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("setCustomIssueFieldsJson", "(Ljava/lang/String;)Lcom/telmeria/xamarin/support/SeldaNoConfig$Builder;", "GetSetCustomIssueFieldsJson_Ljava_lang_String_Handler")]
			public virtual unsafe global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder SetCustomIssueFieldsJson (string p0)
			{
				// Creates the Java string argument; the text is passed as is, with no JSON
				// checking here.
				IntPtr native_p0 = JNIEnv.NewString (p0);
				try {
					// One stack slot for the string argument.
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_p0);
					// Virtual Java call; the builder it returns is wrapped with ownership of the
					// result's local reference.
					global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder __retVal = global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder> (_members.InstanceMethods.InvokeVirtualObjectMethod ("setCustomIssueFieldsJson.(Ljava/lang/String;)Lcom/telmeria/xamarin/support/SeldaNoConfig$Builder;", this, __args).Handle, JniHandleOwnership.TransferLocalRef);
					return __retVal;
				} finally {
					// Releases the temporary string reference once the call has finished, whatever
					// the outcome.
					JNIEnv.DeleteLocalRef (native_p0);
				}
			}

			/// <summary>
			/// Delegate cache for setCustomMetadata, filled on first use by the handler below.
			/// </summary>
			static Delegate cb_setCustomMetadata_Lcom_telmeria_xamarin_support_TelmeriaSupportMetadata_;
			#pragma warning disable 0169
			/// <summary>
			/// Returns the callback for this setter, creating and caching it the first time it is
			/// asked for.
			/// </summary>
			static Delegate GetSetCustomMetadata_Lcom_telmeria_xamarin_support_TelmeriaSupportMetadata_Handler ()
			{
				if (cb_setCustomMetadata_Lcom_telmeria_xamarin_support_TelmeriaSupportMetadata_ == null)
					cb_setCustomMetadata_Lcom_telmeria_xamarin_support_TelmeriaSupportMetadata_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_SetCustomMetadata_Lcom_telmeria_xamarin_support_TelmeriaSupportMetadata_);
				return cb_setCustomMetadata_Lcom_telmeria_xamarin_support_TelmeriaSupportMetadata_;
			}

			/// <summary>
			/// Handles Java calls to setCustomMetadata on a managed-backed builder: it wraps the
			/// borrowed metadata reference and calls the managed method.
			/// </summary>
			static IntPtr n_SetCustomMetadata_Lcom_telmeria_xamarin_support_TelmeriaSupportMetadata_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// Wraps the argument without taking ownership; the reference stays owned by the
				// Java caller's frame.
				global::Com.Telmeria.Xamarin.Support.TelmeriaSupportMetadata p0 = global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Support.TelmeriaSupportMetadata> (native_p0, JniHandleOwnership.DoNotTransfer);
				// Converts the managed method's returned builder into a new local reference for
				// Java.
				return JNIEnv.ToLocalJniHandle (__this.SetCustomMetadata (p0));
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.telmeria.xamarin.support']/class[@name='SeldaNoConfig.Builder']/method[@name='setCustomMetadata' and count(parameter)=1 and parameter[1][@type='com.telmeria.xamarin.support.TelmeriaSupportMetadata']]"
			[Register ("setCustomMetadata", "(Lcom/telmeria/xamarin/support/TelmeriaSupportMetadata;)Lcom/telmeria/xamarin/support/SeldaNoConfig$Builder;", "GetSetCustomMetadata_Lcom_telmeria_xamarin_support_TelmeriaSupportMetadata_Handler")]
			public virtual unsafe global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder SetCustomMetadata (global::Com.Telmeria.Xamarin.Support.TelmeriaSupportMetadata p0)
			{
				// No local reference is created for the argument, so the finally block only needs
				// to keep the wrapper alive and deletes nothing.
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null wrapper is passed to Java as IntPtr.Zero, a null reference; otherwise
					// the wrapper's existing Handle is borrowed directly, which is why no
					// DeleteLocalRef follows.
					__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
					// Calls the Java setter and wraps the builder it returns, taking over the
					// result's local reference.
					global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder __retVal = global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder> (_members.InstanceMethods.InvokeVirtualObjectMethod ("setCustomMetadata.(Lcom/telmeria/xamarin/support/TelmeriaSupportMetadata;)Lcom/telmeria/xamarin/support/SeldaNoConfig$Builder;", this, __args).Handle, JniHandleOwnership.TransferLocalRef);
					return __retVal;
				} finally {
					// Keeps the metadata wrapper alive until the Java call completes, so its Java
					// reference cannot be released while Java is still using the borrowed handle.
					GC.KeepAlive (p0);
				}
			}

			/// <summary>
			/// Delegate cache for setEnableContactUs, created the first time the handler is
			/// requested.
			/// </summary>
			static Delegate cb_setEnableContactUs_Lcom_telmeria_xamarin_support_HsEnableContactUs_;
			#pragma warning disable 0169
			/// <summary>
			/// Named by the Register attribute on SetEnableContactUs; returns the cached callback.
			/// </summary>
			static Delegate GetSetEnableContactUs_Lcom_telmeria_xamarin_support_HsEnableContactUs_Handler ()
			{
				if (cb_setEnableContactUs_Lcom_telmeria_xamarin_support_HsEnableContactUs_ == null)
					cb_setEnableContactUs_Lcom_telmeria_xamarin_support_HsEnableContactUs_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_SetEnableContactUs_Lcom_telmeria_xamarin_support_HsEnableContactUs_);
				return cb_setEnableContactUs_Lcom_telmeria_xamarin_support_HsEnableContactUs_;
			}

			/// <summary>
			/// Entry point for Java calls to setEnableContactUs on a managed-backed builder; it
			/// wraps the borrowed argument and forwards it.
			/// </summary>
			static IntPtr n_SetEnableContactUs_Lcom_telmeria_xamarin_support_HsEnableContactUs_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// Borrowed argument, wrapped with DoNotTransfer so the Java caller keeps
				// ownership.
				global::Com.Telmeria.Xamarin.Support.HsEnableContactUs p0 = global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Support.HsEnableContactUs> (native_p0, JniHandleOwnership.DoNotTransfer);
				// Hands the builder the managed method returns back to Java as a local reference.
				return JNIEnv.ToLocalJniHandle (__this.SetEnableContactUs (p0));
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.telmeria.xamarin.support']/class[@name='SeldaNoConfig.Builder']/method[@name='setEnableContactUs' and count(parameter)=1 and parameter[1][@type='com.telmeria.xamarin.support.HsEnableContactUs']]"
			[Register ("setEnableContactUs", "(Lcom/telmeria/xamarin/support/HsEnableContactUs;)Lcom/telmeria/xamarin/support/SeldaNoConfig$Builder;", "GetSetEnableContactUs_Lcom_telmeria_xamarin_support_HsEnableContactUs_Handler")]
			public virtual unsafe global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder SetEnableContactUs (global::Com.Telmeria.Xamarin.Support.HsEnableContactUs p0)
			{
				// Like SetCustomMetadata, the argument uses the wrapper's own handle, so the only
				// cleanup needed is keeping the wrapper alive.
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null argument becomes a null Java reference; otherwise the existing handle
					// is borrowed for the call.
					__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
					// Virtual call to the Java setter; the returned builder reference goes to the
					// new wrapper.
					global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder __retVal = global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder> (_members.InstanceMethods.InvokeVirtualObjectMethod ("setEnableContactUs.(Lcom/telmeria/xamarin/support/HsEnableContactUs;)Lcom/telmeria/xamarin/support/SeldaNoConfig$Builder;", this, __args).Handle, JniHandleOwnership.TransferLocalRef);
					return __retVal;
				} finally {
					// Keeps the argument wrapper reachable for the length of the Java call.
					GC.KeepAlive (p0);
				}
			}

			/// <summary>
			/// Delegate cache for setEnableFullPrivacy, filled on first request.
			/// </summary>
			static Delegate cb_setEnableFullPrivacy_Z;
			#pragma warning disable 0169
			/// <summary>
			/// Returns the callback named in this setter's Register attribute, creating it on first
			/// use.
			/// </summary>
			static Delegate GetSetEnableFullPrivacy_ZHandler ()
			{
				if (cb_setEnableFullPrivacy_Z == null)
					cb_setEnableFullPrivacy_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_L) n_SetEnableFullPrivacy_Z);
				return cb_setEnableFullPrivacy_Z;
			}

			/// <summary>
			/// The boolean arrives as a plain value, so only the this reference needs wrapping
			/// before the managed method is called.
			/// </summary>
			static IntPtr n_SetEnableFullPrivacy_Z (IntPtr jnienv, IntPtr native__this, bool p0)
			{
				// Borrowed this reference, wrapped without ownership.
				global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// Returns the builder from the managed call to Java as a new local reference.
				return JNIEnv.ToLocalJniHandle (__this.SetEnableFullPrivacy (p0));
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.telmeria.xamarin.support']/class[@name='SeldaNoConfig.Builder']/method[@name='setEnableFullPrivacy' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[Register ("setEnableFullPrivacy", "(Z)Lcom/telmeria/xamarin/support/SeldaNoConfig$Builder;", "GetSetEnableFullPrivacy_ZHandler")]
			public virtual unsafe global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder SetEnableFullPrivacy (bool p0)
			{
				// A primitive argument needs no JNI reference, so this setter has no try/finally
				// and nothing to delete.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				// Calls the Java setter and wraps the builder it returns, taking over its local
				// reference.
				return global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder> (_members.InstanceMethods.InvokeVirtualObjectMethod ("setEnableFullPrivacy.(Z)Lcom/telmeria/xamarin/support/SeldaNoConfig$Builder;", this, __args).Handle, JniHandleOwnership.TransferLocalRef);
			}

			/// <summary>
			/// Delegate cache for setEnableTypingIndicator, created on first use.
			/// </summary>
			static Delegate cb_setEnableTypingIndicator_Z;
			#pragma warning disable 0169
			/// <summary>
			/// Looked up by name from the Register attribute; it hands out the cached callback.
			/// </summary>
			static Delegate GetSetEnableTypingIndicator_ZHandler ()
			{
				if (cb_setEnableTypingIndicator_Z == null)
					cb_setEnableTypingIndicator_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_L) n_SetEnableTypingIndicator_Z);
				return cb_setEnableTypingIndicator_Z;
			}

			/// <summary>
			/// Handles Java calls to setEnableTypingIndicator on a managed-backed builder; the
			/// boolean is used as received.
			/// </summary>
			static IntPtr n_SetEnableTypingIndicator_Z (IntPtr jnienv, IntPtr native__this, bool p0)
			{
				global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// Sends the managed method's builder back to Java as a local reference.
				return JNIEnv.ToLocalJniHandle (__this.SetEnableTypingIndicator (p0));
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.telmeria.xamarin.support']/class[@name='SeldaNoConfig.Builder']/method[@name='setEnableTypingIndicator' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[Register ("setEnableTypingIndicator", "(Z)Lcom/telmeria/xamarin/support/SeldaNoConfig$Builder;", "GetSetEnableTypingIndicator_ZHandler")]
			public virtual unsafe global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder SetEnableTypingIndicator (bool p0)
			{
				// Boolean argument stored by value in the single stack slot; nothing is allocated
				// that would need releasing.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				// Virtual call; the resulting builder reference is wrapped with ownership.
				return global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder> (_members.InstanceMethods.InvokeVirtualObjectMethod ("setEnableTypingIndicator.(Z)Lcom/telmeria/xamarin/support/SeldaNoConfig$Builder;", this, __args).Handle, JniHandleOwnership.TransferLocalRef);
			}

			/// <summary>
			/// Delegate cache for setExtrasJson, filled the first time its handler is requested.
			/// </summary>
			static Delegate cb_setExtrasJson_Ljava_lang_String_;
			#pragma warning disable 0169
			/// <summary>
			/// Returns the callback for managed overrides of SetExtrasJson, creating it once the
			/// cache is found empty.
			/// </summary>
			static Delegate GetSetExtrasJson_Ljava_lang_String_Handler ()
			{
				if (cb_setExtrasJson_Ljava_lang_String_ == null)
					cb_setExtrasJson_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_SetExtrasJson_Ljava_lang_String_);
				return cb_setExtrasJson_Ljava_lang_String_;
			}

			/// <summary>
			/// Handles Java calls to setExtrasJson on a managed-backed builder, converting the
			/// borrowed string first.
			/// </summary>
			static IntPtr n_SetExtrasJson_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// Reads the Java string without taking ownership of the caller's reference.
				string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
				// Returns the managed method's builder to Java as a new local reference.
				return JNIEnv.ToLocalJniHandle (__this.SetExtrasJson (p0));
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.telmeria.xamarin.support']/class[@name='SeldaNoConfig.Builder']/method[@name='setExtrasJson' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("setExtrasJson", "(Ljava/lang/String;)Lcom/telmeria/xamarin/support/SeldaNoConfig$Builder;", "GetSetExtrasJson_Ljava_lang_String_Handler")]
			public virtual unsafe global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder SetExtrasJson (string p0)
			{
				// Creates a Java string from the text; its local reference is owned here and freed
				// in finally.
				IntPtr native_p0 = JNIEnv.NewString (p0);
				try {
					// One stack slot holding the string argument reference.
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_p0);
					// Invokes the Java setter virtually and wraps the builder it returns.
					global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder __retVal = global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder> (_members.InstanceMethods.InvokeVirtualObjectMethod ("setExtrasJson.(Ljava/lang/String;)Lcom/telmeria/xamarin/support/SeldaNoConfig$Builder;", this, __args).Handle, JniHandleOwnership.TransferLocalRef);
					return __retVal;
				} finally {
					// Frees the argument string's local reference on every exit path.
					JNIEnv.DeleteLocalRef (native_p0);
				}
			}

			/// <summary>
			/// Delegate cache for setGotoConversationAfterContactUs, created on demand.
			/// </summary>
			static Delegate cb_setGotoConversationAfterContactUs_Z;
			#pragma warning disable 0169
			/// <summary>
			/// Named in the Register attribute; returns the cached callback for this setter.
			/// </summary>
			static Delegate GetSetGotoConversationAfterContactUs_ZHandler ()
			{
				if (cb_setGotoConversationAfterContactUs_Z == null)
					cb_setGotoConversationAfterContactUs_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_L) n_SetGotoConversationAfterContactUs_Z);
				return cb_setGotoConversationAfterContactUs_Z;
			}

			/// <summary>
			/// Handles Java calls to this setter on a managed-backed builder; only the this
			/// reference needs wrapping.
			/// </summary>
			static IntPtr n_SetGotoConversationAfterContactUs_Z (IntPtr jnienv, IntPtr native__this, bool p0)
			{
				global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// Returns the builder from the managed method to Java as a local reference.
				return JNIEnv.ToLocalJniHandle (__this.SetGotoConversationAfterContactUs (p0));
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.telmeria.xamarin.support']/class[@name='SeldaNoConfig.Builder']/method[@name='setGotoConversationAfterContactUs' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[Register ("setGotoConversationAfterContactUs", "(Z)Lcom/telmeria/xamarin/support/SeldaNoConfig$Builder;", "GetSetGotoConversationAfterContactUs_ZHandler")]
			public virtual unsafe global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder SetGotoConversationAfterContactUs (bool p0)
			{
				// Primitive boolean argument, so no reference cleanup is needed around the call.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				// Calls the Java setter and wraps the returned builder with ownership of its local
				// reference.
				return global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder> (_members.InstanceMethods.InvokeVirtualObjectMethod ("setGotoConversationAfterContactUs.(Z)Lcom/telmeria/xamarin/support/SeldaNoConfig$Builder;", this, __args).Handle, JniHandleOwnership.TransferLocalRef);
			}

			/// <summary>
			/// Delegate cache for setHideNameAndEmail, filled on the first request.
			/// </summary>
			static Delegate cb_setHideNameAndEmail_Z;
			#pragma warning disable 0169
			/// <summary>
			/// Returns the callback for this setter, creating it the first time the cache is empty.
			/// </summary>
			static Delegate GetSetHideNameAndEmail_ZHandler ()
			{
				if (cb_setHideNameAndEmail_Z == null)
					cb_setHideNameAndEmail_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_L) n_SetHideNameAndEmail_Z);
				return cb_setHideNameAndEmail_Z;
			}

			/// <summary>
			/// Handles Java calls to setHideNameAndEmail on a managed-backed builder, passing the
			/// boolean straight through.
			/// </summary>
			static IntPtr n_SetHideNameAndEmail_Z (IntPtr jnienv, IntPtr native__this, bool p0)
			{
				global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// Converts the returned builder into a local reference for the Java caller.
				return JNIEnv.ToLocalJniHandle (__this.SetHideNameAndEmail (p0));
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.telmeria.xamarin.support']/class[@name='SeldaNoConfig.Builder']/method[@name='setHideNameAndEmail' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[Register ("setHideNameAndEmail", "(Z)Lcom/telmeria/xamarin/support/SeldaNoConfig$Builder;", "GetSetHideNameAndEmail_ZHandler")]
			public virtual unsafe global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder SetHideNameAndEmail (bool p0)
			{
				// Boolean passed by value, so no handle is created or freed.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				// Virtual Java call; the returned builder reference is handed to the wrapper.
				return global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder> (_members.InstanceMethods.InvokeVirtualObjectMethod ("setHideNameAndEmail.(Z)Lcom/telmeria/xamarin/support/SeldaNoConfig$Builder;", this, __args).Handle, JniHandleOwnership.TransferLocalRef);
			}

			/// <summary>
			/// Delegate cache for setRequireEmail, created on first use.
			/// </summary>
			static Delegate cb_setRequireEmail_Z;
			#pragma warning disable 0169
			/// <summary>
			/// Looked up by name from the Register attribute; returns the cached callback.
			/// </summary>
			static Delegate GetSetRequireEmail_ZHandler ()
			{
				if (cb_setRequireEmail_Z == null)
					cb_setRequireEmail_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_L) n_SetRequireEmail_Z);
				return cb_setRequireEmail_Z;
			}

			/// <summary>
			/// Handles Java calls to setRequireEmail on a managed-backed builder; the flag is
			/// forwarded unchanged.
			/// </summary>
			static IntPtr n_SetRequireEmail_Z (IntPtr jnienv, IntPtr native__this, bool p0)
			{
				global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// Returns the managed method's builder to Java as a new local reference.
				return JNIEnv.ToLocalJniHandle (__this.SetRequireEmail (p0));
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.telmeria.xamarin.support']/class[@name='SeldaNoConfig.Builder']/method[@name='setRequireEmail' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[Register ("setRequireEmail", "(Z)Lcom/telmeria/xamarin/support/SeldaNoConfig$Builder;", "GetSetRequireEmail_ZHandler")]
			public virtual unsafe global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder SetRequireEmail (bool p0)
			{
				// No reference is involved for the boolean, so the method needs no finally block.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				// Calls the Java setter and wraps the builder it returns.
				return global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder> (_members.InstanceMethods.InvokeVirtualObjectMethod ("setRequireEmail.(Z)Lcom/telmeria/xamarin/support/SeldaNoConfig$Builder;", this, __args).Handle, JniHandleOwnership.TransferLocalRef);
			}

			/// <summary>
			/// Delegate cache for setShowConversationInfoScreen, filled on demand.
			/// </summary>
			static Delegate cb_setShowConversationInfoScreen_Z;
			#pragma warning disable 0169
			/// <summary>
			/// Returns the callback named by this setter's Register attribute, creating it once.
			/// </summary>
			static Delegate GetSetShowConversationInfoScreen_ZHandler ()
			{
				if (cb_setShowConversationInfoScreen_Z == null)
					cb_setShowConversationInfoScreen_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_L) n_SetShowConversationInfoScreen_Z);
				return cb_setShowConversationInfoScreen_Z;
			}

			/// <summary>
			/// Handles Java calls to this setter on a managed-backed builder, passing the boolean
			/// through.
			/// </summary>
			static IntPtr n_SetShowConversationInfoScreen_Z (IntPtr jnienv, IntPtr native__this, bool p0)
			{
				global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// Sends the resulting builder back to Java as a local reference.
				return JNIEnv.ToLocalJniHandle (__this.SetShowConversationInfoScreen (p0));
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.telmeria.xamarin.support']/class[@name='SeldaNoConfig.Builder']/method[@name='setShowConversationInfoScreen' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[Register ("setShowConversationInfoScreen", "(Z)Lcom/telmeria/xamarin/support/SeldaNoConfig$Builder;", "GetSetShowConversationInfoScreen_ZHandler")]
			public virtual unsafe global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder SetShowConversationInfoScreen (bool p0)
			{
				// Boolean argument by value; nothing to release afterward.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				// Virtual call; the returned builder's local reference goes to the new wrapper.
				return global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder> (_members.InstanceMethods.InvokeVirtualObjectMethod ("setShowConversationInfoScreen.(Z)Lcom/telmeria/xamarin/support/SeldaNoConfig$Builder;", this, __args).Handle, JniHandleOwnership.TransferLocalRef);
			}

			/// <summary>
			/// Delegate cache for setShowConversationResolutionQuestion, created on first request.
			/// </summary>
			static Delegate cb_setShowConversationResolutionQuestion_Z;
			#pragma warning disable 0169
			/// <summary>
			/// Looked up by name from the Register attribute; it returns the cached callback.
			/// </summary>
			static Delegate GetSetShowConversationResolutionQuestion_ZHandler ()
			{
				if (cb_setShowConversationResolutionQuestion_Z == null)
					cb_setShowConversationResolutionQuestion_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_L) n_SetShowConversationResolutionQuestion_Z);
				return cb_setShowConversationResolutionQuestion_Z;
			}

			/// <summary>
			/// Handles Java calls to this setter on a managed-backed builder; the boolean is
			/// forwarded as received.
			/// </summary>
			static IntPtr n_SetShowConversationResolutionQuestion_Z (IntPtr jnienv, IntPtr native__this, bool p0)
			{
				global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// Returns the managed method's builder to Java as a new local reference.
				return JNIEnv.ToLocalJniHandle (__this.SetShowConversationResolutionQuestion (p0));
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.telmeria.xamarin.support']/class[@name='SeldaNoConfig.Builder']/method[@name='setShowConversationResolutionQuestion' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[Register ("setShowConversationResolutionQuestion", "(Z)Lcom/telmeria/xamarin/support/SeldaNoConfig$Builder;", "GetSetShowConversationResolutionQuestion_ZHandler")]
			public virtual unsafe global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder SetShowConversationResolutionQuestion (bool p0)
			{
				// Primitive argument stored in one stack slot, with no reference to free.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				// Calls the Java setter and wraps the builder reference it returns.
				return global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder> (_members.InstanceMethods.InvokeVirtualObjectMethod ("setShowConversationResolutionQuestion.(Z)Lcom/telmeria/xamarin/support/SeldaNoConfig$Builder;", this, __args).Handle, JniHandleOwnership.TransferLocalRef);
			}

			/// <summary>
			/// Delegate cache for setShowSearchOnNewConversation, filled the first time it is asked
			/// for.
			/// </summary>
			static Delegate cb_setShowSearchOnNewConversation_Z;
			#pragma warning disable 0169
			/// <summary>
			/// Returns the callback for managed overrides of this setter, creating it on first use.
			/// </summary>
			static Delegate GetSetShowSearchOnNewConversation_ZHandler ()
			{
				if (cb_setShowSearchOnNewConversation_Z == null)
					cb_setShowSearchOnNewConversation_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_L) n_SetShowSearchOnNewConversation_Z);
				return cb_setShowSearchOnNewConversation_Z;
			}

			/// <summary>
			/// Handles Java calls to setShowSearchOnNewConversation on a managed-backed builder,
			/// forwarding the boolean.
			/// </summary>
			static IntPtr n_SetShowSearchOnNewConversation_Z (IntPtr jnienv, IntPtr native__this, bool p0)
			{
				global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// Converts the returned builder into a local reference for the Java caller.
				return JNIEnv.ToLocalJniHandle (__this.SetShowSearchOnNewConversation (p0));
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.telmeria.xamarin.support']/class[@name='SeldaNoConfig.Builder']/method[@name='setShowSearchOnNewConversation' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[Register ("setShowSearchOnNewConversation", "(Z)Lcom/telmeria/xamarin/support/SeldaNoConfig$Builder;", "GetSetShowSearchOnNewConversation_ZHandler")]
			public virtual unsafe global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder SetShowSearchOnNewConversation (bool p0)
			{
				// Boolean by value, so the call needs no cleanup.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				// Virtual Java call; the returned builder is wrapped with ownership of its
				// reference.
				return global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder> (_members.InstanceMethods.InvokeVirtualObjectMethod ("setShowSearchOnNewConversation.(Z)Lcom/telmeria/xamarin/support/SeldaNoConfig$Builder;", this, __args).Handle, JniHandleOwnership.TransferLocalRef);
			}

			/// <summary>
			/// Delegate cache for setToolbarId, created the first time its handler is requested.
			/// </summary>
			static Delegate cb_setToolbarId_I;
			#pragma warning disable 0169
			/// <summary>
			/// Named by the Register attribute; it returns the cached callback for this int setter.
			/// </summary>
			static Delegate GetSetToolbarId_IHandler ()
			{
				if (cb_setToolbarId_I == null)
					cb_setToolbarId_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_L) n_SetToolbarId_I);
				return cb_setToolbarId_I;
			}

			/// <summary>
			/// Handles Java calls to setToolbarId on a managed-backed builder; the 32-bit int
			/// arrives as a plain value and is forwarded unchanged.
			/// </summary>
			static IntPtr n_SetToolbarId_I (IntPtr jnienv, IntPtr native__this, int p0)
			{
				global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// Returns the builder from the managed method to Java as a new local reference.
				return JNIEnv.ToLocalJniHandle (__this.SetToolbarId (p0));
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.telmeria.xamarin.support']/class[@name='SeldaNoConfig.Builder']/method[@name='setToolbarId' and count(parameter)=1 and parameter[1][@type='int']]"
			[Register ("setToolbarId", "(I)Lcom/telmeria/xamarin/support/SeldaNoConfig$Builder;", "GetSetToolbarId_IHandler")]
			public virtual unsafe global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder SetToolbarId (int p0)
			{
				// The int goes into the single argument slot by value; no range check is made, so
				// any int, zero and negatives included, reaches Java.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				// Calls the Java setter and wraps the returned builder, taking over its local
				// reference.
				return global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder> (_members.InstanceMethods.InvokeVirtualObjectMethod ("setToolbarId.(I)Lcom/telmeria/xamarin/support/SeldaNoConfig$Builder;", this, __args).Handle, JniHandleOwnership.TransferLocalRef);
			}

			/// <summary>
			/// Delegate cache for setWithTagsMatching, filled on first use.
			/// </summary>
			static Delegate cb_setWithTagsMatching_Lcom_telmeria_xamarin_support_TelmeriaFAQFilter_;
			#pragma warning disable 0169
			/// <summary>
			/// Looked up by name from the Register attribute; returns the cached callback, creating
			/// it when the cache is empty.
			/// </summary>
			static Delegate GetSetWithTagsMatching_Lcom_telmeria_xamarin_support_TelmeriaFAQFilter_Handler ()
			{
				if (cb_setWithTagsMatching_Lcom_telmeria_xamarin_support_TelmeriaFAQFilter_ == null)
					cb_setWithTagsMatching_Lcom_telmeria_xamarin_support_TelmeriaFAQFilter_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_SetWithTagsMatching_Lcom_telmeria_xamarin_support_TelmeriaFAQFilter_);
				return cb_setWithTagsMatching_Lcom_telmeria_xamarin_support_TelmeriaFAQFilter_;
			}

			/// <summary>
			/// Handles Java calls to setWithTagsMatching on a managed-backed builder: it wraps the
			/// borrowed filter reference and forwards it.
			/// </summary>
			static IntPtr n_SetWithTagsMatching_Lcom_telmeria_xamarin_support_TelmeriaFAQFilter_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// Wraps the filter argument without ownership; the Java caller keeps its
				// reference.
				global::Com.Telmeria.Xamarin.Support.TelmeriaFAQFilter p0 = global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Support.TelmeriaFAQFilter> (native_p0, JniHandleOwnership.DoNotTransfer);
				// Returns the managed method's builder to Java as a new local reference.
				return JNIEnv.ToLocalJniHandle (__this.SetWithTagsMatching (p0));
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.telmeria.xamarin.support']/class[@name='SeldaNoConfig.Builder']/method[@name='setWithTagsMatching' and count(parameter)=1 and parameter[1][@type='com.telmeria.xamarin.support.TelmeriaFAQFilter']]"
			[Register ("setWithTagsMatching", "(Lcom/telmeria/xamarin/support/TelmeriaFAQFilter;)Lcom/telmeria/xamarin/support/SeldaNoConfig$Builder;", "GetSetWithTagsMatching_Lcom_telmeria_xamarin_support_TelmeriaFAQFilter_Handler")]
			public virtual unsafe global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder SetWithTagsMatching (global::Com.Telmeria.Xamarin.Support.TelmeriaFAQFilter p0)
			{
				// The filter's existing handle is borrowed rather than copied into a new local
				// reference, so the finally block only keeps the wrapper alive.
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null filter is sent as a null Java reference; otherwise the wrapper's
					// current Handle is passed.
					__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
					// Virtual call to the Java setter; the returned builder reference is wrapped
					// with ownership.
					global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder __retVal = global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder> (_members.InstanceMethods.InvokeVirtualObjectMethod ("setWithTagsMatching.(Lcom/telmeria/xamarin/support/TelmeriaFAQFilter;)Lcom/telmeria/xamarin/support/SeldaNoConfig$Builder;", this, __args).Handle, JniHandleOwnership.TransferLocalRef);
					return __retVal;
				} finally {
					// Keeps the filter wrapper reachable until Java has finished with the borrowed
					// handle.
					GC.KeepAlive (p0);
				}
			}
		}
	}
}
