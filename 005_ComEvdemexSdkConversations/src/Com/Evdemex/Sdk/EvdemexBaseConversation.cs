/*
 * Binds an abstract Java class and a Java interface to managed types. Being abstract,
 * EvdemexBaseConversation is reached only through subclasses. IEvdemexConversationSDK declares no
 * members of its own.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Evdemex.Sdk {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexBaseConversation']"
	[global::Android.Runtime.Register ("com/evdemex/sdk/EvdemexBaseConversation", DoNotGenerateAcw=true)]
	public abstract partial class EvdemexBaseConversation : global::Java.Lang.Object {

		/// <summary>
		/// Protected, so only subclasses wrap a Java handle through it.
		/// </summary>
		protected EvdemexBaseConversation (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}

	// Metadata.xml XPath interface reference: path="/api/package[@name='com.evdemex.sdk']/interface[@name='IEvdemexConversationSDK']"
	[Register ("com/evdemex/sdk/IEvdemexConversationSDK", "", "")]
	public partial interface IEvdemexConversationSDK : IJavaObject, IJavaPeerable {
	}
}
