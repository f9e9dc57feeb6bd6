/*
 * Lets C# build, read and override a Java configuration object that supplies SSL socket factories
 * for four kinds of traffic and for a given URL. Calls made from C# go through the virtual
 * properties and GetFactory, which invoke the Java getters through _members and wrap the returned
 * objects. When a C# subclass overrides one of them, the runtime asks the matching Get...Handler
 * method for a cached delegate. Java then calls the n_ callback, which finds the managed object
 * and returns the result of its override to Java as a new local reference.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using AApplication = Android.App.Application;
using AUri = Android.Net.Uri;
using Android.Runtime;
using Android.Content;
using Android.OS;
using Android.Views;
using static Android.Views.View;
using Java.Interop;
using Javax.Net.Ssl;
using Java.Util.Concurrent;
using Java.Util;
using Javax.Net;
using Java.Lang;
namespace Com.Evdemex.Sdk{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexSSLSocketFactoryConfig']"
	[global::Android.Runtime.Register ("com/evdemex/sdk/EvdemexSSLSocketFactoryConfig", DoNotGenerateAcw=true)]
	public class EvdemexSSLSocketFactoryConfig : global::Java.Lang.Object {
		/// <summary>
		/// Binds com/evdemex/sdk/EvdemexSSLSocketFactoryConfig. It holds one SSLSocketFactory
		/// each for events, content, identity and cdn, plus getFactory(url). Each getter and
		/// getFactory can be overridden from a managed subclass.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				// Gives the handle of the JNI class resolved by _members.
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public override JniPeerMembers JniPeerMembers {
			get {
				return _members;
			}
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java object. transfer decides whether this peer owns javaReference.
		/// </summary>
		protected EvdemexSSLSocketFactoryConfig (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Every constructor and method lookup below uses this class name, so it must match the
		/// Register attribute.
		/// </summary>
		static readonly JniPeerMembers _members =
			new XAPeerMembers ("com/evdemex/sdk/EvdemexSSLSocketFactoryConfig", typeof (EvdemexSSLSocketFactoryConfig));

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexSSLSocketFactoryConfig']/constructor[@name='EvdemexSSLSocketFactoryConfig' and count(parameter)=4 and parameter[1][@type='javax.net.ssl.SSLSocketFactory'] and parameter[2][@type='javax.net.ssl.SSLSocketFactory'] and parameter[3][@type='javax.net.ssl.SSLSocketFactory'] and parameter[4][@type='javax.net.ssl.SSLSocketFactory']]"
		[Register (".ctor", "(Ljavax/net/ssl/SSLSocketFactory;Ljavax/net/ssl/SSLSocketFactory;Ljavax/net/ssl/SSLSocketFactory;Ljavax/net/ssl/SSLSocketFactory;)V", "")]
		public unsafe EvdemexSSLSocketFactoryConfig (global::Javax.Net.Ssl.SSLSocketFactory? eventsSSLSocketFactory, global::Javax.Net.Ssl.SSLSocketFactory? contentSSLSocketFactory, global::Javax.Net.Ssl.SSLSocketFactory? identitySSLSocketFactory, global::Javax.Net.Ssl.SSLSocketFactory? cdnSSLSocketFactory) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// The handle is already set when the runtime runs this constructor for an object that
			// Java created. Returning avoids making a second Java instance.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// The four slots follow the Java constructor's order: events, content, identity,
				// cdn. Because all four have the same type, swapping two would hand factories to
				// the wrong kind of traffic with no error.
				JniArgumentValue* __args = stackalloc JniArgumentValue [4];
				// Each null factory becomes a zero handle, which Java receives as null.
				__args [0] = new JniArgumentValue ((eventsSSLSocketFactory == null) ? IntPtr.Zero : ((global::Java.Lang.Object) eventsSSLSocketFactory).Handle);
				__args [1] = new JniArgumentValue ((contentSSLSocketFactory == null) ? IntPtr.Zero : ((global::Java.Lang.Object) contentSSLSocketFactory).Handle);
				__args [2] = new JniArgumentValue ((identitySSLSocketFactory == null) ? IntPtr.Zero : ((global::Java.Lang.Object) identitySSLSocketFactory).Handle);
				__args [3] = new JniArgumentValue ((cdnSSLSocketFactory == null) ? IntPtr.Zero : ((global::Java.Lang.Object) cdnSSLSocketFactory).Handle);
				// The same four-factory descriptor goes to both StartCreateInstance and
				// FinishCreateInstance so that both select the same Java constructor. GetType()
				// lets a subclass allocate its own Java type.
				var __o = _members.InstanceMethods.StartCreateInstance ("(Ljavax/net/ssl/SSLSocketFactory;Ljavax/net/ssl/SSLSocketFactory;Ljavax/net/ssl/SSLSocketFactory;Ljavax/net/ssl/SSLSocketFactory;)V", GetType (), __args);
				// The peer takes over the local reference and keeps a lasting one.
				SetHandle (__o.Handle, JniHandleOwnership.TransferLocalRef);
				// Runs the Java four-factory constructor on the object allocated above, with the
				// same arguments.
				_members.InstanceMethods.FinishCreateInstance ("(Ljavax/net/ssl/SSLSocketFactory;Ljavax/net/ssl/SSLSocketFactory;Ljavax/net/ssl/SSLSocketFactory;Ljavax/net/ssl/SSLSocketFactory;)V", this, __args);
			} finally {
				// All four wrappers stay reachable until the Java constructor has returned.
				GC.KeepAlive (eventsSSLSocketFactory);
				GC.KeepAlive (contentSSLSocketFactory);
				GC.KeepAlive (identitySSLSocketFactory);
				GC.KeepAlive (cdnSSLSocketFactory);
			}
		}

		/// <summary>
		/// Cached callback delegate for getCdnSSLSocketFactory. It stays null until a subclass
		/// override is registered.
		/// </summary>
		static Delegate? cb_getCdnSSLSocketFactory;
		/// <summary>
		/// The Register attribute on the getter names this method. The runtime calls it to get the
		/// delegate that Java will call for an overriding subclass.
		/// </summary>
		static Delegate GetGetCdnSSLSocketFactoryHandler ()
		{
			if (cb_getCdnSSLSocketFactory == null)
				cb_getCdnSSLSocketFactory = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L)n_GetCdnSSLSocketFactory);
			return cb_getCdnSSLSocketFactory;
		}

		/// <summary>
		/// Called from Java. It finds the managed object for native__this, which is borrowed, reads
		/// its CdnSSLSocketFactory (possibly overridden) and returns a new local reference to Java.
		/// A null factory gives zero.
		/// </summary>
		static IntPtr n_GetCdnSSLSocketFactory (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.EvdemexSSLSocketFactoryConfig __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexSSLSocketFactoryConfig> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.CdnSSLSocketFactory);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexSSLSocketFactoryConfig']/method[@name='getCdnSSLSocketFactory' and count(parameter)=0]"
		public virtual unsafe global::Javax.Net.Ssl.SSLSocketFactory? CdnSSLSocketFactory {
			[Register ("getCdnSSLSocketFactory", "()Ljavax/net/ssl/SSLSocketFactory;", "GetGetCdnSSLSocketFactoryHandler")]
			get {
				// Calls Java's getter. TransferLocalRef lets GetObject take over the returned
				// reference while wrapping it, and a zero handle becomes null. For a subclass, the
				// call reaches Java without virtual dispatch, so an override can use base safely.
				return global::Java.Lang.Object.GetObject<global::Javax.Net.Ssl.SSLSocketFactory> (_members.InstanceMethods.InvokeVirtualObjectMethod ("getCdnSSLSocketFactory.()Ljavax/net/ssl/SSLSocketFactory;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Works the same way as the cdn delegate cache, but for getContentSSLSocketFactory.
		/// </summary>
		static Delegate? cb_getContentSSLSocketFactory;
		static Delegate GetGetContentSSLSocketFactoryHandler ()
		{
			if (cb_getContentSSLSocketFactory == null)
				cb_getContentSSLSocketFactory = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L)n_GetContentSSLSocketFactory);
			return cb_getContentSSLSocketFactory;
		}

		static IntPtr n_GetContentSSLSocketFactory (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.EvdemexSSLSocketFactoryConfig __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexSSLSocketFactoryConfig> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The reference returned to Java is a new local reference, which the JNI caller then
			// owns.
			return JNIEnv.ToLocalJniHandle (__this.ContentSSLSocketFactory);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexSSLSocketFactoryConfig']/method[@name='getContentSSLSocketFactory' and count(parameter)=0]"
		public virtual unsafe global::Javax.Net.Ssl.SSLSocketFactory? ContentSSLSocketFactory {
			[Register ("getContentSSLSocketFactory", "()Ljavax/net/ssl/SSLSocketFactory;", "GetGetContentSSLSocketFactoryHandler")]
			get {
				// Calls Java's getter and wraps the returned reference, taking it over. A zero
				// handle becomes null.
				return global::Java.Lang.Object.GetObject<global::Javax.Net.Ssl.SSLSocketFactory> (_members.InstanceMethods.InvokeVirtualObjectMethod ("getContentSSLSocketFactory.()Ljavax/net/ssl/SSLSocketFactory;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Works the same way as the cdn delegate cache, but for getEventsSSLSocketFactory.
		/// </summary>
		static Delegate? cb_getEventsSSLSocketFactory;
		static Delegate GetGetEventsSSLSocketFactoryHandler ()
		{
			if (cb_getEventsSSLSocketFactory == null)
				cb_getEventsSSLSocketFactory = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L)n_GetEventsSSLSocketFactory);
			return cb_getEventsSSLSocketFactory;
		}

		static IntPtr n_GetEventsSSLSocketFactory (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.EvdemexSSLSocketFactoryConfig __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexSSLSocketFactoryConfig> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Returns the events factory from the managed object, which may be overridden, as a
			// new local reference. A null factory gives zero.
			return JNIEnv.ToLocalJniHandle (__this.EventsSSLSocketFactory);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexSSLSocketFactoryConfig']/method[@name='getEventsSSLSocketFactory' and count(parameter)=0]"
		public virtual unsafe global::Javax.Net.Ssl.SSLSocketFactory? EventsSSLSocketFactory {
			[Register ("getEventsSSLSocketFactory", "()Ljavax/net/ssl/SSLSocketFactory;", "GetGetEventsSSLSocketFactoryHandler")]
			get {
				// Calls Java's getter and wraps the returned reference, taking it over. A zero
				// handle becomes null.
				return global::Java.Lang.Object.GetObject<global::Javax.Net.Ssl.SSLSocketFactory> (_members.InstanceMethods.InvokeVirtualObjectMethod ("getEventsSSLSocketFactory.()Ljavax/net/ssl/SSLSocketFactory;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Works the same way as the cdn delegate cache, but for getIdentitySSLSocketFactory.
		/// </summary>
		static Delegate? cb_getIdentitySSLSocketFactory;
		static Delegate GetGetIdentitySSLSocketFactoryHandler ()
		{
			if (cb_getIdentitySSLSocketFactory == null)
				cb_getIdentitySSLSocketFactory = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L)n_GetIdentitySSLSocketFactory);
			return cb_getIdentitySSLSocketFactory;
		}

		static IntPtr n_GetIdentitySSLSocketFactory (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.EvdemexSSLSocketFactoryConfig __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexSSLSocketFactoryConfig> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Returns the identity factory from the managed object, which may be overridden, as a
			// new local reference. A null factory gives zero.
			return JNIEnv.ToLocalJniHandle (__this.IdentitySSLSocketFactory);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexSSLSocketFactoryConfig']/method[@name='getIdentitySSLSocketFactory' and count(parameter)=0]"
		public virtual unsafe global::Javax.Net.Ssl.SSLSocketFactory? IdentitySSLSocketFactory {
			[Register ("getIdentitySSLSocketFactory", "()Ljavax/net/ssl/SSLSocketFactory;", "GetGetIdentitySSLSocketFactoryHandler")]
			get {
				// Calls Java's getter and wraps the returned reference, taking it over. A zero
				// handle becomes null.
				return global::Java.Lang.Object.GetObject<global::Javax.Net.Ssl.SSLSocketFactory> (_members.InstanceMethods.InvokeVirtualObjectMethod ("getIdentitySSLSocketFactory.()Ljavax/net/ssl/SSLSocketFactory;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Cached delegate for getFactory(String). The Java parameter type in the name keeps it
		/// distinct from callbacks for other overloads.
		/// </summary>
		static Delegate? cb_getFactory_Ljava_lang_String_;
		static Delegate GetGetFactory_Ljava_lang_String_Handler ()
		{
			if (cb_getFactory_Ljava_lang_String_ == null)
				cb_getFactory_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L)n_GetFactory_Ljava_lang_String_);
			return cb_getFactory_Ljava_lang_String_;
		}

		/// <summary>
		/// Java calls this with the URL as a JNI string handle when a subclass overrides
		/// GetFactory.
		/// </summary>
		static IntPtr n_GetFactory_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_url)
		{
			global::Com.Evdemex.Sdk.EvdemexSSLSocketFactoryConfig __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexSSLSocketFactoryConfig> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// DoNotTransfer is used because the URL reference belongs to the caller's JNI frame.
			// Only its text is copied into a C# string, and a null Java string gives null.
			string? __url = JNIEnv.GetString (native_url, JniHandleOwnership.DoNotTransfer);
			// The result of the override goes back to Java as a new local reference, which the
			// caller owns.
			return JNIEnv.ToLocalJniHandle (__this.GetFactory (__url));
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexSSLSocketFactoryConfig']/method[@name='getFactory' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("getFactory", "(Ljava/lang/String;)Ljavax/net/ssl/SSLSocketFactory;", "GetGetFactory_Ljava_lang_String_Handler")]
		public virtual unsafe global::Javax.Net.Ssl.SSLSocketFactory? GetFactory (string? url)
		{
			// Creates a Java string local reference for the URL. A null url gives a zero handle,
			// which Java sees as null.
			var native_url = JNIEnv.NewString (url);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_url);
				// For a subclass, this reaches the Java implementation directly, so a C# override
				// that calls base.GetFactory does not recurse.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("getFactory.(Ljava/lang/String;)Ljavax/net/ssl/SSLSocketFactory;", this, __args);
				// Wraps the returned factory and takes over its local reference. A zero handle
				// gives null.
				return global::Java.Lang.Object.GetObject<global::Javax.Net.Ssl.SSLSocketFactory> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Freed in finally, so the string reference is released even if the Java call
				// throws.
				JNIEnv.DeleteLocalRef (native_url);
			}
		}
	}
}
