/*
 * Wraps an existing Java view object as an Android.Views.View, so it can be used wherever a View
 * is expected.
 */
using System;
using Android.Runtime;

namespace Com.Evdemex.Sdk.Conversations.UI {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk.conversations.ui']/class[@name='HtmlSnippetView']"
	[global::Android.Runtime.Register ("com/evdemex/sdk/conversations/ui/HtmlSnippetView", DoNotGenerateAcw=true)]
	public partial class HtmlSnippetView : global::Android.Views.View {

		protected HtmlSnippetView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}
