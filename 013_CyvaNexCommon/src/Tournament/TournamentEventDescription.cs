using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.RewardSystem;
using Lime;
using Yuzu;

namespace CyvaNex.Common.Tournament
{
	[TangerineRegisterNode(CanBeRoot = true)]
	[TangerineMenuPath("Custom/Setup/")]
	[TangerineTooltip("Конфиг для TournamentManager\n\nConfig file for TournamentManager.")]
	public class TournamentEventDescription : Frame
	{
		/// <summary>
		/// One service is made per type through the factory given to TournamentManager.Activate,
		/// keyed by the type's Id.
		/// </summary>
		[YuzuMember]
		[TangerineTooltip("Типы турниров\n\nTournament types.")]
		public List<TournamentType> TournamentTypes { get; [Obsolete("Yuzu Only")] set; } = new List<TournamentType>();

		[YuzuMember]
		[TangerineFileProperty(new[] { "tan", "scene" })]
		public string InfoFragmentPath { get; [Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		[TangerineFileProperty(new[] { "tan", "scene" })]
		public string TutorialFragmentPath { get; [Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		[TangerineFileProperty(new[] { "tan", "scene" })]
		public string LeaderboardFragmentPath { get; [Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		[TangerineFileProperty(new[] { "tan", "scene" })]
		public string SummarizingFragmentPath { get; [Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		[TangerineFileProperty(new[] { "tan", "scene" })]
		public string RewardFragmentPath { get; [Obsolete("Yuzu Only")] set; }
	}

	public class TournamentType
	{
		[YuzuMember]
		public string Id { get; [Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		public AvailabilityConditions AvailabilityConditions { get; [Obsolete("Yuzu Only")] set; } = new AvailabilityConditions();

		/// <summary>
		/// The first entry whose place range holds the player's place is the one given.
		/// </summary>
		[YuzuMember]
		public List<TournamentPlaceReward> RewardList { get; [Obsolete("Yuzu Only")] set; } = new List<TournamentPlaceReward>();

		/// <summary>
		/// Seconds after the reward is claimed before the finished tournament is cleared.
		/// </summary>
		[YuzuMember]
		public int CooldownTime { get; [Obsolete("Yuzu Only")] set; }
	}

	public class TournamentPlaceReward
	{
		[YuzuMember]
		public IntValueRangeHelper LeaderbordPlace { get; [Obsolete("Yuzu Only")] set; } = new IntValueRangeHelper();

		[YuzuMember]
		public string RewardIconId { get; [Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		public RewardType Reward { get; [Obsolete("Yuzu Only")] set; } = new RewardType();
	}
}
