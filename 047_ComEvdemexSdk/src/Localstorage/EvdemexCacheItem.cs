/*
 * Wraps a Java object that holds three string fields (a user id, a category and raw data) so that
 * C# code can create one and read or write its fields through JNI. No property keeps a managed
 * copy. Each read or write looks up the Java field by name and type signature through the shared
 * static _members table, so every access crosses into the Java runtime. The public constructor
 * builds a new Java instance from three strings, and the protected one wraps a Java reference that
 * already exists.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Evdemex.Sdk.Localstorage
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/class[@name='EvdemexCacheItem']"
	[global::Android.Runtime.RegisterAttribute ("com/evdemex/sdk/localstorage/EvdemexCacheItem", DoNotGenerateAcw = true)]
	public class EvdemexCacheItem : global::Java.Lang.Object {
		// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/class[@name='EvdemexCacheItem']/field[@name='userId']"
		[Register ("userId")]
		[global::System.Obsolete]
		public string UserId {
			get {
				// The field read yields a local reference. TransferLocalRef hands it to GetString,
				// which converts it to a C# string and takes over releasing that reference, so
				// repeated reads do not pile up local references.
				return JNIEnv.GetString (_members.InstanceFields.GetObjectValue ("userId.Ljava/lang/String;", this).Handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				// Each write makes a new Java string local reference. The finally block deletes it
				// even if SetValue throws, since the Java field holds its own reference to the
				// stored string.
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					_members.InstanceFields.SetValue ("userId.Ljava/lang/String;", this, new JniObjectReference (native_value));
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}
		// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/class[@name='EvdemexCacheItem']/field[@name='category']"
		[Register ("category")]
		[global::System.Obsolete]
		public string Category {
			get {
				return JNIEnv.GetString (_members.InstanceFields.GetObjectValue ("category.Ljava/lang/String;", this).Handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					_members.InstanceFields.SetValue ("category.Ljava/lang/String;", this, new JniObjectReference (native_value));
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}
		// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/class[@name='EvdemexCacheItem']/field[@name='rawData']"
		[Register ("rawData")]
		[global::System.Obsolete]
		public string RawData {
			get {
				return JNIEnv.GetString (_members.InstanceFields.GetObjectValue ("rawData.Ljava/lang/String;", this).Handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					_members.InstanceFields.SetValue ("rawData.Ljava/lang/String;", this, new JniObjectReference (native_value));
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}
		/// <summary>
		/// Java class handle for this type, resolved from _members and kept internal so other code
		/// in the assembly can reach the Java class directly.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsableAttribute (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsableAttribute (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override IntPtr ThresholdClass {
			// ThresholdClass and ThresholdType give the base class the Java class and managed type
			// that this wrapper binds.
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsableAttribute (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Lets the runtime wrap a Java object that already exists; transfer says whether this
		/// wrapper takes over the given reference.
		/// </summary>
		protected EvdemexCacheItem (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Built once per class from the Java class name and the managed type; every property and
		/// the constructor resolve their Java members through this one table.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/localstorage/EvdemexCacheItem", typeof (EvdemexCacheItem));

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/class[@name='EvdemexCacheItem']/constructor[@name='EvdemexCacheItem' and count(parameter)=3 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String']]"
		[Register (".ctor", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V", "")]
		public unsafe EvdemexCacheItem (string userId, string category, string rawData) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// If a Java object is already attached to this wrapper, creation is skipped so a
			// second Java object is not made.
			if (Handle != IntPtr.Zero)
				return;

			// Each argument is turned into a Java string local reference before the call, and all
			// three are freed in the finally block.
			IntPtr native_userId = JNIEnv.NewString (userId);
			IntPtr native_category = JNIEnv.NewString (category);
			IntPtr native_rawData = JNIEnv.NewString (rawData);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (native_userId);
				__args [1] = new JniArgumentValue (native_category);
				__args [2] = new JniArgumentValue (native_rawData);
				// StartCreateInstance obtains the Java object, SetHandle binds it to this wrapper,
				// and FinishCreateInstance then completes construction on the already-bound
				// wrapper, so these three steps must stay in this order.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V", this.GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V", this, __args);
			} finally {
				// The argument strings are released whether or not construction succeeded, because
				// the Java object keeps its own references to whatever it stored.
				JNIEnv.DeleteLocalRef (native_userId);
				JNIEnv.DeleteLocalRef (native_category);
				JNIEnv.DeleteLocalRef (native_rawData);
			}
		}
	}
}
