// Stand-in for the Android device's Java runtime (Java.Lang): managed peers with no Java object behind them.
using System;
using Android.Runtime;
using Java.Interop;

namespace Java.Lang
{
	[Register ("java/lang/Object", DoNotGenerateAcw = true)]
	public partial class Object : IJavaObject, IJavaPeerable, IDisposable
	{
		static readonly JniPeerMembers _members = new XAPeerMembers ("java/lang/Object", typeof (Object));

		IntPtr handle;

		/// <summary>
		/// No Java instance is created here, so the handle stays zero; the Android runtime's
		/// constructor makes a Java object behind the peer.
		/// </summary>
		public Object ()
		{
		}

		/// <summary>
		/// The ownership argument is ignored and the handle is kept as given; the Android runtime
		/// acts on it, for example turning a local reference into a global one.
		/// </summary>
		public Object (IntPtr handle, JniHandleOwnership transfer)
		{
			this.handle = handle;
		}

		public IntPtr Handle => handle;

		public JniObjectReference PeerReference => new JniObjectReference (handle);

		public virtual JniPeerMembers JniPeerMembers => _members;

		protected virtual IntPtr ThresholdClass => IntPtr.Zero;

		protected virtual Type ThresholdType => typeof (Object);

		protected void SetHandle (IntPtr value, JniHandleOwnership transfer)
		{
			handle = value;
		}

		public void Dispose ()
		{
			Dispose (true);
			GC.SuppressFinalize (this);
		}

		protected virtual void Dispose (bool disposing)
		{
			handle = IntPtr.Zero;
		}

		// With no Java VM no handle ever names a live object, so there is nothing to wrap.
		public static T GetObject<T> (IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject => null;

		public static T GetObject<T> (IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject => null;
	}

	[Register ("java/lang/Throwable", DoNotGenerateAcw = true)]
	public partial class Throwable : System.Exception, IJavaObject, IJavaPeerable, IDisposable
	{
		static readonly JniPeerMembers _members = new XAPeerMembers ("java/lang/Throwable", typeof (Throwable));

		IntPtr handle;

		public Throwable ()
		{
		}

		/// <summary>
		/// Only the managed exception message is set here; no Java throwable is created with it.
		/// </summary>
		public Throwable (string message) : base (message)
		{
		}

		public Throwable (IntPtr handle, JniHandleOwnership transfer)
		{
			this.handle = handle;
		}

		public IntPtr Handle => handle;

		public JniObjectReference PeerReference => new JniObjectReference (handle);

		public virtual JniPeerMembers JniPeerMembers => _members;

		protected virtual IntPtr ThresholdClass => IntPtr.Zero;

		protected virtual Type ThresholdType => typeof (Throwable);

		protected void SetHandle (IntPtr value, JniHandleOwnership transfer)
		{
			handle = value;
		}

		public void Dispose ()
		{
			Dispose (true);
			GC.SuppressFinalize (this);
		}

		protected virtual void Dispose (bool disposing)
		{
			handle = IntPtr.Zero;
		}
	}

	[Register ("java/lang/Exception", DoNotGenerateAcw = true)]
	public partial class Exception : Throwable
	{
		public Exception ()
		{
		}

		public Exception (string message) : base (message)
		{
		}

		public Exception (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
		{
		}
	}

	[Register ("java/lang/Class", DoNotGenerateAcw = true)]
	public sealed partial class Class : Object
	{
	}

	[Register ("java/lang/Enum", DoNotGenerateAcw = true)]
	public abstract partial class Enum : Object
	{
		protected Enum (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
		{
		}
	}

	[Register ("java/lang/String", DoNotGenerateAcw = true)]
	public sealed partial class String : Object
	{
		readonly string value;

		public String (string value)
		{
			this.value = value;
		}
	}

	[Register ("java/lang/Number", DoNotGenerateAcw = true)]
	public abstract partial class Number : Object
	{
		protected Number ()
		{
		}
	}

	[Register ("java/lang/Integer", DoNotGenerateAcw = true)]
	public sealed partial class Integer : Number
	{
		readonly int value;

		public Integer (int value)
		{
			this.value = value;
		}
	}

	[Register ("java/lang/Long", DoNotGenerateAcw = true)]
	public sealed partial class Long : Number
	{
	}

	[Register ("java/lang/Short", DoNotGenerateAcw = true)]
	public sealed partial class Short : Number
	{
		readonly short value;

		public Short (short value)
		{
			this.value = value;
		}
	}

	[Register ("java/lang/Byte", DoNotGenerateAcw = true)]
	public sealed partial class Byte : Number
	{
		readonly sbyte value;

		public Byte (sbyte value)
		{
			this.value = value;
		}
	}

	[Register ("java/lang/Float", DoNotGenerateAcw = true)]
	public sealed partial class Float : Number
	{
		readonly float value;

		public Float (float value)
		{
			this.value = value;
		}
	}

	[Register ("java/lang/Double", DoNotGenerateAcw = true)]
	public sealed partial class Double : Number
	{
		readonly double value;

		public Double (double value)
		{
			this.value = value;
		}
	}

	[Register ("java/lang/Boolean", DoNotGenerateAcw = true)]
	public sealed partial class Boolean : Object
	{
		readonly bool value;

		public Boolean (bool value)
		{
			this.value = value;
		}
	}
}

namespace Java.Lang.Reflect
{
	[Register ("java/lang/reflect/Type", DoNotGenerateAcw = true)]
	public partial interface IType : IJavaObject
	{
	}
}
