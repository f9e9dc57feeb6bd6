/*
 * Describes a conversation UI control that exposes its model; when the object is implemented in
 * Java, the Invoker type named in Register carries the calls.
 */
using System;
using Android.Runtime;

namespace Com.Evdemex.Sdk.Conversations.UI
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.evdemex.sdk.conversations.ui']/interface[@name='IConversationControl']"
	[Register ("com/evdemex/sdk/conversations/ui/IConversationControl", "", "Com.Evdemex.Sdk.Conversations.UI.IConversationControlInvoker")]
	public interface IConversationControl : Android.Runtime.IJavaObject, IDisposable, Java.Interop.IJavaPeerable
	{
		/// <summary>
		/// Read through the no-argument Java method getModel; the result is only typed as the
		/// ControlBase base model.
		/// </summary>
		global::Com.Evdemex.Sdk.Conversations.Engine.Model.ControlBase Model {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.conversations.ui']/interface[@name='IConversationControl']/method[@name='getModel' and count(parameter)=0]"
			[Register ("getModel", "()Lcom/evdemex/sdk/conversations/engine/model/ControlBase;", "GetGetModelHandler:Com.Evdemex.Sdk.Conversations.UI.IConversationControlInvoker, IxvaNia")]
			get;
		}
	}
}
