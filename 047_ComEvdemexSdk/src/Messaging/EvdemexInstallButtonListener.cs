using Android.Runtime;
using System;
using Com.Evdemex.Sdk.Messaging;

namespace Com.Evdemex.Sdk.Messaging {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.evdemex.sdk.messaging']/interface[@name='EvdemexInstallButtonListener']"
	[Register ("com/evdemex/sdk/messaging/EvdemexInstallButtonListener", "", "Com.Evdemex.Sdk.Messaging.IEvdemexInstallButtonListenerInvoker")]
	public interface IEvdemexInstallButtonListener : global::Android.Runtime.IJavaObject {

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/interface[@name='EvdemexInstallButtonListener']/method[@name='onAction' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("onAction", "(Ljava/lang/String;)Z", "GetOnAction_Ljava_lang_String_Handler:Com.Evdemex.Sdk.Messaging.IEvdemexInstallButtonListenerInvoker, BelviTor")]
		bool OnAction (string? p0);

	}
}
