/*
 * Exposes a Java configuration object to C#: each Java getter and void setter pair becomes a
 * virtual property, and each setter that returns the config becomes a virtual Set method meant for
 * chaining. Calls from C# go through _members, which finds the Java method by its "name.signature"
 * key and invokes it over JNI, turning strings, lists and objects into JNI references and back.
 * Calls from Java arrive at the static n_ methods, but only for members a C# subclass overrides.
 * In that case the runtime asks the handler named in the member's RegisterAttribute for a
 * delegate, which is built once and cached in a cb_ field. The n_ method then finds the managed
 * peer and calls the override.
 */
using System;
using Android.Runtime;
using Java.Interop;
using Com.Evdemex.Sdk.Messaging;
using Java.IO;
using Java.Net;
using Java.Util;
using System.Collections.Generic;

namespace Com.Evdemex.Sdk.Config {
    /// <summary>
    /// DoNotGenerateAcw=true means no Java wrapper class is produced for this type; the named Java
    /// class must already be present in the app and is used as it stands. The class is abstract, so
    /// a C# instance is either a subclass written against it or a wrapper around an existing Java
    /// object.
    /// </summary>
    [global::Android.Runtime.RegisterAttribute("com/evdemex/sdk/config/EvdemexConfigBase", DoNotGenerateAcw=true)]
    public abstract class EvdemexConfigBase : global::Java.Lang.Object {
        static Delegate cb_isABTestDetailsEnabled;
        static Delegate cb_setABTestDetailsEnabled_Z;
        static Delegate cb_isAndroidIdLoggingEnabled;
        static Delegate cb_setAndroidIdLoggingEnabled_Z;
        static Delegate cb_getAppStore;
        static Delegate cb_getAppVersion;
        static Delegate cb_isAutoStartLastUser;
        static Delegate cb_setAutoStartLastUser_Z;
        static Delegate cb_getCacheDir;
        static Delegate cb_setCacheDir_Ljava_io_File_;
        static Delegate cb_getContentUrl;
        static Delegate cb_getDbName;
        static Delegate cb_getEmbeddedMessageConfig;
        static Delegate cb_setEmbeddedMessageConfig_Lcom_belvitor_config_EvdemexEmbeddedMessageConfig_;
        static Delegate cb_getEventsUrl;
        static Delegate cb_getHttpTimeout;
        static Delegate cb_setHttpTimeout_I;
        static Delegate cb_getIdentityUrl;
        static Delegate cb_getInAppMessageConfig;
        static Delegate cb_setInAppMessageConfig_Lcom_belvitor_config_EvdemexInAppMessageConfig_;
        static Delegate cb_getInitMode;
        static Delegate cb_setInitMode_Lcom_belvitor_EvdemexInitMode_;
        static Delegate cb_isAutoDownloadCampaignsAndResources;
        static Delegate cb_getLanguage;
        static Delegate cb_isLoggingEnabled;
        static Delegate cb_setLoggingEnabled_Z;
        static Delegate cb_getMaxEventsPerFlush;
        static Delegate cb_getMaxSqliteDbSize;
        static Delegate cb_getMinSampleSize;
        static Delegate cb_setMinSampleSize_I;
        static Delegate cb_getModelBlackList;
        static Delegate cb_setModelBlackList_Ljava_util_List_;
        static Delegate cb_getNewSessionInterval;
        static Delegate cb_getNotificationConfig;
        static Delegate cb_setNotificationConfig_Lcom_belvitor_EvdemexNotificationConfig_;
        static Delegate cb_getNotificationListener;
        static Delegate cb_setNotificationListener_Lcom_belvitor_EvdemexPushNotificationListener_;
        static Delegate cb_getOrientation;
        static Delegate cb_getSSlSocketFactoryConfig;
        static Delegate cb_setSSlSocketFactoryConfig_Lcom_belvitor_EvdemexSSLSocketFactoryConfig_;
        static Delegate cb_getSelectedStack;
        static Delegate cb_setSelectedStack_Lcom_belvitor_config_EvdemexStack_;
        static Delegate cb_isSendQueuedEventsOnResume;
        static Delegate cb_setSendQueuedEventsOnResume_Z;
        static Delegate cb_getSilentPushListener;
        static Delegate cb_setSilentPushListener_Lcom_belvitor_EvdemexSilentPushListener_;
        /// <summary>
        /// This callback and those after it back methods (generateUrls and the chaining setters)
        /// rather than property accessors. Apart from generateUrls, which returns void, their
        /// delegates return an IntPtr because the Java setter hands back a config object.
        /// </summary>
        static Delegate cb_generateUrls_I;
        static Delegate cb_setAppStore_Ljava_lang_String_;
        static Delegate cb_setAppVersion_Ljava_lang_String_;
        static Delegate cb_setAutoDownloadCampaignsAndResources_Z;
        static Delegate cb_setContentUrl_Ljava_net_URL_;
        static Delegate cb_setDbName_Ljava_lang_String_;
        static Delegate cb_setEventsUrl_Ljava_net_URL_;
        static Delegate cb_setIdentityUrl_Ljava_net_URL_;
        static Delegate cb_setLanguage_Ljava_util_Locale_;
        static Delegate cb_setMaxEventsPerFlush_I;
        static Delegate cb_setMaxSqliteDbSize_J;
        static Delegate cb_setNewSessionInterval_J;
        static Delegate cb_setOrientation_Lcom_belvitor_messaging_EvdemexOrientation_;

        /// <summary>
        /// Binds this C# type to the Java class by its JNI name. It caches the class handle and
        /// every method ID resolved from the __id strings below, so each Java method is looked up
        /// once and reused by every instance. ManagedPeerType, which ThresholdType returns, comes
        /// from the typeof argument.
        /// </summary>
        static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/evdemex/sdk/config/EvdemexConfigBase", typeof (EvdemexConfigBase));

        /// <summary>
        /// Raw JNI handle of the Java class, resolved through _members on first use. It is the same
        /// handle ThresholdClass returns, exposed as internal so other code in this assembly can
        /// reach the class.
        /// </summary>
        internal static IntPtr class_ref {
            get {
                return _members.JniPeerType.PeerReference.Handle;
            }
        }

        /// <summary>
        /// Returning this class's own _members makes the invoke calls below resolve method IDs
        /// against this Java class instead of the Java.Lang.Object defaults. The attributes hide
        /// the property from the debugger and from code completion.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never), global::System.ComponentModel.EditorBrowsableAttribute (global::System.ComponentModel.EditorBrowsableState.Never)]
        public override global::Java.Interop.JniPeerMembers JniPeerMembers {
            get { return _members; }
        }

        /// <summary>
        /// Java class the runtime uses as the target when it makes a non-virtual call into this
        /// type's Java implementation.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never), global::System.ComponentModel.EditorBrowsableAttribute (global::System.ComponentModel.EditorBrowsableState.Never)]
        protected override IntPtr ThresholdClass {
            get { return _members.JniPeerType.PeerReference.Handle; }
        }

        /// <summary>
        /// The runtime compares this value with an instance's actual type. When they differ, as for
        /// a C# subclass, the Invoke calls below go non-virtually to this Java class's own method.
        /// Without that, a C# override that calls the base member would be sent back through Java's
        /// virtual dispatch into the same override, looping.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never), global::System.ComponentModel.EditorBrowsableAttribute (global::System.ComponentModel.EditorBrowsableState.Never)]
        protected override global::System.Type ThresholdType {
            get { return _members.ManagedPeerType; }
        }

        /// <summary>
        /// The runtime uses this constructor to wrap a Java object that already exists. transfer
        /// says whether the new wrapper takes over javaReference (a local or global reference it
        /// will release) or leaves it with the caller (DoNotTransfer).
        /// </summary>
        protected EvdemexConfigBase (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

        /// <summary>
        /// Binds to the Java no-argument constructor, signature ()V. Passing IntPtr.Zero to the
        /// base creates no Java object yet; the body decides whether one is needed.
        /// </summary>
        [global::Android.Runtime.RegisterAttribute (".ctor", "()V", "")]
        public unsafe EvdemexConfigBase () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // A non-zero Handle here means Java built the object first. In that case the runtime
            // is creating this managed peer for it and has already attached the handle, so
            // creating a Java instance again would produce a second, unrelated object.
            if (Handle != IntPtr.Zero)
                return;

            // GetType() is passed instead of this class because this Java class is abstract. For a
            // C# subclass the runtime instantiates that subclass's own Java wrapper class, which
            // extends this one.
            var __r = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
            // TransferLocalRef hands the new local reference to this peer, which keeps its own
            // lasting reference and releases the local one. The handle is attached before the Java
            // constructor runs.
            SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
            // The Java constructor runs only now, after the handle is bound to this peer. If that
            // constructor calls a method a C# subclass overrides, the callback can find this
            // managed object instead of creating another wrapper.
            _members.InstanceMethods.FinishCreateInstance ("()V", this, null);
        }

        /**
         * Configuration class to enable the following additional A/B test details:
         * Variant Id, Experiment Id and other AB test info such as participants
         */
        static Delegate GetIsABTestDetailsEnabledHandler ()
        {
            // JNINativeWrapper.CreateDelegate wraps n_IsABTestDetailsEnabled so that an exception
            // thrown by managed code goes through the runtime's exception handling rather than
            // unwinding across the JNI boundary. The check on null builds the delegate once, and
            // every later request reuses it.
            if (cb_isABTestDetailsEnabled == null)
                cb_isABTestDetailsEnabled = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsABTestDetailsEnabled);
            // The RegisterAttribute on the getter names this handler; the runtime calls it when it
            // registers native methods for a C# subclass that overrides ABTestDetailsEnabled.
            return cb_isABTestDetailsEnabled;
        }

        /// <summary>
        /// Java calls this when code running in Java invokes isABTestDetailsEnabled on an object
        /// whose managed peer overrides it. jnienv and native__this are the JNI environment and the
        /// Java receiver, supplied by the JVM.
        /// </summary>
        static bool n_IsABTestDetailsEnabled (IntPtr jnienv, IntPtr native__this)
        {
            // DoNotTransfer because Java still owns native__this for the length of the call.
            // GetObject returns the existing managed peer, and reading the virtual property runs
            // the C# override; the wrapper converts the bool result to a Java boolean.
            return global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).ABTestDetailsEnabled;
        }

        /// <summary>
        /// Same lazy build-and-cache scheme as the getter handler, for setABTestDetailsEnabled(Z)V.
        /// Its delegate is an Action because the Java setter returns void.
        /// </summary>
        static Delegate GetSetABTestDetailsEnabled_ZHandler ()
        {
            if (cb_setABTestDetailsEnabled_Z == null)
                cb_setABTestDetailsEnabled_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetABTestDetailsEnabled_Z);
            return cb_setABTestDetailsEnabled_Z;
        }

        /// <summary>
        /// enabled arrives already converted from a Java boolean. Assigning it to the virtual
        /// property dispatches to the C# override of the setter.
        /// </summary>
        static void n_SetABTestDetailsEnabled_Z (IntPtr jnienv, IntPtr native__this, bool enabled)
        {
            global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).ABTestDetailsEnabled = enabled;
        }

        /// <summary>
        /// The Java pair isABTestDetailsEnabled and setABTestDetailsEnabled maps to one property
        /// because the Java setter returns void. The third RegisterAttribute argument on each
        /// accessor names the handler the runtime uses for an overriding subclass.
        /// </summary>
        public virtual unsafe bool ABTestDetailsEnabled {
            [global::Android.Runtime.RegisterAttribute ("isABTestDetailsEnabled", "()Z", "GetIsABTestDetailsEnabledHandler")]
            get {
                // The key is the Java method name, a dot, then its exact JNI signature. _members
                // resolves it to a method ID on first use, so a name or signature that does not
                // match the Java class fails only when this accessor is first called.
                const string __id = "isABTestDetailsEnabled.()Z";
                
                // A getter takes no arguments, so null is passed. Whether the call is virtual or
                // non-virtual follows the ThresholdType rule above.
                var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
                return __rm;
            }
            
            [global::Android.Runtime.RegisterAttribute ("setABTestDetailsEnabled", "(Z)V", "GetSetABTestDetailsEnabled_ZHandler")]
            set {
                const string __id = "setABTestDetailsEnabled.(Z)V";
                // Argument storage is allocated on the stack, which is why the accessor is unsafe.
                // It only has to outlive the synchronous JNI call on the next lines.
                JniArgumentValue* __args = stackalloc JniArgumentValue [1];
                // value is stored as a Java boolean, matching the Z in the signature.
                __args [0] = new JniArgumentValue (value);
                _members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
            }
        }

        /**
         * Configuration class to enable logging of Android Id
         */
        static Delegate GetIsAndroidIdLoggingEnabledHandler ()
        {
            // Builds on first use, and then caches, the callback that lets Java read
            // AndroidIdLoggingEnabled from a C# override.
            if (cb_isAndroidIdLoggingEnabled == null)
                cb_isAndroidIdLoggingEnabled = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsAndroidIdLoggingEnabled);
            return cb_isAndroidIdLoggingEnabled;
        }

        /// <summary>
        /// Runs when Java code calls isAndroidIdLoggingEnabled on an object whose C# subclass
        /// overrides the property.
        /// </summary>
        static bool n_IsAndroidIdLoggingEnabled (IntPtr jnienv, IntPtr native__this)
        {
            // Looks up the peer without taking ownership of Java's reference, then reads the
            // virtual property so the override answers.
            return global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).AndroidIdLoggingEnabled;
        }

        static Delegate GetSetAndroidIdLoggingEnabled_ZHandler ()
        {
            // Counterpart handler for the setter; its delegate takes the Java boolean argument and
            // returns nothing.
            if (cb_setAndroidIdLoggingEnabled_Z == null)
                cb_setAndroidIdLoggingEnabled_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetAndroidIdLoggingEnabled_Z);
            return cb_setAndroidIdLoggingEnabled_Z;
        }

        /// <summary>
        /// Forwards Java's setAndroidIdLoggingEnabled call to the C# override of the property
        /// setter.
        /// </summary>
        static void n_SetAndroidIdLoggingEnabled_Z (IntPtr jnienv, IntPtr native__this, bool enabled)
        {
            global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).AndroidIdLoggingEnabled = enabled;
        }

        /// <summary>
        /// Maps isAndroidIdLoggingEnabled()Z and setAndroidIdLoggingEnabled(Z)V; every read and
        /// write crosses into Java, so the value is never held on the C# side.
        /// </summary>
        public virtual unsafe bool AndroidIdLoggingEnabled {
            [global::Android.Runtime.RegisterAttribute ("isAndroidIdLoggingEnabled", "()Z", "GetIsAndroidIdLoggingEnabledHandler")]
            get {
                const string __id = "isAndroidIdLoggingEnabled.()Z";
                
                // Returns the Java boolean directly; there is no local reference to release for a
                // primitive result.
                var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
                return __rm;
            }
            
            [global::Android.Runtime.RegisterAttribute ("setAndroidIdLoggingEnabled", "(Z)V", "GetSetAndroidIdLoggingEnabled_ZHandler")]
            set {
                const string __id = "setAndroidIdLoggingEnabled.(Z)V";
                // One argument slot for the Java boolean, used only during the call below.
                JniArgumentValue* __args = stackalloc JniArgumentValue [1];
                __args [0] = new JniArgumentValue (value);
                _members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
            }
        }

        static Delegate GetGetAppStoreHandler ()
        {
            // Caches the callback Java uses to read AppStore from a C# override. The delegate
            // returns IntPtr because the Java result is a String reference.
            if (cb_getAppStore == null)
                cb_getAppStore = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetAppStore);
            return cb_getAppStore;
        }

        /// <summary>
        /// Runs when Java calls getAppStore on an object whose C# subclass overrides AppStore.
        /// </summary>
        static IntPtr n_GetAppStore (IntPtr jnienv, IntPtr native__this)
        {
            // NewString turns the managed string from the override into a new local Java String
            // reference, which becomes the return value Java receives.
            return global::Android.Runtime.JNIEnv.NewString (global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).AppStore);
        }

        /**
         * Gets the application store identifying string
         * @return application store identifying string
         */
        public virtual unsafe string AppStore {
            // Getter only: the Java setAppStore returns the config object for chaining instead of
            // void, so it is bound as the SetAppStore method further down rather than as a
            // property setter.
            [global::Android.Runtime.RegisterAttribute ("getAppStore", "()Ljava/lang/String;", "GetGetAppStoreHandler")]
            get {
                const string __id = "getAppStore.()Ljava/lang/String;";
                
                // The Java call returns a String as an object reference that this code now owns.
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
                // GetString with TransferLocalRef copies the Java String into a .NET string and
                // releases the local reference, so repeated reads do not pile up local references.
                return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
        }

        static Delegate GetGetAppVersionHandler ()
        {
            // Caches the getAppVersion callback for a C# subclass that overrides AppVersion.
            if (cb_getAppVersion == null)
                cb_getAppVersion = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetAppVersion);
            return cb_getAppVersion;
        }

        /// <summary>
        /// Entry point for Java calls to getAppVersion that must reach a C# override.
        /// </summary>
        static IntPtr n_GetAppVersion (IntPtr jnienv, IntPtr native__this)
        {
            // The override's string is passed back to Java as a new local String reference.
            return global::Android.Runtime.JNIEnv.NewString (global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).AppVersion);
        }

        /**
         * Gets the application version
         * @return application version
         */
        public virtual unsafe string AppVersion {
            // Read-only for the same reason as AppStore: the Java setter returns the config, so
            // SetAppVersion carries the write.
            [global::Android.Runtime.RegisterAttribute ("getAppVersion", "()Ljava/lang/String;", "GetGetAppVersionHandler")]
            get {
                const string __id = "getAppVersion.()Ljava/lang/String;";
                
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
                // Converts the returned Java String and frees the local reference in one step.
                return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
        }

        static Delegate GetIsAutoStartLastUserHandler ()
        {
            // Lazily builds the callback that lets Java read AutoStartLastUser from a C# override.
            if (cb_isAutoStartLastUser == null)
                cb_isAutoStartLastUser = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsAutoStartLastUser);
            return cb_isAutoStartLastUser;
        }

        /// <summary>
        /// Java calls this for isAutoStartLastUser when a C# subclass overrides the property.
        /// </summary>
        static bool n_IsAutoStartLastUser (IntPtr jnienv, IntPtr native__this)
        {
            // Reads the property on the peer found without taking ownership, so the override
            // decides the value Java sees.
            return global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).AutoStartLastUser;
        }

        static Delegate GetSetAutoStartLastUser_ZHandler ()
        {
            // Lazily builds the setter callback; the single bool parameter matches the (Z)V
            // signature.
            if (cb_setAutoStartLastUser_Z == null)
                cb_setAutoStartLastUser_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetAutoStartLastUser_Z);
            return cb_setAutoStartLastUser_Z;
        }

        /// <summary>
        /// Receives the flag from Java and passes it to the overriding C# setter.
        /// </summary>
        static void n_SetAutoStartLastUser_Z (IntPtr jnienv, IntPtr native__this, bool autoStartLastUser)
        {
            global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).AutoStartLastUser = autoStartLastUser;
        }

        /**
         * Configuration class to enable automatically starting the last know user.
         */
        public virtual unsafe bool AutoStartLastUser {
            // The Java setter returns void, so both accessors appear on one property, unlike the
            // chaining setters bound as Set methods.
            [global::Android.Runtime.RegisterAttribute ("isAutoStartLastUser", "()Z", "GetIsAutoStartLastUserHandler")]
            get {
                const string __id = "isAutoStartLastUser.()Z";
                
                // The value comes straight from Java on each read; nothing is cached here.
                var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
                return __rm;
            }
            
            [global::Android.Runtime.RegisterAttribute ("setAutoStartLastUser", "(Z)V", "GetSetAutoStartLastUser_ZHandler")]
            set {
                const string __id = "setAutoStartLastUser.(Z)V";
                // One-slot argument array for the boolean written to Java.
                JniArgumentValue* __args = stackalloc JniArgumentValue [1];
                __args [0] = new JniArgumentValue (value);
                _members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
            }
        }

        static Delegate GetGetCacheDirHandler ()
        {
            // Caches the callback for getCacheDir, which returns a java.io.File reference.
            if (cb_getCacheDir == null)
                cb_getCacheDir = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetCacheDir);
            return cb_getCacheDir;
        }

        /// <summary>
        /// Runs when Java asks a C# override for the cache directory.
        /// </summary>
        static IntPtr n_GetCacheDir (IntPtr jnienv, IntPtr native__this)
        {
            // ToLocalJniHandle gives Java a new local reference to the File returned by the
            // override. A null File becomes a null Java reference.
            return global::Android.Runtime.JNIEnv.ToLocalJniHandle (global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).CacheDir);
        }

        static Delegate GetSetCacheDir_Ljava_io_File_Handler ()
        {
            // Handler for setCacheDir; the delegate takes the File as a raw JNI reference.
            if (cb_setCacheDir_Ljava_io_File_ == null)
                cb_setCacheDir_Ljava_io_File_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetCacheDir_Ljava_io_File_);
            return cb_setCacheDir_Ljava_io_File_;
        }

        /// <summary>
        /// native_cacheDir is Java's reference to the File argument, owned by Java for the length
        /// of the call.
        /// </summary>
        static void n_SetCacheDir_Ljava_io_File_ (IntPtr jnienv, IntPtr native__this, IntPtr native_cacheDir)
        {
            // The File argument is wrapped with DoNotTransfer so the peer does not free Java's
            // argument reference, and is then handed to the overriding setter.
            global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).CacheDir = global::Java.Lang.Object.GetObject<global::Java.IO.File> (native_cacheDir, JniHandleOwnership.DoNotTransfer);
        }

        /**
         * Sets a custom cache directory for your app in case you hit memory limits.
         * @param cacheDir
         */
        public virtual unsafe global::Java.IO.File CacheDir {
            // Maps getCacheDir()Ljava/io/File; and setCacheDir(Ljava/io/File;)V. The Java setter
            // returns void, so the write stays on this property.
            [global::Android.Runtime.RegisterAttribute ("getCacheDir", "()Ljava/io/File;", "GetGetCacheDirHandler")]
            get {
                const string __id = "getCacheDir.()Ljava/io/File;";
                
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
                // GetObject with TransferLocalRef returns the managed wrapper for the File,
                // reusing one that already exists for that Java object, and releases the local
                // reference. A null Java result yields null.
                return global::Java.Lang.Object.GetObject<global::Java.IO.File> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
            
            [global::Android.Runtime.RegisterAttribute ("setCacheDir", "(Ljava/io/File;)V", "GetSetCacheDir_Ljava_io_File_Handler")]
            set {
                const string __id = "setCacheDir.(Ljava/io/File;)V";
                try {
                    JniArgumentValue* __args = stackalloc JniArgumentValue [1];
                    // A null value is passed to Java as a null reference. Otherwise the wrapper's
                    // existing handle is passed as it is, with no new reference created, so there
                    // is nothing to delete afterwards.
                    __args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
                    _members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
                } finally {
                    // KeepAlive keeps value reachable until the Java call has returned. Otherwise
                    // the wrapper, and the reference behind the handle just passed, could be
                    // collected while Java is still using it.
                    GC.KeepAlive (value);
                }
            }
        }

        static Delegate GetGetContentUrlHandler ()
        {
            // Caches the callback for getContentUrl, used only when a C# subclass overrides
            // ContentUrl.
            if (cb_getContentUrl == null)
                cb_getContentUrl = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetContentUrl);
            return cb_getContentUrl;
        }

        /// <summary>
        /// Java's route into an overriding ContentUrl getter.
        /// </summary>
        static IntPtr n_GetContentUrl (IntPtr jnienv, IntPtr native__this)
        {
            // Returns a new local reference to the URL object, or a null reference when the
            // override returns null.
            return global::Android.Runtime.JNIEnv.ToLocalJniHandle (global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).ContentUrl);
        }

        /**
         * Get URL for remote content resources such as images and fonts
         * @return URL
         */
        public virtual unsafe global::Java.Net.URL ContentUrl {
            // No setter here: setContentUrl returns the config object, so it is bound as
            // SetContentUrl below.
            [global::Android.Runtime.RegisterAttribute ("getContentUrl", "()Ljava/net/URL;", "GetGetContentUrlHandler")]
            get {
                const string __id = "getContentUrl.()Ljava/net/URL;";
                
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
                // Wraps the returned java.net.URL and releases the local reference; the same Java
                // URL object yields the same wrapper already in use.
                return global::Java.Lang.Object.GetObject<global::Java.Net.URL> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
        }

        static Delegate GetGetDbNameHandler ()
        {
            // Caches the getDbName callback for overriding subclasses.
            if (cb_getDbName == null)
                cb_getDbName = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetDbName);
            return cb_getDbName;
        }

        /// <summary>
        /// Entry point for Java calls to getDbName that need the C# override.
        /// </summary>
        static IntPtr n_GetDbName (IntPtr jnienv, IntPtr native__this)
        {
            // The override's name string crosses back to Java as a newly created String reference.
            return global::Android.Runtime.JNIEnv.NewString (global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).DbName);
        }

        /**
         * Gets db name used to local storage on user device
         * @return String with db name
         */
        public virtual unsafe string DbName {
            // Read-only property; the value is written through SetDbName, whose Java counterpart
            // returns the config.
            [global::Android.Runtime.RegisterAttribute ("getDbName", "()Ljava/lang/String;", "GetGetDbNameHandler")]
            get {
                const string __id = "getDbName.()Ljava/lang/String;";
                
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
                // Copies the database name out of the Java String and drops the local reference.
                return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
        }

        static Delegate GetGetEmbeddedMessageConfigHandler ()
        {
            // Caches the callback for getEmbeddedMessageConfig on overriding subclasses.
            if (cb_getEmbeddedMessageConfig == null)
                cb_getEmbeddedMessageConfig = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetEmbeddedMessageConfig);
            return cb_getEmbeddedMessageConfig;
        }

        /// <summary>
        /// Lets Java read EmbeddedMessageConfig from a C# override.
        /// </summary>
        static IntPtr n_GetEmbeddedMessageConfig (IntPtr jnienv, IntPtr native__this)
        {
            // Converts the override's config object to a new local reference for Java; null passes
            // through as a null reference.
            return global::Android.Runtime.JNIEnv.ToLocalJniHandle (global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).EmbeddedMessageConfig);
        }

        static Delegate GetSetEmbeddedMessageConfig_Lcom_belvitor_config_EvdemexEmbeddedMessageConfig_Handler ()
        {
            // Setter handler; like the other object setters, it receives a raw JNI reference for
            // the argument.
            if (cb_setEmbeddedMessageConfig_Lcom_belvitor_config_EvdemexEmbeddedMessageConfig_ == null)
                cb_setEmbeddedMessageConfig_Lcom_belvitor_config_EvdemexEmbeddedMessageConfig_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetEmbeddedMessageConfig_Lcom_belvitor_config_EvdemexEmbeddedMessageConfig_);
            return cb_setEmbeddedMessageConfig_Lcom_belvitor_config_EvdemexEmbeddedMessageConfig_;
        }

        /// <summary>
        /// Invoked when Java calls setEmbeddedMessageConfig on a peer whose subclass overrides the
        /// property.
        /// </summary>
        static void n_SetEmbeddedMessageConfig_Lcom_belvitor_config_EvdemexEmbeddedMessageConfig_ (IntPtr jnienv, IntPtr native__this, IntPtr native_embeddedMessageConfig)
        {
            // The argument is wrapped without taking ownership of Java's reference and then
            // assigned to the virtual property.
            global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).EmbeddedMessageConfig = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexEmbeddedMessageConfig> (native_embeddedMessageConfig, JniHandleOwnership.DoNotTransfer);
        }

        /// <summary>
        /// Maps the Java getter and void setter for the embedded message settings object.
        /// </summary>
        public virtual unsafe global::Com.Evdemex.Sdk.Config.EvdemexEmbeddedMessageConfig EmbeddedMessageConfig {
            [global::Android.Runtime.RegisterAttribute ("getEmbeddedMessageConfig", "()Lcom/evdemex/sdk/config/EvdemexEmbeddedMessageConfig;", "GetGetEmbeddedMessageConfigHandler")]
            get {
                const string __id = "getEmbeddedMessageConfig.()Lcom/evdemex/sdk/config/EvdemexEmbeddedMessageConfig;";
                
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
                // Returns the managed wrapper for the Java config object, or null, and frees the
                // local reference.
                return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexEmbeddedMessageConfig> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
            
            [global::Android.Runtime.RegisterAttribute ("setEmbeddedMessageConfig", "(Lcom/evdemex/sdk/config/EvdemexEmbeddedMessageConfig;)V", "GetSetEmbeddedMessageConfig_Lcom_belvitor_config_EvdemexEmbeddedMessageConfig_Handler")]
            set {
                const string __id = "setEmbeddedMessageConfig.(Lcom/evdemex/sdk/config/EvdemexEmbeddedMessageConfig;)V";
                try {
                    JniArgumentValue* __args = stackalloc JniArgumentValue [1];
                    // Null is sent as a null Java reference; otherwise the wrapper's handle is
                    // passed through the Java.Lang.Object cast.
                    __args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
                    _members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
                } finally {
                    // Keeps the config wrapper alive until Java has finished with its handle.
                    GC.KeepAlive (value);
                }
            }
        }

        static Delegate GetGetEventsUrlHandler ()
        {
            // Caches the callback behind getEventsUrl for overriding subclasses.
            if (cb_getEventsUrl == null)
                cb_getEventsUrl = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetEventsUrl);
            return cb_getEventsUrl;
        }

        /// <summary>
        /// Java calls this for getEventsUrl when the C# subclass overrides EventsUrl.
        /// </summary>
        static IntPtr n_GetEventsUrl (IntPtr jnienv, IntPtr native__this)
        {
            // Hands Java a new local reference to the URL from the override.
            return global::Android.Runtime.JNIEnv.ToLocalJniHandle (global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).EventsUrl);
        }

        /**
         * Gets URL for events
         * @return URL
         */
        public virtual unsafe global::Java.Net.URL EventsUrl {
            // Read-only here; SetEventsUrl below writes the value because the Java setter returns
            // the config.
            [global::Android.Runtime.RegisterAttribute ("getEventsUrl", "()Ljava/net/URL;", "GetGetEventsUrlHandler")]
            get {
                const string __id = "getEventsUrl.()Ljava/net/URL;";
                
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
                // Releases the local reference after wrapping the URL, reusing an existing wrapper
                // for the same Java object.
                return global::Java.Lang.Object.GetObject<global::Java.Net.URL> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
        }

        static Delegate GetGetHttpTimeoutHandler ()
        {
            if (cb_getHttpTimeout == null)
                cb_getHttpTimeout = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetHttpTimeout);
            return cb_getHttpTimeout;
        }

        /// <summary>
        /// Runs when Java reads the timeout from an overriding C# subclass.
        /// </summary>
        static int n_GetHttpTimeout (IntPtr jnienv, IntPtr native__this)
        {
            // The int from the override is returned as a Java int with no conversion.
            return global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).HttpTimeout;
        }

        static Delegate GetSetHttpTimeout_IHandler ()
        {
            // Setter handler for setHttpTimeout(I)V.
            if (cb_setHttpTimeout_I == null)
                cb_setHttpTimeout_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetHttpTimeout_I);
            return cb_setHttpTimeout_I;
        }

        /// <summary>
        /// Passes Java's int argument unchanged to the overriding setter.
        /// </summary>
        static void n_SetHttpTimeout_I (IntPtr jnienv, IntPtr native__this, int httpTimeout)
        {
            global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).HttpTimeout = httpTimeout;
        }

        /// <summary>
        /// The value is a 32-bit int on both sides. No range check happens here, so zero or a
        /// negative value reaches Java unchanged, and its meaning there is not shown in this code.
        /// </summary>
        public virtual unsafe int HttpTimeout {
            [global::Android.Runtime.RegisterAttribute ("getHttpTimeout", "()I", "GetGetHttpTimeoutHandler")]
            get {
                const string __id = "getHttpTimeout.()I";
                
                // InvokeVirtualInt32Method returns the primitive directly, so no reference needs
                // freeing.
                var __rm = _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
                return __rm;
            }
            
            [global::Android.Runtime.RegisterAttribute ("setHttpTimeout", "(I)V", "GetSetHttpTimeout_IHandler")]
            set {
                const string __id = "setHttpTimeout.(I)V";
                JniArgumentValue* __args = stackalloc JniArgumentValue [1];
                // Stores the int as a Java int in the single argument slot.
                __args [0] = new JniArgumentValue (value);
                _members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
            }
        }

        static Delegate GetGetIdentityUrlHandler ()
        {
            // Caches the callback for getIdentityUrl on overriding subclasses.
            if (cb_getIdentityUrl == null)
                cb_getIdentityUrl = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetIdentityUrl);
            return cb_getIdentityUrl;
        }

        /// <summary>
        /// Java's entry into an overriding IdentityUrl getter.
        /// </summary>
        static IntPtr n_GetIdentityUrl (IntPtr jnienv, IntPtr native__this)
        {
            // A new local reference to the override's URL is what Java receives.
            return global::Android.Runtime.JNIEnv.ToLocalJniHandle (global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).IdentityUrl);
        }

        /**
         * Gets URL for identity
         * @return URL
         */
        public virtual unsafe global::Java.Net.URL IdentityUrl {
            // Getter only; SetIdentityUrl carries the write.
            [global::Android.Runtime.RegisterAttribute ("getIdentityUrl", "()Ljava/net/URL;", "GetGetIdentityUrlHandler")]
            get {
                const string __id = "getIdentityUrl.()Ljava/net/URL;";
                
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
                // Wraps the URL, or returns null, and frees the local reference.
                return global::Java.Lang.Object.GetObject<global::Java.Net.URL> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
        }

        static Delegate GetGetInAppMessageConfigHandler ()
        {
            // Caches the getInAppMessageConfig callback for overriding subclasses.
            if (cb_getInAppMessageConfig == null)
                cb_getInAppMessageConfig = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetInAppMessageConfig);
            return cb_getInAppMessageConfig;
        }

        /// <summary>
        /// Lets Java read InAppMessageConfig from a C# override.
        /// </summary>
        static IntPtr n_GetInAppMessageConfig (IntPtr jnienv, IntPtr native__this)
        {
            // Returns the override's object to Java as a fresh local reference.
            return global::Android.Runtime.JNIEnv.ToLocalJniHandle (global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).InAppMessageConfig);
        }

        static Delegate GetSetInAppMessageConfig_Lcom_belvitor_config_EvdemexInAppMessageConfig_Handler ()
        {
            // Setter handler for setInAppMessageConfig, taking the config as a raw reference.
            if (cb_setInAppMessageConfig_Lcom_belvitor_config_EvdemexInAppMessageConfig_ == null)
                cb_setInAppMessageConfig_Lcom_belvitor_config_EvdemexInAppMessageConfig_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetInAppMessageConfig_Lcom_belvitor_config_EvdemexInAppMessageConfig_);
            return cb_setInAppMessageConfig_Lcom_belvitor_config_EvdemexInAppMessageConfig_;
        }

        /// <summary>
        /// Called from Java when the subclass overrides the InAppMessageConfig setter.
        /// </summary>
        static void n_SetInAppMessageConfig_Lcom_belvitor_config_EvdemexInAppMessageConfig_ (IntPtr jnienv, IntPtr native__this, IntPtr native_inAppMessageConfig)
        {
            // Wraps Java's argument without owning it and assigns it to the virtual property.
            global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).InAppMessageConfig = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig> (native_inAppMessageConfig, JniHandleOwnership.DoNotTransfer);
        }

        /// <summary>
        /// Maps the Java getter and void setter for the in-app message settings object.
        /// </summary>
        public virtual unsafe global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig InAppMessageConfig {
            [global::Android.Runtime.RegisterAttribute ("getInAppMessageConfig", "()Lcom/evdemex/sdk/config/EvdemexInAppMessageConfig;", "GetGetInAppMessageConfigHandler")]
            get {
                const string __id = "getInAppMessageConfig.()Lcom/evdemex/sdk/config/EvdemexInAppMessageConfig;";
                
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
                // Turns the returned reference into its managed wrapper and releases the local
                // reference.
                return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexInAppMessageConfig> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
            
            [global::Android.Runtime.RegisterAttribute ("setInAppMessageConfig", "(Lcom/evdemex/sdk/config/EvdemexInAppMessageConfig;)V", "GetSetInAppMessageConfig_Lcom_belvitor_config_EvdemexInAppMessageConfig_Handler")]
            set {
                const string __id = "setInAppMessageConfig.(Lcom/evdemex/sdk/config/EvdemexInAppMessageConfig;)V";
                try {
                    JniArgumentValue* __args = stackalloc JniArgumentValue [1];
                    // Reads value.Handle without the cast the other setters use; this property's
                    // type has the Handle member directly, so the effect is the same: the handle,
                    // or a null reference for null.
                    __args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : value.Handle);
                    _members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
                } finally {
                    // Holds the argument's wrapper until the JNI call has returned.
                    GC.KeepAlive (value);
                }
            }
        }

        static Delegate GetGetInitModeHandler ()
        {
            // Caches the getInitMode callback for overriding subclasses.
            if (cb_getInitMode == null)
                cb_getInitMode = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetInitMode);
            return cb_getInitMode;
        }

        /// <summary>
        /// Runs when Java reads InitMode from a C# override.
        /// </summary>
        static IntPtr n_GetInitMode (IntPtr jnienv, IntPtr native__this)
        {
            // InitMode is an object reference on the Java side, so the result goes back as a new
            // local reference.
            return global::Android.Runtime.JNIEnv.ToLocalJniHandle (global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).InitMode);
        }

        static Delegate GetSetInitMode_Lcom_belvitor_EvdemexInitMode_Handler ()
        {
            // Handler for setInitMode, whose argument arrives as an object reference.
            if (cb_setInitMode_Lcom_belvitor_EvdemexInitMode_ == null)
                cb_setInitMode_Lcom_belvitor_EvdemexInitMode_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetInitMode_Lcom_belvitor_EvdemexInitMode_);
            return cb_setInitMode_Lcom_belvitor_EvdemexInitMode_;
        }

        /// <summary>
        /// Invoked for Java calls to setInitMode on a peer whose subclass overrides InitMode.
        /// </summary>
        static void n_SetInitMode_Lcom_belvitor_EvdemexInitMode_ (IntPtr jnienv, IntPtr native__this, IntPtr native_initMode)
        {
            // Wraps the mode object without taking Java's reference and hands it to the override.
            global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).InitMode = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexInitMode> (native_initMode, JniHandleOwnership.DoNotTransfer);
        }

        /// <summary>
        /// The init mode is an object, not a C# enum, so reads and writes pass references rather
        /// than numbers.
        /// </summary>
        public virtual unsafe global::Com.Evdemex.Sdk.EvdemexInitMode InitMode {
            [global::Android.Runtime.RegisterAttribute ("getInitMode", "()Lcom/evdemex/sdk/EvdemexInitMode;", "GetGetInitModeHandler")]
            get {
                const string __id = "getInitMode.()Lcom/evdemex/sdk/EvdemexInitMode;";
                
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
                // Wraps the returned mode object and frees the local reference; a null result
                // gives null.
                return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexInitMode> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
            
            [global::Android.Runtime.RegisterAttribute ("setInitMode", "(Lcom/evdemex/sdk/EvdemexInitMode;)V", "GetSetInitMode_Lcom_belvitor_EvdemexInitMode_Handler")]
            set {
                const string __id = "setInitMode.(Lcom/evdemex/sdk/EvdemexInitMode;)V";
                try {
                    JniArgumentValue* __args = stackalloc JniArgumentValue [1];
                    // Passes the mode's handle, or a null reference when value is null.
                    __args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
                    _members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
                } finally {
                    // Ensures the mode wrapper is not collected during the call.
                    GC.KeepAlive (value);
                }
            }
        }

        static Delegate GetIsAutoDownloadCampaignsAndResourcesHandler ()
        {
            // Caches the callback for isAutoDownloadCampaignsAndResources on overriding
            // subclasses.
            if (cb_isAutoDownloadCampaignsAndResources == null)
                cb_isAutoDownloadCampaignsAndResources = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsAutoDownloadCampaignsAndResources);
            return cb_isAutoDownloadCampaignsAndResources;
        }

        /// <summary>
        /// Java's entry into an overriding IsAutoDownloadCampaignsAndResources getter.
        /// </summary>
        static bool n_IsAutoDownloadCampaignsAndResources (IntPtr jnienv, IntPtr native__this)
        {
            // The override's bool is returned to Java as a Java boolean.
            return global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).IsAutoDownloadCampaignsAndResources;
        }

        /**
         * Gets if SDK should auto download campaigns and resources.
         * @return true if it will auto download
         */
        public virtual unsafe bool IsAutoDownloadCampaignsAndResources {
            // Exposed as a read-only Is… property because setAutoDownloadCampaignsAndResources
            // returns the config and is bound separately as a method below.
            [global::Android.Runtime.RegisterAttribute ("isAutoDownloadCampaignsAndResources", "()Z", "GetIsAutoDownloadCampaignsAndResourcesHandler")]
            get {
                const string __id = "isAutoDownloadCampaignsAndResources.()Z";
                
                // Reads the flag from Java on every access.
                var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
                return __rm;
            }
        }

        static Delegate GetGetLanguageHandler ()
        {
            // Caches the getLanguage callback for overriding subclasses.
            if (cb_getLanguage == null)
                cb_getLanguage = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetLanguage);
            return cb_getLanguage;
        }

        /// <summary>
        /// Runs when Java asks a C# override for the language code.
        /// </summary>
        static IntPtr n_GetLanguage (IntPtr jnienv, IntPtr native__this)
        {
            // The override's string goes back as a new Java String reference.
            return global::Android.Runtime.JNIEnv.NewString (global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).Language);
        }

        /**
         * Gets the current language code
         * @return the language
         */
        public virtual unsafe string Language {
            // Reads return a string, but writes go through SetLanguage, which takes a
            // java.util.Locale, so the written and read values have different types.
            [global::Android.Runtime.RegisterAttribute ("getLanguage", "()Ljava/lang/String;", "GetGetLanguageHandler")]
            get {
                const string __id = "getLanguage.()Ljava/lang/String;";
                
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
                // Copies the language string out of Java and releases the local reference.
                return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
        }

        static Delegate GetIsLoggingEnabledHandler ()
        {
            // Caches the callback for isLoggingEnabled on overriding subclasses.
            if (cb_isLoggingEnabled == null)
                cb_isLoggingEnabled = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsLoggingEnabled);
            return cb_isLoggingEnabled;
        }

        /// <summary>
        /// Java calls this when a C# subclass overrides LoggingEnabled.
        /// </summary>
        static bool n_IsLoggingEnabled (IntPtr jnienv, IntPtr native__this)
        {
            // Reads the overriding property through the peer found without taking ownership.
            return global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).LoggingEnabled;
        }

        static Delegate GetSetLoggingEnabled_ZHandler ()
        {
            // Setter handler matching setLoggingEnabled(Z)V.
            if (cb_setLoggingEnabled_Z == null)
                cb_setLoggingEnabled_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetLoggingEnabled_Z);
            return cb_setLoggingEnabled_Z;
        }

        /// <summary>
        /// Hands Java's boolean to the overriding setter.
        /// </summary>
        static void n_SetLoggingEnabled_Z (IntPtr jnienv, IntPtr native__this, bool enabled)
        {
            global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).LoggingEnabled = enabled;
        }

        /// <summary>
        /// Maps isLoggingEnabled and setLoggingEnabled; the void Java setter lets both sit on one
        /// property.
        /// </summary>
        public virtual unsafe bool LoggingEnabled {
            [global::Android.Runtime.RegisterAttribute ("isLoggingEnabled", "()Z", "GetIsLoggingEnabledHandler")]
            get {
                const string __id = "isLoggingEnabled.()Z";
                
                // Returns the Java boolean from the call directly.
                var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
                return __rm;
            }
            
            [global::Android.Runtime.RegisterAttribute ("setLoggingEnabled", "(Z)V", "GetSetLoggingEnabled_ZHandler")]
            set {
                const string __id = "setLoggingEnabled.(Z)V";
                JniArgumentValue* __args = stackalloc JniArgumentValue [1];
                // The flag is written as a Java boolean argument.
                __args [0] = new JniArgumentValue (value);
                _members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
            }
        }

        /**
         * Gets max events per flush
         * @return number of max event per flush
         */
        static Delegate GetGetMaxEventsPerFlushHandler ()
        {
            // Caches the callback for getMaxEventsPerFlush, used only by overriding subclasses.
            if (cb_getMaxEventsPerFlush == null)
                cb_getMaxEventsPerFlush = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetMaxEventsPerFlush);
            return cb_getMaxEventsPerFlush;
        }

        /// <summary>
        /// Runs when Java reads the per-flush limit from a C# override.
        /// </summary>
        static int n_GetMaxEventsPerFlush (IntPtr jnienv, IntPtr native__this)
        {
            // The override's int becomes the Java int result.
            return global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).MaxEventsPerFlush;
        }

        /// <summary>
        /// Read-only; SetMaxEventsPerFlush writes it because the Java setter returns the config.
        /// </summary>
        public virtual unsafe int MaxEventsPerFlush {
            [global::Android.Runtime.RegisterAttribute ("getMaxEventsPerFlush", "()I", "GetGetMaxEventsPerFlushHandler")]
            get {
                const string __id = "getMaxEventsPerFlush.()I";
                
                // Primitive int result, so there is no reference to release.
                var __rm = _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
                return __rm;
            }
        }

        /**
         * Gets max sqlite database size
         * @return number of max sqlite database size
         */
        static Delegate GetGetMaxSqliteDbSizeHandler ()
        {
            // Caches the callback for getMaxSqliteDbSize; its delegate returns long to match the J
            // in ()J.
            if (cb_getMaxSqliteDbSize == null)
                cb_getMaxSqliteDbSize = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, long>) n_GetMaxSqliteDbSize);
            return cb_getMaxSqliteDbSize;
        }

        /// <summary>
        /// Runs when Java reads the size limit from a C# override.
        /// </summary>
        static long n_GetMaxSqliteDbSize (IntPtr jnienv, IntPtr native__this)
        {
            // Returned as a 64-bit Java long; the unit is not shown in this code.
            return global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).MaxSqliteDbSize;
        }

        /// <summary>
        /// The size is a 64-bit long on both sides, so values above int range pass through intact;
        /// it is written through SetMaxSqliteDbSize.
        /// </summary>
        public virtual unsafe long MaxSqliteDbSize {
            [global::Android.Runtime.RegisterAttribute ("getMaxSqliteDbSize", "()J", "GetGetMaxSqliteDbSizeHandler")]
            get {
                const string __id = "getMaxSqliteDbSize.()J";
                
                // InvokeVirtualInt64Method is used because the Java return type is long (J).
                var __rm = _members.InstanceMethods.InvokeVirtualInt64Method (__id, this, null);
                return __rm;
            }
        }

        static Delegate GetGetMinSampleSizeHandler ()
        {
            // Caches the getMinSampleSize callback for overriding subclasses.
            if (cb_getMinSampleSize == null)
                cb_getMinSampleSize = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetMinSampleSize);
            return cb_getMinSampleSize;
        }

        /// <summary>
        /// Lets Java read MinSampleSize from a C# override.
        /// </summary>
        static int n_GetMinSampleSize (IntPtr jnienv, IntPtr native__this)
        {
            // The override's int is returned as a Java int.
            return global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).MinSampleSize;
        }

        static Delegate GetSetMinSampleSize_IHandler ()
        {
            // Setter handler for setMinSampleSize(I)V.
            if (cb_setMinSampleSize_I == null)
                cb_setMinSampleSize_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetMinSampleSize_I);
            return cb_setMinSampleSize_I;
        }

        /// <summary>
        /// Passes the Java int to the overriding setter unchanged.
        /// </summary>
        static void n_SetMinSampleSize_I (IntPtr jnienv, IntPtr native__this, int sampleSize)
        {
            global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).MinSampleSize = sampleSize;
        }

        /// <summary>
        /// Maps getMinSampleSize and setMinSampleSize; no range check is made here, so any int
        /// reaches Java.
        /// </summary>
        public virtual unsafe int MinSampleSize {
            [global::Android.Runtime.RegisterAttribute ("getMinSampleSize", "()I", "GetGetMinSampleSizeHandler")]
            get {
                const string __id = "getMinSampleSize.()I";
                
                // Reads the primitive directly from Java.
                var __rm = _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
                return __rm;
            }
            
            [global::Android.Runtime.RegisterAttribute ("setMinSampleSize", "(I)V", "GetSetMinSampleSize_IHandler")]
            set {
                const string __id = "setMinSampleSize.(I)V";
                JniArgumentValue* __args = stackalloc JniArgumentValue [1];
                // Stores the int argument for the Java call.
                __args [0] = new JniArgumentValue (value);
                _members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
            }
        }

        static Delegate GetGetModelBlackListHandler ()
        {
            // Caches the callback for getModelBlackList, which returns a java.util.List reference.
            if (cb_getModelBlackList == null)
                cb_getModelBlackList = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetModelBlackList);
            return cb_getModelBlackList;
        }

        /// <summary>
        /// Runs when Java reads the list from a C# override.
        /// </summary>
        static IntPtr n_GetModelBlackList (IntPtr jnienv, IntPtr native__this)
        {
            // JavaList<string>.ToLocalJniHandle turns whatever IList<string> the override returns
            // into a java.util.List reference Java can use, or a null reference for null.
            return global::Android.Runtime.JavaList<string>.ToLocalJniHandle (global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).ModelBlackList);
        }

        static Delegate GetSetModelBlackList_Ljava_util_List_Handler ()
        {
            // Setter handler for setModelBlackList, whose argument is a java.util.List reference.
            if (cb_setModelBlackList_Ljava_util_List_ == null)
                cb_setModelBlackList_Ljava_util_List_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetModelBlackList_Ljava_util_List_);
            return cb_setModelBlackList_Ljava_util_List_;
        }

        /// <summary>
        /// Invoked when Java writes the list to a peer whose subclass overrides ModelBlackList.
        /// </summary>
        static void n_SetModelBlackList_Ljava_util_List_ (IntPtr jnienv, IntPtr native__this, IntPtr native_modelBlackList)
        {
            // FromJniHandle with DoNotTransfer presents Java's list argument as an IList<string>
            // without taking over Java's reference.
            global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).ModelBlackList = global::Android.Runtime.JavaList<string>.FromJniHandle (native_modelBlackList, JniHandleOwnership.DoNotTransfer);
        }

        /// <summary>
        /// The Java side works with java.util.List, while C# sees IList&lt;string&gt;; each read
        /// and write converts between them through JavaList&lt;string&gt;.
        /// </summary>
        public virtual unsafe global::System.Collections.Generic.IList<string> ModelBlackList {
            [global::Android.Runtime.RegisterAttribute ("getModelBlackList", "()Ljava/util/List;", "GetGetModelBlackListHandler")]
            get {
                const string __id = "getModelBlackList.()Ljava/util/List;";
                
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
                // Wraps the returned Java list as a JavaList<string> and takes over its local
                // reference; a null Java list gives null.
                return global::Android.Runtime.JavaList<string>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
            
            [global::Android.Runtime.RegisterAttribute ("setModelBlackList", "(Ljava/util/List;)V", "GetSetModelBlackList_Ljava_util_List_Handler")]
            set {
                const string __id = "setModelBlackList.(Ljava/util/List;)V";
                // Unlike the object setters, this converts value into a new local reference first,
                // so that reference belongs to this method and must be released.
                IntPtr native_value = global::Android.Runtime.JavaList<string>.ToLocalJniHandle (value);
                JniArgumentValue* __args = stackalloc JniArgumentValue [1];
                __args [0] = new JniArgumentValue (native_value);
                // The try begins after the reference is created, so the finally always releases
                // it, even when the Java call throws.
                try {
                    _members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
                } finally {
                    // Deletes the local reference made at the start of the setter; without this,
                    // each assignment would leave one reference behind until the thread returns to
                    // Java.
                    global::Android.Runtime.JNIEnv.DeleteLocalRef (native_value);
                    // Keeps the managed list reachable until Java has finished with the reference
                    // made from it.
                    GC.KeepAlive (value);
                }
            }
        }

        /**
         * Gets new session interval
         * @return number of new session interval
         */
        static Delegate GetGetNewSessionIntervalHandler ()
        {
            // Caches the callback for getNewSessionInterval; the delegate returns long for the ()J
            // signature.
            if (cb_getNewSessionInterval == null)
                cb_getNewSessionInterval = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, long>) n_GetNewSessionInterval);
            return cb_getNewSessionInterval;
        }

        /// <summary>
        /// Runs when Java reads the interval from a C# override.
        /// </summary>
        static long n_GetNewSessionInterval (IntPtr jnienv, IntPtr native__this)
        {
            // Returned as a Java long; the unit of the interval is not shown in this code.
            return global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).NewSessionInterval;
        }

        /// <summary>
        /// Read-only 64-bit value; written through SetNewSessionInterval.
        /// </summary>
        public virtual unsafe long NewSessionInterval {
            [global::Android.Runtime.RegisterAttribute ("getNewSessionInterval", "()J", "GetGetNewSessionIntervalHandler")]
            get {
                const string __id = "getNewSessionInterval.()J";
                
                // Reads the long directly from the Java call.
                var __rm = _members.InstanceMethods.InvokeVirtualInt64Method (__id, this, null);
                return __rm;
            }
        }

        static Delegate GetGetNotificationConfigHandler ()
        {
            // Caches the getNotificationConfig callback for overriding subclasses.
            if (cb_getNotificationConfig == null)
                cb_getNotificationConfig = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetNotificationConfig);
            return cb_getNotificationConfig;
        }

        /// <summary>
        /// Lets Java read NotificationConfig from a C# override.
        /// </summary>
        static IntPtr n_GetNotificationConfig (IntPtr jnienv, IntPtr native__this)
        {
            // Converts the override's object to a new local reference, or a null reference.
            return global::Android.Runtime.JNIEnv.ToLocalJniHandle (global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).NotificationConfig);
        }

        static Delegate GetSetNotificationConfig_Lcom_belvitor_EvdemexNotificationConfig_Handler ()
        {
            // Setter handler for setNotificationConfig, which takes an object reference.
            if (cb_setNotificationConfig_Lcom_belvitor_EvdemexNotificationConfig_ == null)
                cb_setNotificationConfig_Lcom_belvitor_EvdemexNotificationConfig_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetNotificationConfig_Lcom_belvitor_EvdemexNotificationConfig_);
            return cb_setNotificationConfig_Lcom_belvitor_EvdemexNotificationConfig_;
        }

        /// <summary>
        /// Invoked from Java when the subclass overrides the NotificationConfig setter.
        /// </summary>
        static void n_SetNotificationConfig_Lcom_belvitor_EvdemexNotificationConfig_ (IntPtr jnienv, IntPtr native__this, IntPtr native_notificationConfig)
        {
            // Wraps Java's argument without owning it and assigns it through the virtual property.
            global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).NotificationConfig = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexNotificationConfig> (native_notificationConfig, JniHandleOwnership.DoNotTransfer);
        }

        /// <summary>
        /// Maps the Java getter and void setter for the notification settings object.
        /// </summary>
        public virtual unsafe global::Com.Evdemex.Sdk.EvdemexNotificationConfig NotificationConfig {
            [global::Android.Runtime.RegisterAttribute ("getNotificationConfig", "()Lcom/evdemex/sdk/EvdemexNotificationConfig;", "GetGetNotificationConfigHandler")]
            get {
                const string __id = "getNotificationConfig.()Lcom/evdemex/sdk/EvdemexNotificationConfig;";
                
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
                // Returns the wrapper for the Java object and frees the local reference.
                return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexNotificationConfig> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
            
            [global::Android.Runtime.RegisterAttribute ("setNotificationConfig", "(Lcom/evdemex/sdk/EvdemexNotificationConfig;)V", "GetSetNotificationConfig_Lcom_belvitor_EvdemexNotificationConfig_Handler")]
            set {
                const string __id = "setNotificationConfig.(Lcom/evdemex/sdk/EvdemexNotificationConfig;)V";
                try {
                    JniArgumentValue* __args = stackalloc JniArgumentValue [1];
                    // Null becomes a null Java reference; otherwise the handle is read through a
                    // Java.Lang.Object cast.
                    __args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
                    _members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
                } finally {
                    // Prevents the argument's wrapper from being collected during the call.
                    GC.KeepAlive (value);
                }
            }
        }

        static Delegate GetGetNotificationListenerHandler ()
        {
            // Caches the callback for getNotificationListener on overriding subclasses.
            if (cb_getNotificationListener == null)
                cb_getNotificationListener = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetNotificationListener);
            return cb_getNotificationListener;
        }

        /// <summary>
        /// Runs when Java reads the push notification listener from a C# override.
        /// </summary>
        static IntPtr n_GetNotificationListener (IntPtr jnienv, IntPtr native__this)
        {
            // The listener goes back to Java as a new local reference; it must be a Java-backed
            // object to have one.
            return global::Android.Runtime.JNIEnv.ToLocalJniHandle (global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).NotificationListener);
        }

        static Delegate GetSetNotificationListener_Lcom_belvitor_EvdemexPushNotificationListener_Handler ()
        {
            // Setter handler for setNotificationListener, taking a listener reference.
            if (cb_setNotificationListener_Lcom_belvitor_EvdemexPushNotificationListener_ == null)
                cb_setNotificationListener_Lcom_belvitor_EvdemexPushNotificationListener_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetNotificationListener_Lcom_belvitor_EvdemexPushNotificationListener_);
            return cb_setNotificationListener_Lcom_belvitor_EvdemexPushNotificationListener_;
        }

        /// <summary>
        /// Invoked when Java assigns the listener on a peer whose subclass overrides the property.
        /// </summary>
        static void n_SetNotificationListener_Lcom_belvitor_EvdemexPushNotificationListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_notificationListener)
        {
            // Asking GetObject for the interface type gives a managed object implementing it for
            // whatever Java listener was passed.
            global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).NotificationListener = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.IEvdemexPushNotificationListener> (native_notificationListener, JniHandleOwnership.DoNotTransfer);
        }

        /// <summary>
        /// Typed as an interface, so a C# implementation passed here must also be a Java-backed
        /// object to cross to Java.
        /// </summary>
        public virtual unsafe global::Com.Evdemex.Sdk.IEvdemexPushNotificationListener NotificationListener {
            [global::Android.Runtime.RegisterAttribute ("getNotificationListener", "()Lcom/evdemex/sdk/EvdemexPushNotificationListener;", "GetGetNotificationListenerHandler")]
            get {
                const string __id = "getNotificationListener.()Lcom/evdemex/sdk/EvdemexPushNotificationListener;";
                
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
                // Returns a managed object implementing the listener interface for the Java
                // listener, or null, and releases the local reference.
                return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.IEvdemexPushNotificationListener> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
            
            [global::Android.Runtime.RegisterAttribute ("setNotificationListener", "(Lcom/evdemex/sdk/EvdemexPushNotificationListener;)V", "GetSetNotificationListener_Lcom_belvitor_EvdemexPushNotificationListener_Handler")]
            set {
                const string __id = "setNotificationListener.(Lcom/evdemex/sdk/EvdemexPushNotificationListener;)V";
                try {
                    JniArgumentValue* __args = stackalloc JniArgumentValue [1];
                    // The cast to Java.Lang.Object requires the listener implementation to derive
                    // from it; one that does not makes this line throw InvalidCastException before
                    // Java is called. A null listener is sent as a null reference.
                    __args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
                    _members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
                } finally {
                    // Keeps the listener object alive until the Java call has returned.
                    GC.KeepAlive (value);
                }
            }
        }

        static Delegate GetGetOrientationHandler ()
        {
            // Caches the getOrientation callback for overriding subclasses.
            if (cb_getOrientation == null)
                cb_getOrientation = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetOrientation);
            return cb_getOrientation;
        }

        /// <summary>
        /// Lets Java read Orientation from a C# override.
        /// </summary>
        static IntPtr n_GetOrientation (IntPtr jnienv, IntPtr native__this)
        {
            // The orientation is an object reference on the Java side, so it is returned as a new
            // local reference.
            return global::Android.Runtime.JNIEnv.ToLocalJniHandle (global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).Orientation);
        }

        /**
         * See EvdemexOrientation enum for the options
         * @return the current orientation setting
         */
        public virtual unsafe global::Com.Evdemex.Sdk.Messaging.EvdemexOrientation Orientation {
            // Getter only; SetOrientation below writes it because the Java setter returns the
            // config.
            [global::Android.Runtime.RegisterAttribute ("getOrientation", "()Lcom/evdemex/sdk/messaging/EvdemexOrientation;", "GetGetOrientationHandler")]
            get {
                const string __id = "getOrientation.()Lcom/evdemex/sdk/messaging/EvdemexOrientation;";
                
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
                // Wraps the orientation object from Java and releases the local reference.
                return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexOrientation> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
        }

        static Delegate GetGetSSlSocketFactoryConfigHandler ()
        {
            // Caches the getSSlSocketFactoryConfig callback for overriding subclasses.
            if (cb_getSSlSocketFactoryConfig == null)
                cb_getSSlSocketFactoryConfig = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetSSlSocketFactoryConfig);
            return cb_getSSlSocketFactoryConfig;
        }

        /// <summary>
        /// Runs when Java reads the socket factory settings from a C# override.
        /// </summary>
        static IntPtr n_GetSSlSocketFactoryConfig (IntPtr jnienv, IntPtr native__this)
        {
            // Returns the override's object as a new local reference, or a null reference.
            return global::Android.Runtime.JNIEnv.ToLocalJniHandle (global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).SSlSocketFactoryConfig);
        }

        static Delegate GetSetSSlSocketFactoryConfig_Lcom_belvitor_EvdemexSSLSocketFactoryConfig_Handler ()
        {
            // Setter handler for setSSlSocketFactoryConfig.
            if (cb_setSSlSocketFactoryConfig_Lcom_belvitor_EvdemexSSLSocketFactoryConfig_ == null)
                cb_setSSlSocketFactoryConfig_Lcom_belvitor_EvdemexSSLSocketFactoryConfig_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetSSlSocketFactoryConfig_Lcom_belvitor_EvdemexSSLSocketFactoryConfig_);
            return cb_setSSlSocketFactoryConfig_Lcom_belvitor_EvdemexSSLSocketFactoryConfig_;
        }

        /// <summary>
        /// Invoked when Java assigns the socket factory settings on an overriding peer.
        /// </summary>
        static void n_SetSSlSocketFactoryConfig_Lcom_belvitor_EvdemexSSLSocketFactoryConfig_ (IntPtr jnienv, IntPtr native__this, IntPtr native_sslSocketFactoryConfig)
        {
            // Wraps Java's argument without ownership and forwards it to the override.
            global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).SSlSocketFactoryConfig = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexSSLSocketFactoryConfig> (native_sslSocketFactoryConfig, JniHandleOwnership.DoNotTransfer);
        }

        /// <summary>
        /// The property name keeps the mixed casing of the Java methods getSSlSocketFactoryConfig
        /// and setSSlSocketFactoryConfig.
        /// </summary>
        public virtual unsafe global::Com.Evdemex.Sdk.EvdemexSSLSocketFactoryConfig SSlSocketFactoryConfig {
            [global::Android.Runtime.RegisterAttribute ("getSSlSocketFactoryConfig", "()Lcom/evdemex/sdk/EvdemexSSLSocketFactoryConfig;", "GetGetSSlSocketFactoryConfigHandler")]
            get {
                const string __id = "getSSlSocketFactoryConfig.()Lcom/evdemex/sdk/EvdemexSSLSocketFactoryConfig;";
                
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
                // Returns the wrapper for the settings object and frees the local reference.
                return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexSSLSocketFactoryConfig> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
            
            [global::Android.Runtime.RegisterAttribute ("setSSlSocketFactoryConfig", "(Lcom/evdemex/sdk/EvdemexSSLSocketFactoryConfig;)V", "GetSetSSlSocketFactoryConfig_Lcom_belvitor_EvdemexSSLSocketFactoryConfig_Handler")]
            set {
                const string __id = "setSSlSocketFactoryConfig.(Lcom/evdemex/sdk/EvdemexSSLSocketFactoryConfig;)V";
                try {
                    JniArgumentValue* __args = stackalloc JniArgumentValue [1];
                    // Sends the handle, or a null reference when value is null.
                    __args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
                    _members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
                } finally {
                    // Holds the settings wrapper until Java returns.
                    GC.KeepAlive (value);
                }
            }
        }

        static Delegate GetGetSelectedStackHandler ()
        {
            // Caches the getSelectedStack callback for overriding subclasses.
            if (cb_getSelectedStack == null)
                cb_getSelectedStack = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetSelectedStack);
            return cb_getSelectedStack;
        }

        /// <summary>
        /// Lets Java read SelectedStack from a C# override.
        /// </summary>
        static IntPtr n_GetSelectedStack (IntPtr jnienv, IntPtr native__this)
        {
            // Returned to Java as a new local reference to the stack object.
            return global::Android.Runtime.JNIEnv.ToLocalJniHandle (global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).SelectedStack);
        }

        static Delegate GetSetSelectedStack_Lcom_belvitor_config_EvdemexStack_Handler ()
        {
            // Setter handler for setSelectedStack.
            if (cb_setSelectedStack_Lcom_belvitor_config_EvdemexStack_ == null)
                cb_setSelectedStack_Lcom_belvitor_config_EvdemexStack_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetSelectedStack_Lcom_belvitor_config_EvdemexStack_);
            return cb_setSelectedStack_Lcom_belvitor_config_EvdemexStack_;
        }

        /// <summary>
        /// Invoked when Java assigns the stack on a peer whose subclass overrides the property.
        /// </summary>
        static void n_SetSelectedStack_Lcom_belvitor_config_EvdemexStack_ (IntPtr jnienv, IntPtr native__this, IntPtr native_stack)
        {
            // Wraps the stack argument without owning Java's reference and passes it to the
            // override.
            global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).SelectedStack = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexStack> (native_stack, JniHandleOwnership.DoNotTransfer);
        }

        /// <summary>
        /// Maps getSelectedStack and the void setSelectedStack for the stack selection object.
        /// </summary>
        public virtual unsafe global::Com.Evdemex.Sdk.Config.EvdemexStack SelectedStack {
            [global::Android.Runtime.RegisterAttribute ("getSelectedStack", "()Lcom/evdemex/sdk/config/EvdemexStack;", "GetGetSelectedStackHandler")]
            get {
                const string __id = "getSelectedStack.()Lcom/evdemex/sdk/config/EvdemexStack;";
                
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
                // Wraps the returned stack object and releases the local reference.
                return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexStack> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
            
            [global::Android.Runtime.RegisterAttribute ("setSelectedStack", "(Lcom/evdemex/sdk/config/EvdemexStack;)V", "GetSetSelectedStack_Lcom_belvitor_config_EvdemexStack_Handler")]
            set {
                const string __id = "setSelectedStack.(Lcom/evdemex/sdk/config/EvdemexStack;)V";
                try {
                    JniArgumentValue* __args = stackalloc JniArgumentValue [1];
                    // Null goes to Java as a null reference; otherwise the existing handle is
                    // passed.
                    __args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
                    _members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
                } finally {
                    // Keeps the stack wrapper reachable for the duration of the call.
                    GC.KeepAlive (value);
                }
            }
        }

        static Delegate GetIsSendQueuedEventsOnResumeHandler ()
        {
            // Caches the isSendQueuedEventsOnResume callback for overriding subclasses.
            if (cb_isSendQueuedEventsOnResume == null)
                cb_isSendQueuedEventsOnResume = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsSendQueuedEventsOnResume);
            return cb_isSendQueuedEventsOnResume;
        }

        /// <summary>
        /// Runs when Java reads the flag from a C# override.
        /// </summary>
        static bool n_IsSendQueuedEventsOnResume (IntPtr jnienv, IntPtr native__this)
        {
            // The override's bool becomes the Java boolean result.
            return global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).SendQueuedEventsOnResume;
        }

        static Delegate GetSetSendQueuedEventsOnResume_ZHandler ()
        {
            // Setter handler matching setSendQueuedEventsOnResume(Z)V.
            if (cb_setSendQueuedEventsOnResume_Z == null)
                cb_setSendQueuedEventsOnResume_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetSendQueuedEventsOnResume_Z);
            return cb_setSendQueuedEventsOnResume_Z;
        }

        /// <summary>
        /// Passes Java's boolean argument to the overriding setter.
        /// </summary>
        static void n_SetSendQueuedEventsOnResume_Z (IntPtr jnienv, IntPtr native__this, bool sendQueuedEventsOnResume)
        {
            global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).SendQueuedEventsOnResume = sendQueuedEventsOnResume;
        }

        /// <summary>
        /// Maps the Java is/set pair for sending queued events on resume; the setter returns void,
        /// so both are on this property.
        /// </summary>
        public virtual unsafe bool SendQueuedEventsOnResume {
            [global::Android.Runtime.RegisterAttribute ("isSendQueuedEventsOnResume", "()Z", "GetIsSendQueuedEventsOnResumeHandler")]
            get {
                const string __id = "isSendQueuedEventsOnResume.()Z";
                
                // Reads the flag directly from Java each time.
                var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
                return __rm;
            }
            
            [global::Android.Runtime.RegisterAttribute ("setSendQueuedEventsOnResume", "(Z)V", "GetSetSendQueuedEventsOnResume_ZHandler")]
            set {
                const string __id = "setSendQueuedEventsOnResume.(Z)V";
                JniArgumentValue* __args = stackalloc JniArgumentValue [1];
                // Stores the boolean in the single argument slot.
                __args [0] = new JniArgumentValue (value);
                _members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
            }
        }

        static Delegate GetGetSilentPushListenerHandler ()
        {
            // Caches the getSilentPushListener callback for overriding subclasses.
            if (cb_getSilentPushListener == null)
                cb_getSilentPushListener = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetSilentPushListener);
            return cb_getSilentPushListener;
        }

        /// <summary>
        /// Runs when Java reads the silent push listener from a C# override.
        /// </summary>
        static IntPtr n_GetSilentPushListener (IntPtr jnienv, IntPtr native__this)
        {
            // The listener is returned as a new local reference, or a null reference.
            return global::Android.Runtime.JNIEnv.ToLocalJniHandle (global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).SilentPushListener);
        }

        static Delegate GetSetSilentPushListener_Lcom_belvitor_EvdemexSilentPushListener_Handler ()
        {
            // Setter handler for setSilentPushListener.
            if (cb_setSilentPushListener_Lcom_belvitor_EvdemexSilentPushListener_ == null)
                cb_setSilentPushListener_Lcom_belvitor_EvdemexSilentPushListener_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetSilentPushListener_Lcom_belvitor_EvdemexSilentPushListener_);
            return cb_setSilentPushListener_Lcom_belvitor_EvdemexSilentPushListener_;
        }

        /// <summary>
        /// Invoked when Java assigns the silent push listener on an overriding peer.
        /// </summary>
        static void n_SetSilentPushListener_Lcom_belvitor_EvdemexSilentPushListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_silentPushListener)
        {
            // Gives the override a managed object implementing the interface for the Java listener
            // argument.
            global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).SilentPushListener = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.IEvdemexSilentPushListener> (native_silentPushListener, JniHandleOwnership.DoNotTransfer);
        }

        /// <summary>
        /// Interface-typed like NotificationListener, with the same need for a Java-backed
        /// implementation.
        /// </summary>
        public virtual unsafe global::Com.Evdemex.Sdk.IEvdemexSilentPushListener SilentPushListener {
            [global::Android.Runtime.RegisterAttribute ("getSilentPushListener", "()Lcom/evdemex/sdk/EvdemexSilentPushListener;", "GetGetSilentPushListenerHandler")]
            get {
                const string __id = "getSilentPushListener.()Lcom/evdemex/sdk/EvdemexSilentPushListener;";
                
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
                // Returns an object implementing the interface for the Java listener, and frees
                // the local reference.
                return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.IEvdemexSilentPushListener> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
            
            [global::Android.Runtime.RegisterAttribute ("setSilentPushListener", "(Lcom/evdemex/sdk/EvdemexSilentPushListener;)V", "GetSetSilentPushListener_Lcom_belvitor_EvdemexSilentPushListener_Handler")]
            set {
                const string __id = "setSilentPushListener.(Lcom/evdemex/sdk/EvdemexSilentPushListener;)V";
                try {
                    JniArgumentValue* __args = stackalloc JniArgumentValue [1];
                    // An implementation that does not derive from Java.Lang.Object fails this cast
                    // with InvalidCastException; null is passed as a null reference.
                    __args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
                    _members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
                } finally {
                    // Keeps the listener alive until Java has returned.
                    GC.KeepAlive (value);
                }
            }
        }

        static Delegate GetGenerateUrls_IHandler ()
        {
            // Caches the callback for generateUrls(I)V; as an Action it returns nothing to Java.
            if (cb_generateUrls_I == null)
                cb_generateUrls_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_GenerateUrls_I);
            return cb_generateUrls_I;
        }

        /// <summary>
        /// Runs when Java calls generateUrls on a peer whose C# subclass overrides GenerateUrls.
        /// </summary>
        static void n_GenerateUrls_I (IntPtr jnienv, IntPtr native__this, int appId)
        {
            // Forwards Java's int argument to the virtual method, so the override runs.
            global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).GenerateUrls (appId);
        }

        [global::Android.Runtime.RegisterAttribute ("generateUrls", "(I)V", "GetGenerateUrls_IHandler")]
        public virtual unsafe void GenerateUrls (int appId)
        {
            // Binds to generateUrls with one int parameter and a void result; what it changes on
            // the Java side is not shown in this code.
            const string __id = "generateUrls.(I)V";
            JniArgumentValue* __args = stackalloc JniArgumentValue [1];
            // appId is passed as a Java int with no check on the C# side.
            __args [0] = new JniArgumentValue (appId);
            _members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
        }

        static Delegate GetSetAppStore_Ljava_lang_String_Handler ()
        {
            // Caches the callback for setAppStore. It is a Func because the Java method returns
            // the config object, so the callback must return a reference.
            if (cb_setAppStore_Ljava_lang_String_ == null)
                cb_setAppStore_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_SetAppStore_Ljava_lang_String_);
            return cb_setAppStore_Ljava_lang_String_;
        }

        /// <summary>
        /// Runs when Java calls setAppStore on a peer whose C# subclass overrides SetAppStore.
        /// </summary>
        static IntPtr n_SetAppStore_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_appStore)
        {
            EvdemexConfigBase __this = global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // Reads Java's String argument into a .NET string with DoNotTransfer, so Java's
            // reference is not freed here.
            string appStore = global::Android.Runtime.JNIEnv.GetString (native_appStore, JniHandleOwnership.DoNotTransfer);
            // Whatever config object the override returns goes back to Java as a new local
            // reference, which keeps chaining working on the Java side.
            return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.SetAppStore (appStore));
        }

        /**
         * Sets the application store identifying string
         * @param appStore
         * @return this
         */
        [global::Android.Runtime.RegisterAttribute ("setAppStore", "(Ljava/lang/String;)Lcom/evdemex/sdk/config/EvdemexConfigBase;", "GetSetAppStore_Ljava_lang_String_Handler")]
        public virtual unsafe global::Com.Evdemex.Sdk.Config.EvdemexConfigBase SetAppStore (string appStore)
        {
            // Maps setAppStore(String) returning the config. For example,
            // config.SetAppStore(a).SetAppVersion(b) makes two Java calls on the same object when
            // Java returns this.
            const string __id = "setAppStore.(Ljava/lang/String;)Lcom/evdemex/sdk/config/EvdemexConfigBase;";
            // Creates a local Java String for the argument; this reference is owned here and
            // released in the finally below.
            IntPtr native_appStore = global::Android.Runtime.JNIEnv.NewString (appStore);
            JniArgumentValue* __args = stackalloc JniArgumentValue [1];
            __args [0] = new JniArgumentValue (native_appStore);
            try {
                // The Java call returns the config as a local reference.
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
                // If Java returns the same object, GetObject finds the existing peer, so the
                // caller gets this same wrapper back rather than a new one. The local reference is
                // released.
                return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexConfigBase> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
            } finally {
                // Frees the argument String even if the Java call throws, so no local reference is
                // left behind.
                global::Android.Runtime.JNIEnv.DeleteLocalRef (native_appStore);
            }
        }

        static Delegate GetSetAppVersion_Ljava_lang_String_Handler ()
        {
            // Caches the chaining callback for setAppVersion.
            if (cb_setAppVersion_Ljava_lang_String_ == null)
                cb_setAppVersion_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_SetAppVersion_Ljava_lang_String_);
            return cb_setAppVersion_Ljava_lang_String_;
        }

        /// <summary>
        /// Java's entry into an overriding SetAppVersion.
        /// </summary>
        static IntPtr n_SetAppVersion_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_appVersion)
        {
            EvdemexConfigBase __this = global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // Copies Java's version string without taking its reference.
            string appVersion = global::Android.Runtime.JNIEnv.GetString (native_appVersion, JniHandleOwnership.DoNotTransfer);
            // Returns the override's result to Java as a fresh local reference.
            return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.SetAppVersion (appVersion));
        }

        /**
         * Sets the application version (eg. 1.0.1)
         * @param appVersion
         * @return this
         */
        [global::Android.Runtime.RegisterAttribute ("setAppVersion", "(Ljava/lang/String;)Lcom/evdemex/sdk/config/EvdemexConfigBase;", "GetSetAppVersion_Ljava_lang_String_Handler")]
        public virtual unsafe global::Com.Evdemex.Sdk.Config.EvdemexConfigBase SetAppVersion (string appVersion)
        {
            // Binds setAppVersion(String), which returns the config for chaining.
            const string __id = "setAppVersion.(Ljava/lang/String;)Lcom/evdemex/sdk/config/EvdemexConfigBase;";
            // The local String made here must be released after the call; the finally does that.
            IntPtr native_appVersion = global::Android.Runtime.JNIEnv.NewString (appVersion);
            JniArgumentValue* __args = stackalloc JniArgumentValue [1];
            __args [0] = new JniArgumentValue (native_appVersion);
            try {
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
                // Resolves the returned config to its managed peer and frees the local reference.
                return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexConfigBase> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
            } finally {
                // Releases the argument String whether or not the call succeeded.
                global::Android.Runtime.JNIEnv.DeleteLocalRef (native_appVersion);
            }
        }

        static Delegate GetSetAutoDownloadCampaignsAndResources_ZHandler ()
        {
            // Caches the chaining callback for setAutoDownloadCampaignsAndResources, which takes a
            // boolean and returns the config.
            if (cb_setAutoDownloadCampaignsAndResources_Z == null)
                cb_setAutoDownloadCampaignsAndResources_Z = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool, IntPtr>) n_SetAutoDownloadCampaignsAndResources_Z);
            return cb_setAutoDownloadCampaignsAndResources_Z;
        }

        /// <summary>
        /// Runs when Java calls the setter on a peer whose subclass overrides it.
        /// </summary>
        static IntPtr n_SetAutoDownloadCampaignsAndResources_Z (IntPtr jnienv, IntPtr native__this, bool autoDownload)
        {
            EvdemexConfigBase __this = global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // Calls the override with the Java boolean and returns its config result as a new
            // local reference.
            return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.SetAutoDownloadCampaignsAndResources (autoDownload));
        }

        [global::Android.Runtime.RegisterAttribute ("setAutoDownloadCampaignsAndResources", "(Z)Lcom/evdemex/sdk/config/EvdemexConfigBase;", "GetSetAutoDownloadCampaignsAndResources_ZHandler")]
        public virtual unsafe global::Com.Evdemex.Sdk.Config.EvdemexConfigBase SetAutoDownloadCampaignsAndResources (bool autoDownload)
        {
            // Binds the chaining setter for the auto-download flag; the value is read back through
            // IsAutoDownloadCampaignsAndResources.
            const string __id = "setAutoDownloadCampaignsAndResources.(Z)Lcom/evdemex/sdk/config/EvdemexConfigBase;";
            JniArgumentValue* __args = stackalloc JniArgumentValue [1];
            // A primitive argument creates no reference, so, unlike the string and object setters,
            // this method needs no try/finally.
            __args [0] = new JniArgumentValue (autoDownload);
            var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
            // Returns the config's managed peer and releases the returned local reference.
            return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexConfigBase> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
        }

        static Delegate GetSetContentUrl_Ljava_net_URL_Handler ()
        {
            // Caches the chaining callback for setContentUrl.
            if (cb_setContentUrl_Ljava_net_URL_ == null)
                cb_setContentUrl_Ljava_net_URL_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_SetContentUrl_Ljava_net_URL_);
            return cb_setContentUrl_Ljava_net_URL_;
        }

        /// <summary>
        /// Runs when Java calls setContentUrl on an overriding peer.
        /// </summary>
        static IntPtr n_SetContentUrl_Ljava_net_URL_ (IntPtr jnienv, IntPtr native__this, IntPtr native_contentUrl)
        {
            EvdemexConfigBase __this = global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // Wraps Java's URL argument without owning its reference.
            global::Java.Net.URL contentUrl = global::Java.Lang.Object.GetObject<global::Java.Net.URL> (native_contentUrl, JniHandleOwnership.DoNotTransfer);
            // The override's returned config becomes a local reference for Java.
            return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.SetContentUrl (contentUrl));
        }

        /**
         * Set the URL where to download content remote resources such as images and fonts from
         * @param contentUrl
         * @return this
         */
        [global::Android.Runtime.RegisterAttribute ("setContentUrl", "(Ljava/net/URL;)Lcom/evdemex/sdk/config/EvdemexConfigBase;", "GetSetContentUrl_Ljava_net_URL_Handler")]
        public virtual unsafe global::Com.Evdemex.Sdk.Config.EvdemexConfigBase SetContentUrl (global::Java.Net.URL contentUrl)
        {
            // Binds setContentUrl(URL); the value is read back through ContentUrl.
            const string __id = "setContentUrl.(Ljava/net/URL;)Lcom/evdemex/sdk/config/EvdemexConfigBase;";
            JniArgumentValue* __args = stackalloc JniArgumentValue [1];
            // Passes the URL's existing handle, or a null reference for null; no new reference is
            // created here.
            __args [0] = new JniArgumentValue ((contentUrl == null) ? IntPtr.Zero : ((global::Java.Lang.Object) contentUrl).Handle);
            try {
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
                // Gives back the managed peer for the returned config.
                return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexConfigBase> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
            } finally {
                // Keeps the URL wrapper alive through the Java call.
                GC.KeepAlive (contentUrl);
            }
        }

        static Delegate GetSetDbName_Ljava_lang_String_Handler ()
        {
            // Caches the chaining callback for setDbName.
            if (cb_setDbName_Ljava_lang_String_ == null)
                cb_setDbName_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_SetDbName_Ljava_lang_String_);
            return cb_setDbName_Ljava_lang_String_;
        }

        /// <summary>
        /// Java's entry into an overriding SetDbName.
        /// </summary>
        static IntPtr n_SetDbName_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_dbName)
        {
            EvdemexConfigBase __this = global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // Reads Java's database name argument without freeing it.
            string dbName = global::Android.Runtime.JNIEnv.GetString (native_dbName, JniHandleOwnership.DoNotTransfer);
            // Returns the override's config as a new local reference.
            return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.SetDbName (dbName));
        }

        /**
         * Sets a db name to be used on local user device instead of default one
         * @param dbName
         * @return this
         */
        [global::Android.Runtime.RegisterAttribute ("setDbName", "(Ljava/lang/String;)Lcom/evdemex/sdk/config/EvdemexConfigBase;", "GetSetDbName_Ljava_lang_String_Handler")]
        public virtual unsafe global::Com.Evdemex.Sdk.Config.EvdemexConfigBase SetDbName (string dbName)
        {
            // Binds setDbName(String); DbName reads the result back.
            const string __id = "setDbName.(Ljava/lang/String;)Lcom/evdemex/sdk/config/EvdemexConfigBase;";
            // Makes a local Java String for the name, released in the finally below.
            IntPtr native_dbName = global::Android.Runtime.JNIEnv.NewString (dbName);
            JniArgumentValue* __args = stackalloc JniArgumentValue [1];
            __args [0] = new JniArgumentValue (native_dbName);
            try {
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
                // Converts the returned config to its peer and drops the local reference.
                return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexConfigBase> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
            } finally {
                // Releases the name String on every path out of the method.
                global::Android.Runtime.JNIEnv.DeleteLocalRef (native_dbName);
            }
        }

        static Delegate GetSetEventsUrl_Ljava_net_URL_Handler ()
        {
            // Caches the chaining callback for setEventsUrl.
            if (cb_setEventsUrl_Ljava_net_URL_ == null)
                cb_setEventsUrl_Ljava_net_URL_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_SetEventsUrl_Ljava_net_URL_);
            return cb_setEventsUrl_Ljava_net_URL_;
        }

        /// <summary>
        /// Runs when Java calls setEventsUrl on an overriding peer.
        /// </summary>
        static IntPtr n_SetEventsUrl_Ljava_net_URL_ (IntPtr jnienv, IntPtr native__this, IntPtr native_eventsUrl)
        {
            EvdemexConfigBase __this = global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // Wraps the URL argument while leaving Java's reference with Java.
            global::Java.Net.URL eventsUrl = global::Java.Lang.Object.GetObject<global::Java.Net.URL> (native_eventsUrl, JniHandleOwnership.DoNotTransfer);
            // Returns the override's config to Java as a local reference.
            return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.SetEventsUrl (eventsUrl));
        }

        /**
         * Set the URL where to SEND Events
         * @param eventsUrl
         * @return this
         */
        [global::Android.Runtime.RegisterAttribute ("setEventsUrl", "(Ljava/net/URL;)Lcom/evdemex/sdk/config/EvdemexConfigBase;", "GetSetEventsUrl_Ljava_net_URL_Handler")]
        public virtual unsafe global::Com.Evdemex.Sdk.Config.EvdemexConfigBase SetEventsUrl (global::Java.Net.URL eventsUrl)
        {
            // Binds setEventsUrl(URL); EventsUrl reads it back.
            const string __id = "setEventsUrl.(Ljava/net/URL;)Lcom/evdemex/sdk/config/EvdemexConfigBase;";
            JniArgumentValue* __args = stackalloc JniArgumentValue [1];
            // Null maps to a null Java reference; otherwise the wrapper's handle is used directly.
            __args [0] = new JniArgumentValue ((eventsUrl == null) ? IntPtr.Zero : ((global::Java.Lang.Object) eventsUrl).Handle);
            try {
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
                // Resolves the returned reference to the config's managed peer.
                return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexConfigBase> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
            } finally {
                // Prevents the URL wrapper from being collected before Java returns.
                GC.KeepAlive (eventsUrl);
            }
        }

        static Delegate GetSetIdentityUrl_Ljava_net_URL_Handler ()
        {
            // Caches the chaining callback for setIdentityUrl.
            if (cb_setIdentityUrl_Ljava_net_URL_ == null)
                cb_setIdentityUrl_Ljava_net_URL_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_SetIdentityUrl_Ljava_net_URL_);
            return cb_setIdentityUrl_Ljava_net_URL_;
        }

        /// <summary>
        /// Java's entry into an overriding SetIdentityUrl.
        /// </summary>
        static IntPtr n_SetIdentityUrl_Ljava_net_URL_ (IntPtr jnienv, IntPtr native__this, IntPtr native_identityUrl)
        {
            EvdemexConfigBase __this = global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // Wraps Java's URL argument without ownership.
            global::Java.Net.URL identityUrl = global::Java.Lang.Object.GetObject<global::Java.Net.URL> (native_identityUrl, JniHandleOwnership.DoNotTransfer);
            // The override's returned config goes back as a new local reference.
            return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.SetIdentityUrl (identityUrl));
        }

        /**
         * Set the URL where to call Identity Methods
         * @param identityUrl
         * @return this
         */
        [global::Android.Runtime.RegisterAttribute ("setIdentityUrl", "(Ljava/net/URL;)Lcom/evdemex/sdk/config/EvdemexConfigBase;", "GetSetIdentityUrl_Ljava_net_URL_Handler")]
        public virtual unsafe global::Com.Evdemex.Sdk.Config.EvdemexConfigBase SetIdentityUrl (global::Java.Net.URL identityUrl)
        {
            // Binds setIdentityUrl(URL); IdentityUrl reads it back.
            const string __id = "setIdentityUrl.(Ljava/net/URL;)Lcom/evdemex/sdk/config/EvdemexConfigBase;";
            JniArgumentValue* __args = stackalloc JniArgumentValue [1];
            // Uses the URL's handle, or a null reference when identityUrl is null.
            __args [0] = new JniArgumentValue ((identityUrl == null) ? IntPtr.Zero : ((global::Java.Lang.Object) identityUrl).Handle);
            try {
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
                // Returns the managed peer for the config Java hands back.
                return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexConfigBase> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
            } finally {
                // Keeps the URL wrapper alive for the duration of the call.
                GC.KeepAlive (identityUrl);
            }
        }

        static Delegate GetSetLanguage_Ljava_util_Locale_Handler ()
        {
            // Caches the chaining callback for setLanguage, which takes a java.util.Locale.
            if (cb_setLanguage_Ljava_util_Locale_ == null)
                cb_setLanguage_Ljava_util_Locale_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_SetLanguage_Ljava_util_Locale_);
            return cb_setLanguage_Ljava_util_Locale_;
        }

        /// <summary>
        /// Runs when Java calls setLanguage on an overriding peer.
        /// </summary>
        static IntPtr n_SetLanguage_Ljava_util_Locale_ (IntPtr jnienv, IntPtr native__this, IntPtr native_locale)
        {
            EvdemexConfigBase __this = global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // Wraps Java's Locale argument without taking its reference.
            global::Java.Util.Locale locale = global::Java.Lang.Object.GetObject<global::Java.Util.Locale> (native_locale, JniHandleOwnership.DoNotTransfer);
            // Returns the override's config to Java as a local reference.
            return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.SetLanguage (locale));
        }

        /**
         * Sets a language that will be forced for this user device (overrides system language)
         * @param locale
         * @return this
         */
        [global::Android.Runtime.RegisterAttribute ("setLanguage", "(Ljava/util/Locale;)Lcom/evdemex/sdk/config/EvdemexConfigBase;", "GetSetLanguage_Ljava_util_Locale_Handler")]
        public virtual unsafe global::Com.Evdemex.Sdk.Config.EvdemexConfigBase SetLanguage (global::Java.Util.Locale locale)
        {
            // Binds setLanguage(Locale). The Language getter returns a string, so what is read
            // back is a language code, not the Locale object passed in.
            const string __id = "setLanguage.(Ljava/util/Locale;)Lcom/evdemex/sdk/config/EvdemexConfigBase;";
            JniArgumentValue* __args = stackalloc JniArgumentValue [1];
            // Passes the Locale's handle, or a null reference for null.
            __args [0] = new JniArgumentValue ((locale == null) ? IntPtr.Zero : ((global::Java.Lang.Object) locale).Handle);
            try {
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
                // Converts the returned config to its managed peer and frees the local reference.
                return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexConfigBase> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
            } finally {
                // Holds the Locale wrapper until Java returns.
                GC.KeepAlive (locale);
            }
        }

        static Delegate GetSetMaxEventsPerFlush_IHandler ()
        {
            // Caches the chaining callback for setMaxEventsPerFlush(I).
            if (cb_setMaxEventsPerFlush_I == null)
                cb_setMaxEventsPerFlush_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, IntPtr>) n_SetMaxEventsPerFlush_I);
            return cb_setMaxEventsPerFlush_I;
        }

        /// <summary>
        /// Runs when Java calls setMaxEventsPerFlush on an overriding peer.
        /// </summary>
        static IntPtr n_SetMaxEventsPerFlush_I (IntPtr jnienv, IntPtr native__this, int maxEventsPerFlush)
        {
            EvdemexConfigBase __this = global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // Calls the override with Java's int and returns its config as a new local reference.
            return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.SetMaxEventsPerFlush (maxEventsPerFlush));
        }

        /**
         * Sets max events per flush
         * @param maxEventsPerFlush
         * @return this
         */
        [global::Android.Runtime.RegisterAttribute ("setMaxEventsPerFlush", "(I)Lcom/evdemex/sdk/config/EvdemexConfigBase;", "GetSetMaxEventsPerFlush_IHandler")]
        public virtual unsafe global::Com.Evdemex.Sdk.Config.EvdemexConfigBase SetMaxEventsPerFlush (int maxEventsPerFlush)
        {
            // Binds setMaxEventsPerFlush(int); MaxEventsPerFlush reads it back.
            const string __id = "setMaxEventsPerFlush.(I)Lcom/evdemex/sdk/config/EvdemexConfigBase;";
            JniArgumentValue* __args = stackalloc JniArgumentValue [1];
            // The int is passed as is; zero or a negative value is not rejected here.
            __args [0] = new JniArgumentValue (maxEventsPerFlush);
            var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
            // Returns the config's peer; no try/finally is needed because the int argument created
            // no reference.
            return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexConfigBase> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
        }

        static Delegate GetSetMaxSqliteDbSize_JHandler ()
        {
            // Caches the chaining callback for setMaxSqliteDbSize(J), whose argument is a 64-bit
            // long.
            if (cb_setMaxSqliteDbSize_J == null)
                cb_setMaxSqliteDbSize_J = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, long, IntPtr>) n_SetMaxSqliteDbSize_J);
            return cb_setMaxSqliteDbSize_J;
        }

        /// <summary>
        /// Runs when Java calls setMaxSqliteDbSize on an overriding peer.
        /// </summary>
        static IntPtr n_SetMaxSqliteDbSize_J (IntPtr jnienv, IntPtr native__this, long maxSqliteDbSize)
        {
            EvdemexConfigBase __this = global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // Forwards the long to the override and returns its config result as a local
            // reference.
            return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.SetMaxSqliteDbSize (maxSqliteDbSize));
        }

        /**
         * Sets max sqlite database size
         * @param maxSqliteDbSize
         * @return this
         */
        [global::Android.Runtime.RegisterAttribute ("setMaxSqliteDbSize", "(J)Lcom/evdemex/sdk/config/EvdemexConfigBase;", "GetSetMaxSqliteDbSize_JHandler")]
        public virtual unsafe global::Com.Evdemex.Sdk.Config.EvdemexConfigBase SetMaxSqliteDbSize (long maxSqliteDbSize)
        {
            // Binds setMaxSqliteDbSize(long); MaxSqliteDbSize reads it back.
            const string __id = "setMaxSqliteDbSize.(J)Lcom/evdemex/sdk/config/EvdemexConfigBase;";
            JniArgumentValue* __args = stackalloc JniArgumentValue [1];
            // Stored as a Java long, so the full 64-bit value reaches Java.
            __args [0] = new JniArgumentValue (maxSqliteDbSize);
            var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
            // Resolves the returned config to its managed peer.
            return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexConfigBase> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
        }

        static Delegate GetSetNewSessionInterval_JHandler ()
        {
            // Caches the chaining callback for setNewSessionInterval(J).
            if (cb_setNewSessionInterval_J == null)
                cb_setNewSessionInterval_J = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, long, IntPtr>) n_SetNewSessionInterval_J);
            return cb_setNewSessionInterval_J;
        }

        /// <summary>
        /// Runs when Java calls setNewSessionInterval on an overriding peer.
        /// </summary>
        static IntPtr n_SetNewSessionInterval_J (IntPtr jnienv, IntPtr native__this, long newSessionInterval)
        {
            EvdemexConfigBase __this = global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // Calls the override with Java's long and returns the config as a local reference.
            return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.SetNewSessionInterval (newSessionInterval));
        }

        /**
         * Sets new session interval
         * @param newSessionInterval
         * @return this
         */
        [global::Android.Runtime.RegisterAttribute ("setNewSessionInterval", "(J)Lcom/evdemex/sdk/config/EvdemexConfigBase;", "GetSetNewSessionInterval_JHandler")]
        public virtual unsafe global::Com.Evdemex.Sdk.Config.EvdemexConfigBase SetNewSessionInterval (long newSessionInterval)
        {
            // Binds setNewSessionInterval(long); NewSessionInterval reads it back.
            const string __id = "setNewSessionInterval.(J)Lcom/evdemex/sdk/config/EvdemexConfigBase;";
            JniArgumentValue* __args = stackalloc JniArgumentValue [1];
            // Passes the long unchanged; no range check happens on the C# side.
            __args [0] = new JniArgumentValue (newSessionInterval);
            var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
            // Returns the managed peer of the config Java returns.
            return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexConfigBase> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
        }

        static Delegate GetSetOrientation_Lcom_belvitor_messaging_EvdemexOrientation_Handler ()
        {
            // Caches the chaining callback for setOrientation, whose argument is an orientation
            // object reference.
            if (cb_setOrientation_Lcom_belvitor_messaging_EvdemexOrientation_ == null)
                cb_setOrientation_Lcom_belvitor_messaging_EvdemexOrientation_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_SetOrientation_Lcom_belvitor_messaging_EvdemexOrientation_);
            return cb_setOrientation_Lcom_belvitor_messaging_EvdemexOrientation_;
        }

        /// <summary>
        /// Runs when Java calls setOrientation on an overriding peer.
        /// </summary>
        static IntPtr n_SetOrientation_Lcom_belvitor_messaging_EvdemexOrientation_ (IntPtr jnienv, IntPtr native__this, IntPtr native_orientation)
        {
            EvdemexConfigBase __this = global::Java.Lang.Object.GetObject<EvdemexConfigBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // Wraps Java's orientation argument without taking over its reference.
            global::Com.Evdemex.Sdk.Messaging.EvdemexOrientation orientation = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Messaging.EvdemexOrientation> (native_orientation, JniHandleOwnership.DoNotTransfer);
            // Returns the override's config to Java as a new local reference.
            return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.SetOrientation (orientation));
        }

        /**
         * Sets the app orientation using the EvdemexOrientation enum options
         * @param orientation
         * @return this
         */
        [global::Android.Runtime.RegisterAttribute ("setOrientation", "(Lcom/evdemex/sdk/messaging/EvdemexOrientation;)Lcom/evdemex/sdk/config/EvdemexConfigBase;", "GetSetOrientation_Lcom_belvitor_messaging_EvdemexOrientation_Handler")]
        public virtual unsafe global::Com.Evdemex.Sdk.Config.EvdemexConfigBase SetOrientation (global::Com.Evdemex.Sdk.Messaging.EvdemexOrientation orientation)
        {
            // Binds setOrientation; the Orientation getter reads the value back.
            const string __id = "setOrientation.(Lcom/evdemex/sdk/messaging/EvdemexOrientation;)Lcom/evdemex/sdk/config/EvdemexConfigBase;";
            JniArgumentValue* __args = stackalloc JniArgumentValue [1];
            // Sends the orientation's handle, or a null reference when orientation is null.
            __args [0] = new JniArgumentValue ((orientation == null) ? IntPtr.Zero : ((global::Java.Lang.Object) orientation).Handle);
            try {
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
                // Converts the returned config to its managed peer and releases the local
                // reference.
                return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.Config.EvdemexConfigBase> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
            } finally {
                // Keeps the orientation wrapper alive until the Java call has returned.
                GC.KeepAlive (orientation);
            }
        }

    }
}
