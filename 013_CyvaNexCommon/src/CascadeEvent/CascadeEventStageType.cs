/*
 * Holds one stage's target description, required score and reward type; the setters are marked
 * obsolete so only Yuzu deserialization should assign them, and Tangerine shows each stage through
 * the string GetIdForTangerine builds.
 */
using System;
using Cyvinix.Core2.Common.RewardSystem;
using Lime;
using Yuzu;

namespace CyvaNex.Common.CascadeEvent
{
	[TangerineToStringUsingMethod(nameof(GetIdForTangerine))]
	public class CascadeEventStageType
	{
		[YuzuMember]
		public CascadeEventTargetDescription TargetDescription
		{
			get => targetDescription;
			[Obsolete("Yuzu Only")]
			set => targetDescription = value;
		}

		[YuzuMember][TangerineTooltip("Необходимое количество очков на этапе.\n\nThe required number of points at the stage.")]
		public int TargetScore
		{
			get => targetScore;
			[Obsolete("Yuzu Only")]
			set => targetScore = value;
		}

		[YuzuMember][TangerineTooltip("Награда за этап.\n\nReward for the stage.")]
		public RewardType RewardType
		{
			get => rewardType;
			[Obsolete("Yuzu Only")]
			set => rewardType = value;
		}

		private CascadeEventTargetDescription targetDescription;
		private int targetScore;
		private RewardType rewardType;

		/// <summary>
		/// For a target whose Id is "a" and a score of 50 this yields "a: 50"; a null
		/// TargetDescription leaves the id part empty, giving ": 50".
		/// </summary>
		[Obsolete("Tangerine Only")]
		public static string GetIdForTangerine(CascadeEventStageType source) => $"{source.TargetDescription?.Id}: {source.TargetScore}";
	}
}
