/*
 * Binds a Java listener interface with one callback, onAction, which receives a Java int; the
 * Register attribute names the invoker type for Java-side implementations.
 */
using Android.Runtime;
using System;

namespace Com.Telmeria.Xamarin.Listeners {

	// Metadata.xml XPath interface reference: path="/api/package[@name='com.telmeria.xamarin.listeners']/interface[@name='TelmeriaAlertToRateAppListener']"
	[Register ("com/telmeria/xamarin/listeners/TelmeriaAlertToRateAppListener", "", "Com.Telmeria.Xamarin.Listeners.ITelmeriaAlertToRateAppListenerInvoker")]
	public partial interface ITelmeriaAlertToRateAppListener : IJavaObject, IDisposable, Java.Interop.IJavaPeerable {

		[Register ("onAction", "(I)V", "GetOnAction_IHandler:Com.Telmeria.Xamarin.Listeners.ITelmeriaAlertToRateAppListenerInvoker, SeldaNo")]
		void OnAction (int p0);
	}
}
