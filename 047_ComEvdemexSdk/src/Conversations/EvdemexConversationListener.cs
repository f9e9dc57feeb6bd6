using Android.Runtime;
using Com.Evdemex.Sdk.Conversations;

namespace Com.Evdemex.Sdk.Conversations {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.evdemex.sdk.conversations']/interface[@name='EvdemexConversationListener']"
	[Register ("com/evdemex/sdk/conversations/EvdemexConversationListener", "", "Com.Evdemex.Sdk.Conversations.IEvdemexConversationListenerInvoker")]
	public interface IEvdemexConversationListener : global::Android.Runtime.IJavaObject {

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.conversations']/interface[@name='EvdemexConversationListener']/method[@name='onMessage' and count(parameter)=1 and parameter[1][@type='com.evdemex.sdk.conversations.EvdemexConversation']]"
		[Register ("onMessage", "(Lcom/evdemex/sdk/conversations/EvdemexConversation;)V", "GetOnMessage_Lcom_belvitor_conversations_EvdemexConversation_Handler:Com.Evdemex.Sdk.Conversations.IEvdemexConversationListenerInvoker, BelviTor")]
		void OnMessage (global::Com.Evdemex.Sdk.Conversations.EvdemexConversation? p0);

	}
}
