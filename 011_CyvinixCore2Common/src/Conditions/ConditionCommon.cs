/*
 * Refers by id to a template condition from the common conditions data and resolves it each time
 * Subscribe runs. A contextual template is subscribed directly with the caller's context seeker,
 * and its subscription is wrapped in a forwarding proxy. Otherwise the manager's shared
 * contextless subscription is used. An unknown id is logged and falls back to ConditionNever.
 * CommonConditionsManager.Activate must have run first, since Instance is dereferenced without a
 * check.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core2.Common.Conditions
{
    /// <summary>
    /// <para>Нужен для шаблонных условий. Они создаются в Data\Master\CommonConditions.tan,
    /// после чего они появляются в нем.</para>
    /// <para>Needed for template conditions. They are created in Data\Master\CommonConditions.tan,
    /// after which they appear in it.</para>
    /// </summary>
    [TangerineMenuPath("Common/")]
    [TangerineTooltip(
        "Нужен для шаблонных условий. Они создаются в Data\\Master\\CommonConditions.tan,\n" +
        "после чего они появляются в нем.\n" +
        "\n" +
        "Needed for template conditions. They are created in Data\\Master\\CommonConditions.tan,\n" +
        "after which they appear in it.")]
    public class ConditionCommon : AvailabilityConditionBase
    {
        private string condId;
        
        /// <summary>
        /// Forwards every call to the contextual template's own subscription, so Check sees the
        /// caller's context rather than a cached value.
        /// </summary>
        private class ProxySubscription: IConditionSubscription
        {
            private readonly IConditionsSubscription subscriptions;
            bool ISubscription.IsSubscribed => subscriptions.IsSubscribed;

            public ProxySubscription(IConditionsSubscription subscriptions)
            {
                this.subscriptions = subscriptions;
            }

            void ISubscription.Unsubscribe()
            {
                subscriptions.Unsubscribe();
            }

            /// <summary>
            /// Returns false even when compared with itself, so no instance is ever reported
            /// identical to any subscription.
            /// </summary>
            bool ISubscription.IsIdenticalTo(ISubscription to)
            {
                return false;
            }

            bool IConditionSubscription.Check(out TimeSpan? leftTime, out int? increment)
            {
                return subscriptions.Check(out leftTime, out increment);
            }

            void IConditionSubscription.ShowInfo(Node skinnedNode)
            {
                subscriptions.ShowFullInfoOfFirst(skinnedNode);
            }

            bool IConditionSubscription.TrySpend(ReplenishmentContext replenishmentContext)
            {
                return subscriptions.TrySpend(replenishmentContext);
            }

            Dictionary<string, object> IConditionSubscription.GetCostInfoJson()
            {
                return subscriptions.GetCostInfoJson();
            }

            int IConditionSubscription.GetValueness()
            {
                return subscriptions.GetValueness();
            }
        }
        
        public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
        {
            // The wrapped condition may fire its callback while still inside Subscribe, before the
            // out subscription is assigned. The flag drops those early calls.
            var isDone = false;
            
            var ctxCondition = CommonConditionsManager.Instance.FindContextualCondition(ConditionId);
            
            // if the condition is a Contextual Condition
            if (ctxCondition != null)
            {
                ctxCondition.Subscribe(out var subs, () =>
                {
                    if (!isDone)
                    {
                        return;
                    }

                    onChanged();
                }, contextSeeker);
                
                subscription = new ProxySubscription(subs);
                isDone = true;
                // This single explicit notification replaces any dropped early callbacks and
                // arrives with the subscription already assigned. The contextless path does the
                // same before returning true.
                onChanged();
                return;
            }

            // if the condition is a Contextless Condition
            if (CommonConditionsManager.Instance.SubscribeContextlessCondition(
                ConditionId, out subscription, onChanged))
            {
                return;
            }

            // Reached when the id is in neither dictionary. ConditionNever still assigns the out
            // subscription, as its out parameter requires.
            Log.Instance.Error("Unknown common condition " + ConditionId);
            new ConditionNever().Subscribe(out subscription, onChanged, contextSeeker);
        }

        /// <summary>
        /// Must be non-null before Subscribe, because the manager passes it to
        /// Dictionary.TryGetValue, which throws on a null key.
        /// </summary>
        [YuzuMember]
        [TangerineStaticProperty]
        [TangerineDropDownListPropertyEditor("TangerineListConditionIds")]
        public string ConditionId
        {
            get => condId;

            [Obsolete("Yuzu Only")]
            set => condId = value;
        }

        /// <summary>
        /// Yields each id as both label and value. Contextual ids come first, then contextless
        /// ones, and an id present in both maps appears twice.
        /// </summary>
        public IEnumerable<ValueTuple<string, object>> TangerineListConditionIds()
        {
            foreach (var conditionId in CommonConditionsManager.Instance.GetConditionIds())
            {
                yield return new ValueTuple<string, object>(conditionId, conditionId);
            }
        }
    }
}
