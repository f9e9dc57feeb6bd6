/*
 * Binds a Java class whose instance method decides on a push and which holds a boolean flag that
 * subclasses can read and write. A C# subclass may override Handle and have Java call that
 * override. The runtime wires the override through GetHandleHandler, which builds the n_Handle
 * callback. Java then calls n_Handle, which finds the managed object and calls its virtual Handle.
 * Calls made from C# go the other way, through InvokeVirtualBooleanMethod into Java.
 */
using System;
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
namespace Com.Evdemex.Sdk
{
    [global::Android.Runtime.Register("com/evdemex/sdk/EvdemexPushWorkerHelper", DoNotGenerateAcw = true)]
    public class EvdemexPushWorkerHelper : global::Java.Lang.Object
    {
        /// <summary>
        /// Binds com/evdemex/sdk/EvdemexPushWorkerHelper. It has no public constructor, so
        /// instances come from Java or from a subclass chaining to the protected one.
        /// </summary>
        internal static new IntPtr class_ref
        {
            get
            {
                // Gives the handle of the JNI class resolved by _members.
                return _members.JniPeerType.PeerReference.Handle;
            }
        }

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public override JniPeerMembers JniPeerMembers
        {
            get
            {
                return _members;
            }
        }

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        protected override IntPtr ThresholdClass
        {
            get { return _members.JniPeerType.PeerReference.Handle; }
        }

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        protected override global::System.Type ThresholdType
        {
            get { return _members.ManagedPeerType; }
        }

        /// <summary>
        /// transfer decides whether the new peer owns javaReference or only borrows it.
        /// </summary>
        protected EvdemexPushWorkerHelper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// Every field and method lookup below uses this class name, so it must match the Register
        /// attribute.
        /// </summary>
        static readonly JniPeerMembers _members =
            new XAPeerMembers("com/evdemex/sdk/EvdemexPushWorkerHelper", typeof(EvdemexPushWorkerHelper));

        // Metadata.xml XPath field reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexPushWorkerHelper']/field[@name='isEvdemexPush']"
        [Register("isEvdemexPush")]
        protected bool IsEvdemexPush
        {
            // Every read and write goes straight to the Java field isEvdemexPush. No value is
            // kept on the managed side.
            get
            {
                // In "isEvdemexPush.Z", Z is the JNI type code for boolean. If the name or type
                // differs from the Java field, the lookup fails when the property is first used.
                return _members.InstanceFields.GetBooleanValue("isEvdemexPush.Z", this);
            }

            set
            {
                _members.InstanceFields.SetValue("isEvdemexPush.Z", this, value);
            }
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexPushWorkerHelper']/method[@name='handle' and count(parameter)=0]"
        static Delegate? cb_handle;
        /// <summary>
        /// The Register attribute on Handle names this method. The runtime calls it when it
        /// registers a subclass that overrides Handle. The delegate is built once and cached in
        /// cb_handle, so later registrations reuse the same wrapper.
        /// </summary>
        static Delegate GetHandleHandler()
        {
            if (cb_handle == null)
                cb_handle = JNINativeWrapper.CreateDelegate((_JniMarshal_PP_Z)n_Handle);
            return cb_handle;
        }

        /// <summary>
        /// Entry point from Java. jnienv is the calling thread's JNI environment, and native__this
        /// is the Java object whose handle() ran.
        /// </summary>
        static bool n_Handle(IntPtr jnienv, IntPtr native__this)
        {
            // DoNotTransfer is used because native__this belongs to the JNI call frame. GetObject
            // returns the managed peer, and calling its virtual Handle runs any C# override.
            return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexPushWorkerHelper>(jnienv, native__this, JniHandleOwnership.DoNotTransfer)!.Handle();
        }

        /// <summary>
        /// The third argument names GetHandleHandler, which connects Java's handle() to n_Handle
        /// for subclasses that override it.
        /// </summary>
        [Register("handle", "()Z", "GetHandleHandler")]
        public virtual unsafe bool Handle()
        {
            // For a managed subclass, this reaches the Java implementation without virtual
            // dispatch, so an override that calls base.Handle() does not loop back into itself.
            // For the bound type itself, the call dispatches virtually.
            return _members.InstanceMethods.InvokeVirtualBooleanMethod("handle.()Z", this, null);
        }
    }
}
