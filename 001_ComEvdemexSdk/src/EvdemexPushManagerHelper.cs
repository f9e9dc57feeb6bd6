/*
 * Lets C# call a static Java method that reads a string out of an Android Bundle, and lets C#
 * create or wrap instances of the bound Java class. Every member finds its Java target through the
 * one static _members table, which is built from the JNI class name. The constructor and
 * GetPayload make their JNI calls through that table, and the overridden properties hand the same
 * table to the Java.Lang.Object base.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography.X509Certificates;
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
	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexPushManagerHelper']"
	[global::Android.Runtime.Register ("com/evdemex/sdk/EvdemexPushManagerHelper", DoNotGenerateAcw=true)]
	public class EvdemexPushManagerHelper : global::Java.Lang.Object {
		/// <summary>
		/// Binds com/evdemex/sdk/EvdemexPushManagerHelper. Every member goes through _members, so
		/// the class name given there must match the Java class exactly.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				// Gives the handle of the JNI class that _members resolved from its name string.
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
		/// Used when a Java object already exists: it wraps javaReference, and transfer says
		/// whether this peer takes over that reference or leaves it with the caller.
		/// </summary>
		protected EvdemexPushManagerHelper (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Built once for the type. The class name string must match the one in the Register
		/// attribute, because every member lookup goes through it.
		/// </summary>
		static readonly JniPeerMembers _members =
			new XAPeerMembers ("com/evdemex/sdk/EvdemexPushManagerHelper", typeof (EvdemexPushManagerHelper));

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexPushManagerHelper']/constructor[@name='EvdemexPushManagerHelper' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe EvdemexPushManagerHelper () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Handle can already be set when the runtime runs this constructor for an object that
			// Java built. Returning here avoids making a second Java instance.
			if (Handle != IntPtr.Zero)
				return;

			// Allocates the Java object. Passing GetType() rather than the bound type lets a
			// managed subclass get its own Java type.
			var __o = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
			// TransferLocalRef makes the peer take over the local reference and keep a lasting
			// one, so the object outlives this JNI frame.
			SetHandle (__o.Handle, JniHandleOwnership.TransferLocalRef);
			// Runs the Java no-argument constructor on the object allocated above. It comes after
			// SetHandle because it acts on this peer.
			_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexPushManagerHelper']/method[@name='getPayload' and count(parameter)=1 and parameter[1][@type='android.os.Bundle']]"
		[Register ("getPayload", "(Landroid/os/Bundle;)Ljava/lang/String;", "")]
		public static unsafe string? GetPayload (global::Android.OS.Bundle? msg)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null Bundle is passed as a zero handle, which Java receives as null.
				__args [0] = new JniArgumentValue (msg == null ? IntPtr.Zero : ((global::Java.Lang.Object) msg).Handle);
				var __rm = _members.StaticMethods.InvokeObjectMethod ("getPayload.(Landroid/os/Bundle;)Ljava/lang/String;", __args);
				// Turns the returned Java string into a C# string and frees its local reference. A
				// null result gives null.
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Keeps msg's wrapper reachable until the call has returned, so its Java reference
				// cannot be released while Java is still using it.
				GC.KeepAlive (msg);
			}
		}

	}
}
