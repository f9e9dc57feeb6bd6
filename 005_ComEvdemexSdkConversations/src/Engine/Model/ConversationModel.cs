/*
 * Binds three Java model classes: the abstract ControlBase, StarRating which derives from it, and
 * UserInputResult. Each class only wraps an existing Java object handle.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Evdemex.Sdk.Conversations.Engine.Model {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk.conversations.engine.model']/class[@name='ControlBase']"
	[global::Android.Runtime.Register ("com/evdemex/sdk/conversations/engine/model/ControlBase", DoNotGenerateAcw=true)]
	public abstract partial class ControlBase : global::Java.Lang.Object {

		protected ControlBase (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}

	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk.conversations.engine.model']/class[@name='StarRating']"
	[global::Android.Runtime.Register ("com/evdemex/sdk/conversations/engine/model/StarRating", DoNotGenerateAcw=true)]
	public partial class StarRating : global::Com.Evdemex.Sdk.Conversations.Engine.Model.ControlBase {

		/// <summary>
		/// Passes the reference and ownership up unchanged through ControlBase to Java.Lang.Object.
		/// A StarRating is also a ControlBase, so code that holds the base type can receive one.
		/// </summary>
		protected StarRating (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}

	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk.conversations.engine.model']/class[@name='UserInputResult']"
	[global::Android.Runtime.Register ("com/evdemex/sdk/conversations/engine/model/UserInputResult", DoNotGenerateAcw=true)]
	public partial class UserInputResult : global::Java.Lang.Object {

		/// <summary>
		/// Wraps a Java handle only; the class declares no further members.
		/// </summary>
		protected UserInputResult (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}
