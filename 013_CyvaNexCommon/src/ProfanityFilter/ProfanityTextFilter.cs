/*
 * A serializable text filter that passes the text and two replacement strings, one for words and
 * one for symbols, to the profanity filter manager singleton. The manager reports the filtered
 * text and a success flag through the callback. Both replacements default to "***".
 */
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;
using System;

namespace CyvaNex.Common.ProfanityFilter
{
	[TangerineTooltip("Фильтр, который заменяет матерные слова\n" +
	                  "Filter that replaces swear words")]
	public class ProfanityTextFilter : ITextFilter
	{
		public void FilterText(string text, Action<(string result, bool success)> onDone)
		{
			ProfanityFilterManager.Instance.TryFilterText(text, WordsReplacementText, SymbolsReplacementText, onDone);
		}

		[YuzuMember]
		[TangerineTooltip("Текст, на который заменить найденный мат\n" +
		                  "The text to replace the found filthy word with")]
		public string WordsReplacementText { get; [Obsolete("Yuzu Only")] set; } = "***";
		
		[YuzuMember]
		[TangerineTooltip("Текст, на который заменить найденный мат\n" +
		                  "The text to replace the found filthy word with")]
		public string SymbolsReplacementText { get; [Obsolete("Yuzu Only")] set; } = "***";
	}
}
