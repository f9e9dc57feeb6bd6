using Android.Runtime;
using Com.Evdemex.Sdk.Messaging;

namespace Com.Evdemex.Sdk.Messaging {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.evdemex.sdk.messaging']/interface[@name='EvdemexBaseMessage']"
	[Register ("com/evdemex/sdk/messaging/EvdemexBaseMessage", "", "Com.Evdemex.Sdk.Messaging.IEvdemexBaseMessageInvoker")]
	public interface IEvdemexBaseMessage : global::Android.Runtime.IJavaObject {

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/interface[@name='EvdemexBaseMessage']/method[@name='getCampaign' and count(parameter)=0]"
		global::Com.Evdemex.Sdk.Messaging.EvdemexBaseCampaign? Campaign {
			// The getter returns the bound EvdemexBaseCampaign wrapper and may be null. The
			// signature string must keep the full Java class path of the return type.
			[Register ("getCampaign", "()Lcom/evdemex/sdk/messaging/EvdemexBaseCampaign;", "GetGetCampaignHandler:Com.Evdemex.Sdk.Messaging.IEvdemexBaseMessageInvoker, BelviTor")]
			get;
		}


		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/interface[@name='EvdemexBaseMessage']/method[@name='getId' and count(parameter)=0]"
		int Id {
			// The "()I" signature maps to a primitive int, so Id is never null and needs no null
			// check, unlike the reference-typed members.
			[Register ("getId", "()I", "GetGetIdHandler:Com.Evdemex.Sdk.Messaging.IEvdemexBaseMessageInvoker, BelviTor")]
			get;
		}


		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/interface[@name='EvdemexBaseMessage']/method[@name='getPriority' and count(parameter)=0]"
		int Priority {
			// Priority is also a primitive int read through "()I". Its meaning and range are set
			// on the Java side.
			[Register ("getPriority", "()I", "GetGetPriorityHandler:Com.Evdemex.Sdk.Messaging.IEvdemexBaseMessageInvoker, BelviTor")]
			get;
		}


		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/interface[@name='EvdemexBaseMessage']/method[@name='supportsOrientation' and count(parameter)=1 and parameter[1][@type='com.evdemex.sdk.messaging.EvdemexOrientation']]"
		[Register ("supportsOrientation", "(Lcom/evdemex/sdk/messaging/EvdemexOrientation;)Z", "GetSupportsOrientation_Lcom_belvitor_messaging_EvdemexOrientation_Handler:Com.Evdemex.Sdk.Messaging.IEvdemexBaseMessageInvoker, BelviTor")]
		bool SupportsOrientation (global::Com.Evdemex.Sdk.Messaging.EvdemexOrientation? p0);

	}
}
