/*
 * Combines several shop bundles into one availability condition. A subclass supplies a per-bundle
 * BundleProcessor. CheckAllBundles runs it over every id from GetBundleIds, joins the results with
 * OR or AND according to Type, and reduces the per-bundle times to one leftTime.
 * SubscribeAllBundles fills a list of subscriptions that the caller owns, and
 * UnsubscribeAllBundles releases and empties that same list. The ids are enumerated again on each
 * call, so list-based ids reflect ShopManager at that moment.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Time;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common;
using Cyvinix.Core2.Common.GameSystem;
using Lime;
using Yuzu;

namespace CyvaNex.Common.ShopSystem
{
    [TangerineMenuPath("Premium Shop/")]
    [TangerineTooltip("Нужен для работы с магазином (не использовать, т.к. базовый).\n\n" +
                      "Needed to work with the store (do not use, because basic).")]
    public class ConditionShopBundleBase: AvailabilityConditionBase
    {
        /// <summary>
        /// Selects how CheckAllBundles joins per-bundle results. Or is the first member, so an
        /// unset Type behaves as Or.
        /// </summary>
        public enum ChoiceType
        {
            Or,
            And
        }
        
        /// <summary>
        /// Reports whether one bundle satisfies the condition. It may also give a time through
        /// leftTime; a null time leaves that bundle out of the combined time.
        /// </summary>
        protected delegate bool BundleProcessor(string bundleId, out TimeSpan? leftTime);
        
        /// <summary>
        /// Yields the single BundleId (skipped when null or empty), then the explicit BundleIds,
        /// then every bundle of each listed list. Duplicates are not removed, so an id reached from
        /// two sources is processed twice.
        /// </summary>
        private IEnumerable<string> GetBundleIds()
        {
            if (!String.IsNullOrEmpty(BundleId))
            {
                yield return BundleId;
            }

            foreach (var id in BundleIds)
            {
                yield return id;
            }
            
            foreach(var listId in ListIds)
            {
                // This is a lazy iterator, so ShopManager is queried only while the caller
                // enumerates the result, and again on every enumeration.
                foreach (var bundleId in ShopManager.Instance.EnumerateShopBundleIdsByListId(listId))
                {
                    yield return bundleId;
                }
            }
        }
        
        /// <summary>
        /// Each bundle gets its own local slot, so the ref never overwrites an earlier
        /// subscription. Each new subscription reaches the caller's list through subscriptions.Add.
        /// </summary>
        protected void SubscribeAllBundles(List<ISubscription> subscriptions, SubscriptionHelper<string> subscriptionHelper, Action<string> onChanged)
        {
            foreach (var bundleId in GetBundleIds())
            {
                ISubscription subscription = null;
                subscriptionHelper.Subscribe(ref subscription, subscriptions.Add, bundleId, onChanged);
            }
        }
        
        protected void UnsubscribeAllBundles(List<ISubscription> subscriptions)
        {
            foreach (var item in subscriptions)
            {
                item.Unsubscribe();
            }
            // Clearing the list lets a later SubscribeAllBundles reuse it without unsubscribing
            // stale entries twice.
            subscriptions.Clear();
        }

        /// <summary>
        /// With no bundle ids, Or returns false and And returns true, and leftTime is null in both
        /// cases.
        /// </summary>
        protected bool CheckAllBundles(BundleProcessor bundleProcessor, out TimeSpan? leftTime)
        {
            switch (Type)
            {
                case ChoiceType.Or:
                    // Or mode: when the result is true, leftTime is the largest time among true
                    // bundles. When the result is false, it is the smallest time among false
                    // bundles.
                    TimeSpan? timeSpanCanBeTrue = null;
                    TimeSpan? timeSpanCanBeFalse = null;
                    var condRes = false;
                    foreach (var bundleId in GetBundleIds())
                    {
                        var cond = bundleProcessor(bundleId, out var leftTimeByBundleId);
                        condRes |= cond;
                        if (leftTimeByBundleId != null)
                        {
                            if (cond)
                            {
                                // Keeps the maximum. For example, true bundles with 30 s and 90 s
                                // give 90 s.
                                timeSpanCanBeTrue = timeSpanCanBeTrue == null
                                    ? leftTimeByBundleId
                                    : leftTimeByBundleId > timeSpanCanBeTrue
                                        ? leftTimeByBundleId
                                        : timeSpanCanBeTrue;
                            }
                            else
                            {
                                // Keeps the minimum. For example, false bundles with 40 s and 10 s
                                // give 10 s.
                                timeSpanCanBeFalse = timeSpanCanBeFalse == null
                                    ? leftTimeByBundleId
                                    : leftTimeByBundleId < timeSpanCanBeFalse
                                        ? leftTimeByBundleId
                                        : timeSpanCanBeFalse;
                            }
                        }
                    }

                    // Only the times of bundles on the winning side are used. A true result
                    // ignores every false bundle's time.
                    leftTime = condRes ? timeSpanCanBeTrue : timeSpanCanBeFalse;
                    return condRes;
                case ChoiceType.And:
                // Any value other than Or, including an undefined enum value, is evaluated as And.
                default:
                    TimeSpan? timeSpanToFalse = null;
                    TimeSpan? timeSpanToTrue = null;
                    // And mode is the mirror of Or. When all bundles are true, it takes the
                    // smallest time among them; otherwise it takes the largest time among the
                    // false bundles.
                    var allTrue = true;
                    foreach (var bundleId in GetBundleIds())
                    {
                        var cond = bundleProcessor(bundleId, out var leftTimeByBundleId);
                        allTrue &= cond;
                        if (leftTimeByBundleId != null)
                        {
                            if (cond)
                            {
                                // For example, true bundles with 30 s and 90 s give 30 s.
                                timeSpanToFalse = timeSpanToFalse == null
                                    ? leftTimeByBundleId
                                    : leftTimeByBundleId < timeSpanToFalse
                                        ? leftTimeByBundleId
                                        : timeSpanToFalse;
                            }
                            else
                            {
                                // For example, false bundles with 40 s and 10 s give 40 s.
                                timeSpanToTrue = timeSpanToTrue == null
                                    ? leftTimeByBundleId
                                    : leftTimeByBundleId > timeSpanToTrue
                                        ? leftTimeByBundleId
                                        : timeSpanToTrue;
                            }
                        }
                    }

                    leftTime = allTrue ? timeSpanToFalse : timeSpanToTrue;
                    return allTrue;
            }
        }

        [YuzuMember]
        [TangerineStaticProperty]
        [TangerineTooltip("Для того чтобы задать конкретный BundleId.\n\n" +
                          "To set a specific BundleId.")]
        public string BundleId
        {
            get => bundleId;
            [Obsolete("Yuzu Only")]
            set => bundleId = value;
        }

        [YuzuMember]
        [TangerineStaticProperty]
        [TangerineTooltip("Для того чтобы задать список конкретных BundleId.\n\n" +
                          "To specify a list of specific BundleId.")]
        public List<string> BundleIds
        {
            get => bundleIds;
            [Obsolete("Yuzu Only")]
            set => bundleIds = value;
        }
        
        [YuzuMember]
        [TangerineStaticProperty]
        [TangerineTooltip("Для того чтобы задать список листов к которым принадлежат бандлы.\n\n" +
                          "To set the list of sheets the bundles belong.")]
        public List<string> ListIds
        {
            get => listIds;
            [Obsolete("Yuzu Only")]
            set => listIds = value;
        }

        [YuzuMember]
        [TangerineStaticProperty]
        [TangerineTooltip("Тип выбора.\n\n" +
                          "Selection type.")]
        public ChoiceType Type
        {
            get => type;
            [Obsolete("Yuzu Only")]
            set => type = value;
        }
        
        string bundleId;
        /// <summary>
        /// The lists start empty, so a condition that sets only BundleId enumerates just that one
        /// id.
        /// </summary>
        List<string> bundleIds = new List<string>();
        List<string> listIds = new List<string>();
        ChoiceType type;
    }
}
