/*
 * Creates a new Java object through the no-argument Java constructor and binds it to this managed
 * instance.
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
        // Metadata.xml XPath constructor reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTor']/constructor[@name='BelviTor' and count(parameter)=0]"
        [global::Android.Runtime.Register (".ctor", "()V", "")]
        public unsafe BelviTor () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // A nonzero handle means a Java object is already bound, so no second one is created.
            if (Handle != IntPtr.Zero) {
                return;
            }

            const string __id = "()V";
            var __r = _members.InstanceMethods.StartCreateInstance (__id, GetType (), null);
            // Start creates the Java object, SetHandle binds it here, then Finish completes
            // construction with this peer in place, so these calls must stay in that order.
            SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
            _members.InstanceMethods.FinishCreateInstance (__id, this, null);
        }
    }
}
