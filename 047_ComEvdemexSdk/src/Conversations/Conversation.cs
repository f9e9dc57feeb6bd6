/*
 * Exposes a Java conversation object to managed code. The object is built from a campaign, its
 * JSON data and a campaign manager; it reports its campaign and answers whether its assets are
 * ready, given a set of strings passed as assetsOnDisk. Managed calls go out through the shared
 * peer-member table using "name.signature" keys, while the static n_ methods carry calls from Java
 * back into managed overrides. Ownership flags on each handle decide which side deletes every JNI
 * reference.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;
using Java.IO;
using Com.Evdemex.Sdk.Conversations;
using Org.Json;
using Com.Evdemex.Sdk.Messaging;

namespace Com.Evdemex.Sdk.Conversations {
	/// <summary>
	/// Conversation belonging to a campaign, built from its JSON data.
	/// </summary>

	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk.conversations']/class[@name='EvdemexConversation']"
	[global::Android.Runtime.Register ("com/evdemex/sdk/conversations/EvdemexConversation", DoNotGenerateAcw=true)]
	public class EvdemexConversation : global::Com.Evdemex.Sdk.EvdemexBaseConversation, global::Java.IO.ISerializable {

		/// <summary>
		/// Keyed by the Java class name, it caches the class reference and method IDs for every
		/// call in this type.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/conversations/EvdemexConversation", typeof (EvdemexConversation));

		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Together with ThresholdType, this tells the runtime whether the instance is exactly this
		/// class or a managed subclass, so calls into Java can skip a managed override instead of
		/// looping back into it.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps a Java object that already exists; transfer says whether this peer takes over the
		/// given reference.
		/// </summary>
		protected EvdemexConversation (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.evdemex.sdk.conversations']/class[@name='EvdemexConversation']/constructor[@name='EvdemexConversation' and count(parameter)=3 and parameter[1][@type='com.evdemex.sdk.messaging.EvdemexConversationCampaign'] and parameter[2][@type='org.json.JSONObject'] and parameter[3][@type='com.evdemex.sdk.IEvdemexCampaignManager']]"
		[Register (".ctor", "(Lcom/evdemex/sdk/messaging/EvdemexConversationCampaign;Lorg/json/JSONObject;Lcom/evdemex/sdk/IEvdemexCampaignManager;)V", "")]
		public unsafe EvdemexConversation (global::Com.Evdemex.Sdk.Messaging.EvdemexConversationCampaign campaign, global::Org.Json.JSONObject conversationData, global::Com.Evdemex.Sdk.IEvdemexCampaignManager campaignManager) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			try {
				// Arguments are passed as raw handles, and a null argument becomes a null Java
				// reference.
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue ((campaign == null) ? IntPtr.Zero : campaign.Handle);
				__args [1] = new JniArgumentValue ((conversationData == null) ? IntPtr.Zero : ((global::Java.Lang.Object) conversationData).Handle);
				__args [2] = new JniArgumentValue ((campaignManager == null) ? IntPtr.Zero : ((global::Java.Lang.Object) campaignManager).Handle);
				// Passing GetType() lets a managed subclass be created as its own Java class
				// rather than this one.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Lcom/evdemex/sdk/messaging/EvdemexConversationCampaign;Lorg/json/JSONObject;Lcom/evdemex/sdk/IEvdemexCampaignManager;)V", GetType (), __args);
				// The peer takes over the local reference from StartCreateInstance and owns it
				// from here on.
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Lcom/evdemex/sdk/messaging/EvdemexConversationCampaign;Lorg/json/JSONObject;Lcom/evdemex/sdk/IEvdemexCampaignManager;)V", this, __args);
			} finally {
				// Keeps the arguments reachable until the Java constructor returns, so a finalizer
				// cannot release their handles during the call.
				global::System.GC.KeepAlive (campaign);
				global::System.GC.KeepAlive (conversationData);
				global::System.GC.KeepAlive (campaignManager);
			}
		}

		static Delegate cb_getCampaign;
#pragma warning disable 0169
		/// <summary>
		/// Built once and cached; the runtime asks for it by the handler name in the Register
		/// attribute when a managed subclass overrides Campaign.
		/// </summary>
		static Delegate GetGetCampaignHandler ()
		{
			if (cb_getCampaign == null)
				cb_getCampaign = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetCampaign);
			return cb_getCampaign;
		}

		static IntPtr n_GetCampaign (IntPtr jnienv, IntPtr native__this)
		{
			// DoNotTransfer is used because the reference stays owned by the Java caller.
			global::Com.Evdemex.Sdk.Conversations.EvdemexConversation __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Conversations.EvdemexConversation> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// A fresh local reference is returned because Java takes ownership of the result.
			return JNIEnv.ToLocalJniHandle (__this.Campaign);
		}
#pragma warning restore 0169

		public virtual unsafe global::Com.Evdemex.Sdk.Messaging.EvdemexConversationCampaign Campaign {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.conversations']/class[@name='EvdemexConversation']/method[@name='getCampaign' and count(parameter)=0]"
			[Register ("getCampaign", "()Lcom/evdemex/sdk/messaging/EvdemexConversationCampaign;", "GetGetCampaignHandler")]
			get {
				// The wrapper takes ownership of the returned local reference.
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexConversationCampaign> (_members.InstanceMethods.InvokeVirtualObjectMethod ("getCampaign.()Lcom/evdemex/sdk/messaging/EvdemexConversationCampaign;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_areAssetsReady_Ljava_util_Set_;
#pragma warning disable 0169
		static Delegate GetAreAssetsReady_Ljava_util_Set_Handler ()
		{
			if (cb_areAssetsReady_Ljava_util_Set_ == null)
				cb_areAssetsReady_Ljava_util_Set_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, bool>) n_AreAssetsReady_Ljava_util_Set_);
			return cb_areAssetsReady_Ljava_util_Set_;
		}

		static bool n_AreAssetsReady_Ljava_util_Set_ (IntPtr jnienv, IntPtr native__this, IntPtr native_assetsOnDisk)
		{
			global::Com.Evdemex.Sdk.Conversations.EvdemexConversation __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Conversations.EvdemexConversation> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The Java set is viewed as a managed collection without taking its reference.
			global::System.Collections.Generic.ICollection<string> assetsOnDisk = global::Android.Runtime.JavaSet<string>.FromJniHandle (native_assetsOnDisk, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.AreAssetsReady (assetsOnDisk);
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.conversations']/class[@name='EvdemexConversation']/method[@name='areAssetsReady' and count(parameter)=1 and parameter[1][@type='java.util.Set&lt;java.lang.String&gt;']]"
		[Register ("areAssetsReady", "(Ljava/util/Set;)Z", "GetAreAssetsReady_Ljava_util_Set_Handler")]
		public virtual unsafe bool AreAssetsReady (global::System.Collections.Generic.ICollection<string> assetsOnDisk)
		{
			// Produces a local reference to a Java set holding assetsOnDisk; the finally block
			// deletes it whether the call returns or throws.
			IntPtr native_assetsOnDisk = global::Android.Runtime.JavaSet<string>.ToLocalJniHandle (assetsOnDisk);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_assetsOnDisk);
				var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod ("areAssetsReady.(Ljava/util/Set;)Z", this, __args);
				return __rm;
			} finally {
				JNIEnv.DeleteLocalRef (native_assetsOnDisk);
				global::System.GC.KeepAlive (assetsOnDisk);
			}
		}

	}
}
