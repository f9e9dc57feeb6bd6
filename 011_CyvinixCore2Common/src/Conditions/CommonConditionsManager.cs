using System;
using System.Collections.Generic;
using System.Linq;

using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Time;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.GameSystem;

namespace Cyvinix.Core2.Common.Conditions
{
    /// <summary>
    /// Loads reusable conditions from one data file on first use and shares one underlying
    /// subscription per contextless condition id among all its subscribers.
    /// </summary>
    public class CommonConditionsManager
    {
        /// <summary>
        /// Shared state for one contextless condition id: the single real subscription, its last
        /// cached result and every subscriber's callback.
        /// </summary>
        private class InnerHolder
        {
            public readonly string ConditionId;
            public IConditionsSubscription Subscription;
            public bool CheckResult;
            public double CheckResultTimestamp;
            /// <summary>
            /// Null when the underlying check reported no remaining time; otherwise the value
            /// captured at CheckResultTimestamp.
            /// </summary>
            public TimeSpan? CheckLeftTimeResult;
            public readonly List<Action> OnChangedActions = new List<Action>();
            /// <summary>
            /// Spare list reused as the iteration buffer for change notifications, so each change
            /// does not allocate; it is null while a notification is in progress.
            /// </summary>
            public List<Action> OnChangedActionsTemp = new List<Action>();

            public InnerHolder(string conditionId)
            {
                ConditionId = conditionId;
            }
        }

        /// <summary>
        /// Handle given to each subscriber. It answers from the holder's cached result rather than
        /// running the underlying check again.
        /// </summary>
        private class ProxySubscription : IConditionSubscription
        {
            private readonly CommonConditionsManager manager;
            private readonly InnerHolder holder;
            private readonly Action onChanged;
            bool ISubscription.IsSubscribed => holder.Subscription.IsSubscribed;

            public ProxySubscription(CommonConditionsManager manager, InnerHolder holder, Action onChanged)
            {
                this.manager = manager;
                this.holder = holder;
                this.onChanged = onChanged;
            }

            bool IConditionSubscription.Check(out TimeSpan? leftTime, out int? increment)
            {
                increment = null;

                // The cached remaining time is aged by the session time elapsed since it was
                // stored. For example, 30 s cached 12 s ago reports 18 s, and 40 s ago reports
                // zero instead of a negative value.
                if (holder.CheckLeftTimeResult == null)
                {
                    leftTime = null;
                }
                else
                {
                    var leftTimeLast = holder.CheckLeftTimeResult.Value;
                    var checkTimeDelta = TimeManager.Instance.SessionRealTime - holder.CheckResultTimestamp;
                    
                    leftTime = leftTimeLast - TimeSpan.FromSeconds(checkTimeDelta);

                    if (leftTime.Value.TotalSeconds < 0)
                    {
                        leftTime = TimeSpan.Zero;
                    }
                }
                
                return holder.CheckResult;
            }

            /// <summary>
            /// Removes only this subscriber's callback. The shared subscription is released once
            /// the last callback is gone.
            /// </summary>
            void ISubscription.Unsubscribe()
            {
                manager.UnsubscribeContextlessCondition(holder.ConditionId, onChanged);
            }
            
            bool IConditionSubscription.TrySpend(ReplenishmentContext replenishmentContext)
            {
                return holder.Subscription.TrySpend(replenishmentContext);
            }

            Dictionary<string, object> IConditionSubscription.GetCostInfoJson()
            {
                return holder.Subscription.GetCostInfoJson();
            }

            int IConditionSubscription.GetValueness()
            {
                return holder.Subscription.GetValueness();
            }

            /// <summary>
            /// Every proxy is a separate handle, so only the same instance counts as identical,
            /// even when two proxies share a holder.
            /// </summary>
            bool ISubscription.IsIdenticalTo(ISubscription to)
            {
                return ReferenceEquals(to, this);
            }
            
            void IConditionSubscription.ShowInfo(Lime.Node skinnedNode)
            {
                holder.Subscription.ShowFullInfoOfFirst(skinnedNode);
            }
        }
        
        public static CommonConditionsManager Instance { get; private set; }

        private readonly string dataPath;
        /// <summary>
        /// Subscriptions count limit for detecting bugs.
        /// </summary>
        private readonly int subscriptionsLimit;
        
        private bool isInitialized;
        
        private CommonConditionsData commonConditionsData;

        /// <summary>
        /// <b>Контекстуальные условия учитывают контекст, в котором вычисляются. Например, ConditionInventory
        /// учитывает конкретный эпизод (DevelopmentTask), для которого необходимо определить
        /// доступность. Это не позволяет применить кэширование.<br/>
        /// Контекстно-независимые условия НЕ учитывают контекст, в котором вычисляются. Пример:
        /// ConditionInUnixTime только проверяет, прошло ли определенное время между двумя событиями.
        /// Это позволяет применить эффективное кэширование, потому что результат выполнения
        /// этого условия одинаков вне зависимости от того, для какой игровой сущности оно вычисляется.<br/>
        /// Предполагается частое взаимодействие с контекстно-независимыми условиями, особенно
        /// в списке доступных ответивших рассылок, которые теперь так же кешируются и вычисляются оптимально.</b>
        /// <br/>
        /// <br/>
        /// Contextual Conditions Take into account the context in which they are calculated. For example, ConditionInventory
        /// takes into account a specific episode (DevelopmentTask), for which it is necessary to determine the availability.
        /// This does not allow caching to be applied.<br/>
        /// Context-independent conditions DO NOT take into account the context in which they are calculated. Example:
        /// ConditionInUnixTime Only checks whether a certain time has passed between two events.
        /// This allows you to apply efficient caching because the result of executing
        /// this Condition is the same, regardless of which game object it is calculated for.<br/>
        /// The frequent interaction with context-independent conditions is assumed, especially in the list of available answered mailings, which are now also cached and calculated optimally.
        /// </summary>
        private readonly Dictionary<string, InnerHolder> subscriptions = new Dictionary<string, InnerHolder>();

        private CommonConditionsManager(string dataPath, int subscriptionsLimit)
        {
            this.dataPath = dataPath;
            this.subscriptionsLimit = subscriptionsLimit;
        }

        /// <summary>
        /// Returns false with a null subscription when the id is not a contextless condition. On
        /// success onChanged is called once immediately, before returning, so the caller sees the
        /// cached state at once.
        /// </summary>
        public bool SubscribeContextlessCondition(string conditionId,
            out IConditionSubscription subscription,
            Action onChanged)
        {
            if (!isInitialized)
            {
                Initialize();
            }
            
            commonConditionsData.ContextlessConditions.TryGetValue(conditionId, out var condition);
            
            if (condition == null)
            {
                subscription = null;
                return false;
            }

            // The first subscriber for an id creates the holder and the one real subscription;
            // later subscribers only attach their callback.
            if (!subscriptions.TryGetValue(conditionId, out var holder))
            {
                holder = new InnerHolder(conditionId);
                subscriptions[conditionId] = holder;
                
                condition.Subscribe(out holder.Subscription, 
                    () =>
                    {
                        // The timestamp is stored together with the result so proxies can age
                        // CheckLeftTimeResult correctly.
                        holder.CheckResultTimestamp = TimeManager.Instance.SessionRealTime;
                        holder.CheckResult = holder.Subscription.Check(out holder.CheckLeftTimeResult);

                        // The callbacks are copied into a buffer before being invoked, so a
                        // callback may subscribe or unsubscribe without altering the list being
                        // iterated. If this change fires again from inside a callback, the buffer
                        // is null and a fresh list is used instead.
                        var hook = holder.OnChangedActionsTemp ?? new List<Action>();
                        holder.OnChangedActionsTemp = null;
                        
                        hook.AddRange(holder.OnChangedActions);
                        
                        foreach (var action in hook)
                        {
                            action();
                        }

                        // The buffer is handed back only if no nested notification has already
                        // stored one, so at most one spare list is kept.
                        if (holder.OnChangedActionsTemp == null)
                        {
                            hook.Clear();
                            holder.OnChangedActionsTemp = hook;
                        }
                    });
            }
            
            // Adding the same delegate twice registers it twice; each unsubscribe removes one
            // copy.
            holder.OnChangedActions.Add(onChanged);

            subscription = new ProxySubscription(this, holder, onChanged);
            
            // A negative limit disables the check. Reaching the limit only logs an error and
            // forces a collection; the subscription still succeeds.
            if (subscriptionsLimit >= 0 && holder.OnChangedActions.Count >= subscriptionsLimit)
            {
                Log.Instance.Error("Common conditions subscriptions limit is reached for " + conditionId);
                GC.Collect();
            }

            onChanged();
            return true;
        }

        /// <summary>
        /// Does nothing when the callback is not registered, so repeated unsubscribes are harmless.
        /// </summary>
        private void UnsubscribeContextlessCondition(string conditionId, Action onChanged)
        {
            if (!isInitialized)
            {
                return;
            }

            if (!subscriptions.TryGetValue(conditionId, out var holder))
            {
                return;
            }

            if (!holder.OnChangedActions.Remove(onChanged))
            {
                return;
            }

            if (holder.OnChangedActions.Count > 0)
            {
                return;
            }

            // The underlying subscription is released and the holder dropped, so the next
            // subscriber starts with a fresh check.
            holder.Subscription.Unsubscribe();
            subscriptions.Remove(conditionId);
        }

        /// <summary>
        /// <b>Контекстуальные условия учитывают контекст, в котором вычисляются. Например, ConditionInventory
        /// учитывает конкретный эпизод (DevelopmentTask), для которого необходимо определить
        /// доступность. Это не позволяет применить кэширование.<br/>
        /// Контекстно-независимые условия НЕ учитывают контекст, в котором вычисляются. Пример:
        /// ConditionInUnixTime только проверяет, прошло ли определенное время между двумя событиями.
        /// Это позволяет применить эффективное кэширование, потому что результат выполнения
        /// этого условия одинаков вне зависимости от того, для какой игровой сущности оно вычисляется.<br/>
        /// Предполагается частое взаимодействие с контекстно-независимыми условиями, особенно
        /// в списке доступных ответивших рассылок, которые теперь так же кешируются и вычисляются оптимально.</b>
        /// <br/>
        /// <br/>
        /// Contextual Conditions Take into account the context in which they are calculated. For example, ConditionInventory
        /// takes into account a specific episode (DevelopmentTask), for which it is necessary to determine the availability.
        /// This does not allow caching to be applied.<br/>
        /// Context-independent conditions DO NOT take into account the context in which they are calculated. Example:
        /// ConditionInUnixTime Only checks whether a certain time has passed between two events.
        /// This allows you to apply efficient caching because the result of executing
        /// this Condition is the same, regardless of which game object it is calculated for.<br/>
        /// The frequent interaction with context-independent conditions is assumed, especially in the list of available answered mailings, which are now also cached and calculated optimally.
        /// </summary>
        public AvailabilityConditions FindContextualCondition(string conditionId)
        {
            // Returns null for an unknown id. Only the contextual set is searched.
            if (!isInitialized)
            {
                Initialize();
            }
            
            commonConditionsData.Conditions.TryGetValue(conditionId, out var condition);
            return condition;
        }

        /// <summary>
        /// <b>Контекстуальные условия учитывают контекст, в котором вычисляются. Например, ConditionInventory
        /// учитывает конкретный эпизод (DevelopmentTask), для которого необходимо определить
        /// доступность. Это не позволяет применить кэширование.<br/>
        /// Контекстно-независимые условия НЕ учитывают контекст, в котором вычисляются. Пример:
        /// ConditionInUnixTime только проверяет, прошло ли определенное время между двумя событиями.
        /// Это позволяет применить эффективное кэширование, потому что результат выполнения
        /// этого условия одинаков вне зависимости от того, для какой игровой сущности оно вычисляется.<br/>
        /// Предполагается частое взаимодействие с контекстно-независимыми условиями, особенно
        /// в списке доступных ответивших рассылок, которые теперь так же кешируются и вычисляются оптимально.</b>
        /// <br/>
        /// <br/>
        /// Contextual Conditions Take into account the context in which they are calculated. For example, ConditionInventory
        /// takes into account a specific episode (DevelopmentTask), for which it is necessary to determine the availability.
        /// This does not allow caching to be applied.<br/>
        /// Context-independent conditions DO NOT take into account the context in which they are calculated. Example:
        /// ConditionInUnixTime Only checks whether a certain time has passed between two events.
        /// This allows you to apply efficient caching because the result of executing
        /// this Condition is the same, regardless of which game object it is calculated for.<br/>
        /// The frequent interaction with context-independent conditions is assumed, especially in the list of available answered mailings, which are now also cached and calculated optimally.
        /// </summary>
        public IEnumerable<string> GetConditionIds()
        {
            if (!isInitialized)
            {
                Initialize();
            }
            
            // Ids from both sets are listed together; an id present in both appears twice.
            return commonConditionsData.Conditions.Keys.Concat(commonConditionsData.ContextlessConditions.Keys);
        }
        
        private void Initialize()
        {
            if (isInitialized)
            {
                return;
            }

            // The flag is set before loading, so a reentrant call during loading does not start a
            // second load.
            isInitialized = true;
            RefreshData();
        }

        private void RefreshData()
        {
            // A missing or unreadable file gives an empty set of conditions instead of a null.
            commonConditionsData = dataPath.LoadOrDefault<CommonConditionsData>() ?? new CommonConditionsData();
        }

        /// <summary>
        /// Must be called exactly once before Instance is used; a second call throws.
        /// </summary>
        public static void Activate(string dataPath, int subscriptionsLimit)
        {
            if (Instance != null)
                throw new InvalidOperationException("CommonConditionsManager already activated");
            
            Instance = new CommonConditionsManager(dataPath, subscriptionsLimit);
        }
    }
}
