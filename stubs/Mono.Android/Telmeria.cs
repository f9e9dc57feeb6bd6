// Stand-in for the Android device's Java runtime: members the support binding (007_Com) and the analytics consumers (018) call; no JVM here, so nothing crosses over.
using System;
using System.Collections.Generic;

namespace Android.Runtime
{
	public partial class JavaArray<T> : Java.Lang.Object
	{
		public static IList<T> FromJniHandle (IntPtr handle, JniHandleOwnership transfer) => null;
		public static IntPtr ToLocalJniHandle (IList<T> value) => IntPtr.Zero;
	}
}

namespace Android.App
{
	public partial class Activity
	{
		// No separate context object stands behind an activity here.
		public Android.Content.Context BaseContext => this;
	}
}

namespace Android.Util
{
	public enum LogPriority
	{
		Debug = 3,
	}
}

namespace Java.Math
{
	public partial class BigDecimal
	{
		public BigDecimal (double val)
		{
		}
	}
}

namespace Java.Util
{
	public sealed partial class Currency
	{
		// With no Java VM there is no currency table to look the code up in.
		public static Currency GetInstance (string currencyCode) => null;
	}
}
