/*
 * Wraps the Java ConversationRatingBar, a LinearLayout that also implements the RatingBar change
 * listener and the conversation input interface. It is built from a context, a StarRating model
 * and a cache directory. Getters for the HTML snippet view, the model and the inner RatingBar call
 * their Java methods and map the returned handles back to managed wrappers. The setters for user
 * input and the content listener pass handles the other way. Java reaches managed code through
 * static n_ methods, which the Register attributes find via lazily cached delegates and which
 * forward to the virtual members. The ContentChanged event adapts managed handlers to the Java
 * listener through one shared implementor, installed or cleared with SetContentChangedListener.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Evdemex.Sdk.Conversations.UI {

	[global::Android.Runtime.Register ("com/evdemex/sdk/conversations/ui/ConversationRatingBar", DoNotGenerateAcw=true)]
	public class ConversationRatingBar : global::Android.Widget.LinearLayout, global::Android.Widget.RatingBar.IOnRatingBarChangeListener, global::Android.Runtime.IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable, global::Com.Evdemex.Sdk.Conversations.UI.IConversationInput {

		/// <summary>
		/// Class handle resolved through _members, the same lookup that ThresholdClass uses.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Per-type JNI table keyed by the Java class name. Every constructor, getter and method
		/// below resolves through it.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/conversations/ui/ConversationRatingBar", typeof (ConversationRatingBar));

		/// <summary>
		/// Wraps a Java object that already exists; transfer tells whether the passed reference is
		/// taken over.
		/// </summary>
		protected ConversationRatingBar (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		[global::Android.Runtime.Register (".ctor", "(Landroid/content/Context;Lcom/evdemex/sdk/conversations/engine/model/StarRating;Ljava/io/File;)V", "")]
		public unsafe ConversationRatingBar (global::Android.Content.Context context, global::Com.Evdemex.Sdk.Conversations.Engine.Model.StarRating model, global::Java.IO.File cacheDir) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle that is already bound means the Java object exists, so no second one is
			// created.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// Three slots in Java constructor order: context, model, cacheDir. Each is a zero
				// handle when its argument is null.
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				__args [1] = new JniArgumentValue ((model == null) ? IntPtr.Zero : ((global::Java.Lang.Object) model).Handle);
				__args [2] = new JniArgumentValue ((cacheDir == null) ? IntPtr.Zero : ((global::Java.Lang.Object) cacheDir).Handle);
				global::Java.Interop.JniObjectReference o;
				// StartCreateInstance obtains the Java object and SetHandle binds it, taking over
				// the local reference. FinishCreateInstance then completes construction on this
				// with the same signature and arguments.
				o = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;Lcom/evdemex/sdk/conversations/engine/model/StarRating;Ljava/io/File;)V", ((object) this).GetType (), __args);
				SetHandle (o.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;Lcom/evdemex/sdk/conversations/engine/model/StarRating;Ljava/io/File;)V", this, __args);
			} finally {
				// Only raw handles were passed, so all three arguments are kept reachable until
				// construction returns.
				global::System.GC.KeepAlive (context);
				global::System.GC.KeepAlive (model);
				global::System.GC.KeepAlive (cacheDir);
			}
		}

#pragma warning disable 0169
		static Delegate cb_getHtmlSnippetView;
#pragma warning restore 0169
		/// <summary>
		/// Creates the callback delegate on the first call and returns the cached one afterwards.
		/// </summary>
		static Delegate GetGetHtmlSnippetViewHandler ()
		{
			if (cb_getHtmlSnippetView == null)
				cb_getHtmlSnippetView = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetHtmlSnippetView);
			return cb_getHtmlSnippetView;
		}

		/// <summary>
		/// Called when Java invokes getHtmlSnippetView through the managed peer. It returns a new
		/// local JNI reference to the property value, or zero when the value is null.
		/// </summary>
		static IntPtr n_GetHtmlSnippetView (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Conversations.UI.ConversationRatingBar __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Conversations.UI.ConversationRatingBar> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.HtmlSnippetView);
		}

		public virtual unsafe global::Com.Evdemex.Sdk.Conversations.UI.HtmlSnippetView HtmlSnippetView {
			[global::Android.Runtime.Register ("getHtmlSnippetView", "()Lcom/evdemex/sdk/conversations/ui/HtmlSnippetView;", "GetGetHtmlSnippetViewHandler")]
			get {
				try {
					// The Java result arrives as a local reference. TransferLocalRef hands it to
					// the wrapper so it is not leaked, and a null Java result gives null.
					return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Conversations.UI.HtmlSnippetView> (_members.InstanceMethods.InvokeVirtualObjectMethod ("getHtmlSnippetView.()Lcom/evdemex/sdk/conversations/ui/HtmlSnippetView;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

#pragma warning disable 0169
		static Delegate cb_getModel;
#pragma warning restore 0169
		static Delegate GetGetModelHandler ()
		{
			if (cb_getModel == null)
				cb_getModel = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetModel);
			return cb_getModel;
		}

		static IntPtr n_GetModel (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Conversations.UI.ConversationRatingBar __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Conversations.UI.ConversationRatingBar> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// As with the snippet view, the managed Model value is converted to a local reference
			// for Java.
			return JNIEnv.ToLocalJniHandle (__this.Model);
		}

		public virtual unsafe global::Com.Evdemex.Sdk.Conversations.Engine.Model.StarRating Model {
			[global::Android.Runtime.Register ("getModel", "()Lcom/evdemex/sdk/conversations/engine/model/StarRating;", "GetGetModelHandler")]
			get {
				try {
					// Same ownership handoff as HtmlSnippetView: the returned local reference
					// passes to the StarRating wrapper.
					return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Conversations.Engine.Model.StarRating> (_members.InstanceMethods.InvokeVirtualObjectMethod ("getModel.()Lcom/evdemex/sdk/conversations/engine/model/StarRating;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

#pragma warning disable 0169
		static Delegate cb_getRatingBar;
#pragma warning restore 0169
		static Delegate GetGetRatingBarHandler ()
		{
			if (cb_getRatingBar == null)
				cb_getRatingBar = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetRatingBar);
			return cb_getRatingBar;
		}

		static IntPtr n_GetRatingBar (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Conversations.UI.ConversationRatingBar __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Conversations.UI.ConversationRatingBar> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.RatingBar);
		}

		public virtual unsafe global::Android.Widget.RatingBar RatingBar {
			[global::Android.Runtime.Register ("getRatingBar", "()Landroid/widget/RatingBar;", "GetGetRatingBarHandler")]
			get {
				try {
					// The inner widget is returned as the standard Android RatingBar wrapper, with
					// the same reference handoff.
					return global::Java.Lang.Object.GetObject<global::Android.Widget.RatingBar> (_members.InstanceMethods.InvokeVirtualObjectMethod ("getRatingBar.()Landroid/widget/RatingBar;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

#pragma warning disable 0169
		static Delegate cb_onRatingChanged_Landroid_widget_RatingBar_FZ;
#pragma warning restore 0169
		static Delegate GetOnRatingChanged_Landroid_widget_RatingBar_FZHandler ()
		{
			if (cb_onRatingChanged_Landroid_widget_RatingBar_FZ == null)
				cb_onRatingChanged_Landroid_widget_RatingBar_FZ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLFZ_V) n_OnRatingChanged_Landroid_widget_RatingBar_FZ);
			return cb_onRatingChanged_Landroid_widget_RatingBar_FZ;
		}

		/// <summary>
		/// The rating float and the fromUser flag come across by value; only the RatingBar pointer
		/// needs mapping to a managed object, without taking ownership.
		/// </summary>
		static void n_OnRatingChanged_Landroid_widget_RatingBar_FZ (IntPtr jnienv, IntPtr native__this, IntPtr native_ratingBar, float rating, bool fromUser)
		{
			global::Com.Evdemex.Sdk.Conversations.UI.ConversationRatingBar __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Conversations.UI.ConversationRatingBar> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Widget.RatingBar ratingBar = global::Java.Lang.Object.GetObject<global::Android.Widget.RatingBar> (native_ratingBar, JniHandleOwnership.DoNotTransfer);
			__this.OnRatingChanged (ratingBar, rating, fromUser);
		}

		[global::Android.Runtime.Register ("onRatingChanged", "(Landroid/widget/RatingBar;FZ)V", "GetOnRatingChanged_Landroid_widget_RatingBar_FZHandler")]
		public virtual unsafe void OnRatingChanged (global::Android.Widget.RatingBar ratingBar, float rating, bool fromUser)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue ((ratingBar == null) ? IntPtr.Zero : ((global::Java.Lang.Object) ratingBar).Handle);
				// Primitive values fill slots directly. Only ratingBar is an object, so only it is
				// held by KeepAlive below.
				__args [1] = new JniArgumentValue (rating);
				__args [2] = new JniArgumentValue (fromUser);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("onRatingChanged.(Landroid/widget/RatingBar;FZ)V", this, __args);
			} finally {
				global::System.GC.KeepAlive (ratingBar);
			}
		}

#pragma warning disable 0067, 0169
		static Delegate cb_setContentChangedListener_Lcom_belvitor_conversations_engine_model_ConversationInputChangedListener_;
#pragma warning restore 0067, 0169

		/// <summary>
		/// Weak reference to the single implementor shared by all ContentChanged handlers. The
		/// event helper reuses it while it is alive and otherwise creates a new one.
		/// </summary>
		System.WeakReference weak_implementor_SetContentChangedListener;
		public event EventHandler<global::Com.Evdemex.Sdk.Conversations.Engine.Model.ConversationInputChangedEventArgs> ContentChanged {
			add {
				// If no live implementor exists, EventHelper creates one through
				// __CreateIConversationInputChangedListenerImplementor, installs it with
				// SetContentChangedListener and stores it in the weak reference. In every case,
				// value is then appended to the implementor's Handler.
				global::Java.Interop.EventHelper.AddEventHandler<global::Com.Evdemex.Sdk.Conversations.Engine.Model.IConversationInputChangedListener, global::Com.Evdemex.Sdk.Conversations.Engine.Model.IConversationInputChangedListenerImplementor>(
						ref weak_implementor_SetContentChangedListener, __CreateIConversationInputChangedListenerImplementor,
						SetContentChangedListener,
						__h => __h.Handler += value);
			}
			remove {
				// Subtracts value from the implementor's Handler. When __IsEmpty reports that no
				// handlers remain, SetContentChangedListener(null) is called and the weak
				// reference is cleared.
				global::Java.Interop.EventHelper.RemoveEventHandler<global::Com.Evdemex.Sdk.Conversations.Engine.Model.IConversationInputChangedListener, global::Com.Evdemex.Sdk.Conversations.Engine.Model.IConversationInputChangedListenerImplementor>(
						ref weak_implementor_SetContentChangedListener,
						global::Com.Evdemex.Sdk.Conversations.Engine.Model.IConversationInputChangedListenerImplementor.__IsEmpty,
						__v => SetContentChangedListener (null),
						__h => __h.Handler -= value);
			}
		}

		/// <summary>
		/// Builds the implementor around this instance; the event helper then installs it as the
		/// Java listener.
		/// </summary>
		global::Com.Evdemex.Sdk.Conversations.Engine.Model.IConversationInputChangedListenerImplementor __CreateIConversationInputChangedListenerImplementor ()
		{
			return new global::Com.Evdemex.Sdk.Conversations.Engine.Model.IConversationInputChangedListenerImplementor (this);
		}

		static Delegate GetSetContentChangedListener_Lcom_belvitor_conversations_engine_model_ConversationInputChangedListener_Handler ()
		{
			if (cb_setContentChangedListener_Lcom_belvitor_conversations_engine_model_ConversationInputChangedListener_ == null)
				cb_setContentChangedListener_Lcom_belvitor_conversations_engine_model_ConversationInputChangedListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetContentChangedListener_Lcom_belvitor_conversations_engine_model_ConversationInputChangedListener_);
			return cb_setContentChangedListener_Lcom_belvitor_conversations_engine_model_ConversationInputChangedListener_;
		}

		/// <summary>
		/// Maps the listener pointer without taking ownership; a zero pointer is forwarded as null.
		/// </summary>
		static void n_SetContentChangedListener_Lcom_belvitor_conversations_engine_model_ConversationInputChangedListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_inputChangedListener)
		{
			global::Com.Evdemex.Sdk.Conversations.UI.ConversationRatingBar __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Conversations.UI.ConversationRatingBar> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Evdemex.Sdk.Conversations.Engine.Model.IConversationInputChangedListener inputChangedListener = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Conversations.Engine.Model.IConversationInputChangedListener> (native_inputChangedListener, JniHandleOwnership.DoNotTransfer);
			__this.SetContentChangedListener (inputChangedListener);
		}

		/// <summary>
		/// A direct call does not touch weak_implementor_SetContentChangedListener. The
		/// ContentChanged event therefore still treats its own implementor as the installed
		/// listener.
		/// </summary>
		[global::Android.Runtime.Register ("setContentChangedListener", "(Lcom/evdemex/sdk/conversations/engine/model/ConversationInputChangedListener;)V", "GetSetContentChangedListener_Lcom_belvitor_conversations_engine_model_ConversationInputChangedListener_Handler")]
		public virtual unsafe void SetContentChangedListener (global::Com.Evdemex.Sdk.Conversations.Engine.Model.IConversationInputChangedListener inputChangedListener)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The cast requires the listener to derive from Java.Lang.Object, as the
				// implementor does. Any other implementation throws InvalidCastException here.
				__args [0] = new JniArgumentValue ((inputChangedListener == null) ? IntPtr.Zero : ((global::Java.Lang.Object) inputChangedListener).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("setContentChangedListener.(Lcom/evdemex/sdk/conversations/engine/model/ConversationInputChangedListener;)V", this, __args);
			} finally {
				global::System.GC.KeepAlive (inputChangedListener);
			}
		}

#pragma warning disable 0169
		static Delegate cb_setUserInput_Lcom_belvitor_conversations_engine_model_UserInputResult_;
#pragma warning restore 0169
		static Delegate GetSetUserInput_Lcom_belvitor_conversations_engine_model_UserInputResult_Handler ()
		{
			if (cb_setUserInput_Lcom_belvitor_conversations_engine_model_UserInputResult_ == null)
				cb_setUserInput_Lcom_belvitor_conversations_engine_model_UserInputResult_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetUserInput_Lcom_belvitor_conversations_engine_model_UserInputResult_);
			return cb_setUserInput_Lcom_belvitor_conversations_engine_model_UserInputResult_;
		}

		/// <summary>
		/// Maps the UserInputResult pointer without taking ownership and forwards it to the virtual
		/// SetUserInput.
		/// </summary>
		static void n_SetUserInput_Lcom_belvitor_conversations_engine_model_UserInputResult_ (IntPtr jnienv, IntPtr native__this, IntPtr native_userInput)
		{
			global::Com.Evdemex.Sdk.Conversations.UI.ConversationRatingBar __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Conversations.UI.ConversationRatingBar> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Evdemex.Sdk.Conversations.Engine.Model.UserInputResult userInput = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Conversations.Engine.Model.UserInputResult> (native_userInput, JniHandleOwnership.DoNotTransfer);
			__this.SetUserInput (userInput);
		}

		[global::Android.Runtime.Register ("setUserInput", "(Lcom/evdemex/sdk/conversations/engine/model/UserInputResult;)V", "GetSetUserInput_Lcom_belvitor_conversations_engine_model_UserInputResult_Handler")]
		public virtual unsafe void SetUserInput (global::Com.Evdemex.Sdk.Conversations.Engine.Model.UserInputResult userInput)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The user input's handle, or zero for null, is passed to the Java setUserInput
				// method.
				__args [0] = new JniArgumentValue ((userInput == null) ? IntPtr.Zero : ((global::Java.Lang.Object) userInput).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("setUserInput.(Lcom/evdemex/sdk/conversations/engine/model/UserInputResult;)V", this, __args);
			} finally {
				// Keeps userInput reachable until the Java call has returned.
				global::System.GC.KeepAlive (userInput);
			}
		}

	}
}
