/*
 * Exposes the static methods of a Java helper class to .NET through JNI. Each public method packs
 * its arguments into a stack-allocated JniArgumentValue array, looks up the Java method by a
 * "name.signature" key in the shared static _members table, invokes it, and turns the returned
 * reference into a managed string, dictionary, Date, JSONObject or primitive. Managed strings,
 * dictionaries, lists, streams and byte arrays are first turned into Java local references, which
 * each method deletes in its finally block. Arguments that are already Java objects are passed by
 * handle and kept reachable with GC.KeepAlive until the call returns.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Evdemex.Sdk {

	/// <summary>
	/// Binds this type to the Java class com/evdemex/sdk/EvdemexHelper. DoNotGenerateAcw stops
	/// the build from emitting a Java wrapper class, so the Java class must already exist in the
	/// bound library under exactly this name.
	/// </summary>
	[global::Android.Runtime.Register ("com/evdemex/sdk/EvdemexHelper", DoNotGenerateAcw=true)]
	public sealed class EvdemexHelper : global::Java.Lang.Object {
		/// <summary>
		/// Raw JNI handle of the bound Java class, read from the shared _members table; being
		/// internal, it is visible across the assembly but not outside it.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Hands the runtime the same static member table that every static call below uses, so
		/// instance and static lookups resolve against one Java class.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// ThresholdClass and ThresholdType are both derived from _members, so they always name the
		/// same Java class and managed type the table was built for.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// The single lookup table for every field, constructor and method here. Its Java class
		/// name must match the Register attribute, and each "name.signature" key below is resolved
		/// against that class. It is built by the static initializer, so it exists before any
		/// member reads it.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/EvdemexHelper", typeof (EvdemexHelper));
	
		/// <summary>
		/// Private static property over the Java static String field buildModel. The part after the
		/// dot, Ljava/lang/String;, is the JNI type descriptor and must match the field's declared
		/// type, or the lookup fails.
		/// </summary>
		[Register ("buildModel")]
		private static string BuildModel {
			get {
				// The field read yields a local reference; GetString with TransferLocalRef takes
				// ownership of it and copies out the text, so no separate DeleteLocalRef is needed
				// in the getter.
				return JNIEnv.GetString (_members.StaticFields.GetObjectValue ("buildModel.Ljava/lang/String;").Handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				// The setter builds a Java string local reference, stores it into the field, then
				// deletes the local reference in finally; the static field holds its own
				// reference, so deleting the local one does not clear the stored value.
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					_members.StaticFields.SetValue ("buildModel.Ljava/lang/String;", new JniObjectReference (native_value));
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}
		/// <summary>
		/// Wraps an existing Java object handle. transfer decides whether the wrapper takes over
		/// the reference, as with TransferLocalRef, or leaves it with the caller, as with
		/// DoNotTransfer.
		/// </summary>
		internal EvdemexHelper (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe EvdemexHelper () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Returns early when a handle is already attached, so a second Java instance is not
			// created for the same wrapper.
			if (Handle != IntPtr.Zero)
				return;

			// StartCreateInstance builds the Java object for the no-argument constructor signature
			// ()V and returns a local reference to it, passing the runtime type of this instance.
			var __r = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
			// SetHandle must run before FinishCreateInstance, because the finishing step receives
			// this and works through the handle already attached; TransferLocalRef lets the
			// wrapper own the local reference.
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
		}

		[global::Android.Runtime.Register ("JSONToMap", "(Lorg/json/JSONObject;)Ljava/util/Map;", "")]
		public static unsafe global::System.Collections.Generic.IDictionary<string, string> JSONToMap (global::Org.Json.JSONObject obj)
		{
			try {
				// stackalloc places the argument block on the stack, so nothing needs freeing
				// afterwards; its length, 1, equals the number of parameters in the JNI signature.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null obj is sent as IntPtr.Zero, so the Java method receives null rather than
				// the managed side failing on a null dereference.
				__args [0] = new JniArgumentValue ((obj == null) ? IntPtr.Zero : ((global::Java.Lang.Object) obj).Handle);
				var __rm = _members.StaticMethods.InvokeObjectMethod ("JSONToMap.(Lorg/json/JSONObject;)Ljava/util/Map;", __args);
				// FromJniHandle turns the returned java.util.Map handle into an
				// IDictionary<string, string> and takes ownership of the local reference.
				return global::Android.Runtime.JavaDictionary<string, string>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// KeepAlive keeps the managed JSONObject reachable until the call has returned, so
				// the collector cannot finalize it and release its Java handle while Java is still
				// using it.
				GC.KeepAlive (obj);
			}
		}

		/// <summary>
		/// The signature (Ljava/util/Date;II)Ljava/util/Date; reads as a Date followed by two ints
		/// and returning a Date; the slots below follow that order, so origin goes in 0, value in 1
		/// and unit in 2.
		/// </summary>
		[global::Android.Runtime.Register ("addTimeInterval", "(Ljava/util/Date;II)Ljava/util/Date;", "")]
		public static unsafe global::Java.Util.Date AddTimeInterval (global::Java.Util.Date origin, int value, int unit)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue ((origin == null) ? IntPtr.Zero : ((global::Java.Lang.Object) origin).Handle);
				__args [1] = new JniArgumentValue (value);
				__args [2] = new JniArgumentValue (unit);
				var __rm = _members.StaticMethods.InvokeObjectMethod ("addTimeInterval.(Ljava/util/Date;II)Ljava/util/Date;", __args);
				// GetObject wraps the returned Date reference in a managed Java.Util.Date and
				// takes over the local reference.
				return global::Java.Lang.Object.GetObject<global::Java.Util.Date> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				GC.KeepAlive (origin);
			}
		}

		[global::Android.Runtime.Register ("combineTwoStringMaps", "(Ljava/util/Map;Ljava/util/Map;)Ljava/util/Map;", "")]
		public static unsafe global::System.Collections.Generic.IDictionary<string, string> CombineTwoStringMaps (global::System.Collections.Generic.IDictionary<string, string> baseMap, global::System.Collections.Generic.IDictionary<string, string> overridingMap)
		{
			// Both dictionaries are converted to java.util.Map local references before the try,
			// and finally deletes each one after the call, whatever the outcome.
			IntPtr native_baseMap = global::Android.Runtime.JavaDictionary<string, string>.ToLocalJniHandle (baseMap);
			IntPtr native_overridingMap = global::Android.Runtime.JavaDictionary<string, string>.ToLocalJniHandle (overridingMap);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				// baseMap goes in slot 0 and overridingMap in slot 1, matching the Java parameter
				// order; swapping them swaps which map the Java method receives as which
				// parameter.
				__args [0] = new JniArgumentValue (native_baseMap);
				__args [1] = new JniArgumentValue (native_overridingMap);
				var __rm = _members.StaticMethods.InvokeObjectMethod ("combineTwoStringMaps.(Ljava/util/Map;Ljava/util/Map;)Ljava/util/Map;", __args);
				return global::Android.Runtime.JavaDictionary<string, string>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_baseMap);
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_overridingMap);
				// Keeps the caller's dictionaries reachable until the call and the reference
				// cleanup have both finished.
				GC.KeepAlive (baseMap);
				GC.KeepAlive (overridingMap);
			}
		}

		[global::Android.Runtime.Register ("convertPayloadToJSONObject", "(Landroid/os/Bundle;)Lorg/json/JSONObject;", "")]
		public static unsafe global::Org.Json.JSONObject ConvertPayloadToJSONObject (global::Android.OS.Bundle bundle)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A Bundle is already a Java object, so it is passed by handle without creating an
				// extra reference; only the KeepAlive in finally is needed, with no
				// DeleteLocalRef.
				__args [0] = new JniArgumentValue ((bundle == null) ? IntPtr.Zero : ((global::Java.Lang.Object) bundle).Handle);
				var __rm = _members.StaticMethods.InvokeObjectMethod ("convertPayloadToJSONObject.(Landroid/os/Bundle;)Lorg/json/JSONObject;", __args);
				// The returned org.json.JSONObject reference is wrapped as a managed JSONObject
				// that owns the local reference.
				return global::Java.Lang.Object.GetObject<global::Org.Json.JSONObject> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				GC.KeepAlive (bundle);
			}
		}

		[global::Android.Runtime.Register ("convertPixelsToDp", "(FLandroid/content/Context;)F", "")]
		public static unsafe float ConvertPixelsToDp (float px, global::Android.Content.Context context)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				// px is passed directly as a JNI float, so no conversion step or reference is
				// involved.
				__args [0] = new JniArgumentValue (px);
				__args [1] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				// InvokeSingleMethod matches the F return type in the signature; Single is the
				// .NET 32-bit float, so the result comes back with no handle to release.
				var __rm = _members.StaticMethods.InvokeSingleMethod ("convertPixelsToDp.(FLandroid/content/Context;)F", __args);
				return __rm;
			} finally {
				GC.KeepAlive (context);
			}
		}

		[global::Android.Runtime.Register ("createHMACWithMD5", "(Ljava/lang/String;Ljava/lang/String;)Ljava/lang/String;", "")]
		public static unsafe string CreateHMACWithMD5 (string source, string key)
		{
			// Both strings become Java String local references before the try and are released in
			// finally, which runs even if the Java call throws. No KeepAlive is needed because
			// managed strings are not Java peers.
			IntPtr native_source = global::Android.Runtime.JNIEnv.NewString (source);
			IntPtr native_key = global::Android.Runtime.JNIEnv.NewString (key);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				// source goes in slot 0 and key in slot 1, the same order as the Java parameters.
				__args [0] = new JniArgumentValue (native_source);
				__args [1] = new JniArgumentValue (native_key);
				var __rm = _members.StaticMethods.InvokeObjectMethod ("createHMACWithMD5.(Ljava/lang/String;Ljava/lang/String;)Ljava/lang/String;", __args);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_source);
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_key);
			}
		}

		[global::Android.Runtime.Register ("encodeParameters", "(Ljava/util/Map;)Ljava/lang/String;", "")]
		public static unsafe string EncodeParameters (global::System.Collections.Generic.IDictionary<string, string> @params)
		{
			// The @ prefix only lets the C# keyword params serve as a parameter name. The
			// dictionary becomes a java.util.Map local reference, which finally deletes after the
			// call.
			IntPtr native_params = global::Android.Runtime.JavaDictionary<string, string>.ToLocalJniHandle (@params);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_params);
				var __rm = _members.StaticMethods.InvokeObjectMethod ("encodeParameters.(Ljava/util/Map;)Ljava/lang/String;", __args);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_params);
				GC.KeepAlive (@params);
			}
		}

		[global::Android.Runtime.Register ("generateSessionToken", "(Ljava/lang/String;ILjava/lang/String;)Ljava/lang/String;", "")]
		public static unsafe string GenerateSessionToken (string apiKey, int appId, string userId)
		{
			IntPtr native_apiKey = global::Android.Runtime.JNIEnv.NewString (apiKey);
			IntPtr native_userId = global::Android.Runtime.JNIEnv.NewString (userId);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				// Slots follow the signature (Ljava/lang/String;ILjava/lang/String;): apiKey as a
				// string, appId as a raw JNI int, then userId as a string. Only the two strings
				// need cleanup.
				__args [0] = new JniArgumentValue (native_apiKey);
				__args [1] = new JniArgumentValue (appId);
				__args [2] = new JniArgumentValue (native_userId);
				var __rm = _members.StaticMethods.InvokeObjectMethod ("generateSessionToken.(Ljava/lang/String;ILjava/lang/String;)Ljava/lang/String;", __args);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_apiKey);
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_userId);
			}
		}

		[global::Android.Runtime.Register ("getAppInstallTime", "(Landroid/content/Context;)Ljava/lang/String;", "")]
		public static unsafe string GetAppInstallTime (global::Android.Content.Context context)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				var __rm = _members.StaticMethods.InvokeObjectMethod ("getAppInstallTime.(Landroid/content/Context;)Ljava/lang/String;", __args);
				// GetString copies the returned Java String into a .NET string and releases the
				// local reference.
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				GC.KeepAlive (context);
			}
		}

		[global::Android.Runtime.Register ("getBundleAsMap", "(Landroid/os/Bundle;)Ljava/util/Map;", "")]
		public static unsafe global::System.Collections.Generic.IDictionary<string, string> GetBundleAsMap (global::Android.OS.Bundle propertyBundle)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((propertyBundle == null) ? IntPtr.Zero : ((global::Java.Lang.Object) propertyBundle).Handle);
				var __rm = _members.StaticMethods.InvokeObjectMethod ("getBundleAsMap.(Landroid/os/Bundle;)Ljava/util/Map;", __args);
				// Same conversion as JSONToMap: the returned Map handle becomes an
				// IDictionary<string, string> that owns the local reference.
				return global::Android.Runtime.JavaDictionary<string, string>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				GC.KeepAlive (propertyBundle);
			}
		}

		[global::Android.Runtime.Register ("getDisplayHeight", "(Landroid/content/Context;)I", "")]
		public static unsafe int GetDisplayHeight (global::Android.Content.Context context)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				var __rm = _members.StaticMethods.InvokeInt32Method ("getDisplayHeight.(Landroid/content/Context;)I", __args);
				return __rm;
			} finally {
				GC.KeepAlive (context);
			}
		}

		[global::Android.Runtime.Register ("getDisplayWidth", "(Landroid/content/Context;)I", "")]
		public static unsafe int GetDisplayWidth (global::Android.Content.Context context)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				// Same call shape as GetDisplayHeight; only the Java method name in the key
				// differs.
				var __rm = _members.StaticMethods.InvokeInt32Method ("getDisplayWidth.(Landroid/content/Context;)I", __args);
				return __rm;
			} finally {
				GC.KeepAlive (context);
			}
		}

		[global::Android.Runtime.Register ("getPlatformDeviceType", "(Landroid/content/Context;)Ljava/lang/String;", "")]
		public static unsafe string GetPlatformDeviceType (global::Android.Content.Context context)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				// Context is passed by handle, and the String result is copied out by GetString
				// with TransferLocalRef.
				var __rm = _members.StaticMethods.InvokeObjectMethod ("getPlatformDeviceType.(Landroid/content/Context;)Ljava/lang/String;", __args);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				GC.KeepAlive (context);
			}
		}

		[global::Android.Runtime.Register ("getPlatformOS", "(Landroid/content/Context;)Ljava/lang/String;", "")]
		public static unsafe string GetPlatformOS (global::Android.Content.Context context)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				var __rm = _members.StaticMethods.InvokeObjectMethod ("getPlatformOS.(Landroid/content/Context;)Ljava/lang/String;", __args);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				GC.KeepAlive (context);
			}
		}

		/// <summary>
		/// Second overload of getPlatformOS. The two overloads are told apart only by their JNI
		/// signatures, so each key must carry the full signature, here including the EvdemexFlavour
		/// parameter, and not just the name.
		/// </summary>
		[global::Android.Runtime.Register ("getPlatformOS", "(Landroid/content/Context;Lcom/evdemex/sdk/EvdemexFlavour;)Ljava/lang/String;", "")]
		public static unsafe string GetPlatformOS (global::Android.Content.Context context, global::Com.Evdemex.Sdk.EvdemexFlavour sdkFlavour)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				// sdkFlavour is a bound Java object like context, so it is passed by handle, with
				// IntPtr.Zero for null; both are kept alive in finally.
				__args [1] = new JniArgumentValue ((sdkFlavour == null) ? IntPtr.Zero : ((global::Java.Lang.Object) sdkFlavour).Handle);
				var __rm = _members.StaticMethods.InvokeObjectMethod ("getPlatformOS.(Landroid/content/Context;Lcom/evdemex/sdk/EvdemexFlavour;)Ljava/lang/String;", __args);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				GC.KeepAlive (context);
				GC.KeepAlive (sdkFlavour);
			}
		}

		[global::Android.Runtime.Register ("getRemotePushId", "(Landroid/os/Bundle;)Ljava/lang/String;", "")]
		public static unsafe string GetRemotePushId (global::Android.OS.Bundle msg)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null msg is sent as IntPtr.Zero; the Bundle needs no extra reference, only the
				// KeepAlive below.
				__args [0] = new JniArgumentValue ((msg == null) ? IntPtr.Zero : ((global::Java.Lang.Object) msg).Handle);
				var __rm = _members.StaticMethods.InvokeObjectMethod ("getRemotePushId.(Landroid/os/Bundle;)Ljava/lang/String;", __args);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				GC.KeepAlive (msg);
			}
		}

		[global::Android.Runtime.Register ("getSilentPushId", "(Landroid/os/Bundle;)Ljava/lang/String;", "")]
		public static unsafe string GetSilentPushId (global::Android.OS.Bundle msg)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((msg == null) ? IntPtr.Zero : ((global::Java.Lang.Object) msg).Handle);
				// Identical marshalling to GetRemotePushId; only the Java method name in the key
				// differs.
				var __rm = _members.StaticMethods.InvokeObjectMethod ("getSilentPushId.(Landroid/os/Bundle;)Ljava/lang/String;", __args);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				GC.KeepAlive (msg);
			}
		}

		[global::Android.Runtime.Register ("getTargetSdkVersion", "(Landroid/content/Context;)I", "")]
		public static unsafe int GetTargetSdkVersion (global::Android.Content.Context context)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				// Returns the Java int unchanged; context is the only reference and is kept alive
				// until the call ends.
				var __rm = _members.StaticMethods.InvokeInt32Method ("getTargetSdkVersion.(Landroid/content/Context;)I", __args);
				return __rm;
			} finally {
				GC.KeepAlive (context);
			}
		}

		[global::Android.Runtime.Register ("getTextSizeToFitImage", "(Landroid/graphics/Paint;Ljava/lang/String;II)F", "")]
		public static unsafe float GetTextSizeToFitImage (global::Android.Graphics.Paint paint, string text, int width, int height)
		{
			// Only text needs a new Java reference. paint is passed by handle, and width and
			// height go as raw ints, so finally deletes the string and keeps paint alive.
			IntPtr native_text = global::Android.Runtime.JNIEnv.NewString (text);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [4];
				__args [0] = new JniArgumentValue ((paint == null) ? IntPtr.Zero : ((global::Java.Lang.Object) paint).Handle);
				__args [1] = new JniArgumentValue (native_text);
				__args [2] = new JniArgumentValue (width);
				__args [3] = new JniArgumentValue (height);
				// The F return maps to InvokeSingleMethod, so the text size arrives as a plain
				// float.
				var __rm = _members.StaticMethods.InvokeSingleMethod ("getTextSizeToFitImage.(Landroid/graphics/Paint;Ljava/lang/String;II)F", __args);
				return __rm;
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_text);
				GC.KeepAlive (paint);
			}
		}

		[global::Android.Runtime.Register ("hasFileAccess", "(Ljava/lang/String;)Z", "")]
		public static unsafe bool HasFileAccess (string filePath)
		{
			IntPtr native_filePath = global::Android.Runtime.JNIEnv.NewString (filePath);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_filePath);
				// InvokeBooleanMethod matches the Z return, and the JNI boolean arrives as a .NET
				// bool.
				var __rm = _members.StaticMethods.InvokeBooleanMethod ("hasFileAccess.(Ljava/lang/String;)Z", __args);
				return __rm;
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_filePath);
			}
		}

		[global::Android.Runtime.Register ("isMobile", "(Landroid/content/Context;)Z", "")]
		public static unsafe bool IsMobile (global::Android.Content.Context context)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				// Same shape as the other Context methods, returning the Java boolean as a bool.
				var __rm = _members.StaticMethods.InvokeBooleanMethod ("isMobile.(Landroid/content/Context;)Z", __args);
				return __rm;
			} finally {
				GC.KeepAlive (context);
			}
		}

		[global::Android.Runtime.Register ("isNotNullOrEmpty", "(Ljava/lang/String;)Z", "")]
		public static unsafe bool IsNotNullOrEmpty (string val)
		{
			IntPtr native_val = global::Android.Runtime.JNIEnv.NewString (val);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_val);
				// The result is whatever the Java method returns; nothing here derives it from
				// IsNullOrEmpty, so the two are separate Java calls.
				var __rm = _members.StaticMethods.InvokeBooleanMethod ("isNotNullOrEmpty.(Ljava/lang/String;)Z", __args);
				return __rm;
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_val);
			}
		}

		[global::Android.Runtime.Register ("isNullOrEmpty", "(Ljava/lang/String;)Z", "")]
		public static unsafe bool IsNullOrEmpty (string val)
		{
			IntPtr native_val = global::Android.Runtime.JNIEnv.NewString (val);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_val);
				var __rm = _members.StaticMethods.InvokeBooleanMethod ("isNullOrEmpty.(Ljava/lang/String;)Z", __args);
				return __rm;
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_val);
			}
		}

		/// <summary>
		/// Overload for maps, picked by the IDictionary parameter and keyed by the
		/// (Ljava/util/Map;)Z signature. The dictionary is converted to a Map local reference and
		/// released in finally, like the string in the other overload.
		/// </summary>
		[global::Android.Runtime.Register ("isNullOrEmpty", "(Ljava/util/Map;)Z", "")]
		public static unsafe bool IsNullOrEmpty (global::System.Collections.Generic.IDictionary<string, string> val)
		{
			IntPtr native_val = global::Android.Runtime.JavaDictionary<string, string>.ToLocalJniHandle (val);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_val);
				var __rm = _members.StaticMethods.InvokeBooleanMethod ("isNullOrEmpty.(Ljava/util/Map;)Z", __args);
				return __rm;
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_val);
				GC.KeepAlive (val);
			}
		}

		[global::Android.Runtime.Register ("isEvdemexPush", "(Landroid/os/Bundle;)Z", "")]
		public static unsafe bool IsEvdemexPush (global::Android.OS.Bundle msg)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((msg == null) ? IntPtr.Zero : ((global::Java.Lang.Object) msg).Handle);
				// The Bundle goes by handle, and the Java boolean result is returned as a bool.
				var __rm = _members.StaticMethods.InvokeBooleanMethod ("isEvdemexPush.(Landroid/os/Bundle;)Z", __args);
				return __rm;
			} finally {
				GC.KeepAlive (msg);
			}
		}

		[global::Android.Runtime.Register ("logAndThrowException", "(Ljava/lang/String;)V", "")]
		public static unsafe void LogAndThrowException (string reason)
		{
			IntPtr native_reason = global::Android.Runtime.JNIEnv.NewString (reason);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_reason);
				// InvokeVoidMethod has no result. A Java exception raised by the call surfaces in
				// .NET, and the finally still deletes the reason string.
				_members.StaticMethods.InvokeVoidMethod ("logAndThrowException.(Ljava/lang/String;)V", __args);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_reason);
			}
		}

		[global::Android.Runtime.Register ("md5", "(Ljava/lang/String;)Ljava/lang/String;", "")]
		public static unsafe string Md5 (string text)
		{
			// The text becomes a Java String local reference for the call and is deleted in
			// finally; the returned String is copied out by GetString.
			IntPtr native_text = global::Android.Runtime.JNIEnv.NewString (text);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_text);
				var __rm = _members.StaticMethods.InvokeObjectMethod ("md5.(Ljava/lang/String;)Ljava/lang/String;", __args);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_text);
			}
		}

		[global::Android.Runtime.Register ("readStringFromInputStream", "(Ljava/io/InputStream;)Ljava/lang/String;", "")]
		public static unsafe string ReadStringFromInputStream (global::System.IO.Stream @is)
		{
			// InputStreamAdapter wraps the .NET Stream as a java.io.InputStream local reference
			// that Java reads through. The reference is deleted in finally, and the managed stream
			// is kept alive until then.
			IntPtr native_is = global::Android.Runtime.InputStreamAdapter.ToLocalJniHandle (@is);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_is);
				var __rm = _members.StaticMethods.InvokeObjectMethod ("readStringFromInputStream.(Ljava/io/InputStream;)Ljava/lang/String;", __args);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_is);
				GC.KeepAlive (@is);
			}
		}

		[global::Android.Runtime.Register ("sdkAvailable", "()Z", "")]
		public static unsafe bool SdkAvailable ()
		{
			// With no parameters there is no argument block, so null is passed as the argument
			// pointer and no try/finally is needed.
			var __rm = _members.StaticMethods.InvokeBooleanMethod ("sdkAvailable.()Z", null);
			return __rm;
		}

		[global::Android.Runtime.Register ("sdkAvailable", "(Ljava/util/List;)Z", "")]
		public static unsafe bool SdkAvailable (global::System.Collections.Generic.IList<string> modelBlackList)
		{
			// JavaList.ToLocalJniHandle turns the managed string list into a java.util.List local
			// reference for the (Ljava/util/List;)Z overload; finally deletes it.
			IntPtr native_modelBlackList = global::Android.Runtime.JavaList<string>.ToLocalJniHandle (modelBlackList);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_modelBlackList);
				var __rm = _members.StaticMethods.InvokeBooleanMethod ("sdkAvailable.(Ljava/util/List;)Z", __args);
				return __rm;
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_modelBlackList);
				GC.KeepAlive (modelBlackList);
			}
		}

		[global::Android.Runtime.Register ("serverErrorResponseCode", "(I)Z", "")]
		public static unsafe bool ServerErrorResponseCode (int responseCode)
		{
			// Only an int crosses into Java, so there is no reference to release, and this method
			// has no try/finally.
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (responseCode);
			var __rm = _members.StaticMethods.InvokeBooleanMethod ("serverErrorResponseCode.(I)Z", __args);
			return __rm;
		}

		[global::Android.Runtime.Register ("sha1", "([B)Ljava/lang/String;", "")]
		public static unsafe string Sha1 (byte[] bytesOfMessage)
		{
			// NewArray copies the managed bytes into a new Java byte array, the [B in the
			// signature.
			IntPtr native_bytesOfMessage = global::Android.Runtime.JNIEnv.NewArray (bytesOfMessage);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_bytesOfMessage);
				var __rm = _members.StaticMethods.InvokeObjectMethod ("sha1.([B)Ljava/lang/String;", __args);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				if (bytesOfMessage != null) {
					// After the call, the Java array is copied back into bytesOfMessage, so any
					// change Java made to its contents shows up in the caller's array. The copy
					// and the delete run only for a non-null array.
					global::Android.Runtime.JNIEnv.CopyArray (native_bytesOfMessage, bytesOfMessage);
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_bytesOfMessage);
				}
				GC.KeepAlive (bytesOfMessage);
			}
		}

		[global::Android.Runtime.Register ("successResponseCode", "(I)Z", "")]
		public static unsafe bool SuccessResponseCode (int responseCode)
		{
			// Same shape as ServerErrorResponseCode: an int goes in and a boolean comes out, with
			// no references to manage.
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (responseCode);
			var __rm = _members.StaticMethods.InvokeBooleanMethod ("successResponseCode.(I)Z", __args);
			return __rm;
		}

		[global::Android.Runtime.Register ("toLanguageTag", "(Ljava/util/Locale;)Ljava/lang/String;", "")]
		public static unsafe string ToLanguageTag (global::Java.Util.Locale locale)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The Locale is passed by handle, or as IntPtr.Zero for null, and the String
				// result is copied out by GetString.
				__args [0] = new JniArgumentValue ((locale == null) ? IntPtr.Zero : ((global::Java.Lang.Object) locale).Handle);
				var __rm = _members.StaticMethods.InvokeObjectMethod ("toLanguageTag.(Ljava/util/Locale;)Ljava/lang/String;", __args);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				GC.KeepAlive (locale);
			}
		}

		[global::Android.Runtime.Register ("userErrorResponseCode", "(I)Z", "")]
		public static unsafe bool UserErrorResponseCode (int responseCode)
		{
			// Same int-in, boolean-out shape as the other two response-code checks.
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (responseCode);
			var __rm = _members.StaticMethods.InvokeBooleanMethod ("userErrorResponseCode.(I)Z", __args);
			return __rm;
		}

	}
}
