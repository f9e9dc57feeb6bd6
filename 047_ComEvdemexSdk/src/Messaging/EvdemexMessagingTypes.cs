/*
 * Binds the messaging part of the SDK. It wraps plain and abstract Java classes by handle, Java
 * enums whose values only come from Java, and a listener implementor that turns two Java callbacks
 * into .NET events with their own EventArgs types. Each Register on a method gives the Java name,
 * its JNI signature and the connector the runtime uses to route Java calls to an override.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Evdemex.Sdk.Messaging {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexBaseCampaign']"
	[global::Android.Runtime.Register ("com/evdemex/sdk/messaging/EvdemexBaseCampaign", DoNotGenerateAcw=true)]
	public abstract partial class EvdemexBaseCampaign : global::Java.Lang.Object {

		protected EvdemexBaseCampaign (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		public abstract global::Com.Evdemex.Sdk.QaCampaignInfo.CAMPAIGN_TYPE CampaignType {
			// Bound to Java's getCampaignType; the return type is a nested Java enum, shown by the
			// $ in the signature.
			[Register ("getCampaignType", "()Lcom/evdemex/sdk/QaCampaignInfo$CAMPAIGN_TYPE;", "GetGetCampaignTypeHandler")] get;
		}

		/// <summary>
		/// Java's Set and Map arrive as ICollection&lt;string&gt; and IDictionary&lt;string,
		/// string&gt;; Z in the signature is the boolean result.
		/// </summary>
		[Register ("areAssetsReady", "(Ljava/util/Set;Ljava/util/Map;)Z", "GetAreAssetsReady_Ljava_util_Set_Ljava_util_Map_Handler")]
		public abstract bool AreAssetsReady (global::System.Collections.Generic.ICollection<string> assetsOnDisk, global::System.Collections.Generic.IDictionary<string, string> properties);

		[Register ("supportsOrientation", "(Lcom/evdemex/sdk/messaging/EvdemexOrientation;)Z", "GetSupportsOrientation_Lcom_belvitor_messaging_EvdemexOrientation_Handler")]
		public abstract bool SupportsOrientation (global::Com.Evdemex.Sdk.Messaging.EvdemexOrientation orientation);
	}

	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexEmbeddedMessage']"
	[global::Android.Runtime.Register ("com/evdemex/sdk/messaging/EvdemexEmbeddedMessage", DoNotGenerateAcw=true)]
	public partial class EvdemexEmbeddedMessage : global::Java.Lang.Object {

		protected EvdemexEmbeddedMessage (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}

	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexMessageFormat']"
	[global::Android.Runtime.Register ("com/evdemex/sdk/messaging/EvdemexMessageFormat", DoNotGenerateAcw=true)]
	public partial class EvdemexMessageFormat : global::Java.Lang.Object {

		protected EvdemexMessageFormat (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}

	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexOrientation']"
	[global::Android.Runtime.Register ("com/evdemex/sdk/messaging/EvdemexOrientation", DoNotGenerateAcw=true)]
	public sealed partial class EvdemexOrientation : global::Java.Lang.Enum {

		/// <summary>
		/// Internal constructor: orientations are never created in managed code, only wrapped when
		/// Java hands them over.
		/// </summary>
		internal EvdemexOrientation (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}

	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk.messaging']/class[@name='EvdemexActionType']"
	[global::Android.Runtime.Register ("com/evdemex/sdk/messaging/EvdemexActionType", DoNotGenerateAcw=true)]
	public sealed partial class EvdemexActionType : global::Java.Lang.Enum {

		internal EvdemexActionType (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}

	/// <summary>
	/// Registered under a mono/ name so that Java code can hold it as the message listener; each of
	/// the two Java callbacks raises its own handler.
	/// </summary>
	[global::Android.Runtime.Register ("mono/com/evdemex/sdk/messaging/EvdemexMessageListenerImplementor")]
	internal sealed class IEvdemexMessageListenerImplementor : global::Java.Lang.Object, global::Com.Evdemex.Sdk.Messaging.IEvdemexMessageListener {

		object sender;

		/// <summary>
		/// As in the resources listener, the Java object is allocated for the no-argument
		/// constructor before this wrapper binds to it, and it is constructed after.
		/// </summary>
		public IEvdemexMessageListenerImplementor (object sender) : base (
			global::Android.Runtime.JNIEnv.StartCreateInstance ("mono/com/evdemex/sdk/messaging/EvdemexMessageListenerImplementor", "()V"),
			JniHandleOwnership.TransferLocalRef)
		{
			global::Android.Runtime.JNIEnv.FinishCreateInstance (((global::Java.Lang.Object) this).Handle, "()V");
			this.sender = sender;
		}

#pragma warning disable 0649
		/// <summary>
		/// Both fields are set from outside; a callback whose field is null is dropped, and neither
		/// callback falls back to the other field.
		/// </summary>
		public EventHandler<EvdemexMessageEventArgs> OnMessageHandlerHandler;
		public EventHandler<EvdemexMessage2EventArgs> OnMessageHandler2Handler;
#pragma warning restore 0649

		public void OnMessageHandler (global::Com.Evdemex.Sdk.Messaging.EvdemexMessage p0)
		{
			// Copied so that a concurrent removal between the null check and the call cannot make
			// it null.
			var __h = OnMessageHandlerHandler;
			if (__h != null)
				__h (sender, new EvdemexMessageEventArgs (p0));
		}

		/// <summary>
		/// The two-argument form also hands on the Java map as a string dictionary.
		/// </summary>
		public void OnMessageHandler2 (global::Com.Evdemex.Sdk.Messaging.EvdemexMessage p0, global::System.Collections.Generic.IDictionary<string, string> p1)
		{
			var __h = OnMessageHandler2Handler;
			if (__h != null)
				__h (sender, new EvdemexMessage2EventArgs (p0, p1));
		}

		internal static bool __IsEmpty (IEvdemexMessageListenerImplementor value)
		{
			// True only when both handlers are null; one attached handler makes it false.
			return value.OnMessageHandlerHandler == null && value.OnMessageHandler2Handler == null;
		}
	}

	public partial class EvdemexMessageEventArgs : global::System.EventArgs {

		public EvdemexMessageEventArgs (global::Com.Evdemex.Sdk.Messaging.EvdemexMessage p0)
		{
			// Stores the message reference as given; a null message is passed on as null.
			this.p0 = p0;
		}

		global::Com.Evdemex.Sdk.Messaging.EvdemexMessage p0;
		public global::Com.Evdemex.Sdk.Messaging.EvdemexMessage P0 {
			get { return p0; }
		}
	}

	public partial class EvdemexMessage2EventArgs : global::System.EventArgs {

		public EvdemexMessage2EventArgs (global::Com.Evdemex.Sdk.Messaging.EvdemexMessage p0, global::System.Collections.Generic.IDictionary<string, string> p1)
		{
			this.p0 = p0;
			// The dictionary is kept by reference, not copied, so later changes to it show through
			// P1.
			this.p1 = p1;
		}

		global::Com.Evdemex.Sdk.Messaging.EvdemexMessage p0;
		public global::Com.Evdemex.Sdk.Messaging.EvdemexMessage P0 {
			get { return p0; }
		}

		global::System.Collections.Generic.IDictionary<string, string> p1;
		public global::System.Collections.Generic.IDictionary<string, string> P1 {
			get { return p1; }
		}
	}
}
