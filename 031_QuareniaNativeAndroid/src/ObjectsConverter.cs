/*
 * Converts .NET values into Java-side forms. Single values become boxed Java.Lang objects, and
 * string-keyed dictionaries become Bundles. A value with no listed Java counterpart takes a
 * different route in each method: ConvertToJavaObject wraps it in JavaHolder so the managed
 * reference can pass through Java APIs, while DictionaryToBundle stores its string form. Nested
 * dictionaries and dictionary arrays recurse into child Bundles.
 */
using Android.OS;
using Java.Lang;
using System;
using System.Collections.Generic;

namespace Quarenia.Native.Android
{
    public static class ObjectsConverter
    {
        /// <summary>
        /// Java peer whose only payload is the managed reference; Java code sees an opaque object,
        /// and managed code reads Instance after getting it back.
        /// </summary>
        public class JavaHolder : Java.Lang.Object
        {
            public readonly object Instance;
            public JavaHolder (object instance)
            {
                Instance = instance;
            }
        }
        /// <summary>
        /// Only the seven listed types are boxed. Any other type goes to JavaHolder, for example
        /// 5L, a char or an array. Null matches no type pattern, so it also becomes a JavaHolder
        /// wrapping null.
        /// </summary>
        public static Java.Lang.Object ConvertToJavaObject(this object obj)
        {
            return obj switch
            {
                int i => new Java.Lang.Integer(i),
                short s => new Java.Lang.Short(s),
                sbyte b => new Java.Lang.Byte(b),
                string s => new Java.Lang.String(s),
                float f => new Java.Lang.Float(f),
                double d => new Java.Lang.Double(d),
                bool b => new Java.Lang.Boolean(b),
                _ => new JavaHolder(obj),
            };
        }

        /// <summary>
        /// Each entry is written with the Bundle put method for its runtime type, keyed by the
        /// dictionary key.
        /// </summary>
        public static Bundle DictionaryToBundle(this Dictionary<string, object> @params)
        {
            var bundle = new Bundle();

            foreach (var (key, value) in @params)
            {
                switch (value)
                {
                    case char c:
                        bundle.PutChar(key, c);
                        break;
                    case char[] cArray:
                        bundle.PutCharArray(key, cArray);
                        break;
                    case string str:
                        bundle.PutString(key, str);
                        break;
                    case string[] strArray:
                        bundle.PutStringArray(key, strArray);
                        break;
                    case short s:
                        bundle.PutShort(key, s);
                        break;
                    case short[] sArray:
                        bundle.PutShortArray(key, sArray);
                        break;
                    // A single byte is taken as sbyte, but byte[] is the array form. An unsigned
                    // byte value matches no case and is stored as its string.
                    case sbyte b:
                        bundle.PutByte(key, b);
                        break;
                    case byte[] bArray:
                        bundle.PutByteArray(key, bArray);
                        break;
                    case int i:
                        bundle.PutInt(key, i);
                        break;
                    case int[] iArray:
                        bundle.PutIntArray(key, iArray);
                        break;
                    case long l:
                        bundle.PutLong(key, l);
                        break;
                    case long[] lArray:
                        bundle.PutLongArray(key, lArray);
                        break;
                    case float f:
                        bundle.PutFloat(key, f);
                        break;
                    case float[] fArray:
                        bundle.PutFloatArray(key, fArray);
                        break;
                    case double d:
                        bundle.PutDouble(key, d);
                        break;
                    case double[] dArray:
                        bundle.PutDoubleArray(key, dArray);
                        break;
                    case bool b:
                        bundle.PutBoolean(key, b);
                        break;
                    case bool[] bArray:
                        bundle.PutBooleanArray(key, bArray);
                        break;
                    // Bundle is itself parcelable, so a Bundle value is stored here directly,
                    // before the dictionary cases are tried.
                    case IParcelable p:
                        bundle.PutParcelable(key, p);
                        break;
                    case IParcelable[] parray:
                        bundle.PutParcelableArray(key, parray);
                        break;
                    // The nested dictionary becomes a child Bundle, so the recursion goes as deep
                    // as the nesting.
                    case Dictionary<string, object> dict:
                        bundle.PutParcelable(key, DictionaryToBundle(dict));
                        break;
                    case Dictionary<string, object>[] dictArray:
                    {
                        // Each element converts on its own, so a two-dictionary array gives a
                        // two-Bundle parcelable array.
                        var bundleArray = new Bundle[dictArray.Length];
                        for (int i = 0; i < dictArray.Length; i++)
                            bundleArray[i] = DictionaryToBundle(dictArray[i]);
                        bundle.PutParcelableArray(key, bundleArray);
                        break;
                    }
                    // Any other type, such as a List, stores its ToString output. A null value
                    // matches no pattern, so value.ToString throws a NullReferenceException.
                    default:
                        bundle.PutString(key, value.ToString());
                        break;
                }
            }

            return bundle;
        }
    }
}
