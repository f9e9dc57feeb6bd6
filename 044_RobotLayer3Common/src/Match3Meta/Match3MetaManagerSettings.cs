using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core2.Common.RewardSystem;
using JetBrains.Annotations;
using Lime;
using Yuzu;

namespace Robot.Layer3.Common.Match3Meta;

/// <summary>
/// The Match3MetaManagerSettings class contains various settings and configurations for the match-3 game mode.
/// </summary>
/// <remarks>
/// Settings for Match3MetaManager
/// </remarks>
[TangerineRegisterNode(CanBeRoot = true)]
[TangerineMenuPath("Custom/Setup/")]
[TangerineTooltip("Настройки для Match3MetaManager'а.\n\nSettings for Match3MetaManager")]
public class Match3MetaManagerSettings : Frame
{
	/// <summary>
	/// Default cap on played-level log entries; the field is overwritten by Yuzu when the scene
	/// sets LevelsLogCapacity.
	/// </summary>
	private int levelsLogCapacity = 50;
	
	/// <summary>
	/// Initialised to an empty list so the getter never returns null for a scene that omits
	/// CommonRewards, unless Yuzu assigns null.
	/// </summary>
	private List<ConditionalReward> commonRewards = new();
	
	private List<ConditionalReward> additionalRewards = new();
	
	/// <summary>
	/// The maximum number of entries in the log of the levels played
	/// </summary>
	[YuzuMember]
	[TangerineTooltip("Максимальное количество записей в логе сыгранных уровней\nThe maximum number of entries in the log of the levels played")]
	public int LevelsLogCapacity
	{
		get
		{
			return levelsLogCapacity;
		}
		// Setter exists for deserialization; marking it obsolete warns gameplay code away from
		// replacing the configured value at runtime.
		[Obsolete("Yuzu Only")]
		set => levelsLogCapacity = value;
	}
	
	/// <summary>
	/// Rewards for completing a level
	/// </summary>
	[YuzuMember]
	[TangerineTooltip("Награды за прохождение уровня, например, 500 батареек и 20 монет.\n\nRewards for completing Match3 level like 500 batteries and 20 coins.")]
	public List<ConditionalReward> CommonRewards
	{
		get
		{
			return commonRewards;
		}

		// Replaces the whole list reference, so callers holding the old list from the getter keep
		// seeing stale contents.
		[Obsolete("Yuzu Only")]
		set => commonRewards = value;
	}

	/// <summary>
	/// rewards for level difficulty.
	/// </summary>
	[YuzuMember]
	[TangerineTooltip("Дополнительные награды, например, награды за сложность.\n\nAdditional reward like rewards for level difficulty.")]
	public List<ConditionalReward> AdditionalRewards
	{
		get
		{
			return additionalRewards;
		}
		[Obsolete("Yuzu Only")]
		set => additionalRewards = value;
	}

	/// <summary>
	/// Tangerine labels each list entry by the reward Id through GetIdForTangerine.
	/// </summary>
	[TangerineToStringUsingMethod(nameof(GetIdForTangerine))]
	public class ConditionalReward
	{

		private RewardType rewardType;
		private AvailabilityConditions availabilityConditions;

		/// <summary>
		/// An instance of a reward.
		/// </summary>
		[YuzuMember]
		[TangerineTooltip("Награда.\n\nReward.")]
		public RewardType RewardType
		{
			get
			{
				return rewardType;
			}
			[Obsolete("Yuzu Only")]
			set => rewardType = value;
		}

		/// <summary>
		/// An instance of availability conditions.
		/// </summary>
		[YuzuMember]
		[TangerineTooltip("Условия доступности.\n\nAvailabilityConditions.")]
		public AvailabilityConditions AvailabilityConditions
		{
			get
			{
				return availabilityConditions;
			}
			[Obsolete("Yuzu Only")]
			set => availabilityConditions = value;
		}

		/// <summary>
		/// Returns null when RewardType is unset, so an empty reward entry shows without a label
		/// instead of throwing.
		/// </summary>
		[Obsolete("Tangerine Only")]
		public static string GetIdForTangerine(ConditionalReward source) => source.RewardType?.Id;
	}
}
