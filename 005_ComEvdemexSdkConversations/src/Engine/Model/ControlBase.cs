/*
 * Subclass of ControlBase bound to the same Java class, which wraps an existing Java object from
 * its JNI handle. It reports its own peer-member table and managed type so that JNI lookups
 * resolve against that class.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using Android.Runtime;
using Java.Interop;

namespace Com.Evdemex.Sdk.Conversations.Engine.Model
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk.conversations.engine.model']/class[@name='ControlBase']"
	[global::Android.Runtime.Register ("com/evdemex/sdk/conversations/engine/model/ControlBase", DoNotGenerateAcw=true)]
	internal class ControlBaseInvoker : global::Com.Evdemex.Sdk.Conversations.Engine.Model.ControlBase {

		/// <summary>
		/// Shared by every instance. It pairs the JNI class name with ControlBaseInvoker and serves
		/// method and field lookups.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/conversations/engine/model/ControlBase", typeof (ControlBaseInvoker));

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		[EditorBrowsable (EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		[EditorBrowsable (EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Only adopts the handle, as transfer directs. No Java object is created here.
		/// </summary>
		public ControlBaseInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
		{
		}
	}
}
