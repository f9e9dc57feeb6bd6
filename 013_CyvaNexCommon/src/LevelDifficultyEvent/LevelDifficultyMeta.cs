/*
 * Per-level difficulty number, matched against the settings' types, plus an extra reward merged
 * onto that type's reward.
 */
using System;
using Cyvinix.Core2.Common.RewardSystem;
using Yuzu;

namespace CyvaNex.Common.LevelDifficultyEvent
{
	public class LevelDifficultyMeta
	{
		[YuzuMember]
		public int Difficulty { get; [Obsolete("Yuzu Only")] set; } = default;

		[YuzuMember]
		public RewardType AdditionalReward { get; [Obsolete("Yuzu Only")] set; }
	}
}
