/*
 * Turns failed disk-space occupation requests from StorageManager into rewards that show a
 * configured scene. Activate creates the single instance once and loads the description asset. It
 * then registers the instance with RewardsManager at the given priority and starts collecting
 * failed requests. When the reward system asks this provider for a reward, it takes queued
 * requests oldest first and matches each request's reason against the description's reactions. The
 * first match becomes a reward whose presenter passes the request to a StorageOccupationComponent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.Assets;
using Cyvinix.Core1.Common.StorageManagement;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.RewardSystem;
using Yuzu;

namespace CyvaNex.Common.StorageManagement
{
    public sealed class ExtendedStorageManager : IRewardsProvider
    {
        private readonly int rewardSystemPriority;
        private readonly string descriptionPath;
        /// <summary>
        /// Failed requests in arrival order. The OccupationFailed handler fills this list and
        /// ConsumeReward drains it.
        /// </summary>
        private readonly List<StorageManager.IFileRequest> failedOccupationRequests;
        private ExtendedStorageManagerDescription description;


        public static ExtendedStorageManager Instance { get; private set; }


        private ExtendedStorageManager(string descriptionPath, int rewardSystemPriority)
        {
            this.descriptionPath = descriptionPath;
            this.rewardSystemPriority = rewardSystemPriority;
            failedOccupationRequests = new List<StorageManager.IFileRequest>();
        }

        private void Initialize()
        {
            // The description is loaded synchronously before the provider is registered, because
            // ConsumeReward reads it.
            description = AssetsManager.Instance.GetSimpleSync<ExtendedStorageManagerDescription>(descriptionPath, AssetsManager.PreloadAssetsType.None).Value;

            RewardsManager.Instance.RegisterProvider(this, rewardSystemPriority);
            StorageManager.Instance.OccupationFailed += request => failedOccupationRequests.Add(request);
        }

        Reward IRewardsProvider.ConsumeReward(Type rewardConsumerIdType, IEnumerable<IRewardConsumerId> rewardConsumerIds, Type activityType)
        {
            // A null consumer type is handled like SpaceOccupationFailedConsumerId. Any other type
            // yields no reward.
            if (rewardConsumerIdType == null || rewardConsumerIdType == typeof(SpaceOccupationFailedConsumerId))
            {
                // A call returns at most one reward. A request with no matching reaction is
                // removed and dropped. For example, with the queue [A with no match, B with a
                // match, C], A is discarded, B becomes the reward, and C stays queued for a later
                // call.
                while (failedOccupationRequests.Count > 0)
                {
                    var occupationRequest = failedOccupationRequests[0];
                    failedOccupationRequests.RemoveAt(0);

                    // When several reactions match, the first one in list order is used.
                    var failedPresenterInfo = description
                        .OccupationReasonReactions
                        .FirstOrDefault(reaction => occupationRequest.Reason.IsEqualsTo(reaction.Reason));
                    if (failedPresenterInfo == null)
                        continue;

                    return new OccupationFailedRewardImpl(failedPresenterInfo, occupationRequest);
                }
            }

            return null;
        }

        /// <summary>
        /// This provider never offers a reward concurrently with an active one.
        /// </summary>
        Reward IRewardsProvider.ConsumeConcurrentReward(Type rewardConsumerIdType, IEnumerable<IRewardConsumerId> rewardConsumerIds, Type activityType, Reward activeReward)
        {
            return null;
        }

        /// <summary>
        /// A second call throws. Instance is assigned before Initialize runs, so it is already set
        /// while the description loads.
        /// </summary>
        public static void Activate(string descriptionPath, int rewardSystemPriority)
        {
            if (Instance != null)
                throw new InvalidOperationException("ExtendedStorageManager already activated");

            Instance = new ExtendedStorageManager(descriptionPath, rewardSystemPriority);
            Instance.Initialize();
        }


        private class OccupationFailedRewardImpl : Reward
        {
            private readonly ExtendedStorageManagerDescription.OccupationReasonReaction reaction;
            private readonly StorageManager.IFileRequest request;


            public OccupationFailedRewardImpl(ExtendedStorageManagerDescription.OccupationReasonReaction reaction, StorageManager.IFileRequest request) : base(null)
            {
                this.reaction = reaction;
                this.request = request;
            }

            public override Fragment CreatePresenter()
            {
                // The scene is loaded each time a presenter is created. If the asset fails to
                // load, no presenter is returned.
                var failedPresenter = AssetsManager.Instance.GetSimpleSync<Fragment>(reaction.FailedPresenter, AssetsManager.PreloadAssetsType.None).Value;
                if (failedPresenter == null)
                    return null;

                var occupationComponent = failedPresenter.Components.Get<StorageOccupationComponent>();
                // The component is optional; a scene without it is shown without the request's
                // data.
                occupationComponent?.ProvideFileRequest(request);

                return failedPresenter;
            }

            protected override void OnApplied()
            {
                // ignored
            }
        }

        private class LocalStorage : IAsyncStorage2Member
        {
            [YuzuMember]
            public bool IsNotEnoughSpaceSimulated = false;

            void IAsyncStorage2Member.OnChanged()
            {
                // ignored
            }

            IAsyncStorage2Member IAsyncStorage2Member.Clone()
            {
                return (LocalStorage)MemberwiseClone();
            }
        }

        /// <summary>
        /// An empty marker type that ConsumeReward matches on to recognise a request for
        /// occupation-failure rewards.
        /// </summary>
        public class SpaceOccupationFailedConsumerId : IRewardConsumerId
        {
        }
    }
}
