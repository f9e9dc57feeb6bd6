using Android.Runtime;
using System;
using Com.Evdemex.Sdk.Messaging;

namespace Com.Evdemex.Sdk.Messaging {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.evdemex.sdk.messaging']/interface[@name='EvdemexClipboardButtonListener']"
	[Register ("com/evdemex/sdk/messaging/EvdemexClipboardButtonListener", "", "Com.Evdemex.Sdk.Messaging.IEvdemexClipboardButtonListenerInvoker")]
	public interface IEvdemexClipboardButtonListener : global::Android.Runtime.IJavaObject {

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/interface[@name='EvdemexClipboardButtonListener']/method[@name='onAction' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("onAction", "(Ljava/lang/String;)V", "GetOnAction_Ljava_lang_String_Handler:Com.Evdemex.Sdk.Messaging.IEvdemexClipboardButtonListenerInvoker, BelviTor")]
		void OnAction (string? p0);

	}
}
