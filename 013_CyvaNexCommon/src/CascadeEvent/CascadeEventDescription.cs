/*
 * Describes one cascade event as a node whose serialized properties carry its configured data:
 * availability conditions, an index generator, the ordered sequences of stages, fragment paths for
 * greetings and rewards, two transition ids and a flag about level play statistics. The class
 * holds no logic. Every property is a plain getter over a private field, and its setter is
 * reserved for Yuzu deserialization.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Indexes;
using Lime;
using Yuzu;

namespace CyvaNex.Common.CascadeEvent
{
	/// <summary>
	/// CanBeRoot lets this node sit at the root of a scene, so a scene file can hold the
	/// description on its own; the menu path places it under Custom/Setup in the editor's node
	/// menu.
	/// </summary>
	[TangerineRegisterNode(CanBeRoot = true)]
	[TangerineMenuPath("Custom/Setup/")]
	[TangerineTooltip("Описание настроек каскадного ивента.\n\nDescription of Cascade Event.")]
	public class CascadeEventDescription : Frame
	{
		/// <summary>
		/// No field has an initializer, so before deserialization each reference field is null and
		/// the flag is false. Readers must cope with a description whose conditions, generator,
		/// list or paths were never set.
		/// </summary>
		private AvailabilityConditions availabilityConditions;

		private IIndexGenerator indexGenerator;

		/// <summary>
		/// The getter hands out this same list instance rather than a copy, so adding or removing
		/// items through Sequences changes the description itself.
		/// </summary>
		private List<CascadeEventSequenceType> sequences;

		/// <summary>
		/// The fragment paths are only stored here. Each one's file picker is limited to tan and
		/// scene files by its TangerineFileProperty.
		/// </summary>
		private string greetingsFragmentPath;

		private string stageRewardFragmentPath;

		private string sequenceRewardFragmentPath;

		private string scoreRewardFragmentPath;

		/// <summary>
		/// CascadeEventTargetDescription declares a TargetCollectedPresenterFragmentPathOverride
		/// string alongside this event-wide path.
		/// </summary>
		private string targetCollectedPresenterFragmentPath;

		/// <summary>
		/// Transition ids are free strings with no check here; an empty or mistyped id is stored as
		/// is.
		/// </summary>
		private string scoresCommonTransitionId;

		private string stageCommonTransitionId;

		private bool isNeedToUseLevelPlaySummary;

		[YuzuMember]
		[TangerineTooltip("Условия, при которых Каскадный ивент становится доступным.\n\nConditions under which Cascade event becomes available.")]
		public AvailabilityConditions AvailabilityConditions
		{
			get
			{
				return availabilityConditions;
			}
			// Obsolete with the message Yuzu Only makes any direct call to this setter a compiler
			// warning, leaving YuzuMember deserialization as the intended writer; every setter in
			// this class follows the same pattern.
			[Obsolete("Yuzu Only")]
			set
			{
				availabilityConditions = value;
			}
		}

		[YuzuMember]
		[TangerineTooltip("Индекс, который определяет, нужно ли начинать новую секвенцию.\n\nIndex that determines whether to start a new sequence.")]
		public IIndexGenerator IndexGenerator
		{
			get
			{
				return indexGenerator;
			}
			[Obsolete("Yuzu Only")]
			set
			{
				indexGenerator = value;
			}
		}

		[YuzuMember]
		[TangerineTooltip("Последовательности этапов, которые используются в ивенте.\n\nSequences of a stages, which is used in event.")]
		public List<CascadeEventSequenceType> Sequences
		{
			get
			{
				return sequences;
			}
			[Obsolete("Yuzu Only")]
			set
			{
				sequences = value;
			}
		}

		[YuzuMember]
		[TangerineFileProperty(new string[] { "tan", "scene" })]
		[TangerineTooltip("Путь к фрагменту, показываемому при каждой новой доступности события.\nThe path to the fragment shown each time the event is available.")]
		public string GreetingsFragmentPath
		{
			get
			{
				return greetingsFragmentPath;
			}
			[Obsolete("Yuzu Only")]
			set
			{
				greetingsFragmentPath = value;
			}
		}

		[YuzuMember]
		[TangerineFileProperty(new string[] { "tan", "scene" })]
		[TangerineTooltip("Путь к фрагменту, показываемому при награждении за этап.\nThe path to the fragment shown when the stage is rewarded.")]
		public string StageRewardFragmentPath
		{
			get
			{
				return stageRewardFragmentPath;
			}
			[Obsolete("Yuzu Only")]
			set
			{
				stageRewardFragmentPath = value;
			}
		}

		[YuzuMember]
		[TangerineFileProperty(new string[] { "tan", "scene" })]
		[TangerineTooltip("Путь к фрагменту, показываемому при награждении за последний этап.\nThe path to the fragment shown when the last stage is rewarded.")]
		public string SequenceRewardFragmentPath
		{
			get
			{
				return sequenceRewardFragmentPath;
			}
			[Obsolete("Yuzu Only")]
			set
			{
				sequenceRewardFragmentPath = value;
			}
		}

		[YuzuMember]
		[TangerineFileProperty(new string[] { "tan", "scene" })]
		[TangerineTooltip("Путь к фрагменту, показываемому при награждении очками.\nThe path to the fragment shown when rewarding score.")]
		public string ScoreRewardFragmentPath
		{
			get
			{
				return scoreRewardFragmentPath;
			}
			[Obsolete("Yuzu Only")]
			set
			{
				scoreRewardFragmentPath = value;
			}
		}

		[YuzuMember]
		[TangerineFileProperty(new string[] { "tan", "scene" })]
		[TangerineTooltip("Путь к фрагменту, показываемому внутри Матч3 при сборе целей ивента.\nPath to the fragment shown inside Match3 when collecting event targets.")]
		public string TargetCollectedPresenterFragmentPath
		{
			get
			{
				return targetCollectedPresenterFragmentPath;
			}
			[Obsolete("Yuzu Only")]
			set
			{
				targetCollectedPresenterFragmentPath = value;
			}
		}

		[YuzuMember]
		[TangerineTooltip("Имя транзишена, который может применяться к текущему количеству заработанных очков.\nTransition name that can be applied to the current amount of points earned.")]
		public string ScoresCommonTransitionId
		{
			get
			{
				return scoresCommonTransitionId;
			}
			[Obsolete("Yuzu Only")]
			set
			{
				scoresCommonTransitionId = value;
			}
		}

		[YuzuMember]
		[TangerineTooltip("Имя транзишена, который может применяться к индексу текущего этапа.\nTransition name that can be applied to the index of the current stage.")]
		public string StageCommonTransitionId
		{
			get
			{
				return stageCommonTransitionId;
			}
			[Obsolete("Yuzu Only")]
			set
			{
				stageCommonTransitionId = value;
			}
		}

		[YuzuMember]
		[TangerineTooltip("Нужно ли применять статистику сыгранного уровня для рассета полученных очков за\nкаскадный ивент.\nIs need to apply the statistics of the played level to the scatter of the received points for\nthe Cascade event.")]
		public bool IsNeedToUseLevelPlaySummary
		{
			get
			{
				return isNeedToUseLevelPlaySummary;
			}
			[Obsolete("Yuzu Only")]
			set
			{
				isNeedToUseLevelPlaySummary = value;
			}
		}
	}
}
