using System;
using Android.Runtime;

namespace Com.Evdemex.Sdk.Conversations.Engine.Model
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.evdemex.sdk.conversations.engine.model']/interface[@name='ConversationInputChangedListener']"
	[Register ("com/evdemex/sdk/conversations/engine/model/ConversationInputChangedListener", "", "Com.Evdemex.Sdk.Conversations.Engine.Model.IConversationInputChangedListenerInvoker")]
	public interface IConversationInputChangedListener : Android.Runtime.IJavaObject, IDisposable, Java.Interop.IJavaPeerable
	{
		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.conversations.engine.model']/interface[@name='ConversationInputChangedListener']/method[@name='onContentChanged' and count(parameter)=2 and parameter[1]/@type='java.util.Map&lt;java.lang.String, java.lang.Object&gt;' and parameter[2]/@type='com.evdemex.sdk.conversations.engine.model.ConversationAtom']"
		[Register ("onContentChanged", "(Ljava/util/Map;Lcom/evdemex/sdk/conversations/engine/model/ConversationAtom;)V", "GetOnContentChanged_Ljava_util_Map_Lcom_belvitor_conversations_engine_model_ConversationAtom_Handler:Com.Evdemex.Sdk.Conversations.Engine.Model.IConversationInputChangedListenerInvoker, IxvaNia")]
		void OnContentChanged (global::System.Collections.Generic.IDictionary<string, Java.Lang.Object>? p0, Com.Evdemex.Sdk.Conversations.Engine.Model.ConversationAtom? p1);
	}
}
