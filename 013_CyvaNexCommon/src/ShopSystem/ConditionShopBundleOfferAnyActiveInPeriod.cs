/*
 * Tells whether any shop bundle offer is active now or disappeared within the last PeriodSec
 * seconds. Unlike the per-bundle variant, it looks at the item ShopManager returns for a tuple
 * predicate. Either it has no disappearance date and is marked active, or leftTime measures how
 * long until its disappearance falls outside the window. Offer changes re-notify both callbacks,
 * through a single subscription held in the holder.
 */
using System;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Time;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.GameSystem;
using Lime;
using Yuzu;

namespace CyvaNex.Common.ShopSystem
{
    [TangerineMenuPath("Premium Shop/")]
    [TangerineTooltip("Для того чтобы понять, активен ли какой нибудь бандле в интервале.\n" +
                      "Так же умеет возвращать время при котором будет еще активен.\n\n" +
                      "In order to understand if any offer is active in the interval.,\n" +
                      "It also knows how to return the time at which it will still be active.")]
    public class ConditionShopBundleOfferAnyActiveInPeriod: AvailabilityConditionBase
    {

        public override void Subscribe(out IConditionSubscription subscription, Action onChanged,
            IContextSeeker contextSeeker = null)
        {
            new ScheduledConditionSubscription(
                    out subscription,
                    Game.Root,
                    onChanged,
                    onCheck: (out TimeSpan? leftTime, out int? change) =>
                    {
                        change = null;
                         var dateNow = TimeManager.Instance.Now;
                         // This is the start of the window. For example, with PeriodSec 3600 it is
                         // one hour before now.
                         var pointDate = dateNow.AddSeconds(-PeriodSec);
                         // Because && binds tighter than ||, the predicate accepts Item1 at or
                         // before now together with either a null Item2, or an Item2 inside the
                         // window that is also after Item4 (or Item4 is null).
                         var lastDate = ShopManager.Instance.GetLastBundleSpecialOfferItem(
                             data => data.Item1 <= dateNow && 
                             (data.Item2 == null || 
                              data.Item2 >= pointDate && 
                              (data.Item4 == null || data.Item2 > data.Item4)));
                         leftTime = null;
                         if (lastDate == null)
                         {
                             return false;
                         }
                         
                         // The remaining checks read LastDisappearanceDate and AsActiveMarked from
                         // the returned item, not from the tuple used in the predicate.
                         if (lastDate.LastDisappearanceDate == null)
                         {
                             return lastDate.AsActiveMarked;
                         }

                         // This is the time until the disappearance drops out of the window. For
                         // example, a disappearance 10 minutes ago with a 60-minute period leaves
                         // 50 minutes.
                         leftTime = lastDate.LastDisappearanceDate - pointDate;
                         return true;
                     },
                    onShowInfo: null,
                    onGetWaitTime: () => TimeSpan.FromDays(1).TotalSeconds,
                    onSubscribe: (holder, onChangedInner) =>
                    {
                        ShopManager.Instance.BundleSpecialOfferChanged.Subscribe(ref holder.Subscription, null,
                            _ =>
                            {
                                onChangedInner?.Invoke();
                                onChanged?.Invoke();
                            });
                    },
                    onUnsubscribe: (holder, _) => { holder.Subscription.Unsubscribe(); })
                .Start();
        }
        
        
        /// <summary>
        /// Период проверки активности.
        /// </summary>
        [YuzuMember]
        [TangerineStaticProperty]
        [TangerineTooltip("Для того чтобы задать период в котором проверяется активность бандлов\n\n" +
                          "In order to set the period in which the activity of offer is checked")]
        public double PeriodSec
        {
            // In seconds, fractional allowed. With 0 the window is a single instant at now.
            get => periodSec;
            [Obsolete("Yuzu Only")]
            set => periodSec = value;
        }

        private double periodSec;
    }
}
