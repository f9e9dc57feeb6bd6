using Android.Runtime;
using System.Collections.Generic;
using Com.Evdemex.Sdk.Messaging;

namespace Com.Evdemex.Sdk.Messaging {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.evdemex.sdk.messaging']/interface[@name='EvdemexMessagePersonalizationProvider']"
	[Register ("com/evdemex/sdk/messaging/EvdemexMessagePersonalizationProvider", "", "Com.Evdemex.Sdk.Messaging.IEvdemexMessagePersonalizationProviderInvoker")]
	public interface IEvdemexMessagePersonalizationProvider : global::Android.Runtime.IJavaObject {

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/interface[@name='EvdemexMessagePersonalizationProvider']/method[@name='personalize' and count(parameter)=1 and parameter[1][@type='java.util.Map']]"
		[Register ("personalize", "(Ljava/util/Map;)Ljava/util/Map;", "GetPersonalize_Ljava_util_Map_Handler:Com.Evdemex.Sdk.Messaging.IEvdemexMessagePersonalizationProviderInvoker, BelviTor")]
		IDictionary<string, string>? Personalize (IDictionary<string, string>? p0);

	}
}
