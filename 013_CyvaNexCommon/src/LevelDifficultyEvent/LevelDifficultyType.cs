/*
 * One difficulty entry in the settings: the number is the lookup key, the reward is the base of
 * the merged reward, and the path names the presenter.
 */
using System;
using Cyvinix.Core2.Common.RewardSystem;
using Lime;
using Yuzu;

namespace CyvaNex.Common.LevelDifficultyEvent
{
	[TangerineToStringUsingMethod(nameof(GetIdForTangerine))]
	public class LevelDifficultyType
	{
		[YuzuMember]
		[TangerineStaticProperty]
		public int Difficulty { get; [Obsolete("Yuzu Only")] set; } = default;

		[YuzuMember]
		[TangerineStaticProperty]
		public string RewardPresenterPath { get; [Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		[TangerineStaticProperty]
		public RewardType Reward { get; [Obsolete("Yuzu Only")] set; }

		[Obsolete("Tangerine Only")]
		public static string GetIdForTangerine(LevelDifficultyType source)
		{
			return $"Difficulty {source.Difficulty}";
		}
	}
}
