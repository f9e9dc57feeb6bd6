using Android.Runtime;
using Java.Interop;
using System;

namespace Com.Evdemex.Sdk {
	/// <summary>
	/// Managed wrapper used when a Java BelviTorBase reference arrives with no more specific
	/// managed type. DoNotGenerateAcw means no Java wrapper class is generated for it.
	/// </summary>
	[Register ("com/evdemex/sdk/BelviTorBase", DoNotGenerateAcw=true)]
	internal class BelviTorBaseInvoker : BelviTorBase {
		public BelviTorBaseInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
		{
		}

		/// <summary>
		/// The Java class name must match the Register attribute above. Otherwise member and class
		/// lookups fail at run time.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/BelviTorBase", typeof (BelviTorBaseInvoker));

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

	}
}
