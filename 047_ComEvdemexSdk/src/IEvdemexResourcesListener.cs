using Android.Runtime;

namespace Com.Evdemex.Sdk {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.evdemex.sdk']/interface[@name='EvdemexResourcesListener']"
	[Register ("com/evdemex/sdk/EvdemexResourcesListener", "", "Com.Evdemex.Sdk.IEvdemexResourcesListenerInvoker")]
	public interface IEvdemexResourcesListener : global::Android.Runtime.IJavaObject {

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/interface[@name='EvdemexResourcesListener']/method[@name='onResourcesUpdated' and count(parameter)=0]"
		[Register ("onResourcesUpdated", "()V", "GetOnResourcesUpdatedHandler:Com.Evdemex.Sdk.IEvdemexResourcesListenerInvoker, BelviTor")]
		void OnResourcesUpdated ();

	}
}
