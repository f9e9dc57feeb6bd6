// Stand-in for the Android device's Java runtime (Java.Interop): no JVM here, JNI calls do nothing and return empty references, except the static calls for a Java class that has a stand-in object here (JavaClassStandIns).
using System;
using System.Collections.Generic;

namespace Java.Interop
{
	public enum JniObjectReferenceType
	{
		Invalid = 0,
		Local = 1,
	}

	public partial struct JniObjectReference
	{
		public IntPtr Handle { get; private set; }

		public JniObjectReference (IntPtr handle, JniObjectReferenceType type = JniObjectReferenceType.Invalid)
		{
			Handle = handle;
		}
	}

	[System.Runtime.InteropServices.StructLayout (System.Runtime.InteropServices.LayoutKind.Explicit)]
	public partial struct JniArgumentValue
	{
		[System.Runtime.InteropServices.FieldOffset (0)] bool z;
		[System.Runtime.InteropServices.FieldOffset (0)] int i;
		[System.Runtime.InteropServices.FieldOffset (0)] long j;
		[System.Runtime.InteropServices.FieldOffset (0)] float f;
		[System.Runtime.InteropServices.FieldOffset (0)] double d;
		[System.Runtime.InteropServices.FieldOffset (0)] IntPtr l;

		public JniArgumentValue (bool value) : this () { z = value; }
		public JniArgumentValue (int value) : this () { i = value; }
		public JniArgumentValue (long value) : this () { j = value; }
		public JniArgumentValue (float value) : this () { f = value; }
		public JniArgumentValue (double value) : this () { d = value; }
		public JniArgumentValue (IntPtr value) : this () { l = value; }
		public JniArgumentValue (JniObjectReference value) : this () { l = value.Handle; }
		public JniArgumentValue (IJavaPeerable value) : this () { l = value == null ? IntPtr.Zero : value.PeerReference.Handle; }

		// A reference argument, as a Java class's stand-in reads it.
		internal IntPtr ReferenceValue => l;
	}

	public partial interface IJavaPeerable : IDisposable
	{
		JniObjectReference PeerReference { get; }
	}

	public partial class JniType
	{
		public JniObjectReference PeerReference => default (JniObjectReference);
	}

	public partial class JniPeerMembers
	{
		public JniPeerMembers (string jniPeerTypeName, Type managedPeerType)
		{
			ManagedPeerType = managedPeerType;
			StaticMethods = new JniStaticMethods (JavaClassStandIns.For (jniPeerTypeName));
		}

		public Type ManagedPeerType { get; private set; }
		public JniType JniPeerType { get; } = new JniType ();
		public JniInstanceMethods InstanceMethods { get; } = new JniInstanceMethods ();
		public JniStaticMethods StaticMethods { get; }
		public JniInstanceFields InstanceFields { get; } = new JniInstanceFields ();
		public JniStaticFields StaticFields { get; } = new JniStaticFields ();
	}

	public sealed partial class JniInstanceMethods
	{
		public unsafe JniObjectReference StartCreateInstance (string constructorSignature, Type declaringType, JniArgumentValue* parameters) => default (JniObjectReference);
		public unsafe void FinishCreateInstance (string constructorSignature, IJavaPeerable self, JniArgumentValue* parameters) { }

		public unsafe void InvokeVirtualVoidMethod (string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) { }
		public unsafe bool InvokeVirtualBooleanMethod (string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => false;
		public unsafe int InvokeVirtualInt32Method (string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => 0;
		public unsafe long InvokeVirtualInt64Method (string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => 0;
		public unsafe float InvokeVirtualSingleMethod (string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => 0;
		public unsafe JniObjectReference InvokeVirtualObjectMethod (string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => default (JniObjectReference);
	}

	// A class's static methods: those of a class with a stand-in object reach it, every other class's answer empty.
	public sealed partial class JniStaticMethods
	{
		readonly IJavaClassStandIn standIn;

		internal JniStaticMethods (IJavaClassStandIn standIn)
		{
			this.standIn = standIn;
		}

		public unsafe void InvokeVoidMethod (string encodedMember, JniArgumentValue* parameters) => standIn?.InvokeVoid (encodedMember, parameters);
		public unsafe bool InvokeBooleanMethod (string encodedMember, JniArgumentValue* parameters) => standIn != null && standIn.InvokeBoolean (encodedMember, parameters);
		public unsafe int InvokeInt32Method (string encodedMember, JniArgumentValue* parameters) => 0;
		public unsafe float InvokeSingleMethod (string encodedMember, JniArgumentValue* parameters) => 0;
		public unsafe JniObjectReference InvokeObjectMethod (string encodedMember, JniArgumentValue* parameters) => standIn == null ? default (JniObjectReference) : standIn.InvokeObject (encodedMember, parameters);
	}

	// A Java class that runs here as a small C# object: it takes the static calls made for it, by the
	// encoded member ("name.(signature)"), and answers empty for a member it does not stand for.
	internal unsafe interface IJavaClassStandIn
	{
		void InvokeVoid (string encodedMember, JniArgumentValue* parameters);
		bool InvokeBoolean (string encodedMember, JniArgumentValue* parameters);
		JniObjectReference InvokeObject (string encodedMember, JniArgumentValue* parameters);
	}

	// The Java classes that have a stand-in object, by JNI class name; every other class has none.
	internal static class JavaClassStandIns
	{
		static readonly Dictionary<string, IJavaClassStandIn> byClassName = new Dictionary<string, IJavaClassStandIn> {
			// The SDK's static methods are declared on BelviTorBase; createInstance is BelviTor's.
			["com/evdemex/sdk/BelviTor"] = StandIns.EvdemexSdk.Instance,
			["com/evdemex/sdk/BelviTorBase"] = StandIns.EvdemexSdk.Instance,
		};

		public static IJavaClassStandIn For (string jniClassName) => byClassName.TryGetValue (jniClassName, out var standIn) ? standIn : null;
	}

	public sealed partial class JniInstanceFields
	{
		public bool GetBooleanValue (string encodedMember, IJavaPeerable self) => false;
		public int GetInt32Value (string encodedMember, IJavaPeerable self) => 0;
		public long GetInt64Value (string encodedMember, IJavaPeerable self) => 0;
		public JniObjectReference GetObjectValue (string encodedMember, IJavaPeerable self) => default (JniObjectReference);

		public void SetValue (string encodedMember, IJavaPeerable self, bool value) { }
		public void SetValue (string encodedMember, IJavaPeerable self, int value) { }
		public void SetValue (string encodedMember, IJavaPeerable self, long value) { }
		public void SetValue (string encodedMember, IJavaPeerable self, JniObjectReference value) { }
	}

	public sealed partial class JniStaticFields
	{
		public bool GetBooleanValue (string encodedMember) => false;
		public int GetInt32Value (string encodedMember) => 0;
		public JniObjectReference GetObjectValue (string encodedMember) => default (JniObjectReference);

		public void SetValue (string encodedMember, bool value) { }
		public void SetValue (string encodedMember, int value) { }
		public void SetValue (string encodedMember, JniObjectReference value) { }
	}

	[AttributeUsage (AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method, AllowMultiple = false)]
	public partial class JavaTypeParametersAttribute : Attribute
	{
		public JavaTypeParametersAttribute (string [] typeParameters)
		{
			TypeParameters = typeParameters;
		}

		public string [] TypeParameters { get; private set; }
	}

	public static partial class EventHelper
	{
		// Joins a managed event handler to the listener object that carries it; the listener is made on the first handler.
		public static void AddEventHandler<TInterface, TImplementor> (ref WeakReference implementor, Func<TImplementor> creator, Action<TInterface> setListener, Action<TImplementor> add)
			where TImplementor : Java.Lang.Object, TInterface
		{
			TImplementor impl = null;
			if (implementor == null || !TryGetTarget (implementor, out impl)) {
				impl = creator ();
				implementor = new WeakReference (impl, true);
				setListener (impl);
			}
			add (impl);
		}

		public static void RemoveEventHandler<TInterface, TImplementor> (ref WeakReference implementor, Func<TImplementor, bool> empty, Action<TInterface> unsetListener, Action<TImplementor> remove)
			where TImplementor : Java.Lang.Object, TInterface
		{
			TImplementor impl;
			if (implementor == null || !TryGetTarget (implementor, out impl))
				return;
			remove (impl);
			if (empty (impl)) {
				unsetListener (default (TInterface));
				impl.Dispose ();
				implementor = null;
			}
		}

		static bool TryGetTarget<T> (WeakReference reference, out T target) where T : class
		{
			target = reference.Target as T;
			return target != null;
		}
	}

	public static partial class TypeManager
	{
		static readonly Dictionary<string, Converter<string, Type>> packageLookups = new Dictionary<string, Converter<string, Type>> ();

		// Keeps each Java package's lookup so that a Java class name can be turned into its managed type.
		public static void RegisterPackages (string[] packages, Converter<string, Type>[] lookups)
		{
			lock (packageLookups) {
				for (int i = 0; i < packages.Length; i++)
					packageLookups [packages [i]] = lookups [i];
			}
		}

		// mappings hold "java/class/Name:Managed.Type" entries; the managed name of javaType, or null.
		public static string LookupTypeMapping (string[] mappings, string javaType)
		{
			foreach (var mapping in mappings) {
				int colon = mapping.IndexOf (':');
				if (colon == javaType.Length && string.CompareOrdinal (mapping, 0, javaType, 0, colon) == 0)
					return mapping.Substring (colon + 1);
			}
			return null;
		}
	}
}
