/*
 * Serializable configuration that classifies characters and maps them to other characters, with
 * every character written as a hexadecimal code point string. CharRange tests one code against two
 * bounds, each of which can be inclusive, exclusive or open. CharsCollection joins several ranges
 * with a list of single codes. The replacement dictionaries and lists say which codes
 * NormalizeSymbolCode turns into which. DigitChars, WordChars and SpecialChars define the three
 * classes that ProfanityFilterUtils uses to split, trim and replace text.
 */
using Lime;
using Yuzu;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace CyvaNex.Common.ProfanityFilter
{
	[TangerineRegisterNode(CanBeRoot = true)]
	[TangerineMenuPath("Custom/Filtering/")]
	public class ProfanityFilterSettings : Frame
	{
		[TangerineTooltip("Для указания диапазона символов и проверки включения их в диапазон.\n" +
		                  "For specifying a range of characters and checking for inclusion in the range.")]
		public class CharRange
		{
			/// <summary>
			/// Include keeps the bound in the range, Exclude leaves it out, and Infinity ignores
			/// the bound's value, so that side of the range is unbounded.
			/// </summary>
			public enum EntryType
			{
				/// <summary>
				/// вкл.
				/// </summary>
				Include,

				/// <summary>
				/// искл.
				/// </summary>
				Exclude,

				/// <summary>
				/// в инфнч.
				/// </summary>
				Infinity
			}

			[YuzuMember]
			[TangerineTooltip("Начальный символ в диапазоне символов в 16-ричном формате, например, 002B или 1D5324.\n" +
			                  "Starting character in a range of characters in hexadecimal format, such as 002B or 1D5324.")]
			public string FirstCharHex { get; [Obsolete("Yuzu Only")] set; }

			[YuzuMember]
			[TangerineTooltip("Тип вхождения для начального символа.\n" +
			                  "The entry type for the start character.")]
			public EntryType FirstCharEntryType { get; [Obsolete("Yuzu Only")] set; }

			[YuzuMember]
			[TangerineTooltip("Последний символ в диапазоне символов в 16-ричном формате, например, 002B или 1D5324.\n" +
			                  "The last character in a range of characters in hexadecimal, such as 002B or 1D5324.")]
			public string LastCharHex { get; [Obsolete("Yuzu Only")] set; }

			[YuzuMember]
			[TangerineTooltip("Тип вхождения для последнего символа.\n" +
			                  "The entry type for the last character.")]
			public EntryType LastCharEntryType { get; [Obsolete("Yuzu Only")] set; }

			/// <summary>
			/// Parses the symbol and both bounds as hex and picks the comparison from the pair of
			/// entry types. For example, with First "0041" Include and Last "005A" Exclude, "0041"
			/// gives 65 &gt;= 65, which is true, and "005A" gives 90 &lt; 90, which is false. Case
			/// and zero padding do not matter here, because the values are compared as numbers.
			/// </summary>
			public bool Check(string symbol)
			{
				var symbolValue = int.Parse(symbol, NumberStyles.HexNumber);
				// A missing bound falls back to the extreme int value. A null LastCharHex with
				// Include therefore behaves like an open upper end: symbolValue <= int.MaxValue is
				// true for every value.
				var lastCharValue = LastCharHex != null ? int.Parse(LastCharHex, NumberStyles.HexNumber) : int.MaxValue;
				var firstCharValue = FirstCharHex != null ? int.Parse(FirstCharHex, NumberStyles.HexNumber) : int.MinValue;

				switch (LastCharEntryType)
				{
					case EntryType.Include:
						switch (FirstCharEntryType)
						{
							case EntryType.Infinity:
								return symbolValue <= lastCharValue;
							case EntryType.Include:
								return symbolValue >= firstCharValue && symbolValue <= lastCharValue;
							case EntryType.Exclude:
								return symbolValue > firstCharValue && symbolValue <= lastCharValue;
							default:
								// These throws are reached only when an entry type field holds a
								// value outside the enum.
								throw new ArgumentOutOfRangeException();
						}
					case EntryType.Exclude:
						switch (FirstCharEntryType)
						{
							case EntryType.Infinity:
								return symbolValue < lastCharValue;
							case EntryType.Include:
								return symbolValue >= firstCharValue && symbolValue < lastCharValue;
							case EntryType.Exclude:
								return symbolValue > firstCharValue && symbolValue < lastCharValue;
							default:
								throw new ArgumentOutOfRangeException();
						}
					case EntryType.Infinity:
						switch (FirstCharEntryType)
						{
							case EntryType.Infinity:
								return true;
							case EntryType.Include:
								return symbolValue >= firstCharValue;
							case EntryType.Exclude:
								return symbolValue > firstCharValue;
							default:
								throw new ArgumentOutOfRangeException();
						}
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		[TangerineTooltip("Для указания диапазонов символов и проверки включения их в диапазон.\n" +
		                  "To specify ranges of characters and to check if they are included in the range.")]
		public class CharsCollection
		{
			[YuzuMember]
			[TangerineTooltip("Диапазоны символов.\n" +
			                  "Character ranges.")]
			public List<CharRange> CharRanges { get; [Obsolete("Yuzu Only")] set; } = new List<CharRange>();

			[YuzuMember]
			[TangerineTooltip("Список одиночных символов в 16-ричном формате, например, 002B или 1D5324.\n" +
			                  "A list of single characters in hexadecimal format, such as 002B or 1D5324.")]
			public List<string> SingleCharHexes { get; [Obsolete("Yuzu Only")] set; } = new List<string>();

			/// <summary>
			/// A symbol matches if any range contains it or any single code equals it. Empty lists
			/// give false. Single codes are compared as strings, not numbers, so "2B" does not
			/// match the "002B" that the utils produce with X4. Entries must therefore be uppercase
			/// and padded to at least four digits.
			/// </summary>
			public bool Check(string symbol)
			{
				return CharRanges.Any(charValueRange => charValueRange.Check(symbol))
				       || SingleCharHexes.Any(c => c == symbol);
			}
		}

		[YuzuMember]
		[TangerineTooltip("Пары символов, какой заменить на какой, в 16-ричном формате, например, 002B или 1D5324.\n" +
		                  "Pairs of characters, which to replace with which, in hexadecimal format, for example, 002B or 1D5324.")]
		public Dictionary<string, string> ReplacementCharHexPairs { get; [Obsolete("Yuzu Only")] set; } = new Dictionary<string, string>();

		/// <summary>
		/// Maps every code inside CharRange to another code by a fixed hex offset.
		/// NormalizeSymbolCode applies it only when no SingleCharRangeReplacement matched.
		/// </summary>
		[TangerineTooltip("Описание замены символа из интервала на другой символ, путем смещения на заданное значение\n" +
		                  "Description of replacing a character from an interval with another character, by shifting by a given value")]
		public class OffsetRangeReplacement
		{
			[YuzuMember]
			[TangerineTooltip("Диапазон символов при попадании в который, символ будет заменен.\n" +
			                  "The range of characters that, if hit, the character will be replaced with.")]
			public CharRange CharRange { get; [Obsolete("Yuzu Only")] set; }

			[YuzuMember]
			[TangerineTooltip("Смещение, которое прибавить к исходному символу, чтобы получить символ на который произойдет замена,\n" +
			                  "в 16-ричном формате, например, 002B или 1D5324.\n" +
			                  "The offset to add to the original character to get the character to be replaced with\n" +
			                  "in hexadecimal format, for example, 002B or 1D5324.")]
			public string Offset { get; [Obsolete("Yuzu Only")] set; }
		}

		/// <summary>
		/// List order matters, because NormalizeSymbolCode stops at the first entry whose range
		/// contains the code.
		/// </summary>
		[YuzuMember]
		[TangerineTooltip("Список замен путем смещения\n" +
		                  "List of substitutions by displacement")]
		public List<OffsetRangeReplacement> OffsetRangeReplacements { get; [Obsolete("Yuzu Only")] set; } = new List<OffsetRangeReplacement>();

		/// <summary>
		/// Maps every code inside CharRange to the single code ReplaceByCharHex. These rules are
		/// tried before every other replacement, and the first matching entry wins.
		/// </summary>
		[TangerineTooltip("Описание замены интервала символов одним символом.\n" +
		                  "Description of replacing a character interval with a single character.")]
		public class SingleCharRangeReplacement
		{
			[YuzuMember]
			[TangerineTooltip("Диапазон символов при попадании в который, символ будет заменен.\n" +
			                  "The range of characters that, if hit, the character will be replaced with.")]
			public CharRange CharRange { get; [Obsolete("Yuzu Only")] set; }

			[YuzuMember]
			[TangerineTooltip("Символ на который будет заменен символ, попавший в диапазон,\n" +
			                  "в 16-ричном формате, например, 002B или 1D5324.\n" +
			                  "The character that will be replaced by a character in the range,\n" +
			                  "in hexadecimal format, for example, 002B or 1D5324.")]
			public string ReplaceByCharHex { get; [Obsolete("Yuzu Only")] set; }
		}

		[YuzuMember]
		[TangerineTooltip("Список замен диапазона символов на один\n" +
		                  "List of replacements for a range of characters by one")]
		public List<SingleCharRangeReplacement> SingleCharRangeReplacements { get; [Obsolete("Yuzu Only")] set; } = new List<SingleCharRangeReplacement>();

		/// <summary>
		/// Applied last, to the code the other rules produced (or to the original code if none
		/// matched), and only when the caller allows optional replacement. SplitString passes
		/// false, so these pairs never affect how text is split.
		/// </summary>
		[YuzuMember]
		[TangerineTooltip("Опциональные пары символов, какой заменить на какой, в 16-ричном формате, например, 002B или 1D5324.\n" +
		                  "Optional character pairs, which to replace with which, in hexadecimal format, such as 002B or 1D5324.")]
		public Dictionary<string, string> OptionalReplacementCharHexPairs { get; [Obsolete("Yuzu Only")] set; } = new Dictionary<string, string>();

		/// <summary>
		/// Runs of digits and runs of word characters become separate pieces in SplitString,
		/// because a change in either class starts a new piece.
		/// </summary>
		[YuzuMember]
		[TangerineTooltip("Диапазон числовых символов\n" +
		                  "Range of numeric characters")]
		public CharsCollection DigitChars { get; [Obsolete("Yuzu Only")] set; } = new CharsCollection();

		[YuzuMember]
		[TangerineTooltip("Диапазон словесных символов.\n" +
		                  "Range of word characters.")]
		public CharsCollection WordChars { get; [Obsolete("Yuzu Only")] set; } = new CharsCollection();

		/// <summary>
		/// Characters in this set count as textual, so they are neither trimmed nor replaced as
		/// non-textual. Unless they are also in DigitChars or WordChars, SplitString puts each one
		/// into a piece of its own.
		/// </summary>
		[YuzuMember]
		[TangerineTooltip("Специальные символы. Будут выделяться в отдельную группу от WordChars," +
		                  "т.к. они могут быть использованы и как часть слова ( например, fu(k ) и как разделители слов.\n" +
		                  "Special characters. Will be allocated in a separate group from WordChars," +
		                  "since they can be used both as part of a word (e.g. fu (k) and as word separators.")]
		public CharsCollection SpecialChars { get; [Obsolete("Yuzu Only")] set; } = new CharsCollection();
	}
}
