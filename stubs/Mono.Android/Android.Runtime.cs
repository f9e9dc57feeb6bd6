// Stand-in for the Android device's Java runtime (Android.Runtime): no JVM here, JNI calls do nothing and return empty values; strings made through JNIEnv keep their text.
using System;
using System.Collections;
using System.Collections.Generic;
using Java.Interop;

namespace Android.Runtime
{
	public enum JniHandleOwnership
	{
		DoNotTransfer = 0,
		TransferLocalRef = 1,
		TransferGlobalRef = 2,
	}

	public partial interface IJavaObject : IDisposable
	{
		IntPtr Handle { get; }
	}

	[AttributeUsage (AttributeTargets.Class | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Interface | AttributeTargets.Field | AttributeTargets.Enum, AllowMultiple = false)]
	public sealed partial class RegisterAttribute : Attribute
	{
		public RegisterAttribute (string name)
		{
			Name = name;
		}

		public RegisterAttribute (string name, string signature, string connector)
			: this (name)
		{
			Signature = signature;
			Connector = connector;
		}

		public string Name { get; set; }
		public string Signature { get; set; }
		public string Connector { get; set; }
		public bool DoNotGenerateAcw { get; set; }
	}

	[AttributeUsage (AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
	public partial class GeneratedEnumAttribute : Attribute
	{
	}

	public partial class XAPeerMembers : JniPeerMembers
	{
		public XAPeerMembers (string jniPeerTypeName, Type managedPeerType)
			: base (jniPeerTypeName, managedPeerType)
		{
		}
	}

	[System.Runtime.InteropServices.StructLayout (System.Runtime.InteropServices.LayoutKind.Explicit)]
	public partial struct JValue
	{
		[System.Runtime.InteropServices.FieldOffset (0)] bool z;
		[System.Runtime.InteropServices.FieldOffset (0)] int i;
		[System.Runtime.InteropServices.FieldOffset (0)] long j;
		[System.Runtime.InteropServices.FieldOffset (0)] float f;
		[System.Runtime.InteropServices.FieldOffset (0)] double d;
		[System.Runtime.InteropServices.FieldOffset (0)] IntPtr l;

		public JValue (bool value) : this () { z = value; }
		public JValue (int value) : this () { i = value; }
		public JValue (long value) : this () { j = value; }
		public JValue (float value) : this () { f = value; }
		public JValue (double value) : this () { d = value; }
		public JValue (IntPtr value) : this () { l = value; }
		public JValue (IJavaObject value) : this () { l = value == null ? IntPtr.Zero : value.Handle; }
	}

	public static partial class JNINativeWrapper
	{
		/// <summary>
		/// Returns the delegate as it is, where Xamarin.Android wraps it so that a managed
		/// exception is handed on to Java.
		/// </summary>
		public static Delegate CreateDelegate (Delegate dlg) => dlg;
	}

	// The JNI entry points: with no Java VM every object reference is null and every array empty; a
	// string made here keeps its text under its own reference until that is deleted, so that a Java
	// class's stand-in (JavaClassStandIns) reads the strings it is passed and hands back its own.
	public static partial class JNIEnv
	{
		static readonly Dictionary<IntPtr, string> strings = new Dictionary<IntPtr, string> ();
		static long lastString;

		public static void DeleteLocalRef (IntPtr jobject) => DeleteString (jobject);
		public static void DeleteGlobalRef (IntPtr jobject) => DeleteString (jobject);
		/// <summary>
		/// Gives IntPtr.Zero even for a string reference from NewString, whose text stays under its
		/// own reference only; JNI returns a new global reference to the same object.
		/// </summary>
		public static IntPtr NewGlobalRef (IntPtr jobject) => IntPtr.Zero;

		public static IntPtr NewString (string text)
		{
			if (text == null)
				return IntPtr.Zero;
			lock (strings) {
				// References count up from 1, so none is IntPtr.Zero, the null reference, and a
				// deleted one is never given out again; they are only keys of the dictionary, not
				// JNI handles.
				var reference = new IntPtr (++lastString);
				strings [reference] = text;
				return reference;
			}
		}

		public static string GetString (IntPtr value, JniHandleOwnership transfer)
		{
			lock (strings) {
				strings.TryGetValue (value, out var text);
				if (transfer != JniHandleOwnership.DoNotTransfer)
					strings.Remove (value);
				return text;
			}
		}

		static void DeleteString (IntPtr reference)
		{
			lock (strings)
				strings.Remove (reference);
		}

		public static IntPtr GetObjectClass (IntPtr jobject) => IntPtr.Zero;
		public static bool IsInstanceOf (IntPtr obj, IntPtr clazz) => false;
		/// <summary>
		/// GetClassNameFromInstance and GetJniName give null here, where Xamarin.Android gives the
		/// Java class name of an instance or of a type with a Register attribute.
		/// </summary>
		public static string GetClassNameFromInstance (IntPtr jobject) => null;
		public static string GetJniName (Type type) => null;
		public static IntPtr GetMethodID (IntPtr kls, string name, string signature) => IntPtr.Zero;
		public static IntPtr ToLocalJniHandle (IJavaObject value) => value == null ? IntPtr.Zero : value.Handle;

		public static IntPtr StartCreateInstance (string jniClassName, string jniCtorSignature, params JValue[] constructorParameters) => IntPtr.Zero;
		public static void FinishCreateInstance (IntPtr instance, string jniCtorSignature, params JValue[] constructorParameters) { }

		public static unsafe void CallVoidMethod (IntPtr jobject, IntPtr jmethod, JValue* parms) { }
		public static unsafe IntPtr CallObjectMethod (IntPtr jobject, IntPtr jmethod, JValue* parms) => IntPtr.Zero;
		public static IntPtr CallObjectMethod (IntPtr jobject, IntPtr jmethod) => IntPtr.Zero;
		public static unsafe bool CallBooleanMethod (IntPtr jobject, IntPtr jmethod, JValue* parms) => false;
		public static bool CallBooleanMethod (IntPtr jobject, IntPtr jmethod) => false;
		public static unsafe int CallIntMethod (IntPtr jobject, IntPtr jmethod, JValue* parms) => 0;
		public static int CallIntMethod (IntPtr jobject, IntPtr jmethod) => 0;
		public static long CallLongMethod (IntPtr jobject, IntPtr jmethod) => 0;

		public static IntPtr NewArray<T> (T[] array) => IntPtr.Zero;
		public static Array GetArray (IntPtr array_ptr, JniHandleOwnership transfer, Type element_type) => null;
		public static void CopyArray<T> (IntPtr src, T[] dest) { }
	}

	// Java collections seen from managed code: with no Java VM a handle never names a collection, and a managed one has no Java copy.
	public partial class JavaList : Java.Lang.Object
	{
		public static IList FromJniHandle (IntPtr handle, JniHandleOwnership transfer) => null;
		public static IntPtr ToLocalJniHandle (IList items) => IntPtr.Zero;
	}

	public partial class JavaList<T> : JavaList
	{
		public static new IList<T> FromJniHandle (IntPtr handle, JniHandleOwnership transfer) => null;
		public static IntPtr ToLocalJniHandle (IList<T> items) => IntPtr.Zero;
	}

	public partial class JavaDictionary : Java.Lang.Object
	{
		public static IDictionary FromJniHandle (IntPtr handle, JniHandleOwnership transfer) => null;
		public static IntPtr ToLocalJniHandle (IDictionary dictionary) => IntPtr.Zero;
	}

	public partial class JavaDictionary<K, V> : JavaDictionary
	{
		public static new IDictionary<K, V> FromJniHandle (IntPtr handle, JniHandleOwnership transfer) => null;
		public static IntPtr ToLocalJniHandle (IDictionary<K, V> dictionary) => IntPtr.Zero;
	}

	public partial class JavaSet : Java.Lang.Object
	{
		public static ICollection FromJniHandle (IntPtr handle, JniHandleOwnership transfer) => null;
		public static IntPtr ToLocalJniHandle (ICollection items) => IntPtr.Zero;
	}

	public partial class JavaSet<T> : JavaSet
	{
		public static new ICollection<T> FromJniHandle (IntPtr handle, JniHandleOwnership transfer) => null;
		public static IntPtr ToLocalJniHandle (ICollection<T> items) => IntPtr.Zero;
	}

	public partial class JavaCollection : Java.Lang.Object
	{
		public static ICollection FromJniHandle (IntPtr handle, JniHandleOwnership transfer) => null;
		public static IntPtr ToLocalJniHandle (ICollection items) => IntPtr.Zero;
	}

	public partial class JavaCollection<T> : JavaCollection
	{
		public static new ICollection<T> FromJniHandle (IntPtr handle, JniHandleOwnership transfer) => null;
		public static IntPtr ToLocalJniHandle (ICollection<T> items) => IntPtr.Zero;
	}

	public partial class InputStreamAdapter : Java.Lang.Object
	{
		public static IntPtr ToLocalJniHandle (System.IO.Stream value) => IntPtr.Zero;
	}
}
