/*
 * Gives a concrete managed type for wrapping Java objects of class
 * com/evdemex/sdk/config/EvdemexConfigBase, so that a JNI handle can get a managed peer when no
 * more specific wrapper is chosen.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Evdemex.Sdk.Config {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk.config']/class[@name='EvdemexConfigBase']"
	[global::Android.Runtime.Register ("com/evdemex/sdk/config/EvdemexConfigBase", DoNotGenerateAcw=true)]
	internal partial class EvdemexConfigBaseInvoker : global::Com.Evdemex.Sdk.Config.EvdemexConfigBase {
		/// <summary>
		/// Adopts an existing Java reference, and transfer says whether this peer takes ownership
		/// of it.
		/// </summary>
		public EvdemexConfigBaseInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
		{
		}

		static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/config/EvdemexConfigBase", typeof (EvdemexConfigBaseInvoker));

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}
	}
}
