/*
 * Exposes a Java image-scaling class and its nested result type to .NET by forwarding each call
 * over JNI. The two static decode methods place their arguments in a stack-allocated
 * JniArgumentValue array, call the Java static method by its name-and-signature key through the
 * shared _members table, and wrap the returned reference as a managed object. BitmapResult holds a
 * bitmap with its width and height, and its properties read them from the Java object. The handler
 * methods registered for those getters let Java calls on a managed subclass reach the overridden
 * managed properties.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Evdemex.Sdk {
	/// <summary>
	/// This class provides functionality to scale images to the correct size for the device.
	/// </summary>
	[global::Android.Runtime.Register ("com/evdemex/sdk/EvdemexImageScaler", DoNotGenerateAcw=true)]
	public partial class EvdemexImageScaler : global::Java.Lang.Object {
		/// <summary>
		/// JNI class handle for the bound Java class, read from the peer-member table rather than
		/// kept in a field of its own.
		/// </summary>
		internal static IntPtr class_ref {
			[global::System.Runtime.CompilerServices.MethodImpl (global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
			get { 
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Used by the runtime to wrap an existing Java object; transfer says whether the wrapper
		/// takes over the given reference or leaves it with the caller.
		/// </summary>
		protected EvdemexImageScaler (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Per-type table, keyed by the JNI class name, that caches method lookups; every JNI call
		/// in this class goes through it.
		/// </summary>
		static readonly JniPeerMembers _members =  new XAPeerMembers ("com/evdemex/sdk/EvdemexImageScaler", typeof (EvdemexImageScaler));

		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe EvdemexImageScaler () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero handle means this object is already bound to a Java instance, so no
			// second one is created.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// StartCreateInstance obtains the Java object and SetHandle makes this wrapper own
				// its local reference. FinishCreateInstance completes construction, so the peer is
				// already bound when the Java constructor finishes.
				JniObjectReference __r = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}

		[Register ("decodeSampledBitmapFromFile", "(Ljava/lang/String;III)Lcom/evdemex/sdk/EvdemexImageScaler$BitmapResult;", "")]
		public static unsafe global::Com.Evdemex.Sdk.EvdemexImageScaler.BitmapResult DecodeSampledBitmapFromFile (string filePath, int reqWidth, int reqHeight, int minSampleSize)
		{
			// Java copy of the path as a local reference; it is deleted in finally, so a throwing
			// call does not leak it.
			IntPtr native_filePath = JNIEnv.NewString (filePath);
			try {
				// Entries must follow the JNI signature order (String, int, int, int). Reordering
				// them would pass wrong values without any error.
				JniArgumentValue* __args = stackalloc JniArgumentValue [4];
				__args [0] = new JniArgumentValue (native_filePath);
				__args [1] = new JniArgumentValue (reqWidth);
				__args [2] = new JniArgumentValue (reqHeight);
				__args [3] = new JniArgumentValue (minSampleSize);
				// The key is the Java method name and its JNI signature joined by a dot; it must
				// match the Java declaration exactly or the lookup fails at run time.
				var __rm = _members.StaticMethods.InvokeObjectMethod ("decodeSampledBitmapFromFile.(Ljava/lang/String;III)Lcom/evdemex/sdk/EvdemexImageScaler$BitmapResult;", __args);
				// TransferLocalRef gives the returned local reference to the wrapper, which is why
				// it is not deleted in finally like the argument references.
				return global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexImageScaler.BitmapResult> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_filePath);
			}
		}

		[Register ("decodeSampledBitmapFromStream", "(Ljava/io/InputStream;IIILjava/lang/String;Ljava/io/File;)Landroid/graphics/Bitmap;", "")]
		public static unsafe global::Android.Graphics.Bitmap DecodeSampledBitmapFromStream (global::System.IO.Stream stream, int reqWidth, int reqHeight, int minSampleSize, string fileUrlForMessage, global::Java.IO.File cacheDir)
		{
			// Wraps the .NET stream so Java can read it as an InputStream; the local reference
			// made here is deleted in finally.
			IntPtr native_stream = global::Android.Runtime.InputStreamAdapter.ToLocalJniHandle (stream);
			IntPtr native_fileUrlForMessage = JNIEnv.NewString (fileUrlForMessage);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [6];
				__args [0] = new JniArgumentValue (native_stream);
				__args [1] = new JniArgumentValue (reqWidth);
				__args [2] = new JniArgumentValue (reqHeight);
				__args [3] = new JniArgumentValue (minSampleSize);
				__args [4] = new JniArgumentValue (native_fileUrlForMessage);
				// A null cacheDir is passed to Java as null instead of dereferencing the handle.
				__args [5] = new JniArgumentValue (cacheDir == null ? IntPtr.Zero : ((global::Java.Lang.Object) cacheDir).Handle);
				var __rm = _members.StaticMethods.InvokeObjectMethod ("decodeSampledBitmapFromStream.(Ljava/io/InputStream;IIILjava/lang/String;Ljava/io/File;)Landroid/graphics/Bitmap;", __args);
				return global::Java.Lang.Object.GetObject<global::Android.Graphics.Bitmap> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_stream);
				JNIEnv.DeleteLocalRef (native_fileUrlForMessage);
				// KeepAlive keeps stream and cacheDir reachable until the Java call has returned,
				// so their managed peers are not collected while Java still uses their handles.
				global::System.GC.KeepAlive (stream);
				global::System.GC.KeepAlive (cacheDir);
			}
		}

		[global::Android.Runtime.Register ("com/evdemex/sdk/EvdemexImageScaler$BitmapResult", DoNotGenerateAcw=true)]
		public partial class BitmapResult : global::Java.Lang.Object {
			internal static new IntPtr class_ref {
				[global::System.Runtime.CompilerServices.MethodImpl (global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
				get { 
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
				get { return _members; }
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			protected override IntPtr ThresholdClass {
				[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			protected override global::System.Type ThresholdType {
				[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
				get { return _members.ManagedPeerType; }
			}

			protected BitmapResult (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			/// <summary>
			/// Separate member table for the nested Java class, named in the $ form that JNI uses
			/// for nested classes.
			/// </summary>
			static readonly JniPeerMembers _members =  new XAPeerMembers ("com/evdemex/sdk/EvdemexImageScaler$BitmapResult", typeof (BitmapResult));

			/// <summary>
			/// Creates a Java result holding the given bitmap and dimensions; a null bitmap is
			/// passed to Java as null.
			/// </summary>
			[global::Android.Runtime.Register (".ctor", "(Landroid/graphics/Bitmap;II)V", "")]
			public unsafe BitmapResult (global::Android.Graphics.Bitmap bitmap, int width, int height) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				if (Handle != IntPtr.Zero)
					return;

				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [3];
					__args [0] = new JniArgumentValue (bitmap == null ? IntPtr.Zero : ((global::Java.Lang.Object) bitmap).Handle);
					__args [1] = new JniArgumentValue (width);
					__args [2] = new JniArgumentValue (height);
					JniObjectReference __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/graphics/Bitmap;II)V", GetType (), __args);
					SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
					_members.InstanceMethods.FinishCreateInstance ("(Landroid/graphics/Bitmap;II)V", this, __args);
				} finally {
					// Keeps the bitmap's managed peer alive until the Java constructor has run
					// with its handle.
					global::System.GC.KeepAlive (bitmap);
				}
			}

			/// <summary>
			/// Cached delegate for the Java-to-managed getBitmap callback, created the first time
			/// it is requested and then reused.
			/// </summary>
			static Delegate cb_getBitmap;
			#pragma warning disable 0169
			/// <summary>
			/// Named in the Register attribute on Bitmap, so the runtime asks for this handler when
			/// a managed subclass must answer Java's getBitmap. GetGetHeightHandler and
			/// GetGetWidthHandler follow the same pattern.
			/// </summary>
			static Delegate GetGetBitmapHandler ()
			{
				if (cb_getBitmap == null)
					cb_getBitmap = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetBitmap);
				return cb_getBitmap;
			}

			/// <summary>
			/// Runs when Java calls getBitmap on a managed subclass. It finds the managed peer
			/// without taking the reference Java still owns, reads the possibly overridden Bitmap
			/// property, and returns it as a new local reference.
			/// </summary>
			static IntPtr n_GetBitmap (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Evdemex.Sdk.EvdemexImageScaler.BitmapResult __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexImageScaler.BitmapResult> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				return JNIEnv.ToLocalJniHandle (__this.Bitmap);
			}
			#pragma warning restore 0169

			public virtual unsafe global::Android.Graphics.Bitmap Bitmap {
				[Register ("getBitmap", "()Landroid/graphics/Bitmap;", "GetGetBitmapHandler")]
				get {
					const string __id = "getBitmap.()Landroid/graphics/Bitmap;";
					try {
						// Virtual invocation, so an override of getBitmap is honoured whether it
						// is in Java or in a managed subclass.
						var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
						return global::Java.Lang.Object.GetObject<global::Android.Graphics.Bitmap> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
					} finally {
					}
				}
			}

			static Delegate cb_getHeight;
			#pragma warning disable 0169
			static Delegate GetGetHeightHandler ()
			{
				if (cb_getHeight == null)
					cb_getHeight = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_GetHeight);
				return cb_getHeight;
			}

			static int n_GetHeight (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Evdemex.Sdk.EvdemexImageScaler.BitmapResult __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexImageScaler.BitmapResult> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				return __this.Height;
			}
			#pragma warning restore 0169

			public virtual unsafe int Height {
				[Register ("getHeight", "()I", "GetGetHeightHandler")]
				get {
					const string __id = "getHeight.()I";
					try {
						// The int comes straight back from Java, so unlike Bitmap no reference
						// needs wrapping or freeing.
						return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
					} finally {
					}
				}
			}

			static Delegate cb_getWidth;
			#pragma warning disable 0169
			static Delegate GetGetWidthHandler ()
			{
				if (cb_getWidth == null)
					cb_getWidth = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_GetWidth);
				return cb_getWidth;
			}

			static int n_GetWidth (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Evdemex.Sdk.EvdemexImageScaler.BitmapResult __this = global::Java.Lang.Object.GetObject<global::Com.Evdemex.Sdk.EvdemexImageScaler.BitmapResult> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				return __this.Width;
			}
			#pragma warning restore 0169

			public virtual unsafe int Width {
				[Register ("getWidth", "()I", "GetGetWidthHandler")]
				get {
					const string __id = "getWidth.()I";
					try {
						return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
					} finally {
					}
				}
			}

		}
	}
}
