using System;

#pragma warning disable CA1306
#pragma warning disable CA1308
#pragma warning disable CA1310

namespace Cyvinix.Core1.Common.Extensions
{
	public static class StringExtensions
	{
		/// <summary>
		/// Enum.Parse throws on null, empty or unknown names. Use ParseEnumOrDefault for a
		/// non-throwing version.
		/// </summary>
		public static T ParseEnum<T>(this string value, bool ignoreCase = false) where T : Enum
		{
			return (T)Enum.Parse(typeof(T), value, ignoreCase);
		}

		/// <param name="value">Value.</param>
		/// <typeparam name="T">Enum type.</typeparam>
		public static T ParseEnumOrDefault<T>(this string value, bool ignoreCase = false)
			where T : struct, Enum
		{
			return value.ParseEnumOrDefault(default(T), ignoreCase);
		}

		/// <param name="value">Value.</param>
		/// <param name="default">Default.</param>
		/// <typeparam name="T">Enum type.</typeparam>
		public static T ParseEnumOrDefault<T>(this string value, T @default, bool ignoreCase = false)
			where T : struct, Enum
		{
			// Enum.TryParse also accepts numeric strings, including values that no member defines.
			if (!Enum.TryParse<T>(value, ignoreCase, out var result))
			{
				return @default;
			}
			return result;
		}

		/// <inheritdoc cref="Enum.TryParse{TEnum}(string, out TEnum)" />
		public static bool TryParseEnum<T>(this string value, out T result) where T : struct, Enum
		{
			return Enum.TryParse(value, out result);
		}

		/// <typeparam name="T">The value type must be an `Enum`.</typeparam>
		/// <inheritdoc cref="Enum.TryParse{TEnum}(string, bool, out TEnum)" />
		public static bool TryParseEnum<T>(this string value, bool ignoreCase, out T result) where T : struct, Enum
		{
			return Enum.TryParse(value, ignoreCase, out result);
		}

		/// <returns>Lowercased path with backslashes replaced by forward slashes (`'\' -> '/'`).</returns>
		public static string ToInvariantPath(this string path)
		{
			// The path is lowercased before the slashes are replaced, so two paths that differ
			// only in case map to the same key.
			return path.ToLowerInvariant().Replace("\\", "/");
		}
	}
}
