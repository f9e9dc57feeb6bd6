/*
 * Passes a text or JSON string, together with a map of string keys to string values, to static
 * Java methods that return a string, and asks a third static Java method for a boolean about a
 * single text. Each call first turns its managed inputs into JNI local references, invokes the
 * Java method through the _members table, and converts any Java string result back. It then
 * deletes those local references in a finally block. The no-argument constructor creates a Java
 * instance, although none of the three methods needs one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography.X509Certificates;
using AApplication = Android.App.Application;
using AUri = Android.Net.Uri;
using Android.Runtime;
using Android.Content;
using Android.OS;
using Android.Views;
using static Android.Views.View;
using Java.Interop;
using Javax.Net.Ssl;
using Java.Util.Concurrent;
using Java.Util;
using Javax.Net;
using Java.Lang;
namespace Com.Evdemex.Sdk{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexTextTemplating']"
	[global::Android.Runtime.Register ("com/evdemex/sdk/EvdemexTextTemplating", DoNotGenerateAcw=true)]
	public class EvdemexTextTemplating : global::Java.Lang.Object {
		/// <summary>
		/// Binds com/evdemex/sdk/EvdemexTextTemplating. Its static apply and applytoJSON take a
		/// text and a string map, and hasPatternMatch takes only a text.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				// Gives the handle of the JNI class resolved by _members.
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public override JniPeerMembers JniPeerMembers {
			get {
				return _members;
			}
		}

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
		/// Wraps an existing Java object. transfer decides whether this peer owns javaReference.
		/// </summary>
		protected EvdemexTextTemplating (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Every lookup below uses this class name, so it must match the Register attribute.
		/// </summary>
		static readonly JniPeerMembers _members =
			new XAPeerMembers ("com/evdemex/sdk/EvdemexTextTemplating", typeof (EvdemexTextTemplating));

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexTextTemplating']/constructor[@name='EvdemexTextTemplating' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe EvdemexTextTemplating () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// The handle is already set when the runtime runs this constructor for a Java-created
			// object. Returning avoids making a second Java instance.
			if (Handle != IntPtr.Zero)
				return;

			// Allocates the Java object. GetType() lets a managed subclass get its own Java type.
			var __o = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
			// The peer takes over the local reference and keeps a lasting one.
			SetHandle (__o.Handle, JniHandleOwnership.TransferLocalRef);
			// Runs the Java no-argument constructor on the object allocated above.
			_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexTextTemplating']/method[@name='apply' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.util.Map&lt;java.lang.String, java.lang.String&gt;']]"
		[Register ("apply", "(Ljava/lang/String;Ljava/util/Map;)Ljava/lang/String;", "")]
		public static unsafe string? Apply (string? text, global::System.Collections.Generic.IDictionary<string, string>? properties)
		{
			// Both inputs become local references before the try block, so the finally block can
			// free them however the call ends. A null text gives a zero handle.
			var native_text = JNIEnv.NewString (text);
			// Converts the managed map into a Java map handle, which this method owns and must
			// delete.
			IntPtr native_properties = global::Android.Runtime.JavaDictionary<string, string>.ToLocalJniHandle (properties);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_text);
				__args [1] = new JniArgumentValue (native_properties);
				// A static call needs no instance. The descriptor selects the two-argument apply
				// method.
				var __rm = _members.StaticMethods.InvokeObjectMethod ("apply.(Ljava/lang/String;Ljava/util/Map;)Ljava/lang/String;", __args);
				// Turns the returned Java string into a C# string and frees its reference. A null
				// result gives null.
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Both local references are deleted even if the Java call throws. Otherwise
				// repeated calls could fill the thread's local reference table.
				JNIEnv.DeleteLocalRef (native_text);
				JNIEnv.DeleteLocalRef (native_properties);
				// Keeps the managed map reachable until the call has fully returned.
				GC.KeepAlive (properties);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexTextTemplating']/method[@name='applytoJSON' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.util.Map&lt;java.lang.String, java.lang.String&gt;']]"
		[Register ("applytoJSON", "(Ljava/lang/String;Ljava/util/Map;)Ljava/lang/String;", "")]
		public static unsafe string? ApplytoJSON (string? json, global::System.Collections.Generic.IDictionary<string, string>? properties)
		{
			// The steps are the same as in Apply. Only the Java method named in the descriptor
			// differs, so any difference in the result comes from Java.
			var native_json = JNIEnv.NewString (json);
			IntPtr native_properties = global::Android.Runtime.JavaDictionary<string, string>.ToLocalJniHandle (properties);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_json);
				__args [1] = new JniArgumentValue (native_properties);
				// The descriptor selects applytoJSON with a String and a Map.
				var __rm = _members.StaticMethods.InvokeObjectMethod ("applytoJSON.(Ljava/lang/String;Ljava/util/Map;)Ljava/lang/String;", __args);
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Freed in finally so that neither local reference outlives this call.
				JNIEnv.DeleteLocalRef (native_json);
				JNIEnv.DeleteLocalRef (native_properties);
				GC.KeepAlive (properties);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexTextTemplating']/method[@name='hasPatternMatch' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("hasPatternMatch", "(Ljava/lang/String;)Z", "")]
		public static unsafe bool HasPatternMatch (string? text)
		{
			// A null text becomes a zero handle, which Java receives as null.
			var native_text = JNIEnv.NewString (text);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_text);
				// Returns the Java boolean unchanged.
				return _members.StaticMethods.InvokeBooleanMethod ("hasPatternMatch.(Ljava/lang/String;)Z", __args);
			} finally {
				// Deleted in finally, so the string reference is freed even when the call throws.
				JNIEnv.DeleteLocalRef (native_text);
			}
		}

	}
}
