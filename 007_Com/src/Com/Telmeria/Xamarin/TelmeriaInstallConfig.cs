/*
 * Managed peer of the Java class com/telmeria/xamarin/TelmeriaInstallConfig, which carries install
 * settings. The public constructor turns its four string arguments into JNI local refs and packs
 * all thirteen arguments into a stack array in the order of the JNI signature. It then has the
 * shared peer members create the Java object and takes over its handle. The protected constructor
 * instead wraps a Java object that already exists. Every lookup goes through the one static
 * _members, which is keyed by the Java class name.
 */
using Android.Runtime;
using Java.Interop;
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace Com.Telmeria.Xamarin {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.telmeria.xamarin']/class[@name='TelmeriaInstallConfig']"
	[Register ("com/telmeria/xamarin/TelmeriaInstallConfig", DoNotGenerateAcw=true)]
	public class TelmeriaInstallConfig : global::Java.Lang.Object {

		/// <summary>
		/// Shared by every instance; it resolves the Java class by this name and finds the
		/// constructor and methods on it.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/telmeria/xamarin/TelmeriaInstallConfig", typeof (TelmeriaInstallConfig));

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
		/// Wraps an existing Java object; transfer tells whether this peer takes over the given
		/// reference.
		/// </summary>
		protected TelmeriaInstallConfig (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		const string CtorSignature = "(ZIIIZZLjava/lang/String;ZILjava/lang/String;Ljava/lang/String;ZLjava/lang/String;)V";

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.telmeria.xamarin']/class[@name='TelmeriaInstallConfig']/constructor[@name='TelmeriaInstallConfig' and count(parameter)=13]"
		[Register (".ctor", CtorSignature, "")]
		public unsafe TelmeriaInstallConfig (bool enableInAppNotifications, int notificationIcon, int largeNotificationIcon, int notificationSound,
			bool enableDefaultFallbackLanguage, bool enableInboxPolling, string fontPath, bool enableLogging, int screenOrientation,
			string supportNotificationChannelId, string campaignsNotificationChannelId, bool disableErrorReporting, string extrasJson)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle that is already set means the Java object exists, so it is not created a
			// second time.
			if (Handle != IntPtr.Zero)
				return;

			IntPtr native_fontPath = JNIEnv.NewString (fontPath);
			IntPtr native_supportChannel = JNIEnv.NewString (supportNotificationChannelId);
			IntPtr native_campaignsChannel = JNIEnv.NewString (campaignsNotificationChannelId);
			IntPtr native_extrasJson = JNIEnv.NewString (extrasJson);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [13];
				__args [0] = new JniArgumentValue (enableInAppNotifications);
				__args [1] = new JniArgumentValue (notificationIcon);
				__args [2] = new JniArgumentValue (largeNotificationIcon);
				__args [3] = new JniArgumentValue (notificationSound);
				__args [4] = new JniArgumentValue (enableDefaultFallbackLanguage);
				__args [5] = new JniArgumentValue (enableInboxPolling);
				__args [6] = new JniArgumentValue (native_fontPath);
				__args [7] = new JniArgumentValue (enableLogging);
				__args [8] = new JniArgumentValue (screenOrientation);
				__args [9] = new JniArgumentValue (native_supportChannel);
				__args [10] = new JniArgumentValue (native_campaignsChannel);
				__args [11] = new JniArgumentValue (disableErrorReporting);
				__args [12] = new JniArgumentValue (native_extrasJson);
				// The object is created first, and SetHandle adopts the returned local ref
				// (TransferLocalRef) before FinishCreateInstance runs, so the peer is bound by
				// then.
				var __r = _members.InstanceMethods.StartCreateInstance (CtorSignature, GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance (CtorSignature, this, __args);
			} finally {
				// Runs whether or not creation throws. Deleting a local ref only drops this
				// reference; any string the Java object keeps stays alive.
				JNIEnv.DeleteLocalRef (native_fontPath);
				JNIEnv.DeleteLocalRef (native_supportChannel);
				JNIEnv.DeleteLocalRef (native_campaignsChannel);
				JNIEnv.DeleteLocalRef (native_extrasJson);
			}
		}
	}
}
