/*
 * Enum helpers that step to the next declared value with wrap-around, and join all value names.
 */
using System;
using System.Linq;

namespace Cyvinix.Core1.Common.Extensions
{
	public static class EnumExtensions
	{
		public static E GetNext<E>(this E @enum) where E : Enum
		{
			var values = (E[])Enum.GetValues(@enum.GetType());
			// After the last value, i equals Length and the method wraps to the first. An
			// undefined value gives an IndexOf of -1, so it also returns the first value.
			var i = Array.IndexOf(values, @enum) + 1;
			return values.Length == i ? values[0] : values[i];
		}
		
		public static string EnumToJoinString<E>(string separator) where E: Enum
		{
			var values = (E[])Enum.GetValues(typeof(E));
			return string.Join(separator, values.Select(e => e.ToString()));
		}
	}
}
