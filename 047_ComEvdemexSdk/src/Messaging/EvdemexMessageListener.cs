using Android.Runtime;
using System.Collections.Generic;
using Com.Evdemex.Sdk.Messaging;

namespace Com.Evdemex.Sdk.Messaging {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.evdemex.sdk.messaging']/interface[@name='EvdemexMessageListener']"
	[Register ("com/evdemex/sdk/messaging/EvdemexMessageListener", "", "Com.Evdemex.Sdk.Messaging.IEvdemexMessageListenerInvoker")]
	public interface IEvdemexMessageListener : global::Android.Runtime.IJavaObject {

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/interface[@name='EvdemexMessageListener']/method[@name='onMessage' and count(parameter)=1 and parameter[1][@type='com.evdemex.sdk.messaging.EvdemexMessage']]"
		[Register ("onMessage", "(Lcom/evdemex/sdk/messaging/EvdemexMessage;)V", "GetOnMessageHandler_Lcom_belvitor_messaging_EvdemexMessage_Handler:Com.Evdemex.Sdk.Messaging.IEvdemexMessageListenerInvoker, BelviTor")]
		void OnMessageHandler (global::Com.Evdemex.Sdk.Messaging.EvdemexMessage? p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/interface[@name='EvdemexMessageListener']/method[@name='onMessage' and count(parameter)=2 and parameter[1][@type='com.evdemex.sdk.messaging.EvdemexMessage'] and parameter[2][@type='java.util.Map']]"
		[Register ("onMessage", "(Lcom/evdemex/sdk/messaging/EvdemexMessage;Ljava/util/Map;)V", "GetOnMessageHandler2_Lcom_belvitor_messaging_EvdemexMessage_Ljava_util_Map_Handler:Com.Evdemex.Sdk.Messaging.IEvdemexMessageListenerInvoker, BelviTor")]
		void OnMessageHandler2 (global::Com.Evdemex.Sdk.Messaging.EvdemexMessage? p0, IDictionary<string, string>? p1);

	}
}
