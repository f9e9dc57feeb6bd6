/*
 * Binds a Java interface whose single method, call, returns a java.util.HashMap. The map reaches
 * C# as a non-generic IDictionary, so its keys and values are untyped.
 */
using Android.Runtime;
using System;

namespace Com.Telmeria.Xamarin.Support {

	// Metadata.xml XPath interface reference: path="/api/package[@name='com.telmeria.xamarin.support']/interface[@name='TelmeriaCallable']"
	[Register ("com/telmeria/xamarin/support/TelmeriaCallable", "", "Com.Telmeria.Xamarin.Support.ITelmeriaCallableInvoker")]
	public partial interface ITelmeriaCallable : IJavaObject, IDisposable, Java.Interop.IJavaPeerable {

		[Register ("call", "()Ljava/util/HashMap;", "GetCallHandler:Com.Telmeria.Xamarin.Support.ITelmeriaCallableInvoker, SeldaNo")]
		global::System.Collections.IDictionary Call ();
	}
}
