/*
 * Censors a text in two passes: first the text is split into word items and checked against the
 * word dictionaries, then the result is split into single characters and checked against the
 * symbol dictionaries. Each pass builds a FilteredWordsCollection, which first flags the items a
 * white trie accepts, then runs FiltrateStep with one or two black tries to mark items for
 * replacement. BuildResult then joins the items back, putting one replacement string in place of
 * each run of marked items. The white flag keeps an item from being marked on its own, but not
 * from being marked together with unflagged neighbours in a matched chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Cyvinix.Core1.Common.PrefixTrees;
using Cyvinix.Core1.Common.TrieNet;
using JetBrains.Annotations;


namespace CyvaNex.Common.ProfanityFilter {
	public static class ProfanityFilterFiltrationLogic {
		/// <summary>
		/// Bundles the settings, tries and replacement strings so both passes take a single ref
		/// argument instead of eight separate ones.
		/// </summary>
		private struct Params {
			[NotNull] public ProfanityFilterSettings settings;
			[NotNull] public PatriciaVoidTrie whiteWordsTrie;
			[NotNull] public PatriciaVoidTrie blackWordsTrie;
			[NotNull] public PatriciaVoidTrie blackWordsStrictlyTrie;
			[NotNull] public string wordsReplacement;
			[NotNull] public PatriciaVoidTrie whiteSymbolsTrie;
			[NotNull] public PatriciaVoidTrie blackSymbolsTrie;
			[NotNull] public string symbolsReplacement;
		}


		public static bool TryFilter(string text, [NotNull] ProfanityFilterSettings settings, [NotNull] PatriciaVoidTrie whiteWordsTrie, [NotNull] PatriciaVoidTrie blackWordsTrie,
			[NotNull] PatriciaVoidTrie blackWordsStrictlyTrie, [NotNull] PatriciaVoidTrie whiteSymbolsTrie, [NotNull] PatriciaVoidTrie blackSymbolsTrie, [NotNull] string wordsReplacement,
			[NotNull] string symbolsReplacement, out string result) {
			Params parameters = new Params {
				settings = settings,
				whiteWordsTrie = whiteWordsTrie,
				blackWordsTrie = blackWordsTrie,
				blackWordsStrictlyTrie = blackWordsStrictlyTrie,
				wordsReplacement = wordsReplacement,
				whiteSymbolsTrie = whiteSymbolsTrie,
				blackSymbolsTrie = blackSymbolsTrie,
				symbolsReplacement = symbolsReplacement
			};
			// Null or empty text is returned as it is and reported as unchanged, before any trie
			// is consulted.
			if (String.IsNullOrEmpty(text)) {
				result = text;
				return false;
			}

			// The symbol pass runs on the output of the word pass, so replacement strings already
			// put in for words are also split into characters and checked against the symbol
			// tries.
			bool hasChangedWords = TryFilterWords(text, out text, ref parameters);
			bool hasChangedInserts = TryFilterInserts(text, out text, ref parameters);
			result = text;
			// True if either pass put in at least one replacement.
			return hasChangedWords || hasChangedInserts;
		}

		private static bool TryFilterWords(string innerText, out string innerResult, ref Params args) {
			if (String.IsNullOrEmpty(innerText)) {
				innerResult = innerText;
				return false;
			}

			List<string> words = ProfanityFilterUtils.SplitString(args.settings, innerText);
			// Word pass: the items come from SplitString, and the white trie runs with the
			// partial-input search on.
			FilteredWordsCollection filteredWordsCollection = new FilteredWordsCollection(words, args.settings, args.whiteWordsTrie, true);
			// The first black step uses the looser checks: partial-input search, repeated symbols
			// removed, and only items that start with a textual symbol can start a match.
			filteredWordsCollection.FiltrateStep(args.settings, args.blackWordsTrie, true, true, true);
			// The strict trie only gets chained and whole-item matches on the normalized items,
			// with nothing collapsed or skipped.
			filteredWordsCollection.FiltrateStep(args.settings, args.blackWordsStrictlyTrie, false, false, false);
			bool hasChanged;
			(innerResult, hasChanged) = filteredWordsCollection.BuildResult(args.wordsReplacement);
			return hasChanged;
		}

		private static bool TryFilterInserts(string innerText, out string innerResult, ref Params args) {
			if (String.IsNullOrEmpty(innerText)) {
				innerResult = innerText;
				return false;
			}

			// Symbol pass: every character becomes its own item, so a chained match here spans
			// consecutive characters.
			List<string> words = innerText.Select(t => t.ToString()).ToList();
			FilteredWordsCollection filteredWordsCollection = new FilteredWordsCollection(words, args.settings, args.whiteSymbolsTrie, true);
			filteredWordsCollection.FiltrateStep(args.settings, args.blackSymbolsTrie, false, false, false);
			bool hasChanged;
			(innerResult, hasChanged) = filteredWordsCollection.BuildResult(args.symbolsReplacement);
			return hasChanged;
		}


		/// <summary>
		/// Holds one tuple per item in input order. All marking rewrites tuples in place, and
		/// BuildResult reads only src and the last flag.
		/// </summary>
		private class FilteredWordsCollection {
			// Значения: исходное слово, нормализованное слово, очищенное от символов не букв и цифр слово, значение определяющее, что в словах это слово цензурируем, флаг, нужно ли цензурировать это слово из-за
			// того что оно в словах
			[NotNull] private readonly List<(string src, string lower, string cleared, bool needToCensorWord, bool needToCensorText)> words;


			public FilteredWordsCollection([NotNull] List<string> words, [NotNull] ProfanityFilterSettings settings, [NotNull] PatriciaVoidTrie whiteWordsTrie,
				bool partOfInputWordAlgorithmEnabled) {
				// Each item keeps its source text for output, a lower-cased copy for the white
				// check, and a cleared copy for the black checks, in which each lower-cased char
				// is mapped through NormalizeSymbolCode. Both flags start false.
				this.words = new List<(string src, string lower, string cleared, bool needToCensorWord, bool needToCensorText)>(words.Count);
				foreach (string word in words) {
					string lower = word.ToLower();
					this.words.Add((word, lower, String.Join("", lower.Select(symbol => (char) ProfanityFilterUtils.NormalizeSymbolCode(settings, symbol, true))), false, false));
				}

				RemoveIncorrectProfanesInWhiteWords();

				// Sets the fourth flag on the items the white trie accepts: either an item alone,
				// a chain of following items joined to it, or, with the partial-input search on, a
				// remainder left after stripping matched prefixes.
				void RemoveIncorrectProfanesInWhiteWords() {
					if (whiteWordsTrie.IsEmpty()) {
						return;
					}

					for (int i = 0; i < this.words.Count; i++) {
						// Non-textual symbol groups are replaced with spaces by
						// ReplaceGroupsNonTextualSymbols, and items that end up empty are skipped.
						string strWord = ProfanityFilterUtils.ReplaceGroupsNonTextualSymbols(settings, this.words[i].lower, " ");
						if (strWord.Length <= 0) {
							continue;
						}

						TrieAnalysisResult analysisResult = whiteWordsTrie.Analyze(strWord);
						bool wordChanged = false;
						if (analysisResult.WordIsPartOfDict) {
							string word = strWord;
							bool wordStartedFromSeparatorSymbol = false;
							for (int j = i + 1; j < this.words.Count; j++) {
								string curWord = ProfanityFilterUtils.ReplaceGroupsNonTextualSymbols(settings, this.words[j].lower, " ");
								if (curWord.Length <= 0) {
									continue;
								}

								// After an appended item that began with a non-textual symbol,
								// further items that also begin with one are skipped. Example:
								// items A, S1, S2, B, where S1 and S2 start with non-textual
								// symbols, are tried as A+S1, then A+S1+B.
								bool isWordStartedFromTextSymbol = !wordStartedFromSeparatorSymbol || ProfanityFilterUtils.IsSymbolTextual(settings, curWord[0]);
								if (!isWordStartedFromTextSymbol) {
									continue;
								}

								wordStartedFromSeparatorSymbol = !ProfanityFilterUtils.IsSymbolTextual(settings, curWord[0]);
								word += curWord;
								TrieAnalysisResult result = whiteWordsTrie.Analyze(word);
								// A full match flags every item from i to j, including the skipped
								// separators, and the outer loop resumes after j.
								if (result.FullMatch) {
									// Нашли слово (цепочку обфусцированных слов) в словаре. Отменяем для всех
									for (int k = i; k <= j; k++) {
										(string src, string lower, string cleared, _, bool needToCensorText) = this.words[k];
										this.words[k] = (src, lower, cleared, true, needToCensorText);
									}

									i = j;
									wordChanged = true;
									break;
								}

								// Stop extending once the joined text can no longer lead to a
								// dictionary word, or the trie made no progress.
								if (!result.WordIsPartOfDict || result.Depth <= 0) {
									break;
								}
							}
						}

						if (wordChanged) {
							continue;
						}

						// No chain matched, so fall back to checking the item alone.
						if (analysisResult.FullMatch) {
							(string src, string lower, string cleared, _, bool needToCensorText) = this.words[i];
							this.words[i] = (src, lower, cleared, true, needToCensorText);
						} else if (partOfInputWordAlgorithmEnabled && analysisResult.IsPartOfInputWord) {
							// Drop the first Depth characters and keep checking what is left, so a
							// white word inside a longer item still flags the whole item. The loop
							// ends on a full match, or when no partial match or no progress (Depth
							// of zero) remains.
							string word = strWord.Substring(analysisResult.Depth);
							while (!String.IsNullOrEmpty(word)) {
								TrieAnalysisResult result = whiteWordsTrie.Analyze(word);
								if (result.FullMatch) {
									(string src, string lower, string cleared, _, bool needToCensorText) = this.words[i];
									this.words[i] = (src, lower, cleared, true, needToCensorText);
									break;
								}

								if (!result.IsPartOfInputWord || result.Depth <= 0) {
									break;
								}

								word = word.Substring(result.Depth);
							}
						}
					}
				}
			}

			// Фильтрует слова, разбитые на части
			public void FiltrateStep([NotNull] ProfanityFilterSettings settings, [CanBeNull] PatriciaVoidTrie blackTrie,
				bool partOfInputWordAlgorithmEnabled, bool removeRepeatedSymbols, bool checkOnlyTextSymbols) {
				// A missing or empty black trie leaves every item untouched.
				if (blackTrie == null || blackTrie.IsEmpty()) {
					return;
				}

				for (int i = 0; i < words.Count; i++) {
					(string src, string lower, string cleared, _, _) = words[i];
					string curWord = removeRepeatedSymbols ? ProfanityFilterUtils.RemoveRepeatedSymbols(cleared) : cleared;
					if (curWord.Length <= 0 || !CheckCurWord(curWord)) {
						continue;
					}

					TrieAnalysisResult analysisResult = blackTrie.Analyze(curWord);
					(bool wordChangedByCheckingFromStart, int curIndexByChecking) = FiltrateFromStart(analysisResult, curWord, i);
					if (wordChangedByCheckingFromStart) {
						if (curIndexByChecking >= i) {
							i = curIndexByChecking;
						}

						continue;
					}

					wordChangedByCheckingFromStart = FiltrateFromStartFull(analysisResult, i);
					if (wordChangedByCheckingFromStart) {
						continue;
					}

					// Поиск для слов, которые ввели с несколькими хотя бы одним нецензурными символами
					if (partOfInputWordAlgorithmEnabled) {
						(bool result, int curIndexByInputWordChecking) = FiltrateForInputWord(analysisResult, curWord, i);
						if (result && curIndexByInputWordChecking >= i) {
							i = curIndexByInputWordChecking;
						}
					}
				}

				bool CheckCurWord(string word) => !checkOnlyTextSymbols || ProfanityFilterUtils.IsSymbolTextual(settings, word[0]);

				// Проверка распоясавшихся слов
				(bool wordsIsChanged, int curIndex) FiltrateFromStart(TrieAnalysisResult result, [NotNull] string curWord, int curIndex) {
					if (!result.WordIsPartOfDict) {
						return (false, int.MaxValue);
					}

					bool wordsIsChanged = false;

					// The chain never ends at curIndex itself, because the loop starts at the next
					// item, so any match found here covers at least two items.
					int wordLastIndexChanged = int.MaxValue;
					string word = curWord;
					// Помечаем повторы, которые не учитывались при цензурировании, а только для проверки, что это слово, например zzz, но слове zzzz
					var needToCensorIndexes = new HashSet<int>();
					for (int i = curIndex + 1; i < words.Count; i++) {
						if (!CheckCurWord(words[i].cleared)) {
							continue;
						}

						string cleared = removeRepeatedSymbols ? ProfanityFilterUtils.RemoveRepeatedSymbols(word) : word;
						word += words[i].cleared;
						if (removeRepeatedSymbols) {
							word = ProfanityFilterUtils.RemoveRepeatedSymbols(word);
							// With repeat removal, if the joined text equals the new item alone,
							// the earlier items only repeated its symbols and are listed. If it
							// equals the text before joining, the new item only repeated symbols
							// and is listed.
							if (word == ProfanityFilterUtils.RemoveRepeatedSymbols(words[i].cleared)) {
								// Добавляем все предыдущие
								for (int j = curIndex; j < i; j++) {
									needToCensorIndexes.Add(j);
								}
							} else if (word == cleared) {
								needToCensorIndexes.Add(i);
							}
						}

						TrieAnalysisResult curRes = blackTrie.Analyze(word);
						// Extending goes on after a full match, so the longest match wins.
						// Example: black word 'abcd', items 'ab', 'cd': 'abcd' matches at index 1,
						// so indexes 0 to 1 get marked.
						if (curRes.FullMatch) {
							// Далеко проверяем только полные совпадения
							wordLastIndexChanged = i;
						}

						if (!curRes.WordIsPartOfDict) {
							break;
						}
					}

					if (wordLastIndexChanged < int.MaxValue) {
						// The whole range, white-flagged items included, is marked only if at
						// least one item in it is neither white-flagged nor listed. Even when
						// nothing is marked, the full match is still reported, so the caller skips
						// the range.
						bool needToChange = false;
						for (int i = curIndex; i <= wordLastIndexChanged; i++) {
							(string src, string lower, string cleared, bool needToCensor, _) = words[i];
							if (needToCensor || needToCensorIndexes.Contains(i)) {
								continue;
							}

							needToChange = true;
							break;
						}

						if (needToChange) {
							for (int i = curIndex; i <= wordLastIndexChanged; i++) {
								(string src, string lower, string cleared, bool needToCensor, _) = words[i];
								words[i] = (src, lower, cleared, needToCensor, true);
							}
						}

						wordsIsChanged = true;
					}

					return (wordsIsChanged, wordLastIndexChanged);
				}

				// Проверка прям полного совпадения
				bool FiltrateFromStartFull(TrieAnalysisResult result, int curIndex) {
					// A full match on the item alone marks it unless the white trie flagged it.
					// Either way true is returned, so the partial-input search does not run for
					// this item.
					if (!result.FullMatch) {
						return false;
					}

					(string src, string lower, string cleared, bool needToCensor, _) = words[curIndex];
					if (!needToCensor) {
						words[curIndex] = (src, lower, cleared, needToCensor, true);
					}

					return true;
				}

				// Поиск для слов, которые размазывают на много символов например тт    о    ллллл   бб    аа    ккк
				(bool wordIsChanged, int wordLastChangedIndex) FiltrateForInputWord(TrieAnalysisResult result, [NotNull] string curWord, int curIndex) {
					if (!result.IsPartOfInputWord) {
						return (false, int.MaxValue);
					}

					bool wordIsChanged = false;

					int wordLastIndexChanged = int.MaxValue;
					// Starts from what remains after the first Depth characters, looking for a
					// black word that begins inside the item. While the text is a dictionary
					// prefix, the next item's cleared text is appended; items failing CheckCurWord
					// are passed over but still fall inside the marked range.
					string word = curWord.Substring(result.Depth);
					int i = curIndex;
					while (!String.IsNullOrEmpty(word)) {
						result = blackTrie.Analyze(word);
						if (result.FullMatch) {
							wordLastIndexChanged = i;
							break;
						}

						if (result.WordIsPartOfDict) {
							++i;
							// Running past the last item ends the search with no match.
							if (i >= words.Count) {
								break;
							}

							if (CheckCurWord(words[i].cleared)) {
								word += words[i].cleared;
								word = removeRepeatedSymbols ? ProfanityFilterUtils.RemoveRepeatedSymbols(word) : word;
							}
						} else if (result.IsPartOfInputWord && result.Depth > 0) {
							word = word.Substring(result.Depth);
						} else {
							break;
						}
					}

					if (wordLastIndexChanged < int.MaxValue) {
						bool needToChange = false;
						// Same rule as the chain check, but without the repeat list: the range is
						// marked only if some item in it lacks the white flag.
						for (int j = curIndex; j <= wordLastIndexChanged; j++) {
							(_, _, _, bool needToCensor, _) = words[j];
							if (needToCensor) {
								continue;
							}

							needToChange = true;
							break;
						}

						if (needToChange) {
							for (int j = curIndex; j <= wordLastIndexChanged; j++) {
								(string src, string lower, string cleared, bool needToCensor, bool _) = words[j];
								words[j] = (src, lower, cleared, needToCensor, true);
							}
						}

						wordIsChanged = true;
					}

					return (wordIsChanged, wordLastIndexChanged);
				}
			}

			/// <summary>
			/// Marked items are dropped, and each run of consecutive marked items yields a single
			/// replacement. Example: items 'a', 'b', 'c', 'd' with b and c marked and replacement
			/// '***' give ('a***d', true).
			/// </summary>
			public (string result, bool hasCensoredWord) BuildResult([NotNull] string replacement) {
				StringBuilder result = new StringBuilder();
				bool censoredAnyWord = false;
				bool isCensoredPrev = false;
				foreach ((string src, _, _, _, bool needToCensorText) in words) {
					if (needToCensorText) {
						if (!isCensoredPrev) {
							isCensoredPrev = true;
							result.Append(replacement);
							censoredAnyWord = true;
						}
					} else {
						isCensoredPrev = false;
						result.Append(src);
					}
				}

				return (result.ToString(), censoredAnyWord);
			}
		}
	}
}
