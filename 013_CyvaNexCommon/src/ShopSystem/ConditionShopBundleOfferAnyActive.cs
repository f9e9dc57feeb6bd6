/*
 * Reports true whenever the special offer item that ShopManager returns for the Item5 selector has
 * a disappearance date. leftTime is the time until that date, shortened by Seconds. For example, a
 * disappearance 600 s away with Seconds 120 gives 480 s. Nothing is clamped: a past disappearance
 * or a Seconds value larger than the remaining time still returns true, with a negative leftTime.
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
    public class ConditionShopBundleOfferAnyActive: AvailabilityConditionBase
    {
        /// <summary>
        /// Время акции.
        /// </summary>
        [YuzuMember]
        public int Seconds
        {
            get => seconds;
            [Obsolete("Yuzu Only")]
            set => seconds = value;
        }
            
        private int seconds;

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
                        leftTime = null;
                        // If ShopManager.Instance is null, lastDate is null and the check returns
                        // false.
                        var lastDate = ShopManager.Instance?.GetLastBundleSpecialOfferItem(data => data.Item5);
                        if (lastDate?.LastDisappearanceDate == null)
                        {
                            return false;
                        }

                        var leftTimeRaw = lastDate.LastDisappearanceDate - TimeManager.Instance.Now;
                        var offerTime = TimeSpan.FromSeconds(Seconds);
                        leftTime = leftTimeRaw - offerTime;
                        return true;
                    },
                    onShowInfo: null,
                    onGetWaitTime: () => TimeSpan.FromDays(1).TotalSeconds,
                    onSubscribe: (holder, onChangedInner) =>
                    {
                        // The single subscription is stored in holder.Subscription, which
                        // onUnsubscribe later releases.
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
    }
}
