/*
 * Serializable configuration for the play-streak event, created in the Tangerine editor as a scene
 * root node and read and written through Yuzu. It holds the event's availability conditions, the
 * point cost of a reward and the level cap, and nested reward lists that each pair a reward with
 * its own conditions. It also defines four progression rewards split by win or loss and by whether
 * moves were endless. Finally it names the transition component ids and the scene paths for the
 * reward, info and progression fragments.
 */
using Lime;
using System;
using Node = Lime.Node;
using System.Collections.Generic;
using Yuzu;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core2.Common.RewardSystem;

namespace CyvaNex.Common.PlayStreakEvent
{
	[TangerineRegisterNode(CanBeRoot = true)]
	[TangerineMenuPath("Custom/Setup/")]
	[TangerineTooltip("Конфиг для PlayStreakEventManager\n\nConfig file for PlayStreakEventManager.")]
	public class PlayStreakEventDescription : Frame
	{
		/// <summary>
		/// Условия, при которых PlayStreakEventManager становится доступным.
		/// 
		/// Conditions under which PlayStreakEventManager becomes available.
		/// </summary>
		[YuzuMember]
		[TangerineTooltip("Условия, при которых PlayStreakEventManager становится доступным.\n\nConditions under which PlayStreakEventManager becomes available.")]
		public AvailabilityConditions AvailabilityConditions { get; [Obsolete("Yuzu Only")] set; } = new AvailabilityConditions();

		/// <summary>
		/// Each setter is marked Obsolete, so any code that assigns it outside deserialization gets
		/// a compiler warning. The defaults here apply when the scene sets nothing.
		/// </summary>
		[YuzuMember]
		[TangerineTooltip("Количество баллов для получения награды\n\nThe number of points to receive the reward.")]
		public int EventRewardCost { get; [Obsolete("Yuzu Only")] set; } = 6;

		/// <summary>
		/// The cap is inclusive, so the default 3 gives four levels: 0, 1, 2 and 3.
		/// </summary>
		[YuzuMember]
		[TangerineTooltip("Максимальный уровень события, начиная с 0 и включая крайнее значение.\n\nThe maximum level of the event, starting at 0 and including the extreme value.")]
		public int MaxLevel { get; [Obsolete("Yuzu Only")] set; } = 3;

		/// <summary>
		/// Nested list in which each inner list groups PlayStreakEventRewardType entries. Every
		/// entry carries its own conditions alongside its reward. The list starts empty rather than
		/// null.
		/// </summary>
		[YuzuMember]
		[TangerineTooltip("Награды и условия их выдачи\n\nRewards and the terms of their issue.")]
		public List<List<PlayStreakEventRewardType>> OneRewardListsList { get; [Obsolete("Yuzu Only")] set; } =
			new List<List<PlayStreakEventRewardType>>();

		/// <summary>
		/// The four progression rewards cover win or loss, each with and without endless moves.
		/// Each starts as an empty PlayStreakProgressionReward, so none is null after default
		/// construction.
		/// </summary>
		[YuzuMember]
		[TangerineTooltip("Вадается награда, когда вы выигрываете с бесконечными ходами.\n\nThe reward is given when you win with endless moves.")]
		public PlayStreakProgressionReward FreeWinProgressionReward { get; [Obsolete("Yuzu Only")] set; } =
			new PlayStreakProgressionReward();

		[YuzuMember]
		[TangerineTooltip("Вадается награда, когда вы выигрываете\n\nThe reward is given when you win.")]
		public PlayStreakProgressionReward NormalWinProgressionReward { get; [Obsolete("Yuzu Only")] set; } =
			new PlayStreakProgressionReward();
		
		[YuzuMember]
		[TangerineTooltip("Вадается награда, когда вы проиграете с бесконечными ходами.\n\nThe reward is given when you loose with endless moves.")]
		public PlayStreakProgressionReward FreeLooseProgressionReward { get; [Obsolete("Yuzu Only")] set; } =
			new PlayStreakProgressionReward();
		
		[YuzuMember]
		[TangerineTooltip("Вадается награда, когда вы проиграете.\n\nThe reward is given when you loose.")]
		public PlayStreakProgressionReward NormalLooseProgressionReward { get; [Obsolete("Yuzu Only")] set; } =
			new PlayStreakProgressionReward();

		/// <summary>
		/// Both transition ids default to fixed names. Any scene that relies on these defaults must
		/// use the same component ids.
		/// </summary>
		[YuzuMember]
		[TangerineTooltip("Имя Transitioncomponent для очков\n\nId for Transitioncomponent for scores.")]
		public string ScoresCommonTransitionId { get; [Obsolete("Yuzu Only")] set; } = "PlayStreakScoresTransition";
		
		[YuzuMember]
		[TangerineTooltip("Имя Transitioncomponent для уровней ивента\n\nId for Transitioncomponent for level.")]
		public string LevelCommonTransitionId { get; [Obsolete("Yuzu Only")] set; } = "PlayStreakLevelTransition";

		/// <summary>
		/// The editor restricts these paths to tan and scene files. The defaults are written
		/// without a file extension.
		/// </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineFileProperty(new[] { "tan", "scene" }, null, null)]
		[TangerineTooltip("Путь до сцены для выдачи награды.\n\nThe path to the scene to receive the award.")]
		public string RewardFragmentPath { get; [Obsolete("Yuzu Only")] set; } =
			"Group_EventPlayStreak/Assets_Fragments/Scenes/FragmentPlayStreakEventReward";

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineFileProperty(new[] { "tan", "scene" }, null, null)]
		[TangerineTooltip("Путь к сцене с информацией о событии.\n\nPath to the scene about event information.")]
		public string InfoFragmentPath { get; [Obsolete("Yuzu Only")] set; } =
				"Group_EventPlayStreak/Assets_Fragments/Scenes/FragmentPlayStreakEventInfo";

		/// <summary>
		/// Unlike the two paths above, this one defaults to an empty string rather than a scene
		/// path.
		/// </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineFileProperty(new[] { "tan", "scene" }, null, null)]
		[TangerineTooltip("Путь до сцены для выдачи награды за прогресс\n\nThe path to the scene to issue a reward for progress.")]
		public string ProgressionRewardPath { get; [Obsolete("Yuzu Only")] set; } = "";
	}

	/// <summary>
	/// Pairs a reward with the conditions for giving it. AvailabilityConditions has no initializer
	/// and stays null unless deserialization sets it, while Reward starts as an empty RewardType.
	/// </summary>
	public class PlayStreakEventRewardType
	{
		[YuzuMember]
		public AvailabilityConditions AvailabilityConditions { get; [Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		public RewardType Reward { get; [Obsolete("Yuzu Only")] set; } = new RewardType();
	}

	/// <summary>
	/// Progression reward entry. Id has no initializer and stays null unless set by
	/// deserialization.
	/// </summary>
	public class PlayStreakProgressionReward
	{
		[YuzuMember]
		public string Id { get; [Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		public RewardType Reward { get; [Obsolete("Yuzu Only")] set; } = new RewardType();
	}
}
