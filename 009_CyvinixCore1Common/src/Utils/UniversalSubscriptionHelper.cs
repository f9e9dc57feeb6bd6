/*
 * Bridges an external change source into ISubscription handles through supplied delegates:
 * onSubscribe creates a raw destination subscription, onUnsubscribe tears it down and onNotify
 * delivers a change to it. Each raw value lives in a ValueHolderClass box kept in a list, and the
 * returned handle refers to its helper only weakly, so a handle dropped without Unsubscribe is
 * unsubscribed by its finalizer. Notify walks the list under copy-on-write, so subscribing or
 * unsubscribing from inside a callback neither disturbs the running loop nor is lost. The keyed
 * variant keeps one lazily created inner helper per key, removed when its last subscription ends,
 * next to a list of whole-source subscriptions notified with the changed keys.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ConstrainedExecution;
using Cyvinix.Core1.Common.Extensions;

namespace Cyvinix.Core1.Common.Utils
{
    public class UniversalSubscriptionHelper<DestSubscription> : SubscriptionHelper
    {
        /// <summary>
        /// onSubscribe must assign result through the out parameter and may keep onChanged to call
        /// later; result is the value later passed to onUnsubscribe and onNotify.
        /// </summary>
        public delegate void OnSubscribeDelegate(out DestSubscription result, Action onChanged);

        private readonly OnSubscribeDelegate onSubscribe;
        private readonly Action<DestSubscription> onUnsubscribe;
        private readonly Action<DestSubscription> onNotify;
        private readonly string tag;
        /// <summary>
        /// Zero or a negative value turns the limit check off; exceeding the limit only logs and
        /// collects, it never refuses a subscription.
        /// </summary>
        private readonly int subscriptionsCountLimit;
        private int subscriptionsCount;

        private List<ValueHolderClass<DestSubscription>> destSubscriptions = new List<ValueHolderClass<DestSubscription>>();
        /// <summary>
        /// destSubscriptions is the live list. iterableDestSubscriptions points at it while Notify
        /// enumerates it, and any Subscribe or Unsubscribe that sees both pointing at the same list
        /// first swaps destSubscriptions for a copy, so the enumerated list never changes under the
        /// loop.
        /// </summary>
        private List<ValueHolderClass<DestSubscription>> iterableDestSubscriptions;

        public UniversalSubscriptionHelper(string tag, int subscriptionsCountLimit, OnSubscribeDelegate onSubscribe, Action<DestSubscription> onUnsubscribe, Action<DestSubscription> onNotify)
        {
            this.tag = tag;
            this.subscriptionsCountLimit = subscriptionsCountLimit;
            this.onSubscribe = onSubscribe;
            this.onUnsubscribe = onUnsubscribe;
            this.onNotify = onNotify;
        }

        void SubscriptionHelper.Subscribe(ref ISubscription subscription, Action<ISubscription> onAssignSubscription, Action onChanged)
        {
            if (subscription != null && subscription.IsSubscribed)
            {
                Log.Instance.Error($"Income subscribed {nameof(ISubscription)} {subscription} into {nameof(SubscriptionHelper)} {tag}");
            }

            // The box lets the list entry and the handle share the raw value and lets onSubscribe
            // write into it through out after both already hold it. Until onSubscribe returns it
            // holds default, so a Notify during onSubscribe passes default to onNotify.
            var rawSubscriptionHolder = new ValueHolderClass<DestSubscription>(default);

            // Example: Notify has set iterableDestSubscriptions to list A and a callback
            // subscribes; A is seen as being enumerated, so list B is copied from A and the new
            // box goes into B while Notify keeps walking A.
            if (ReferenceEquals(iterableDestSubscriptions, destSubscriptions))
            {
                destSubscriptions = new List<ValueHolderClass<DestSubscription>>(iterableDestSubscriptions);
            }

            destSubscriptions.Add(rawSubscriptionHolder);
            subscriptionsCount++;

            // With a limit of 100, the 101st live subscription logs an error and forces a
            // collection, so dropped handles can be collected and unsubscribe through their
            // finalizers; the new subscription is still added.
            if (subscriptionsCountLimit > 0 && subscriptionsCount > subscriptionsCountLimit)
            {
                Log.Instance.Error($"Subscriptions limit is reached in SubscriptionHelper {tag}");
                GC.Collect();
            }
            // The handle is created and given to onAssignSubscription before onSubscribe runs, so
            // the caller holds it even if onSubscribe calls onChanged at once.
            subscription = new SubscriptionImpl(this, rawSubscriptionHolder);
            onAssignSubscription?.Invoke(subscription);
            onSubscribe(out rawSubscriptionHolder.Value, onChanged);
        }

        /// <summary>
        /// Called by SubscriptionImpl with its own box. During a Notify the removal goes to a copy
        /// while the loop keeps walking the old list, so that loop still passes this entry's value
        /// to onNotify if it has not reached it yet.
        /// </summary>
        private void Unsubscribe(ValueHolderClass<DestSubscription> holder)
        {
            if (ReferenceEquals(iterableDestSubscriptions, destSubscriptions))
            {
                destSubscriptions = new List<ValueHolderClass<DestSubscription>>(iterableDestSubscriptions);
            }

            destSubscriptions.Remove(holder);
            subscriptionsCount--;
            // onUnsubscribe runs after the box is removed, so a Notify started from inside it no
            // longer sees this entry.
            onUnsubscribe?.Invoke(holder.Value);
        }

        void SubscriptionHelper.Notify()
        {
            if (onNotify == null)
            {
                return;
            }

            var previousCopy = destSubscriptions;
            // assigned is true only when this call is the one marking the list; a nested Notify on
            // an unchanged list finds it already marked and leaves the clearing to the outer call.
            var assigned = !ReferenceEquals(iterableDestSubscriptions, destSubscriptions);
            iterableDestSubscriptions = destSubscriptions;
            foreach (var h in previousCopy)
            {
                onNotify(h.Value);
            }

            // The mark is cleared only if this call set it and nothing re-pointed it; after that,
            // mutations edit destSubscriptions directly until the next Notify marks it again.
            if (assigned && ReferenceEquals(iterableDestSubscriptions, previousCopy))
            {
                iterableDestSubscriptions = null;
            }
        }

        /// <summary>
        /// Handle returned to callers. It holds the helper only weakly, and the helper keeps only
        /// the box, so a dropped handle becomes collectable and its finalizer schedules the
        /// unsubscribe.
        /// </summary>
        private class SubscriptionImpl : CriticalFinalizerObject, ISubscription
        {
            private readonly WeakReference<UniversalSubscriptionHelper<DestSubscription>> helperRef;
            private readonly ValueHolderClass<DestSubscription> rawSubscriptionHolder;

            public bool IsSubscribed { get; private set; } = true;

            public SubscriptionImpl(UniversalSubscriptionHelper<DestSubscription> helper, ValueHolderClass<DestSubscription> rawSubscriptionHolder)
            {
                this.helperRef = new WeakReference<UniversalSubscriptionHelper<DestSubscription>>(helper);
                this.rawSubscriptionHolder = rawSubscriptionHolder;
            }

            void ISubscription.Unsubscribe()
            {
                if (!IsSubscribed)
                {
                    return;
                }

                // With the helper already collected there is no list to remove from, so the handle
                // is only marked unsubscribed and onUnsubscribe is not called.
                if (!helperRef.TryGetTarget(out var helper))
                {
                    IsSubscribed = false;
                    return;
                }
                helper.Unsubscribe(rawSubscriptionHolder);
                IsSubscribed = false;
            }

            bool ISubscription.IsIdenticalTo(ISubscription to)
            {
                if (!(to is SubscriptionImpl toSubscriptionImpl))
                {
                    return false;
                }

                if (!helperRef.TryGetTarget(out var thisHelper))
                {
                    return false;
                }

                if (!toSubscriptionImpl.helperRef.TryGetTarget(out var toHelper))
                {
                    return false;
                }

                // Two handles count as identical when both helpers are still alive and are the
                // same instance, whichever box each one holds.
                return thisHelper == toHelper;
            }

            ~SubscriptionImpl()
            {
                if (!IsSubscribed)
                {
                    return;
                }

                // Runs only for handles never unsubscribed; the unsubscribe is handed to
                // ApplicationExtensions.InvokeOnMainThreadDeadlockFree instead of being run
                // directly here.
                ApplicationExtensions.InvokeOnMainThreadDeadlockFree(() =>
                {
                    ((ISubscription)this).Unsubscribe();
                });
            }
        }
    }

    public class UniversalSubscriptionHelper<K, SingleDestSubscription, MassDestSubscription> : SubscriptionHelper<K>
    {
        public delegate void OnSubscribeDelegate(out SingleDestSubscription result, K key, Action<K> onChanged);
        public delegate void OnEnumerateSubscribeDelegate(out MassDestSubscription result, Action<IEnumerable<K>> onChanged);

        private readonly string tag;
        /// <summary>
        /// Per-key subscriptions and mass subscriptions are counted separately: each inner key
        /// helper has its own counter and limit check, and this one counts only mass subscriptions.
        /// </summary>
        private readonly int subscriptionsCountLimit;
        /// <summary>
        /// Holds an entry only for keys that still have a per-key subscription: the entry is added
        /// on the first Subscribe for the key and removed by its inner helper when its count drops
        /// to zero.
        /// </summary>
        private readonly Dictionary<K, SingleSubscriptionHelper> byKeyHelpers;
        private int subscriptionsCount;

        private readonly OnSubscribeDelegate onSubscribe;
        private readonly Action<K, SingleDestSubscription> onUnsubscribe;
        private readonly Action<K, SingleDestSubscription> onNotify;

        private readonly OnEnumerateSubscribeDelegate onEnumerateSubscribe;
        private readonly Action<MassDestSubscription> onEnumerateUnsubscribe;
        private readonly Action<IEnumerable<K>, MassDestSubscription> onEnumerateNotify;

        private List<ValueHolderClass<MassDestSubscription>> destSubscriptions = new List<ValueHolderClass<MassDestSubscription>>();
        private List<ValueHolderClass<MassDestSubscription>> iterableDestSubscriptions;

        public UniversalSubscriptionHelper(string tag, int subscriptionsCountLimit, OnSubscribeDelegate onSubscribe, Action<K, SingleDestSubscription> onUnsubscribe, Action<K, SingleDestSubscription> onNotify, OnEnumerateSubscribeDelegate onEnumerateSubscribe, Action<MassDestSubscription> onEnumerateUnsubscribe, Action<IEnumerable<K>, MassDestSubscription> onEnumerateNotify)
        {
            this.tag = tag;
            this.subscriptionsCountLimit = subscriptionsCountLimit;
            this.onSubscribe = onSubscribe;
            this.onUnsubscribe = onUnsubscribe;
            this.onNotify = onNotify;
            this.onEnumerateSubscribe = onEnumerateSubscribe;
            this.onEnumerateUnsubscribe = onEnumerateUnsubscribe;
            this.onEnumerateNotify = onEnumerateNotify;
            this.byKeyHelpers = new Dictionary<K, SingleSubscriptionHelper>();
        }

        void SubscriptionHelper<K>.Subscribe(ref ISubscription subscription, Action<ISubscription> onAssignSubscription, K key, Action<K> onChanged)
        {
            if (!byKeyHelpers.TryGetValue(key, out var byKeyHelper))
            {
                // Example: tag "Feed" and key 7 give the inner tag "Feed:7"; the inner helper is
                // reused for later subscriptions to key 7 until its count returns to zero.
                byKeyHelper = new SingleSubscriptionHelper(tag + ":" + key,key, subscriptionsCountLimit, this, onSubscribe, onUnsubscribe, onNotify);
                byKeyHelpers[key] = byKeyHelper;
            }
            // The check for an already subscribed handle and the limit check run inside the inner
            // helper, so for keyed subscriptions the limit applies per key.
            byKeyHelper.Subscribe(ref subscription, onAssignSubscription, onChanged);
        }

        /// <summary>
        /// Mirrors the single-source Subscribe above but works on the mass list with its own
        /// counter, and onChanged receives a collection of keys.
        /// </summary>
        void SubscriptionHelper<K>.Subscribe(ref ISubscription subscription, Action<ISubscription> onAssignSubscription, Action<IEnumerable<K>> onChanged)
        {
            if (subscription != null && subscription.IsSubscribed)
            {
                Log.Instance.Error($"Income subscribed {nameof(ISubscription)} {subscription} into {nameof(SubscriptionHelper)} {tag}");
            }

            var rawSubscriptionHolder = new ValueHolderClass<MassDestSubscription>(default);

            if (ReferenceEquals(iterableDestSubscriptions, destSubscriptions))
            {
                destSubscriptions = new List<ValueHolderClass<MassDestSubscription>>(iterableDestSubscriptions);
            }

            destSubscriptions.Add(rawSubscriptionHolder);
            subscriptionsCount++;

            if (subscriptionsCountLimit > 0 && subscriptionsCount > subscriptionsCountLimit)
            {
                Log.Instance.Error($"Subscriptions limit is reached in SubscriptionHelper {tag}");
                GC.Collect();
            }
            subscription = new MassSubscriptionImpl(this, rawSubscriptionHolder);
            onAssignSubscription?.Invoke(subscription);
            onEnumerateSubscribe(out rawSubscriptionHolder.Value, onChanged);
        }

        private void Unsubscribe(ValueHolderClass<MassDestSubscription> holder)
        {
            if (ReferenceEquals(iterableDestSubscriptions, destSubscriptions))
            {
                destSubscriptions = new List<ValueHolderClass<MassDestSubscription>>(iterableDestSubscriptions);
            }

            destSubscriptions.Remove(holder);
            subscriptionsCount--;
            onEnumerateUnsubscribe?.Invoke(holder.Value);
        }

        /// <summary>
        /// Called by a key's inner helper when its last subscription ends; a later Subscribe for
        /// that key starts a fresh inner helper with a zero count.
        /// </summary>
        private void Unsubscribe(K key)
        {
            byKeyHelpers.Remove(key);
        }

        void SubscriptionHelper<K>.NotifyAll()
        {
            // Keys are copied first because a notification can end a key's last subscription,
            // which removes it from byKeyHelpers while it would still be enumerated. Only keys
            // with per-key subscriptions are included, so with none of them the mass subscriptions
            // receive an empty list.
            var keys = new List<K>(byKeyHelpers.Keys);
            ((SubscriptionHelper<K>)this).Notify(keys);
        }

        void SubscriptionHelper<K>.Notify(K key)
        {
            if (byKeyHelpers.TryGetValue(key, out var byKeyHelper))
            {
                byKeyHelper.Notify();
            }

            // Mass subscriptions are notified even when the key has no inner helper, with a
            // one-element array.
            NotifyMass(new[] { key });
        }

        void SubscriptionHelper<K>.Notify(IEnumerable<K> keys)
        {
            // keys is enumerated here and then passed on as is, so each onEnumerateNotify call
            // enumerates it again.
            foreach (var key in keys)
            {
                if (byKeyHelpers.TryGetValue(key, out var byKeyHelper))
                {
                    byKeyHelper.Notify();
                }
            }

            NotifyMass(keys);
        }

        private void NotifyMass(IEnumerable<K> keys)
        {
            if (onEnumerateNotify == null)
            {
                return;
            }

            var previousCopy = destSubscriptions;
            var assigned = !ReferenceEquals(iterableDestSubscriptions, destSubscriptions);
            iterableDestSubscriptions = destSubscriptions;
            foreach (var h in previousCopy)
            {
                onEnumerateNotify(keys, h.Value);
            }

            if (assigned && ReferenceEquals(iterableDestSubscriptions, previousCopy))
            {
                iterableDestSubscriptions = null;
            }
        }

        /// <summary>
        /// True while the key has an inner helper, that is, at least one per-key subscription not
        /// yet unsubscribed; mass subscriptions do not count.
        /// </summary>
        bool SubscriptionHelper<K>.HasSubscription(K key)
        {
            return byKeyHelpers.ContainsKey(key);
        }

        /// <summary>
        /// Per-key counterpart of the single-source helper, with the same box list and
        /// copy-on-write scheme; it passes its key to every delegate and refers to its parent only
        /// weakly.
        /// </summary>
        private class SingleSubscriptionHelper
        {
            private readonly string tag;
            private readonly K key;
            private readonly int subscriptionsCountLimit;
            private readonly WeakReference<UniversalSubscriptionHelper<K, SingleDestSubscription, MassDestSubscription>> parentRef;
            private int subscriptionsCount;

            private readonly OnSubscribeDelegate onSubscribe;
            private readonly Action<K, SingleDestSubscription> onUnsubscribe;
            private readonly Action<K, SingleDestSubscription> onNotify;

            private List<ValueHolderClass<SingleDestSubscription>> destSubscriptions = new List<ValueHolderClass<SingleDestSubscription>>();
            private List<ValueHolderClass<SingleDestSubscription>> iterableDestSubscriptions;

            public SingleSubscriptionHelper(string tag, K key, int subscriptionsCountLimit, UniversalSubscriptionHelper<K, SingleDestSubscription, MassDestSubscription> parent, OnSubscribeDelegate onSubscribe, Action<K, SingleDestSubscription> onUnsubscribe, Action<K, SingleDestSubscription> onNotify)
            {
                this.tag = tag;
                this.key = key;
                this.subscriptionsCountLimit = subscriptionsCountLimit;
                this.onSubscribe = onSubscribe;
                this.onUnsubscribe = onUnsubscribe;
                this.onNotify = onNotify;
                parentRef = new WeakReference<UniversalSubscriptionHelper<K, SingleDestSubscription, MassDestSubscription>>(parent);
            }

            public void Subscribe(ref ISubscription subscription, Action<ISubscription> onAssignSubscription, Action<K> onChanged)
            {
                if (subscription != null && subscription.IsSubscribed)
                {
                    Log.Instance.Error($"Income subscribed {nameof(ISubscription)} {subscription} into {nameof(SubscriptionHelper)} {tag}");
                }

                var rawSubscriptionHolder = new ValueHolderClass<SingleDestSubscription>(default);

                if (ReferenceEquals(iterableDestSubscriptions, destSubscriptions))
                {
                    destSubscriptions = new List<ValueHolderClass<SingleDestSubscription>>(iterableDestSubscriptions);
                }

                destSubscriptions.Add(rawSubscriptionHolder);
                subscriptionsCount++;

                if (subscriptionsCountLimit > 0 && subscriptionsCount > subscriptionsCountLimit)
                {
                    Log.Instance.Error($"Subscriptions limit is reached in SubscriptionHelper {tag}");
                    GC.Collect();
                }
                subscription = new SubscriptionImpl(this, rawSubscriptionHolder);
                onAssignSubscription?.Invoke(subscription);
                onSubscribe(out rawSubscriptionHolder.Value, key, onChanged);
            }

            private void Unsubscribe(ValueHolderClass<SingleDestSubscription> holder)
            {
                if (ReferenceEquals(iterableDestSubscriptions, destSubscriptions))
                {
                    destSubscriptions = new List<ValueHolderClass<SingleDestSubscription>>(iterableDestSubscriptions);
                }

                destSubscriptions.Remove(holder);
                subscriptionsCount--;
                // When the last subscription for the key ends, the helper removes itself from the
                // parent's map before onUnsubscribe runs; if the parent has already been
                // collected, that step is skipped.
                if (subscriptionsCount == 0 && parentRef.TryGetTarget(out var parent))
                {
                    parent.Unsubscribe(key);
                }
                onUnsubscribe?.Invoke(key, holder.Value);
            }

            public void Notify()
            {
                if (onNotify == null)
                {
                    return;
                }

                var previousCopy = destSubscriptions;
                var assigned = !ReferenceEquals(iterableDestSubscriptions, destSubscriptions);
                iterableDestSubscriptions = destSubscriptions;
                foreach (var h in previousCopy)
                {
                    onNotify(key, h.Value);
                }

                if (assigned && ReferenceEquals(iterableDestSubscriptions, previousCopy))
                {
                    iterableDestSubscriptions = null;
                }
            }

            /// <summary>
            /// Works like the outer SubscriptionImpl but is bound weakly to one key's inner helper,
            /// so IsIdenticalTo holds only for handles from the same inner helper instance.
            /// </summary>
            private class SubscriptionImpl : CriticalFinalizerObject, ISubscription
            {
                private readonly WeakReference<SingleSubscriptionHelper> helperRef;
                private readonly ValueHolderClass<SingleDestSubscription> rawSubscriptionHolder;

                public bool IsSubscribed { get; private set; } = true;

                public SubscriptionImpl(SingleSubscriptionHelper helper, ValueHolderClass<SingleDestSubscription> rawSubscriptionHolder)
                {
                    this.helperRef = new WeakReference<SingleSubscriptionHelper>(helper);
                    this.rawSubscriptionHolder = rawSubscriptionHolder;
                }

                void ISubscription.Unsubscribe()
                {
                    if (!IsSubscribed)
                    {
                        return;
                    }

                    if (!helperRef.TryGetTarget(out var helper))
                    {
                        IsSubscribed = false;
                        return;
                    }
                    helper.Unsubscribe(rawSubscriptionHolder);
                    IsSubscribed = false;
                }

                bool ISubscription.IsIdenticalTo(ISubscription to)
                {
                    if (!(to is SubscriptionImpl toSubscriptionImpl))
                    {
                        return false;
                    }

                    if (!helperRef.TryGetTarget(out var thisHelper))
                    {
                        return false;
                    }

                    if (!toSubscriptionImpl.helperRef.TryGetTarget(out var toHelper))
                    {
                        return false;
                    }

                    return thisHelper == toHelper;
                }

                ~SubscriptionImpl()
                {
                    if (!IsSubscribed)
                    {
                        return;
                    }

                    ApplicationExtensions.InvokeOnMainThreadDeadlockFree(() =>
                    {
                        ((ISubscription)this).Unsubscribe();
                    });
                }
            }
        }

        /// <summary>
        /// Handle for mass subscriptions; it behaves like the single-source SubscriptionImpl, but
        /// unsubscribing removes its box from the mass list and calls onEnumerateUnsubscribe.
        /// </summary>
        private class MassSubscriptionImpl : CriticalFinalizerObject, ISubscription
        {
            private readonly WeakReference<UniversalSubscriptionHelper<K, SingleDestSubscription, MassDestSubscription>> helperRef;
            private readonly ValueHolderClass<MassDestSubscription> rawSubscriptionHolder;

            public bool IsSubscribed { get; private set; } = true;

            public MassSubscriptionImpl(UniversalSubscriptionHelper<K, SingleDestSubscription, MassDestSubscription> helper, ValueHolderClass<MassDestSubscription> rawSubscriptionHolder)
            {
                this.helperRef = new WeakReference<UniversalSubscriptionHelper<K, SingleDestSubscription, MassDestSubscription>>(helper);
                this.rawSubscriptionHolder = rawSubscriptionHolder;
            }

            void ISubscription.Unsubscribe()
            {
                if (!IsSubscribed)
                {
                    return;
                }

                if (!helperRef.TryGetTarget(out var helper))
                {
                    IsSubscribed = false;
                    return;
                }
                helper.Unsubscribe(rawSubscriptionHolder);
                IsSubscribed = false;
            }

            bool ISubscription.IsIdenticalTo(ISubscription to)
            {
                if (!(to is MassSubscriptionImpl toSubscriptionImpl))
                {
                    return false;
                }

                if (!helperRef.TryGetTarget(out var thisHelper))
                {
                    return false;
                }

                if (!toSubscriptionImpl.helperRef.TryGetTarget(out var toHelper))
                {
                    return false;
                }

                // Any two mass handles from the same live helper count as identical.
                return thisHelper == toHelper;
            }

            ~MassSubscriptionImpl()
            {
                if (!IsSubscribed)
                {
                    return;
                }

                // As with the other handles, a mass handle dropped while subscribed is
                // unsubscribed through InvokeOnMainThreadDeadlockFree.
                ApplicationExtensions.InvokeOnMainThreadDeadlockFree(() =>
                {
                    ((ISubscription)this).Unsubscribe();
                });
            }
        }
    }
}
