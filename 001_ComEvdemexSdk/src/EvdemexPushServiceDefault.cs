/*
 * Forwards an incoming push to a static Java handler, together with a Context, in one of three
 * forms: an Intent, a Bundle, or a map of string keys to string values. Each overload places its
 * two JNI arguments in a stack buffer, calls through the shared _members table and, in a finally
 * block, keeps its managed arguments alive. The map overload also builds a Java map before the
 * call and deletes that local reference afterward. The no-argument constructor creates a Java
 * instance, although the handlers are static and do not need one.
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
namespace Com.Evdemex.Sdk
{
    [global::Android.Runtime.Register("com/evdemex/sdk/EvdemexPushServiceDefault", DoNotGenerateAcw = true)]
    public class EvdemexPushServiceDefault : global::Java.Lang.Object
    {
        /// <summary>
        /// Binds com/evdemex/sdk/EvdemexPushServiceDefault. Its three static handle overloads
        /// take the push as an Intent, a Bundle or a string map, and each returns the Java boolean
        /// unchanged.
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
        /// Wraps an existing Java object. transfer decides whether this peer owns javaReference.
        /// </summary>
        protected EvdemexPushServiceDefault(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// The name string must match the Register attribute, because every method and constructor
        /// lookup below uses it.
        /// </summary>
        static readonly JniPeerMembers _members =
            new XAPeerMembers("com/evdemex/sdk/EvdemexPushServiceDefault", typeof(EvdemexPushServiceDefault));

        // Metadata.xml XPath constructor reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexPushServiceDefault']/constructor[@name='EvdemexPushServiceDefault' and count(parameter)=0]"
        [Register(".ctor", "()V", "")]
        public unsafe EvdemexPushServiceDefault() : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // base. is required here because the static Handle methods in this class hide the
            // inherited Handle property, so a bare Handle would name the method group. A nonzero
            // value means the runtime has already bound this object to a Java instance.
            if (base.Handle != IntPtr.Zero)
                return;

            // Allocates the Java object. GetType() lets a managed subclass allocate its own Java
            // type.
            var __o = _members.InstanceMethods.StartCreateInstance("()V", GetType(), null);
            // The peer takes over the local reference and keeps a lasting one.
            SetHandle(__o.Handle, JniHandleOwnership.TransferLocalRef);
            // Runs the Java no-argument constructor on the object allocated above. It must follow
            // SetHandle.
            _members.InstanceMethods.FinishCreateInstance("()V", this, null);
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexPushServiceDefault']/method[@name='handle' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='android.content.Intent']]"
        [Register("handle", "(Landroid/content/Context;Landroid/content/Intent;)Z", "")]
        public static unsafe bool Handle(global::Android.Content.Context? context, global::Android.Content.Intent? intent)
        {
            try
            {
                // Two slots in the Java parameter order: the context first, then the push payload.
                JniArgumentValue* __args = stackalloc JniArgumentValue[2];
                // A null argument becomes a zero handle, which Java sees as null.
                __args[0] = new JniArgumentValue((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object)context).Handle);
                __args[1] = new JniArgumentValue((intent == null) ? IntPtr.Zero : ((global::Java.Lang.Object)intent).Handle);
                // The descriptor string selects the Intent overload on the Java side. The boolean
                // comes back without any managed handling.
                return _members.StaticMethods.InvokeBooleanMethod("handle.(Landroid/content/Context;Landroid/content/Intent;)Z", __args);
            }
            finally
            {
                // Both wrappers stay reachable until Java returns, so their references are not
                // released during the call.
                GC.KeepAlive(context);
                GC.KeepAlive(intent);
            }
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexPushServiceDefault']/method[@name='handle' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='android.os.Bundle']]"
        [Register("handle", "(Landroid/content/Context;Landroid/os/Bundle;)Z", "")]
        public static unsafe bool Handle(global::Android.Content.Context? context, global::Android.OS.Bundle? extras)
        {
            try
            {
                JniArgumentValue* __args = stackalloc JniArgumentValue[2];
                __args[0] = new JniArgumentValue((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object)context).Handle);
                __args[1] = new JniArgumentValue((extras == null) ? IntPtr.Zero : ((global::Java.Lang.Object)extras).Handle);
                // The call is the same as in the Intent overload, but this descriptor selects the
                // Java method that takes a Bundle.
                return _members.StaticMethods.InvokeBooleanMethod("handle.(Landroid/content/Context;Landroid/os/Bundle;)Z", __args);
            }
            finally
            {
                GC.KeepAlive(context);
                GC.KeepAlive(extras);
            }
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='EvdemexPushServiceDefault']/method[@name='handle' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='java.util.Map&lt;java.lang.String, java.lang.String&gt;']]"
        [Register("handle", "(Landroid/content/Context;Ljava/util/Map;)Z", "")]
        public static unsafe bool Handle(global::Android.Content.Context? context, global::System.Collections.Generic.IDictionary<string, string>? data)
        {
            // Created before the try block so the finally block always deletes it. This local
            // reference is owned here, whereas the context handle stays owned by its wrapper.
            IntPtr native_data = global::Android.Runtime.JavaDictionary<string, string>.ToLocalJniHandle(data);
            try
            {
                JniArgumentValue* __args = stackalloc JniArgumentValue[2];
                __args[0] = new JniArgumentValue((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object)context).Handle);
                // Passed directly, because it is already a raw JNI handle and not a wrapper.
                __args[1] = new JniArgumentValue(native_data);
                return _members.StaticMethods.InvokeBooleanMethod("handle.(Landroid/content/Context;Ljava/util/Map;)Z", __args);
            }
            finally
            {
                // Deleting it in finally frees the reference even when the Java call throws.
                // Without this, repeated calls on one thread would fill the JNI local reference
                // table.
                global::Android.Runtime.JNIEnv.DeleteLocalRef(native_data);
                GC.KeepAlive(context);
                // The managed map is also kept reachable until the very end.
                GC.KeepAlive(data);
            }
        }

    }
}
