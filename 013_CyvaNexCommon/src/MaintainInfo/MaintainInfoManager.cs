/*
 * Singleton that tracks a maintenance flag and, as a reward provider, hands out a reward that
 * shows a maintenance activity. Activate builds the one instance and calls Initialize.
 * FillStateInner reads IMaintainFlagProvider and notifies Changed only when the flag flips, and
 * ConditionIsUnderMaintenance listens to that. ConsumeReward returns a RewardImpl while the
 * maintenance conditions hold. Applying that reward shows ActivityUnderMaintenance, which displays
 * a fragment, waits for the conditions to turn false and then restarts the game through the
 * environment.
 */
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.CyvinixLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.RewardSystem;
using System;
using System.Collections.Generic;

namespace CyvaNex.Common.MaintainInfo
{
	public partial class MaintainInfoManager : IRewardsProvider
	{
		/// <summary>
		/// Marker type: ConsumeReward serves requests made with this id type or with no type at
		/// all.
		/// </summary>
		public class MaintainInfoConsumerId : IRewardConsumerId { }
		private class ActivityUnderMaintenance : Activity
		{
			private IConditionsSubscription maintainConditionSubscription;
			private Fragment fragmentUnderMaintenance;

			/// <summary>
			/// The fragment comes from the manager's factory and is added only if not null. The
			/// conditions subscription is made here, before the activity starts.
			/// </summary>
			protected override void OnPreStarting(Activity previousActivity)
			{
				this.fragmentUnderMaintenance = MaintainInfoManager.Instance.CreatePresenterForActivityUnderMaintenance();
				if (fragmentUnderMaintenance != null)
				{
					this.AddFragment(this.fragmentUnderMaintenance);
				}

				MaintainInfoManager.Instance.UnderMaintenanceConditions.Subscribe(out this.maintainConditionSubscription, this.OnMaintainChangedChanged);
			}

			protected override void OnStarted(Activity previousActivity)
			{
			}

			protected override void OnStop(Activity nextActivity)
			{
			}

			/// <summary>
			/// When the conditions stop holding, the game restarts and the subscription is dropped.
			/// The null field is what releases the wait in OnWillBecomeStopped.
			/// </summary>
			private void OnMaintainChangedChanged()
			{
				// The null check keeps this from running a second time once the subscription has
				// been cleared.
				if (maintainConditionSubscription != null && !maintainConditionSubscription.Check())
				{
					MaintainInfoManager.Instance.environment.RestartGame();

					maintainConditionSubscription.Unsubscribe();
					maintainConditionSubscription = null;
				}
			}

			protected override IEnumerator<object> OnWillBecomeStopped(Activity nextActivity)
			{
				// Stopping is held back for as long as maintenance lasts, that is, until
				// OnMaintainChangedChanged clears the subscription.
				while (maintainConditionSubscription != null)
				{
					yield return null;
				}

				yield return base.OnWillBecomeStopped(nextActivity);

				// The fragment is removed first, and the loop below waits until it reports Hidden.
				this.fragmentUnderMaintenance?.RemoveFromActivity();

				// With no fragment the null check is always unequal to Hidden, so this loop
				// never ends.
				while (this.fragmentUnderMaintenance?.VisibilityState != Cyvinix.Core1.Common.Utils.StatesLibrary.TransitionalVisibilityWidgetState.Hidden)
				{
					yield return null;
				}
			}
		}

		private class RewardImpl : Reward
		{
			public RewardImpl() : base(null)
			{
			}

			protected override void OnApplied()
			{
				ActivityManager.Instance.ShowActivity<ActivityUnderMaintenance>();
			}

			public override Fragment CreatePresenter()
			{
				// The reward has no presenter of its own; what is shown comes from the activity's
				// fragment.
				return null;
			}
		}

		public enum Settings
		{
			UnderMaintenanceConditions
		}
		
		/// <summary>
		/// Read from settings in the constructor; ActivityUnderMaintenance subscribes to these
		/// conditions to know when maintenance ends.
		/// </summary>
		public readonly AvailabilityConditions UnderMaintenanceConditions;

		private readonly int rewardSystemPriority;
		private readonly FillStateHelper fillStateHelper;

		private readonly IMaintainFlagProvider maintainFlagProvider;
		private readonly IMaintainInfoEnvironment environment;
		private ISubscription maintainFlagProviderSubscription;

		internal readonly SubscriptionHelper Changed;
		internal bool IsUnderMaintenanceFlagRisen { get; private set; } = false;

		private IConditionsSubscription underMaintenanceConditionsSubscription;

		public static MaintainInfoManager Instance { get; private set; } = null;

		private MaintainInfoManager(IMaintainFlagProvider maintainFlagProvider, IMaintainInfoEnvironment environment, Cyvinix.Core1.Common.SettingsProvider.SettingsProvider<Settings> settingsProvider, int rewardSystemPriority)
		{

			this.maintainFlagProvider = maintainFlagProvider;
			this.rewardSystemPriority = rewardSystemPriority;
			this.Changed = new BasicSubscriptionHelper("MaintainInfoManager");
			this.fillStateHelper = new FillStateHelper(false, true, false, FillStateInner);

			this.environment = environment;
			this.UnderMaintenanceConditions = settingsProvider.GetValue<AvailabilityConditions>(Settings.UnderMaintenanceConditions);
		}

		Reward Cyvinix.Core2.Common.RewardSystem.IRewardsProvider.ConsumeReward(Type rewardConsumerIdType, IEnumerable<IRewardConsumerId> rewardConsumerIds,
			Type activityType)
		{
			// A null id type counts the same as MaintainInfoConsumerId; any other type gets no
			// reward.
			if (rewardConsumerIdType != null && rewardConsumerIdType != typeof(MaintainInfoConsumerId))
			{
				return null;
			}

			// A reward is offered only while the maintenance conditions check true.
			if (this.underMaintenanceConditionsSubscription.Check())
			{
				return new RewardImpl();
			}
			else
			{
				return null;
			}
		}

		Reward Cyvinix.Core2.Common.RewardSystem.IRewardsProvider.ConsumeConcurrentReward(Type rewardConsumerIdType, IEnumerable<IRewardConsumerId> rewardConsumerIds, 
			Type activityType, Reward activeReward)
		{
			// This provider never offers a concurrent reward.
			return null;
		}
		
		private Fragment CreatePresenterForActivityUnderMaintenance()
		{
			// Item1 is loaded as a Fragment, and the lambda builds a Fragment from Item2 as the
			// fallback that LoadOrDefault takes.
			return this.environment.UnderMaintenanceWindowInfo.Item1.LoadOrDefault<Fragment>(
				() => new Fragment(this.environment.UnderMaintenanceWindowInfo.Item2));
		}

		private void FillStateInner(bool animated)
		{
			var isUnderMaintenance = this.CalculateIsUnderMaintenance();
			// Notification happens only on a change. If the stored flag is false and the provider
			// says true, the flag is set and Changed fires. If the next call again says true,
			// nothing happens.
			if (isUnderMaintenance != this.IsUnderMaintenanceFlagRisen)
			{
				this.IsUnderMaintenanceFlagRisen = isUnderMaintenance;
				this.Changed.Notify();
			}
		}

		private bool CalculateIsUnderMaintenance()
		{
			var result = this.maintainFlagProvider.IsUnderMaintenance;
			
			return result;
		}

		public static void Activate(IMaintainFlagProvider maintainFlagProvider, IMaintainInfoEnvironment environment, 
			Cyvinix.Core1.Common.SettingsProvider.SettingsProvider<Settings> settingsProvider, int rewardSystemPriority)
		{
			// A second Activate throws. Instance is assigned before Initialize, so code run by
			// Initialize can already reach it.
			if (Instance != null)
			{
				throw new InvalidOperationException("MaintainInfoManager already activated");
			}

			Instance = new MaintainInfoManager(maintainFlagProvider, environment, settingsProvider, rewardSystemPriority);
			Instance.Initialize();
		}
	}
}
