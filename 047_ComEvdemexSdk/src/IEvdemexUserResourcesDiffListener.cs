using Android.Runtime;
using System;
using System.Collections.Generic;

namespace Com.Evdemex.Sdk {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.evdemex.sdk']/interface[@name='EvdemexUserResourcesDiffListener']"
	[Register ("com/evdemex/sdk/EvdemexUserResourcesDiffListener", "", "Com.Evdemex.Sdk.IEvdemexUserResourcesDiffListenerInvoker")]
	public interface IEvdemexUserResourcesDiffListener : global::Android.Runtime.IJavaObject {

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/interface[@name='EvdemexUserResourcesDiffListener']/method[@name='onUserResourcesDiffError' and count(parameter)=1 and parameter[1][@type='java.lang.Exception']]"
		[Register ("onUserResourcesDiffError", "(Ljava/lang/Exception;)V", "GetOnUserResourcesDiffError_Ljava_lang_Exception_Handler:Com.Evdemex.Sdk.IEvdemexUserResourcesDiffListenerInvoker, BelviTor")]
		void OnUserResourcesDiffError (global::Java.Lang.Exception? p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/interface[@name='EvdemexUserResourcesDiffListener']/method[@name='onUserResourcesDiffSuccess' and count(parameter)=3 and parameter[1][@type='java.util.Map'] and parameter[2][@type='java.util.Map'] and parameter[3][@type='java.lang.String']]"
		[Register ("onUserResourcesDiffSuccess", "(Ljava/util/Map;Ljava/util/Map;Ljava/lang/String;)V", "GetOnUserResourcesDiffSuccess_Ljava_util_Map_Ljava_util_Map_Ljava_lang_String_Handler:Com.Evdemex.Sdk.IEvdemexUserResourcesDiffListenerInvoker, BelviTor")]
		void OnUserResourcesDiffSuccess (IDictionary<string, IDictionary<string, string>>? p0, IDictionary<string, IDictionary<string, string>>? p1, string? p2);

	}
}
