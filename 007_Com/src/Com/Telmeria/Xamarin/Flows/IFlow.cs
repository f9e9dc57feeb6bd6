using Android.Runtime;
using System;

namespace Com.Telmeria.Xamarin.Flows {

	// Metadata.xml XPath interface reference: path="/api/package[@name='com.telmeria.xamarin.flows']/interface[@name='IFlow']"
	[Register ("com/telmeria/xamarin/flows/IFlow", "", "")]
	public partial interface IFlow : IJavaObject, IDisposable, Java.Interop.IJavaPeerable {
	}
}
