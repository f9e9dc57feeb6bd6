/*
 * Turns a level's difficulty meta into a reward item, and holds at most one applied item until the
 * reward system consumes it. GetLevelDifficultyItem finds the difficulty type in the loaded
 * settings and merges its reward with the meta's extra reward. ApplyReward on the item applies
 * that reward once and hands the item back through RegAppliedItem. ConsumeReward then wraps the
 * pending item in a reward for display and clears it. Activate must run once before any lookup,
 * because it creates Instance, loads the settings and registers the provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Yuzu;
using Cyvinix.Core2.Common.RewardSystem;
using Yuzu;

namespace CyvaNex.Common.LevelDifficultyEvent
{
	public class LevelDifficultyEventManager : IRewardsProvider
	{
		/// <summary>
		/// Marker type for consumers; ConsumeReward accepts this type or a null consumer type.
		/// </summary>
		public class LevelDifficultyEventConsumerId : IRewardConsumerId
		{
		}

		public class LevelDifficultyItem
		{
			public readonly LevelDifficultyMeta DifficultyMeta;
			public readonly LevelDifficultyType DifficultyType;

			public readonly RewardType ApplicableRewardType;
			private readonly LevelDifficultyEventManager manager;

			/// <summary>
			/// Set before the reward is applied, so repeat calls of ApplyReward do nothing and the
			/// item is registered only once.
			/// </summary>
			private bool applied;

			public LevelDifficultyItem(LevelDifficultyEventManager manager, LevelDifficultyMeta difficultyMeta,
				LevelDifficultyType difficultyType, RewardType applicableRewardType)
			{
				DifficultyMeta = difficultyMeta;
				DifficultyType = difficultyType;

				this.manager = manager;

				ApplicableRewardType = applicableRewardType;
			}

			public void ApplyReward()
			{
				if (applied)
				{
					return;
				}

				applied = true;
				ApplicableRewardType.TryApply();
				manager.RegAppliedItem(this);
			}
		}

		private class RewardImpl : Reward
		{
			private readonly LevelDifficultyItem levelDifficultyItem;

			public RewardImpl(LevelDifficultyItem levelDifficultyItem) : base(levelDifficultyItem.ApplicableRewardType)
			{
				this.levelDifficultyItem = levelDifficultyItem;
			}

			protected override void OnApplied()
			{
				// this reward applied on getting this reward
			}

			public override Cyvinix.Core2.Common.ActivitiesSystem.Fragment CreatePresenter()
			{
				// The presenter comes from the difficulty type's path, not from the reward itself.
				return WidgetExtensions.LoadOrDefault<Cyvinix.Core2.Common.ActivitiesSystem.Fragment>(levelDifficultyItem.DifficultyType.RewardPresenterPath);
			}
		}

		public static LevelDifficultyEventManager Instance;

		private readonly string settingsPath;
		private readonly int rewardSystemPriority;

		private LevelDifficultyEventSettings difficultyEventSettings;

		/// <summary>
		/// The one applied item waiting for ConsumeReward, or null when nothing is pending; a newer
		/// applied item replaces it and logs a warning.
		/// </summary>
		private LevelDifficultyItem difficultyItemForConsuming;

		private LevelDifficultyEventManager(string settingsPath, int rewardSystemPriority)
		{
			this.settingsPath = settingsPath;
			this.rewardSystemPriority = rewardSystemPriority;
		}

		public LevelDifficultyItem GetLevelDifficultyItem(LevelDifficultyMeta levelDifficultyMeta)
		{
			// A null meta falls back to the settings default, so callers without a level context
			// still get an item.
			if (levelDifficultyMeta == null)
			{
				levelDifficultyMeta = difficultyEventSettings.DefaultLevelDifficultyMeta;
			}

			// The first type whose Difficulty equals the meta's wins: for a meta with Difficulty 2
			// and types 1, 2, 2, the first type with 2 is used.
			var difficultyType =
				difficultyEventSettings.DifficultyTypes.FirstOrDefault(type => type.Difficulty == levelDifficultyMeta.Difficulty);

			if (difficultyType == null)
			{
				throw new ArgumentException($"Unknown Difficulty {levelDifficultyMeta.Difficulty}");
			}

			// Starts from an empty RewardType, merges the type's base reward with the level's
			// AdditionalReward, then builds the result for applying.
			var applicableRewardType = EntitiesMerging.MergeEntities(new RewardType(),
				new IMergeableEntity[] { difficultyType.Reward, levelDifficultyMeta.AdditionalReward });

			applicableRewardType = applicableRewardType.BuildForApplying();

			return new LevelDifficultyItem(this, levelDifficultyMeta, difficultyType, applicableRewardType);
		}

		private void RegAppliedItem(LevelDifficultyItem levelDifficultyItem)
		{
			if (difficultyItemForConsuming != null)
			{
				Log.Instance.Warning(
					$"Unconsumed LevelDifficultyItem is overwritten {PersistenceLibrary.ForCommon.WriteToString(difficultyItemForConsuming.DifficultyMeta, Lime.Persistence.Format.Json)}");
			}

			difficultyItemForConsuming = levelDifficultyItem;

			RewardsManager.Instance.TryRegLastAppliedRewardType(levelDifficultyItem.ApplicableRewardType);
		}

		private void Initialize()
		{
			difficultyEventSettings =
				Lime.Node.Load<LevelDifficultyEventSettings>(settingsPath);

			RewardsManager.Instance.RegisterProvider(this, rewardSystemPriority);
		}

		#region IRewardsProvider

		Reward IRewardsProvider.ConsumeReward(Type rewardConsumerIdType,
			IEnumerable<IRewardConsumerId> rewardConsumerIds, Type activityType)
		{
			// A null consumer type matches any request; any type other than
			// LevelDifficultyEventConsumerId gets nothing.
			if (rewardConsumerIdType != null && rewardConsumerIdType != typeof(LevelDifficultyEventConsumerId))
			{
				return null;
			}

			if (difficultyItemForConsuming == null)
			{
				return null;
			}

			var item = difficultyItemForConsuming;

			// Cleared before returning, so the same item is handed out at most once.
			difficultyItemForConsuming = null;

			return new RewardImpl(item);
		}

		Reward IRewardsProvider.ConsumeConcurrentReward(
			Type rewardConsumerIdType, IEnumerable<IRewardConsumerId> rewardConsumerIds, Type activityType,
			Reward activeReward)
		{
			// Doing Nothing
			return null;
		}

		#endregion

		public static void Activate(string settingsPath, int rewardSystemPriority)
		{
			if (Instance != null)
			{
				throw new InvalidOperationException($"{nameof(LevelDifficultyEventManager)} already activated");
			}

			Instance = new LevelDifficultyEventManager(settingsPath, rewardSystemPriority);
			Instance.Initialize();
		}
	}
}
