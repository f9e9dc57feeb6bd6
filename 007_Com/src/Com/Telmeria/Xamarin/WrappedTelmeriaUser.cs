/*
 * Managed peer of a Java user object with four string values. The public constructor turns
 * identifier, email, name and authToken into JNI local refs, creates the Java object through its
 * four-String constructor and frees the refs afterwards. Each property reads its value back by
 * calling the matching Java getter through GetStringValue. Every read therefore crosses into Java
 * and builds a new .NET string; nothing is kept on the managed side.
 */
using Android.Runtime;
using Java.Interop;
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace Com.Telmeria.Xamarin {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.telmeria.xamarin']/class[@name='WrappedTelmeriaUser']"
	[Register ("com/telmeria/xamarin/WrappedTelmeriaUser", DoNotGenerateAcw=true)]
	public class WrappedTelmeriaUser : global::Java.Lang.Object {

		/// <summary>
		/// Shared by every instance; it resolves the Java class and the getters used by
		/// GetStringValue.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/telmeria/xamarin/WrappedTelmeriaUser", typeof (WrappedTelmeriaUser));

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
		/// Used by the runtime to wrap an existing Java user, for example one handed to
		/// AuthenticationFailed.
		/// </summary>
		protected WrappedTelmeriaUser (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.telmeria.xamarin']/class[@name='WrappedTelmeriaUser']/constructor[@name='WrappedTelmeriaUser' and count(parameter)=4]"
		[Register (".ctor", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V", "")]
		public unsafe WrappedTelmeriaUser (string identifier, string email, string name, string authToken) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle that is already set means the Java object exists, so it is not created
			// again.
			if (Handle != IntPtr.Zero)
				return;

			IntPtr native_identifier = JNIEnv.NewString (identifier);
			IntPtr native_email = JNIEnv.NewString (email);
			IntPtr native_name = JNIEnv.NewString (name);
			IntPtr native_authToken = JNIEnv.NewString (authToken);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [4];
				__args [0] = new JniArgumentValue (native_identifier);
				__args [1] = new JniArgumentValue (native_email);
				__args [2] = new JniArgumentValue (native_name);
				__args [3] = new JniArgumentValue (native_authToken);
				// The signature must name four Strings in the same order as __args: identifier,
				// email, name, authToken.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V", GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V", this, __args);
			} finally {
				// Frees the four string refs whether or not creation throws.
				JNIEnv.DeleteLocalRef (native_identifier);
				JNIEnv.DeleteLocalRef (native_email);
				JNIEnv.DeleteLocalRef (native_name);
				JNIEnv.DeleteLocalRef (native_authToken);
			}
		}

		/// <summary>
		/// Calls getIdentifier on each read; the value is not stored here.
		/// </summary>
		public virtual unsafe string Identifier {
			[Register ("getIdentifier", "()Ljava/lang/String;", "")]
			get { return GetStringValue ("getIdentifier.()Ljava/lang/String;"); }
		}

		public virtual unsafe string Email {
			[Register ("getEmail", "()Ljava/lang/String;", "")]
			get { return GetStringValue ("getEmail.()Ljava/lang/String;"); }
		}

		public virtual unsafe string Name {
			[Register ("getName", "()Ljava/lang/String;", "")]
			get { return GetStringValue ("getName.()Ljava/lang/String;"); }
		}

		public virtual unsafe string AuthToken {
			[Register ("getAuthToken", "()Ljava/lang/String;", "")]
			get { return GetStringValue ("getAuthToken.()Ljava/lang/String;"); }
		}

		/// <summary>
		/// Shared by the four properties; encodedMember picks the getter, for example
		/// "getEmail.()Ljava/lang/String;".
		/// </summary>
		unsafe string GetStringValue (string encodedMember)
		{
			// The getters take no arguments, hence null. The call is virtual, so a Java subclass's
			// override runs.
			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (encodedMember, this, null);
			// Converts the returned local ref into a .NET string; TransferLocalRef hands that ref
			// over to be released.
			return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		}
	}
}
