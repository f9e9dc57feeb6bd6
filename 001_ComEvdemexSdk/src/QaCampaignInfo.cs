/*
 * Wraps a Java class and its nested enum so managed code can build the Java object and read the
 * enum's constants. Every member goes through a static _members table, which resolves fields,
 * methods and constructors by JNI name-and-signature strings. The only managed state is the handle
 * to the Java object. The constructor packs its five arguments into a JNI argument buffer. The
 * enum exposes its three constants, ValueOf and Values as static JNI calls.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Evdemex.Sdk;

// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='QaCampaignInfo']"
[global::Android.Runtime.Register ("com/evdemex/sdk/QaCampaignInfo", DoNotGenerateAcw=true)]
public class QaCampaignInfo : global::Java.Lang.Object {

	/// <summary>
	/// Handle of the Java class as held by _members; callers borrow it and must not release it.
	/// </summary>
	internal static new IntPtr class_ref {
		get {
			return _members.JniPeerType.PeerReference.Handle;
		}
	}

	/// <summary>
	/// Returning the static _members makes the base Java.Lang.Object machinery resolve members
	/// against this Java class rather than its parent.
	/// </summary>
	[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
	[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
	public override global::Java.Interop.JniPeerMembers JniPeerMembers {
		get { return _members; }
	}

	/// <summary>
	/// ThresholdClass and ThresholdType (below) name the Java and managed types that mark where
	/// this binding sits in the hierarchy, so managed subclasses can be told apart from this class
	/// itself.
	/// </summary>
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
	/// The runtime uses this to wrap an existing Java instance; transfer says whether the wrapper
	/// takes over the JNI reference or only borrows it.
	/// </summary>
	protected QaCampaignInfo (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

	// Metadata.xml XPath constructor reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='QaCampaignInfo']/constructor[@name='QaCampaignInfo' and count(parameter)=5 and parameter[1][@type='long'] and parameter[2][@type='long'] and parameter[3][@type='com.evdemex.sdk.QaCampaignInfo.CAMPAIGN_TYPE'] and parameter[4][@type='boolean'] and parameter[5][@type='java.lang.String']]"
	[global::Android.Runtime.Register (".ctor", "(JJLcom/evdemex/sdk/QaCampaignInfo$CAMPAIGN_TYPE;ZLjava/lang/String;)V", "")]
	public unsafe QaCampaignInfo (long id, long variantId, global::Com.Evdemex.Sdk.QaCampaignInfo.CAMPAIGN_TYPE? type, bool displayed, string? reason)
		: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
	{
		// A non-zero handle means the Java object already exists, for example when Java itself
		// constructed a managed subclass, so creating a second Java object is skipped.
		if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero) {
			return;
		}

		// The Java string is a JNI local reference, and the finally block releases it even if
		// construction throws.
		IntPtr native_reason = global::Android.Runtime.JNIEnv.NewString (reason);
		try {
			// The slots must follow (JJLcom/...;ZLjava/lang/String;)V: J and J are the two longs,
			// L...; is the enum, Z is the bool and the last L...; is the string. For example, id=7
			// and variantId=2 fill slots 0 and 1 as 64-bit values.
			JniArgumentValue* __jarg = stackalloc JniArgumentValue [5];
			__jarg [0] = new JniArgumentValue (id);
			__jarg [1] = new JniArgumentValue (variantId);
			// A null type is passed as a null Java reference; any other value passes its own
			// handle.
			__jarg [2] = new JniArgumentValue ((type == null) ? IntPtr.Zero : ((global::Java.Lang.Object) type).Handle);
			__jarg [3] = new JniArgumentValue ((bool) displayed);
			__jarg [4] = new JniArgumentValue (native_reason);
			// Passing GetType() lets a managed subclass be created as its own Java type instead of
			// this base class.
			global::Java.Interop.JniObjectReference __r = _members.InstanceMethods.StartCreateInstance ("(JJLcom/evdemex/sdk/QaCampaignInfo$CAMPAIGN_TYPE;ZLjava/lang/String;)V", this.GetType (), __jarg);
			// The handle is bound before FinishCreateInstance runs the Java constructor, so
			// callbacks raised during construction can find this managed peer. TransferLocalRef
			// hands the local reference over to the wrapper.
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("(JJLcom/evdemex/sdk/QaCampaignInfo$CAMPAIGN_TYPE;ZLjava/lang/String;)V", this, __jarg);
		} finally {
			global::Android.Runtime.JNIEnv.DeleteLocalRef (native_reason);
			// Keeps the managed enum wrapper alive until the JNI call has finished using its
			// handle.
			GC.KeepAlive (type);
		}
	}

	/// <summary>
	/// Lookup table for this Java class; every member above resolves its JNI IDs through it.
	/// </summary>
	static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/QaCampaignInfo", typeof (QaCampaignInfo));

// Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='QaCampaignInfo.CAMPAIGN_TYPE']"
	[global::Android.Runtime.Register ("com/evdemex/sdk/QaCampaignInfo$CAMPAIGN_TYPE", DoNotGenerateAcw=true)]
	public class CAMPAIGN_TYPE : global::Java.Lang.Enum {
		// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='QaCampaignInfo.CAMPAIGN_TYPE']/field[@name='CONVERSATION']"
		[Register ("CONVERSATION")]
		public static global::Com.Evdemex.Sdk.QaCampaignInfo.CAMPAIGN_TYPE Conversation {
			// Each read fetches the static field again over JNI and wraps the returned local
			// reference; Embedded and Iam below follow the same pattern.
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.QaCampaignInfo.CAMPAIGN_TYPE> (_members.StaticFields.GetObjectValue ("CONVERSATION.Lcom/evdemex/sdk/QaCampaignInfo$CAMPAIGN_TYPE;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}


	// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='QaCampaignInfo.CAMPAIGN_TYPE']/field[@name='EMBEDDED']"
		[Register ("EMBEDDED")]
		public static global::Com.Evdemex.Sdk.QaCampaignInfo.CAMPAIGN_TYPE Embedded {
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.QaCampaignInfo.CAMPAIGN_TYPE> (_members.StaticFields.GetObjectValue ("EMBEDDED.Lcom/evdemex/sdk/QaCampaignInfo$CAMPAIGN_TYPE;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}


	// Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='QaCampaignInfo.CAMPAIGN_TYPE']/field[@name='IAM']"
		[Register ("IAM")]
		public static global::Com.Evdemex.Sdk.QaCampaignInfo.CAMPAIGN_TYPE Iam {
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.QaCampaignInfo.CAMPAIGN_TYPE> (_members.StaticFields.GetObjectValue ("IAM.Lcom/evdemex/sdk/QaCampaignInfo$CAMPAIGN_TYPE;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// The nested enum has its own _members and threshold overrides, so its calls resolve
		/// against the enum's Java class and not the outer one.
		/// </summary>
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
		/// Wraps an enum constant handed back from Java, for example by the static getters or by
		/// Values.
		/// </summary>
		protected CAMPAIGN_TYPE (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='QaCampaignInfo.CAMPAIGN_TYPE']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("valueOf", "(Ljava/lang/String;)Lcom/evdemex/sdk/QaCampaignInfo$CAMPAIGN_TYPE;", "")]
		public static unsafe global::Com.Evdemex.Sdk.QaCampaignInfo.CAMPAIGN_TYPE? ValueOf (string? name)
		{
			// Java's Enum.valueOf needs the exact constant name, such as "IAM", and throws when no
			// constant matches; that exception reaches the caller.
			IntPtr native_name = global::Android.Runtime.JNIEnv.NewString (name);
			try {
				JniArgumentValue* __jarg = stackalloc JniArgumentValue [1];
				__jarg [0] = new JniArgumentValue (native_name);
				global::Java.Interop.JniObjectReference __result = _members.StaticMethods.InvokeObjectMethod ("valueOf.(Ljava/lang/String;)Lcom/evdemex/sdk/QaCampaignInfo$CAMPAIGN_TYPE;", __jarg);
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.QaCampaignInfo.CAMPAIGN_TYPE> (__result.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_name);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='QaCampaignInfo.CAMPAIGN_TYPE']/method[@name='values' and count(parameter)=0]"
		[Register ("values", "()[Lcom/evdemex/sdk/QaCampaignInfo$CAMPAIGN_TYPE;", "")]
		public static unsafe global::Com.Evdemex.Sdk.QaCampaignInfo.CAMPAIGN_TYPE?[] Values ()
		{
			// Java's values() returns a new array of all constants on each call. GetArray turns it
			// into a managed array whose element type is set by the last argument.
			return (global::Com.Evdemex.Sdk.QaCampaignInfo.CAMPAIGN_TYPE?[]) JNIEnv.GetArray (_members.StaticMethods.InvokeObjectMethod ("values.()[Lcom/evdemex/sdk/QaCampaignInfo$CAMPAIGN_TYPE;", null).Handle, JniHandleOwnership.TransferLocalRef, typeof (global::Com.Evdemex.Sdk.QaCampaignInfo.CAMPAIGN_TYPE));
		}

		/// <summary>
		/// Keyed to the nested class name with the $ separator that Java uses for inner classes.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/QaCampaignInfo$CAMPAIGN_TYPE", typeof (CAMPAIGN_TYPE));
	}

}
