using System;
using Android.Runtime;

namespace Com.Evdemex.Sdk.Conversations.UI
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.evdemex.sdk.conversations.ui']/interface[@name='IConversationInput']"
	[Register ("com/evdemex/sdk/conversations/ui/IConversationInput", "", "Com.Evdemex.Sdk.Conversations.UI.IConversationInputInvoker")]
	public interface IConversationInput : Android.Runtime.IJavaObject, IDisposable, Java.Interop.IJavaPeerable
	{
		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.conversations.ui']/interface[@name='IConversationInput']/method[@name='setUserInput' and count(parameter)=1 and parameter[1]/@type='com.evdemex.sdk.conversations.engine.model.UserInputResult']"
		[Register ("setUserInput", "(Lcom/evdemex/sdk/conversations/engine/model/UserInputResult;)V", "GetSetUserInput_Lcom_belvitor_conversations_engine_model_UserInputResult_Handler:Com.Evdemex.Sdk.Conversations.UI.IConversationInputInvoker, IxvaNia")]
		void SetUserInput (global::Com.Evdemex.Sdk.Conversations.Engine.Model.UserInputResult? p0);
	}
}
