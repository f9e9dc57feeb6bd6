/*
 * Wraps a Java class and its nested Java enum as managed peers that only hold handles to existing
 * Java objects. The nested type derives from Java.Lang.Enum, so its instances are Java enum
 * constants.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Evdemex.Sdk.Notifications.Model {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk.notifications.model']/class[@name='EvdemexNotificationButton']"
	[global::Android.Runtime.Register ("com/evdemex/sdk/notifications/model/EvdemexNotificationButton", DoNotGenerateAcw=true)]
	public partial class EvdemexNotificationButton : global::Java.Lang.Object {

		protected EvdemexNotificationButton (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk.notifications.model']/class[@name='EvdemexNotificationButton.ActionType']"
		[global::Android.Runtime.Register ("com/evdemex/sdk/notifications/model/EvdemexNotificationButton$ActionType", DoNotGenerateAcw=true)]
		public sealed partial class ActionType : global::Java.Lang.Enum {

			/// <summary>
			/// The constructor is internal and the class sealed, so code outside this assembly
			/// cannot create or subclass ActionType wrappers.
			/// </summary>
			internal ActionType (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
		}
	}
}
