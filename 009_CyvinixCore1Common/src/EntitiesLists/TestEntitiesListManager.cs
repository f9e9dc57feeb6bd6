/*
 * Keeps one in-memory list of test entities and exposes it to a list view through a provider and a
 * per-row component. The manager owns the list and gives every new entity a fresh number from a
 * shared counter. After each edit it raises Changed, unless TransactionLock reports that it is
 * locked. Replacement operations give the new entity the old entity's id as its smooth or
 * immediate predecessor, and Entity.IsAfterOf reports that link back to callers. The provider
 * hands out the manager's live list and Changed; each component receives one entity through
 * ProvideEntity, shows its numbers on linked acceptors and routes button clicks back into the
 * manager's mutators.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.EntitiesLists
{
    /// <summary>
    /// Singleton with a private constructor, so Instance is the only way to reach the list; both
    /// nested classes also reach it through Instance.
    /// </summary>
    public class TestEntitiesListManager
    {

        /// <summary>
        /// Lazy&lt;T&gt; with its default thread-safety mode runs the factory once, on the first
        /// read of Instance; that is when the four seed entities are created.
        /// </summary>
        private static readonly Lazy<TestEntitiesListManager> LazyInstance =
            new Lazy<TestEntitiesListManager>(() => new TestEntitiesListManager());

        public static TestEntitiesListManager Instance => LazyInstance.Value;

        /// <summary>
        /// Apart from its Content and Phase counters, a list item is not edited in place: the
        /// manager replaces it with a new entity that records the old id as its predecessor.
        /// </summary>
        public class Entity : IListEntity
        {
            public int Content;
            public int Phase;
            public int Phases;

            /// <summary>
            /// Id of the entity this one replaced smoothly, or null. Every constructor call in the
            /// manager sets at most one of these two predecessor ids.
            /// </summary>
            private readonly string smoothPreviousEntityId;
            private readonly string immediatePreviousEntityId;

            public Entity(int content, int phase, int phases, string entityId, string smoothPreviousEntityId, string immediatePreviousEntityId)
            {
                Content = content;
                Phase = phase;
                Phases = phases;
                EntityId = entityId;
                this.smoothPreviousEntityId = smoothPreviousEntityId;
                this.immediatePreviousEntityId = immediatePreviousEntityId;
            }

            public string EntityId { get; }

            /// <summary>
            /// Compares the stored predecessor ids with the other entity's id; updatePreferred is
            /// not read. Smooth is checked first, so it wins if both ids match. Example: after
            /// IncEntityPhase replaces id 5 with id 6, which holds immediate predecessor 5, entity
            /// 6 asked about entity 5 returns InsteadImmediate, and about any other entity returns
            /// None.
            /// </summary>
            public IListEntity.AfterType IsAfterOf(IListEntity anotherEntity, bool updatePreferred)
            {
                // An entity of another type can never be a predecessor.
                if (!(anotherEntity is Entity another))
                {
                    return IListEntity.AfterType.None;
                }
                if (smoothPreviousEntityId != null && smoothPreviousEntityId == another.EntityId)
                {
                    return IListEntity.AfterType.InsteadSmooth;
                }
                if (immediatePreviousEntityId != null && immediatePreviousEntityId == another.EntityId)
                {
                    return IListEntity.AfterType.InsteadImmediate;
                }
                return IListEntity.AfterType.None;
            }
        }

        /// <summary>
        /// Raised after mutations and shared with TestEntitiesListProvider, so views that subscribe
        /// through the provider hear the manager's edits.
        /// </summary>
        public readonly SubscriptionHelper Changed;
        /// <summary>
        /// While IsLocked is true, the mutators still change the list but skip their own Notify;
        /// the callback passed to it at construction raises Changed.
        /// </summary>
        public readonly LockHelper TransactionLock;


        /// <summary>
        /// Order in this list is the display order; index 0 is first.
        /// </summary>
        private readonly List<Entity> entities = new List<Entity>();

        /// <summary>
        /// Counts every entity ever created. It is incremented before each creation, so ids start
        /// at "1" and are never reused, even after removals; the same number becomes the new
        /// entity's initial Content.
        /// </summary>
        private int globalCounter;
        private TestEntitiesListManager()
        {
            Changed = new BasicSubscriptionHelper(nameof(TestEntitiesListManager));

            // Must be assigned before the AddNewEntity calls below, because each of them reads
            // TransactionLock.IsLocked.
            TransactionLock = new LockHelper(null, () => Changed.Notify());

            // Preparing initial state
            AddNewEntity();
            // After these four calls the list holds ids "1" to "4", with Content 1 to 4 and Phases
            // 0.
            AddNewEntity();
            AddNewEntity();
            AddNewEntity();
        }

        /// <summary>
        /// Returns the live list, not a copy. A change made while a caller is still enumerating
        /// makes the List enumerator throw InvalidOperationException.
        /// </summary>
        public IEnumerable<Entity> EnumerateEntities()
        {
            return entities;
        }

        /// <summary>
        /// Edits Content in place, so the entity keeps its id and no predecessor is recorded. The
        /// entity is not looked up in the list, so a removed entity can still be changed and still
        /// triggers a notification.
        /// </summary>
        public void ChangeEntity(Entity entity, int delta)
        {
            entity.Content += delta;
            if (!TransactionLock.IsLocked())
            {
                Changed.Notify();
            }
        }

        public void AddNewEntity()
        {
            globalCounter++;
            entities.Add(new Entity(content: globalCounter, phase: 0, phases: 0, entityId: globalCounter.ToString(), smoothPreviousEntityId: null, immediatePreviousEntityId: null));
            if (!TransactionLock.IsLocked())
            {
                Changed.Notify();
            }
        }

        /// <summary>
        /// Same as AddNewEntity except that Phases is 3, which makes the entity eligible for
        /// IncEntityPhase.
        /// </summary>
        public void AddNewEntityWithPhase()
        {
            globalCounter++;
            entities.Add(new Entity(content: globalCounter, phase: 0, phases: 3, entityId: globalCounter.ToString(), smoothPreviousEntityId: null, immediatePreviousEntityId: null));
            if (!TransactionLock.IsLocked())
            {
                Changed.Notify();
            }
        }

        /// <summary>
        /// Advances a phase by replacing the entity in the same slot instead of editing Phase.
        /// Trace with Phases 3: id 7 at phase 0 becomes a new id at phase 1 with immediate
        /// predecessor 7, and phase 1 becomes phase 2 the same way. At phase 2, which equals Phases
        /// minus 1, the entity is replaced by a plain entity with Phases 0 and a smooth
        /// predecessor, which ends the cycle.
        /// </summary>
        public void IncEntityPhase(Entity entity)
        {
            // Plain entities have no phases to advance.
            if (entity.Phases == 0)
            {
                return;
            }

            // The index is taken before removal, so Insert at k puts the replacement back in the
            // same slot.
            var k = entities.IndexOf(entity);
            if (k < 0)
            {
                return;
            }

            if (entity.Phase == entity.Phases - 1)
            {
                // Raises Phase on the outgoing object only; the new entity below starts at phase 0
                // and does not carry this value.
                entity.Phase++;
                entities.Remove(entity);
                globalCounter++;
                entities.Insert(k, new Entity(content: globalCounter, phase: 0, phases: 0, entityId: globalCounter.ToString(), smoothPreviousEntityId: entity.EntityId, null));
                Changed.Notify();
                return;
            }

            entities.Remove(entity);
            globalCounter++;
            // Phases is copied over and Phase goes up by one; the old id is kept as the immediate
            // predecessor.
            entities.Insert(k, new Entity(content: globalCounter, phase: entity.Phase + 1, phases: entity.Phases, entityId: globalCounter.ToString(), smoothPreviousEntityId: null, immediatePreviousEntityId: entity.EntityId));
            if (!TransactionLock.IsLocked())
            {
                Changed.Notify();
            }
        }

        /// <summary>
        /// Inserting at the entity's own index pushes it down one place, so the new entity appears
        /// directly before it. Example: in [1,2,3] with the counter at 3, adding before 2 gives
        /// [1,4,2,3].
        /// </summary>
        public void AddNewEntityBefore(Entity entity)
        {
            var k = entities.IndexOf(entity);
            if (k < 0)
            {
                return;
            }
            globalCounter++;
            entities.Insert(k, new Entity(content: globalCounter, phase: 0, phases: 0, entityId: globalCounter.ToString(), smoothPreviousEntityId: null, immediatePreviousEntityId: null));
            if (!TransactionLock.IsLocked())
            {
                Changed.Notify();
            }
        }

        public void AddNewEntityAfter(Entity entity)
        {
            var k = entities.IndexOf(entity);
            if (k < 0)
            {
                return;
            }

            // When the entity is last, k becomes Count, and List.Insert at Count appends, so no
            // extra bounds check is needed.
            k++;
            globalCounter++;
            entities.Insert(k, new Entity(content: globalCounter, phase: 0, phases: 0, entityId: globalCounter.ToString(), smoothPreviousEntityId: null, immediatePreviousEntityId: null));
            if (!TransactionLock.IsLocked())
            {
                Changed.Notify();
            }
        }

        /// <summary>
        /// Replaces the entity in its slot with a fresh one whose smooth predecessor is the old id,
        /// so IsAfterOf on the new entity reports InsteadSmooth for the old one.
        /// </summary>
        public void AddNewEntityInstead(Entity entity)
        {
            var k = entities.IndexOf(entity);
            if (k < 0)
            {
                return;
            }
            entities.RemoveAt(k);
            globalCounter++;
            entities.Insert(k, new Entity(content: globalCounter, phase: 0, phases: 0, entityId: globalCounter.ToString(), smoothPreviousEntityId: entity.EntityId, null));
            if (!TransactionLock.IsLocked())
            {
                Changed.Notify();
            }
        }

        /// <summary>
        /// Replaces one entity with two adjacent new ones that both name the old id as smooth
        /// predecessor. Example: replacing id 3 at index 1 while the counter is 9 puts id 10 at
        /// index 1 and id 11 at index 2.
        /// </summary>
        public void AddTwoEntityInstead(Entity entity)
        {
            var k = entities.IndexOf(entity);
            if (k < 0)
            {
                return;
            }

            entities.RemoveAt(k);

            globalCounter++;
            entities.Insert(k, new Entity(content: globalCounter, phase: 0, phases: 0, entityId: globalCounter.ToString(), smoothPreviousEntityId: entity.EntityId, null));

            globalCounter++;
            // Using k + 1 keeps the second entity after the first; inserting both at k would
            // reverse their order.
            entities.Insert(k + 1, new Entity(content: globalCounter, phase: 0, phases: 0, entityId: globalCounter.ToString(), smoothPreviousEntityId: entity.EntityId, null));

            if (!TransactionLock.IsLocked())
            {
                Changed.Notify();
            }
        }

        /// <summary>
        /// Notifies only when the entity was actually in the list, so a second removal of the same
        /// entity does nothing.
        /// </summary>
        public void RemoveEntity(Entity entity)
        {
            if (entities.Remove(entity))
            {
                if (!TransactionLock.IsLocked())
                {
                    Changed.Notify();
                }
            }
        }



        /// <summary>
        /// Moves the same entity object, which keeps its id, by offset places, and clamps the
        /// target into range instead of failing.
        /// </summary>
        public void MoveEntity(Entity entity, int offset)
        {
            var k = entities.IndexOf(entity);
            if (k < 0)
            {
                return;
            }

            // Removing first makes Count one smaller, so newK is measured against the list without
            // the entity.
            entities.Remove(entity);

            var newK = k + offset;

            if (newK < 0)
            {
                newK = 0;
            }

            // Count itself is a valid target and puts the entity last. Example: in a list of 4
            // with the entity at index 2, offset 3 gives newK 5; Count is 3 after removal, so newK
            // becomes 3 and the entity ends up last. At index 1 with offset -3, newK is -2 and is
            // clamped to 0.
            if (newK > entities.Count)
            {
                newK = entities.Count;
            }

            entities.Insert(newK, entity);

            if (!TransactionLock.IsLocked())
            {
                Changed.Notify();
            }
        }

        /// <summary>
        /// Holds no state of its own and forwards to the singleton, so every provider instance sees
        /// the same list and the same Changed.
        /// </summary>
        public class TestEntitiesListProvider : IEntitiesListProvider
        {
            public SubscriptionHelper Changed => Instance.Changed;
            public IEnumerable<IListEntity> EnumerateEntities()
            {
                return Instance.entities;
            }
        }

        /// <summary>
        /// Per-row component: it remembers the entity most recently provided, copies its numbers to
        /// linked INumberAcceptor instances and turns Clicked events from linked widgets into
        /// manager calls on that entity.
        /// </summary>
        [TangerineRegisterComponent]
        [TangerineMenuPath("Entities List/")]
        public class TestListEntityComponent : CitronComponent<TestListEntityComponent>, IListEntityComponent
        {
            /// <summary>
            /// Null until ProvideEntity receives an Entity; the click handlers pass whatever is
            /// stored here.
            /// </summary>
            private Entity entity;
            /// <summary>
            /// Static, so one held lock is shared by every component instance: locking from one row
            /// and unlocking from another releases the same lock.
            /// </summary>
            private static LockHelper.ILock transLock = null;

            /// <summary>
            /// Each reference property is the serialized form of a helper field. The setter hands
            /// the loaded value to the existing readonly helper through SyncSetWith, so the helper
            /// configured in CtorPartial is kept rather than replaced.
            /// </summary>
            [YuzuMember]
            [Obsolete("Yuzu Only")]
            public LimeReferenceHelper<INumberAcceptor> ContentReference
            {
                get => contentReferenceHelper;
                set => contentReferenceHelper.SyncSetWith(value);
            }

            [YuzuMember]
            [Obsolete("Yuzu Only")]
            public LimeReferenceHelper<INumberAcceptor> PhaseReference
            {
                get => phaseReferenceHelper;
                set => phaseReferenceHelper.SyncSetWith(value);
            }

            [YuzuMember]
            [Obsolete("Yuzu Only")]
            public LimeReferenceHelper<INumberAcceptor> PhasesReference
            {
                get => phasesReferenceHelper;
                set => phasesReferenceHelper.SyncSetWith(value);
            }

            [YuzuMember]
            [Obsolete("Yuzu Only")]
            public LimeReferenceHelper<Widget> IncContentReference
            {
                get => incContentReferenceHelper;
                set => incContentReferenceHelper.SyncSetWith(value);
            }

            [YuzuMember]
            [Obsolete("Yuzu Only")]
            public LimeReferenceHelper<Widget> DecContentReference
            {
                get => decContentReferenceHelper;
                set => decContentReferenceHelper.SyncSetWith(value);
            }

            [YuzuMember]
            [Obsolete("Yuzu Only")]
            public LimeReferenceHelper<Widget> IncPhaseReference
            {
                get => incPhaseReferenceHelper;
                set => incPhaseReferenceHelper.SyncSetWith(value);
            }

            [YuzuMember]
            [Obsolete("Yuzu Only")]
            public LimeReferenceHelper<Widget> AddAfterReference
            {
                get => addAfterReferenceHelper;
                set => addAfterReferenceHelper.SyncSetWith(value);
            }

            [YuzuMember]
            [Obsolete("Yuzu Only")]
            public LimeReferenceHelper<Widget> AddBeforeReference
            {
                get => addBeforeReferenceHelper;
                set => addBeforeReferenceHelper.SyncSetWith(value);
            }

            [YuzuMember]
            [Obsolete("Yuzu Only")]
            public LimeReferenceHelper<Widget> AddInsteadReference
            {
                get => addInsteadReferenceHelper;
                set => addInsteadReferenceHelper.SyncSetWith(value);
            }

            [YuzuMember]
            [Obsolete("Yuzu Only")]
            public LimeReferenceHelper<Widget> AddInstead2Reference
            {
                get => addInstead2ReferenceHelper;
                set => addInstead2ReferenceHelper.SyncSetWith(value);
            }

            [YuzuMember]
            [Obsolete("Yuzu Only")]
            public LimeReferenceHelper<Widget> RemoveReference
            {
                get => removeReferenceHelper;
                set => removeReferenceHelper.SyncSetWith(value);
            }

            [YuzuMember]
            [Obsolete("Yuzu Only")]
            public LimeReferenceHelper<Widget> MoveNextReference
            {
                get => moveNextReferenceHelper;
                set => moveNextReferenceHelper.SyncSetWith(value);
            }

            [YuzuMember]
            [Obsolete("Yuzu Only")]
            public LimeReferenceHelper<Widget> MoveNext2Reference
            {
                get => moveNext2ReferenceHelper;
                set => moveNext2ReferenceHelper.SyncSetWith(value);
            }

            [YuzuMember]
            [Obsolete("Yuzu Only")]
            public LimeReferenceHelper<Widget> MoveNext3Reference
            {
                get => moveNext3ReferenceHelper;
                set => moveNext3ReferenceHelper.SyncSetWith(value);
            }

            [YuzuMember]
            [Obsolete("Yuzu Only")]
            public LimeReferenceHelper<Widget> MoveBeforeReference
            {
                get => moveBeforeReferenceHelper;
                set => moveBeforeReferenceHelper.SyncSetWith(value);
            }

            [YuzuMember]
            [Obsolete("Yuzu Only")]
            public LimeReferenceHelper<Widget> MoveBefore2Reference
            {
                get => moveBefore2ReferenceHelper;
                set => moveBefore2ReferenceHelper.SyncSetWith(value);
            }
            
            [YuzuMember]
            [Obsolete("Yuzu Only")]
            public LimeReferenceHelper<Widget> MoveBefore3Reference
            {
                get => moveBefore3ReferenceHelper;
                set => moveBefore3ReferenceHelper.SyncSetWith(value);
            }

            [YuzuMember]
            [Obsolete("Yuzu Only")]
            public LimeReferenceHelper<Widget> LockTransReference
            {
                get => lockTransReferenceHelper;
                set => lockTransReferenceHelper.SyncSetWith(value);
            }

            [YuzuMember]
            [Obsolete("Yuzu Only")]
            public LimeReferenceHelper<Widget> UnlockTransReference
            {
                get => unlockTransReferenceHelper;
                set => unlockTransReferenceHelper.SyncSetWith(value);
            }

            [YuzuMember]
            [Obsolete("Yuzu Only")]
            public LimeReferenceHelper<Widget> AddPhasedReference
            {
                get => addPhasedReferenceHelper;
                set => addPhasedReferenceHelper.SyncSetWith(value);
            }

            /// <summary>
            /// Helpers for the three number displays; in CtorPartial each gets FillState as its
            /// third Resetup callback.
            /// </summary>
            private readonly LimeReferenceHelper<INumberAcceptor> contentReferenceHelper;
            private readonly LimeReferenceHelper<INumberAcceptor> phaseReferenceHelper;
            private readonly LimeReferenceHelper<INumberAcceptor> phasesReferenceHelper;
            /// <summary>
            /// Helpers for button widgets; CtorPartial binds each one's Clicked event to a single
            /// action.
            /// </summary>
            private readonly LimeReferenceHelper<Widget> lockTransReferenceHelper;
            private readonly LimeReferenceHelper<Widget> unlockTransReferenceHelper;
            private readonly LimeReferenceHelper<Widget> addPhasedReferenceHelper;
            private readonly LimeReferenceHelper<Widget> incContentReferenceHelper;
            private readonly LimeReferenceHelper<Widget> decContentReferenceHelper;
            private readonly LimeReferenceHelper<Widget> incPhaseReferenceHelper;
            private readonly LimeReferenceHelper<Widget> addAfterReferenceHelper;
            private readonly LimeReferenceHelper<Widget> addBeforeReferenceHelper;
            private readonly LimeReferenceHelper<Widget> addInsteadReferenceHelper;
            private readonly LimeReferenceHelper<Widget> addInstead2ReferenceHelper;
            private readonly LimeReferenceHelper<Widget> removeReferenceHelper;
            private readonly LimeReferenceHelper<Widget> moveNextReferenceHelper;
            private readonly LimeReferenceHelper<Widget> moveNext2ReferenceHelper;
            private readonly LimeReferenceHelper<Widget> moveNext3ReferenceHelper;
            private readonly LimeReferenceHelper<Widget> moveBeforeReferenceHelper;
            private readonly LimeReferenceHelper<Widget> moveBefore2ReferenceHelper;
            private readonly LimeReferenceHelper<Widget> moveBefore3ReferenceHelper;

            /// <summary>
            /// Only the entity is used; animated, action and anotherEntity are ignored. An argument
            /// that is not an Entity leaves the previously provided entity in place.
            /// </summary>
            void IListEntityComponent.ProvideEntity(
                IListEntity entity,
                bool animated,
                IListEntityComponent.EntityAction action,
                IListEntity anotherEntity)
            {
                if (!(entity is Entity nativeEntity))
                {
                    return;
                }

                this.entity = nativeEntity;

                FillState();
            }

            /// <summary>
            /// Writes Content, Phase and Phases to every acceptor referenced by the matching
            /// helper, and does nothing before an entity has been provided.
            /// </summary>
            private void FillState()
            {
                if (entity == null)
                {
                    return;
                }

                foreach (var acceptor in contentReferenceHelper.EnumerateReferencedInstances())
                {
                    acceptor.Number = entity.Content;
                }

                foreach (var acceptor in phaseReferenceHelper.EnumerateReferencedInstances())
                {
                    acceptor.Number = entity.Phase;
                }

                foreach (var acceptor in phasesReferenceHelper.EnumerateReferencedInstances())
                {
                    acceptor.Number = entity.Phases;
                }
            }

            private void UnlockTrans()
            {
                // Free is called only when a lock is held; clearing the field lets LockTrans take
                // a new one later.
                transLock?.Free();
                transLock = null;
            }

            private void LockTrans()
            {
                // A second lock click while the lock is already held does not take another lock.
                if (transLock != null)
                {
                    return;
                }

                // transLock is passed by ref, so Lock can assign the shared static field directly.
                Instance.TransactionLock.Lock(ref transLock);
            }
            /// <summary>
            /// The move handlers shift by fixed offsets of 1 to 3. MoveEntity clamps the target, so
            /// near either end of the list the entity moves only as far as the list allows.
            /// </summary>
            private void MoveBefore3()
            {
                Instance.MoveEntity(entity, -3);
            }

            private void MoveBefore2()
            {
                Instance.MoveEntity(entity, -2);
            }

            private void MoveBefore()
            {
                Instance.MoveEntity(entity, -1);
            }

            private void MoveNext3()
            {
                Instance.MoveEntity(entity, 3);
            }

            private void MoveNext2()
            {
                Instance.MoveEntity(entity, 2);
            }

            private void MoveNext()
            {
                Instance.MoveEntity(entity, 1);
            }
            /// <summary>
            /// After removal this component still holds the removed entity; a second click finds
            /// nothing and does nothing.
            /// </summary>
            private void Remove()
            {
                Instance.RemoveEntity(entity);
            }

            private void AddInstead()
            {
                Instance.AddNewEntityInstead(entity);
            }

            private void AddInstead2()
            {
                Instance.AddTwoEntityInstead(entity);
            }

            private void AddBefore()
            {
                Instance.AddNewEntityBefore(entity);
            }

            private void AddAfter()
            {
                Instance.AddNewEntityAfter(entity);
            }

            /// <summary>
            /// Does nothing for entities with Phases 0, and after the step the list holds a new
            /// entity object in this slot.
            /// </summary>
            private void IncPhaseEntity()
            {
                Instance.IncEntityPhase(entity);
            }

            /// <summary>
            /// Content changes by 100 in either direction, and the entity keeps its id.
            /// </summary>
            private void IncChangeEntity()
            {
                Instance.ChangeEntity(entity, 100);
            }

            private void DecChangeEntity()
            {
                Instance.ChangeEntity(entity, -100);
            }

            /// <summary>
            /// Every helper must exist before CtorPartial runs, because CtorPartial calls Resetup
            /// on each one.
            /// </summary>
            public TestListEntityComponent()
            {
                contentReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(this, "content");
                phaseReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(this, "phase");
                phasesReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(this, "phases");
                lockTransReferenceHelper = new LimeReferenceHelper<Widget>(this, "lockTrans");
                unlockTransReferenceHelper = new LimeReferenceHelper<Widget>(this, "unlockTrans");
                addPhasedReferenceHelper = new LimeReferenceHelper<Widget>(this, "addPhased");  
                incContentReferenceHelper = new LimeReferenceHelper<Widget>(this, "incContent");
                decContentReferenceHelper = new LimeReferenceHelper<Widget>(this, "decContent");
                incPhaseReferenceHelper = new LimeReferenceHelper<Widget>(this, "incPhase");
                addAfterReferenceHelper = new LimeReferenceHelper<Widget>(this, "addAfter");
                addBeforeReferenceHelper = new LimeReferenceHelper<Widget>(this, "addBefore");
                addInsteadReferenceHelper = new LimeReferenceHelper<Widget>(this, "addInstead");
                addInstead2ReferenceHelper = new LimeReferenceHelper<Widget>(this, "addInstead2");
                removeReferenceHelper = new LimeReferenceHelper<Widget>(this, "remove");
                moveNextReferenceHelper = new LimeReferenceHelper<Widget>(this, "moveNext");
                moveNext2ReferenceHelper = new LimeReferenceHelper<Widget>(this, "moveNext2");
                moveNext3ReferenceHelper = new LimeReferenceHelper<Widget>(this, "moveNext3");
                moveBeforeReferenceHelper = new LimeReferenceHelper<Widget>(this, "moveBefore");
                moveBefore2ReferenceHelper = new LimeReferenceHelper<Widget>(this, "moveBefore2");
                moveBefore3ReferenceHelper = new LimeReferenceHelper<Widget>(this, "moveBefore3");

                CtorPartial();
            }

            /// <summary>
            /// Number helpers get no attach or detach action and FillState as the third callback.
            /// Widget helpers get a Clicked subscribe and unsubscribe pair and no third callback.
            /// Each pair uses the same method group, and delegates built from the same method and
            /// target compare equal, so -= removes exactly what += added.
            /// </summary>
            private void CtorPartial()
            {
                contentReferenceHelper.Resetup(null, null, FillState);
                phaseReferenceHelper.Resetup(null, null, FillState);
                phasesReferenceHelper.Resetup(null, null, FillState);

                // Lock and unlock act on the shared static lock, so the buttons of any row control
                // notifications for the whole list.
                lockTransReferenceHelper.Resetup(
                    w => w.Clicked += LockTrans,
                    w => w.Clicked -= LockTrans, 
                    null);
                
                unlockTransReferenceHelper.Resetup(
                    w => w.Clicked += UnlockTrans,
                    w => w.Clicked -= UnlockTrans, 
                    null);

                // Bound to the singleton method directly rather than to this row's entity, so it
                // appends a phased entity at the end of the list whichever row is clicked.
                addPhasedReferenceHelper.Resetup(
                    w => w.Clicked += Instance.AddNewEntityWithPhase,
                    w => w.Clicked -= Instance.AddNewEntityWithPhase,
                    null);

                incContentReferenceHelper.Resetup(
                    w => w.Clicked += IncChangeEntity,
                    w => w.Clicked -= IncChangeEntity, 
                    null);
                decContentReferenceHelper.Resetup(
                    w => w.Clicked += DecChangeEntity,
                    w => w.Clicked -= DecChangeEntity,
                    null);
                incPhaseReferenceHelper.Resetup(
                    w => w.Clicked += IncPhaseEntity,
                    w => w.Clicked -= IncPhaseEntity,
                    null);
                addAfterReferenceHelper.Resetup(
                    w => w.Clicked += AddAfter,
                    w => w.Clicked -= AddAfter,
                    null);
                addBeforeReferenceHelper.Resetup(
                    w => w.Clicked += AddBefore,
                    w => w.Clicked -= AddBefore,
                    null);
                addInsteadReferenceHelper.Resetup(
                    w => w.Clicked += AddInstead,
                    w => w.Clicked -= AddInstead,
                    null);
                addInstead2ReferenceHelper.Resetup(
                    w => w.Clicked += AddInstead2,
                    w => w.Clicked -= AddInstead2,
                    null);
                removeReferenceHelper.Resetup(
                    w => w.Clicked += Remove,
                    w => w.Clicked -= Remove,
                    null);
                moveNextReferenceHelper.Resetup(
                    w => w.Clicked += MoveNext,
                    w => w.Clicked -= MoveNext,
                    null);
                moveNext2ReferenceHelper.Resetup(
                    w => w.Clicked += MoveNext2,
                    w => w.Clicked -= MoveNext2,
                    null);
                moveNext3ReferenceHelper.Resetup(
                    w => w.Clicked += MoveNext3,
                    w => w.Clicked -= MoveNext3,
                    null);
                moveBeforeReferenceHelper.Resetup(
                    w => w.Clicked += MoveBefore,
                    w => w.Clicked -= MoveBefore,
                    null);
                moveBefore2ReferenceHelper.Resetup(
                    w => w.Clicked += MoveBefore2,
                    w => w.Clicked -= MoveBefore2,
                    null);
                moveBefore3ReferenceHelper.Resetup(
                    w => w.Clicked += MoveBefore3,
                    w => w.Clicked -= MoveBefore3,
                    null);
            }

        }
    }
}
