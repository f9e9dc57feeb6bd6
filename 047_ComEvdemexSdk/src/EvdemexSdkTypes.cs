/*
 * Binds Java types of an Android SDK for .NET, where each Register attribute names the Java type,
 * field or method that a managed member stands for. Classes marked DoNotGenerateAcw wrap Java
 * classes that already exist, and the runtime builds them on a Java handle through their (IntPtr,
 * JniHandleOwnership) constructors. Static Java fields are read and written on each access through
 * a JniPeerMembers table keyed by the class's JNI name. The listener implementor works the other
 * way: it is a Java object whose callback raises a .NET event.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Evdemex.Sdk {

	// Metadata.xml XPath interface reference: path="/api/package[@name='com.evdemex.sdk']/interface[@name='IEvdemex']"
	[Register ("com/evdemex/sdk/IEvdemex", "", "")]
	public partial interface IEvdemex : IJavaObject, IJavaPeerable {
	}

	// Metadata.xml XPath interface reference: path="/api/package[@name='com.evdemex.sdk']/interface[@name='EvdemexPushNotificationListener']"
	[Register ("com/evdemex/sdk/EvdemexPushNotificationListener", "", "")]
	public partial interface IEvdemexPushNotificationListener : IJavaObject, IJavaPeerable {
	}

	// Metadata.xml XPath interface reference: path="/api/package[@name='com.evdemex.sdk']/interface[@name='EvdemexSilentPushListener']"
	[Register ("com/evdemex/sdk/EvdemexSilentPushListener", "", "")]
	public partial interface IEvdemexSilentPushListener : IJavaObject, IJavaPeerable {
	}

	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexIAPRewards']"
	[global::Android.Runtime.Register ("com/evdemex/sdk/EvdemexIAPRewards", DoNotGenerateAcw=true)]
	public partial class EvdemexIAPRewards : global::Java.Lang.Object {

		/// <summary>
		/// Wraps a Java object that already exists; transfer tells whether the wrapper takes over
		/// the JNI reference it gets.
		/// </summary>
		protected EvdemexIAPRewards (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}

	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexResourceManager']"
	[global::Android.Runtime.Register ("com/evdemex/sdk/EvdemexResourceManager", DoNotGenerateAcw=true)]
	public partial class EvdemexResourceManager : global::Java.Lang.Object {

		protected EvdemexResourceManager (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}

	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexInitMode']"
	[global::Android.Runtime.Register ("com/evdemex/sdk/EvdemexInitMode", DoNotGenerateAcw=true)]
	public sealed partial class EvdemexInitMode : global::Java.Lang.Enum {

		/// <summary>
		/// Member lookup table for this Java class, keyed by its JNI name and shared by every
		/// instance.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/EvdemexInitMode", typeof (EvdemexInitMode));

		// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexInitMode']/field[@name='MANAGED']"
		[Register ("MANAGED")]
		public static global::Com.Evdemex.Sdk.EvdemexInitMode Managed {
			get {
				// Each read fetches the static field MANAGED by its name and JNI type signature,
				// and GetObject returns the managed wrapper for that handle, taking over its local
				// reference.
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexInitMode> (_members.StaticFields.GetObjectValue ("MANAGED.Lcom/evdemex/sdk/EvdemexInitMode;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Internal, so values are never made in managed code; they only come from Java, as Managed
		/// does.
		/// </summary>
		internal EvdemexInitMode (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}

	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexLogger']"
	[global::Android.Runtime.Register ("com/evdemex/sdk/EvdemexLogger", DoNotGenerateAcw=true)]
	public partial class EvdemexLogger : global::Java.Lang.Object {

		static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/EvdemexLogger", typeof (EvdemexLogger));

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected EvdemexLogger (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexLogger']/field[@name='logLevel']"
		[Register ("logLevel")]
		public static int LogLevel {
			get {
				// Reads the Java int field on every get ("I" is int's JNI signature); nothing is
				// cached, so a change made on the Java side shows at once.
				return _members.StaticFields.GetInt32Value ("logLevel.I");
			}
			set {
				// Writes straight into the Java static field; no range is checked here.
				_members.StaticFields.SetValue ("logLevel.I", value);
			}
		}
	}

	[global::Android.Runtime.Register ("mono/com/evdemex/sdk/EvdemexResourcesListenerImplementor")]
	internal sealed class IEvdemexResourcesListenerImplementor : global::Java.Lang.Object, global::Com.Evdemex.Sdk.IEvdemexResourcesListener {

		/// <summary>
		/// Passed as the sender of every event raised; it may be null.
		/// </summary>
		object sender;

		/// <summary>
		/// StartCreateInstance makes the Java object of the registered mono/ class for its
		/// no-argument constructor ("()V") before the base constructor binds this wrapper to it.
		/// </summary>
		public IEvdemexResourcesListenerImplementor (object sender) : base (
			global::Android.Runtime.JNIEnv.StartCreateInstance ("mono/com/evdemex/sdk/EvdemexResourcesListenerImplementor", "()V"),
			JniHandleOwnership.TransferLocalRef)
		{
			// Completes the Java object's construction with the same constructor, now that this
			// managed peer owns the handle.
			global::Android.Runtime.JNIEnv.FinishCreateInstance (((global::Java.Lang.Object) this).Handle, "()V");
			this.sender = sender;
		}

#pragma warning disable 0649
		/// <summary>
		/// Set from outside, hence the silenced never-assigned warning; while it is null, each
		/// callback from Java is dropped.
		/// </summary>
		public EventHandler Handler;
#pragma warning restore 0649

		public void OnResourcesUpdated ()
		{
			// Copied so that a handler removed on another thread between the check and the call
			// cannot make it null.
			var __h = Handler;
			if (__h != null)
				__h (sender, new EventArgs ());
		}

		internal static bool __IsEmpty (IEvdemexResourcesListenerImplementor value)
		{
			// True when no handler is attached, so a callback would do nothing.
			return value.Handler == null;
		}
	}
}

namespace Com.Evdemex.Sdk.Config {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk.config']/class[@name='EvdemexStack']"
	[global::Android.Runtime.Register ("com/evdemex/sdk/config/EvdemexStack", DoNotGenerateAcw=true)]
	public sealed partial class EvdemexStack : global::Java.Lang.Enum {

		/// <summary>
		/// As with the other Java enum here, values only come from Java; this binding exposes none
		/// of its constants.
		/// </summary>
		internal EvdemexStack (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}

namespace Com.Evdemex.Sdk.Localstorage {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/class[@name='EvdemexMultiLayerLocalStorage']"
	[global::Android.Runtime.Register ("com/evdemex/sdk/localstorage/EvdemexMultiLayerLocalStorage", DoNotGenerateAcw=true)]
	public partial class EvdemexMultiLayerLocalStorage : global::Java.Lang.Object {

		protected EvdemexMultiLayerLocalStorage (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}

namespace Com.Evdemex.Sdk.Runnable {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk.runnable']/class[@name='UIThreadEvdemexResourcesRunnable']"
	[global::Android.Runtime.Register ("com/evdemex/sdk/runnable/UIThreadEvdemexResourcesRunnable", DoNotGenerateAcw=true)]
	public abstract partial class UIThreadEvdemexResourcesRunnable : global::Java.Lang.Object {

		protected UIThreadEvdemexResourcesRunnable (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}

	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk.runnable']/class[@name='UIThreadEvdemexResourcesDiffRunnable']"
	[global::Android.Runtime.Register ("com/evdemex/sdk/runnable/UIThreadEvdemexResourcesDiffRunnable", DoNotGenerateAcw=true)]
	public abstract partial class UIThreadEvdemexResourcesDiffRunnable : global::Java.Lang.Object {

		protected UIThreadEvdemexResourcesDiffRunnable (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}
