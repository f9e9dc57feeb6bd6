/*
 * Wraps a Java listener class so .NET code can call its onEvent method and can also receive
 * onEvent calls that come from Java. Outgoing calls in OnEvent turn the string and map into JNI
 * local references, invoke the Java method virtually through the shared _members table, and then
 * free those references. Incoming calls arrive at n_OnEvent through a delegate that the handler
 * getter builds once and caches. n_OnEvent rebuilds the managed arguments and dispatches to
 * OnEvent, so a subclass override receives them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Android.Runtime;
using Java.Interop;

namespace Com.Evdemex.Sdk {
	#region EvdemexEventListener
	
	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexEventListener']"
	[global::Android.Runtime.Register ("com/evdemex/sdk/EvdemexEventListener", DoNotGenerateAcw=true)]
	public class EvdemexEventListener : global::Java.Lang.Object, IEvdemexEventListener {
		
		/// <summary>
		/// Hides the base member so code in this assembly gets the JNI class handle that _members
		/// looks up for "com/evdemex/sdk/EvdemexEventListener".
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Wraps a Java object that already exists; transfer tells the base class whether this
		/// wrapper takes over the passed reference.
		/// </summary>
		protected EvdemexEventListener (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Stays null until the handler getter first runs; after that every later request reuses
		/// the same delegate.
		/// </summary>
		static Delegate cb_onEvent_Ljava_lang_String_Ljava_util_Map_;
#pragma warning disable 0169
		/// <summary>
		/// The runtime finds this method through the third argument of the Register attribute on
		/// OnEvent, so renaming it breaks the callback from Java.
		/// </summary>
		static Delegate GetOnEvent_Ljava_lang_String_Ljava_util_Map_Handler ()
		{
			if (cb_onEvent_Ljava_lang_String_Ljava_util_Map_ == null)
				cb_onEvent_Ljava_lang_String_Ljava_util_Map_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_OnEvent_Ljava_lang_String_Ljava_util_Map_);
			return cb_onEvent_Ljava_lang_String_Ljava_util_Map_;
		}

		/// <summary>
		/// All three handles are borrowed (DoNotTransfer), so nothing is released here; the Java
		/// map is exposed through a string-to-string dictionary wrapper before dispatch.
		/// </summary>
		static void n_OnEvent_Ljava_lang_String_Ljava_util_Map_ (IntPtr jnienv, IntPtr native__this, IntPtr native_eventName, IntPtr native_payload)
		{
			EvdemexEventListener __this = global::Java.Lang.Object.GetObject<EvdemexEventListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string eventName = JNIEnv.GetString (native_eventName, JniHandleOwnership.DoNotTransfer);
			global::System.Collections.Generic.IDictionary<string, string>payload = global::Android.Runtime.JavaDictionary<string, string>.FromJniHandle (native_payload, JniHandleOwnership.DoNotTransfer);
			__this.OnEvent (eventName, payload);
		}
#pragma warning restore 0169
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexEventListener']/method[@name='onEvent' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.util.Map&lt;java.lang.String, java.lang.String&gt;']"
		[Register ("onEvent", "(Ljava/lang/String;Ljava/util/Map;)V", "GetOnEvent_Ljava_lang_String_Ljava_util_Map_Handler")]
		public virtual unsafe void OnEvent (string eventName, global::System.Collections.Generic.IDictionary<string, string> payload)
		{
			IntPtr native_eventName = JNIEnv.NewString (eventName);
			IntPtr native_payload = global::Android.Runtime.JavaDictionary<string, string>.ToLocalJniHandle (payload);
			try {
				// The two argument slots follow the JNI signature order: the String first, then
				// the Map.
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_eventName);
				__args [1] = new JniArgumentValue (native_payload);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("onEvent.(Ljava/lang/String;Ljava/util/Map;)V", this, __args);
			} finally {
				// The finally block frees both local references even when the Java call throws,
				// and KeepAlive holds payload until the call has returned.
				JNIEnv.DeleteLocalRef (native_eventName);
				JNIEnv.DeleteLocalRef (native_payload);
				GC.KeepAlive (payload);
			}
		}

		/// <summary>
		/// Keyed by the Java class name, this table serves class_ref, ThresholdClass, ThresholdType
		/// and every method invocation in this class.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/EvdemexEventListener", typeof (EvdemexEventListener));

		[global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsableAttribute (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			// Returns the same class handle as class_ref, taken from _members.
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsableAttribute (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			// Reports the managed type that _members was built with, which is
			// EvdemexEventListener.
			get { return _members.ManagedPeerType; }
		}
	}
	
	#endregion
}
