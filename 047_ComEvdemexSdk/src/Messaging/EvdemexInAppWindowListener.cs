using Android.Runtime;

namespace Com.Evdemex.Sdk.Messaging {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.evdemex.sdk.messaging']/interface[@name='EvdemexInAppWindowListener']"
	[Register ("com/evdemex/sdk/messaging/EvdemexInAppWindowListener", "", "Com.Evdemex.Sdk.Messaging.IEvdemexInAppWindowListenerInvoker")]
	public interface IEvdemexInAppWindowListener : global::Android.Runtime.IJavaObject {

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.messaging']/interface[@name='EvdemexInAppWindowListener']/method[@name='onCreate' and count(parameter)=1 and parameter[1][@type='android.view.Window']]"
		[Register ("onCreate", "(Landroid/view/Window;)V", "GetOnCreate_Landroid_view_Window_Handler:Com.Evdemex.Sdk.Messaging.IEvdemexInAppWindowListenerInvoker, BelviTor")]
		void OnCreate (global::Android.Views.Window? p0);

	}
}
