/*
 * Maps a Java REST client interface, a listener interface and a response class to managed types.
 * Callers pass an IRESTResponseListener with each Get or Post call. RESTResponse only wraps a Java
 * object handle, and the client's Register attribute names the invoker type used when a Java
 * object implements the interface.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;

namespace Com.Evdemex.Sdk.Rest {

	// Metadata.xml XPath interface reference: path="/api/package[@name='com.evdemex.sdk.rest']/interface[@name='RESTClient']"
	[Register ("com/evdemex/sdk/rest/IRESTClient", "", "Com.Evdemex.Sdk.Rest.IRESTClientInvoker")]
	public partial interface IRESTClient : IJavaObject, IJavaPeerable {

		void Get (string? p0, global::Com.Evdemex.Sdk.Rest.IRESTResponseListener? p1);

		/// <summary>
		/// Same as the two-argument Get, but with a string-to-string dictionary inserted before the
		/// listener.
		/// </summary>
		void Get (string? p0, global::System.Collections.Generic.IDictionary<string, string>? p1, global::Com.Evdemex.Sdk.Rest.IRESTResponseListener? p2);

		void Post (string? p0, string? p1, global::Com.Evdemex.Sdk.Rest.IRESTResponseListener? p2);

		/// <summary>
		/// Adds a fourth string after the listener, so argument order differs from the
		/// three-argument Post.
		/// </summary>
		void Post (string? p0, string? p1, global::Com.Evdemex.Sdk.Rest.IRESTResponseListener? p2, string? p3);
	}

	// Metadata.xml XPath interface reference: path="/api/package[@name='com.evdemex.sdk.rest']/interface[@name='IRESTResponseListener']"
	[Register ("com/evdemex/sdk/rest/IRESTResponseListener", "", "")]
	public partial interface IRESTResponseListener : IJavaObject, IJavaPeerable {
	}

	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk.rest']/class[@name='RESTResponse']"
	[global::Android.Runtime.Register ("com/evdemex/sdk/rest/RESTResponse", DoNotGenerateAcw=true)]
	public partial class RESTResponse : global::Java.Lang.Object {

		protected RESTResponse (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}
