/*
 * Extension helpers over ProfanityFilterSettings that classify, normalize, split and trim text one
 * UTF-16 char at a time. Each code is formatted with X4 (uppercase, at least four digits) before
 * it is checked against the settings' collections. As a result, a surrogate pair is handled as two
 * separate codes. NormalizeSymbolCode maps a code through the settings' replacement rules, and
 * SplitString uses it to decide where pieces break. The other helpers replace, trim or collapse
 * characters using the raw codes.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace CyvaNex.Common.ProfanityFilter
{
	public static class ProfanityFilterUtils
	{
		/// <summary>
		/// Each maximal run of non-textual chars becomes a single copy of the replacement. For
		/// example, with only letters textual and "*" as replacement, "a!!b c" becomes "a*b*c".
		/// Null or empty text is returned unchanged.
		/// </summary>
		public static string ReplaceGroupsNonTextualSymbols(this ProfanityFilterSettings settings, string text, string replacement)
		{
			if (string.IsNullOrEmpty(text))
			{
				return text;
			}

			var sb = new StringBuilder();
			var alreadyAddedReplacement = false;

			foreach (var c in text)
			{
				if (settings.IsSymbolTextual(c))
				{
					alreadyAddedReplacement = false;
					sb.Append(c);
				}
				else
				{
					if (!alreadyAddedReplacement)
					{
						alreadyAddedReplacement = true;
						sb.Append(replacement);
					}
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Splits by the normalized class, but each piece keeps the original chars. With digits 0-9
		/// and letters as word chars, "ab12-c" gives "ab", "12", "-", "c". Empty text yields one
		/// empty string.
		/// </summary>
		public static List<string> SplitString(this ProfanityFilterSettings settings, string text)
		{
			StringBuilder sb = new StringBuilder();
			List<string> result = new List<string>();
			int? prevC = null;

			foreach (var c in text)
			{
				int cNormal = settings.NormalizeSymbolCode(c, false);
				if (prevC != null)
				{
					// The third clause starts a new piece before any char that is neither word nor
					// digit. The class-change clauses then also split after it.
					if (settings.IsSymbolDigit(cNormal) != settings.IsSymbolDigit(prevC.Value) ||
						settings.IsSymbolWord(cNormal) != settings.IsSymbolWord(prevC.Value) ||
						(!settings.IsSymbolWord(cNormal) && !settings.IsSymbolDigit(cNormal)))
					{
						result.Add(sb.ToString());
						sb.Clear();
					}
				}

				prevC = cNormal;
				sb.Append(c);
			}

			result.Add(sb.ToString());

			return result;
		}

		public static bool IsSymbolDigit(this ProfanityFilterSettings settings, int symbolCode)
		{
			return settings.DigitChars.Check(symbolCode.ToString("X4"));
		}

		public static bool IsSymbolWord(this ProfanityFilterSettings settings, int symbolCode)
		{
			return settings.WordChars.Check(symbolCode.ToString("X4"));
		}

		private static bool IsSymbolSpecial(this ProfanityFilterSettings settings, int symbolCode)
		{
			return settings.SpecialChars.Check(symbolCode.ToString("X4"));
		}

		public static bool IsSymbolTextual(this ProfanityFilterSettings settings, int symbolCode)
		{
			var symbol = symbolCode.ToString("X4");
			return settings.DigitChars.Check(symbol)
				|| settings.WordChars.Check(symbol)
				|| settings.SpecialChars.Check(symbol);
		}

		/// <summary>
		/// The first matching single-char range wins. Otherwise the first matching offset range is
		/// used, and otherwise the exact pair. An optional pair is then applied to that result. For
		/// example, with pair 0030→004F and optional 004F→006F, the result is 006F, or 004F when
		/// optional replacement is disallowed.
		/// </summary>
		public static int NormalizeSymbolCode(this ProfanityFilterSettings settings, int symbolCode, bool optionalReplacementAllowed = true)
		{
			int? s = null;

			foreach (var singleCharRangeReplacement in settings.SingleCharRangeReplacements)
			{
				if (singleCharRangeReplacement.CharRange.Check(symbolCode.ToString("X4")))
				{
					s = int.Parse(singleCharRangeReplacement.ReplaceByCharHex, NumberStyles.HexNumber);
					break;
				}
			}

			if (s == null)
			{
				foreach (var offsetRangeReplacement in settings.OffsetRangeReplacements)
				{
					if (offsetRangeReplacement.CharRange.Check(symbolCode.ToString("X4")))
					{
						// The parsed offset is subtracted from the code: with Offset "FEE0", code
						// FF21 becomes 0041.
						s = symbolCode - int.Parse(offsetRangeReplacement.Offset, NumberStyles.HexNumber);
						break;
					}
				}
			}

			if (s == null)
			{
				if (settings.ReplacementCharHexPairs.TryGetValue(symbolCode.ToString("X4"), out var newSymbol))
				{
					s = int.Parse(newSymbol, NumberStyles.HexNumber);
				}
			}
			
			if (optionalReplacementAllowed)
			{
				if (settings.OptionalReplacementCharHexPairs.TryGetValue(s != null ? s.Value.ToString("X4") : symbolCode.ToString("X4"), out var newSymbol))
				{
					s = int.Parse(newSymbol, NumberStyles.HexNumber);
				}
			}

			return s ?? symbolCode;
		}

		/// <summary>
		/// Strips leading and trailing non-textual chars, or only spaces when onlySpace is set, and
		/// keeps everything in between. For example, "  hi! " with onlySpace gives "hi!". Null or
		/// empty input returns null. If every char is stripped, startIndex reaches the length and
		/// an empty string is returned.
		/// </summary>
		public static string TrimText(this ProfanityFilterSettings settings, string inString, bool onlySpace = false)
		{
			if (string.IsNullOrEmpty(inString))
			{
				return null;
			}

			var startIndex = 0;
			var endIndex = -1;
			var textStarted = false;

			for (var i = 0; i < inString.Length; i++)
			{
				var c = inString[i];

				if ((onlySpace && c <= 0x7F && c == ' ') || (!onlySpace && !settings.IsSymbolTextual(c)))
				{
					if (!textStarted)
					{
						startIndex++;
					}
				}
				else
				{
					textStarted = true;
					endIndex = i;
				}
			}

			if (endIndex >= 0)
			{
				return inString.Substring(startIndex, endIndex - startIndex + 1);
			}

			return inString.Substring(startIndex);
		}

		/// <summary>
		/// Collapses only consecutive identical chars, compared case-sensitively: "aaabba" becomes
		/// "aba". Null or empty input returns null.
		/// </summary>
		public static string RemoveRepeatedSymbols(string inString)
		{
			if (string.IsNullOrEmpty(inString))
			{
				return null;
			}

			char? prevC = null;
			var sb = new StringBuilder();

			foreach (var c in inString)
			{
				if (prevC != c)
				{
					sb.Append(c);
				}
				prevC = c;
			}

			return sb.ToString();
		}
	}
}
