/*
 * Exposes a static Java getter to managed code: the property calls the Java class's getConfig
 * through the shared _members table and wraps the returned JNI reference as a managed
 * EvdemexConfig peer.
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

namespace Com.Evdemex.Sdk
{
    public partial class BelviTor
    {
        // Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTor']/method[@name='getConfig' and count(parameter)=0]"
        public static unsafe global::Com.Evdemex.Sdk.Config.EvdemexConfig Config {
            [Register ("getConfig", "()Lcom/evdemex/sdk/config/EvdemexConfig;", "")]
            get {
                // The id joins the Java method name with its JNI signature, which selects the
                // overload that takes no arguments and returns an EvdemexConfig.
                const string __id = "getConfig.()Lcom/evdemex/sdk/config/EvdemexConfig;";

                var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
                return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexConfig> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
        }
    }
}
