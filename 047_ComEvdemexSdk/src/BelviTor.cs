/*
 * Declares the managed peer of the Java class com/evdemex/sdk/BelviTor. The other partial parts
 * send every Java call through the static _members table built here. The overrides report that
 * table, the Java class handle and the managed type to the base binding code.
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
    // Metadata.xml XPath class reference: path="/api/package[@name='com.evdemex.sdk']/class[@name='BelviTor']"
    [global::Android.Runtime.Register("com/evdemex/sdk/BelviTor", DoNotGenerateAcw=true)]
    public partial class BelviTor : global::Com.Evdemex.Sdk.BelviTorBase
    {
        /// <summary>
        /// This single table per class is keyed by the Java class name and resolves the class and
        /// method ids for all members of the binding.
        /// </summary>
        static readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/evdemex/sdk/BelviTor", typeof (BelviTor));

        internal static new IntPtr class_ref {
            get {
                return _members.JniPeerType.PeerReference.Handle;
            }
        }

        [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
        public override global::Java.Interop.JniPeerMembers JniPeerMembers {
            get {
                return _members;
            }
        }

        [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
        protected override IntPtr ThresholdClass {
            // ThresholdClass and ThresholdType both name BelviTor itself, marking this class as
            // the point where this binding's own members begin.
            get { return _members.JniPeerType.PeerReference.Handle; }
        }

        [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
        protected override global::System.Type ThresholdType {
            get { return _members.ManagedPeerType; }
        }

        /// <summary>
        /// This constructor is used when an existing Java reference is wrapped; transfer says
        /// whether the new wrapper takes ownership of that reference.
        /// </summary>
        protected BelviTor (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
        {
        }
    }
}
