/*
 * Defines conditions that can be set in the editor, over the player's health mode and soft
 * currency. Each Subscribe builds a DelegatableNaiveConditionSubscription from lambdas and starts
 * it at once. One lambda hooks onChanged into the PlayerHealth or PlayerInventory singleton, one
 * evaluates the condition and reports an optional time left, and one unhooks onChanged. The
 * soft-currency condition also passes lambdas that show its Count in a widget, spend the currency
 * (opening a purchase flow if allowed), and expose Count as a parameter and a value.
 */
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.EntitiesLists;
using Cyvinix.Core1.Common.Utils;
using Lime;
using System.Collections.Generic;
using System;
using Match3.Game.Common;
using Yuzu;
using Robot.Layer3.Common.Match3Game;

namespace Robot.Layer3.Common.Player
{
    [TangerineMenuPath("Player/")]
    [TangerineTooltip("Условие выполняется, если здоровье игрока полное. Иначе, возвращает время до полного восполнения жизней.\n\n" +
        "The condition is met if the player's health is full. Otherwise, it returns the time until the lives\n" +
        "are fully replenished.")]
    public class ConditionIsPlayerHealthFull : AvailabilityConditionBase
    {
        public override void Subscribe(out IConditionSubscription subscription, Action onChanged,
            IContextSeeker contextSeeker = null)
        {
            new DelegatableNaiveConditionSubscription(out subscription,
                _ =>
                {
                    PlayerHealth.Instance.Subscribe(onChanged);
                }, (out TimeSpan? leftTime, out int? increment) =>
                {
                    increment = null;
                    // leftTime is filled before the mode check, so the full-restore time is
                    // reported whether or not the condition holds.
                    leftTime = PlayerHealth.Instance.HealthFullRestoreTime;
                    var mode = PlayerHealth.Instance.CalculateMode(false);
                    // Infinity counts as full here, so for the same mode this condition and
                    // ConditionIsPlayerHealthRestoring are exact complements.
                    return mode == PlayerHealth.ModeType.Full || mode == PlayerHealth.ModeType.Infinity;
                },
                _ =>
                {
                    PlayerHealth.Instance.Unsubscribe(onChanged);
                }, null, null, null, null).Start();
        }
    }

    [TangerineMenuPath("Player/")]
    public class ConditionIsPlayerHealthInfinity : AvailabilityConditionBase
    {
        /// <summary>
        /// Offset subtracted from InfinityHealthTime to form leftTime. For example, 300 and 60 give
        /// 240 seconds. A Seconds value larger than InfinityHealthTime gives a negative TimeSpan.
        /// </summary>
        [YuzuMember]
        public int Seconds { get; [Obsolete("Yuzu Only")] set; }

        public override void Subscribe(out IConditionSubscription subscription, Action onChanged,
            IContextSeeker contextSeeker = null)
        {
            new DelegatableNaiveConditionSubscription(out subscription,
                _ =>
                {
                    PlayerHealth.Instance.Subscribe(onChanged);
                }, (out TimeSpan? leftTime, out int? increment) =>
                {
                    increment = null;
                    leftTime = TimeSpan.FromSeconds(PlayerHealth.Instance.InfinityHealthTime - Seconds);
                    var mode = PlayerHealth.Instance.CalculateMode(false);
                    // Only Infinity mode satisfies this; Full alone does not.
                    return mode == PlayerHealth.ModeType.Infinity;
                },
                _ =>
                {
                    PlayerHealth.Instance.Unsubscribe(onChanged);
                }, null, null, null, null).Start();
        }
    }

    [TangerineMenuPath("Player/")]
    [TangerineTooltip("Условие выполняется, если жизни игрока восстанавливаются. Иначе, возвращает время до восстановления текущей жизни.\n\n" +
        "The condition is met if the player's health is restoring. Otherwise, it returns the time until the current live\n" +
        "are replenished.")]
    public class ConditionIsPlayerHealthRestoring : AvailabilityConditionBase
    {
        public override void Subscribe(out IConditionSubscription subscription, Action onChanged,
            IContextSeeker contextSeeker = null)
        {
            new DelegatableNaiveConditionSubscription(out subscription,
                _ =>
                {
                    PlayerHealth.Instance.Subscribe(onChanged);
                }, (out TimeSpan? leftTime, out int? increment) =>
                {
                    increment = null;
                    // Reports the time until the current life is restored, unlike the full-restore
                    // time that ConditionIsPlayerHealthFull uses.
                    leftTime = PlayerHealth.Instance.HealthCurrentRestoreTime;
                    var mode = PlayerHealth.Instance.CalculateMode(false);
                    return mode != PlayerHealth.ModeType.Full && mode != PlayerHealth.ModeType.Infinity;
                },
                _ =>
                {
                    PlayerHealth.Instance.Unsubscribe(onChanged);
                }, null, null, null, null).Start();
        }
    }

    [TangerineMenuPath("Player/")]
    [TangerineTooltip("Нужен для сравнения количества \"монет\" в игре.\n\n" +
        "Used to compare the number of \"coins\" in the game.")]
    public class ConditionSoftCurrency : AvailabilityConditionBase
    {
        /// <summary>
        /// Count is the threshold the currency must reach. It is also the amount spent on consume
        /// and the number written into the referenced widget.
        /// </summary>
        [YuzuMember]
        public int Count { get; [Obsolete("Yuzu Only")] set; }

        /// <summary>
        /// Together with CountComponentId, this locates, relative to the skinned node, the
        /// INumberAcceptor that receives Count.
        /// </summary>
        [YuzuMember]
        [TangerineStaticProperty]
        public string CountWidgetId { get; [Obsolete("Yuzu Only")] set; }

        [YuzuMember]
        [TangerineStaticProperty]
        public string CountComponentId { get; [Obsolete("Yuzu Only")] set; } = "";

        public override void Subscribe(out IConditionSubscription subscription, Action onChanged,
            IContextSeeker contextSeeker = null)
        {
            new DelegatableNaiveConditionSubscription(out subscription,
                _ =>
                {
                    PlayerInventory.Instance.Subscribe(onChanged);
                }, (out TimeSpan? leftTime, out int? increment) =>
                {
                    increment = null;
                    leftTime = null;
                    // Equal amounts count as enough, so a Count of zero or less holds whenever
                    // SoftCurrency is non-negative.
                    return PlayerInventory.Instance.SoftCurrency >= Count;
                },
                _ =>
                {
                    PlayerInventory.Instance.Unsubscribe(onChanged);
                }, skinnedNode => new LimeReferenceHelper<INumberAcceptor>(
                    new OnceCitronLifeCycleProvider(skinnedNode), CountWidgetId,
                    ReferenceTargetPathTypeEnum.Relative, false, true,
                    CountComponentId, acceptor => acceptor.Number = Count, null, null),
                context =>
                {
                    // Consume step: returns true only when Count was spent. Every other path
                    // returns false, including the one that opens a purchase, so the caller must
                    // try again after replenishing.
                    if (PlayerInventory.Instance.SpendSoftCurrency(Count))
                        return true;

                    if (!context.ReplenishAllowed)
                        return false;

                    // Stops a loop. If the last replenish was for this same condition and spending
                    // still fails, the replenish is ended with null instead of opening the
                    // purchase again.
                    if (context.IsLastReplenishedConditionSameAs(this))
                    {
                        context.NotifyReplenishDone(null);
                        return false;
                    }

                    PlayerInventory.Instance.ShowCurrencyPurchasing(
                        () =>
                        {
                            // Once purchasing finishes, this condition is reported to the context
                            // as the one replenished.
                            context.NotifyReplenishDone(this);
                        }
                    );

                    return false;
                },
                () => new Dictionary<string, object>
                {
                    ["SoftCurrency"] = Count
                }, () => Count).Start();
        }
    }
}
