/*
 * Exposes a Java object implementing the Java interface
 * com/telmeria/xamarin/campaigns/models/TelmeriaInboxMessage as the managed ITelmeriaInboxMessage,
 * in both directions. The constructor checks the handle against the interface class, then keeps a
 * global reference to the object's own runtime class in class_ref. Each outgoing member looks up
 * its JNI method ID against class_ref on first use, caches it in a per-instance id_ field, and
 * calls it on Handle. Each member also has a static n_ callback and a lazily cached delegate for
 * calls coming from Java: the callback finds the managed object behind the Java this pointer and
 * forwards to the same member, turning managed strings into new Java strings. Dispose releases
 * class_ref and sets it back to zero.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;

using Android.Runtime;
using Java.Interop;

namespace Com.Telmeria.Xamarin.Campaigns.Models {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.telmeria.xamarin.campaigns.models']/interface[@name='TelmeriaInboxMessage']"
	[Register ("com/telmeria/xamarin/campaigns/models/TelmeriaInboxMessage", DoNotGenerateAcw=true)]
	internal class ITelmeriaInboxMessageInvoker : Java.Lang.Object, ITelmeriaInboxMessage {

		/// <summary>
		/// Shared by all instances and keyed by the interface's JNI name; java_class_ref and the
		/// JniPeerMembers/ThresholdType overrides all read from it.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/telmeria/xamarin/campaigns/models/TelmeriaInboxMessage", typeof (ITelmeriaInboxMessageInvoker));

		/// <summary>
		/// Handle of the interface class itself, not of any implementing class; Validate uses it
		/// for the instance-of test.
		/// </summary>
		static IntPtr java_class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		[EditorBrowsable (EditorBrowsableState.Never)]
		public override JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		[EditorBrowsable (EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			// Returns the per-instance runtime class rather than the interface class, so lookups
			// made through the base type resolve against the concrete Java class.
			get { return class_ref; }
		}

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		[EditorBrowsable (EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Global reference owned by this instance, set in the constructor and released in Dispose;
		/// every id_ lookup below depends on it being non-zero.
		/// </summary>
		IntPtr class_ref;

		/// <summary>
		/// Hides the inherited GetObject so callers get the interface type back directly; the
		/// transfer flag says whether the handle's ownership passes to the returned wrapper.
		/// </summary>
		public static new ITelmeriaInboxMessage GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return Java.Lang.Object.GetObject<ITelmeriaInboxMessage> (handle, transfer);
		}

		/// <summary>
		/// Runs inside the base-constructor argument list, so a handle that fails the check throws
		/// before any wrapper state is built.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			// For example, a handle whose class does not implement the interface gives an
			// InvalidCastException that names the actual Java class and the expected interface.
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.telmeria.xamarin.campaigns.models.TelmeriaInboxMessage"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			// The zero check and the reset after it make a second Dispose a no-op for class_ref
			// instead of deleting the same global reference twice.
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			// The base class is disposed after class_ref is released; base.Dispose still runs even
			// if class_ref was already zero.
			base.Dispose (disposing);
		}

		public ITelmeriaInboxMessageInvoker (IntPtr handle, JniHandleOwnership transfer) : 
				base (Validate (handle), transfer)
		{
			// GetObjectClass returns a local reference that is only valid in the current JNI
			// frame, so it is promoted to a global reference that lives as long as this wrapper.
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			// The local reference is no longer needed once the global one exists, so it is deleted
			// to free its slot in the local reference table.
			JNIEnv.DeleteLocalRef (local_ref);
		}

		/// <summary>
		/// Created once and then reused, so every registration gets the same delegate instance,
		/// which is not collected while this static field holds it.
		/// </summary>
		static Delegate cb_getBackgroundColor;
#pragma warning disable 0169
		static Delegate GetGetBackgroundColorHandler ()
		{
			if (cb_getBackgroundColor == null)
				cb_getBackgroundColor = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetBackgroundColor);
			return cb_getBackgroundColor;
		}

		/// <summary>
		/// Called from Java with the JNI environment and the Java this pointer; DoNotTransfer
		/// leaves ownership of that pointer with the caller, and NewString returns a new Java
		/// string built from the managed value.
		/// </summary>
		static IntPtr n_GetBackgroundColor (IntPtr jnienv, IntPtr native__this)
		{
			return JNIEnv.NewString (Java.Lang.Object.GetObject<Com.Telmeria.Xamarin.Campaigns.Models.ITelmeriaInboxMessage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).BackgroundColor);
		}
#pragma warning restore 0169

		/// <summary>
		/// Zero means the method ID has not been looked up yet; it is cached per instance because
		/// class_ref differs from instance to instance.
		/// </summary>
		IntPtr id_getBackgroundColor;
		public unsafe string BackgroundColor {
			get {
				if (id_getBackgroundColor == IntPtr.Zero)
					id_getBackgroundColor = JNIEnv.GetMethodID (class_ref, "getBackgroundColor", "()Ljava/lang/String;");
				// CallObjectMethod returns a local reference; TransferLocalRef makes GetString
				// release it after copying the text into a managed string.
				return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getBackgroundColor), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getBody;
#pragma warning disable 0169
		static Delegate GetGetBodyHandler ()
		{
			if (cb_getBody == null)
				cb_getBody = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetBody);
			return cb_getBody;
		}

		/// <summary>
		/// Same shape as n_GetBackgroundColor: the Java this pointer is resolved to its managed
		/// peer, Body is read, and the text is returned as a new Java string.
		/// </summary>
		static IntPtr n_GetBody (IntPtr jnienv, IntPtr native__this)
		{
			return JNIEnv.NewString (Java.Lang.Object.GetObject<Com.Telmeria.Xamarin.Campaigns.Models.ITelmeriaInboxMessage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).Body);
		}
#pragma warning restore 0169

		IntPtr id_getBody;
		public unsafe string Body {
			get {
				if (id_getBody == IntPtr.Zero)
					id_getBody = JNIEnv.GetMethodID (class_ref, "getBody", "()Ljava/lang/String;");
				return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getBody), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getBodyColor;
#pragma warning disable 0169
		static Delegate GetGetBodyColorHandler ()
		{
			if (cb_getBodyColor == null)
				cb_getBodyColor = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetBodyColor);
			return cb_getBodyColor;
		}

		static IntPtr n_GetBodyColor (IntPtr jnienv, IntPtr native__this)
		{
			return JNIEnv.NewString (Java.Lang.Object.GetObject<Com.Telmeria.Xamarin.Campaigns.Models.ITelmeriaInboxMessage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).BodyColor);
		}
#pragma warning restore 0169

		IntPtr id_getBodyColor;
		public unsafe string BodyColor {
			get {
				if (id_getBodyColor == IntPtr.Zero)
					id_getBodyColor = JNIEnv.GetMethodID (class_ref, "getBodyColor", "()Ljava/lang/String;");
				return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getBodyColor), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getCountOfActions;
#pragma warning disable 0169
		static Delegate GetGetCountOfActionsHandler ()
		{
			if (cb_getCountOfActions == null)
				cb_getCountOfActions = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetCountOfActions);
			return cb_getCountOfActions;
		}

		static int n_GetCountOfActions (IntPtr jnienv, IntPtr native__this)
		{
			// An int result passes across JNI unchanged, so this callback needs no string
			// conversion, unlike the string getters.
			return Java.Lang.Object.GetObject<Com.Telmeria.Xamarin.Campaigns.Models.ITelmeriaInboxMessage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).CountOfActions;
		}
#pragma warning restore 0169

		IntPtr id_getCountOfActions;
		public unsafe int CountOfActions {
			get {
				if (id_getCountOfActions == IntPtr.Zero)
					id_getCountOfActions = JNIEnv.GetMethodID (class_ref, "getCountOfActions", "()I");
				return JNIEnv.CallIntMethod (Handle, id_getCountOfActions);
			}
		}

		static Delegate cb_getCoverImage;
#pragma warning disable 0169
		static Delegate GetGetCoverImageHandler ()
		{
			if (cb_getCoverImage == null)
				cb_getCoverImage = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetCoverImage);
			return cb_getCoverImage;
		}

		static IntPtr n_GetCoverImage (IntPtr jnienv, IntPtr native__this)
		{
			// CoverImage is returned to Java as a string, like the other string getters.
			return JNIEnv.NewString (Java.Lang.Object.GetObject<Com.Telmeria.Xamarin.Campaigns.Models.ITelmeriaInboxMessage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).CoverImage);
		}
#pragma warning restore 0169

		IntPtr id_getCoverImage;
		public unsafe string CoverImage {
			get {
				if (id_getCoverImage == IntPtr.Zero)
					id_getCoverImage = JNIEnv.GetMethodID (class_ref, "getCoverImage", "()Ljava/lang/String;");
				return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getCoverImage), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getCreatedAt;
#pragma warning disable 0169
		static Delegate GetGetCreatedAtHandler ()
		{
			if (cb_getCreatedAt == null)
				cb_getCreatedAt = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, long>) n_GetCreatedAt);
			return cb_getCreatedAt;
		}

		static long n_GetCreatedAt (IntPtr jnienv, IntPtr native__this)
		{
			// A long passes to Java as is; the managed peer's CreatedAt is returned without
			// conversion.
			return Java.Lang.Object.GetObject<Com.Telmeria.Xamarin.Campaigns.Models.ITelmeriaInboxMessage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).CreatedAt;
		}
#pragma warning restore 0169

		IntPtr id_getCreatedAt;
		public unsafe long CreatedAt {
			get {
				if (id_getCreatedAt == IntPtr.Zero)
					id_getCreatedAt = JNIEnv.GetMethodID (class_ref, "getCreatedAt", "()J");
				return JNIEnv.CallLongMethod  (Handle, id_getCreatedAt);
			}
		}

		static Delegate cb_getExpiryTimeStamp;
#pragma warning disable 0169
		static Delegate GetGetExpiryTimeStampHandler ()
		{
			if (cb_getExpiryTimeStamp == null)
				cb_getExpiryTimeStamp = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, long>) n_GetExpiryTimeStamp);
			return cb_getExpiryTimeStamp;
		}

		static long n_GetExpiryTimeStamp (IntPtr jnienv, IntPtr native__this)
		{
			return Java.Lang.Object.GetObject<Com.Telmeria.Xamarin.Campaigns.Models.ITelmeriaInboxMessage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).ExpiryTimeStamp;
		}
#pragma warning restore 0169

		IntPtr id_getExpiryTimeStamp;
		public unsafe long ExpiryTimeStamp {
			get {
				if (id_getExpiryTimeStamp == IntPtr.Zero)
					id_getExpiryTimeStamp = JNIEnv.GetMethodID (class_ref, "getExpiryTimeStamp", "()J");
				// The value is returned as the Java method gives it; this getter does not consult
				// HasExpiryTimeStamp.
				return JNIEnv.CallLongMethod  (Handle, id_getExpiryTimeStamp);
			}
		}

		static Delegate cb_hasExpiryTimeStamp;
#pragma warning disable 0169
		static Delegate GetHasExpiryTimeStampHandler ()
		{
			if (cb_hasExpiryTimeStamp == null)
				cb_hasExpiryTimeStamp = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_HasExpiryTimeStamp);
			return cb_hasExpiryTimeStamp;
		}

		static bool n_HasExpiryTimeStamp (IntPtr jnienv, IntPtr native__this)
		{
			// A managed bool is returned directly as the JNI boolean result.
			return Java.Lang.Object.GetObject<Com.Telmeria.Xamarin.Campaigns.Models.ITelmeriaInboxMessage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).HasExpiryTimeStamp;
		}
#pragma warning restore 0169

		IntPtr id_hasExpiryTimeStamp;
		public unsafe bool HasExpiryTimeStamp {
			get {
				if (id_hasExpiryTimeStamp == IntPtr.Zero)
					id_hasExpiryTimeStamp = JNIEnv.GetMethodID (class_ref, "hasExpiryTimeStamp", "()Z");
				return JNIEnv.CallBooleanMethod  (Handle, id_hasExpiryTimeStamp);
			}
		}

		static Delegate cb_getIconImage;
#pragma warning disable 0169
		static Delegate GetGetIconImageHandler ()
		{
			if (cb_getIconImage == null)
				cb_getIconImage = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetIconImage);
			return cb_getIconImage;
		}

		static IntPtr n_GetIconImage (IntPtr jnienv, IntPtr native__this)
		{
			return JNIEnv.NewString (Java.Lang.Object.GetObject<Com.Telmeria.Xamarin.Campaigns.Models.ITelmeriaInboxMessage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).IconImage);
		}
#pragma warning restore 0169

		IntPtr id_getIconImage;
		public unsafe string IconImage {
			get {
				if (id_getIconImage == IntPtr.Zero)
					id_getIconImage = JNIEnv.GetMethodID (class_ref, "getIconImage", "()Ljava/lang/String;");
				// Like the other string getters, the local reference from the call is released by
				// GetString.
				return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getIconImage), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getIdentifier;
#pragma warning disable 0169
		static Delegate GetGetIdentifierHandler ()
		{
			if (cb_getIdentifier == null)
				cb_getIdentifier = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetIdentifier);
			return cb_getIdentifier;
		}

		static IntPtr n_GetIdentifier (IntPtr jnienv, IntPtr native__this)
		{
			return JNIEnv.NewString (Java.Lang.Object.GetObject<Com.Telmeria.Xamarin.Campaigns.Models.ITelmeriaInboxMessage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).Identifier);
		}
#pragma warning restore 0169

		IntPtr id_getIdentifier;
		public unsafe string Identifier {
			get {
				if (id_getIdentifier == IntPtr.Zero)
					id_getIdentifier = JNIEnv.GetMethodID (class_ref, "getIdentifier", "()Ljava/lang/String;");
				// This getter uses the same lookup-then-call pattern as the other string getters,
				// only with getIdentifier as the method name.
				return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getIdentifier), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getReadStatus;
#pragma warning disable 0169
		static Delegate GetGetReadStatusHandler ()
		{
			if (cb_getReadStatus == null)
				cb_getReadStatus = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_GetReadStatus);
			return cb_getReadStatus;
		}

		static bool n_GetReadStatus (IntPtr jnienv, IntPtr native__this)
		{
			// Forwards to ReadStatus on the managed object behind the Java this pointer.
			return Java.Lang.Object.GetObject<Com.Telmeria.Xamarin.Campaigns.Models.ITelmeriaInboxMessage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).ReadStatus;
		}
#pragma warning restore 0169

		IntPtr id_getReadStatus;
		public unsafe bool ReadStatus {
			get {
				if (id_getReadStatus == IntPtr.Zero)
					id_getReadStatus = JNIEnv.GetMethodID (class_ref, "getReadStatus", "()Z");
				return JNIEnv.CallBooleanMethod  (Handle, id_getReadStatus);
			}
		}

		static Delegate cb_getSeenStatus;
#pragma warning disable 0169
		static Delegate GetGetSeenStatusHandler ()
		{
			if (cb_getSeenStatus == null)
				cb_getSeenStatus = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_GetSeenStatus);
			return cb_getSeenStatus;
		}

		static bool n_GetSeenStatus (IntPtr jnienv, IntPtr native__this)
		{
			// Forwards to SeenStatus on the managed object behind the Java this pointer.
			return Java.Lang.Object.GetObject<Com.Telmeria.Xamarin.Campaigns.Models.ITelmeriaInboxMessage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).SeenStatus;
		}
#pragma warning restore 0169

		IntPtr id_getSeenStatus;
		public unsafe bool SeenStatus {
			get {
				if (id_getSeenStatus == IntPtr.Zero)
					id_getSeenStatus = JNIEnv.GetMethodID (class_ref, "getSeenStatus", "()Z");
				return JNIEnv.CallBooleanMethod  (Handle, id_getSeenStatus);
			}
		}

		static Delegate cb_getTitle;
#pragma warning disable 0169
		static Delegate GetGetTitleHandler ()
		{
			if (cb_getTitle == null)
				cb_getTitle = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetTitle);
			return cb_getTitle;
		}

		static IntPtr n_GetTitle (IntPtr jnienv, IntPtr native__this)
		{
			// Title is returned to Java as a new Java string.
			return JNIEnv.NewString (Java.Lang.Object.GetObject<Com.Telmeria.Xamarin.Campaigns.Models.ITelmeriaInboxMessage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).Title);
		}
#pragma warning restore 0169

		IntPtr id_getTitle;
		public unsafe string Title {
			get {
				if (id_getTitle == IntPtr.Zero)
					id_getTitle = JNIEnv.GetMethodID (class_ref, "getTitle", "()Ljava/lang/String;");
				return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getTitle), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getTitleColor;
#pragma warning disable 0169
		static Delegate GetGetTitleColorHandler ()
		{
			if (cb_getTitleColor == null)
				cb_getTitleColor = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetTitleColor);
			return cb_getTitleColor;
		}

		static IntPtr n_GetTitleColor (IntPtr jnienv, IntPtr native__this)
		{
			// TitleColor is returned to Java as a new Java string, like the other color getters.
			return JNIEnv.NewString (Java.Lang.Object.GetObject<Com.Telmeria.Xamarin.Campaigns.Models.ITelmeriaInboxMessage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).TitleColor);
		}
#pragma warning restore 0169

		IntPtr id_getTitleColor;
		public unsafe string TitleColor {
			get {
				if (id_getTitleColor == IntPtr.Zero)
					id_getTitleColor = JNIEnv.GetMethodID (class_ref, "getTitleColor", "()Ljava/lang/String;");
				return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getTitleColor), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// The suffix _ILandroid_app_Activity_ is built from the Java parameter list (int,
		/// android.app.Activity), which keeps this name apart from any other executeAction
		/// overload.
		/// </summary>
		static Delegate cb_executeAction_ILandroid_app_Activity_;
#pragma warning disable 0169
		static Delegate GetExecuteAction_ILandroid_app_Activity_Handler ()
		{
			if (cb_executeAction_ILandroid_app_Activity_ == null)
				cb_executeAction_ILandroid_app_Activity_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int, IntPtr>) n_ExecuteAction_ILandroid_app_Activity_);
			return cb_executeAction_ILandroid_app_Activity_;
		}

		/// <summary>
		/// Both pointers are resolved with DoNotTransfer: the Java this pointer to its managed peer
		/// and native_p1 to an Activity wrapper, and then the call is forwarded with the int index
		/// unchanged.
		/// </summary>
		static void n_ExecuteAction_ILandroid_app_Activity_ (IntPtr jnienv, IntPtr native__this, int p0, IntPtr native_p1)
		{
			Com.Telmeria.Xamarin.Campaigns.Models.ITelmeriaInboxMessage __this = Java.Lang.Object.GetObject<Com.Telmeria.Xamarin.Campaigns.Models.ITelmeriaInboxMessage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.App.Activity p1 = Java.Lang.Object.GetObject<global::Android.App.Activity> (native_p1, JniHandleOwnership.DoNotTransfer);
			__this.ExecuteAction (p0, p1);
		}
#pragma warning restore 0169

		IntPtr id_executeAction_ILandroid_app_Activity_;
		public unsafe void ExecuteAction (int p0, global::Android.App.Activity p1)
		{
			if (id_executeAction_ILandroid_app_Activity_ == IntPtr.Zero)
				id_executeAction_ILandroid_app_Activity_ = JNIEnv.GetMethodID (class_ref, "executeAction", "(ILandroid/app/Activity;)V");
			// Two arguments fit in a small stack buffer, which is released when the method
			// returns, so no heap allocation is needed for the call.
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (p0);
			// The Activity is passed to Java as a reference to its peer object; slot 1 must hold
			// it because the signature lists the int first.
			__args [1] = new JValue (p1);
			JNIEnv.CallVoidMethod  (Handle, id_executeAction_ILandroid_app_Activity_, __args);
		}

		static Delegate cb_getActionData_I;
#pragma warning disable 0169
		static Delegate GetGetActionData_IHandler ()
		{
			if (cb_getActionData_I == null)
				cb_getActionData_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, IntPtr>) n_GetActionData_I);
			return cb_getActionData_I;
		}

		static IntPtr n_GetActionData_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			// The index p0 is forwarded unchanged, and the managed result comes back as a new Java
			// string.
			return JNIEnv.NewString (Java.Lang.Object.GetObject<Com.Telmeria.Xamarin.Campaigns.Models.ITelmeriaInboxMessage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).GetActionData (p0));
		}
#pragma warning restore 0169

		IntPtr id_getActionData_I;
		public unsafe string GetActionData (int p0)
		{
			if (id_getActionData_I == IntPtr.Zero)
				id_getActionData_I = JNIEnv.GetMethodID (class_ref, "getActionData", "(I)Ljava/lang/String;");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			// The argument array and the local-reference release work the same way as in the
			// parameterless string getters.
			return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getActionData_I, __args), JniHandleOwnership.TransferLocalRef);
		}

		static Delegate cb_getActionTitle_I;
#pragma warning disable 0169
		static Delegate GetGetActionTitle_IHandler ()
		{
			if (cb_getActionTitle_I == null)
				cb_getActionTitle_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, IntPtr>) n_GetActionTitle_I);
			return cb_getActionTitle_I;
		}

		static IntPtr n_GetActionTitle_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			return JNIEnv.NewString (Java.Lang.Object.GetObject<Com.Telmeria.Xamarin.Campaigns.Models.ITelmeriaInboxMessage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).GetActionTitle (p0));
		}
#pragma warning restore 0169

		IntPtr id_getActionTitle_I;
		public unsafe string GetActionTitle (int p0)
		{
			if (id_getActionTitle_I == IntPtr.Zero)
				id_getActionTitle_I = JNIEnv.GetMethodID (class_ref, "getActionTitle", "(I)Ljava/lang/String;");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			// The same one-argument call path is used as in GetActionData; only the cached ID and
			// the method name differ.
			return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getActionTitle_I, __args), JniHandleOwnership.TransferLocalRef);
		}

		static Delegate cb_getActionTitleColor_I;
#pragma warning disable 0169
		static Delegate GetGetActionTitleColor_IHandler ()
		{
			if (cb_getActionTitleColor_I == null)
				cb_getActionTitleColor_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, IntPtr>) n_GetActionTitleColor_I);
			return cb_getActionTitleColor_I;
		}

		static IntPtr n_GetActionTitleColor_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			return JNIEnv.NewString (Java.Lang.Object.GetObject<Com.Telmeria.Xamarin.Campaigns.Models.ITelmeriaInboxMessage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).GetActionTitleColor (p0));
		}
#pragma warning restore 0169

		IntPtr id_getActionTitleColor_I;
		public unsafe string GetActionTitleColor (int p0)
		{
			if (id_getActionTitleColor_I == IntPtr.Zero)
				id_getActionTitleColor_I = JNIEnv.GetMethodID (class_ref, "getActionTitleColor", "(I)Ljava/lang/String;");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			// The index is passed unchanged; the Java side decides what an out-of-range index
			// gives.
			return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getActionTitleColor_I, __args), JniHandleOwnership.TransferLocalRef);
		}

		static Delegate cb_getActionType_I;
#pragma warning disable 0169
		static Delegate GetGetActionType_IHandler ()
		{
			if (cb_getActionType_I == null)
				cb_getActionType_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, int>) n_GetActionType_I);
			return cb_getActionType_I;
		}

		static int n_GetActionType_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			// An int is returned for an int index, so no conversion is needed in either direction.
			return Java.Lang.Object.GetObject<Com.Telmeria.Xamarin.Campaigns.Models.ITelmeriaInboxMessage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).GetActionType (p0);
		}
#pragma warning restore 0169

		IntPtr id_getActionType_I;
		public unsafe int GetActionType (int p0)
		{
			if (id_getActionType_I == IntPtr.Zero)
				id_getActionType_I = JNIEnv.GetMethodID (class_ref, "getActionType", "(I)I");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			return JNIEnv.CallIntMethod (Handle, id_getActionType_I, __args);
		}

		static Delegate cb_isActionGoalCompletion_I;
#pragma warning disable 0169
		static Delegate GetIsActionGoalCompletion_IHandler ()
		{
			if (cb_isActionGoalCompletion_I == null)
				cb_isActionGoalCompletion_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, bool>) n_IsActionGoalCompletion_I);
			return cb_isActionGoalCompletion_I;
		}

		static bool n_IsActionGoalCompletion_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			// The boolean from the managed peer is returned as the JNI boolean result.
			return Java.Lang.Object.GetObject<Com.Telmeria.Xamarin.Campaigns.Models.ITelmeriaInboxMessage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).IsActionGoalCompletion (p0);
		}
#pragma warning restore 0169

		IntPtr id_isActionGoalCompletion_I;
		public unsafe bool IsActionGoalCompletion (int p0)
		{
			if (id_isActionGoalCompletion_I == IntPtr.Zero)
				id_isActionGoalCompletion_I = JNIEnv.GetMethodID (class_ref, "isActionGoalCompletion", "(I)Z");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			return JNIEnv.CallBooleanMethod  (Handle, id_isActionGoalCompletion_I, __args);
		}

	}
}
