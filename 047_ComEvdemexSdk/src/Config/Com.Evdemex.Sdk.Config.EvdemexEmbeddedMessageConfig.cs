/*
 * Exposes the Java class com/evdemex/sdk/config/EvdemexEmbeddedMessageConfig and its nested
 * Builder to C#, turning each member access into a JNI call on the wrapped Java object. A caller
 * creates a Builder, optionally passes a listener through EmbeddedMessageListener, and then calls
 * Build to get a config whose EmbeddedMessageListener property reads that listener back from Java.
 * Each class resolves its JNI class and method IDs through its own static peer-members table,
 * which is keyed by name-and-signature strings. The static n_ methods run in the other direction:
 * Java calls managed overrides through delegates that are cached on first request.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Evdemex.Sdk.Config {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk.config']/class[@name='EvdemexEmbeddedMessageConfig']"
	[global::Android.Runtime.Register ("com/evdemex/sdk/config/EvdemexEmbeddedMessageConfig", DoNotGenerateAcw=true)]
	public partial class EvdemexEmbeddedMessageConfig : global::Java.Lang.Object {
		/// <summary>
		/// Raw JNI class handle, read from the same table that every member call uses.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// One table per Java class caches the class reference and each method ID looked up by the
		/// __id strings below, and all instances share it.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/config/EvdemexEmbeddedMessageConfig", typeof (EvdemexEmbeddedMessageConfig));

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// These two overrides name this class as the boundary that the base Object uses to pick
		/// between virtual dispatch and a direct call into this class's Java implementation.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java object instead of creating one, and transfer tells the peer
		/// whether it now owns the incoming reference.
		/// </summary>
		protected EvdemexEmbeddedMessageConfig (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static Delegate cb_getEmbeddedMessageListener;
#pragma warning disable 0169
		static Delegate GetGetEmbeddedMessageListenerHandler ()
		{
			if (cb_getEmbeddedMessageListener == null)
				cb_getEmbeddedMessageListener = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetEmbeddedMessageListener);
			return cb_getEmbeddedMessageListener;
		}

		/// <summary>
		/// Java calls into managed code here: it finds the peer for the Java this without taking
		/// Java's reference, reads the virtual property so that a managed override is honored, and
		/// hands Java a new local reference.
		/// </summary>
		static IntPtr n_GetEmbeddedMessageListener (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Config.EvdemexEmbeddedMessageConfig __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexEmbeddedMessageConfig> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.EmbeddedMessageListener);
		}
#pragma warning restore 0169

		public unsafe virtual global::Com.Evdemex.Sdk.Messaging.IEvdemexEmbeddedMessageListener? EmbeddedMessageListener {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.config']/class[@name='EvdemexEmbeddedMessageConfig']/method[@name='getEmbeddedMessageListener' and count(parameter)=0]"
			[Register ("getEmbeddedMessageListener", "()Lcom/evdemex/sdk/messaging/EvdemexEmbeddedMessageListener;", "GetGetEmbeddedMessageListenerHandler")]
			get {
				// The method name and JNI signature are joined by a dot, and the table uses this
				// key to look up the method ID once and then reuse it.
				const string __id = "getEmbeddedMessageListener.()Lcom/evdemex/sdk/messaging/EvdemexEmbeddedMessageListener;";
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// TransferLocalRef gives the wrapper ownership of the local reference Java
				// returned, and the result is declared nullable because the Java getter may return
				// null.
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.IEvdemexEmbeddedMessageListener> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk.config']/class[@name='EvdemexEmbeddedMessageConfig.Builder']"
		[global::Android.Runtime.Register ("com/evdemex/sdk/config/EvdemexEmbeddedMessageConfig$Builder", DoNotGenerateAcw = true)]
		public partial class Builder : global::Java.Lang.Object {
			/// <summary>
			/// Inside Builder, _members means Builder's own field, which shadows the outer class's
			/// field, so this returns the Builder class handle.
			/// </summary>
			internal new static IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/config/EvdemexEmbeddedMessageConfig$Builder", typeof (Builder));

			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			protected override IntPtr ThresholdClass {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			protected Builder (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.evdemex.sdk.config']/class[@name='EvdemexEmbeddedMessageConfig.Builder']/constructor[@name='EvdemexEmbeddedMessageConfig.Builder' and count(parameter)=0]"
			[Register (".ctor", "()V", "")]
			public unsafe Builder () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// A nonzero handle means the Java object already exists and this peer is being
				// attached to it, so no second object is created.
				if (Handle != IntPtr.Zero)
					return;

				const string __id = "()V";

				// The Java object is allocated for the runtime type, so a managed subclass gets
				// its matching Java class, and the peer adopts the reference before
				// FinishCreateInstance runs the ()V constructor.
				var __o = _members.InstanceMethods.StartCreateInstance (__id, GetType (), null);
				SetHandle (__o.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance (__id, this, null);
			}

			static Delegate cb_build;
#pragma warning disable 0169
			static Delegate GetBuildHandler ()
			{
				if (cb_build == null)
					cb_build = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_Build);
				return cb_build;
			}

			static IntPtr n_Build (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Evdemex.Sdk.Config.EvdemexEmbeddedMessageConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexEmbeddedMessageConfig.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				return JNIEnv.ToLocalJniHandle (__this.Build ());
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.config']/class[@name='EvdemexEmbeddedMessageConfig.Builder']/method[@name='build' and count(parameter)=0]"
			[Register ("build", "()Lcom/evdemex/sdk/config/EvdemexEmbeddedMessageConfig;", "GetBuildHandler")]
			public unsafe virtual global::Com.Evdemex.Sdk.Config.EvdemexEmbeddedMessageConfig Build ()
			{
				const string __id = "build.()Lcom/evdemex/sdk/config/EvdemexEmbeddedMessageConfig;";
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// The ! asserts that build returns an object, and ownership of its local reference
				// passes to the wrapper.
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexEmbeddedMessageConfig> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			}

			static Delegate cb_embeddedMessageListener_Lcom_belvitor_messaging_EvdemexEmbeddedMessageListener_;
#pragma warning disable 0169
			static Delegate GetEmbeddedMessageListener_Lcom_belvitor_messaging_EvdemexEmbeddedMessageListener_Handler ()
			{
				if (cb_embeddedMessageListener_Lcom_belvitor_messaging_EvdemexEmbeddedMessageListener_ == null)
					cb_embeddedMessageListener_Lcom_belvitor_messaging_EvdemexEmbeddedMessageListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_EmbeddedMessageListener_Lcom_belvitor_messaging_EvdemexEmbeddedMessageListener_);
				return cb_embeddedMessageListener_Lcom_belvitor_messaging_EvdemexEmbeddedMessageListener_;
			}

			/// <summary>
			/// Java calls the fluent setter through this path; Java keeps ownership of both the
			/// builder and the listener argument, hence DoNotTransfer.
			/// </summary>
			static IntPtr n_EmbeddedMessageListener_Lcom_belvitor_messaging_EvdemexEmbeddedMessageListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_embeddedMessageListener)
			{
				global::Com.Evdemex.Sdk.Config.EvdemexEmbeddedMessageConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexEmbeddedMessageConfig.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::Com.Evdemex.Sdk.Messaging.IEvdemexEmbeddedMessageListener? embeddedMessageListener = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.IEvdemexEmbeddedMessageListener> (native_embeddedMessageListener, JniHandleOwnership.DoNotTransfer)!;
				return JNIEnv.ToLocalJniHandle (__this.EmbeddedMessageListener (embeddedMessageListener));
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.config']/class[@name='EvdemexEmbeddedMessageConfig.Builder']/method[@name='embeddedMessageListener' and count(parameter)=1 and parameter[1][@type='com.evdemex.sdk.messaging.EvdemexEmbeddedMessageListener']]"
			[Register ("embeddedMessageListener", "(Lcom/evdemex/sdk/messaging/EvdemexEmbeddedMessageListener;)Lcom/evdemex/sdk/config/EvdemexEmbeddedMessageConfig$Builder;", "GetEmbeddedMessageListener_Lcom_belvitor_messaging_EvdemexEmbeddedMessageListener_Handler")]
			public unsafe virtual global::Com.Evdemex.Sdk.Config.EvdemexEmbeddedMessageConfig.Builder EmbeddedMessageListener (global::Com.Evdemex.Sdk.Messaging.IEvdemexEmbeddedMessageListener? embeddedMessageListener)
			{
				const string __id = "embeddedMessageListener.(Lcom/evdemex/sdk/messaging/EvdemexEmbeddedMessageListener;)Lcom/evdemex/sdk/config/EvdemexEmbeddedMessageConfig$Builder;";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null listener becomes a zero handle, and any other listener must be a
					// Java.Lang.Object, or the cast throws InvalidCastException before Java is
					// called.
					__args [0] = new JniArgumentValue ((embeddedMessageListener == null) ? IntPtr.Zero : ((global::Java.Lang.Object) embeddedMessageListener).Handle);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
					// Returning a Builder lets calls chain, as in new
					// Builder().EmbeddedMessageListener(l).Build().
					return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexEmbeddedMessageConfig.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				} finally {
					// Keeps the listener reachable until the JNI call returns, so that its Java
					// peer cannot be collected while Java still uses the handle taken from it.
					GC.KeepAlive (embeddedMessageListener);
				}
			}

		}
	}
}
