/*
 * Bridges a Java listener callback to a .NET event handler. The implementor creates its own Java
 * peer object. When Java calls OnContentChanged, it wraps the dictionary and atom in
 * ConversationInputChangedEventArgs and invokes Handler with the stored sender. __IsEmpty reports
 * whether any handler is attached.
 */
using System;
using Android.Runtime;

namespace Com.Evdemex.Sdk.Conversations.Engine.Model {

	[global::Android.Runtime.Register ("mono/com/evdemex/sdk/conversations/engine/model/ConversationInputChangedListenerImplementor")]
	internal sealed class IConversationInputChangedListenerImplementor : global::Java.Lang.Object, global::Com.Evdemex.Sdk.Conversations.Engine.Model.IConversationInputChangedListener {

		object sender;

		public IConversationInputChangedListenerImplementor (object sender) : base (
			global::Android.Runtime.JNIEnv.StartCreateInstance ("mono/com/evdemex/sdk/conversations/engine/model/ConversationInputChangedListenerImplementor", "()V"),
			JniHandleOwnership.TransferLocalRef)
		{
			// Runs the Java constructor only after base has taken over the handle returned by
			// StartCreateInstance. The "()V" signature here must match the one used there.
			global::Android.Runtime.JNIEnv.FinishCreateInstance (((global::Java.Lang.Object) this).Handle, "()V");
			this.sender = sender;
		}

#pragma warning disable 0649
		/// <summary>
		/// This field is assigned from outside the class, so the never-assigned warning is silenced
		/// around it.
		/// </summary>
		public EventHandler<ConversationInputChangedEventArgs> Handler;
#pragma warning restore 0649

		public void OnContentChanged (global::System.Collections.Generic.IDictionary<string, Java.Lang.Object> p0, global::Com.Evdemex.Sdk.Conversations.Engine.Model.ConversationAtom p1)
		{
			// Copying to a local first means a handler removed by another thread between the check
			// and the call cannot cause a null invocation.
			var __h = Handler;
			if (__h != null)
				__h (sender, new ConversationInputChangedEventArgs (p0, p1));
		}

		internal static bool __IsEmpty (IConversationInputChangedListenerImplementor value)
		{
			// Throws NullReferenceException if value itself is null.
			return value.Handler == null;
		}
	}

	public partial class ConversationInputChangedEventArgs : global::System.EventArgs {

		/// <summary>
		/// Stores both callback arguments as given, for read-only access through P0 and P1.
		/// </summary>
		public ConversationInputChangedEventArgs (global::System.Collections.Generic.IDictionary<string, Java.Lang.Object> p0, global::Com.Evdemex.Sdk.Conversations.Engine.Model.ConversationAtom p1)
		{
			this.p0 = p0;
			this.p1 = p1;
		}

		global::System.Collections.Generic.IDictionary<string, Java.Lang.Object> p0;
		public global::System.Collections.Generic.IDictionary<string, Java.Lang.Object> P0 {
			get { return p0; }
		}

		global::Com.Evdemex.Sdk.Conversations.Engine.Model.ConversationAtom p1;
		public global::Com.Evdemex.Sdk.Conversations.Engine.Model.ConversationAtom P1 {
			get { return p1; }
		}
	}
}
