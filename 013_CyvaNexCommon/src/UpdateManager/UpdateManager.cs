/*
 * Singleton that reads update flags and two condition sets from a settings provider and offers
 * update prompts to the rewards system. Activate builds the single instance and calls Initialize,
 * which hooks storage changes, subscribes both condition sets, starts the fill-state helper and
 * registers the instance as a rewards provider. When a reward is requested, the forced-update
 * conditions are checked first and yield a reward that opens ActivityForcedUpdate; otherwise the
 * has-update conditions yield a reward whose window stamps the last-watched date in shared
 * storage. Changed tells listeners about changes to flags, conditions or storage.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.SettingsProvider;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Time;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.Fragments;
using Cyvinix.Core2.Common.RewardSystem;
using Yuzu;
using AsyncStorage2 = Cyvinix.Core1.Common.Store.AsyncStorage2<Cyvinix.Core1.Common.Store.SharedStorage>;

namespace CyvaNex.Common.UpdateManager {
	public class UpdateManager : IRewardsProvider {
		public enum Settings {
			HasUpdate,
			ForcedUpdate,
			HasUpdateConditions,
			ForcedUpdateConditions
		}

		public readonly SubscriptionHelper Changed;

		private readonly IUpdateManagerEnvironment environment;

		private readonly FillStateHelper fillStateHelper;

		private readonly SettingsProvider<Settings> settingsProvider;

		private readonly int rewardSystemPriority;

		private readonly AvailabilityConditions hasUpdateConditions;

		private readonly AvailabilityConditions forcedUpdateConditions;

		private ISubscription? environmentSubscription;

		private IConditionsSubscription? hasUpdateConditionsSubscription;
		private IConditionsSubscription? forcedUpdateConditionsSubscription;

		public static UpdateManager? Instance { get; private set; }

		public bool HasUpdate { get; private set; }

		public bool IsForcedUpdate { get; private set; }

		/// <summary>
		/// Read from shared storage on every access; null when no watch date has been stored.
		/// </summary>
		public DateTimeOffset? LastWatchedUpdateDate => AsyncStorage2.Instance.Get<Storage>().LastWatchedUpdateDate;

		private UpdateManager(
			IUpdateManagerEnvironment environment,
			SettingsProvider<Settings> settingsProvider,
			int rewardSystemPriority
		) {
			this.environment = environment;
			this.settingsProvider = settingsProvider;
			this.rewardSystemPriority = rewardSystemPriority;

			// Both condition sets are read once here, so later settings changes do not replace
			// them.
			hasUpdateConditions = settingsProvider.GetValue<AvailabilityConditions>(Settings.HasUpdateConditions);
			forcedUpdateConditions = settingsProvider.GetValue<AvailabilityConditions>(Settings.ForcedUpdateConditions);

			Changed = new BasicSubscriptionHelper(nameof(UpdateManager));
			// FillStateInner is the callback the helper uses to recompute HasUpdate and
			// IsForcedUpdate.
			fillStateHelper = new FillStateHelper(false, true, false, FillStateInner);
		}

		Reward? IRewardsProvider.ConsumeReward(
			Type? rewardConsumerIdType, IEnumerable<IRewardConsumerId> rewardConsumerIds, Type activityType
		) {
			// A specific consumer type other than UpdateInfoConsumerId gets nothing, while a null
			// type accepts any request.
			if (rewardConsumerIdType != null && rewardConsumerIdType != typeof(UpdateInfoConsumerId)) return null;

			// The subscriptions are assigned in Initialize, so this relies on Activate having run;
			// a forced update takes precedence over the plain update prompt.
			if (forcedUpdateConditionsSubscription!.Check()) {
				return new ForcedUpdateReward();
			}

			if (hasUpdateConditionsSubscription!.Check()) {
				return new HasUpdateRewardImpl(environment);
			}

			return null;
		}

		Reward? IRewardsProvider.ConsumeConcurrentReward(
			Type? rewardConsumerIdType, IEnumerable<IRewardConsumerId> rewardConsumerIds, Type activityType,
			Reward activeReward
		) {
			// Never offers a reward alongside one that is already active.
			return null;
		}

		/// <summary>
		/// Loads the fragment from the first item of ForcedUpdateWindowInfo, or builds a plain
		/// Fragment from the second.
		/// </summary>
		public Fragment? CreatePresenterForActivityForcedUpdate() =>
			environment.ForcedUpdateWindowInfo.Item1.LoadOrDefault<Fragment>(() => new Fragment(environment.ForcedUpdateWindowInfo.Item2));

		/// <summary>
		/// Steps run in order: the condition subscriptions exist before fillStateHelper.Start
		/// computes the first state, and registration comes last, so ConsumeReward finds both
		/// subscriptions set.
		/// </summary>
		private void Initialize() {
			// Storage changes refresh the state and notify, so conditions depending on the
			// last-watched date are re-evaluated.
			AsyncStorage2.Instance.DataChanged.Subscribe(ref environmentSubscription, typeof(Storage), _ => { fillStateHelper.ModelChangedForSubscription(); Changed.Notify(); });

			// Condition changes only forward a notification and do not refill the flag state.
			hasUpdateConditions.Subscribe(out hasUpdateConditionsSubscription, Changed.Notify);
			forcedUpdateConditions.Subscribe(out forcedUpdateConditionsSubscription, Changed.Notify);

			fillStateHelper.Start();
			// Registration is skipped when no rewards manager exists.
			RewardsManager.Instance?.RegisterProvider(this, rewardSystemPriority);
		}

		/// <summary>
		/// The animated flag is unused; a notification goes out only when at least one flag has
		/// really changed, so refills with unchanged settings stay silent.
		/// </summary>
		private void FillStateInner(bool animated) {
			var hasUpdate = CalculateHasUpdate();
			var isForceUpdate = CalculateIsForceUpdate();

			if (hasUpdate != HasUpdate || isForceUpdate != IsForcedUpdate) {
				HasUpdate = hasUpdate;
				IsForcedUpdate = isForceUpdate;
				Changed.Notify();
			}
		}

		private bool CalculateHasUpdate() {
			return settingsProvider.GetValue<bool>(Settings.HasUpdate);
		}

		private bool CalculateIsForceUpdate() {
			return settingsProvider.GetValue<bool>(Settings.ForcedUpdate);
		}

		public static void Activate(
			IUpdateManagerEnvironment environment,
			SettingsProvider<Settings> settingsProvider,
			int rewardSystemPriority
		) {
			// A second activation throws instead of replacing the existing instance.
			if (Instance != null) throw new InvalidOperationException("UpdateManager already activated");

			Instance = new UpdateManager(environment, settingsProvider, rewardSystemPriority);
			Instance.Initialize();
		}

		private class HasUpdateRewardImpl : Reward {
			private readonly IUpdateManagerEnvironment environment;

			public HasUpdateRewardImpl(IUpdateManagerEnvironment environment) : base(null) {
				this.environment = environment;
			}

			/// <summary>
			/// Both applying and presenting stamp the current time, which restarts the period that
			/// ConditionTimePassedSinceLastWatchedUpdate measures.
			/// </summary>
			protected override void OnApplied() {
				AsyncStorage2.Change<Storage>(
					(ref Storage storage) => { storage.LastWatchedUpdateDate = TimeManager.Instance.Now; });
			}

			/// <summary>
			/// Loads from the first item of HasUpdateWindowInfo, or falls back to an
			/// InteractivePhasedFragment built from the second.
			/// </summary>
			public override Fragment? CreatePresenter() =>
				environment.HasUpdateWindowInfo.Item1.LoadOrDefault<Fragment>(
					() => new InteractivePhasedFragment(environment.HasUpdateWindowInfo.Item2));

			public override void NotifyPresented() {
				base.NotifyPresented();
				AsyncStorage2.Change<Storage>(
					(ref Storage storage) => { storage.LastWatchedUpdateDate = TimeManager.Instance.Now; });
			}
		}

		private class ForcedUpdateReward : Reward {
			public ForcedUpdateReward() : base(null) { }

			/// <summary>
			/// Has no presenter of its own; applying it switches to ActivityForcedUpdate, which
			/// shows the forced-update window.
			/// </summary>
			protected override void OnApplied() {
				ActivityManager.Instance.ShowActivity<ActivityForcedUpdate>();
			}

			public override Fragment? CreatePresenter() {
				return null;
			}
		}

		/// <summary>
		/// Marker type that consumers pass to request update rewards from this provider.
		/// </summary>
		public class UpdateInfoConsumerId : IRewardConsumerId { }

		/// <summary>
		/// Persisted shared-storage record; Clone makes a memberwise copy of its one field.
		/// </summary>
		private class Storage : IAsyncStorage2Member {
			[YuzuMember]
			public DateTimeOffset? LastWatchedUpdateDate;

			void IAsyncStorage2Member.OnChanged() { }

			IAsyncStorage2Member IAsyncStorage2Member.Clone() {
				return (Storage) MemberwiseClone();
			}
		}
	}
}
