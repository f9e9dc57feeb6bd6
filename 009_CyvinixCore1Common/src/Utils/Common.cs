/*
 * General helpers live here. Two range types test whether a number lies between two borders, each
 * of which can be inclusive, exclusive or open, and they keep their borders as Yuzu members. A
 * context lookup checks an object, delegates to any IContextSeeker it meets, or walks a node's
 * parent chain and components; one visited set is threaded through the whole search so that no
 * object is examined twice. A list type rewraps each added LimeReferenceHelper and relays
 * life-cycle events to it. Result subscriptions cache or poll values and report changes, and a
 * counting lock fires callbacks on the first lock and on the last release.
 */
using Yuzu;
using Lime;
using Exception = System.Exception;
using System;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Cyvinix.Core1.Common.Utils
{
    /// <summary>
    /// Holds a float range as two borders, each with a value and an EntryType, and Check tests a
    /// value against it. The setters carry an Obsolete "Yuzu Only" marker, so other code should set
    /// values through the four-argument constructor or SyncSetWith.
    /// </summary>
    [TangerineTooltip("Для указания диапазона чисел с плавающей запятой и проверки включите число с плавающей запятой в диапазон.\n\nFor specifying a range of the float numbers and check include float number in range.")]
    public class FloatValueRangeHelper
    {
        /// <summary>
        /// Include compares with &gt;= or &lt;=, Exclude compares strictly, and Infinity ignores
        /// that border's value and leaves that side unbounded.
        /// </summary>
        public enum EntryType
        {
            Include,
            Exclude,
            Infinity
        }

        /// <summary>
        /// Include is the first enum member and so the default. An instance from the parameterless
        /// constructor therefore has both borders at 0 and included, and Check accepts only 0.
        /// </summary>
        private float _leftBorderValue;
        private EntryType _leftBorderType;
        private float _rightBorderValue;
        private EntryType _rightBorderType;

        /// <summary>
        /// Each of the four properties is written and read by Yuzu, and together they make up all
        /// the state of the range.
        /// </summary>
        [YuzuMember]
        [TangerineTooltip("Задать вещественное значения для левой границе\n\nTo set an float left border value.")]
        public float LeftBorderValue
        {
            get { return _leftBorderValue; }
            [Obsolete("Yuzu Only")]
            set { _leftBorderValue = value; }
        }

        [YuzuMember]
        [TangerineTooltip("Задать тип для левой границе\n\nTo set the type of left border.")]
        public EntryType LeftBorderType
        {
            get { return _leftBorderType; }
            [Obsolete("Yuzu Only")]
            set { _leftBorderType = value; }
        }

        [YuzuMember]
        [TangerineTooltip("Задать вещественное значения для правой границе\n\nTo set an float right border value.")]
        public float RightBorderValue
        {
            get { return _rightBorderValue; }
            [Obsolete("Yuzu Only")]
            set { _rightBorderValue = value; }
        }

        [YuzuMember]
        [TangerineTooltip("Задать тип для правой границе\n\nTo set the type of right border.")]
        public EntryType RightBorderType
        {
            get { return _rightBorderType; }
            [Obsolete("Yuzu Only")]
            set { _rightBorderType = value; }
        }

        /// <summary>
        /// Used for Yuzu deserialization, which then fills the properties. Until that happens the
        /// range is [0, 0].
        /// </summary>
        [Obsolete("Yuzu Only")]
        public FloatValueRangeHelper()
        {

        }

        /// <summary>
        /// The order of the borders is not checked. With left 5 Include and right 2 Include, Check
        /// needs x &gt;= 5 and x &lt;= 2, so it returns false for every value.
        /// </summary>
        public FloatValueRangeHelper(float leftBorderValue, EntryType leftBorderType, float rightBorderValue, EntryType rightBorderType)
        {
            LeftBorderValue = leftBorderValue;
            LeftBorderType = leftBorderType;
            RightBorderValue = rightBorderValue;
            RightBorderType = rightBorderType;
        }

        /// <summary>
        /// The outer switch picks the comparison on the right border and the inner one picks it on
        /// the left. For example, left 1 Exclude and right 3 Include gives 1 → false, 2 → true and
        /// 3 → true. An EntryType value outside the three members throws
        /// ArgumentOutOfRangeException. NaN fails every comparison, so it is rejected unless both
        /// borders are Infinity.
        /// </summary>
        public bool Check(float checkPoint)
        {
            switch (RightBorderType)
            {
                case EntryType.Include:
                    switch (LeftBorderType)
                    {
                        case EntryType.Infinity:
                            return checkPoint <= RightBorderValue;
                        case EntryType.Include:
                            return checkPoint >= LeftBorderValue && checkPoint <= RightBorderValue;
                        case EntryType.Exclude:
                            return checkPoint > LeftBorderValue && checkPoint <= RightBorderValue;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                case EntryType.Exclude:
                    switch (LeftBorderType)
                    {
                        case EntryType.Infinity:
                            return checkPoint < RightBorderValue;
                        case EntryType.Include:
                            return checkPoint >= LeftBorderValue && checkPoint < RightBorderValue;
                        case EntryType.Exclude:
                            return checkPoint > LeftBorderValue && checkPoint < RightBorderValue;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                case EntryType.Infinity:
                    switch (LeftBorderType)
                    {
                        case EntryType.Infinity:
                            // With both sides open, every input is accepted without any
                            // comparison, NaN included.
                            return true;
                        case EntryType.Include:
                            return checkPoint >= LeftBorderValue;
                        case EntryType.Exclude:
                            return checkPoint > LeftBorderValue;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Copies all four border settings from another instance. A null argument leaves this range
        /// unchanged.
        /// </summary>
        public void SyncSetWith(FloatValueRangeHelper another)
        {
            if (another is null)
                return;

            LeftBorderValue = another.LeftBorderValue;
            LeftBorderType = another.LeftBorderType;
            RightBorderValue = another.RightBorderValue;
            RightBorderType = another.RightBorderType;
        }
    }

    /// <summary>
    /// Wraps a single object. Its lookup is a single ContextSeeker.AnalyzeObject call, so it
    /// matches the object itself or, when the object is an IContextSeeker, whatever that seeker
    /// finds.
    /// </summary>
    public readonly struct SimpleContextSeeker : IContextSeeker
    {
        private readonly object context;

        public SimpleContextSeeker(object context)
        {
            this.context = context;
        }
        
        public C FindContext<C>(Func<C, bool> predicate = null, HashSet<object> analyzedObjects = null) where C : class
        {
            // The caller's visited set is passed on unchanged. When it is null, AnalyzeObject
            // takes or creates a set of its own.
            if (!ContextSeeker.AnalyzeObject<C>(context, predicate, analyzedObjects, out var result))
                return null;

            return result;
        }
    }

    /// <summary>
    /// Searches from a node upward. Each node is checked first and then its components, then its
    /// parent, so the nearest match wins.
    /// </summary>
    public readonly struct DefaultNodesContextSeeker : IContextSeeker
    {
        /// <summary>
        /// One reusable visited set, shared by all instances and by every C, that spares an
        /// allocation on each lookup. While a call holds it the field is null, so any other call
        /// that arrives without a set allocates a fresh one and never shares the held set.
        /// </summary>
        private static HashSet<object> precreatedAnalyzedObjectsSet = new HashSet<object>();

        private readonly Node node;

        public DefaultNodesContextSeeker(Node node)
        {
            this.node = node;
        }

        public C FindContext<C>(Func<C, bool> predicate = null, HashSet<object> analyzedObjects = null) where C : class
        {
            // The shared set is borrowed only when the caller gave no set. The flag records the
            // borrowing so that the finally block returns the set only in that case.
            bool wasPrecreatedSetTaken = false;
            if (analyzedObjects == null)
            {
                if (precreatedAnalyzedObjectsSet != null)
                {
                    wasPrecreatedSetTaken = true;
                    analyzedObjects = precreatedAnalyzedObjectsSet;
                    precreatedAnalyzedObjectsSet = null;
                }
                else
                    analyzedObjects = new HashSet<object>();
            }

            try
            {
                // Every object goes through AnalyzeObject with the same set. An object already
                // reached in this search, for example through a seeker's delegation, is therefore
                // skipped rather than rechecked.
                for (var curNode = node; curNode != null; curNode = curNode.Parent)
                {
                    if (ContextSeeker.AnalyzeObject<C>(curNode, predicate, analyzedObjects, out var context))
                        return context;

                    foreach (var nodeComponent in curNode.Components)
                        if (ContextSeeker.AnalyzeObject<C>(nodeComponent, predicate, analyzedObjects, out context))
                            return context;
                }
            }
            finally
            {
                // This also runs on the early returns that carry a found context. The set is
                // cleared as it is put back, so the next borrower starts with no visited objects.
                if (wasPrecreatedSetTaken)
                {
                    precreatedAnalyzedObjectsSet = analyzedObjects;
                    precreatedAnalyzedObjectsSet.Clear();
                }
            }

            // Reached when no node on the chain, and none of their components, gave a match.
            return null;
        }
    }

    /// <summary>
    /// AnalyzeObject is the single check that every seeker here is built on. It keeps its own
    /// reusable visited set, separate from the node seeker's, under the same borrow-and-return
    /// rule.
    /// </summary>
    public static class ContextSeeker
    {
        private static HashSet<object> precreatedAnalyzedObjectsSet = new HashSet<object>();
        
        /// <summary>
        /// Returns true with result set when obj is a C that the predicate accepts (a null
        /// predicate accepts any C), or when obj is an IContextSeeker whose search finds one. A
        /// null obj or an object already in the set gives false. This ends cycles: when seeker A
        /// delegates to B and B delegates back to A, the second visit to A fails at the Add and
        /// returns false.
        /// </summary>
        public static bool AnalyzeObject<C>(object obj, Func<C, bool> predicate, HashSet<object> analyzedObjects, out C result) where C : class
        {
            if (obj == null)
            {
                result = null;
                return false;
            }

            bool wasPrecreatedSetTaken = false;
            if (analyzedObjects == null)
            {
                if (precreatedAnalyzedObjectsSet != null)
                {
                    wasPrecreatedSetTaken = true;
                    analyzedObjects = precreatedAnalyzedObjectsSet;
                    precreatedAnalyzedObjectsSet = null;
                }
                else
                    analyzedObjects = new HashSet<object>();
            }

            try
            {
                // The object is marked as visited before the type test. A C rejected by the
                // predicate therefore stays visited and is not offered again in this search.
                if (!analyzedObjects.Add(obj))
                {
                    result = null;
                    return false;
                }
                
                if (obj is C objAsContext && (predicate == null || predicate(objAsContext)))
                {
                    result = objAsContext;
                    return true;
                }
                
                // Reached for objects that did not match, including a C rejected by the predicate.
                // The same set goes into the nested search, so visits are counted across every
                // level.
                if (obj is IContextSeeker objAsContextSeeker)
                    if ((result = objAsContextSeeker.FindContext(predicate, analyzedObjects)) != null)
                        return true;
            }
            finally
            {
                if (wasPrecreatedSetTaken)
                {
                    precreatedAnalyzedObjectsSet = analyzedObjects;
                    precreatedAnalyzedObjectsSet.Clear();
                }
            }

            result = null;
            return false;
        }
    }
    
    /// <summary>
    /// Works the same way as the float range, with integer borders and with a Yuzu constructor that
    /// leaves the range at [0, 0].
    /// </summary>
    [TangerineTooltip("Для указания диапазона целых чисел и проверки включения целого числа в диапазон.\n\nFor specifying a range of the integer numbers and check include integer number in range.")]
    public class IntValueRangeHelper
    {
        public enum EntryType
        {
            Include,
            Exclude,
            Infinity
        }

        private int _leftBorderValue;
        private EntryType _leftBorderType;
        private int _rightBorderValue;
        private EntryType _rightBorderType;

        [YuzuMember]
        [TangerineTooltip("Задать целое значения для левой границе\n\nTo set an int left border value.")]
        public int LeftBorderValue
        {
            get { return _leftBorderValue; }
            [Obsolete("Yuzu Only")]
            set { _leftBorderValue = value; }
        }

        [YuzuMember]
        [TangerineTooltip("Задать тип для левой границе\n\nTo set the type of left border.")]
        public EntryType LeftBorderType
        {
            get { return _leftBorderType; }
            [Obsolete("Yuzu Only")]
            set { _leftBorderType = value; }
        }

        [YuzuMember]
        [TangerineTooltip("Задать целое значения для правой границе\n\nTo set an int right border value.")]
        public int RightBorderValue
        {
            get { return _rightBorderValue; }
            [Obsolete("Yuzu Only")]
            set { _rightBorderValue = value; }
        }

        [YuzuMember]
        [TangerineTooltip("Задать тип для правой границе\n\nTo set the type of right border.")]
        public EntryType RightBorderType
        {
            get { return _rightBorderType; }
            [Obsolete("Yuzu Only")]
            set { _rightBorderType = value; }
        }

        [Obsolete("Yuzu only")]
        public IntValueRangeHelper()
        {

        }

        public IntValueRangeHelper(int leftBorderValue, EntryType leftBorderType, int rightBorderValue, EntryType rightBorderType)
        {
            LeftBorderValue = leftBorderValue;
            LeftBorderType = leftBorderType;
            RightBorderValue = rightBorderValue;
            RightBorderType = rightBorderType;
        }
        
        /// <summary>
        /// With left 1 Exclude and right 3 Exclude only 2 passes. With left Infinity and right 0
        /// Include, every value up to and including 0 passes. An undefined EntryType value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public bool Check(int checkPoint)
        {
            switch (RightBorderType)
            {
                case EntryType.Include:
                    switch (LeftBorderType)
                    {
                        case EntryType.Infinity:
                            return checkPoint <= RightBorderValue;
                        case EntryType.Include:
                            return checkPoint >= LeftBorderValue && checkPoint <= RightBorderValue;
                        case EntryType.Exclude:
                            return checkPoint > LeftBorderValue && checkPoint <= RightBorderValue;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                case EntryType.Exclude:
                    switch (LeftBorderType)
                    {
                        case EntryType.Infinity:
                            return checkPoint < RightBorderValue;
                        case EntryType.Include:
                            return checkPoint >= LeftBorderValue && checkPoint < RightBorderValue;
                        case EntryType.Exclude:
                            return checkPoint > LeftBorderValue && checkPoint < RightBorderValue;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                case EntryType.Infinity:
                    switch (LeftBorderType)
                    {
                        case EntryType.Infinity:
                            return true;
                        case EntryType.Include:
                            return checkPoint >= LeftBorderValue;
                        case EntryType.Exclude:
                            return checkPoint > LeftBorderValue;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public void SyncSetWith(IntValueRangeHelper another)
        {
            if (another is null)
                return;

            LeftBorderValue = another.LeftBorderValue;
            LeftBorderType = another.LeftBorderType;
            RightBorderValue = another.RightBorderValue;
            RightBorderType = another.RightBorderType;
        }
    }

    /// <summary>
    /// An observable list of LimeReferenceHelper items, each bound to this list's callbacks. Items
    /// added from outside are swapped for helpers that this list builds and are then synced from
    /// the originals. The list relays its provider's life-cycle events to every item. To the items
    /// it acts as provider itself: it handles registration on its own and forwards the other
    /// queries to the outer provider.
    /// </summary>
    public sealed class LimeReferencesListHelper<T> : ObservableCollection<LimeReferenceHelper<T>>, IAnimable, Common.CitronLifeCycle.ICitronLifeCycleConsumer, Common.CitronLifeCycle.ICitronLifeCycleProvider where T : class
    {
        /// <summary>
        /// Set only by the constructor that takes a provider. The forwarding provider members below
        /// call through it.
        /// </summary>
        private readonly Common.CitronLifeCycle.ICitronLifeCycleProvider lifeCycleProvider;
        /// <summary>
        /// The Func&lt;int&gt; given to these callbacks works out IndexOf for the helper only when
        /// it is called. It therefore gives the helper's position at that moment, and -1 once the
        /// helper has left the list.
        /// </summary>
        private Action<T, Func<int>> onSetupInstance;
        private Action<T, Func<int>> onCleanInstance;
        private Action onInstancesChanged;
        private IAnimable owner;
        /// <summary>
        /// Becomes true on OnBuilt. RegConsumer then sends OnBuilt at once to any consumer that
        /// registers after that point.
        /// </summary>
        private bool isBuilt;
        /// <summary>
        /// Set around the list's own inserts and replacements. Without it, the handler would take
        /// each helper it swaps in as a new item and wrap that again, with no end.
        /// </summary>
        private bool changesHandlingSuppressed;

        public IAnimable Owner
        {
            get => owner;
            set
            {
                owner?.UnbindAnimators();
                owner = value;
                owner?.UnbindAnimators();
            }
        }

        /// <summary>
        /// The Yuzu path attaches no CollectionChanged handler and does no registration, so items
        /// added to such an instance stay as they were given.
        /// </summary>
        [Obsolete("Yuzu Only")]
        public LimeReferencesListHelper()
        {
        }
        
        public LimeReferencesListHelper(Common.CitronLifeCycle.ICitronLifeCycleProvider lifeCycleProvider)
        {
            this.lifeCycleProvider = lifeCycleProvider;
            
            Resetup(onSetupInstance, onCleanInstance, onInstancesChanged);

            // Reads only NewItems, so removals and the Reset raised by Clear pass through
            // untouched. For Add(x) at index 2: a helper h is built, this[2] = h is set with
            // handling suppressed, and h then copies x's settings.
            CollectionChanged += (sender, args) =>
                                 {
                                     if (changesHandlingSuppressed)
                                         return;
                                     
                                     if (args.NewItems != null)
                                     {
                                         foreach (LimeReferenceHelper<T> limeReferenceHelper in args.NewItems)
                                         {
                                             // The holder exists before the helper, so the index
                                             // lambdas can capture it. It is filled once the
                                             // helper exists, and the lambdas read it only when
                                             // they are invoked.
                                             ValueHolderClass<LimeReferenceHelper<T>> helperHolder = new ValueHolderClass<LimeReferenceHelper<T>>(null);
                                             LimeReferenceHelper<T> helper = new LimeReferenceHelper<T>(this, "", ReferenceTargetPathTypeEnum.Disabled, true, true,
                                                                                                        "", obj => onSetupInstance?.Invoke(obj, () => IndexOf(helperHolder.Value)),
                                                                                                        obj => onCleanInstance?.Invoke(obj, () => IndexOf(helperHolder.Value)),
                                                                                                        onInstancesChanged: () => onInstancesChanged?.Invoke());
                                             helperHolder.Value = helper;

                                             changesHandlingSuppressed = true;
                                             // The slot is found with IndexOf on the added item,
                                             // which finds that item's first occurrence.
                                             this[IndexOf(limeReferenceHelper)] = helper;
                                             changesHandlingSuppressed = false;
                                             // The copy happens after the helper is in the list.
                                             // If the copy triggers the setup callback, the index
                                             // it asks for already resolves to the helper's slot.
                                             helper.SyncSetWith(limeReferenceHelper);
                                         }
                                     }
                                 };
            
            // After registration the provider's life-cycle events reach this list, which relays
            // them to its items.
            lifeCycleProvider.RegConsumer(this);
        }
        
        /// <summary>
        /// The helpers' lambdas read these fields each time they run, so a new set of callbacks
        /// takes effect for helpers that already exist too.
        /// </summary>
        public void Resetup(Action<T, Func<int>> onSetupInstance, Action<T, Func<int>> onCleanInstance, Action onInstancesChanged)
        {
            this.onSetupInstance = onSetupInstance;
            this.onCleanInstance = onCleanInstance;
            this.onInstancesChanged = onInstancesChanged;
        }

        /// <summary>
        /// Rebuilds the list as fresh helpers, one for each item of the other list and in the same
        /// order. Clear raises a Reset with no NewItems, which the handler ignores. Each Add is
        /// suppressed so that the helper is not wrapped a second time. A null argument leaves the
        /// list as it is.
        /// </summary>
        public void SyncSetWith(LimeReferencesListHelper<T> another)
        {
            if (another is null)
                return;
            
            Clear();
            
            foreach (LimeReferenceHelper<T> limeReferenceHelper in another)
            {
                ValueHolderClass<LimeReferenceHelper<T>> helperHolder = new ValueHolderClass<LimeReferenceHelper<T>>(null);
                LimeReferenceHelper<T> helper = new LimeReferenceHelper<T>(this, "", ReferenceTargetPathTypeEnum.Disabled, false, true,
                                                                           "", obj => onSetupInstance?.Invoke(obj, () => IndexOf(helperHolder.Value)),
                                                                           obj => onCleanInstance?.Invoke(obj, () => IndexOf(helperHolder.Value)),
                                                                           onInstancesChanged: () => onInstancesChanged?.Invoke());
                helperHolder.Value = helper;
                
                changesHandlingSuppressed = true;
                Add(helper);
                changesHandlingSuppressed = false;
                helper.SyncSetWith(limeReferenceHelper);
            }
        }

        #region ICitronLifeCycleConsumer

        void Common.CitronLifeCycle.ICitronLifeCycleConsumer.OnRegistered(Common.CitronLifeCycle.ICitronLifeCycleProvider provider)
        {
            // ignore
        }

        /// <summary>
        /// The flag is set before the items are notified, so a consumer that registers in the
        /// meantime gets OnBuilt replayed.
        /// </summary>
        void Common.CitronLifeCycle.ICitronLifeCycleConsumer.OnBuilt()
        {
            isBuilt = true;
            foreach (LimeReferenceHelper<T> helper in Items)
                ((Common.CitronLifeCycle.ICitronLifeCycleConsumer)helper).OnBuilt();
        }
        
        /// <summary>
        /// This and the two handlers below pass the event to each item in list order, and do
        /// nothing more.
        /// </summary>
        void Common.CitronLifeCycle.ICitronLifeCycleConsumer.OnInGameChanged()
        {
            foreach (LimeReferenceHelper<T> helper in Items)
                ((Common.CitronLifeCycle.ICitronLifeCycleConsumer)helper).OnInGameChanged();
        }

        void Common.CitronLifeCycle.ICitronLifeCycleConsumer.OnOwnerChanged()
        {
            foreach (LimeReferenceHelper<T> helper in Items)
                ((Common.CitronLifeCycle.ICitronLifeCycleConsumer)helper).OnOwnerChanged();
        }

        void Common.CitronLifeCycle.ICitronLifeCycleConsumer.OnAnimated()
        {
            foreach (LimeReferenceHelper<T> helper in Items)
                ((Common.CitronLifeCycle.ICitronLifeCycleConsumer)helper).OnAnimated();
        }

        #endregion

        #region ICitronLifeCycleProvider

        /// <summary>
        /// These provider members answer with the outer provider's values, so items see the same
        /// owner, in-game state and animated-field handling as this list does.
        /// </summary>
        bool Common.CitronLifeCycle.ICitronLifeCycleProvider.isOnAnimatedSupported() => lifeCycleProvider.isOnAnimatedSupported();

        /// <summary>
        /// Registration is handled here instead of being passed on. The consumer is told that this
        /// list is its provider, and it gets OnBuilt straight away if the build has already
        /// happened.
        /// </summary>
        void Common.CitronLifeCycle.ICitronLifeCycleProvider.RegConsumer(Common.CitronLifeCycle.ICitronLifeCycleConsumer consumer)
        {
            consumer.OnRegistered(this);

            if (isBuilt)
                consumer.OnBuilt();
        }

        Node Common.CitronLifeCycle.ICitronLifeCycleProvider.GetOwner() => lifeCycleProvider.GetOwner();

        bool Common.CitronLifeCycle.ICitronLifeCycleProvider.IsInGame() => lifeCycleProvider.IsInGame();

        bool Common.CitronLifeCycle.ICitronLifeCycleProvider.SetAnimatedField<T1>(ref T1 field, in T1 newValue) => lifeCycleProvider.SetAnimatedField(ref field, in newValue);
        
        #endregion
    }

    /// <summary>
    /// A mutable reference box. Lambdas built before a value exists can read it once it has been
    /// assigned, as the index lambdas in the list above do.
    /// </summary>
    public class ValueHolderClass<TValue>
    {
        public TValue Value;

        public ValueHolderClass(TValue value = default) => Value = value;
    }

    /// <summary>
    /// The struct form of the same box. Copying it copies the value, so a copy does not see later
    /// writes.
    /// </summary>
    public struct ValueHolderStruct<TValue>
    {
        public TValue Value;

        public ValueHolderStruct(TValue value) => Value = value;
    }

    /// <summary>
    /// Base for subscriptions whose result is computed on demand. Start subscribes once,
    /// ISubscription.Unsubscribe undoes it once, and GetResult returns default(R) while not
    /// subscribed. If the object is collected while still subscribed, the finalizer runs the
    /// unsubscribe on the main thread.
    /// </summary>
    public abstract class NaiveResultSubscription<R> : IResultSubscription<R>, ISubscription
    {
        /// <summary>
        /// The same holder instance goes to OnSubscribe and to OnUnsubscribe, so anything nested
        /// during subscription can be released at unsubscription.
        /// </summary>
        private readonly NestedSubscriptionHolder nestedSubscriptionHolder = new NestedSubscriptionHolder();
        private bool isSubscribed;

        bool ISubscription.IsSubscribed => isSubscribed;

        /// <summary>
        /// The out parameter receives this before any derived constructor body runs, which lets
        /// callers keep the IResultSubscription view straight from the new expression.
        /// </summary>
        protected NaiveResultSubscription(out IResultSubscription<R> resultSubscription) => resultSubscription = this;

        /// <summary>
        /// Repeated calls do nothing until an unsubscribe. The flag is set before OnSubscribe, so
        /// code that the hook triggers already sees the subscription as active.
        /// </summary>
        public void Start()
        {
            if (isSubscribed)
                return;
            
            isSubscribed = true;
            OnSubscribe(nestedSubscriptionHolder);
        }

        void ISubscription.Unsubscribe()
        {
            if (!isSubscribed)
                return;

            isSubscribed = false;
            OnUnsubscribe(nestedSubscriptionHolder);
        }
        /// <summary>
        /// Always false, even when compared with itself, so no two subscriptions ever count as
        /// identical.
        /// </summary>
        bool ISubscription.IsIdenticalTo(ISubscription to) => false;

        /// <summary>
        /// Before Start or after Unsubscribe this gives default(R), such as 0 for int or null for a
        /// reference type, without calling OnGetResult.
        /// </summary>
        public virtual R GetResult()
        {
            if (!isSubscribed)
                return default;
        
            return OnGetResult();
        }

        protected abstract void OnSubscribe(NestedSubscriptionHolder nestedSubscriptionHolder);
        protected abstract R OnGetResult();
        protected abstract void OnUnsubscribe(NestedSubscriptionHolder nestedSubscriptionHolder);
        
        /// <summary>
        /// Finalizers run off the main thread, so the unsubscribe and its hook are sent to the main
        /// thread through the deadlock-free invoke.
        /// </summary>
        ~NaiveResultSubscription()
        {
            if (!isSubscribed)
                return;
            
            Common.Extensions.ApplicationExtensions.InvokeOnMainThreadDeadlockFree(() => ((ISubscription)this).Unsubscribe());
        }
    }
    
    /// <summary>
    /// Caches the last result. GetResult computes the value only the first time and returns the
    /// cache after that. NotifyChanged recomputes and fires onChanged only when the value differs:
    /// results 5, 5, 7 give one call for the first 5, nothing for the second 5 and one call for 7.
    /// The cache stays across Start and Unsubscribe, so a GetResult made before Start keeps its
    /// default(R) until NotifyChanged refreshes it.
    /// </summary>
    public abstract class OptimizedNaiveResultSubscription<R> : NaiveResultSubscription<R>
    {
        private readonly Action onChanged;
        
        private bool hasCachedValue;
        private R cachedValue;

        protected OptimizedNaiveResultSubscription(out IResultSubscription<R> resultSubscription, Action onChanged) : base(out resultSubscription) => this.onChanged = onChanged;

        public void NotifyChanged()
        {
            if (!((ISubscription)this).IsSubscribed)
                return;
            
            // Calls the base method directly to skip this class's cached GetResult and get a fresh
            // value.
            R result = base.GetResult();
            
            // The static Equals treats two nulls as equal and calls the value's own Equals
            // otherwise.
            if (hasCachedValue && Equals(cachedValue, result))
                return;

            hasCachedValue = true;
            cachedValue = result;

            onChanged?.Invoke();
        }

        public override R GetResult()
        {
            if (!hasCachedValue)
            {
                hasCachedValue = true;
                cachedValue = base.GetResult();
            }
            
            return cachedValue;
        }
    }
    
    /// <summary>
    /// Builds a subscription from three delegates. The subscribe and unsubscribe hooks may be null,
    /// but onGetResult is invoked with no null check, so it must be supplied.
    /// </summary>
    public class DelegatableNaiveResultSubscription<R> : NaiveResultSubscription<R>
    {
        private readonly Action<NestedSubscriptionHolder> onSubscribe;
        private readonly Func<R> onGetResult;
        private readonly Action<NestedSubscriptionHolder> onUnsubscribe;

        public DelegatableNaiveResultSubscription(out IResultSubscription<R> resultSubscription,
                                                  Action<NestedSubscriptionHolder> onSubscribe, Func<R> onGetResult, Action<NestedSubscriptionHolder> onUnsubscribe) : base(out resultSubscription)
        {
            resultSubscription = this;
            this.onSubscribe = onSubscribe;
            this.onGetResult = onGetResult;
            this.onUnsubscribe = onUnsubscribe;
        }
        
        protected override void OnSubscribe(NestedSubscriptionHolder nestedSubscriptionHolder) => onSubscribe?.Invoke(nestedSubscriptionHolder);
        protected override R OnGetResult() => onGetResult();
        protected override void OnUnsubscribe(NestedSubscriptionHolder nestedSubscriptionHolder) => onUnsubscribe?.Invoke(nestedSubscriptionHolder);
    }
    
    /// <summary>
    /// Polls while subscribed. Start adds one endless task to root.Tasks, and that task calls
    /// GetResult on each step; onChanged fires whenever the value differs from the last one seen.
    /// Unlike the optimized subscription, each GetResult call, including calls from outside,
    /// recomputes the value and can fire onChanged. After unsubscribing, a call returns default(R),
    /// which counts as a change if the cached value was different.
    /// </summary>
    public class ScheduledResultSubscription<R> : NaiveResultSubscription<R>
    {
        private readonly Func<R> onGetResult;
        private readonly Action onChanged;
        private readonly Task scheduledRoutine;
        private readonly Node root;

        private bool hasCachedValue;
        private R cachedValue;
        
        public ScheduledResultSubscription(out IResultSubscription<R> resultSubscription, Node root, Action onChanged, Func<R> onGetResult) : base(out resultSubscription)
        {
            resultSubscription = this;
            this.root = root;
            this.onGetResult = onGetResult;
            this.onChanged = onChanged;
            // The task is created once, so that Remove in OnUnsubscribe finds the same Task
            // instance that Add inserted.
            this.scheduledRoutine = new Task(CheckingRoutine());
        }

        public override R GetResult()
        {
            R result = base.GetResult();

            bool changed = !hasCachedValue || !Equals(cachedValue, result);
            
            hasCachedValue = true;
            cachedValue = result;

            if (changed)
                onChanged?.Invoke();

            return result;
        }

        protected override R OnGetResult() => onGetResult();

        protected override void OnSubscribe(NestedSubscriptionHolder nestedSubscriptionHolder) => root.Tasks.Add(scheduledRoutine);

        protected override void OnUnsubscribe(NestedSubscriptionHolder nestedSubscriptionHolder) => root.Tasks.Remove(scheduledRoutine);

        /// <summary>
        /// Runs until the task is taken out of root.Tasks. It yields null after each check, which
        /// hands control back to the task list between checks.
        /// </summary>
        private IEnumerator<object> CheckingRoutine()
        {
            while (true)
            {
                GetResult();
                yield return null;
            }
        }
    }
    
    /// <summary>
    /// Combines the delegate hooks with the caching and change notification of the optimized
    /// subscription. The hooks receive the subscription itself, so they can call NotifyChanged from
    /// whatever they subscribe to.
    /// </summary>
    public class DelegatableOptimizedNaiveResultSubscription<R> : OptimizedNaiveResultSubscription<R>
    {
        private readonly Action<DelegatableOptimizedNaiveResultSubscription<R>, NestedSubscriptionHolder> onSubscribe;
        private readonly Func<R> onGetResult;
        private readonly Action<DelegatableOptimizedNaiveResultSubscription<R>, NestedSubscriptionHolder> onUnsubscribe;

        public DelegatableOptimizedNaiveResultSubscription(out IResultSubscription<R> resultSubscription,
                                                           Action onChanged, Action<DelegatableOptimizedNaiveResultSubscription<R>, NestedSubscriptionHolder> onSubscribe,
                                                           Func<R> onGetResult, Action<DelegatableOptimizedNaiveResultSubscription<R>, NestedSubscriptionHolder> onUnsubscribe)
            : base(out resultSubscription, onChanged) =>
            (this.onSubscribe, this.onGetResult, this.onUnsubscribe) = (onSubscribe, onGetResult, onUnsubscribe);

        protected override void OnSubscribe(NestedSubscriptionHolder nestedSubscriptionHolder) => onSubscribe?.Invoke(this, nestedSubscriptionHolder);

        protected override R OnGetResult() => onGetResult();

        protected override void OnUnsubscribe(NestedSubscriptionHolder nestedSubscriptionHolder) => onUnsubscribe?.Invoke(this, nestedSubscriptionHolder);
    }

    /// <summary>
    /// Counts outstanding locks. onLocked fires when the count goes from 0 to 1, and onUnlocked
    /// fires when it goes back to 0. Each Lock call issues its own ILock, which releases one count
    /// when freed.
    /// </summary>
    public class LockHelper
    {
        public interface ILock
        {
            void Free();
            bool IsUsed();
        }

        public interface IContextualLock<TLockKey, TLockContext> : ILock
        {
            TLockContext Context { get; }

            bool TryRelockByContext(TLockContext newContext, Func<TLockKey> keyBuilder = null);
        }

        /// <summary>
        /// The used flag turns true once Free has run. Any later Free calls do nothing, so each
        /// instance lowers the counter at most once.
        /// </summary>
        private class LockInstance : ILock
        {
            private readonly LockHelper helper;

            private bool used;

            public LockInstance(LockHelper helper) => this.helper = helper;

            bool ILock.IsUsed() => used;
            void ILock.Free()
            {
                if (used)
                    return;
                used = true;

                helper.Unlock();
            }

            /// <summary>
            /// A lock that is dropped without being freed is released when it is collected. The
            /// release runs on the main thread, so the counter still goes back down.
            /// </summary>
            ~LockInstance()
            {
                if (used)
                    return;

                Common.Extensions.ApplicationExtensions.InvokeOnMainThreadDeadlockFree(() => ((ILock)this).Free());
            }
        }
        
        private readonly Action onLocked;
        private readonly Action onUnlocked;
        private int locksCounter;

        /// <summary>
        /// The number of locks issued and not yet freed, always the same value that IsLocked
        /// compares with 0.
        /// </summary>
        public int LocksCount => locksCounter;

        public LockHelper(Action onLocked, Action onUnlocked)
        {
            this.onLocked = onLocked;
            this.onUnlocked = onUnlocked;
        }

        public bool IsLocked() => locksCounter > 0;

        /// <summary>
        /// The ref slot must be null or hold a freed lock, or this throws. The check stops a caller
        /// from overwriting a lock that it still has to free. From a count of 0: Lock gives 1 and
        /// fires onLocked, a second Lock gives 2, then freeing both gives 1 and then 0, which fires
        /// onUnlocked.
        /// </summary>
        public void Lock(ref ILock lockInstance)
        {
            if (lockInstance != null && !lockInstance.IsUsed())
                throw new Exception("Can not reuse unused lock");

            locksCounter++;
            lockInstance = new LockInstance(this);
            
            if (locksCounter == 1)
                onLocked?.Invoke();
        }

        /// <summary>
        /// Called only from LockInstance.Free. That method's used flag stops this from running
        /// twice for the same lock.
        /// </summary>
        private void Unlock()
        {
            locksCounter--;
            
            if (locksCounter == 0)
                onUnlocked?.Invoke();
        }
    }
}
