/*
 * Exposes a Java exception type to managed code, so it can be created from C# or wrapped when an
 * existing Java instance reaches managed code. The parameterless constructor creates the Java
 * object through JNI and binds its handle to this peer. All member lookups share one peer-member
 * table for the Java class.
 */
using System;
using Android.Runtime;
using Java.Interop;
using Com.Evdemex.Sdk.Exceptions;

namespace Com.Evdemex.Sdk.Exceptions {
    /// <summary>
    /// Exception raised when the user id is not set.
    /// </summary>

    // Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk.exceptions']/class[@name='NoUserIdEvdemexException']"
    [Register("com/evdemex/sdk/exceptions/NoUserIdEvdemexException", DoNotGenerateAcw = true)]
    public class NoUserIdEvdemexException : global::Java.Lang.Exception {
    
    	static readonly JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/exceptions/NoUserIdEvdemexException", typeof (NoUserIdEvdemexException));
    
    	internal static IntPtr class_ref {
    		get {
    			return _members.JniPeerType.PeerReference.Handle;
    		}
    	}
    
    	public override global::Java.Interop.JniPeerMembers JniPeerMembers {
    		get { return _members; }
    	}
    
    	protected override IntPtr ThresholdClass {
    		get { return _members.JniPeerType.PeerReference.Handle; }
    	}
    
    	protected override global::System.Type ThresholdType {
    		get { return _members.ManagedPeerType; }
    	}
    
    	/// <summary>
    	/// Wraps an existing Java instance; transfer decides whether this peer takes over the given
    	/// reference.
    	/// </summary>
    	protected NoUserIdEvdemexException (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
    	{
    	}
    
    	// Metadata.xml XPath constructor reference: path="/api/package[@name='com.evdemex.sdk.exceptions']/class[@name='NoUserIdEvdemexException']/constructor[@name='NoUserIdEvdemexException' and count(parameter)=0]"
    	[Register (".ctor", "()V", "")]
    	public unsafe NoUserIdEvdemexException () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
    	{
    		// Skips creation when this managed peer is already bound to a Java instance, so no
    		// second Java object is made.
    		if (Handle != IntPtr.Zero)
    			return;
    
    		try {
    			var __r = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
    			// This peer takes ownership of the local reference returned by
    			// StartCreateInstance.
    			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
    			_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
    		} finally {
    		}
    	}
    }
}
