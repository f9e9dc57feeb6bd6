/*
 * Gives C# static entry points to a Java support class and declares the callback interface it
 * accepts. Each static method packs its arguments into a stack-allocated JniArgumentValue array.
 * It then invokes the Java static method named by a "name.signature" string through the shared
 * _members cache. Object arguments go through InvokeObjectsMethod, strings are turned into local
 * Java strings that are freed after the call, and a bool is passed directly. SetDelegate hands an
 * implementation of the callback interface to Java.
 */
using Android.Runtime;
using Java.Interop;
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace Com.Telmeria.Xamarin.Support {

	// Metadata.xml XPath interface reference: path="/api/package[@name='com.telmeria.xamarin.support']/interface[@name='TelmeriaSupportDelegate']"
	[Register ("com/telmeria/xamarin/support/TelmeriaSupportDelegate", "", "")]
	public partial interface ITelmeriaSupportDelegate : IJavaObject, IDisposable, Java.Interop.IJavaPeerable {

		/// <summary>
		/// Every member's Register attribute has an empty connector string, so only the Java name
		/// and signature are recorded. The signatures give Java parameter types; for example,
		/// (ILjava/lang/String;)V is an int, then a String.
		/// </summary>
		[Register ("sessionBegan", "()V", "")]
		void SessionBegan ();

		[Register ("sessionEnded", "()V", "")]
		void SessionEnded ();

		[Register ("newConversationStarted", "(Ljava/lang/String;)V", "")]
		void NewConversationStarted (string p0);

		[Register ("userRepliedToConversation", "(Ljava/lang/String;)V", "")]
		void UserRepliedToConversation (string p0);

		[Register ("userCompletedCustomerSatisfactionSurvey", "(ILjava/lang/String;)V", "")]
		void UserCompletedCustomerSatisfactionSurvey (int p0, string p1);

		/// <summary>
		/// The only callback that returns a result, a Java boolean, per its (Ljava/lang/String;)Z
		/// signature.
		/// </summary>
		[Register ("handleTapOnAttachmentFile", "(Ljava/lang/String;)Z", "")]
		bool HandleTapOnAttachmentFile (string p0);

		[Register ("didReceiveNotification", "(I)V", "")]
		void DidReceiveNotification (int p0);

		[Register ("conversationEnded", "()V", "")]
		void ConversationEnded ();

		[Register ("didCheckIfConversationActive", "(Z)V", "")]
		void DidCheckIfConversationActive (bool p0);

		[Register ("didReceiveUnreadMessagesCount", "(I)V", "")]
		void DidReceiveUnreadMessagesCount (int p0);

		/// <summary>
		/// Receives a Java user wrapper object followed by an int.
		/// </summary>
		[Register ("authenticationFailed", "(Lcom/telmeria/xamarin/WrappedTelmeriaUser;I)V", "")]
		void AuthenticationFailed (global::Com.Telmeria.Xamarin.WrappedTelmeriaUser p0, int p1);

		[Register ("userDidClickOnActionWithTypeAndData", "(ILjava/lang/String;)V", "")]
		void UserDidClickOnActionWithTypeAndData (int p0, string p1);
	}

	// Metadata.xml XPath class reference: path="/api/package[@name='com.telmeria.xamarin.support']/class[@name='TelmeriaSupport']"
	[Register ("com/telmeria/xamarin/support/TelmeriaSupport", DoNotGenerateAcw=true)]
	public class TelmeriaSupport : global::Java.Lang.Object {

		/// <summary>
		/// One static lookup cache shared by all the static calls below; the string must be the JNI
		/// name of the Java class.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/telmeria/xamarin/support/TelmeriaSupport", typeof (TelmeriaSupport));

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected TelmeriaSupport (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		[Register ("showFAQs", "(Landroid/app/Activity;Lcom/telmeria/xamarin/support/SeldaNoConfig;)V", "")]
		public static unsafe void ShowFAQs (global::Android.App.Activity p0, global::Com.Telmeria.Xamarin.Support.SeldaNoConfig p1)
		{
			// The encoded member is "name.signature", and both parts must match the Java method
			// exactly, since the lookup uses them as given.
			InvokeObjectsMethod ("showFAQs.(Landroid/app/Activity;Lcom/telmeria/xamarin/support/SeldaNoConfig;)V", p0, p1);
		}

		[Register ("showConversation", "(Landroid/app/Activity;Lcom/telmeria/xamarin/support/SeldaNoConfig;)V", "")]
		public static unsafe void ShowConversation (global::Android.App.Activity p0, global::Com.Telmeria.Xamarin.Support.SeldaNoConfig p1)
		{
			InvokeObjectsMethod ("showConversation.(Landroid/app/Activity;Lcom/telmeria/xamarin/support/SeldaNoConfig;)V", p0, p1);
		}

		[Register ("setDelegate", "(Lcom/telmeria/xamarin/support/TelmeriaSupportDelegate;)V", "")]
		public static unsafe void SetDelegate (global::Com.Telmeria.Xamarin.Support.ITelmeriaSupportDelegate p0)
		{
			// A null delegate reaches Java as a Java null, because InvokeObjectsMethod maps null
			// to IntPtr.Zero.
			InvokeObjectsMethod ("setDelegate.(Lcom/telmeria/xamarin/support/TelmeriaSupportDelegate;)V", p0);
		}

		[Register ("requestUnreadMessagesCount", "(Z)V", "")]
		public static unsafe void RequestUnreadMessagesCount (bool p0)
		{
			// A bool needs no Java reference, so nothing has to be freed after the call.
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (p0);
			_members.StaticMethods.InvokeVoidMethod ("requestUnreadMessagesCount.(Z)V", __args);
		}

		[Register ("leaveBreadCrumb", "(Ljava/lang/String;)V", "")]
		public static unsafe void LeaveBreadCrumb (string p0)
		{
			// The Java string is a local reference, and the finally deletes it even if the Java
			// call throws.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				_members.StaticMethods.InvokeVoidMethod ("leaveBreadCrumb.(Ljava/lang/String;)V", __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		[Register ("clearBreadCrumbs", "()V", "")]
		public static unsafe void ClearBreadCrumbs ()
		{
			// With no parameters, null is passed as the argument pointer.
			_members.StaticMethods.InvokeVoidMethod ("clearBreadCrumbs.()V", null);
		}

		/// <summary>
		/// Calls a static void method whose parameters are all Java objects; each is passed by its
		/// existing handle, and a null becomes a Java null.
		/// </summary>
		static unsafe void InvokeObjectsMethod (string encodedMember, params IJavaObject[] values)
		{
			try {
				// Sized by the argument count: ShowFAQs passes 2 values and gets 2 slots, and
				// SetDelegate passes 1.
				JniArgumentValue* __args = stackalloc JniArgumentValue [values.Length];
				for (int i = 0; i < values.Length; i++)
					__args [i] = new JniArgumentValue ((values [i] == null) ? IntPtr.Zero : values [i].Handle);
				_members.StaticMethods.InvokeVoidMethod (encodedMember, __args);
			} finally {
				// Keeps the array, and through it each argument's managed peer, reachable until
				// the Java call has returned, so no peer is collected while its handle is in use.
				GC.KeepAlive (values);
			}
		}
	}
}
