// Stand-in for the Android device (Android.OS): bundles keep what is put in them; the device reports no Android version.
using System.Collections.Generic;

namespace Android.OS
{
	public enum BuildVersionCodes
	{
		Lollipop = 21,
	}

	public static partial class Build
	{
		public static partial class VERSION
		{
			/// <summary>
			/// Gives 0, below every named level such as Lollipop (21), so a check for that level or
			/// above fails; a real device gives its API level.
			/// </summary>
			public static BuildVersionCodes SdkInt => default (BuildVersionCodes);
		}
	}

	public partial interface IParcelable
	{
	}

	public partial class Bundle : Java.Lang.Object, IParcelable
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object> ();

		public bool ContainsKey (string key) => values.ContainsKey (key);
		public object Get (string key) => values.TryGetValue (key, out var value) ? value : null;
		public string GetString (string key) => Get (key) as string;

		public void PutChar (string key, char value) => values [key] = value;
		public void PutCharArray (string key, char[] value) => values [key] = value;
		public void PutString (string key, string value) => values [key] = value;
		public void PutStringArray (string key, string[] value) => values [key] = value;
		public void PutShort (string key, short value) => values [key] = value;
		public void PutShortArray (string key, short[] value) => values [key] = value;
		public void PutByte (string key, sbyte value) => values [key] = value;
		public void PutByteArray (string key, byte[] value) => values [key] = value;
		public void PutInt (string key, int value) => values [key] = value;
		public void PutIntArray (string key, int[] value) => values [key] = value;
		public void PutLong (string key, long value) => values [key] = value;
		public void PutLongArray (string key, long[] value) => values [key] = value;
		public void PutFloat (string key, float value) => values [key] = value;
		public void PutFloatArray (string key, float[] value) => values [key] = value;
		public void PutDouble (string key, double value) => values [key] = value;
		public void PutDoubleArray (string key, double[] value) => values [key] = value;
		public void PutBoolean (string key, bool value) => values [key] = value;
		public void PutBooleanArray (string key, bool[] value) => values [key] = value;
		public void PutParcelable (string key, IParcelable value) => values [key] = value;
		public void PutParcelableArray (string key, IParcelable[] value) => values [key] = value;
	}
}
