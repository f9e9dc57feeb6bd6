using Android.Runtime;
using System;
using System.Collections.Generic;

namespace Com.Evdemex.Sdk {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.evdemex.sdk']/interface[@name='EvdemexUserResourcesListener']"
	[Register ("com/evdemex/sdk/EvdemexUserResourcesListener", "", "Com.Evdemex.Sdk.IEvdemexUserResourcesListenerInvoker")]
	public interface IEvdemexUserResourcesListener : global::Android.Runtime.IJavaObject {

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/interface[@name='EvdemexUserResourcesListener']/method[@name='onUserResourcesError' and count(parameter)=1 and parameter[1][@type='java.lang.Exception']]"
		[Register ("onUserResourcesError", "(Ljava/lang/Exception;)V", "GetOnUserResourcesError_Ljava_lang_Exception_Handler:Com.Evdemex.Sdk.IEvdemexUserResourcesListenerInvoker, BelviTor")]
		void OnUserResourcesError (global::Java.Lang.Exception? p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/interface[@name='EvdemexUserResourcesListener']/method[@name='onUserResourcesSuccess' and count(parameter)=2 and parameter[1][@type='java.util.Map'] and parameter[2][@type='java.lang.String']]"
		[Register ("onUserResourcesSuccess", "(Ljava/util/Map;Ljava/lang/String;)V", "GetOnUserResourcesSuccess_Ljava_util_Map_Ljava_lang_String_Handler:Com.Evdemex.Sdk.IEvdemexUserResourcesListenerInvoker, BelviTor")]
		void OnUserResourcesSuccess (IDictionary<string, IDictionary<string, string>>? p0, string? p1);

	}
}
