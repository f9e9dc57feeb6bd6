/*
 * Keeps, for each configured cohort group, which cohort is active and which was previous,
 * persisted as a Storage member in shared async storage. Activate creates the single instance, and
 * Initialize loads the group configuration, builds one GroupHolder per group and subscribes to
 * storage changes; the returned delayed start action must then be invoked to start the manager's
 * fill-state helper. GetItem reads a group's stored state and resolves its ids to cohort types
 * from the configuration. Each holder's own fill callback writes a new state to storage when one
 * of its condition subscriptions passes.
 */
using System;
using System.Collections.Generic;
using Yuzu;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.Assets;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using AsyncStorage2 = Cyvinix.Core1.Common.Store.AsyncStorage2<Cyvinix.Core1.Common.Store.SharedStorage>;

namespace CyvaNex.Common.CohortGroups
{
    public partial class CohortGroupsManager
    {
        public static CohortGroupsManager Instance { get; private set; }

        /// <summary>
        /// Keyed by group id, so subscribers such as the cohort state provider listen to one group
        /// only.
        /// </summary>
        public readonly SubscriptionHelper<string> GroupChanged;
        
        private readonly string configurationPath;

        private readonly FillStateHelper fillStateHelper;
        private CohortGroupTypes cohortGroupTypes;
        private readonly Dictionary<string, GroupHolder> cohortGroupHolderByIdMap;
        private ISubscription storageSubscription;

        public class CohortGroupItem
        {
            public readonly CohortGroupType Type;
            public readonly CohortType ActiveCohort;
            public readonly CohortType PreviousCohort;

            public CohortGroupItem(CohortGroupType type, CohortType previousCohort, CohortType activeCohort)
            {
                Type = type;
                ActiveCohort = activeCohort;
                PreviousCohort = previousCohort;
            }
        }

        private class GroupHolder
        {
            public readonly CohortGroupType GroupType;
            /// <summary>
            /// Id of the active cohort that the holder's condition subscriptions were built for;
            /// compared with the current active cohort before any of them may move the group.
            /// </summary>
            public string SubscribedForCohortId;
            /// <summary>
            /// Each entry pairs a condition subscription with the cohort id that becomes active
            /// once that condition passes.
            /// </summary>
            public readonly List<(ValueHolderClass<IConditionsSubscription> Subscription, string Id)> Subscriptions;
            public readonly FillStateHelper SubscriptionsFillStateHelper;

            public GroupHolder(CohortGroupType groupType, FillStateHelper.OnFillState onSubscriptionsChanged)
            {
                GroupType = groupType;
                Subscriptions = new List<(ValueHolderClass<IConditionsSubscription> Subscription, string Id)>();
                SubscriptionsFillStateHelper = new FillStateHelper(false, true, false, onSubscriptionsChanged);
            }
        }
        
        private CohortGroupsManager(string configurationPath)
        {
            this.configurationPath = configurationPath;
            GroupChanged = new BasicSubscriptionHelper<string>(nameof(CohortGroupsManager));
            cohortGroupHolderByIdMap = new Dictionary<string, GroupHolder>();
            fillStateHelper = new FillStateHelper(false, true, false, FillState);
        }

        private void Initialize()
        {
            // Loaded synchronously, so the configuration is ready before any holder is built or
            // any GetItem call is answered.
            cohortGroupTypes = AssetsManager.Instance.GetSimpleSync<CohortGroupTypes>(configurationPath, AssetsManager.PreloadAssetsType.Always).Value;

            foreach(var cohortGroupType in cohortGroupTypes.CohortGroups)
            {
                // Assigned through the indexer, so a group id listed twice keeps only the later
                // holder.
                cohortGroupHolderByIdMap[cohortGroupType.GroupId] = new GroupHolder(cohortGroupType, OnSubscriptionStateFilled);

                // The local function captures this iteration's cohortGroupType, so each holder's
                // callback reads and writes only its own group.
                void OnSubscriptionStateFilled(bool animated)
                {
                    var groupItem = GetItem(cohortGroupType, correctionAllowed: false);
                    var holder = cohortGroupHolderByIdMap[cohortGroupType.GroupId];
                    // If the active cohort changed since the subscriptions were set up, their
                    // outcomes belong to an old cohort and must not move the group.
                    if(holder.SubscribedForCohortId != groupItem.ActiveCohort?.CohortId)
                    {
                        return;
                    }

                    foreach(var item in holder.Subscriptions)
                    {
                        // Only the first passing subscription in list order is applied; the break
                        // stops later ones from overwriting it. Example: active "A" and a passing
                        // entry with Id "B" store Active "B", Previous "A".
                        if(item.Item1.Value.Check())
                        {
                            AsyncStorage2.Change<Storage>((ref Storage storage) =>
                            {
                                storage.CohortGroupStateByIdMap[cohortGroupType.GroupId] = new CohortGroupState(item.Id, groupItem.ActiveCohort.CohortId);
                            });
                            break;
                        }
                    }
                }
            }

            // Any change to the Storage member, including this manager's own writes, notifies the
            // manager-level fill helper.
            AsyncStorage2.Instance.DataChanged.Subscribe(ref storageSubscription, null, typeof(Storage), _ => fillStateHelper.ModelChanged());
        }

        private void Start()
        {
            fillStateHelper.Start();
        }

        /// <summary>
        /// Returns null for a group id that is not in the configuration.
        /// </summary>
        public CohortGroupItem GetItem(string groupId)
        {
            if(!cohortGroupHolderByIdMap.TryGetValue(groupId, out var holder))
            {
                return null;
            }
            return GetItem(holder.GroupType, correctionAllowed: true);
        }

        private CohortGroupItem GetItem(CohortGroupType groupType, bool correctionAllowed)
        {
            // With no stored state, the group's first cohort counts as active and previous is
            // null; this needs every group to list at least one cohort.
            if(!AsyncStorage2.Instance.Get<Storage>().CohortGroupStateByIdMap.TryGetValue(groupType.GroupId, out var state))
            {
                state = new CohortGroupState(groupType.CohortTypes[0].CohortId, null);
            }

            CohortType previousCohort = null;
            CohortType activeCohort = null;

            // An id that matches no configured cohort leaves that side null, e.g. a stored active
            // "X" missing from the configuration gives ActiveCohort null. The loop stops once both
            // sides are found.
            foreach(var cohortType in groupType.CohortTypes)
            {                
                if(cohortType.CohortId == state.PreviousCohortId)
                {
                    previousCohort = cohortType;
                }

                if(cohortType.CohortId == state.ActiveCohortId)
                {
                    activeCohort = cohortType;
                }

                if(previousCohort != null && activeCohort != null)
                {
                    break;
                }
            }

            return new CohortGroupItem(groupType, previousCohort, activeCohort);
        }
        
        private class CohortGroupState
        {
            [YuzuMember]
            public string ActiveCohortId { get; [Obsolete("Yuzu Only")] set; }
            [YuzuMember]
            public string PreviousCohortId { get; [Obsolete("Yuzu Only")] set; }

            [Obsolete("Yuzu only")]
            public CohortGroupState()
            {
                
            }
            
            /// <summary>
            /// Arguments go active first, then previous, the reverse of the assignment order below.
            /// </summary>
            public CohortGroupState(string activeCohortId, string previousCohortId)
            {
                PreviousCohortId = previousCohortId;
                ActiveCohortId = activeCohortId;
            }
        }

        private class Storage : IAsyncStorage2Member
        {
            public void OnChanged()
            {
                // do nothing
            }

            /// <summary>
            /// The dictionary and each state are copied, so changing the clone's map leaves this
            /// instance's entries untouched.
            /// </summary>
            public IAsyncStorage2Member Clone()
            {
                var clone = (Storage) MemberwiseClone();
                clone.CohortGroupStateByIdMap = new Dictionary<string, CohortGroupState>();
                foreach(var pair in CohortGroupStateByIdMap)
                {
                    clone.CohortGroupStateByIdMap[pair.Key] = new CohortGroupState(pair.Value.ActiveCohortId, pair.Value.PreviousCohortId);
                }
                return clone;
            }
            
            [YuzuMember]
            public Dictionary<string, CohortGroupState> CohortGroupStateByIdMap = new Dictionary<string, CohortGroupState>();
        }

        /// <summary>
        /// Convenience overload that starts the manager right after initialization.
        /// </summary>
        public static void Activate(string configurationPath) 
        {
            Activate(configurationPath, out var delayedStartAction);
            delayedStartAction();
        }
        
        /// <summary>
        /// Throws on a second call; the split lets the caller defer Start while Instance and its
        /// configuration are already usable.
        /// </summary>
        public static void Activate(string configurationPath, out Action delayedStartAction)
        {
            if(Instance != null)
            {
                throw new System.InvalidOperationException($"{nameof(CohortGroupsManager)} already activated");
            }

            Instance = new CohortGroupsManager(configurationPath);
            Instance.Initialize();
            delayedStartAction = Instance.Start;
        }
    }
}
