/*
 * Runs a win-streak event from one singleton: a level counter kept in shared async storage and
 * clamped to 0..MaxLevel, whose value picks a reward from the description's ByLevelRewards.
 * Activate must run once before any use of Instance. Reward items raise the level through
 * EarnLevel, which also queues a level-earned reward. ConsumeLevels zeroes the level and returns a
 * LevelConsumption that can give the levels back once. Storage changes pass through
 * fillStateHelper to FillState, which resets storage whenever the event is unavailable and then
 * notifies Changed. As an IRewardsProvider it hands out a greetings reward and the pending
 * level-earned reward.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.EntitiesLists;
using Cyvinix.Core1.Common.Extensions;

using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.RewardSystem;
using Cyvinix.Core2.Common.TransitionalView;

using Lime;

using Yuzu;

namespace CyvaNex.Common.WinStreakEvent
{
	[TangerineRegisterNode(CanBeRoot = true)]
	[TangerineMenuPath("Custom/Setup/")]
	[TangerineTooltip("Конфиг для WinStreakEventManager\nConfig file for WinStreakEventManager")]
	public class WinStreakEventDescription : Frame
	{
		[YuzuMember]
		[TangerineTooltip("Условия, при которых WinStreakEventManager становится доступным.\n\nConditions under which WinStreakEventManager becomes available.")]
		public AvailabilityConditions AvailabilityConditions { get; [Obsolete("Yuzu Only")] set; } = new AvailabilityConditions();

		/// <summary>
		/// Inclusive upper bound: with the default 3, levels run 0..3. GetItem indexes
		/// ByLevelRewards by level, so the list needs at least MaxLevel + 1 entries while the event
		/// is available.
		/// </summary>
		[YuzuMember]
		[TangerineTooltip("Максимальный уровень награды, начиная с 0 и включая крайнее значение\n\nThe maximum level of the reward, starting at 0 and including the extreme value")]
		public int MaxLevel { get; [Obsolete("Yuzu Only")] set; } = 3;

		/// <summary>
		/// LevelConsumption.TryCreateLevelTransition uses this id as its transition key.
		/// </summary>
		[YuzuMember]
		[TangerineTooltip("Имя транзишена, который может применяться к текущему уровню евента на уровне кода\nTransition name that can be applied to the current event level at the code level")]
		public string LevelCommonTransitionId { get; [Obsolete("Yuzu Only")] set; } = "WinStreakLevelTransition";

		[YuzuMember]
		[TangerineTooltip("Награды от уровня евента, 0 - нет было побед\nRewards from event level, 0 - no victories")]
		public List<RewardType> ByLevelRewards { get; [Obsolete("Yuzu Only")] set; } = new List<RewardType>();

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineFileProperty(
			new[] { "tan", "scene" }
		)]
		[TangerineTooltip("Путь к фрагменту, показываемого при каждой новой доступности события\nThe path to the snippet shown each time the event is available.")]
		public string GreetingsFragmentPath { get; [Obsolete("Yuzu Only")] set; } = "Group_EventWinStreak/Assets_Fragments/Scenes/FragmentWinStreakEventGreetings";

		/// <summary>
		/// Empty by default; LevelEarnedRewardImpl loads it with LoadOrDefault.
		/// </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineFileProperty(
		   new[] { "tan", "scene" }
		)]
		[TangerineTooltip("Путь к фрагменту, показываемого при получении уровня евента\nPath to the fragment shown when receiving the event level")]
		public string LevelEarnedRewardPresenterFragmentPath { get; [Obsolete("Yuzu Only")] set; } = "";
	}

	public partial class WinStreakEventManager : IRewardsProvider
	{

		public enum WinStreakState
		{
			Unavailable,
			Available,
		}

		/// <summary>
		/// Immutable snapshot built by GetItem. CurrentReward is null whenever State is
		/// Unavailable.
		/// </summary>
		public readonly struct Item
		{
			public readonly WinStreakEventDescription Description;
			public readonly WinStreakState State;
			public readonly int Level;
			public readonly TimeSpan? AvailabilityTime;
			public readonly RewardType CurrentReward;

			public Item(WinStreakEventDescription description, WinStreakState state, int level, TimeSpan? availabilityTime, RewardType currentReward)
			{
				Description = description;
				State = state;
				Level = level;
				AvailabilityTime = availabilityTime;
				CurrentReward = currentReward;
			}
		}

		/// <summary>
		/// Reward item that, when applied, adds Count levels through the singleton's EarnLevel, so
		/// Activate must have run first. Fill writes Count into every suggested number acceptor.
		/// </summary>
		[TangerineTooltip("Дает в награду уровень в WinStreakEvent\nGrants a level in WinStreakEvent as a reward")]
		public class WinStreakLevelRewardItem : IRewardItem, IListEntity
		{
			public string GetModeMarkerId()
			{
				return "WinStreakEventLevel";
			}

			[YuzuMember]
			[TangerineTooltip("Сколько уровней добавить\n\nHow many levels to add")]
			public int Count { get { return count; } [Obsolete("Yuzu Only")] set { count = value; } }
			int count;

			string IListEntity.EntityId => null;

			public void Fill(Widget placeholder, IEnumerable<INumberAcceptor> suggestedNumberAcceptors, IEnumerable<ITextAcceptor> suggestedTextAcceptors)
			{
				if(suggestedNumberAcceptors != null)
				{
					foreach (var acceptor in suggestedNumberAcceptors)
					{
						acceptor.Number = Count;
					}
				}
			}

			public void Apply()
			{
				Instance.EarnLevel(Count);
			}

			public IRewardItem BuildForApplying()
			{
				return this;
			}

			/// <summary>
			/// Merging sums counts in place, so merging a Count of 2 into a Count of 1 leaves this
			/// item with 3.
			/// </summary>
			public bool TryMergeWith(IRewardItem another)
			{
				if (another is not WinStreakLevelRewardItem item) return false;
				Count += item.Count;
				return true;
			}

			IListEntity.AfterType IListEntity.IsAfterOf(IListEntity anotherEntity, bool updatePreferred) => IListEntity.AfterType.None;

			IRewardItem IRewardItem.CloneForMerge()
			{
				return Cloner.Clone(this);
			}
		}

		/// <summary>
		/// Enumerates the configured per-level rewards of the active singleton, so Instance must be
		/// set.
		/// </summary>
		[TangerineTooltip("Является провайдером списка наград, которые перечислены в описании WinStreak\nProvides a list of awards that are listed in the WinStreak description")]
		public class WinStreakRewardsEntitiesListProvider : IEntitiesListProvider
		{
			SubscriptionHelper IEntitiesListProvider.Changed { get; }
			public IEnumerable<IListEntity> EnumerateEntities()
			{
				return Instance.description.ByLevelRewards;
			}
		}

		public interface ILevelConsumptionOwner
		{
			bool HasSignificantWinStreakLevelConsumption { get; }
			bool HasAnyWinStreakInvolvement { get; }
			RewardType GetConsumptionRewardType();
		}

		/// <remarks>See <see cref="WinStreakEventDescription.LevelCommonTransitionId"/>.</remarks>
		public class LevelConsumption
		{
			public readonly RewardType RewardType;

			readonly WinStreakEventManager manager;
			readonly int count;
			bool returned;

			public LevelConsumption(WinStreakEventManager manager, int count, RewardType rewardType)
			{
				this.count = count;
				this.manager = manager;
				RewardType = rewardType;
			}

			/// <summary>
			/// A second call does nothing. RestoreLevel adds the count back, capped at MaxLevel.
			/// </summary>
			public void Return()
			{
				if (returned)
					return;
				returned = true;
				manager.RestoreLevel(count);
			}

			/// <summary>
			/// Returns null for a zero count or after Return. Otherwise it starts a transition
			/// owned by this object and sets its value to the consumed count.
			/// </summary>
			public TransitionalNumberManager.ITransition TryCreateLevelTransition()
			{
				if (!IsSignificant())
					return null;
				var transition = TransitionalNumberManager.Instance.BeginTransition(manager.description.LevelCommonTransitionId, this);
				transition.Value = count;
				return transition;
			}

			public bool IsSignificant()
			{
				return count > 0 && !returned;
			}

			public override string ToString()
			{
				return $"LevelConsumption";
			}
		}

		/// <summary>
		/// Persisted event state. Clone is a MemberwiseClone, which copies both fields fully
		/// because they are value types.
		/// </summary>
		class Storage : IAsyncStorage2Member
		{
			[YuzuMember]
			public bool GreetingsWatched;

			[YuzuMember]
			public int Level = 0;

			void IAsyncStorage2Member.OnChanged() { }

			IAsyncStorage2Member IAsyncStorage2Member.Clone()
			{
				return (Storage)MemberwiseClone();
			}
		}

		public class WinStreakEventLevelEarnedConsumerId : IRewardConsumerId { }

		/// <summary>
		/// Display-only item for the level-earned reward. Apply does nothing because EarnLevel
		/// writes the new level to storage itself. Merging sums the counts.
		/// </summary>
		class LevelEarnedRewardItem : IRewardItem, IListEntity
		{
			int count;

			string IListEntity.EntityId => null;

			public LevelEarnedRewardItem(int count)
			{
				this.count = count;
			}

			string IRewardItem.GetModeMarkerId()
			{
				return "WinStreakEventLevelEarned";
			}

			void IRewardItem.Fill(Widget placeholder, IEnumerable<INumberAcceptor> suggestedNumberAcceptors, IEnumerable<ITextAcceptor> suggestedTextAcceptors)
			{
				if (suggestedNumberAcceptors != null)
				{
					foreach (var acceptor in suggestedNumberAcceptors)
					{
						acceptor.Number = count;
					}
				}
			}

			void IRewardItem.Apply() { }

			IRewardItem IRewardItem.BuildForApplying()
			{
				return this;
			}

			bool IRewardItem.TryMergeWith(IRewardItem another)
			{
				if (another is LevelEarnedRewardItem item)
				{
					count += item.count;
					return true;
				}
				else
				{
					return false;
				}
			}

			IListEntity.AfterType IListEntity.IsAfterOf(IListEntity anotherEntity, bool updatePreferred) => IListEntity.AfterType.None;

			IRewardItem IRewardItem.CloneForMerge()
			{
				return Cloner.Clone(this);
			}
		}

		/// <summary>
		/// Greetings reward with no reward type. Applying it sets GreetingsWatched, so the next
		/// FillState computes greetingsRequired as false.
		/// </summary>
		class GreetingsRewardImpl : Reward
		{
			readonly WinStreakEventManager manager;

			public GreetingsRewardImpl(WinStreakEventManager manager) : base(null)
			{
				this.manager = manager;
			}
			protected override void OnApplied()
			{
				AsyncStorage2<SharedStorage>.Change<Storage>((ref Storage newStorage) => newStorage.GreetingsWatched = true);
			}

			public override Fragment CreatePresenter()
			{
				return manager.description.GreetingsFragmentPath.LoadOrDefault<Fragment>();
			}
		}

		class LevelEarnedRewardImpl : Reward
		{
			readonly WinStreakEventManager manager;
			readonly RewardType originalRewardType;

			public LevelEarnedRewardImpl(WinStreakEventManager manager, RewardType rewardType) : base(rewardType)
			{
				this.manager = manager;
				originalRewardType = rewardType;
			}

			/// <summary>
			/// Clears the pending reward only if it is still the same object. If a later EarnLevel
			/// has replaced it in the meantime, that newer reward stays pending.
			/// </summary>
			protected override void OnApplied()
			{
				if (ReferenceEquals(manager.levelEarnedRewardType, originalRewardType))
				{
					manager.levelEarnedRewardType = null;
				}
			}

			public override Fragment CreatePresenter()
			{
				return Instance.description.LevelEarnedRewardPresenterFragmentPath.LoadOrDefault<Fragment>();
			}
		}

		public readonly SubscriptionHelper Changed = new BasicSubscriptionHelper("WinStreakEventManager");

		public static WinStreakEventManager Instance { get; private set; }

		readonly string descriptionPath;
		readonly int rewardSystemPriority;

		WinStreakEventDescription description;
		readonly FillStateHelper fillStateHelper;

		IConditionsSubscription availabilitySubscription;
		TransitionalNumberManager.ISubscription levelCommonTransitionSubscription;
		ISubscription storageSubscription;
		/// <summary>
		/// Pending level-earned reward served by ConsumeReward. It is cleared when applied, on
		/// ConsumeLevels, or when the event becomes unavailable.
		/// </summary>
		RewardType levelEarnedRewardType;

		bool greetingsRequired;

		WinStreakEventManager(string descriptionPath, int rewardSystemPriority)
		{
			this.descriptionPath = descriptionPath;
			this.rewardSystemPriority = rewardSystemPriority;
			// FillState is the callback that fillStateHelper invokes.
			fillStateHelper = new FillStateHelper(false, true, false, FillState);
		}

		/// <summary>
		/// A second call throws, so only one instance ever exists.
		/// </summary>
		public static void Activate(string descriptionPath, int rewardSystemPriority)
		{
			if (Instance != null)
			{
				throw new InvalidOperationException("WinStreakEventManager already activated");
			}

			Instance = new WinStreakEventManager(descriptionPath, rewardSystemPriority);
			Instance.Initialize();
		}

		/// <summary>
		/// Any storage change is handed to fillStateHelper, which drives FillState.
		/// </summary>
		void OnStorageChanged(Type changedType)
		{
			fillStateHelper.ModelChanged(null, false);
		}

		public Item GetItem(bool isForView = false)
		{
			var storage = AsyncStorage2<SharedStorage>.Instance.Get<Storage>();
			// The view adds the running transition value, truncated to int, and the result is
			// clamped. With MaxLevel 3 and stored level 2, a value of 3 gives min(3, 5) = 3, and a
			// value of -3 gives max(0, -1) = 0.
			int level = Math.Max(0, Math.Min(description.MaxLevel, storage.Level + (isForView ? (int) levelCommonTransitionSubscription.Value : 0)));
			// Check also returns the remaining time, which goes into Item. The increment is
			// discarded.
			var available = availabilitySubscription.Check(out var time, out var _);
			var state = available ? WinStreakState.Available : WinStreakState.Unavailable;
			// Needs ByLevelRewards to have an entry at level, or the index throws.
			return new Item(description, state, level, time, available ? description.ByLevelRewards[level] : null);
		}

		void FillState(bool animated)
		{
			// Leaving availability wipes progress. Each stored field is written only when it
			// differs from its reset value.
			if(GetItem(false).State == WinStreakState.Unavailable)
			{
				if (AsyncStorage2<SharedStorage>.Instance.Get<Storage>().GreetingsWatched)
				{
					AsyncStorage2<SharedStorage>.Change<Storage>((ref Storage storage) => storage.GreetingsWatched = false);
				}

				if (AsyncStorage2<SharedStorage>.Instance.Get<Storage>().Level > 0)
				{
					AsyncStorage2<SharedStorage>.Change<Storage>((ref Storage storage) => storage.Level = 0);
				}

				levelEarnedRewardType = null;

				greetingsRequired = false;
			}
			else
			{
				// While available, greetings are owed until GreetingsWatched is set.
				greetingsRequired = AsyncStorage2<SharedStorage>.Instance.Get<Storage>().GreetingsWatched == false;
			}

			Changed?.Notify();
		}

		/// <summary>
		/// Ignored while unavailable, and negative counts throw. The gain is clamped: at level 2
		/// with MaxLevel 3, earning 3 gives willLevel 3 and a reported count of 1.
		/// </summary>
		void EarnLevel(int count)
		{
			if (count < 0)
				throw new ArgumentException("Count can not be negative");
			var item = GetItem(false);
			if (item.State == WinStreakState.Unavailable)
				return;
			var willLevel = item.Level + count;
			if (willLevel > description.MaxLevel)
				willLevel = description.MaxLevel;
			count = willLevel - item.Level;
			levelEarnedRewardType = new RewardType();
			levelEarnedRewardType.PlaceholderId = "WinStreakEventEarnedLevel";
			levelEarnedRewardType.Items.Add(new LevelEarnedRewardItem(count));
			// The built instance is stored, because LevelEarnedRewardImpl later compares against
			// this exact reference. The reward is applied before the level is written.
			levelEarnedRewardType = levelEarnedRewardType.BuildForApplying();
			levelEarnedRewardType.TryApply();
			AsyncStorage2<SharedStorage>.Change<Storage>((ref Storage storage) => storage.Level = willLevel);
		}

		/// <summary>
		/// Used by LevelConsumption.Return. It adds levels back capped at MaxLevel and does not
		/// check availability.
		/// </summary>
		void RestoreLevel(int count)
		{
			if (count < 0)
				throw new ArgumentException("Count can not be negative");
			AsyncStorage2<SharedStorage>.Change<Storage>((ref Storage storage) =>
			{
				storage.Level += count;
				if (storage.Level > description.MaxLevel)
					storage.Level = description.MaxLevel;
			});
		}

		/// <summary>
		/// Returns null while unavailable. Otherwise it snapshots the level and current reward,
		/// zeroes the stored level and drops any pending level-earned reward. A snapshot taken at
		/// level 0 is not significant.
		/// </summary>
		public LevelConsumption ConsumeLevels()
		{
			var item = GetItem(false);
			if (item.State == WinStreakState.Unavailable)
				return null;
			levelEarnedRewardType = null;
			var result = new LevelConsumption(this, item.Level, item.CurrentReward);
			AsyncStorage2<SharedStorage>.Change<Storage>((ref Storage storage) => storage.Level = 0);
			return result;
		}

		/// <summary>
		/// Greetings take priority for the null consumer id. The level-earned reward goes only to
		/// WinStreakEventLevelEarnedConsumerId while one is pending. Every other request gets null.
		/// </summary>
		Reward IRewardsProvider.ConsumeReward(Type rewardConsumerId, IEnumerable<IRewardConsumerId> rewardConsumerIds, Type activityType)
		{
			if (rewardConsumerId == null && greetingsRequired)
			{
				return new GreetingsRewardImpl(this);
			}

			if (rewardConsumerId == typeof(WinStreakEventLevelEarnedConsumerId) && levelEarnedRewardType != null)
			{
				return new LevelEarnedRewardImpl(this, levelEarnedRewardType);
			}

			return null;
		}

		Reward IRewardsProvider.ConsumeConcurrentReward(Type rewardConsumerId, IEnumerable<IRewardConsumerId> rewardConsumerIds, Type activityType, Reward activeReward)
		{
			// No concurrent reward will be returned
			return null;
		}
	}
}
