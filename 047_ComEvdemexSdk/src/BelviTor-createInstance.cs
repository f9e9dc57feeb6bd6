/*
 * Binds two overloads of a static Java factory that build an IEvdemex from an Application, an int
 * id and a key string; the second overload also takes an EvdemexConfig. Each overload packs its
 * arguments into a stack array of JNI values, calls the Java method through the shared _members
 * table, and wraps the returned local reference as a managed peer. The Java string made from the
 * key is deleted in a finally block, so it is released even if the call throws.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.Evdemex.Sdk.Config;
using Java.Interop;

namespace Com.Evdemex.Sdk
{
    public partial class BelviTor
    {
        // Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTor']/method[@name='createInstance' and count(parameter)=3 and parameter[1][@type='android.app.Application'] and parameter[2][@type='int'] and parameter[3][@type='java.lang.String']]"
        [Register ("createInstance", "(Landroid/app/Application;ILjava/lang/String;)Lcom/evdemex/sdk/IEvdemex;", "")]
        public static unsafe global::Com.Evdemex.Sdk.IEvdemex CreateInstance (global::Android.App.Application application, int appId, string apiKey)
        {
            const string __id = "createInstance.(Landroid/app/Application;ILjava/lang/String;)Lcom/evdemex/sdk/IEvdemex;";
            // The key is turned into a Java string before the call. The result is a local JNI
            // reference that this method owns, which is why the finally block deletes it.
            IntPtr native_apiKey = JNIEnv.NewString (apiKey);
            try {
                // The argument slots must follow the order of the JNI signature: Application, then
                // int, then String.
                JniArgumentValue* __args = stackalloc JniArgumentValue [3];
                // A null application is passed as a null JNI reference, so its Handle is never
                // read.
                __args [0] = new JniArgumentValue (application == null ? IntPtr.Zero : ((global::Java.Lang.Object) application).Handle);
                __args [1] = new JniArgumentValue (appId);
                __args [2] = new JniArgumentValue (native_apiKey);
                var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
                // TransferLocalRef hands the returned local reference to the managed wrapper,
                // which then takes over releasing it.
                return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.IEvdemex> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
            } finally {
                JNIEnv.DeleteLocalRef (native_apiKey);
                // KeepAlive keeps the managed application reachable until the native call has
                // finished, so its Java handle is not released while the call still uses it.
                GC.KeepAlive (application);
            }
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTor']/method[@name='createInstance' and count(parameter)=4 and parameter[1][@type='android.app.Application'] and parameter[2][@type='int'] and parameter[3][@type='java.lang.String'] and parameter[4][@type='com.evdemex.sdk.config.EvdemexConfig']]"
        [Register ("createInstance", "(Landroid/app/Application;ILjava/lang/String;Lcom/evdemex/sdk/config/EvdemexConfig;)Lcom/evdemex/sdk/IEvdemex;", "")]
        public static unsafe global::Com.Evdemex.Sdk.IEvdemex CreateInstance (global::Android.App.Application application, int appId, string apiKey, global::Com.Evdemex.Sdk.Config.EvdemexConfig config)
        {
            const string __id = "createInstance.(Landroid/app/Application;ILjava/lang/String;Lcom/evdemex/sdk/config/EvdemexConfig;)Lcom/evdemex/sdk/IEvdemex;";
            IntPtr native_apiKey = JNIEnv.NewString (apiKey);
            try {
                JniArgumentValue* __args = stackalloc JniArgumentValue [4];
                __args [0] = new JniArgumentValue (application == null ? IntPtr.Zero : ((global::Java.Lang.Object) application).Handle);
                __args [1] = new JniArgumentValue (appId);
                __args [2] = new JniArgumentValue (native_apiKey);
                // A null config is passed as a null JNI reference, the same way as the
                // application.
                __args [3] = new JniArgumentValue (config == null ? IntPtr.Zero : ((global::Java.Lang.Object) config).Handle);
                var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
                return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.IEvdemex> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
            } finally {
                JNIEnv.DeleteLocalRef (native_apiKey);
                GC.KeepAlive (application);
                GC.KeepAlive (config);
            }
        }
    }
}
