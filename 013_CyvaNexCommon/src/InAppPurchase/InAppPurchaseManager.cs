/*
 * Runs in-app purchasing as one shared instance with two levels of state machine. The manager
 * decides when purchasing can be used, and each store id gets its own item that drives one
 * purchase. Activate wires up the availability conditions, store initialization and a persisted
 * storage member. Once the manager is Available, the environment's known type ids become items:
 * simulated ones or store-backed ones, chosen by the native dummy switch. A store purchase goes
 * through a store consume, optional validation and a persisted waiting record before the caller
 * consumes it; only then is it added to the logged purchase list. Callers get Item snapshots and
 * listen on Changed, ItemChanged and InAppPurchasingChanged; storage changes are compared per
 * store id to report which logged purchases changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Time;
using Cyvinix.Core1.Common.Utils;
using CyvaNex.Common.Quarenia;
using CyvaNex.Common.Native;
using JetBrains.Annotations;
using Quarenia.Network;
using Quarenia.Social;
using Quarenia.Purchasing;
using Yuzu;
using static Cyvinix.Core1.Common.Extensions.ApplicationExtensions;

namespace CyvaNex.Common.InAppPurchase
{
    public partial class InAppPurchaseManager
    {
        /// <summary>
        /// The constructor is private, so this is the only instance, and all state below is shared
        /// by the whole process. Activate can succeed on it only once.
        /// </summary>
        public static readonly InAppPurchaseManager Instance = new InAppPurchaseManager();

        /// <summary>
        /// Fires on every manager state change and whenever an item enters a state where
        /// IsReadyToConsume holds, so listeners can query GetReadyToConsumeItems again.
        /// </summary>
        public readonly SubscriptionHelper Changed;
        /// <summary>
        /// Carries the store id of the item whose state changed; items also send it once when they
        /// are activated.
        /// </summary>
        public readonly SubscriptionHelper<string> ItemChanged;
        /// <summary>
        /// Fires after each storage change with the store ids whose logged purchases were added,
        /// altered or removed, found by comparing per-id hashes in Activate.
        /// </summary>
        public readonly SubscriptionHelper<string> InAppPurchasingChanged;

        /// <summary>
        /// Held only while State is Available and released on the change to Unavailable.
        /// </summary>
        private ISubscription typeIdsSubscription;
        private IInAppPurchaseEnvironment environment;
        /// <summary>
        /// Set at the very end of Activate. The Unavailable step will not move on until it is true,
        /// so a state pass triggered by a subscription made inside Activate cannot start
        /// initialization early.
        /// </summary>
        private bool activated;
        private IValidator validator;
        /// <summary>
        /// Chooses the simulated DummyInnerItem over the store-backed QuareniaInnerItem when
        /// EnsureInnerItem creates an item.
        /// </summary>
        private bool isDummy;

        private readonly StateHelper<StateType> stateHelper;
        /// <summary>
        /// Keyed by store id. Entries are only ever added, so an item keeps its state machine and
        /// subscriptions for the rest of the run once created.
        /// </summary>
        private readonly Dictionary<string, IInnerItem> innerItems;

        private IConditionsSubscription conditionSubscription;

        private ISubscription storageSubscription;

        /// <summary>
        /// Combined hash of the logged purchases per store id as last seen. It is replaced as a
        /// whole on each storage change.
        /// </summary>
        private Dictionary<string, int> lastUpdatedInAppPurchases = new Dictionary<string, int>();

        public StateType State
        {
            get { return stateHelper.Value; }
        }

        private InAppPurchaseManager()
        {
            Changed = new BasicSubscriptionHelper("InAppPurchaseManager");
            ItemChanged = new BasicSubscriptionHelper<string>("InAppPurchaseManager");
            InAppPurchasingChanged = new BasicSubscriptionHelper<string>("InAppPurchasingChanged@InAppPurchaseManager");

            // Manager state starts Unavailable. ProcessStateInner is the transition step and
            // OnStateChangedInner reacts to each change.
            stateHelper = new StateHelper<StateType>(StateType.Unavailable, ProcessStateInner, OnStateChangedInner);
            innerItems = new Dictionary<string, IInnerItem>();
        }

        /// <summary>
        /// Precondition: call only once; a second call throws because environment is already set.
        /// The order matters: subscriptions first, then the validator start, then the activated
        /// flag and a manual state pass.
        /// </summary>
        public void Activate(IInAppPurchaseEnvironment environment, IValidator validator)
        {
            if (this.environment != null)
            {
                throw new InvalidOperationException("InAppPurchaseManager already activated");
            }

            isDummy = NativeEnvironment.Instance.IsInAppPurchaseDummy();
            this.environment = environment;
            this.validator = validator;

            // The availability conditions switching on or off re-run the state step, which is what
            // moves Available back to Unavailable.
            environment.InAppPurchaseAvailabilityConditions.Subscribe(out conditionSubscription, stateHelper.ProcessState);

            // Store initialization can finish on another thread. The state pass is therefore sent
            // through InvokeOnMainThreadDeadlockFree rather than run inside the event handler.
            PurchaseManager.Initialized += _ => { InvokeOnMainThreadDeadlockFree(stateHelper.ProcessState); };
            QuareniaInitializer.Instance.UsePurchasing();

            AsyncStorage2<SharedStorage>.Instance.DataChanged.Subscribe(ref storageSubscription, null, typeof(Storage), _ =>
            {

                // Folds all logged purchases of one store id into one hash. Example: two entries
                // for id "x" with hashes h1 then h2 give h1 * 397 ^ h2, so a change to either
                // entry, or to their order, changes the result.
                var newInAppPurchases = new Dictionary<string, int>();
                foreach (var inAppPurchase in AsyncStorage2<SharedStorage>.Instance.Get<Storage>().InAppPurchases)
                {
                    int hashStoreId;
                    if (newInAppPurchases.TryGetValue(inAppPurchase.StoreId, out hashStoreId))
                    {
                        hashStoreId = hashStoreId * 397 ^ inAppPurchase.CalculateHashCode();
                    }
                    else
                    {
                        hashStoreId = inAppPurchase.CalculateHashCode();
                    }
                    newInAppPurchases[inAppPurchase.StoreId] = hashStoreId;
                }

                // Ids whose hash is new or differs from the previous snapshot go on the report
                // list.
                var itemsToUpdateInApp = new List<string>();

                foreach (var (id, hash) in newInAppPurchases)
                {
                    if (!lastUpdatedInAppPurchases.TryGetValue(id, out var prevHash) || prevHash != hash)
                    {
                        itemsToUpdateInApp.Add(id);
                    }
                }

                // After every id still present is removed, the old map holds only ids that
                // vanished from storage, and they are reported too. Example: old {A:1, C:3} and
                // new {A:1, B:2} report B and C, but not A.
                foreach (var id in newInAppPurchases.Keys)
                {
                    lastUpdatedInAppPurchases.Remove(id);
                }

                foreach (var id in lastUpdatedInAppPurchases.Keys)
                {
                    itemsToUpdateInApp.Add(id);
                }

                // The new map becomes the baseline for the next storage change.
                lastUpdatedInAppPurchases = newInAppPurchases;
                
                InAppPurchasingChanged?.Notify(itemsToUpdateInApp);
            });

            // The validator is optional. When it is null, the Validating step accepts every
            // purchase at once.
            validator?.OnStart();

            activated = true;
            // An explicit pass is needed because earlier passes were blocked until activated
            // became true just above.
            stateHelper.ProcessState();
        }

        /// <summary>
        /// Returns null unless State is Available. If the id is not known yet, an item is created
        /// here with valueness -1. Its purchases are never logged, because OnInAppPurchased ignores
        /// negative valueness. Since EnsureInnerItem keeps the first item per id, a later known
        /// type with a real valueness does not replace it. The returned Item is a snapshot.
        /// </summary>
        [CanBeNull]
        public IItem GetItem(string typeId)
        {
            if (stateHelper.Value != StateType.Available)
            {
                return null;
            }

            var innerItem = EnsureInnerItem((typeId, -1));
            return new Item(innerItem);
        }

        /// <summary>
        /// Returns an empty result when the manager is not Available. Otherwise the query is lazy:
        /// readiness is checked when the result is enumerated. Each enumeration builds new Item
        /// snapshots for inner items in Purchased, Error or Canceled.
        /// </summary>
        public IEnumerable<IItem> GetReadyToConsumeItems()
        {
            if (stateHelper.Value != StateType.Available)
            {
                return new IItem[0];
            }

            return innerItems
                .Values
                .Where(dummyInnerItem => dummyInnerItem.IsReadyToConsume())
                .Select(dummyInnerItem => new Item(dummyInnerItem));
        }

        /// <summary>
        /// Returns the log as it stands in the current storage snapshot. Only OnInAppPurchased adds
        /// entries to it.
        /// </summary>
        public IEnumerable<StorageRawInAppPurchase> EnumerateLoggedPurchases()
        {
            return AsyncStorage2<SharedStorage>.Instance.Get<Storage>().InAppPurchases;
        }

        /// <summary>
        /// Entering Available subscribes to type-id updates, so the known types become items
        /// through ProcessPurchases; entering Unavailable drops that subscription. Changed is
        /// notified for every transition, including the move to Initializing.
        /// </summary>
        private void OnStateChangedInner(StateType newValue, StateType oldValue)
        {
            switch (newValue)
            {
                case StateType.Unavailable:
                    typeIdsSubscription?.Unsubscribe();
                    typeIdsSubscription = null;
                    break;
                case StateType.Available:
                    environment.KnownInAppPurchaseTypeIdsChanged.Subscribe(ref typeIdsSubscription, null, ProcessPurchases);
                    break;
            }

            Changed.Notify();
        }

        /// <summary>
        /// Unavailable moves to Initializing when the environment is set, the conditions pass, the
        /// store manager exists and Activate has finished. Initializing moves to Available or
        /// Unavailable once the store reports an initialization result, based on IsAvailable.
        /// Available falls back to Unavailable when the conditions fail. Initializing does not
        /// re-check the conditions.
        /// </summary>
        private void ProcessStateInner()
        {
            switch (stateHelper.Value)
            {
                case StateType.Unavailable:
                    if (environment != null &&
                        conditionSubscription.Check() &&
                        PurchaseManager.Instance != null &&
                        activated)
                    {
                        stateHelper.Value = StateType.Initializing;
                    }

                    break;
                case StateType.Initializing:
                    if (PurchaseManager.Instance?.InitializationResult.HasValue == true)
                    {
                        stateHelper.Value = PurchaseManager.Instance.IsAvailable
                            ? StateType.Available
                            : StateType.Unavailable;
                    }

                    break;
                case StateType.Available:
                    if (!conditionSubscription.Check())
                    {
                        stateHelper.Value = StateType.Unavailable;
                    }

                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Creates an item for each known (id, valueness) pair that has none yet; existing items
        /// are left untouched.
        /// </summary>
        private void ProcessPurchases()
        {
            var knownTypes = environment.GetKnownInAppPurchaseTypes();
            foreach (var type in knownTypes)
            {
                EnsureInnerItem(type);
            }
        }

        /// <summary>
        /// Returns the existing item or creates one, so the first creation fixes both the
        /// implementation and the valueness for that id. The item is stored before Activate runs,
        /// so a listener that calls GetItem during the ItemChanged notice sent from Activate gets
        /// this item and does not create a second one.
        /// </summary>
        private IInnerItem EnsureInnerItem((string id, int valueness) type)
        {
            IInnerItem dummyInnerItem;
            if (innerItems.TryGetValue(type.id, out dummyInnerItem))
            {
                return dummyInnerItem;
            }
            dummyInnerItem = isDummy ? new DummyInnerItem(type.id, type.valueness, this) as IInnerItem : new QuareniaInnerItem(type.id, type.valueness, this);
            innerItems[type.id] = dummyInnerItem;
            dummyInnerItem.Activate();

            return dummyInnerItem;
        }

        /// <summary>
        /// Appends one entry to the persisted log, which leads to the storage comparison in
        /// Activate and to InAppPurchasingChanged. Negative valueness logs nothing. A missing date
        /// falls back to TimeManager's current time. The simulated path passes no transaction
        /// details, so those fields are stored as null.
        /// </summary>
        private void OnInAppPurchased(string storeId, int valueness, string transactionId = null, DateTimeOffset? date = null, string receipt = null, string receiptSignature = null, string purchaseToken = null)
        {
            if (valueness < 0)
            {
                return;
            }

            AsyncStorage2<SharedStorage>.Change((ref Storage storage) => storage.InAppPurchases.Add(new StorageRawInAppPurchase(storeId, date ?? TimeManager.Instance.Now, valueness, transactionId, receipt, receiptSignature, purchaseToken)));
        }

        private partial class DummyInnerItem : IInnerItem
        {
            /// <summary>
            /// Purchase and Consume come from callers. ToPurchased, ToCanceled and ToError are
            /// raised from outside through the public RiseFlag to choose the simulated outcome.
            /// ConsumingDone is raised by the consume timer.
            /// </summary>
            public enum StateFlag
            {
                Purchase,
                Consume,
                ConsumingDone,
                ToPurchased,
                ToCanceled,
                ToError,
            }

            private readonly InAppPurchaseManager manager;
            private readonly StateHelper<ItemState, StateFlag> stateHelper;

            /// <summary>
            /// Set by the timer started in Activate; until it is set the item stays in Loading.
            /// </summary>
            private bool loadingTimed;
            /// <summary>
            /// Passed to OnInAppPurchased when a purchase is consumed; a negative value means
            /// nothing is logged.
            /// </summary>
            private readonly int valueness;

            public string Id { get; }

            string IType.Description { get; }
            float IType.Price { get; }
            string IType.HumanReadablePrice { get; }
            public string ErrorMessage { get; }
            public string CurrencyCode { get; }
            public string TransactionId { get; }

            ItemState IInnerItem.State => stateHelper.Value;

            /// <summary>
            /// Simulates store loading. A pool thread waits 3000 ms, then marks loading done and
            /// re-runs the state step through the main-thread dispatcher, which moves Loading to
            /// Available.
            /// </summary>
            void IInnerItem.Activate()
            {
                manager.ItemChanged.Notify(Id);
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    Thread.Sleep(3000);
                    InvokeOnMainThreadDeadlockFree(() =>
                    {
                        loadingTimed = true;
                        stateHelper.ProcessState();
                    });
                });
            }

            void IInnerItem.Purchase()
            {
                stateHelper.RiseFlag(StateFlag.Purchase);
            }

            void IInnerItem.Consume()
            {
                stateHelper.RiseFlag(StateFlag.Consume);
            }

            public void RiseFlag(StateFlag flag)
            {
                stateHelper.RiseFlag(flag);
            }

            /// <summary>
            /// These are the three outcomes that wait for the caller's Consume. Consume on
            /// Purchased logs the purchase; on Error or Canceled it only returns the item to
            /// Available.
            /// </summary>
            bool IInnerItem.IsReadyToConsume()
            {
                return
                    stateHelper.Value == ItemState.Purchased ||
                    stateHelper.Value == ItemState.Error ||
                    stateHelper.Value == ItemState.Canceled;
            }

            /// <summary>
            /// Entering Consuming from Purchased logs the purchase. A 3000 ms timer then raises
            /// ConsumingDone, which returns the item to Available. After that, control falls
            /// through to the common notice.
            /// </summary>
            private void OnStateChangedInner(ItemState newValue, ItemState oldValue)
            {
                switch (newValue)
                {
                    case ItemState.Consuming:
                        if (oldValue == ItemState.Purchased)
                        {
                            manager.OnInAppPurchased(Id, valueness);
                        }

                        ThreadPool.QueueUserWorkItem(_ =>
                        {
                            Thread.Sleep(3000);
                            InvokeOnMainThreadDeadlockFree(() => stateHelper.RiseFlag(StateFlag.ConsumingDone));
                        });
                        goto case ItemState.Loading;
                    case ItemState.Loading:
                    case ItemState.Unavailable:
                    case ItemState.Disabled:
                    case ItemState.Available:
                    case ItemState.Purchasing:
                    case ItemState.Purchased:
                    case ItemState.Error:
                    case ItemState.Canceled:
                        // Every state change notifies ItemChanged. Changed is added only for the
                        // outcome states, so ready-to-consume lists get refreshed.
                        manager.ItemChanged.Notify(Id);
                        if (((IInnerItem)this).IsReadyToConsume())
                        {
                            manager.Changed.Notify();
                        }

                        return;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            /// <summary>
            /// Each case moves on when its trigger flag is present; otherwise it jumps to the
            /// Unavailable case, which returns and keeps the current state. Purchasing checks
            /// ToPurchased, ToError and ToCanceled in that order.
            /// </summary>
            private void ProcessStateInner()
            {
                switch (stateHelper.Value)
                {
                    case ItemState.Loading:
                        if (loadingTimed)
                        {
                            stateHelper.Value = ItemState.Available;
                            return;
                        }
                        goto case ItemState.Unavailable;
                    case ItemState.Available:
                        if (stateHelper.ConsumeFlag(StateFlag.Purchase))
                        {
                            stateHelper.Value = ItemState.Purchasing;
                            return;
                        }
                        goto case ItemState.Unavailable;
                    case ItemState.Purchasing:
                        if (stateHelper.ConsumeFlag(StateFlag.ToPurchased))
                        {
                            stateHelper.Value = ItemState.Purchased;
                            return;
                        }
                        if (stateHelper.ConsumeFlag(StateFlag.ToError))
                        {
                            stateHelper.Value = ItemState.Error;
                            return;
                        }
                        if (stateHelper.ConsumeFlag(StateFlag.ToCanceled))
                        {
                            stateHelper.Value = ItemState.Canceled;
                            return;
                        }
                        goto case ItemState.Unavailable;
                    case ItemState.Purchased:
                        if (stateHelper.ConsumeFlag(StateFlag.Consume))
                        {
                            stateHelper.Value = ItemState.Consuming;
                            return;
                        }
                        goto case ItemState.Unavailable;
                    case ItemState.Error:
                        if (stateHelper.ConsumeFlag(StateFlag.Consume))
                        {
                            stateHelper.Value = ItemState.Available;
                            return;
                        }
                        goto case ItemState.Unavailable;
                    case ItemState.Canceled:
                        if (stateHelper.ConsumeFlag(StateFlag.Consume))
                        {
                            stateHelper.Value = ItemState.Available;
                            return;
                        }
                        goto case ItemState.Unavailable;
                    case ItemState.Consuming:
                        if (stateHelper.ConsumeFlag(StateFlag.ConsumingDone))
                        {
                            stateHelper.Value = ItemState.Available;
                            return;
                        }
                        goto case ItemState.Unavailable;
                    case ItemState.Unavailable:
                    case ItemState.Disabled:
                        return;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// State and ErrorMessage are copied at construction and do not follow later changes;
        /// GetItem must be called again for fresh values. Purchase and Consume forward to the live
        /// inner item. Type is the inner item itself, so price and description stay current.
        /// </summary>
        private class Item : IItem
        {
            private readonly IInnerItem innerItem;

            public IType Type { get; }
            public ItemState State { get; }
            public string ErrorMessage { get; }

            public Item(IInnerItem innerItem)
            {
                Type = innerItem;
                this.innerItem = innerItem;
                State = innerItem.State;
                ErrorMessage = innerItem.ErrorMessage;
            }

            void IItem.Purchase()
            {
                innerItem.Purchase();
            }

            void IItem.Consume()
            {
                innerItem.Consume();
            }
        }

        /// <summary>
        /// Store-backed item. The normal path runs Available, then Purchasing with the store
        /// purchase, then InnerConsuming, where the record is kept in SentToInnerConsumingPurchases
        /// and the store consume runs. Next come Validating and Purchased, with the record moved to
        /// WaitsToExternalConsumingPurchases. The caller's Consume leads to Consuming, where the
        /// purchase is logged and the record removed, and then back to Available. The persisted
        /// records let a restarted run resume at the matching step.
        /// </summary>
        private class QuareniaInnerItem : IInnerItem
        {
            /// <summary>
            /// The extra steps InnerConsuming, FailedInnerConsuming and Validating all appear to
            /// callers as Purchasing.
            /// </summary>
            private enum InnerState
            {
                Loading,
                Unavailable,
                Disabled,
                Available,
                Purchasing,
                InnerConsuming,
                FailedInnerConsuming,
                Validating,
                Error,
                Canceled,
                Purchased,
                Consuming,
            }

            private enum StateFlag
            {
                Purchase,
                Consume,
                /// <summary>
                /// Raised on any network change; only FailedInnerConsuming uses it, to retry the
                /// store consume.
                /// </summary>
                NetworkChanged
            }

            private readonly InAppPurchaseManager manager;
            private readonly int valueness;
            private readonly StateHelper<InnerState, StateFlag> stateHelper;
            
            private IProduct product;
            private ISubscription storageSubscription;
            (bool valid, string errorMessage)? validationResult;

            public string Id { get; }

            string IType.Description => product?.Info?.Description ?? string.Empty;
            /// <summary>
            /// MicrosPrice is in millionths, so 1990000 gives 1.99; a missing product or info gives
            /// 0.
            /// </summary>
            float IType.Price => (product?.Info?.MicrosPrice / 1000000f).GetValueOrDefault();
            string IType.HumanReadablePrice => product?.Info?.LocalizedPrice ?? string.Empty;
            /// <summary>
            /// Can be null, unlike Description and HumanReadablePrice, which fall back to an empty
            /// string.
            /// </summary>
            string IType.CurrencyCode => product?.Info?.CurrencyCode;

            ItemState IInnerItem.State => InnerStateToItemState(stateHelper.Value);

            public string ErrorMessage { get; private set; }

            public QuareniaInnerItem(string id, int valueness, InAppPurchaseManager manager)
            {
                Id = id;
                this.manager = manager;
                this.valueness = valueness;

                stateHelper = new StateHelper<InnerState, StateFlag>(InnerState.Loading, ProcessStateInner, OnStateChangedInner);
            }

            /// <summary>
            /// Subscribes to product and network changes through the main-thread dispatcher, and to
            /// storage changes so records written elsewhere advance the state machine. Items are
            /// created only while the manager is Available, which it reaches only with
            /// PurchaseManager.Instance non-null.
            /// </summary>
            void IInnerItem.Activate()
            {
                product = PurchaseManager.Instance.GetProduct(Id);
                product.Changed += () => InvokeOnMainThreadDeadlockFree(stateHelper.ProcessState);
                NetworkManager.Instance.Changed += _ =>
                {
                    InvokeOnMainThreadDeadlockFree(() => stateHelper.RiseFlag(StateFlag.NetworkChanged));
                };
                AsyncStorage2<SharedStorage>.Instance.DataChanged.Subscribe(ref storageSubscription, null, typeof(Storage), _ =>
                {
                    stateHelper.ProcessState();
                });
                
                manager.ItemChanged.Notify(Id);
            }

            void IInnerItem.Purchase()
            {
                stateHelper.RiseFlag(StateFlag.Purchase);
            }

            void IInnerItem.Consume()
            {
                stateHelper.RiseFlag(StateFlag.Consume);
            }

            bool IInnerItem.IsReadyToConsume()
            {
                return
                    stateHelper.Value == InnerState.Purchased ||
                    stateHelper.Value == InnerState.Error ||
                    stateHelper.Value == InnerState.Canceled;
            }

            /// <summary>
            /// Runs the side effects of entering each state; every path ends at the common notice.
            /// </summary>
            private void OnStateChangedInner(InnerState newValue, InnerState oldValue)
            {
                if (oldValue == InnerState.Validating)
                {
                    validationResult = null;
                }

                switch (newValue)
                {
                    // The store purchase starts on entry; ProcessStateInner reads its outcome from
                    // product.State.
                    case InnerState.Purchasing:
                        product.Purchase();
                        goto case InnerState.Loading;
                    case InnerState.Validating:
                        validationResult = null;

                        // Without a validator the result is set at once, and the next state pass
                        // accepts it.
                        if (manager.validator == null)
                        {
                            validationResult = (true, null);
                            goto case InnerState.Loading;
                        }

                        // Relies on the record existing: Validating is entered only after
                        // InnerConsuming wrote it, or after the Available step found it.
                        var innerPurchase = AsyncStorage2<SharedStorage>.Instance.Get<Storage>().SentToInnerConsumingPurchases[Id];

                        // The callback drops any result that arrives after the item has left
                        // Validating. DummyValidator answers synchronously, inside Validate.
                        manager.validator.Validate(new InnerValidatableItem(Id, innerPurchase.TransactionId, innerPurchase.Receipt,
                            innerPurchase.ReceiptSignature, (isValid, errorMessage) =>
                            {
                                if (stateHelper.Value != InnerState.Validating)
                                    return;

                                validationResult = (isValid, errorMessage);

                                stateHelper.ProcessState();
                            }));
                        goto case InnerState.Loading;
                    case InnerState.InnerConsuming:
                        // The purchase is recorded before the store consume, so its details
                        // outlive the consumed store purchase and a restart. The guard keeps the
                        // first record when InnerConsuming is entered again after a failed
                        // consume. The receipt goes through string interpolation, so a null
                        // receipt is stored as an empty string.
                        AsyncStorage2<SharedStorage>.Change((ref Storage storage) =>
                        {
                            if (!storage.SentToInnerConsumingPurchases.ContainsKey(Id))
                            {
                                storage.SentToInnerConsumingPurchases.Add(Id,
                                    new StorageRawInAppPurchase(Id,
                                        product.PurchaseInfo.TransactionDateUtc, valueness,
                                        product.PurchaseInfo.Id,
                                        $"{product.PurchaseInfo.Receipt}",
                                        product.PurchaseInfo.ReceiptSignature, product.PurchaseInfo.PurchaseToken));
                            }
                        });
                        product.Consume();
                        goto case InnerState.Loading;
                    // Only the path from Purchased logs the purchase. The waiting record is
                    // removed in both cases, and that removal is what lets the Consuming step
                    // return to Available.
                    case InnerState.Consuming:
                        if (oldValue == InnerState.Purchased)
                        {
                            var purchaseCachedInfo =
                                AsyncStorage2<SharedStorage>.Instance.Get<Storage>().WaitsToExternalConsumingPurchases[
                                    Id];
                            manager.OnInAppPurchased(Id, valueness, purchaseCachedInfo.TransactionId,
                                purchaseCachedInfo.Date, purchaseCachedInfo.Receipt,
                                purchaseCachedInfo.ReceiptSignature, purchaseCachedInfo.PurchaseToken);
                        }

                        AsyncStorage2<SharedStorage>.Change((ref Storage storage) =>
                            storage.WaitsToExternalConsumingPurchases.Remove(Id));
                        goto case InnerState.Loading;
                    case InnerState.Loading:
                    case InnerState.Unavailable:
                    case InnerState.Disabled:
                    case InnerState.Available:
                    case InnerState.FailedInnerConsuming:
                    case InnerState.Error:
                    case InnerState.Canceled:
                    case InnerState.Purchased:
                        manager.ItemChanged.Notify(Id);
                        if (((IInnerItem)this).IsReadyToConsume())
                        {
                            manager.Changed.Notify();
                        }

                        return;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            /// <summary>
            /// Cases that find no trigger jump to Unavailable, which returns and keeps the current
            /// state.
            /// </summary>
            private void ProcessStateInner()
            {
                switch (stateHelper.Value)
                {
                    // Loading ends once the product leaves Initializing. A product in Unavailable
                    // maps to Unavailable; any other product state maps to Available.
                    case InnerState.Loading:
                        if (product.State != ProductState.Initializing)
                        {
                            stateHelper.Value = product.State == ProductState.Unavailable
                                ? InnerState.Unavailable
                                : InnerState.Available;
                            return;
                        }
                        goto case InnerState.Unavailable;
                    // The checks run in priority order. A validated purchase waiting for the
                    // caller wins first, then the caller's Purchase, then a store purchase not yet
                    // consumed, then a recorded purchase awaiting validation. This order is how
                    // state persisted before a restart is resumed.
                    case InnerState.Available:
                        if (AsyncStorage2<SharedStorage>.Instance.Get<Storage>().WaitsToExternalConsumingPurchases.ContainsKey(Id))
                        {
                            stateHelper.Value = InnerState.Purchased;
                            return;
                        }
                        if (stateHelper.ConsumeFlag(StateFlag.Purchase))
                        {
                            stateHelper.Value = InnerState.Purchasing;
                            return;
                        }
                        if (product.State == ProductState.Purchased)
                        {
                            stateHelper.Value = InnerState.InnerConsuming;
                            return;
                        }
                        if (AsyncStorage2<SharedStorage>.Instance.Get<Storage>().SentToInnerConsumingPurchases.ContainsKey(Id))
                        {
                            stateHelper.Value = InnerState.Validating;
                            return;
                        }
                        goto case InnerState.Unavailable;
                    // The item keeps waiting while the product is in any other state. Restored
                    // counts as Purchased. Unknown and any unlisted purchase state become Error
                    // with a fixed message.
                    case InnerState.Purchasing:
                        switch (product.State)
                        {
                            case ProductState.Purchased:
                                switch (product.PurchaseInfo.State)
                                {
                                    case PurchaseState.Purchased:
                                    case PurchaseState.Restored:
                                        stateHelper.Value = InnerState.InnerConsuming;
                                        break;
                                    case PurchaseState.Unknown:
                                    default:
                                        ErrorMessage = "Unknown error";
                                        stateHelper.Value = InnerState.Error;
                                        break;
                                    case PurchaseState.Canceled:
                                        stateHelper.Value = InnerState.Canceled;
                                        break;
                                }

                                break;
                            case ProductState.Error:
                                ErrorMessage = product.Error?.Message;
                                stateHelper.Value = InnerState.Error;
                                break;
                        }

                        break;
                    case InnerState.InnerConsuming:
                        switch (product.State)
                        {
                            // A product back in Available means the store consume succeeded. The
                            // recorded purchase is then validated.
                            case ProductState.Available:
                                stateHelper.Value = InnerState.Validating;
                                break;
                            case ProductState.Error:
                                stateHelper.Value = InnerState.FailedInnerConsuming;
                                break;
                            default:
                                return;
                        }

                        break;
                    // The retry happens only after a network change has been seen.
                    case InnerState.FailedInnerConsuming:
                        if (stateHelper.ConsumeFlag(StateFlag.NetworkChanged))
                        {
                            stateHelper.Value = InnerState.InnerConsuming;
                            return;
                        }
                        goto case InnerState.Unavailable;
                    // A valid result is checked against the transaction ids already accepted.
                    // Example: the same transaction validated twice. The first time it moves to
                    // WaitsToExternalConsumingPurchases and its id is recorded. The second time
                    // only its pending record is dropped, and the item ends in Error. The pending
                    // record is removed in both cases, so Available will not enter Validating
                    // again.
                    case InnerState.Validating:
                        if (validationResult == null)
                        {
                            goto case InnerState.Unavailable;
                        }
                        if (validationResult.Value.valid)
                        {
                            var purchaseCachedInfo = AsyncStorage2<SharedStorage>.Instance.Get<Storage>().SentToInnerConsumingPurchases[Id];
                            // Read from the current snapshot before the change, and captured by
                            // the change lambda so the storage update and the state choice agree.
                            var isDuplicate = AsyncStorage2<SharedStorage>.Instance.Get<Storage>().PerformedTransactionIds.Contains(purchaseCachedInfo.TransactionId);
                            AsyncStorage2<SharedStorage>.Change((ref Storage storage) =>
                            {
                                storage.SentToInnerConsumingPurchases.Remove(Id);

                                if (!isDuplicate)
                                {
                                    storage.WaitsToExternalConsumingPurchases[Id] = purchaseCachedInfo;
                                    storage.PerformedTransactionIds.Add(purchaseCachedInfo.TransactionId);
                                }
                            });
                            if (isDuplicate) {
                                ErrorMessage = "Duplicate transaction";
                                stateHelper.Value = InnerState.Error;
                            } else {
                                stateHelper.Value = InnerState.Purchased;
                            }
                        }
                        else
                        {
                            ErrorMessage = "Invalid purchase";
                            stateHelper.Value = InnerState.Error;
                        }
                        break;
                    case InnerState.Purchased:
                        if (stateHelper.ConsumeFlag(StateFlag.Consume))
                        {
                            stateHelper.Value = InnerState.Consuming;
                            return;
                        }
                        goto case InnerState.Unavailable;
                    // Consume clears the store-side error before returning to Available.
                    case InnerState.Error:
                        if (stateHelper.ConsumeFlag(StateFlag.Consume))
                        {
                            product.ConsumeError();
                            stateHelper.Value = InnerState.Available;
                            return;
                        }
                        goto case InnerState.Unavailable;
                    case InnerState.Canceled:
                        if (stateHelper.ConsumeFlag(StateFlag.Consume))
                        {
                            stateHelper.Value = InnerState.Available;
                            return;
                        }
                        goto case InnerState.Unavailable;
                    // Waits until the removal of the waiting record, done on entering Consuming,
                    // shows in storage.
                    case InnerState.Consuming:
                        if (!AsyncStorage2<SharedStorage>.Instance.Get<Storage>().WaitsToExternalConsumingPurchases.ContainsKey(Id))
                        {
                            stateHelper.Value = InnerState.Available;
                            return;
                        }
                        goto case InnerState.Unavailable;
                    case InnerState.Unavailable:
                    case InnerState.Disabled:
                        return;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            /// <summary>
            /// The three internal steps that come after a store purchase all map to Purchasing.
            /// </summary>
            private static ItemState InnerStateToItemState(InnerState innerState)
            {
                switch (innerState)
                {
                    case InnerState.Unavailable:
                        return ItemState.Unavailable;
                    case InnerState.Loading:
                        return ItemState.Loading;
                    case InnerState.Disabled:
                        return ItemState.Disabled;
                    case InnerState.Available:
                        return ItemState.Available;
                    case InnerState.Purchasing:
                        return ItemState.Purchasing;
                    case InnerState.Validating:
                        return ItemState.Purchasing;
                    case InnerState.InnerConsuming:
                        return ItemState.Purchasing;
                    case InnerState.FailedInnerConsuming:
                        return ItemState.Purchasing;
                    case InnerState.Error:
                        return ItemState.Error;
                    case InnerState.Canceled:
                        return ItemState.Canceled;
                    case InnerState.Purchased:
                        return ItemState.Purchased;
                    case InnerState.Consuming:
                        return ItemState.Consuming;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(innerState), innerState, null);
                }
            }

            /// <summary>
            /// Hands the stored record to the validator: ProductId is the store id and InAppId is
            /// the transaction id. OnResult forwards to the item's callback.
            /// </summary>
            private class InnerValidatableItem : IValidatableItem
            {
                public delegate void OnResult(bool isValid, string errorMessage);    

                private readonly string productId;

                private readonly string inAppId;
            
                private readonly object inAppReceipt;
                private readonly string inAppReceiptSignature;

                private readonly OnResult onResult;

                string IValidatableItem.ProductId
                {
                    get { return productId; }
                }

                string IValidatableItem.InAppId
                {
                    get { return inAppId; }
                }

                object IValidatableItem.InAppReceipt
                {
                    get { return inAppReceipt; }
                }

                string IValidatableItem.InAppReceiptSignature
                {
                    get { return inAppReceiptSignature; }
                }

                public InnerValidatableItem(string productId, string inAppId, object inAppReceipt, string inAppReceiptSignature, OnResult onResult)
                {
                    this.productId = productId;
                    this.inAppId = inAppId;
                    this.inAppReceipt = inAppReceipt;
                    this.inAppReceiptSignature = inAppReceiptSignature;
                    this.onResult = onResult;
                }

                void IValidatableItem.OnResult(bool isValid, string errorMessage)
                {
                    onResult(isValid, errorMessage);
                }
            }
        }

        /// <summary>
        /// Holds the persisted state: records awaiting validation, validated records awaiting the
        /// caller's Consume, accepted transaction ids, and the purchase log, which only grows.
        /// </summary>
        private class Storage : IAsyncStorage2Member
        {
            [YuzuMember] public Dictionary<string, StorageRawInAppPurchase> SentToInnerConsumingPurchases = new Dictionary<string, StorageRawInAppPurchase>();
            [YuzuMember] public Dictionary<string, StorageRawInAppPurchase> WaitsToExternalConsumingPurchases = new Dictionary<string, StorageRawInAppPurchase>();
            [YuzuMember] public HashSet<string> PerformedTransactionIds = new HashSet<string>();
            [YuzuMember] public List<StorageRawInAppPurchase> InAppPurchases = new List<StorageRawInAppPurchase>();

            void IAsyncStorage2Member.OnChanged()
            {
            }

            /// <summary>
            /// Copies each collection so the clone and the original share no containers. The
            /// entries are structs and are copied by value.
            /// </summary>
            IAsyncStorage2Member IAsyncStorage2Member.Clone()
            {
                var result = (Storage)MemberwiseClone();

                result.SentToInnerConsumingPurchases = new Dictionary<string, StorageRawInAppPurchase>(SentToInnerConsumingPurchases);
                result.WaitsToExternalConsumingPurchases = new Dictionary<string, StorageRawInAppPurchase>(WaitsToExternalConsumingPurchases);
                result.InAppPurchases = new List<StorageRawInAppPurchase>(InAppPurchases);
                result.PerformedTransactionIds = new HashSet<string>(PerformedTransactionIds);

                return result;
            }
        }
        
        public enum StateType
        {
            Unavailable,
            Initializing,
            Available,
        }

        public enum ItemState
        {
            Loading,
            Unavailable,
            Disabled,
            Available,
            Purchasing,
            Purchased,
            Error,
            Canceled,
            Consuming,
        }

        /// <summary>
        /// The internal contract behind Item. State is already converted to the caller-facing
        /// ItemState.
        /// </summary>
        private interface IInnerItem : IType
        {
            ItemState State { get; }
            string ErrorMessage { get; }

            void Activate();

            void Purchase();
            void Consume();

            bool IsReadyToConsume();
        }

        public interface IItem
        {
            IType Type { get; }
            ItemState State { get; }
            string ErrorMessage { get; }

            void Purchase();
            void Consume();
        }

        public interface IType
        {
            string Id { get; }
            string Description { get; }
            float Price { get; }
            string HumanReadablePrice { get; }
            string CurrencyCode { get; }
        }

        /// <summary>
        /// The validator must eventually call OnResult; an item ignores results that arrive after
        /// it has left Validating.
        /// </summary>
        public interface IValidatableItem
        {
            string ProductId { get; }
            string InAppId { get; }
            object InAppReceipt { get; }
            string InAppReceiptSignature { get; }

            void OnResult(bool isValid, string errorMessage);
        }

        public interface IValidator
        {
            void OnStart();
            void Validate(IValidatableItem item);
        }

        /// <summary>
        /// Accepts every item synchronously, inside Validate.
        /// </summary>
        public class DummyValidator : IValidator
        {
            void IValidator.OnStart()
            {
            }

            void IValidator.Validate(IValidatableItem item)
            {
                item.OnResult(true, null);
            }
        }

        /// <summary>
        /// One purchase record, used for pending, waiting and logged purchases alike. Its fields
        /// are marked for serialization with Yuzu.
        /// </summary>
        public struct StorageRawInAppPurchase
        {
            [YuzuMember] public string StoreId;
            [YuzuMember] public DateTimeOffset Date;
            [YuzuMember] public int Valueness;
            [YuzuMember] public string TransactionId;
            [YuzuMember] public string Receipt;
            [YuzuMember] public string ReceiptSignature;
            [YuzuMember] public string PurchaseToken;

            public StorageRawInAppPurchase(string storeId, DateTimeOffset date, int valueness, string transactionId, string receipt, string receiptSignature, string purchaseToken)
            {
                StoreId = storeId;
                Date = date;
                Valueness = valueness;
                TransactionId = transactionId;
                Receipt = receipt;
                ReceiptSignature = receiptSignature;
                PurchaseToken = purchaseToken;
            }

            /// <summary>
            /// Combines only StoreId, Date and Valueness, so changes to the transaction or receipt
            /// fields do not appear in InAppPurchasingChanged. Unchecked arithmetic wraps on
            /// overflow, and a null StoreId contributes 0.
            /// </summary>
            public int CalculateHashCode()
            {
                unchecked
                {
                    var hashCode = StoreId?.GetHashCode() ?? 0;
                    hashCode = (hashCode * 397) ^ Date.GetHashCode();
                    hashCode = (hashCode * 397) ^ Valueness;
                    return hashCode;
                }
            }
        }
    }
}
