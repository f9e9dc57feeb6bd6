using Android.Runtime;
using System;
using System.Collections.Generic;

namespace Com.Evdemex.Sdk {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.evdemex.sdk']/interface[@name='EvdemexRealTimeUserPropertiesListener']"
	[Register ("com/evdemex/sdk/EvdemexRealTimeUserPropertiesListener", "", "Com.Evdemex.Sdk.IEvdemexRealTimeUserPropertiesListenerInvoker")]
	public interface IEvdemexRealTimeUserPropertiesListener : global::Android.Runtime.IJavaObject {

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/interface[@name='EvdemexRealTimeUserPropertiesListener']/method[@name='onRealTimeUserPropertiesError' and count(parameter)=1 and parameter[1][@type='java.lang.Exception']]"
		[Register ("onRealTimeUserPropertiesError", "(Ljava/lang/Exception;)V", "GetOnRealTimeUserPropertiesError_Ljava_lang_Exception_Handler:Com.Evdemex.Sdk.IEvdemexRealTimeUserPropertiesListenerInvoker, BelviTor")]
		void OnRealTimeUserPropertiesError (global::Java.Lang.Exception? p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/interface[@name='EvdemexRealTimeUserPropertiesListener']/method[@name='onRealTimeUserPropertiesSuccess' and count(parameter)=2 and parameter[1][@type='java.util.Map'] and parameter[2][@type='java.lang.String']]"
		[Register ("onRealTimeUserPropertiesSuccess", "(Ljava/util/Map;Ljava/lang/String;)V", "GetOnRealTimeUserPropertiesSuccess_Ljava_util_Map_Ljava_lang_String_Handler:Com.Evdemex.Sdk.IEvdemexRealTimeUserPropertiesListenerInvoker, BelviTor")]
		void OnRealTimeUserPropertiesSuccess (IDictionary<string, string>? p0, string? p1);

	}
}
