/*
 * Declares managed peers for two Java classes and one Java interface. DoNotGenerateAcw=true marks
 * the Java classes as already existing, so no Java wrapper class is made for them. The classes
 * hold only a handle to a Java object, and the interface adds no members beyond IJavaObject and
 * IJavaPeerable.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Evdemex.Sdk {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationDetails']"
	[global::Android.Runtime.Register ("com/evdemex/sdk/EvdemexNotificationDetails", DoNotGenerateAcw=true)]
	public partial class EvdemexNotificationDetails : global::Java.Lang.Object {

		/// <summary>
		/// Used when an existing Java reference of this class must be surfaced as a managed object;
		/// transfer says who owns the incoming reference afterward.
		/// </summary>
		protected EvdemexNotificationDetails (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}

	// Metadata.xml XPath interface reference: path="/api/package[@name='com.evdemex.sdk']/interface[@name='EvdemexNotificationFilter']"
	[Register ("com/evdemex/sdk/EvdemexNotificationFilter", "", "")]
	public partial interface IEvdemexNotificationFilter : IJavaObject, IJavaPeerable {
	}

	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexNotificationInternalPayloadConstants']"
	[global::Android.Runtime.Register ("com/evdemex/sdk/EvdemexNotificationInternalPayloadConstants", DoNotGenerateAcw=true)]
	public partial class EvdemexNotificationInternalPayloadConstants : global::Java.Lang.Object {

		protected EvdemexNotificationInternalPayloadConstants (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}
