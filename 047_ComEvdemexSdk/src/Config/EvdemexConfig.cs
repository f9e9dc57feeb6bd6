/*
 * Wraps the Java SDK configuration class so managed code can create and hold one. The default
 * constructor builds the Java object through JNI and binds its handle to this managed peer, and
 * every member lookup goes through one peer-member table shared by all instances of the class.
 */
using System;
using Android.Runtime;
using Java.Interop;
using Android.Content.Res;

namespace Com.Evdemex.Sdk.Config
{
	/// <summary>
	/// Configuration of the SDK.
	/// </summary>
	[global::Android.Runtime.Register ("com/evdemex/sdk/config/EvdemexConfig", DoNotGenerateAcw=true)]
	public class EvdemexConfig : global::Com.Evdemex.Sdk.Config.EvdemexConfigBase
	{
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/config/EvdemexConfig", typeof (EvdemexConfig));

		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		protected EvdemexConfig (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.evdemex.sdk.config']/class[@name='EvdemexConfig']/constructor[@name='EvdemexConfig' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe EvdemexConfig () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero handle means this managed object is already bound to a Java instance, so
			// returning here keeps one peer from being tied to two Java objects.
			if (Handle != IntPtr.Zero)
				return;

			try {
				var __r = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}
	}
}
