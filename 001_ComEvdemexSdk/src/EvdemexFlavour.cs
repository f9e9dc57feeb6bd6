/*
 * Exposes a Java enum from the com.evdemex.sdk package to .NET as a sealed wrapper around a Java
 * object. The four constant properties and the two static methods all reach the Java class through
 * the shared _members peer table. That table looks up fields and methods by a key made of the
 * member name plus its JNI signature. Each JNI local reference that comes back is wrapped with
 * GetObject or GetArray under TransferLocalRef, so the managed side takes ownership of that
 * reference.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Evdemex.Sdk
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexFlavour']"
	[global::Android.Runtime.Register ("com/evdemex/sdk/EvdemexFlavour", DoNotGenerateAcw=true)]
	public sealed class EvdemexFlavour : global::Java.Lang.Enum {

		// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexFlavour']/field[@name='AMAZON']"
		[Register ("AMAZON")]
		public static global::Com.Evdemex.Sdk.EvdemexFlavour Amazon {
			get {
				// The key joins the field name to its JNI type descriptor. GetObjectValue returns
				// a local reference, and TransferLocalRef gives it to the wrapper instead of
				// releasing it here. The static field is read again on every access and is never
				// cached.
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexFlavour> (_members.StaticFields.GetObjectValue ("AMAZON.Lcom/evdemex/sdk/EvdemexFlavour;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexFlavour']/field[@name='CORE']"
		[Register ("CORE")]
		public static global::Com.Evdemex.Sdk.EvdemexFlavour Core {
			get {
				// Same lookup as Amazon, keyed on the CORE field.
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexFlavour> (_members.StaticFields.GetObjectValue ("CORE.Lcom/evdemex/sdk/EvdemexFlavour;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexFlavour']/field[@name='FIREBASE']"
		[Register ("FIREBASE")]
		public static global::Com.Evdemex.Sdk.EvdemexFlavour Firebase {
			get {
				// Same lookup as Amazon, keyed on the FIREBASE field.
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexFlavour> (_members.StaticFields.GetObjectValue ("FIREBASE.Lcom/evdemex/sdk/EvdemexFlavour;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexFlavour']/field[@name='HUAWEI']"
		[Register ("HUAWEI")]
		public static global::Com.Evdemex.Sdk.EvdemexFlavour Huawei {
			get {
				// Same lookup as Amazon, keyed on the HUAWEI field.
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexFlavour> (_members.StaticFields.GetObjectValue ("HUAWEI.Lcom/evdemex/sdk/EvdemexFlavour;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		internal static IntPtr class_ref {
			get {
				// Raw JNI handle of the Java class, the same value that ThresholdClass returns.
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			// Hands this class's peer table to the Java.Lang.Object base, so inherited members
			// resolve against com/evdemex/sdk/EvdemexFlavour.
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			// Supplies the Java class handle from the shared peer table to the base class.
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			// Supplies the managed type recorded in the peer table to the base class.
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java reference, and transfer decides whether the wrapper takes
		/// ownership of the handle.
		/// </summary>
		internal EvdemexFlavour (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexFlavour']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("valueOf", "(Ljava/lang/String;)Lcom/evdemex/sdk/EvdemexFlavour;", "")]
		public static unsafe global::Com.Evdemex.Sdk.EvdemexFlavour ValueOf (string name)
		{
			// Makes a Java string copy of name as a local reference, which the finally block must
			// free.
			IntPtr native_name = global::Android.Runtime.JNIEnv.NewString (name);
			try {
				// Builds a one-slot argument buffer on the stack, matching the single String
				// parameter in the signature.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_name);
				var __rm = _members.StaticMethods.InvokeObjectMethod ("valueOf.(Ljava/lang/String;)Lcom/evdemex/sdk/EvdemexFlavour;", __args);
				// Java's enum valueOf throws when the name matches no constant.
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexFlavour> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Runs even when the call throws, so the string's local reference never leaks.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_name);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexFlavour']/method[@name='values' and count(parameter)=0]"
		[Register ("values", "()[Lcom/evdemex/sdk/EvdemexFlavour;", "")]
		public static unsafe global::Com.Evdemex.Sdk.EvdemexFlavour[] Values ()
		{
			// values() takes no arguments, so null is passed. GetArray converts the returned Java
			// array reference into a managed array of wrappers.
			return (global::Com.Evdemex.Sdk.EvdemexFlavour[]) global::Android.Runtime.JNIEnv.GetArray (_members.StaticMethods.InvokeObjectMethod ("values.()[Lcom/evdemex/sdk/EvdemexFlavour;", null).Handle, JniHandleOwnership.TransferLocalRef, typeof (global::Com.Evdemex.Sdk.EvdemexFlavour));
		}

		/// <summary>
		/// One peer table, shared by every member, that binds the JNI class name to this managed
		/// type.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/EvdemexFlavour", typeof (EvdemexFlavour));
	}
}
