/*
 * Exposes the static methods of a Java class, and the constants of its nested Java enum, to C#.
 * Each method builds a stack-allocated JniArgumentValue array in Java parameter order. It then
 * calls the Java static method through the shared _members cache by its "name.signature" string.
 * Object arguments pass their existing handles and are kept alive with GC.KeepAlive until the call
 * returns. Strings and dictionaries are turned into local Java references, which a finally block
 * deletes. Methods whose parameters are all strings share that work through InvokeStringsMethod.
 */
using Android.Runtime;
using Java.Interop;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

namespace Com.Telmeria.Xamarin {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.telmeria.xamarin']/class[@name='TelmeriaCore']"
	[Register ("com/telmeria/xamarin/TelmeriaCore", DoNotGenerateAcw=true)]
	public class TelmeriaCore : global::Java.Lang.Object {

		// Metadata.xml XPath class reference: path="/api/package[@name='com.telmeria.xamarin']/enum[@name='TelmeriaCore.HSApiProviderIdentifier']"
		[Register ("com/telmeria/xamarin/TelmeriaCore$HSApiProviderIdentifier", DoNotGenerateAcw=true)]
		public sealed class HSApiProviderIdentifier : global::Java.Lang.Enum {

			/// <summary>
			/// Each read fetches the Java static field again and wraps the returned local
			/// reference. TransferLocalRef lets the wrapper take over that reference. The field key
			/// has the form "NAME.type-signature", where the type is the nested enum class.
			/// </summary>
			[Register ("ALL")]
			public static global::Com.Telmeria.Xamarin.TelmeriaCore.HSApiProviderIdentifier All {
				get {
					return GetObject<global::Com.Telmeria.Xamarin.TelmeriaCore.HSApiProviderIdentifier> (_members.StaticFields.GetObjectValue ("ALL.Lcom/telmeria/xamarin/TelmeriaCore$HSApiProviderIdentifier;").Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			[Register ("CAMPAIGNS")]
			public static global::Com.Telmeria.Xamarin.TelmeriaCore.HSApiProviderIdentifier Campaigns {
				get {
					return GetObject<global::Com.Telmeria.Xamarin.TelmeriaCore.HSApiProviderIdentifier> (_members.StaticFields.GetObjectValue ("CAMPAIGNS.Lcom/telmeria/xamarin/TelmeriaCore$HSApiProviderIdentifier;").Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			[Register ("SUPPORT")]
			public static global::Com.Telmeria.Xamarin.TelmeriaCore.HSApiProviderIdentifier Support {
				get {
					return GetObject<global::Com.Telmeria.Xamarin.TelmeriaCore.HSApiProviderIdentifier> (_members.StaticFields.GetObjectValue ("SUPPORT.Lcom/telmeria/xamarin/TelmeriaCore$HSApiProviderIdentifier;").Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// The enum has its own lookup cache, keyed by the nested class's JNI name, which uses
			/// $ between outer and inner class.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/telmeria/xamarin/TelmeriaCore$HSApiProviderIdentifier", typeof (HSApiProviderIdentifier));

			[EditorBrowsable (EditorBrowsableState.Advanced)]
			[DebuggerBrowsable (DebuggerBrowsableState.Never)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			/// <summary>
			/// Internal, so code outside this assembly obtains enum values only through the
			/// static-field properties above.
			/// </summary>
			internal HSApiProviderIdentifier (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
		}

		/// <summary>
		/// Shared by every static method and property of the outer class; it resolves the Java
		/// class and caches method lookups by their encoded names.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/telmeria/xamarin/TelmeriaCore", typeof (TelmeriaCore));

		/// <summary>
		/// Handle of the resolved Java class, the same value that ThresholdClass returns.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// The class declares no public constructor, so its members are used statically; this one
		/// only wraps an existing handle.
		/// </summary>
		protected TelmeriaCore (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		[Register ("init", "(Lcom/telmeria/xamarin/TelmeriaCore$HSApiProviderIdentifier;)V", "")]
		public static unsafe void Init (global::Com.Telmeria.Xamarin.TelmeriaCore.HSApiProviderIdentifier p0)
		{
			// A null provider is sent as a Java null. For example,
			// Init(HSApiProviderIdentifier.All) passes the handle read from the ALL field, and the
			// KeepAlive keeps that peer from being collected during the call.
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.StaticMethods.InvokeVoidMethod ("init.(Lcom/telmeria/xamarin/TelmeriaCore$HSApiProviderIdentifier;)V", __args);
			} finally {
				GC.KeepAlive (p0);
			}
		}

		[Register ("install", "(Landroid/app/Application;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/util/Map;)V", "")]
		public static unsafe void Install (global::Android.App.Application p0, string p1, string p2, string p3, IDictionary<string, object> p4)
		{
			// The three strings become local Java references before the try.
			IntPtr native_p1 = JNIEnv.NewString (p1);
			IntPtr native_p2 = JNIEnv.NewString (p2);
			IntPtr native_p3 = JNIEnv.NewString (p3);
			// The install options go to Java as a map; the values must be convertible to Java objects.
			IntPtr native_p4 = global::Android.Runtime.JavaDictionary<string, object>.ToLocalJniHandle (p4);
			// All four converted references are deleted in the finally, while the Application is
			// only kept alive, because its handle belongs to its wrapper.
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [5];
				// Slots follow the Java parameter order: the Application, three Strings, then the
				// Map.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (native_p1);
				__args [2] = new JniArgumentValue (native_p2);
				__args [3] = new JniArgumentValue (native_p3);
				__args [4] = new JniArgumentValue (native_p4);
				_members.StaticMethods.InvokeVoidMethod ("install.(Landroid/app/Application;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/util/Map;)V", __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p1);
				JNIEnv.DeleteLocalRef (native_p2);
				JNIEnv.DeleteLocalRef (native_p3);
				JNIEnv.DeleteLocalRef (native_p4);
				GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Shares its Java name with the Map overload and is told apart by the last parameter type
		/// in the signature. Here the config is an existing Java object, so only the three strings
		/// are converted and freed.
		/// </summary>
		[Register ("install", "(Landroid/app/Application;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Lcom/telmeria/xamarin/TelmeriaInstallConfig;)V", "")]
		public static unsafe void Install (global::Android.App.Application p0, string p1, string p2, string p3, global::Com.Telmeria.Xamarin.TelmeriaInstallConfig p4)
		{
			IntPtr native_p1 = JNIEnv.NewString (p1);
			IntPtr native_p2 = JNIEnv.NewString (p2);
			IntPtr native_p3 = JNIEnv.NewString (p3);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [5];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (native_p1);
				__args [2] = new JniArgumentValue (native_p2);
				__args [3] = new JniArgumentValue (native_p3);
				__args [4] = new JniArgumentValue ((p4 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p4).Handle);
				_members.StaticMethods.InvokeVoidMethod ("install.(Landroid/app/Application;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Lcom/telmeria/xamarin/TelmeriaInstallConfig;)V", __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p1);
				JNIEnv.DeleteLocalRef (native_p2);
				JNIEnv.DeleteLocalRef (native_p3);
				// Both object arguments are kept alive, because only their handles were passed to
				// Java.
				GC.KeepAlive (p0);
				GC.KeepAlive (p4);
			}
		}

		[Register ("setNameAndEmail", "(Ljava/lang/String;Ljava/lang/String;)V", "")]
		public static unsafe void SetNameAndEmail (string p0, string p1)
		{
			// Both strings go through InvokeStringsMethod, which deletes them after the call.
			InvokeStringsMethod ("setNameAndEmail.(Ljava/lang/String;Ljava/lang/String;)V", p0, p1);
		}

		[Register ("registerDeviceToken", "(Landroid/content/Context;Ljava/lang/String;)V", "")]
		public static unsafe void RegisterDeviceToken (global::Android.Content.Context p0, string p1)
		{
			// Mixes an object and a string, so InvokeStringsMethod does not fit. The Context is
			// passed by handle, and only the string is deleted afterwards.
			IntPtr native_p1 = JNIEnv.NewString (p1);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (native_p1);
				_members.StaticMethods.InvokeVoidMethod ("registerDeviceToken.(Landroid/content/Context;Ljava/lang/String;)V", __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p1);
				GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Bundle overload: both arguments are existing Java objects, so nothing is converted or
		/// freed; they are only kept alive.
		/// </summary>
		[Register ("handlePush", "(Landroid/content/Context;Landroid/os/Bundle;)V", "")]
		public static unsafe void HandlePush (global::Android.Content.Context p0, global::Android.OS.Bundle p1)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue ((p1 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
				_members.StaticMethods.InvokeVoidMethod ("handlePush.(Landroid/content/Context;Landroid/os/Bundle;)V", __args);
			} finally {
				GC.KeepAlive (p0);
				GC.KeepAlive (p1);
			}
		}

		[Register ("handlePush", "(Landroid/content/Context;Ljava/util/Map;)V", "")]
		public static unsafe void HandlePush (global::Android.Content.Context p0, IDictionary<string, string> p1)
		{
			// The dictionary is turned into a local Java Map reference, which the finally deletes
			// after the call.
			IntPtr native_p1 = global::Android.Runtime.JavaDictionary<string, string>.ToLocalJniHandle (p1);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (native_p1);
				_members.StaticMethods.InvokeVoidMethod ("handlePush.(Landroid/content/Context;Ljava/util/Map;)V", __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p1);
				GC.KeepAlive (p0);
			}
		}

		[Register ("login", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V", "")]
		public static unsafe void Login (string p0, string p1, string p2)
		{
			// Example: Login(a, b, c) gives InvokeStringsMethod three values, so three local
			// strings fill three argument slots in that order.
			InvokeStringsMethod ("login.(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V", p0, p1, p2);
		}

		[Register ("login", "(Lcom/telmeria/xamarin/WrappedTelmeriaUser;)V", "")]
		public static unsafe void Login (global::Com.Telmeria.Xamarin.WrappedTelmeriaUser p0)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The user object is passed by its handle, and a null becomes a Java null.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.StaticMethods.InvokeVoidMethod ("login.(Lcom/telmeria/xamarin/WrappedTelmeriaUser;)V", __args);
			} finally {
				GC.KeepAlive (p0);
			}
		}

		[Register ("logout", "()V", "")]
		public static unsafe void Logout ()
		{
			// With no arguments, null is passed as the argument pointer.
			_members.StaticMethods.InvokeVoidMethod ("logout.()V", null);
		}

		[Register ("clearAnonymousUser", "()V", "")]
		public static unsafe void ClearAnonymousUser ()
		{
			_members.StaticMethods.InvokeVoidMethod ("clearAnonymousUser.()V", null);
		}

		[Register ("setSDKLanguage", "(Ljava/lang/String;)V", "")]
		public static unsafe void SetSDKLanguage (string p0)
		{
			// A single string, so InvokeStringsMethod allocates one native slot and one argument
			// slot.
			InvokeStringsMethod ("setSDKLanguage.(Ljava/lang/String;)V", p0);
		}

		[Register ("setTheme", "(Ljava/lang/String;)V", "")]
		public static unsafe void SetTheme (string p0)
		{
			InvokeStringsMethod ("setTheme.(Ljava/lang/String;)V", p0);
		}

		/// <summary>
		/// Calls a static void method whose parameters are all strings; each managed string is
		/// copied into a local Java string that is freed after the call.
		/// </summary>
		static unsafe void InvokeStringsMethod (string encodedMember, params string[] values)
		{
			// Created before the try, so the finally can delete every string made so far, even if
			// a later NewString or the Java call throws; slots not yet reached hold IntPtr.Zero.
			IntPtr[] natives = new IntPtr [values.Length];
			try {
				// Stack space equals values.Length, which through params is the number of strings
				// the caller wrote.
				JniArgumentValue* __args = stackalloc JniArgumentValue [values.Length];
				for (int i = 0; i < values.Length; i++) {
					// Each string's reference is stored before its argument slot is filled, so the
					// finally sees every reference that was created.
					natives [i] = JNIEnv.NewString (values [i]);
					__args [i] = new JniArgumentValue (natives [i]);
				}
				_members.StaticMethods.InvokeVoidMethod (encodedMember, __args);
			} finally {
				// Deletes every slot, including the empty ones left when conversion stopped early.
				foreach (IntPtr native in natives)
					JNIEnv.DeleteLocalRef (native);
			}
		}
	}
}
