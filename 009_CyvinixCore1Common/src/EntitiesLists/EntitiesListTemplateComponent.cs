/*
 * Keeps the owner node's children in step with an ordered list of entities, cloning a saved
 * template node for each shown entity and telling each copy whether it appears, updates, moves or
 * is removed so it can animate itself. A FillStateHelper drives the cycle: OnStartFillState
 * captures the template and clears the owner when the owner changes, FillStateInner reconciles the
 * children with the current provider on each fill, and OnCleanFillState drops the provider
 * subscription. A provider change, a count-reference change, OnEntityStateChanged or the
 * runtime-provider setter each ask the helper for a new fill. The component is also a provider
 * itself and passes through the list it is showing. IsListEntitiesEquals decides which existing
 * child already shows a given entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lime;
using Yuzu;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
#pragma warning disable 618

// ReSharper disable InconsistentNaming
namespace Cyvinix.Core1.Common.EntitiesLists
{
    [TangerineRegisterComponent]
    [TangerineMenuPath("Entities List/")]
    [TangerineTooltip(
        "Компонент, который заполняет полученный от EntitiesProvider список сущностей,\n" +
        "беря указанный/вложенный виджет шаблон и копируя его внутри себя, исходя из порядка сущностей.\n" +
        "При этом любые изменения на глазах игрока будут происходить плавно и с анимациями,\n" +
        "включая изменения порядка. Обычно используется, когда список должен меняется на глазах игрока,\n" +
        "но при этом каждый элемент анимируется сам в себе без сложной координации с другими.\n" +
        "Для работы анимация, на шаблоне должен висеть AnimListEntityComponent или его альтернатива.\n" +
        "А для заполнения данным, на шаблоне должна висеть реализация IListEntityComponent,\n" +
        "зависящая от выбранного EntitiesProvider.\n\n" +
        
        "A component that fills the list of entities received from the EntitiesProvider,\n" +
        "taking the specified / nested template widget and copying it inside itself,\n" +
        "based on the order of the entities. At the same time, any changes before\n" +
        "the player's eyes will occur smoothly and with animations, including order changes.\n" +
        "Typically used when the list needs to change in front of the player, but each element\n" +
        "animates in itself without complex coordination with others. For the animation to work,\n" +
        "the AnimListEntityComponent or its alternative must hang on the template.\n" +
        "And to fill with data, the implementation of IListEntityComponent must hang on the template,\n" +
        "depending on the selected EntitiesProvider."
    )]
    public class EntitiesListTemplateComponent :
        CitronComponent<EntitiesListTemplateComponent>, IEntitiesListComponent, IEntitiesListProvider, IObjectAcceptor<IEntitiesListProvider>, IPropertyLocker
    {
        // Template node that is cloned for every new row. It is serialized, and OnStartFillState
        // replaces it only when it finds a child template or a scene at TemplateScenePath.
        [YuzuMember, YuzuCopyable]
        public Node SavedTemplate { get; set; }

        // Weak reference to the owner for which the template was last captured. OnStartFillState
        // compares it with Owner, so template capture and clearing of children happen once per
        // owner rather than on every start.
        private WeakReference<Node> savedTemplateForOwner;

        // Drives the fill cycle. It is built in CtorPartial with FillStateInner, OnStartFillState
        // and OnCleanFillState as its callbacks.
        private FillStateHelper<FillStateHelperPredefinedEnums.HierarchyIndependentComponent> fillStateHelper;

        // Subscription to subscribedProvider's Changed. Both fields are reset together, so a swap
        // of provider removes the listener from the old one.
        private ISubscription entitiesSubscription;
        private IEntitiesListProvider subscribedProvider;

        // Provider given at run time through ProvideRuntimeListProvider or the IObjectAcceptor
        // setter. While it is set, it takes precedence over EntitiesProvider.
        private IEntitiesListProvider runtimeProvider;

        // Raised at the start of each FillStateInner, so consumers that read this component as an
        // IEntitiesListProvider can re-read the passed-through list.
        private SubscriptionHelper listProviderChanged;

        IEntitiesListProvider IObjectAcceptor<IEntitiesListProvider>.Value
        {
            // Assigning through the acceptor interface is the same as calling
            // ProvideRuntimeListProvider: it replaces the runtime provider and requests a refill.
            set => ((IEntitiesListComponent) this).ProvideRuntimeListProvider(value);
        }

        SubscriptionHelper IEntitiesListProvider.Changed => listProviderChanged;

        // Starts filling while the owner is in game and stops it otherwise, under the
        // OnOwnerChanged reason. OnBuilt starts the same helper under its own reason.
        protected override void OnInGameOwnerChanged()
        {
            base.OnInGameOwnerChanged();

            var owner = Owner;
            if (owner != null && owner.IsInGame())
            {
                fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnOwnerChanged);
            }
            else
            {
                fillStateHelper.Stop(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnOwnerChanged);
            }
        }

        protected override void OnBuilt()
        {
            base.OnBuilt();
            
            fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnBuilt);
        }

        // ReSharper disable once UnusedMember.Global
        internal void OnEntityStateChanged()
        {
            // Reports a model change to the fill helper instead of filling directly.
            fillStateHelper.ModelChanged();
        }

        private void OnStartFillState()
        {
            Node savedOwner = null;
            savedTemplateForOwner?.TryGetTarget(out savedOwner);
            // True on the first start, and again whenever the component sits on a different owner
            // or the old owner has been collected.
            if (savedOwner != Owner)
            {
                Node template;
                // Without a scene path, the template is the first child that is, or carries, an
                // IListEntityTemplateComponent. It is unlinked so it is not treated as a row. If
                // no such child exists, the previous SavedTemplate is kept.
                if (string.IsNullOrEmpty(TemplateScenePath))
                {
                    template = Owner.Nodes.FirstOrDefault(node =>
                        node is IListEntityTemplateComponent ||
                        node.Components.OfType<IListEntityTemplateComponent>().Any()
                    );

                    if (template != null)
                    {
                        template.Unlink();
                        SavedTemplate = template;
                    }
                }
                else
                {
                    // With a scene path, the scene is loaded instead. A null result leaves
                    // SavedTemplate unchanged.
                    template = TemplateScenePath.LoadOrDefault<Node>();
                    if (template != null)
                    {
                        SavedTemplate = template;
                    }
                }

                // The owner is remembered and all its remaining children are then cleared, so
                // every row is later built from the template by FillStateInner.
                savedTemplateForOwner = new WeakReference<Node>(Owner);
                // ReSharper disable once PossibleNullReferenceException
                Owner.Nodes.Clear();
            }
        }
        
        // Forgets the subscribed provider and unsubscribes, so the next fill subscribes again even
        // if the provider is the same one.
        private void OnCleanFillState()
        {
            subscribedProvider = null;

            entitiesSubscription?.Unsubscribe();
            entitiesSubscription = null;
        }

        // Reconciles the owner's children with the provider's entities in three passes. First it
        // removes rows whose entity is gone. Then it drops entities that report being after
        // another remaining entity. Finally it walks the remaining entities in order, adding,
        // updating or moving rows. The animated flag is passed through to each row.
        private void FillStateInner(bool animated)
        {
            // Notified before the rebuild, even when the provider turns out to be null.
            listProviderChanged.Notify();

            // A runtime provider wins over the serialized EntitiesProvider; either may be null.
            var listProvider = runtimeProvider ?? EntitiesProvider;

            // Resubscribes only when the provider differs from the one already subscribed. With a
            // null provider, null is recorded and nothing is subscribed. A Changed from the
            // provider calls ModelChangedForSubscription, which leads to a later refill.
            if (subscribedProvider != listProvider)
            {
                subscribedProvider = null;
                
                entitiesSubscription?.Unsubscribe();
                entitiesSubscription = null;

                subscribedProvider = listProvider;
                listProvider?.Changed.Subscribe(ref entitiesSubscription, null, () => fillStateHelper.ModelChangedForSubscription());
            }

            // With no provider or no template, count acceptors get -1 and every child is told to
            // Remove with no entity. The nodes themselves are not unlinked here.
            if (listProvider == null || SavedTemplate == null)
            {
                foreach (var numberAcceptor in CountReference.EnumerateReferencedInstances())
                {
                    numberAcceptor.Number = -1;
                }
                
                foreach (var node in Owner.Nodes)
                {
                    foreach (var entityComponent in node.Components.OfType<IListEntityComponent>())
                    {
                        entityComponent.ProvideEntity(
                            null, 
                            animated,
                            IListEntityComponent.EntityAction.Remove,
                            null
                        );
                    }
                    (node as IListEntityComponent)?.ProvideEntity(
                        null,
                        animated,
                        IListEntityComponent.EntityAction.Remove,
                        null
                    );
                }
                return;
            }

            var counter = 0;
            // Builds a record per child: its node, its template component, and its position among
            // live rows. Children in a placeholder-like state get -1 and are filtered out, but
            // they stay in Owner.Nodes. Example: children A, B (placeholder), C become A:0 and
            // C:1. Every child needs an IListEntityTemplateComponent, otherwise First throws.
            var calcNodes = Owner.Nodes.Select((node, nodeIndex) =>
            {
                var calcNode = new
                {
                    Node = node,
                    TemplateComponent = node as IListEntityTemplateComponent ?? node.Components.OfType<IListEntityTemplateComponent>().First(),
                    CurrentEntityIndex = -1
                };
                if (!calcNode.TemplateComponent.IsInPlaceholderLikeState)
                {
                    calcNode = calcNode with {CurrentEntityIndex = counter};
                    counter++;
                }

                return calcNode;
            }).Where(calcNode => calcNode.CurrentEntityIndex >= 0).ToList();

            // Materialized once, because the passes below edit this list in place.
            var newEntities = listProvider.EnumerateEntities().ToList();

            // Acceptors receive the count as enumerated, before any entity is dropped by the
            // passes below.
            foreach (var numberAcceptor in CountReference.EnumerateReferencedInstances())
            {
                numberAcceptor.Number = newEntities.Count;
            }

            // первый ищем существующие и без мигательных состояний
            var i = 0;
            // First pass: each row whose current entity has no equal among the new entities is
            // removed. i is the row's position and serves as its index for id-less matching, so an
            // id-less entity only counts as the same if it sits at the same index.
            while (i < calcNodes.Count)
            {
                var calcNode = calcNodes[i];
                // есть ли в текущих элементах такой же элемент, как и в новых
                var isExists = newEntities.Where((entity, index) =>
                    entity.IsListEntitiesEquals(calcNode.TemplateComponent.CurrentEntity, index, i)
                ).Any();

                // мы не можем подобрать адекватные действия для удаления, если есть вставки вперёд
                // заранее поищем все появления строго после такой ноды, если такой ноды будут несколько,
                // то будем брать самый последний элемент. Также заранее узнаем, есть ли элементы до
                // этой ноды, которых раньше небыло (они станут InsteadSmooth/InsteadImmediate) 
                var removedCount = 0;
                // Used only for a removed row. hasSmoothOrImmediate stays null unless a following
                // entity reports InsteadSmooth (true) or InsteadImmediate (false). Because the
                // scan runs backwards, removedEntity ends at the lowest-index such entity.
                bool? hasSmoothOrImmediate = null;
                IListEntity removedEntity = null;
                
                // если нет значит юзера удалили нужно сделать анимацию удаления
                if (!isExists)
                {
                    // The scan runs backwards so that RemoveAt(j) does not shift entries still to
                    // be visited. A new entity that reports being after the vanished one, and that
                    // no row shows yet, is taken out of the list and counted in removedCount. It
                    // therefore never gets a row of its own.
                    for (var j = newEntities.Count - 1; j >= 0; j--)
                    {
                        var newEntity = newEntities[j];
                        if (calcNode.TemplateComponent.CurrentEntity != null)
                        {
                            var afterType = newEntity.IsAfterOf(calcNode.TemplateComponent.CurrentEntity, true);
                            if (afterType != IListEntity.AfterType.None)
                            {
                                if (!calcNodes.Where((innerNode, index) => 
                                    innerNode.TemplateComponent.CurrentEntity.IsListEntitiesEquals(newEntity, index, j)
                                ).Any())
                                {
                                    switch (afterType)
                                    {
                                        case IListEntity.AfterType.InsteadSmooth:
                                            hasSmoothOrImmediate = true;
                                            break;
                                        case IListEntity.AfterType.InsteadImmediate:
                                            hasSmoothOrImmediate = false;
                                            break;
                                    }

                                    removedCount++;
                                    removedEntity = newEntity;
                                    newEntities.RemoveAt(j);
                                }
                            }
                        }
                    }
                    
                    // по очереди удаляем все элементы сразу
                    foreach (var entityComponent in calcNode.Node.Components.OfType<IListEntityComponent>())
                    {
                        EvaluateRemoveActions(entityComponent);
                    }
                    EvaluateRemoveActions(calcNode.Node as IListEntityComponent);
                    
                    // After RemoveAt, i steps back and every later row's CurrentEntityIndex drops
                    // by one. This keeps positions equal to list indices and makes the i += 1
                    // below land on the next row. Example: removing row 1 of rows 0..3 turns the
                    // old rows 2 and 3 into rows 1 and 2.
                    calcNodes.RemoveAt(i);
                    i -= 1;
                    
                    // и пересчитываем index-оффсет после текущего
                    for (var id = i + 1; id < calcNodes.Count; id++)
                    {
                        var innerCalcNode = calcNodes[id];
                        innerCalcNode = innerCalcNode with {CurrentEntityIndex = innerCalcNode.CurrentEntityIndex - 1};
                        calcNodes[id] = innerCalcNode;
                    }
                }

                i += 1;
                continue;
                
                // Chooses the removal action from what the scan found. A known replacement gives
                // RemoveInsteadSmooth or RemoveInsteadImmediate, together with that replacement
                // entity. Following entities of any other AfterType give RemoveBefore, and none at
                // all gives plain Remove. A null argument is skipped, which covers a node that is
                // not itself an IListEntityComponent.
                void EvaluateRemoveActions(IListEntityComponent entityComponent)
                {
                    if (entityComponent == null)
                    {
                        return;
                    }

                    if (removedCount >= 1 && hasSmoothOrImmediate.HasValue)
                    {
                        entityComponent.ProvideEntity(
                            null,
                            animated,
                            hasSmoothOrImmediate.Value
                                ? IListEntityComponent.EntityAction.RemoveInsteadSmooth
                                : IListEntityComponent.EntityAction.RemoveInsteadImmediate,
                            removedEntity
                        );
                    }
                    else
                    {
                        entityComponent.ProvideEntity(
                            null,
                            animated,
                            removedCount >= 1 
                                ? IListEntityComponent.EntityAction.RemoveBefore 
                                : IListEntityComponent.EntityAction.Remove,
                            null
                        );
                    }
                }
            }

            // потом из оставшихся убираем те то, которые после каких-то других
            for (var in_ = newEntities.Count - 1; in_ >= 0; in_--)
            {
                // Second pass, over what the first pass left: an entity that reports being after
                // any other remaining entity is dropped and gets no row. The backward loop keeps
                // RemoveAt from skipping entries, and break moves on once the entity is gone.
                var entity = newEntities[in_];
                for (var o = 0; o < newEntities.Count; o++)
                {
                    var outerEntity = newEntities[o];
                    
                    if (outerEntity != entity)
                    {
                        var isAfter = entity.IsAfterOf(outerEntity, false) != IListEntity.AfterType.None;
                        if (isAfter)
                        {
                            newEntities.RemoveAt(in_);
                            break;
                        }
                    }
                }
            }

            // а теперь каждую поочерёдно добавляем
            counter = -1;
            // Third pass: counter is incremented before use and so always equals entityIndex, the
            // target row position for newEntity. Rows are matched by IsListEntitiesEquals using
            // both list positions.
            for (var entityIndex = 0; entityIndex < newEntities.Count; entityIndex++)
            {
                var newEntity = newEntities[entityIndex];
                counter++;
                
                // ищем, есть ли такая сущность (и её индекс) в списке созданных
                var existingIndex = -1;
                for (var exectingIndex = 0; exectingIndex < calcNodes.Count; exectingIndex++)
                {
                    var calcNode = calcNodes[exectingIndex];
                    
                    if (calcNode.TemplateComponent.CurrentEntity.IsListEntitiesEquals(newEntity, exectingIndex, entityIndex))
                    {
                        existingIndex = exectingIndex;
                        break;
                    }
                }

                // When no row shows this entity, a clone of the template is inserted at logical
                // position counter. In Owner.Nodes it goes just before the row now at that
                // position, or at the end when counter is past the last row. Placeholder children
                // in between stay where they are.
                if (existingIndex < 0)
                {
                    // если нашли, что будет анимация добавления нового элемента списка
                    // при этом нам известно, в какую позицию будет происходить добавление (counter)
                    var addedWidget = SavedTemplate.Clone();
                    
                    int nodeIndex;
                    if (counter < calcNodes.Count)
                    {
                        nodeIndex = Owner.Nodes.IndexOf(calcNodes[counter].Node);
                    }
                    else
                    {
                        nodeIndex = Owner.Nodes.Count;
                    }
                    
                    var calcNode =
                        new
                        {
                            Node = addedWidget,
                            TemplateComponent = addedWidget as IListEntityTemplateComponent ?? addedWidget.Components.OfType<IListEntityTemplateComponent>().First(),
                            CurrentEntityIndex = counter
                        };
                    // Setup hands this component to the new row's template component before the
                    // row receives its entity with Appear.
                    calcNode.TemplateComponent.Setup(this);
                    calcNodes.Insert(counter, calcNode);
                    Owner.Nodes.Insert(nodeIndex, addedWidget);

                    foreach (var entityComponent in calcNode.Node.Components.OfType<IListEntityComponent>())
                    {
                        entityComponent.ProvideEntity(
                            newEntity, 
                            animated,
                            IListEntityComponent.EntityAction.Appear,
                            null
                        );
                    }
                    (calcNode.Node as IListEntityComponent)?.ProvideEntity(
                        newEntity,
                        animated,
                        IListEntityComponent.EntityAction.Appear,
                        null
                    );
                    // и пересчитываем index-оффсет после созданного
                    for (var id = 0; id < calcNodes.Count; id++)
                    {
                        // Renumbering after the insert keeps each CurrentEntityIndex equal to its
                        // list position, which the move branch relies on.
                        var innerCalcNode = calcNodes[id];
                        innerCalcNode = innerCalcNode with {CurrentEntityIndex = id};
                        calcNodes[id] = innerCalcNode;
                    }
                }
                else if (existingIndex == counter)
                {
                    // если нашли, но он на той-же позиции, который был у найденного, то просто обновляем его значение
                    var calcNode = calcNodes[existingIndex];
                    // The same entity is already at the right position, so the row only gets
                    // Update with the possibly changed entity object.
                    foreach (var entityComponent in calcNode.Node.Components.OfType<IListEntityComponent>())
                    {
                        entityComponent.ProvideEntity(
                            newEntity,
                            animated,
                            IListEntityComponent.EntityAction.Update,
                            null
                        );
                    }
                    (calcNode.Node as IListEntityComponent)?.ProvideEntity(
                        newEntity,
                        animated,
                        IListEntityComponent.EntityAction.Update,
                        null
                    );
                }
                else
                {
                    // если нашли и позиция не та, то делаем анимацию перемещения в позицию
                    var calcNodeExiting = calcNodes[existingIndex];
                    
                    // ReSharper disable once MergeIntoPattern
                    if (calcNodeExiting.TemplateComponent.IsReadyForMoving && existingIndex > counter)
                    {
                        // Moves only rows that report IsReadyForMoving and sit later than counter.
                        // The row goes in Owner.Nodes to just before the row now at counter, and
                        // in calcNodes from its own CurrentEntityIndex to counter's. Otherwise the
                        // row is left as it is during this fill.
                        var calcNodeCounter = calcNodes[counter];

                        var exitingNodeIndex = Owner.Nodes.IndexOf(calcNodeExiting.Node);

                        Owner.Nodes.Move(exitingNodeIndex, Owner.Nodes.IndexOf(calcNodeCounter.Node));
                        calcNodes.RemoveAt(calcNodeExiting.CurrentEntityIndex);
                        calcNodes.Insert(calcNodeCounter.CurrentEntityIndex, calcNodeExiting);

                        foreach (var entityComponent in calcNodeExiting.Node.Components.OfType<IListEntityComponent>())
                        {
                            entityComponent.ProvideEntity(
                                newEntity,
                                animated,
                                IListEntityComponent.EntityAction.Move,
                                null
                            );
                        }
                        (calcNodeExiting.Node as IListEntityComponent)?.ProvideEntity(
                            newEntity,
                            animated,
                            IListEntityComponent.EntityAction.Move,
                            null
                        );

                        // When animated, a fresh clone is placed where the moved row used to be
                        // and told RemoveByMove, always with animation. The clone is not added to
                        // calcNodes.
                        if (animated)
                        {
                            // удалить анимируемую версию на её месте
                            var cloneNode = SavedTemplate.Clone();

                            foreach (var entityComponent in cloneNode.Components.OfType<IListEntityTemplateComponent>())
                            {
                                entityComponent.Setup(this);
                            }
                            (cloneNode as IListEntityTemplateComponent)?.Setup(this);

                            // exitingNodeIndex + 1 is the old slot after the move has shifted the
                            // nodes in between. Example: nodes A, B, C with C moved before A
                            // become C, A, B, and a clone inserted at index 3 lands after B, where
                            // C was.
                            Owner.Nodes.Insert(exitingNodeIndex + 1, cloneNode);

                            foreach (var entityComponent in cloneNode.Components.OfType<IListEntityComponent>())
                            {
                                entityComponent.ProvideEntity(
                                    null,
                                    true,
                                    IListEntityComponent.EntityAction.RemoveByMove,
                                    null
                                );
                            }
                            (cloneNode as IListEntityComponent)?.ProvideEntity(
                                null,
                                true,
                                IListEntityComponent.EntityAction.RemoveByMove,
                                null
                            );
                        }
                        
                        // и пересчитываем index-оффсет после всех двигающихся
                        for (var id = 0; id < calcNodes.Count; id++)
                        {
                            var innerCalcNode = calcNodes[id];
                            innerCalcNode = innerCalcNode with {CurrentEntityIndex = id};
                            calcNodes[id] = innerCalcNode;
                        }
                    }
                }
            }
        }

        // Replaces the runtime provider (null falls back to EntitiesProvider) and requests a
        // refill. Resubscription then happens inside FillStateInner.
        void IEntitiesListComponent.ProvideRuntimeListProvider(IEntitiesListProvider provider)
        {
            runtimeProvider = provider;
            fillStateHelper.ModelChanged();
        }

        // Passes through the entities of the provider this component uses, or an empty sequence
        // when there is none. The result does not depend on which rows are currently shown.
        IEnumerable<IListEntity> IEntitiesListProvider.EnumerateEntities()
        {
            return (runtimeProvider ?? EntitiesProvider)?.EnumerateEntities() ?? Enumerable.Empty<IListEntity>();
        }

        #region Content Fields

        // Serialized provider, used only while no runtime provider is set.
        [YuzuMember]
        [TangerineStaticProperty]
        public IEntitiesListProvider EntitiesProvider { get; [Obsolete("Yuzu only")] set; }

        // Created in the constructor and kept for the component's lifetime. CtorPartial wires its
        // change callback to a refill.
        private readonly LimeReferenceHelper<INumberAcceptor> countReferenceHelper;
        
        [YuzuMember]
        [TangerineTooltip("Lime-ссылка на NumberAcceptor, в который будет передано кол-во элементов в списке.\n-1 - источник данных не задан.\n\nLime-reference to NumberAcceptor, to which the number of elements in the list will be passed.\n-1 - data source not specified.")]
        [Obsolete("Yuzu Only")]
        public LimeReferenceHelper<INumberAcceptor> CountReference
        {
            get => countReferenceHelper;
            // The setter cannot replace the readonly helper, so a deserialized value is applied to
            // it with SyncSetWith, and the callback set in CtorPartial stays on the same instance.
            set => countReferenceHelper.SyncSetWith(value);
        }

        // An empty value means the template is taken from the owner's children.
        [YuzuMember]
        [TangerineFileProperty(new[] { "tan", "scene" })]
        [TangerineTooltip("Путь до сцены, которую использовать в качестве шаблона,\nесли не задан, то будет взят первый виджет во фрейме.\n\nThe path to the scene to be used as a template,\nif not specified, the first widget in the frame will be taken.")]
        public string TemplateScenePath { get; [Obsolete("Yuzu Only")] set; } = "";

        #endregion

        #region Lifecycle

        public EntitiesListTemplateComponent()
        {
            countReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(this, "", ReferenceTargetPathTypeEnum.Disabled, false);
            
            CtorPartial();
        }

        // Locks the three serialized settings against external edits only; internal edits of any
        // property are allowed.
        bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
        {
            if (!isExternal)
            {
                return false;
            }

            switch (propertyName)
            {
                case nameof(EntitiesProvider):
                case nameof(CountReference):
                case nameof(TemplateScenePath):
                    return true;
            }

            return false;
        }

        #endregion

        private void CtorPartial()
        {
            listProviderChanged = new BasicSubscriptionHelper("EntitiesListTemplateComponent");
            
            // A field initializer cannot pass instance-method callbacks, so the helper is built
            // here.
            fillStateHelper = new FillStateHelper<FillStateHelperPredefinedEnums.HierarchyIndependentComponent>(
                true,
                false,
                FillStateInner,
                OnStartFillState,
                OnCleanFillState
            );
            
            // Any change to the count reference requests a refill, so newly referenced acceptors
            // receive the current count.
            countReferenceHelper.Resetup(null, null, () => fillStateHelper.ModelChangedForSubscription());
        }
    }
    
    public static class ListEntityExtensions
    {
        /// <summary>
        /// Two entities count as the same row when they are the same object or both null. Otherwise
        /// both must be non-null: if both have ids, the ids decide; if neither has one, the runtime
        /// type and the two given list positions must match; an id on only one side never matches.
        /// Example: id-less entities of one type at indices 2 and 2 match, but at 2 and 3 they do
        /// not.
        /// </summary>
        public static bool IsListEntitiesEquals(
            this IListEntity entity1,
            IListEntity entity2,
            int entity1Index,
            int entity2Index
        )
        {
            if (entity1 == entity2)
            {
                return true;
            }
            if (entity1 == null || entity2 == null)
            {
                return false;
            }
            
            if (entity1.EntityId != null && entity2.EntityId != null)
            {
                return entity1.EntityId == entity2.EntityId;
            }
            if (entity1.EntityId == null && entity2.EntityId == null)
            {
                return entity1.GetType() == entity2.GetType() && entity1Index == entity2Index;
            }

            return false;
        }
    }
}
