/*
 * A scene node that holds the resource paths the profanity filter needs: one settings scene and
 * five binary dictionaries. Those dictionaries are black words, strictly black words, white words,
 * black symbols and white symbols. It has no logic. Each path is serialized and shown in the
 * editor as a static file property restricted to the listed extensions. Each path defaults to a
 * location under Group_ProfanityFilter/Master, and the node can be registered as a root.
 */
using Lime;
using Yuzu;
using System;

namespace CyvaNex.Common.ProfanityFilter
{
	[TangerineRegisterNode(CanBeRoot = true)]
	[TangerineMenuPath("Custom/Filtering/")]
	public class ProfanityFilterDescription : Frame
	{
		/// <summary>
		/// Unlike the dictionary paths, this one accepts tan or scene files, and its default has no
		/// file extension.
		/// </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineFileProperty(new[] { "tan", "scene" })]
		[TangerineTooltip("Путь до настроек мата\n" +
		                  "Path to mat settings")]
		public string SettingsPath { get; [Obsolete("Yuzu Only")] set; } = "Group_ProfanityFilter/Master/ProfanityFilterSettings";
		
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineFileProperty(new[] { "bin" })]
		[TangerineTooltip("Путь до словаря черных слов\n" +
		                  "The path to the dictionary of black words")]
		public string BlackWordsDictionaryPath { get; [Obsolete("Yuzu Only")] set; } = "Group_ProfanityFilter/Master/BlackWordsDictionary.bin";
		
		/// <summary>
		/// This is kept apart from BlackWordsDictionaryPath so that the two word lists can be
		/// loaded from separate files.
		/// </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineFileProperty(new[] { "bin" })]
		[TangerineTooltip("Путь до словаря фиксированных черных слов\n" +
		                  "The path to the dictionary of strictly black words")]
		public string BlackWordsStrictlyDictionaryPath { get; [Obsolete("Yuzu Only")] set; } = "Group_ProfanityFilter/Master/BlackWordsStrictlyDictionary.bin";
		
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineFileProperty(new[] { "bin" })]
		[TangerineTooltip("Путь до словаря белых слов\n" +
		                  "The path to the dictionary of white words")]
		public string WhiteWordsDictionaryPath { get; [Obsolete("Yuzu Only")] set; } = "Group_ProfanityFilter/Master/WhiteWordsDictionary.bin";
		
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineFileProperty(new[] { "bin" })]
		[TangerineTooltip("Путь до словаря черных символов\n" +
		                  "The path to the dictionary of black symbols")]
		public string BlackSymbolsDictionaryPath { get; [Obsolete("Yuzu Only")] set; } = "Group_ProfanityFilter/Master/BlackSymbolsDictionary.bin";
		
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineFileProperty(new[] { "bin" })]
		[TangerineTooltip("Путь до словаря белых символов\n" +
		                  "The path to the dictionary of white symbols")]
		public string WhiteSymbolsDictionaryPath { get; [Obsolete("Yuzu Only")] set; } = "Group_ProfanityFilter/Master/WhiteSymbolsDictionary.bin";
	}
}
