/*
 * Keeps a single reward manager that runs passes on each root update, and each pass picks at most
 * one reward from the registered providers for the registered consumers and shows its presenter
 * fragment in the current activity. Consumers are grouped by the runtime type of their id, with
 * null ids filed under NullConsumerId, and held suppress keys narrow which groups may take
 * rewards. Each pass first drops presenters that were collected or hidden. It then asks providers
 * in priority order, preferring consumers inside the newest live presenter and falling back to
 * concurrent rewards. Activate must run once before Instance is used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static Cyvinix.Core1.Common.CitronLifeCycle.CitronBehaviorComponentLibrary;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.GameSystem;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Utils.StatesLibrary;
using Lime;

namespace Cyvinix.Core2.Common.RewardSystem
{
    public partial class RewardsManager
    {
        /// <summary>
        /// Key held in ConsumingSuppressLock; while any keys are held, a consumer id type may take
        /// rewards only if every held key lists it in AllowedConsumerIdTypes.
        /// </summary>
        public readonly struct SuppressKeyWithAllowedConsumers
        {
            public readonly List<Type> AllowedConsumerIdTypes;
            /// <summary>
            /// Optional; when null, ToString falls back to the struct's default text, its type
            /// name.
            /// </summary>
            readonly Func<string> extraInfoProvider;

            public SuppressKeyWithAllowedConsumers(List<Type> allowedConsumerIdTypes, Func<string> extraInfoProvider = null)
            {
                AllowedConsumerIdTypes = allowedConsumerIdTypes;
                this.extraInfoProvider = extraInfoProvider;
            }

            public override string ToString() =>
                extraInfoProvider?.Invoke() ?? base.ToString();
        }


        /// <summary>
        /// Stands for the null id of consumers that have none, since a dictionary key cannot be null.
        /// </summary>
        class NullConsumerId : IRewardConsumerId { }

        /// <summary>
        /// Null until Activate runs, then set once.
        /// </summary>
        public static RewardsManager Instance { get; private set; }

        /// <summary>
        /// Its add and remove callbacks only raise Changed, so taking or releasing a key lets
        /// listeners re-check IsConsumingPotentiallyPossible.
        /// </summary>
        public LockHelper<SuppressKeyWithAllowedConsumers> ConsumingSuppressLock;
        /// <summary>
        /// Entries here are mirrored into consumerIdsLockMap by the callbacks set up in
        /// CtorConsuming.
        /// </summary>
        public LockHelper<IRewardConsumer> ConsumersRegistry;
        /// <summary>
        /// True while ProcessOnce runs its loop; a nested call then only sets the two flags below.
        /// </summary>
        bool isUpdateActive;
        /// <summary>
        /// Set by a nested ProcessOnce call so the running loop makes one more pass.
        /// </summary>
        bool hasUpdateDuringActive;
        /// <summary>
        /// Set by a nested forced call; UpdateAllowed fires once after the loop ends.
        /// </summary>
        bool hasForcedUpdateDuringUpdate;
        
        public readonly SubscriptionHelper Changed;
        public readonly SubscriptionHelper UpdateAllowed;
        public readonly SubscriptionHelper<string> LastAppliedRewardChanged;

        /// <summary>
        /// Presenters shown for consumed rewards, held weakly so a collected fragment can be
        /// detected; each entry keeps its StateChanged subscription so it can be unsubscribed on
        /// removal.
        /// </summary>
        readonly List<(Reward reward, WeakReference<Fragment> fragment, ISubscription subscription)> activeRewardFragments =
            new List<(Reward, WeakReference<Fragment>, ISubscription)>();
        
        // HashSet doesn't guarantee any enumeration order and List doesn't provide effective association of IRewardConsumerId
        readonly Dictionary<Type, List<IRewardConsumer>> consumerIdsLockMap =
            new Dictionary<Type, List<IRewardConsumer>>();
        
        /// <summary>
        /// Scratch lists for RefineAndTryApply; a list is cleared before being pushed back, so a
        /// popped list is always empty.
        /// </summary>
        readonly Stack<List<(Type consumerIdType, IEnumerable<IRewardConsumer> consumers)>> poolConsumerIdsList =
            new Stack<List<(Type consumerIdType, IEnumerable<IRewardConsumer> consumers)>>();
        
        /// <summary>
        /// Kept sorted by descending priority, so the highest priority provider is asked first.
        /// </summary>
        readonly List<(int priority, IRewardsProvider provider)> providers =
            new List<(int priority, IRewardsProvider provider)>();
        
        /// <summary>
        /// Keyed by RewardType.Id, or by PlaceholderId when Id is null.
        /// </summary>
        readonly Dictionary<string, RewardType> lastAppliedRewardTypes =
            new Dictionary<string, RewardType>();
        
        /// <summary>
        /// Private, so instances only come from Activate.
        /// </summary>
        RewardsManager()
        {
            Changed = new BasicSubscriptionHelper("Changed@RewardsManager", 50);
            UpdateAllowed = new BasicSubscriptionHelper("UpdateAllowed@RewardsManager", 64);
            LastAppliedRewardChanged = new BasicSubscriptionHelper<string>("LastAppliedRewardChanged@RewardsManager", 64);

            // Runs after the helpers exist because the lock callbacks raise Changed.
            CtorConsuming();
        }

        /// <summary>
        /// Throws on a second call.
        /// </summary>
        public static void Activate()
        {
            if (Instance != null)
            {
                throw new InvalidOperationException("RewardsManager already activated");
            }

            Instance = new RewardsManager();
            // Initialize runs after Instance is assigned and hooks OnUpdating to the root update
            // loop.
            Instance.Initialize();
        }

        void Initialize()
        {
            ActivateConsuming();
        }

        /// <summary>
        /// Registering the same provider again replaces its entry, changing its priority instead of
        /// adding a duplicate.
        /// </summary>
        public void RegisterProvider(IRewardsProvider provider, int priority)
        {
            providers.RemoveAll(el => el.provider == provider);
            
            providers.Add((priority, provider));

            // v2 - v1 puts higher priorities first: providers at 10 and 5 are asked in that order.
            providers.Sort((v1, v2) => v2.priority - v1.priority);
            Changed.Notify();
        }

        /// <summary>
        /// Returns false and raises nothing when the provider was not registered.
        /// </summary>
        public bool UnregisterProvider(IRewardsProvider provider)
        {
            if (providers.RemoveAll(el => el.provider == provider) == 0)
            {
                return false;
            }
            
            Changed.Notify();
            return true;
        }

        /// <summary>
        /// Refines as a side effect, so asking can drop dead or hidden presenters, call
        /// NotifyPresented on their rewards and raise Changed.
        /// </summary>
        public bool HasActivePresenters()
        {
            var res = (RefineActiveRewardFragments(out var hasFragmentsChanges)?.Count ?? 0) > 0;
            if (hasFragmentsChanges)
            {
                Changed.Notify();
            }

            return res;
        }

        /// <summary>
        /// True when at least one given type has registered consumers and every held suppress key
        /// allows it; with no keys held any registered type passes, a null entry means consumers
        /// with a null id, and an empty argument list gives false.
        /// </summary>
        public bool IsConsumingPotentiallyPossible(params Type[] forConsumerIds)
        {
            return
                forConsumerIds
                    .Select(forConsumerId => forConsumerId ?? typeof(NullConsumerId))
                    .Where(consumerId => consumerIdsLockMap.ContainsKey(consumerId))
                    .Any(consumerId =>
                        ConsumingSuppressLock.EnumerateKeys().All(key => key.AllowedConsumerIdTypes.Contains(consumerId))
                        );
        }

        /// <summary>
        /// Batched requests are merged: only one PostAfterAnimationUpdate component exists at a
        /// time, so many calls in a frame lead to a single forced ProcessOnce.
        /// </summary>
        public void ForceUpdate(bool batched)
        {
            if (batched)
            {
                if (!Game.Root.Components.Contains<PostAfterAnimationUpdate<RewardsManager>>())
                {
                    Game.Root.Components.Add(new PostAfterAnimationUpdate<RewardsManager>((float _) =>
                    {
                        // The component removes itself before processing, so a ForceUpdate raised
                        // during that pass can schedule a new one.
                        Game.Root.Components.Remove<PostAfterAnimationUpdate<RewardsManager>>();
                        ProcessOnce(forced: true);
                    }));
                }
            }
            else
            {
                ProcessOnce(forced: true);
            }
        }

        void CtorConsuming()
        {
            ConsumingSuppressLock = new LockHelper<SuppressKeyWithAllowedConsumers>(_ => Changed.Notify(), _ => Changed.Notify());

            // Files the consumer under the runtime type of its Id, or NullConsumerId for a null
            // Id, creating the list on first use.
            ConsumersRegistry = new LockHelper<IRewardConsumer>(consumer =>
            {
                var type = consumer.Id == null ? typeof(NullConsumerId) : consumer.Id.GetType();
                if (!consumerIdsLockMap.TryGetValue(type, out var consumerList))
                {
                    consumerList = new List<IRewardConsumer>();
                    consumerIdsLockMap[type] = consumerList;
                }
                consumerList.Add(consumer);
                
                Changed.Notify();
            }, consumer =>
            {
                // Finds the list by the same rule; Changed is raised only when the last consumer
                // of that type leaves and the entry is dropped.
                var type = consumer.Id == null ? typeof(NullConsumerId) : consumer.Id.GetType();
                var consumerList = consumerIdsLockMap[type];
                consumerList.Remove(consumer);
                if (consumerList.Count == 0)
                {
                    consumerIdsLockMap.Remove(type);
                    Changed.Notify();
                }
            });
        }

        void ActivateConsuming()
        {
            Game.Root.Updating += OnUpdating;
        }

        /// <summary>
        /// Runs a non-forced pass on each root update.
        /// </summary>
        void OnUpdating(float delta)
        {
            ProcessOnce();
        }

        /// <summary>
        /// A call made while a pass is running does not nest; it is folded into another loop pass
        /// of the running call.
        /// </summary>
        void ProcessOnce(bool forced = false)
        {
            if (isUpdateActive)
            {
                hasUpdateDuringActive = true;
                if (forced)
                {
                    hasForcedUpdateDuringUpdate = true;
                }
                return;
            }
            
            var hasFragmentsChanges = false;
            
            isUpdateActive = true;

            // Starts true so the loop runs at least once; each pass clears it and only a nested
            // call sets it again.
            hasUpdateDuringActive = true;
            while (hasUpdateDuringActive)
            {
                hasUpdateDuringActive = false;
                
                RefineAndTryApply(out var hasChanges);
                hasFragmentsChanges |= hasChanges;
            }

            isUpdateActive = false;

            // Changed is raised once after all passes, not per pass.
            if (hasFragmentsChanges)
            {
                Changed.Notify();
            }

            // UpdateAllowed reports only forced requests that arrived during the loop; a forced
            // call made while idle does not raise it.
            if (hasForcedUpdateDuringUpdate)
            {
                hasForcedUpdateDuringUpdate = false;
                UpdateAllowed.Notify();
            }
        }

        /// <summary>
        /// Walks the list backward so RemoveAt keeps earlier indexes valid; the returned list is
        /// therefore newest entry first, and null when no presenter is live.
        /// </summary>
        List<(Reward reward, Fragment fragment)> RefineActiveRewardFragments(out bool hasFragmentsChanges)
        {
            List<(Reward reward, Fragment fragment)> resList = null;
            List<Reward> destroyedRewards = null;

            // remove targets destroying relation
            for (var i = activeRewardFragments.Count - 1; i >= 0; --i)
            {
                var rewardFragment = activeRewardFragments[i];
                if (!rewardFragment.fragment.TryGetTarget(out var fragment))
                {
                    // object was destroyed
                    rewardFragment.subscription.Unsubscribe();
                    activeRewardFragments.RemoveAt(i);
                    destroyedRewards ??= new List<Reward>();
                    destroyedRewards.Add(rewardFragment.reward);
                    continue;
                }
                
                // Hidden fragments count as finished just like collected ones.
                if (fragment.VisibilityState == TransitionalVisibilityWidgetState.Hidden)
                {
                    // fragment is not active, remove relation
                    rewardFragment.subscription.Unsubscribe();
                    activeRewardFragments.RemoveAt(i);
                    destroyedRewards ??= new List<Reward>();
                    destroyedRewards.Add(rewardFragment.reward);
                    continue;
                }
                
                resList ??= new List<(Reward reward, Fragment fragment)>();
                resList.Add((rewardFragment.reward, fragment));
            }

            // notify destroying to all providers
            if (destroyedRewards != null)
            {
                foreach (var destroyedReward in destroyedRewards)
                {
                    // NotifyPresented runs for the dropped rewards only after the walk, so these
                    // calls cannot change the list mid-iteration.
                    destroyedReward.NotifyPresented();
                }

                // Only removals count as a change; a list of only live entries reports false.
                hasFragmentsChanges = true;
            }
            else
            {
                hasFragmentsChanges = false;
            }
            
            return resList;
        }

        /// <summary>
        /// One pass: refine presenters, gather allowed consumer groups, ask providers for one
        /// reward, then show it.
        /// </summary>
        void RefineAndTryApply(out bool hasFragmentsChanges)
        {
            var rewardFragments = RefineActiveRewardFragments(out hasFragmentsChanges);
            
            // With no current activity there is nowhere to show a presenter, so the pass ends
            // after refining.
            var activity = ActivityManager.Instance.GetActivity();
            if (activity == null)
            {
                return;
            }

            if (!poolConsumerIdsList.TryPop(out var consumersList))
            {
                consumersList = new List<(Type consumerIdType, IEnumerable<IRewardConsumer> consumers)>();
            }

            // Set by the Select below as a side effect, so they are valid only after AddRange has
            // run the query; the index matches the list position because the pooled list starts
            // empty.
            var nullableIndex = -1;
            IEnumerable<IRewardConsumer> nullableConsumers = null;
            // Groups failing any held suppress key are left out; the NullConsumerId key becomes a
            // null type, so providers see null for id-less consumers.
            consumersList.AddRange(
                consumerIdsLockMap
                    .Where(consumePair => ConsumingSuppressLock.EnumerateKeys().All(key => key.AllowedConsumerIdTypes.Contains(consumePair.Key)))
                    .Select((consumePair, index) =>
                        {
                            if (consumePair.Key == typeof(NullConsumerId))
                            {
                                nullableIndex = index;
                                nullableConsumers = consumePair.Value;
                            }
                            return(
                                consumePair.Key == typeof(NullConsumerId) ? null : consumePair.Key,
                                consumePair.Value.AsEnumerable()
                            );
                        }
                    )
            );
            
            // put NullIds to the end of list
            if (nullableIndex >= 0 && consumersList.Count > 1)
            {
                // Null-id consumers are appended to every typed group, then their own group moves
                // last. Example: groups A[a1], null[n1], B[b1] become A[a1,n1], B[b1,n1],
                // null[n1].
                for (var i = 0; i < consumersList.Count; ++i)
                {
                    var consumingId = consumersList[i];
                    if (consumingId.consumerIdType == null)
                    {
                        continue;
                    }
                    
                    // Concat is lazy, so the merged sequences read the live consumer lists when
                    // providers enumerate them.
                    consumersList[i] = (consumingId.consumerIdType, consumersList[i].consumers.Concat(nullableConsumers));
                }

                var tailItem = consumersList[nullableIndex];
                consumersList.RemoveAt(nullableIndex);
                consumersList.Add(tailItem);
            }
            
            // No allowed group: the list goes back to the pool and no provider is asked.
            if (consumersList.Count == 0)
            {
                consumersList.Clear();
                poolConsumerIdsList.Push(consumersList);
                return;
            }
            
            (Reward reward, Type consumerIdType) reward;
            if ((rewardFragments?.Count ?? 0) > 0)
            {
                // Index 0 is the most recently added live presenter, because refining walks the
                // list backward.
                var lastRefinedRewardFragment = rewardFragments[0];
                
                // First only consumers placed in that presenter, or in the fragment a proxy points
                // to, are offered; groups with no such consumer are dropped.
                reward = ConsumeNextReward(
                    consumersList
                        .Select(consumingId =>
                            (
                                consumingId.consumerIdType,
                                consumingId.consumers
                                    .Where(consumer =>
                                        consumer.IsPutInPresenter(
                                            lastRefinedRewardFragment.fragment is IIsPutInPresenterProxy proxy
                                                ? proxy.GetDestFragment()
                                                : lastRefinedRewardFragment.fragment)
                                    )
                                    .Select(el => el.Id)
                            )
                        )
                        .Where(consumingId => consumingId.Item2.Any())
                    , activity.GetType()
                );

                // Both null means no provider gave a reward; then rewards that can run alongside a
                // live presenter's reward are tried with all allowed consumers.
                if (reward.reward == null && reward.consumerIdType == null)
                {
                    reward = ConsumeConcurrentReward(
                        consumersList
                            .Select(consumingId =>
                                (
                                    consumingId.consumerIdType,
                                    consumingId.consumers
                                        .Select(consumer => consumer.Id)
                                )
                            )
                        , activity.GetType(), rewardFragments.Select(tuple => tuple.reward));
                }
            }
            else
            {
                // With no live presenter, every allowed consumer is offered.
                reward = ConsumeNextReward(
                    consumersList
                        .Select(consumingId =>
                            (
                                consumingId.consumerIdType,
                                consumingId.consumers
                                    .Select(consumer => consumer.Id)
                            )
                        )
                    , activity.GetType());
            }
            
            // put back pool list
            consumersList.Clear();
            // Pushed back only after the provider calls finish, since the lazy queries above read
            // this list.
            poolConsumerIdsList.Push(consumersList);
            
            // apply to provider
            if (reward.reward != null || reward.consumerIdType != null)
            {
                // A found reward always has a non-null Reward; consumerIdType is null when the
                // null-id group won.
                ApplyReward(reward.reward, reward.consumerIdType, out var hasNewFragments);
                hasFragmentsChanges |= hasNewFragments;
            }

            // Notifies the consumers of the winning id type, then builds and shows the presenter
            // and starts tracking it.
            void ApplyReward(Reward consumedReward, Type consumerId, out bool hasChanges)
            {
                if (consumerId == null)
                {
                    consumerId = typeof(NullConsumerId);
                }

                // Every registered consumer with the winning id type is told, not only the one
                // whose id matched; null-id consumers merged into a typed group are not told when
                // that group wins.
                foreach (var consumer in ConsumersRegistry.EnumerateKeysSafe())
                {
                    if ((consumer.Id == null ? typeof(NullConsumerId) : consumer.Id.GetType()) != consumerId)
                    {
                        continue;
                    }
                    
                    consumer.OnConsumed(consumedReward);
                }

                // A reward without a presenter leaves nothing to track, so a batched forced update
                // is scheduled to look for the next reward.
                var rewardFragment = consumedReward.CreatePresenter();
                if (rewardFragment != null)
                {
                    // notify component about type
                    foreach (var rewardComponent in rewardFragment.Components.OfType<IRewardComponent>())
                    {
                        // Components inside the presenter learn the reward type before the
                        // fragment is added.
                        rewardComponent.ProvideType(consumedReward.RewardType);
                    }
                    
                    // notify to need fragment showing
                    if (consumedReward.IsPresenterImmediate)
                    {
                        ActivityManager.Instance.GetActivity().AddFragmentImmediately(
                            rewardFragment, Activity.AddMode.Normal, Fragment.BehaviourType.Independent, reward.reward, null
                        );
                    }
                    else
                    {
                        ActivityManager.Instance.GetActivity().AddFragment(
                            rewardFragment, Activity.AddMode.Normal, Fragment.BehaviourType.Independent, reward.reward, null
                        );
                    }

                    // store fragment wait destroying
                    ISubscription subscription = null;
                    // The first delegate receives the new subscription and stores the tracking
                    // entry with it; the second runs on state changes.
                    rewardFragment.StateChanged.Subscribe(ref subscription, subscription =>
                    {
                        activeRewardFragments.Add((consumedReward, new WeakReference<Fragment>(rewardFragment), subscription));
                    }, () =>
                    {
                        // A hide only schedules a batched update; the entry is removed by the next
                        // refine, not here.
                        if (rewardFragment.VisibilityState == TransitionalVisibilityWidgetState.Hidden)
                        {
                            // this case while updating, we handle cases before and after it
                            // - if updates is active, will be handled later
                            // - if not, it stores into list and will be refined at next update, but update hasn't planned yet
                            ForceUpdate(batched: true);
                        }
                    });

                    hasChanges = true;
                }
                else
                {
                    hasChanges = false;
                    
                    ForceUpdate(batched: true);
                }
            }
        }

        public bool TryRegLastAppliedRewardType(RewardType rewardType)
        {
            // A null rewardType, or one with neither Id nor PlaceholderId, is not stored and
            // returns false.
            var id = rewardType?.Id ?? rewardType?.PlaceholderId;
            if (id == null)
            {
                return false;
            }

            // Overwrites an earlier type under the same id, and notifies with the id each time.
            lastAppliedRewardTypes[id] = rewardType;
            LastAppliedRewardChanged.Notify(id);

            return true;
        }

        public RewardType GetLastAppliedRewardType(string id)
        {
            // Returns null when nothing is stored for the id.
            lastAppliedRewardTypes.TryGetValue(id, out var rewardType);
            return rewardType;
        }

        /// <summary>
        /// Read-and-remove: a second call with the same id returns null and raises nothing.
        /// </summary>
        public RewardType ConsumeLastAppliedRewardType(string id)
        {
            if (!lastAppliedRewardTypes.TryGetValue(id, out var rewardType))
            {
                return null;
            }
            
            lastAppliedRewardTypes.Remove(id);
            LastAppliedRewardChanged.Notify(id);
            
            return rewardType;
        }

        (Reward reward, Type consumerIdType) ConsumeNextReward(IEnumerable<(Type consumerIdType, IEnumerable<IRewardConsumerId>)> consumerIds, Type activityType)
        {
            // Consumer groups are the outer loop, so group order beats provider priority: with
            // groups A then null and providers P10 then P5, the order is A/P10, A/P5, null/P10,
            // null/P5.
            foreach (var consumingId in consumerIds)
            {
                foreach (var (_, provider) in providers)
                {
                    var reward = provider.ConsumeReward(consumingId.Item1, consumingId.Item2, activityType);
                    if (reward != null)
                    {
                        // The first non-null reward is applied and its type recorded before
                        // returning; later providers are not asked.
                        reward.Apply();
                        
                        TryRegLastAppliedRewardType(reward.RewardType);
                        
                        return (reward, consumingId.consumerIdType);
                    }
                }
            }

            // default is (null, null), which RefineAndTryApply reads as nothing found.
            return default;
        }

        (Reward reward, Type consumerIdType) ConsumeConcurrentReward(IEnumerable<(Type consumerIdType, IEnumerable<IRewardConsumerId>)> consumerIds, Type activityType, IEnumerable<Reward> activeRewards)
        {
            // Same order as ConsumeNextReward, with each live presenter's reward, newest first,
            // tried for every group and provider pair.
            foreach (var consumingId in consumerIds)
            {
                foreach (var (_, provider) in providers)
                {
                    foreach (var activeReward in activeRewards)
                    {
                        var reward = provider.ConsumeConcurrentReward(consumingId.Item1, consumingId.Item2, activityType, activeReward);
                        if (reward != null)
                        {
                            reward.Apply();
                            
                            TryRegLastAppliedRewardType(reward.RewardType);
                            
                            return (reward, consumingId.consumerIdType);
                        }
                    }
                }
            }

            return default;
        }
    }
}
