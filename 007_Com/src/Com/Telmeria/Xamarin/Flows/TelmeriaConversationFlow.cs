/*
 * Exposes a Java flow object to managed code. The constructor builds the Java instance from a
 * string and a SeldaNoConfig. The ApiConfig and Label getters call the matching Java getters
 * through the static _members lookup table. For Java code calling into a managed subclass, the
 * handler factories named in the Register attributes build cached delegates. Those delegates route
 * the call back to the managed getters, so an override in a subclass is what Java sees.
 */
using Android.Runtime;
using Java.Interop;
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace Com.Telmeria.Xamarin.Flows {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.telmeria.xamarin.flows']/class[@name='TelmeriaConversationFlow']"
	[Register ("com/telmeria/xamarin/flows/TelmeriaConversationFlow", DoNotGenerateAcw=true)]
	public class TelmeriaConversationFlow : global::Java.Lang.Object, global::Com.Telmeria.Xamarin.Flows.IFlow {
		/// <summary>
		/// Returns the JNI class handle kept by _members, the same handle that ThresholdClass
		/// returns.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// ThresholdClass and ThresholdType tell the Java.Lang.Object base which class this binding
		/// stops at, so it can tell calls on this class from calls on a managed subclass.
		/// </summary>
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps a Java reference that already exists; transfer says whether this peer takes over
		/// that JNI reference or leaves it to the caller.
		/// </summary>
		protected TelmeriaConversationFlow (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Shared by all instances; it resolves fields and methods by name plus JNI signature and
		/// caches the lookups.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/telmeria/xamarin/flows/TelmeriaConversationFlow", typeof (TelmeriaConversationFlow));

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.telmeria.xamarin.flows']/class[@name='TelmeriaConversationFlow']/constructor[@name='TelmeriaConversationFlow' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='com.telmeria.xamarin.support.SeldaNoConfig']]"
		[Register (".ctor", "(Ljava/lang/String;Lcom/telmeria/xamarin/support/SeldaNoConfig;)V", "")]
		public unsafe TelmeriaConversationFlow (string? p0, global::Com.Telmeria.Xamarin.Support.SeldaNoConfig? p1) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero Handle means the Java peer already exists, and creating another here
			// would leave two Java objects behind one managed object.
			if (Handle != IntPtr.Zero)
				return;

			// The Java string is a local reference, so the finally block deletes it whether or not
			// the constructor call throws.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				// Two stack slots hold the arguments in the order of the JNI signature: String
				// first, then SeldaNoConfig.
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_p0);
				// A null config is passed to Java as a null reference.
				__args [1] = new JniArgumentValue ((p1 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
				// Passing GetType() lets a managed subclass get an instance of its own Java class.
				// SetHandle binds that instance before FinishCreateInstance runs the Java
				// constructor, so callbacks made during construction find this peer.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Ljava/lang/String;Lcom/telmeria/xamarin/support/SeldaNoConfig;)V", GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Ljava/lang/String;Lcom/telmeria/xamarin/support/SeldaNoConfig;)V", this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
				// Keeps p1, and so the Java handle read from it, from being collected before the
				// Java constructor has returned.
				global::System.GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Created on first request and reused, so each handler delegate is built only once.
		/// </summary>
		static Delegate? cb_getApiConfig;
#pragma warning disable 0169
		static Delegate GetGetApiConfigHandler ()
		{
			if (cb_getApiConfig == null)
				cb_getApiConfig = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetApiConfig);
			return cb_getApiConfig;
		}

		/// <summary>
		/// Entry point for Java calls. It finds the managed peer for native__this without taking
		/// the reference, reads ApiConfig (which may be a managed override) and hands Java a new
		/// local handle.
		/// </summary>
		static IntPtr n_GetApiConfig (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Telmeria.Xamarin.Flows.TelmeriaConversationFlow __this = global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Flows.TelmeriaConversationFlow> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.ApiConfig);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.telmeria.xamarin.flows']/class[@name='TelmeriaConversationFlow']/method[@name='getApiConfig' and count(parameter)=0]"
		public virtual unsafe global::Com.Telmeria.Xamarin.Support.SeldaNoConfig? ApiConfig {
			[Register ("getApiConfig", "()Lcom/telmeria/xamarin/support/SeldaNoConfig;", "GetGetApiConfigHandler")]
			get {
				const string __id = "getApiConfig.()Lcom/telmeria/xamarin/support/SeldaNoConfig;";
				// Dispatched virtually in Java, so a Java subclass's getApiConfig runs. It passes
				// null arguments because the method takes none.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// Takes ownership of the returned local reference and returns the managed peer for
				// it.
				return global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Support.SeldaNoConfig> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate? cb_getLabel;
#pragma warning disable 0169
		static Delegate GetGetLabelHandler ()
		{
			if (cb_getLabel == null)
				cb_getLabel = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetLabel);
			return cb_getLabel;
		}

		static IntPtr n_GetLabel (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Telmeria.Xamarin.Flows.TelmeriaConversationFlow __this = global::Java.Lang.Object.GetObject<global::Com.Telmeria.Xamarin.Flows.TelmeriaConversationFlow> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Label is turned into a new Java string whose local reference goes back to the Java
			// caller.
			return JNIEnv.NewString (__this.Label);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.telmeria.xamarin.flows']/class[@name='TelmeriaConversationFlow']/method[@name='getLabel' and count(parameter)=0]"
		public virtual unsafe string? Label {
			[Register ("getLabel", "()Ljava/lang/String;", "GetGetLabelHandler")]
			get {
				const string __id = "getLabel.()Ljava/lang/String;";
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// Converts the Java string to a managed string and releases the local reference.
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

	}
}
