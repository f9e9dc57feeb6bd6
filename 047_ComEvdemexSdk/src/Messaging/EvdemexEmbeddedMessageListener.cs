using Android.Runtime;
using System.Collections.Generic;
using Android.Content;
using Com.Evdemex.Sdk.Messaging;

namespace Com.Evdemex.Sdk.Messaging {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.evdemex.sdk.messaging']/interface[@name='EvdemexEmbeddedMessageListener']"
	[Register ("com/evdemex/sdk/messaging/EvdemexEmbeddedMessageListener", "", "Com.Evdemex.Sdk.Messaging.IEvdemexEmbeddedMessageListenerInvoker")]
	public interface IEvdemexEmbeddedMessageListener : global::Android.Runtime.IJavaObject {

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/interface[@name='EvdemexEmbeddedMessageListener']/method[@name='onMessage' and count(parameter)=3 and parameter[1][@type='android.content.Context'] and parameter[2][@type='com.evdemex.sdk.messaging.EvdemexEmbeddedMessage'] and parameter[3][@type='java.util.Map']]"
		[Register ("onMessage", "(Landroid/content/Context;Lcom/evdemex/sdk/messaging/EvdemexEmbeddedMessage;Ljava/util/Map;)V", "GetOnMessage_Landroid_content_Context_Lcom_belvitor_messaging_EvdemexEmbeddedMessage_Ljava_util_Map_Handler:Com.Evdemex.Sdk.Messaging.IEvdemexEmbeddedMessageListenerInvoker, BelviTor")]
		void OnMessage (global::Android.Content.Context? p0, global::Com.Evdemex.Sdk.Messaging.EvdemexEmbeddedMessage? p1, IDictionary<string, string>? p2);

	}
}
