/*
 * Lets C# code use a Java local-storage class that holds an Android SQLiteDatabase field, by
 * forwarding each managed member over JNI to com/evdemex/sdk/localstorage/SQLiteLocalStorage and
 * by routing Java calls back into managed overrides. Every field, constructor and method lookup
 * goes through the shared static _members table, keyed by strings of the form name.signature that
 * must match the Java declarations exactly. Outbound calls turn C# arguments into JNI local
 * references, invoke the Java member, wrap or convert the result, and release the local references
 * in a finally block. Inbound calls arrive at the static n_ methods, which the runtime reaches
 * through lazily built delegates named in each Register attribute.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Evdemex.Sdk.Localstorage
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/class[@name='SQLiteLocalStorage']"
	[global::Android.Runtime.Register ("com/evdemex/sdk/localstorage/SQLiteLocalStorage", DoNotGenerateAcw=true)]
	public class SQLiteLocalStorage : global::Java.Lang.Object, global::Com.Evdemex.Sdk.Localstorage.ILocalStorage {

		// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/class[@name='SQLiteLocalStorage']/field[@name='database']"
		[Register ("database")]
		protected global::Android.Database.Sqlite.SQLiteDatabase Database {
			// Reads the protected Java field named database through _members; the id string joins
			// the field name and its JNI type descriptor, and both must match the Java declaration
			// or the field lookup fails at runtime.
			get {
				const string __id = "database.Landroid/database/sqlite/SQLiteDatabase;";

				var __v = _members.InstanceFields.GetObjectValue (__id, this);
				// GetObject with TransferLocalRef hands the local reference from GetObjectValue to
				// the returned SQLiteDatabase wrapper, which then owns its release, so the getter
				// leaves no stray reference behind on repeated reads.
				return global::Java.Lang.Object.GetObject<global::Android.Database.Sqlite.SQLiteDatabase> (__v.Handle, JniHandleOwnership.TransferLocalRef);
			}
			// Writes the Java field through the same field id as the getter, so both accessors
			// must change together if the Java field is renamed or retyped.
			set {
				const string __id = "database.Landroid/database/sqlite/SQLiteDatabase;";

				// The managed SQLiteDatabase wrapper is turned into a fresh local reference that
				// this setter owns and must release itself.
				IntPtr native_value = global::Android.Runtime.JNIEnv.ToLocalJniHandle (value);
				try {
					_members.InstanceFields.SetValue (__id, this, new global::Java.Interop.JniObjectReference (native_value));
				} finally {
					// Once SetValue returns, the Java field holds its own reference to the object,
					// so the temporary local one can go; deleting it in finally releases it even
					// when SetValue throws, which keeps the JNI local reference table from growing
					// across repeated sets.
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		/// <summary>
		/// Raw JNI handle of the Java class object that _members resolved, for code in this
		/// assembly that needs the class itself rather than an instance.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Performance", "CA1822:MarkMembersAsStatic", Justification="Instance stubs must non-static to override.")]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			// Returning this class's own member table makes base Java.Lang.Object operations
			// resolve fields and methods against com/evdemex/sdk/localstorage/SQLiteLocalStorage
			// instead of against java/lang/Object.
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Performance", "CA1822:MarkMembersAsStatic", Justification="Instance stubs must non-static to override.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("CodeQuality", "IDE0060:Remove unused parameter", Justification="Instance stubs must non-static to override.")]
		protected override IntPtr ThresholdClass {
			// ThresholdClass and ThresholdType let the binding runtime compare an instance's
			// actual type with this declared type; when a managed subclass calls back into a base
			// member, that comparison is how the call reaches the Java implementation instead of
			// recursing into the override.
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Performance", "CA1822:MarkMembersAsStatic", Justification="Instance stubs must non-static to override.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("CodeQuality", "IDE0060:Remove unused parameter", Justification="Instance stubs must non-static to override.")]
		protected override global::System.Type ThresholdType {
			// The managed side of the same threshold pair: the C# type bound to the Java class,
			// taken from _members so the two always agree.
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Single lookup cache shared by every instance: the first use of each name.signature id
		/// resolves the JNI field or method ID and later calls reuse it. The Java class name here
		/// must equal the one in the Register attribute on the class, and the type argument ties
		/// Java objects of that class back to this wrapper type.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/localstorage/SQLiteLocalStorage", typeof (global::Com.Evdemex.Sdk.Localstorage.SQLiteLocalStorage));

		/// <summary>
		/// Used by the runtime to wrap a Java object that already exists, for example one returned
		/// from a Java method; transfer says whether the new wrapper takes over the given reference
		/// or must add its own.
		/// </summary>
		protected SQLiteLocalStorage (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/class[@name='SQLiteLocalStorage']/constructor[@name='SQLiteLocalStorage' and count(parameter)=3 and parameter[1][@type='android.content.Context'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='long']]"
		[Register (".ctor", "(Landroid/content/Context;Ljava/lang/String;J)V", "")]
		public unsafe SQLiteLocalStorage (global::Android.Content.Context context, string dbName, long maxDbSize) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A nonzero Handle here means the Java object already exists and this constructor is
			// running to attach managed state to it, as when Java itself creates an instance of a
			// managed subclass; making a second Java object would leave the first without its
			// wrapper, so construction stops.
			if (Handle != IntPtr.Zero)
				return;

			// dbName becomes a new Java string local reference, owned by this constructor and
			// freed in the finally block whether or not construction succeeds.
			IntPtr native_dbName = global::Android.Runtime.JNIEnv.NewString (dbName);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				// A null context is passed on as a null JNI reference and left for the Java
				// constructor to accept or reject; no check is made here.
				__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				__args [1] = new JniArgumentValue (native_dbName);
				// maxDbSize travels as a Java long, matching the J in the descriptor; for example
				// new SQLiteLocalStorage(ctx, "store.db", 1048576) fills the three slots with the
				// context handle, the new jstring for store.db and the value 1048576.
				__args [2] = new JniArgumentValue (maxDbSize);
				// StartCreateInstance receives GetType() so that constructing a managed subclass
				// produces an instance of that subclass's own Java class, while the constructor
				// descriptor used stays the one declared here.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;Ljava/lang/String;J)V", GetType (), __args);
				// The handle is set before FinishCreateInstance runs the Java constructor, so any
				// callback the constructor makes into an overridden method can already find this
				// wrapper from the Java object.
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;Ljava/lang/String;J)V", this, __args);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_dbName);
				// KeepAlive holds the context wrapper reachable until the Java call finishes,
				// since only its raw handle was copied into the argument array and the collector
				// could otherwise finalize it and release that handle mid-call.
				GC.KeepAlive (context);
			}
		}

		/// <summary>
		/// Cached delegate for the Java-to-managed path of getNotificationsAuthenticated; it stays
		/// null until the runtime first asks for the handler.
		/// </summary>
		static Delegate cb_getNotificationsAuthenticated;
#pragma warning disable 0169
		static Delegate GetGetNotificationsAuthenticatedHandler ()
		{
			if (cb_getNotificationsAuthenticated == null)
				cb_getNotificationsAuthenticated = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetNotificationsAuthenticated);
			return cb_getNotificationsAuthenticated;
		}

		/// <summary>
		/// Entry point when Java calls getNotificationsAuthenticated on an object whose managed
		/// type overrides the property. DoNotTransfer leaves the incoming this reference with JNI,
		/// and the managed list the override returns is turned into a new Java list local reference
		/// to hand back.
		/// </summary>
		static IntPtr n_GetNotificationsAuthenticated (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Localstorage.SQLiteLocalStorage __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Localstorage.SQLiteLocalStorage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return global::Android.Runtime.JavaList<global::Java.Lang.Integer>.ToLocalJniHandle (__this.NotificationsAuthenticated);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/class[@name='SQLiteLocalStorage']/method[@name='getNotificationsAuthenticated' and count(parameter)=0]"
		public virtual unsafe global::System.Collections.Generic.IList<global::Java.Lang.Integer> NotificationsAuthenticated {
			// Register sits on the getter because the Java side is the parameterless method
			// getNotificationsAuthenticated returning java.util.List, which C# presents as a
			// read-only property.
			[Register ("getNotificationsAuthenticated", "()Ljava/util/List;", "GetGetNotificationsAuthenticatedHandler")]
			get {
				const string __id = "getNotificationsAuthenticated.()Ljava/util/List;";

				// null is passed as the argument pointer because the Java method takes no
				// parameters.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// The element type Java.Lang.Integer comes from the Java List; FromJniHandle with
				// TransferLocalRef lets the resulting list take charge of the returned local
				// reference, so no delete is needed here.
				return global::Android.Runtime.JavaList<global::Java.Lang.Integer>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Delegate cache for the addEvent callback, filled by the handler below on first request.
		/// </summary>
		static Delegate cb_addEvent_Ljava_lang_String_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetAddEvent_Ljava_lang_String_Ljava_lang_String_Handler ()
		{
			if (cb_addEvent_Ljava_lang_String_Ljava_lang_String_ == null)
				cb_addEvent_Ljava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_J) n_AddEvent_Ljava_lang_String_Ljava_lang_String_);
			return cb_addEvent_Ljava_lang_String_Ljava_lang_String_;
		}

		/// <summary>
		/// Java-to-managed path for addEvent: both Java strings are read into managed strings
		/// without taking their references, and the long from the managed override goes back to
		/// Java as a plain value, so nothing here needs releasing.
		/// </summary>
		static long n_AddEvent_Ljava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_userId, IntPtr native_eventJSON)
		{
			global::Com.Evdemex.Sdk.Localstorage.SQLiteLocalStorage __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Localstorage.SQLiteLocalStorage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string userId = global::Android.Runtime.JNIEnv.GetString (native_userId, JniHandleOwnership.DoNotTransfer);
			string eventJSON = global::Android.Runtime.JNIEnv.GetString (native_eventJSON, JniHandleOwnership.DoNotTransfer);
			long __ret = __this.AddEvent (userId, eventJSON);
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/class[@name='SQLiteLocalStorage']/method[@name='addEvent' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String']]"
		[Register ("addEvent", "(Ljava/lang/String;Ljava/lang/String;)J", "GetAddEvent_Ljava_lang_String_Ljava_lang_String_Handler")]
		public virtual unsafe long AddEvent (string userId, string eventJSON)
		{
			// The id reproduces the Java name and descriptor; the trailing J means the Java method
			// returns a long, which is why InvokeVirtualInt64Method is used below.
			const string __id = "addEvent.(Ljava/lang/String;Ljava/lang/String;)J";
			IntPtr native_userId = global::Android.Runtime.JNIEnv.NewString (userId);
			IntPtr native_eventJSON = global::Android.Runtime.JNIEnv.NewString (eventJSON);
			// Both strings were turned into local references just above; the try makes sure they
			// are released together after the call.
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_userId);
				__args [1] = new JniArgumentValue (native_eventJSON);
				// The result passes straight through as a Java long; no wrapper or reference is
				// created for a primitive return.
				var __rm = _members.InstanceMethods.InvokeVirtualInt64Method (__id, this, __args);
				return __rm;
			} finally {
				// Releasing in finally keeps the two local references from piling up when the Java
				// method throws; the exception still propagates to the caller.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_userId);
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_eventJSON);
			}
		}

		/// <summary>
		/// Delegate cache for deleteNotificationsAuthenticated, filled on first request by the
		/// handler below.
		/// </summary>
		static Delegate cb_deleteNotificationsAuthenticated;
#pragma warning disable 0169
		static Delegate GetDeleteNotificationsAuthenticatedHandler ()
		{
			if (cb_deleteNotificationsAuthenticated == null)
				cb_deleteNotificationsAuthenticated = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_DeleteNotificationsAuthenticated);
			return cb_deleteNotificationsAuthenticated;
		}

		static void n_DeleteNotificationsAuthenticated (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Evdemex.Sdk.Localstorage.SQLiteLocalStorage __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Localstorage.SQLiteLocalStorage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Forwards the Java call to the managed method; because
			// DeleteNotificationsAuthenticated is virtual, a subclass override runs here.
			__this.DeleteNotificationsAuthenticated ();
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/class[@name='SQLiteLocalStorage']/method[@name='deleteNotificationsAuthenticated' and count(parameter)=0]"
		[Register ("deleteNotificationsAuthenticated", "()V", "GetDeleteNotificationsAuthenticatedHandler")]
		public virtual unsafe void DeleteNotificationsAuthenticated ()
		{
			const string __id = "deleteNotificationsAuthenticated.()V";
			try {
				// With no arguments and a void return, no local references are created, so there
				// is nothing for the finally block to release.
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
			} finally {
			}
		}

		/// <summary>
		/// Delegate cache for the deleteUser callback.
		/// </summary>
		static Delegate cb_deleteUser_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetDeleteUser_Ljava_lang_String_Handler ()
		{
			if (cb_deleteUser_Ljava_lang_String_ == null)
				cb_deleteUser_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_DeleteUser_Ljava_lang_String_);
			return cb_deleteUser_Ljava_lang_String_;
		}

		static void n_DeleteUser_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_evdemexUserId)
		{
			global::Com.Evdemex.Sdk.Localstorage.SQLiteLocalStorage __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Localstorage.SQLiteLocalStorage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The id string is read into a managed string without taking the reference, which
			// stays owned by the Java caller.
			string evdemexUserId = global::Android.Runtime.JNIEnv.GetString (native_evdemexUserId, JniHandleOwnership.DoNotTransfer);
			__this.DeleteUser (evdemexUserId);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/class[@name='SQLiteLocalStorage']/method[@name='deleteUser' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("deleteUser", "(Ljava/lang/String;)V", "GetDeleteUser_Ljava_lang_String_Handler")]
		public virtual unsafe void DeleteUser (string evdemexUserId)
		{
			const string __id = "deleteUser.(Ljava/lang/String;)V";
			// evdemexUserId is the only argument and the only local reference this method creates.
			IntPtr native_evdemexUserId = global::Android.Runtime.JNIEnv.NewString (evdemexUserId);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_evdemexUserId);
				// The Java method returns nothing, so the only cleanup is releasing the argument
				// string below.
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_evdemexUserId);
			}
		}

		/// <summary>
		/// Delegate cache for the getCacheItem callback.
		/// </summary>
		static Delegate cb_getCacheItem_Ljava_lang_String_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetGetCacheItem_Ljava_lang_String_Ljava_lang_String_Handler ()
		{
			if (cb_getCacheItem_Ljava_lang_String_Ljava_lang_String_ == null)
				cb_getCacheItem_Ljava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_L) n_GetCacheItem_Ljava_lang_String_Ljava_lang_String_);
			return cb_getCacheItem_Ljava_lang_String_Ljava_lang_String_;
		}

		static IntPtr n_GetCacheItem_Ljava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_userId, IntPtr native_category)
		{
			global::Com.Evdemex.Sdk.Localstorage.SQLiteLocalStorage __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Localstorage.SQLiteLocalStorage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string userId = global::Android.Runtime.JNIEnv.GetString (native_userId, JniHandleOwnership.DoNotTransfer);
			string category = global::Android.Runtime.JNIEnv.GetString (native_category, JniHandleOwnership.DoNotTransfer);
			// The override may return any Java-backed object, since the declared result is
			// Java.Lang.Object; ToLocalJniHandle gives Java a new local reference to it.
			global::Java.Lang.Object __ret = __this.GetCacheItem (userId, category);
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__ret);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/class[@name='SQLiteLocalStorage']/method[@name='getCacheItem' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String']]"
		[Register ("getCacheItem", "(Ljava/lang/String;Ljava/lang/String;)Ljava/lang/Object;", "GetGetCacheItem_Ljava_lang_String_Ljava_lang_String_Handler")]
		public virtual unsafe global::Java.Lang.Object GetCacheItem (string userId, string category)
		{
			// The descriptor returns java.lang.Object, so the managed result type is the general
			// Java.Lang.Object too.
			const string __id = "getCacheItem.(Ljava/lang/String;Ljava/lang/String;)Ljava/lang/Object;";
			IntPtr native_userId = global::Android.Runtime.JNIEnv.NewString (userId);
			IntPtr native_category = global::Android.Runtime.JNIEnv.NewString (category);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_userId);
				__args [1] = new JniArgumentValue (native_category);
				// Arguments go in descriptor order, user id then category; swapping them still
				// matches the signature and would silently look up a different item.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				// The wrapper takes over the returned reference; turning it into a more specific
				// Java type is left to the caller.
				return global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_userId);
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_category);
			}
		}

		/// <summary>
		/// Delegate cache for the getFirstNEvents callback.
		/// </summary>
		static Delegate cb_getFirstNEvents_Ljava_lang_Integer_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetGetFirstNEvents_Ljava_lang_Integer_Ljava_lang_String_Handler ()
		{
			if (cb_getFirstNEvents_Ljava_lang_Integer_Ljava_lang_String_ == null)
				cb_getFirstNEvents_Ljava_lang_Integer_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_L) n_GetFirstNEvents_Ljava_lang_Integer_Ljava_lang_String_);
			return cb_getFirstNEvents_Ljava_lang_Integer_Ljava_lang_String_;
		}

		static IntPtr n_GetFirstNEvents_Ljava_lang_Integer_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_n, IntPtr native_userId)
		{
			global::Com.Evdemex.Sdk.Localstorage.SQLiteLocalStorage __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Localstorage.SQLiteLocalStorage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// n arrives as a boxed java.lang.Integer, not an int, so it is wrapped as a
			// Java.Lang.Integer object and may be null.
			global::Java.Lang.Integer n = global::Java.Lang.Object.GetObject<global::Java.Lang.Integer> (native_n, JniHandleOwnership.DoNotTransfer);
			string userId = global::Android.Runtime.JNIEnv.GetString (native_userId, JniHandleOwnership.DoNotTransfer);
			// The override must return a LinkedHashMap, the concrete Java type in the descriptor,
			// which then goes back to Java as a new local reference.
			global::Java.Util.LinkedHashMap __ret = __this.GetFirstNEvents (n, userId);
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__ret);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/class[@name='SQLiteLocalStorage']/method[@name='getFirstNEvents' and count(parameter)=2 and parameter[1][@type='java.lang.Integer'] and parameter[2][@type='java.lang.String']]"
		[Register ("getFirstNEvents", "(Ljava/lang/Integer;Ljava/lang/String;)Ljava/util/LinkedHashMap;", "GetGetFirstNEvents_Ljava_lang_Integer_Ljava_lang_String_Handler")]
		public virtual unsafe global::Java.Util.LinkedHashMap GetFirstNEvents (global::Java.Lang.Integer n, string userId)
		{
			// The first descriptor parameter is Ljava/lang/Integer; rather than I, so the count is
			// passed as an object reference and not as a primitive.
			const string __id = "getFirstNEvents.(Ljava/lang/Integer;Ljava/lang/String;)Ljava/util/LinkedHashMap;";
			IntPtr native_userId = global::Android.Runtime.JNIEnv.NewString (userId);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				// Because n is a reference on the Java side, a null argument is forwarded as a
				// null reference rather than a default number; for example GetFirstNEvents(new
				// Java.Lang.Integer(10), "u1") passes the Integer's existing handle and a new
				// jstring for u1.
				__args [0] = new JniArgumentValue ((n == null) ? IntPtr.Zero : ((global::Java.Lang.Object) n).Handle);
				__args [1] = new JniArgumentValue (native_userId);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				// The result is wrapped as the LinkedHashMap named in the descriptor, and the
				// wrapper takes over the returned local reference.
				return global::Java.Lang.Object.GetObject<global::Java.Util.LinkedHashMap> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_userId);
				// n was not given a new reference, so only KeepAlive protects its handle for the
				// length of the call; the userId string is the only reference this method created
				// and must delete.
				global::System.GC.KeepAlive (n);
			}
		}

		/// <summary>
		/// Delegate cache for the getOfflineCampaign callback.
		/// </summary>
		static Delegate cb_getOfflineCampaign_Ljava_lang_String_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetGetOfflineCampaign_Ljava_lang_String_Ljava_lang_String_Handler ()
		{
			if (cb_getOfflineCampaign_Ljava_lang_String_Ljava_lang_String_ == null)
				cb_getOfflineCampaign_Ljava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_L) n_GetOfflineCampaign_Ljava_lang_String_Ljava_lang_String_);
			return cb_getOfflineCampaign_Ljava_lang_String_Ljava_lang_String_;
		}

		static IntPtr n_GetOfflineCampaign_Ljava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_userId, IntPtr native_campaignId)
		{
			global::Com.Evdemex.Sdk.Localstorage.SQLiteLocalStorage __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Localstorage.SQLiteLocalStorage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string userId = global::Android.Runtime.JNIEnv.GetString (native_userId, JniHandleOwnership.DoNotTransfer);
			string campaignId = global::Android.Runtime.JNIEnv.GetString (native_campaignId, JniHandleOwnership.DoNotTransfer);
			// The override returns a managed string, which the next line turns into a new Java
			// string for Java to receive as the return value.
			string __ret = __this.GetOfflineCampaign (userId, campaignId);
			return global::Android.Runtime.JNIEnv.NewString (__ret);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/class[@name='SQLiteLocalStorage']/method[@name='getOfflineCampaign' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String']]"
		[Register ("getOfflineCampaign", "(Ljava/lang/String;Ljava/lang/String;)Ljava/lang/String;", "GetGetOfflineCampaign_Ljava_lang_String_Ljava_lang_String_Handler")]
		public virtual unsafe string GetOfflineCampaign (string userId, string campaignId)
		{
			// Both parameters and the result are java.lang.String, so all conversion is
			// string-to-jstring and back.
			const string __id = "getOfflineCampaign.(Ljava/lang/String;Ljava/lang/String;)Ljava/lang/String;";
			IntPtr native_userId = global::Android.Runtime.JNIEnv.NewString (userId);
			IntPtr native_campaignId = global::Android.Runtime.JNIEnv.NewString (campaignId);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_userId);
				__args [1] = new JniArgumentValue (native_campaignId);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				// GetString with TransferLocalRef turns the returned Java string into a managed
				// string and releases the returned local reference, so only the two argument
				// strings remain to free.
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_userId);
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_campaignId);
			}
		}

		/// <summary>
		/// Delegate cache for the getSecureCacheEntryForUser callback.
		/// </summary>
		static Delegate cb_getSecureCacheEntryForUser_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetGetSecureCacheEntryForUser_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Handler ()
		{
			if (cb_getSecureCacheEntryForUser_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_ == null)
				cb_getSecureCacheEntryForUser_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLL_L) n_GetSecureCacheEntryForUser_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_);
			return cb_getSecureCacheEntryForUser_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_;
		}

		static IntPtr n_GetSecureCacheEntryForUser_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_userId, IntPtr native_category, IntPtr native_uniqueKey)
		{
			global::Com.Evdemex.Sdk.Localstorage.SQLiteLocalStorage __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Localstorage.SQLiteLocalStorage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string userId = global::Android.Runtime.JNIEnv.GetString (native_userId, JniHandleOwnership.DoNotTransfer);
			string category = global::Android.Runtime.JNIEnv.GetString (native_category, JniHandleOwnership.DoNotTransfer);
			string uniqueKey = global::Android.Runtime.JNIEnv.GetString (native_uniqueKey, JniHandleOwnership.DoNotTransfer);
			// The override receives user, category and key as three managed strings, and its
			// string result is sent back to Java as a new Java string.
			string __ret = __this.GetSecureCacheEntryForUser (userId, category, uniqueKey);
			return global::Android.Runtime.JNIEnv.NewString (__ret);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/class[@name='SQLiteLocalStorage']/method[@name='getSecureCacheEntryForUser' and count(parameter)=3 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String']]"
		[Register ("getSecureCacheEntryForUser", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)Ljava/lang/String;", "GetGetSecureCacheEntryForUser_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Handler")]
		public virtual unsafe string GetSecureCacheEntryForUser (string userId, string category, string uniqueKey)
		{
			// The three parameters fill the argument slots in descriptor order: user id, category,
			// unique key; swapping two slots would still match the signature and silently change
			// which entry is read.
			const string __id = "getSecureCacheEntryForUser.(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)Ljava/lang/String;";
			IntPtr native_userId = global::Android.Runtime.JNIEnv.NewString (userId);
			IntPtr native_category = global::Android.Runtime.JNIEnv.NewString (category);
			IntPtr native_uniqueKey = global::Android.Runtime.JNIEnv.NewString (uniqueKey);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (native_userId);
				__args [1] = new JniArgumentValue (native_category);
				__args [2] = new JniArgumentValue (native_uniqueKey);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// All three argument strings are released whatever the outcome; the returned
				// string was already released by GetString above.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_userId);
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_category);
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_uniqueKey);
			}
		}

		/// <summary>
		/// Delegate cache for the getUserByExternalUserId callback.
		/// </summary>
		static Delegate cb_getUserByExternalUserId_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetGetUserByExternalUserId_Ljava_lang_String_Handler ()
		{
			if (cb_getUserByExternalUserId_Ljava_lang_String_ == null)
				cb_getUserByExternalUserId_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_GetUserByExternalUserId_Ljava_lang_String_);
			return cb_getUserByExternalUserId_Ljava_lang_String_;
		}

		static IntPtr n_GetUserByExternalUserId_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_externalUserId)
		{
			global::Com.Evdemex.Sdk.Localstorage.SQLiteLocalStorage __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Localstorage.SQLiteLocalStorage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string externalUserId = global::Android.Runtime.JNIEnv.GetString (native_externalUserId, JniHandleOwnership.DoNotTransfer);
			// The EvdemexUser returned by the override goes back to Java as a new local reference.
			global::Com.Evdemex.Sdk.EvdemexUser __ret = __this.GetUserByExternalUserId (externalUserId);
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__ret);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/class[@name='SQLiteLocalStorage']/method[@name='getUserByExternalUserId' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("getUserByExternalUserId", "(Ljava/lang/String;)Lcom/evdemex/sdk/EvdemexUser;", "GetGetUserByExternalUserId_Ljava_lang_String_Handler")]
		public virtual unsafe global::Com.Evdemex.Sdk.EvdemexUser GetUserByExternalUserId (string externalUserId)
		{
			// The descriptor's return type com/evdemex/sdk/EvdemexUser must match what the Java
			// method declares, or resolving this id fails at runtime.
			const string __id = "getUserByExternalUserId.(Ljava/lang/String;)Lcom/evdemex/sdk/EvdemexUser;";
			IntPtr native_externalUserId = global::Android.Runtime.JNIEnv.NewString (externalUserId);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_externalUserId);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				// The wrapper takes over the returned local reference to the EvdemexUser.
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexUser> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_externalUserId);
			}
		}

		static Delegate cb_getUserByEvdemexUserId_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetGetUserByEvdemexUserId_Ljava_lang_String_Handler ()
		{
			if (cb_getUserByEvdemexUserId_Ljava_lang_String_ == null)
				cb_getUserByEvdemexUserId_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_GetUserByEvdemexUserId_Ljava_lang_String_);
			return cb_getUserByEvdemexUserId_Ljava_lang_String_;
		}

		/// <summary>
		/// Callback for overrides of GetUserByEvdemexUserId. Aside from the argument it has the
		/// same shape as the external-id lookup above.
		/// </summary>
		static IntPtr n_GetUserByEvdemexUserId_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_evdemexUserId)
		{
			global::Com.Evdemex.Sdk.Localstorage.SQLiteLocalStorage __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Localstorage.SQLiteLocalStorage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string evdemexUserId = global::Android.Runtime.JNIEnv.GetString (native_evdemexUserId, JniHandleOwnership.DoNotTransfer);
			global::Com.Evdemex.Sdk.EvdemexUser __ret = __this.GetUserByEvdemexUserId (evdemexUserId);
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__ret);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/class[@name='SQLiteLocalStorage']/method[@name='getUserByEvdemexUserId' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("getUserByEvdemexUserId", "(Ljava/lang/String;)Lcom/evdemex/sdk/EvdemexUser;", "GetGetUserByEvdemexUserId_Ljava_lang_String_Handler")]
		public virtual unsafe global::Com.Evdemex.Sdk.EvdemexUser GetUserByEvdemexUserId (string evdemexUserId)
		{
			const string __id = "getUserByEvdemexUserId.(Ljava/lang/String;)Lcom/evdemex/sdk/EvdemexUser;";
			// evdemexUserId is the only argument; its Java string is released in the finally block
			// once the lookup returns.
			IntPtr native_evdemexUserId = global::Android.Runtime.JNIEnv.NewString (evdemexUserId);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_evdemexUserId);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexUser> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_evdemexUserId);
			}
		}

		/// <summary>
		/// Delegate cache for the removeEvents callback.
		/// </summary>
		static Delegate cb_removeEvents_Ljava_lang_String_Ljava_util_Collection_;
#pragma warning disable 0169
		static Delegate GetRemoveEvents_Ljava_lang_String_Ljava_util_Collection_Handler ()
		{
			if (cb_removeEvents_Ljava_lang_String_Ljava_util_Collection_ == null)
				cb_removeEvents_Ljava_lang_String_Ljava_util_Collection_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_RemoveEvents_Ljava_lang_String_Ljava_util_Collection_);
			return cb_removeEvents_Ljava_lang_String_Ljava_util_Collection_;
		}

		static void n_RemoveEvents_Ljava_lang_String_Ljava_util_Collection_ (IntPtr jnienv, IntPtr native__this, IntPtr native_userId, IntPtr native_ids)
		{
			global::Com.Evdemex.Sdk.Localstorage.SQLiteLocalStorage __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Localstorage.SQLiteLocalStorage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string userId = global::Android.Runtime.JNIEnv.GetString (native_userId, JniHandleOwnership.DoNotTransfer);
			// The Java Collection is viewed as an ICollection of Java.Lang.Long without taking the
			// incoming reference; the ids are Java boxed longs rather than C# long values.
			global::System.Collections.Generic.ICollection<global::Java.Lang.Long> ids = global::Android.Runtime.JavaCollection<global::Java.Lang.Long>.FromJniHandle (native_ids, JniHandleOwnership.DoNotTransfer);
			__this.RemoveEvents (userId, ids);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/class[@name='SQLiteLocalStorage']/method[@name='removeEvents' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.util.Collection&lt;java.lang.Long&gt;']]"
		[Register ("removeEvents", "(Ljava/lang/String;Ljava/util/Collection;)V", "GetRemoveEvents_Ljava_lang_String_Ljava_util_Collection_Handler")]
		public virtual unsafe void RemoveEvents (string userId, global::System.Collections.Generic.ICollection<global::Java.Lang.Long> ids)
		{
			const string __id = "removeEvents.(Ljava/lang/String;Ljava/util/Collection;)V";
			IntPtr native_userId = global::Android.Runtime.JNIEnv.NewString (userId);
			// The managed ids collection is converted into a Java collection local reference; the
			// descriptor names only java.util.Collection, so any ICollection of Java.Lang.Long can
			// be passed.
			IntPtr native_ids = global::Android.Runtime.JavaCollection<global::Java.Lang.Long>.ToLocalJniHandle (ids);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_userId);
				__args [1] = new JniArgumentValue (native_ids);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_userId);
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_ids);
				// KeepAlive keeps ids reachable until after the Java call, so nothing it owns can
				// be finalized while Java is still using the converted collection.
				global::System.GC.KeepAlive (ids);
			}
		}

		/// <summary>
		/// Delegate cache for the saveMultipleCacheItems callback.
		/// </summary>
		static Delegate cb_saveMultipleCacheItems_Ljava_util_Map_;
#pragma warning disable 0169
		static Delegate GetSaveMultipleCacheItems_Ljava_util_Map_Handler ()
		{
			if (cb_saveMultipleCacheItems_Ljava_util_Map_ == null)
				cb_saveMultipleCacheItems_Ljava_util_Map_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SaveMultipleCacheItems_Ljava_util_Map_);
			return cb_saveMultipleCacheItems_Ljava_util_Map_;
		}

		static void n_SaveMultipleCacheItems_Ljava_util_Map_ (IntPtr jnienv, IntPtr native__this, IntPtr native_cacheItemMap)
		{
			global::Com.Evdemex.Sdk.Localstorage.SQLiteLocalStorage __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Localstorage.SQLiteLocalStorage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Keys are Java strings and values EvdemexCacheItem wrappers, matching the Java Map
			// type in the signature.
			global::System.Collections.Generic.IDictionary<string, global::Com.Evdemex.Sdk.Localstorage.EvdemexCacheItem> cacheItemMap = global::Android.Runtime.JavaDictionary<string, global::Com.Evdemex.Sdk.Localstorage.EvdemexCacheItem>.FromJniHandle (native_cacheItemMap, JniHandleOwnership.DoNotTransfer);
			__this.SaveMultipleCacheItems (cacheItemMap);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/class[@name='SQLiteLocalStorage']/method[@name='saveMultipleCacheItems' and count(parameter)=1 and parameter[1][@type='java.util.Map&lt;java.lang.String, com.evdemex.sdk.EvdemexCacheItem&gt;']]"
		[Register ("saveMultipleCacheItems", "(Ljava/util/Map;)V", "GetSaveMultipleCacheItems_Ljava_util_Map_Handler")]
		public virtual unsafe void SaveMultipleCacheItems (global::System.Collections.Generic.IDictionary<string, global::Com.Evdemex.Sdk.Localstorage.EvdemexCacheItem> cacheItemMap)
		{
			const string __id = "saveMultipleCacheItems.(Ljava/util/Map;)V";
			// The managed dictionary becomes a Java Map local reference carrying string keys and
			// EvdemexCacheItem values, the one argument of the descriptor (Ljava/util/Map;)V.
			IntPtr native_cacheItemMap = global::Android.Runtime.JavaDictionary<string, global::Com.Evdemex.Sdk.Localstorage.EvdemexCacheItem>.ToLocalJniHandle (cacheItemMap);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_cacheItemMap);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_cacheItemMap);
				// After the converted map's local reference is deleted, KeepAlive still holds the
				// managed dictionary reachable until this point, past the end of the Java call.
				global::System.GC.KeepAlive (cacheItemMap);
			}
		}

		/// <summary>
		/// Delegate cache for the saveMultipleEventItems callback.
		/// </summary>
		static Delegate cb_saveMultipleEventItems_Ljava_util_List_;
#pragma warning disable 0169
		static Delegate GetSaveMultipleEventItems_Ljava_util_List_Handler ()
		{
			if (cb_saveMultipleEventItems_Ljava_util_List_ == null)
				cb_saveMultipleEventItems_Ljava_util_List_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SaveMultipleEventItems_Ljava_util_List_);
			return cb_saveMultipleEventItems_Ljava_util_List_;
		}

		static void n_SaveMultipleEventItems_Ljava_util_List_ (IntPtr jnienv, IntPtr native__this, IntPtr native_eventList)
		{
			global::Com.Evdemex.Sdk.Localstorage.SQLiteLocalStorage __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Localstorage.SQLiteLocalStorage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The incoming Java List is viewed as a managed IList of EvdemexEventItem without
			// taking the reference, which stays with the Java caller.
			global::System.Collections.Generic.IList<global::Com.Evdemex.Sdk.Localstorage.EvdemexEventItem> eventList = global::Android.Runtime.JavaList<global::Com.Evdemex.Sdk.Localstorage.EvdemexEventItem>.FromJniHandle (native_eventList, JniHandleOwnership.DoNotTransfer);
			__this.SaveMultipleEventItems (eventList);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/class[@name='SQLiteLocalStorage']/method[@name='saveMultipleEventItems' and count(parameter)=1 and parameter[1][@type='java.util.List&lt;com.evdemex.sdk.EvdemexEventItem&gt;']]"
		[Register ("saveMultipleEventItems", "(Ljava/util/List;)V", "GetSaveMultipleEventItems_Ljava_util_List_Handler")]
		public virtual unsafe void SaveMultipleEventItems (global::System.Collections.Generic.IList<global::Com.Evdemex.Sdk.Localstorage.EvdemexEventItem> eventList)
		{
			const string __id = "saveMultipleEventItems.(Ljava/util/List;)V";
			// eventList becomes a Java List local reference whose items are EvdemexEventItem Java
			// objects, matching the element type in the Java declaration.
			IntPtr native_eventList = global::Android.Runtime.JavaList<global::Com.Evdemex.Sdk.Localstorage.EvdemexEventItem>.ToLocalJniHandle (eventList);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_eventList);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_eventList);
				// KeepAlive holds eventList reachable until the Java call has finished with the
				// converted list.
				global::System.GC.KeepAlive (eventList);
			}
		}

		/// <summary>
		/// Delegate cache for the saveNotificationAuthenticated callback; the IJ suffix mirrors the
		/// int and long parameters.
		/// </summary>
		static Delegate cb_saveNotificationAuthenticated_IJ;
#pragma warning disable 0169
		static Delegate GetSaveNotificationAuthenticated_IJHandler ()
		{
			if (cb_saveNotificationAuthenticated_IJ == null)
				cb_saveNotificationAuthenticated_IJ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPIJ_V) n_SaveNotificationAuthenticated_IJ);
			return cb_saveNotificationAuthenticated_IJ;
		}

		/// <summary>
		/// Both arguments are JNI primitives, an int id and a long time, so they arrive as plain
		/// values and need no conversion or release.
		/// </summary>
		static void n_SaveNotificationAuthenticated_IJ (IntPtr jnienv, IntPtr native__this, int notificationId, long time)
		{
			global::Com.Evdemex.Sdk.Localstorage.SQLiteLocalStorage __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Localstorage.SQLiteLocalStorage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.SaveNotificationAuthenticated (notificationId, time);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/class[@name='SQLiteLocalStorage']/method[@name='saveNotificationAuthenticated' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='long']]"
		[Register ("saveNotificationAuthenticated", "(IJ)V", "GetSaveNotificationAuthenticated_IJHandler")]
		public virtual unsafe void SaveNotificationAuthenticated (int notificationId, long time)
		{
			const string __id = "saveNotificationAuthenticated.(IJ)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				// (IJ)V means an int then a long; the slots must keep that order and those widths,
				// so (42, 1000L) puts 42 into a Java int and 1000 into a Java long.
				__args [0] = new JniArgumentValue (notificationId);
				__args [1] = new JniArgumentValue (time);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
			}
		}

		/// <summary>
		/// Delegate cache for the saveOfflineCampaign callback.
		/// </summary>
		static Delegate cb_saveOfflineCampaign_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSaveOfflineCampaign_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Handler ()
		{
			if (cb_saveOfflineCampaign_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_ == null)
				cb_saveOfflineCampaign_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLL_V) n_SaveOfflineCampaign_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_);
			return cb_saveOfflineCampaign_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_;
		}

		static void n_SaveOfflineCampaign_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_userId, IntPtr native_campaignId, IntPtr native_campaignData)
		{
			global::Com.Evdemex.Sdk.Localstorage.SQLiteLocalStorage __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Localstorage.SQLiteLocalStorage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string userId = global::Android.Runtime.JNIEnv.GetString (native_userId, JniHandleOwnership.DoNotTransfer);
			string campaignId = global::Android.Runtime.JNIEnv.GetString (native_campaignId, JniHandleOwnership.DoNotTransfer);
			string campaignData = global::Android.Runtime.JNIEnv.GetString (native_campaignData, JniHandleOwnership.DoNotTransfer);
			// All three strings were read without taking their references, and the void result
			// means nothing goes back to Java.
			__this.SaveOfflineCampaign (userId, campaignId, campaignData);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/class[@name='SQLiteLocalStorage']/method[@name='saveOfflineCampaign' and count(parameter)=3 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String']]"
		[Register ("saveOfflineCampaign", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V", "GetSaveOfflineCampaign_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Handler")]
		public virtual unsafe void SaveOfflineCampaign (string userId, string campaignId, string campaignData)
		{
			// Three strings map in descriptor order to user id, campaign id and campaign data, and
			// all three are released after the call.
			const string __id = "saveOfflineCampaign.(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V";
			IntPtr native_userId = global::Android.Runtime.JNIEnv.NewString (userId);
			IntPtr native_campaignId = global::Android.Runtime.JNIEnv.NewString (campaignId);
			IntPtr native_campaignData = global::Android.Runtime.JNIEnv.NewString (campaignData);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (native_userId);
				__args [1] = new JniArgumentValue (native_campaignId);
				__args [2] = new JniArgumentValue (native_campaignData);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_userId);
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_campaignId);
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_campaignData);
			}
		}

		/// <summary>
		/// The connector name in the Register attribute on SaveUser must match the handler method
		/// name exactly, including its belvitor part, even though the Java type is
		/// com/evdemex/sdk/EvdemexUser.
		/// </summary>
		static Delegate cb_saveUser_Lcom_belvitor_EvdemexUser_;
#pragma warning disable 0169
		static Delegate GetSaveUser_Lcom_belvitor_EvdemexUser_Handler ()
		{
			if (cb_saveUser_Lcom_belvitor_EvdemexUser_ == null)
				cb_saveUser_Lcom_belvitor_EvdemexUser_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SaveUser_Lcom_belvitor_EvdemexUser_);
			return cb_saveUser_Lcom_belvitor_EvdemexUser_;
		}

		/// <summary>
		/// Wraps the incoming Java user without taking its reference and passes it to SaveUser,
		/// which runs any managed override.
		/// </summary>
		static void n_SaveUser_Lcom_belvitor_EvdemexUser_ (IntPtr jnienv, IntPtr native__this, IntPtr native_evdemexUser)
		{
			global::Com.Evdemex.Sdk.Localstorage.SQLiteLocalStorage __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Localstorage.SQLiteLocalStorage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Evdemex.Sdk.EvdemexUser evdemexUser = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexUser> (native_evdemexUser, JniHandleOwnership.DoNotTransfer);
			__this.SaveUser (evdemexUser);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/class[@name='SQLiteLocalStorage']/method[@name='saveUser' and count(parameter)=1 and parameter[1][@type='com.evdemex.sdk.EvdemexUser']]"
		[Register ("saveUser", "(Lcom/evdemex/sdk/EvdemexUser;)V", "GetSaveUser_Lcom_belvitor_EvdemexUser_Handler")]
		public virtual unsafe void SaveUser (global::Com.Evdemex.Sdk.EvdemexUser evdemexUser)
		{
			// The id spells the real Java type com/evdemex/sdk/EvdemexUser, which is what the
			// method lookup uses.
			const string __id = "saveUser.(Lcom/evdemex/sdk/EvdemexUser;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null user becomes a null JNI reference; otherwise the wrapper's existing
				// handle is passed, so no new local reference needs releasing.
				__args [0] = new JniArgumentValue ((evdemexUser == null) ? IntPtr.Zero : ((global::Java.Lang.Object) evdemexUser).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// KeepAlive is the only cleanup: it stops the user wrapper, and with it the handle
				// just passed, from being collected while the Java method still uses it.
				global::System.GC.KeepAlive (evdemexUser);
			}
		}

		/// <summary>
		/// Delegate cache for the setCacheEntry callback.
		/// </summary>
		static Delegate cb_setCacheEntry_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSetCacheEntry_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Handler ()
		{
			if (cb_setCacheEntry_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_ == null)
				cb_setCacheEntry_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLL_V) n_SetCacheEntry_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_);
			return cb_setCacheEntry_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_;
		}

		static void n_SetCacheEntry_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_userId, IntPtr native_category, IntPtr native_rawData)
		{
			global::Com.Evdemex.Sdk.Localstorage.SQLiteLocalStorage __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Localstorage.SQLiteLocalStorage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string userId = global::Android.Runtime.JNIEnv.GetString (native_userId, JniHandleOwnership.DoNotTransfer);
			string category = global::Android.Runtime.JNIEnv.GetString (native_category, JniHandleOwnership.DoNotTransfer);
			string rawData = global::Android.Runtime.JNIEnv.GetString (native_rawData, JniHandleOwnership.DoNotTransfer);
			// The override receives the three strings in descriptor order and returns nothing to
			// Java.
			__this.SetCacheEntry (userId, category, rawData);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/class[@name='SQLiteLocalStorage']/method[@name='setCacheEntry' and count(parameter)=3 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String']]"
		[Register ("setCacheEntry", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V", "GetSetCacheEntry_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Handler")]
		public virtual unsafe void SetCacheEntry (string userId, string category, string rawData)
		{
			// Unlike SetSecureCacheEntryForUser, this call carries no signature argument; the
			// three strings go in the order user id, category, raw data.
			const string __id = "setCacheEntry.(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V";
			IntPtr native_userId = global::Android.Runtime.JNIEnv.NewString (userId);
			IntPtr native_category = global::Android.Runtime.JNIEnv.NewString (category);
			IntPtr native_rawData = global::Android.Runtime.JNIEnv.NewString (rawData);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (native_userId);
				__args [1] = new JniArgumentValue (native_category);
				__args [2] = new JniArgumentValue (native_rawData);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_userId);
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_category);
				// Every string created above is released here, including on a thrown Java
				// exception.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_rawData);
			}
		}

		/// <summary>
		/// Delegate cache for the setSecureCacheEntryForUser callback, the only four-argument
		/// member here.
		/// </summary>
		static Delegate cb_setSecureCacheEntryForUser_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSetSecureCacheEntryForUser_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Handler ()
		{
			if (cb_setSecureCacheEntryForUser_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_ == null)
				cb_setSecureCacheEntryForUser_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLLL_V) n_SetSecureCacheEntryForUser_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_);
			return cb_setSecureCacheEntryForUser_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_;
		}

		static void n_SetSecureCacheEntryForUser_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_userId, IntPtr native_category, IntPtr native_rawData, IntPtr native_signature)
		{
			global::Com.Evdemex.Sdk.Localstorage.SQLiteLocalStorage __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Localstorage.SQLiteLocalStorage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string userId = global::Android.Runtime.JNIEnv.GetString (native_userId, JniHandleOwnership.DoNotTransfer);
			string category = global::Android.Runtime.JNIEnv.GetString (native_category, JniHandleOwnership.DoNotTransfer);
			string rawData = global::Android.Runtime.JNIEnv.GetString (native_rawData, JniHandleOwnership.DoNotTransfer);
			string signature = global::Android.Runtime.JNIEnv.GetString (native_signature, JniHandleOwnership.DoNotTransfer);
			// All four strings are read without taking their references and forwarded in the same
			// order to the managed method.
			__this.SetSecureCacheEntryForUser (userId, category, rawData, signature);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/class[@name='SQLiteLocalStorage']/method[@name='setSecureCacheEntryForUser' and count(parameter)=4 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String'] and parameter[4][@type='java.lang.String']]"
		[Register ("setSecureCacheEntryForUser", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V", "GetSetSecureCacheEntryForUser_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Handler")]
		public virtual unsafe void SetSecureCacheEntryForUser (string userId, string category, string rawData, string signature)
		{
			// In this four-string descriptor the fourth slot is signature, sent with the raw data
			// under the same user id and category; the slot order must match the Java parameter
			// order.
			const string __id = "setSecureCacheEntryForUser.(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V";
			IntPtr native_userId = global::Android.Runtime.JNIEnv.NewString (userId);
			IntPtr native_category = global::Android.Runtime.JNIEnv.NewString (category);
			IntPtr native_rawData = global::Android.Runtime.JNIEnv.NewString (rawData);
			IntPtr native_signature = global::Android.Runtime.JNIEnv.NewString (signature);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [4];
				__args [0] = new JniArgumentValue (native_userId);
				__args [1] = new JniArgumentValue (native_category);
				__args [2] = new JniArgumentValue (native_rawData);
				__args [3] = new JniArgumentValue (native_signature);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// All four argument strings are released whether or not the Java method throws.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_userId);
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_category);
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_rawData);
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_signature);
			}
		}

		/// <summary>
		/// Delegate cache for the truncateNotificationsAuthenticated callback.
		/// </summary>
		static Delegate cb_truncateNotificationsAuthenticated_I;
#pragma warning disable 0169
		static Delegate GetTruncateNotificationsAuthenticated_IHandler ()
		{
			if (cb_truncateNotificationsAuthenticated_I == null)
				cb_truncateNotificationsAuthenticated_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_TruncateNotificationsAuthenticated_I);
			return cb_truncateNotificationsAuthenticated_I;
		}

		static void n_TruncateNotificationsAuthenticated_I (IntPtr jnienv, IntPtr native__this, int rows)
		{
			global::Com.Evdemex.Sdk.Localstorage.SQLiteLocalStorage __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Localstorage.SQLiteLocalStorage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// rows arrives as a plain Java int and is forwarded unchanged to the managed override.
			__this.TruncateNotificationsAuthenticated (rows);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/class[@name='SQLiteLocalStorage']/method[@name='truncateNotificationsAuthenticated' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("truncateNotificationsAuthenticated", "(I)V", "GetTruncateNotificationsAuthenticated_IHandler")]
		public virtual unsafe void TruncateNotificationsAuthenticated (int rows)
		{
			const string __id = "truncateNotificationsAuthenticated.(I)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// No range check is made here, so zero or negative values of rows reach the Java
				// method as given.
				__args [0] = new JniArgumentValue (rows);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
			}
		}

		/// <summary>
		/// Holds a constant declared on the Java side; Register ties SignatureSuffix to the Java
		/// field SIGNATURE_SUFFIX.
		/// </summary>
		public static class InterfaceConsts {

			/// <summary>
			/// Being a C# const, the value is compiled into each caller, so a change here only
			/// takes effect in code rebuilt against this assembly.
			/// </summary>
			[Register ("SIGNATURE_SUFFIX")]
			public const string SignatureSuffix = "_SGT";
		}
	}
}
