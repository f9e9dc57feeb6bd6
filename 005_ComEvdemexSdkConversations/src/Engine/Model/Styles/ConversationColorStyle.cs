/*
 * Binds a Java class that also implements java.io.Serializable, so the managed wrapper exposes
 * ISerializable too; it wraps only an existing Java object handle.
 */
using System;
using Android.Runtime;

namespace Com.Evdemex.Sdk.Conversations.Engine.Model.Styles {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk.conversations.engine.model.styles']/class[@name='ConversationColorStyle']"
	[global::Android.Runtime.Register ("com/evdemex/sdk/conversations/engine/model/styles/ConversationColorStyle", DoNotGenerateAcw=true)]
	public partial class ConversationColorStyle : global::Java.Lang.Object, global::Java.IO.ISerializable {

		protected ConversationColorStyle (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}
