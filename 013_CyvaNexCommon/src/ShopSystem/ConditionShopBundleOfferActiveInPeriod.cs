/*
 * Tells whether the selected shop bundle offers are active now or disappeared less than PeriodSec
 * seconds ago, and combines them with the Or/And rules of the base class. The check is built as a
 * scheduled subscription. Its onCheck evaluates every bundle through a local BundleProcessor, and
 * its subscribe and unsubscribe callbacks share one list of per-bundle subscriptions. Any change
 * to an offer re-notifies both the inner and the outer callbacks.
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
    [TangerineTooltip("Для того чтобы понять, активен ли конкретная акция в промежутки времени.\n" +
                      "Так же умеет возвращать время при котором будет еще активена.\n\n" +
                      "In order to understand whether a specific offer is active at intervals.,\n" +
                      "It also knows how to return the time at which it will still be active.")]
    public class ConditionShopBundleOfferActiveInPeriod: ConditionShopBundleBase
    {

        public override void Subscribe(out IConditionSubscription subscription, Action onChanged,
            IContextSeeker contextSeeker = null)
        {
            // Captured by both the onSubscribe and onUnsubscribe closures, so unsubscribing
            // releases exactly the subscriptions that subscribing created.
            var subscriptions = new List<ISubscription>();
            new ScheduledConditionSubscription(
                    out subscription,
                    Game.Root,
                    onChanged,
                    onCheck: (out TimeSpan? leftTime, out int? change) =>
                    {
                        change = null;
                        return CheckAllBundles(BundleProcessor, out leftTime);

                        // The window is [now - PeriodSec, now]. An offer counts only after it has
                        // appeared, and only if it has not disappeared before the start of the
                        // window.
                        bool BundleProcessor(string bundleId, out TimeSpan? leftTimeInner)
                        {
                            // The current time is read once per bundle, so bundles in the same
                            // check may see slightly different moments.
                            var currentDate = TimeManager.Instance.Now;
                            var pointDate = currentDate.AddSeconds(-PeriodSec);
                            var currentBundleState = ShopManager.Instance.GetBundleSpecialOfferItem(bundleId);
                            leftTimeInner = null;
                            if (currentBundleState == null)
                            {
                                return false;
                            }
                            
                            // With no disappearance date, activity depends only on the
                            // AsActiveMarked flag and the appearance date. leftTimeInner stays
                            // null, so this bundle adds no time.
                            if (currentBundleState.LastDisappearanceDate == null)
                            {
                                return currentBundleState.AsActiveMarked && currentDate >= currentBundleState.LastAppearanceDate;
                            }
                            else
                            {
                                if (currentDate >= currentBundleState.LastAppearanceDate 
                                    && pointDate <= currentBundleState.LastDisappearanceDate)
                                {
                                    // This is the time until the disappearance leaves the window.
                                    // For example, with PeriodSec 3600 and a disappearance 10
                                    // minutes ago, the window starts 60 minutes ago, giving 50
                                    // minutes.
                                    leftTimeInner = currentBundleState.LastDisappearanceDate - pointDate;
                                    return true;
                                }
                                
                                return false;
                            }
                        }
                    },
                    onShowInfo: null,
                    onGetWaitTime: () => TimeSpan.FromDays(1).TotalSeconds,
                    onSubscribe: (holder, onChangedInner) =>
                    {
                        // The changed bundle id passed to the callback is ignored, and any change
                        // triggers a full re-check.
                        SubscribeAllBundles(subscriptions, ShopManager.Instance.BundleSpecialOfferChanged,
                            _ =>
                            {
                                onChangedInner?.Invoke();
                                onChanged?.Invoke();
                            });
                    },
                    onUnsubscribe: (holder, _) =>
                    {
                        UnsubscribeAllBundles(subscriptions);
                    })
                .Start();
        }

        /// <summary>
        /// Период проверки активности.
        /// </summary>
        [YuzuMember]
        [TangerineStaticProperty]
        [TangerineTooltip("Для того чтобы задать период в котором проверяется активность акции.\n\n" +
                          "In order to set the period in which the offer activity is checked.")]
        public double PeriodSec
        {
            // In seconds, fractional allowed. With 0 the window starts at now, so only offers that
            // disappear now or later pass.
            get => periodSec;
            [Obsolete("Yuzu Only")]
            set => periodSec = value;
        }

        private double periodSec;
    }
}
