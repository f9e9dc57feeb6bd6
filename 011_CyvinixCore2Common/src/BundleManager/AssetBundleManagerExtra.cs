/*
 * Registers a single rewards provider that reacts to asset bundle state. When the reward system
 * asks with no consumer id type and a critical bundle is invalid, it returns a reward that shows a
 * blocking activity. That activity shows an optional fragment and listens for bundle changes. Once
 * no critical bundle is invalid, it restores the activity it replaced, or restarts the game if
 * there was none. For the validating consumer id type, it returns a fragment reward while bundles
 * are validating. Activate must be called before the nested activity reads Instance.
 */
using System.Collections.Generic;
using Cyvinix.Core1.Common.BundleManager;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.GameSystem;
using Cyvinix.Core2.Common.Performance;
using Cyvinix.Core2.Common.RewardSystem;
using Lime;
using Yuzu;

namespace Cyvinix.Core2.Common.BundleManager
{
	public class AssetBundleManagerExtra : IRewardsProvider
	{
		public static AssetBundleManagerExtra Instance { get; private set; }

		private readonly string validatingFragmentPath;
		private readonly string criticalDownloadingFragmentPath;
		private readonly int rewardSystemPriority;

		class ActivityAssetBundleCriticalDownloading : Activity
		{
			private ISubscription bundlesSubscription;
			private Fragment presenceFragment;
			private ActivitySnapshot previousActivitySnapshot;

			protected override void OnPreStarting(Activity previousActivity)
			{
				// Captures the replaced activity so it can be restored when downloads finish; with
				// no previous activity the handler falls back to restarting the game.
				if (previousActivity != null)
				{
					previousActivitySnapshot = ActivityManager.Instance.MakeActivitySnapshot(previousActivity);
				}
				// Needs Instance to be set by Activate; when the fragment can't be loaded this is
				// null and the activity runs without it.
				presenceFragment = Instance.CreateCriticalDownloadingFragment();
				if (presenceFragment != null)
				{
					AddFragment(presenceFragment);
				}

				AssetBundleManager.Instance.BundleChanged.Subscribe(
					ref bundlesSubscription,
					null, _ =>
					{
						// The null check stops the handler from acting again after it
						// unsubscribes, and clearing the field releases the wait in
						// OnWillBecomeStopped.
						if (bundlesSubscription != null && !AssetBundleManager.Instance.HasCriticalInvalid())
						{
							bundlesSubscription.Unsubscribe();
							bundlesSubscription = null;
							if (previousActivitySnapshot != null)
							{
								previousActivitySnapshot.Restore();
							}
							else
							{
								Game.Instance.Restart();
							}
						}
					});
			}

			protected override void OnStarted(Activity previousActivity)
			{
			}

			protected override void OnStop(Activity nextActivity)
			{
				PerformanceToolsManager.Instance?.TryCompactLargeObjectHeap();
			}

			protected override System.Collections.Generic.IEnumerator<object> OnWillBecomeStopped(Activity nextActivity)
			{
				// Stopping is deferred while the subscription is live, so the activity leaves only
				// after the bundle handler has cleared it.
				while (bundlesSubscription != null)
				{
					yield return null;
				}
				yield return base.OnWillBecomeStopped(nextActivity);
			}
		}

		class CriticalDownloadingReward : Reward
		{
			public CriticalDownloadingReward() : base(null)
			{
			}

			/// <summary>
			/// Applying the reward switches to the critical-downloading activity, which shows its
			/// own fragment, so the reward has no presenter.
			/// </summary>
			protected override void OnApplied() => ActivityManager.Instance.ShowActivity<ActivityAssetBundleCriticalDownloading>();
			public override Fragment CreatePresenter() => null;
		}

		class LocalStorage : IAsyncStorage2Member
		{
			[YuzuMember]
			public bool DebugInfoEnabled;
			[YuzuMember]
			public bool IsNetLoadingSimulationRequired;

			public void OnChanged()
			{
			}

			public IAsyncStorage2Member Clone() => (LocalStorage)MemberwiseClone();
		}

		private AssetBundleManagerExtra(string validatingFragmentPath, string criticalDownloadingFragmentPath, int rewardSystemPriority)
		{
			this.validatingFragmentPath = validatingFragmentPath;
			this.criticalDownloadingFragmentPath = criticalDownloadingFragmentPath;
			this.rewardSystemPriority = rewardSystemPriority;
		}

		private void Initialize() => RewardsManager.Instance.RegisterProvider(this, rewardSystemPriority);

		/// <summary>
		/// Yields null when the path can't be loaded, which the activity treats as having no
		/// fragment.
		/// </summary>
		internal Fragment CreateCriticalDownloadingFragment() => criticalDownloadingFragmentPath.LoadOrDefault<Fragment>(null);

		/// <summary>
		/// A null type is a general query, answered with the critical-download reward only while a
		/// critical bundle is invalid. The validating consumer id type gets the validating fragment
		/// only while validation is in progress. Any other type gets nothing.
		/// </summary>
		Reward IRewardsProvider.ConsumeReward(System.Type rewardConsumerIdType, IEnumerable<IRewardConsumerId> rewardConsumerIds, System.Type activityType)
		{
			if (rewardConsumerIdType == null)
			{
				if (AssetBundleManager.Instance.HasCriticalInvalid())
				{
					return new CriticalDownloadingReward();
				}
				else
				{
					return null;
				}
			}
			else if(rewardConsumerIdType == typeof(AssetBundleManagerValidatingConsumerId))
			{
				if(AssetBundleManager.Instance.HasValidating())
				{
					return new PresentFragmentReward(validatingFragmentPath);
				}
				else
				{
					return null;
				}
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// This provider never offers a reward next to one that is already active.
		/// </summary>
		Reward IRewardsProvider.ConsumeConcurrentReward(System.Type rewardConsumerIdType, IEnumerable<IRewardConsumerId> rewardConsumerIds,
			System.Type activityType, Reward activeReward) => null;

		public class AssetBundleManagerValidatingConsumerId : IRewardConsumerId
		{
		}

		/// <summary>
		/// A second call throws, so only one provider is registered with the rewards manager, at
		/// the given priority.
		/// </summary>
		public static void Activate(string validatingFragmentPath, string criticalDownloadingFragmentPath, int rewardSystemPriority)
		{
			if (Instance != null)
			{
				throw new System.InvalidOperationException("AssetBundleManagerExtra already activated");
			}
			Instance = new AssetBundleManagerExtra(validatingFragmentPath, criticalDownloadingFragmentPath, rewardSystemPriority);
			Instance.Initialize();
		}
	}
}
