/*
 * Aims the start or end point of a flyable-entity path at the board cell where an item kind was
 * collected. A fill-state helper drives the lifecycle: a context seeker rooted at the owner is
 * created when the state starts and dropped when it is cleaned. Each fill reads the collected-item
 * event argument from that context and pushes a new path to every referenced acceptor. The helper
 * is started by two separate signals, the owner entering the game and the component being built,
 * and is stopped when the owner leaves the game. Changing the targeting reference asks for a
 * refill.
 */
using System;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.FlyableEntity;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Match3.Game.Common.Support;
using Yuzu;

namespace Match3.Game.Common.Components
{
    [TangerineRegisterComponent]
    [TangerineMenuPath("Match3/")]
    [TangerineTooltip("Ищет по контексту CollectedItemKind и нацеливает на его позицию на борде.\n\nSearch in the context CollectedItemKind and targeting on its board position.")]
    public class Match3CollectedItemKindToFlyableEntityPathComponent :
        CitronComponent<Match3CollectedItemKindToFlyableEntityPathComponent>
    {
        /// <summary>
        /// Selects which slot of the produced path carries the board target; the other slot is
        /// always left null.
        /// </summary>
        public enum FlyableEntityPathType
        {
            StartTarget,
            EndTarget
        }

        /// <summary>
        /// Coordinates the start, fill and clean callbacks, keyed by the OnInGame and OnBuilt
        /// conditions.
        /// </summary>
        private FillStateHelper<FillStateHelperPredefinedEnums.HierarchyDependentComponent> fillStateHelper;
        /// <summary>
        /// Set only between the start and clean callbacks, so OnFillState depends on OnStartState
        /// having run first.
        /// </summary>
        private IContextSeeker contextSeeker;
        private readonly LimeReferenceHelper<IObjectAcceptor<FlyableEntityPath>>
            targetingComponentReferenceHelper;

        [YuzuMember]
        [TangerineStaticProperty]
        [Obsolete("Yuzu Only")]
        [TangerineTooltip("Компонент, производящий нацеливание.\n\nComponent that makes targeting")]
        public LimeReferenceHelper<IObjectAcceptor<FlyableEntityPath>> TargetingComponentReference
        {
            get => targetingComponentReferenceHelper;
            set => targetingComponentReferenceHelper.SyncSetWith(value);
        }

        [YuzuMember]
        [TangerineTooltip("Какую точку пути нацеливать:\nStartTarget - стартовую;\nEndTarget - конечную.\n\nWhich point is need to be targeting:\nStartTarget - start point;\nEndTarget - end point.")]
        public FlyableEntityPathType PathType { get; [Obsolete("Yuzu Only")] set; }

        /// <summary>
        /// The reference helper must exist before CtorPartial, which hooks its change callback.
        /// </summary>
        public Match3CollectedItemKindToFlyableEntityPathComponent()
        {
            targetingComponentReferenceHelper = new LimeReferenceHelper<IObjectAcceptor<FlyableEntityPath>>(
                this,
                "Targeting",
                ReferenceTargetPathTypeEnum.Relative,
                false,
                true,
                string.Empty,
                null,
                null,
                null);

            CtorPartial();
        }

        private void CtorPartial()
        {
            fillStateHelper = new
                FillStateHelper<FillStateHelperPredefinedEnums.HierarchyDependentComponent>(true, false,
                    OnFillState, OnStartState, OnCleanState);

            // Any change to the referenced acceptors marks the model changed so they receive a
            // path on the next fill.
            targetingComponentReferenceHelper.Resetup(
                (_) => { fillStateHelper.ModelChanged(); },
                null,
                null
            );
        }

        protected override void OnInGameOwnerChanged()
        {
            base.OnInGameOwnerChanged();

            // A null owner counts as not in game and stops the OnInGame condition.
            if(Owner?.IsInGame() == true)
            {
                fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyDependentComponent.OnInGame);
            }
            else
            {
                fillStateHelper.Stop(FillStateHelperPredefinedEnums.HierarchyDependentComponent.OnInGame);
            }
        }

        protected override void OnBuilt()
        {
            base.OnBuilt();
            fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyDependentComponent.OnBuilt);
        }

        private void OnStartState()
        {
            contextSeeker = new DefaultNodesContextSeeker(Owner);
        }

        private void OnCleanState()
        {
            contextSeeker = null;
        }

        private void OnFillState(bool animated)
        {
            // The context lookup and target construction repeat for each acceptor, so each one
            // gets its own path instance.
            foreach(var acceptor in targetingComponentReferenceHelper.EnumerateReferencedInstances())
            {
                var itemKindCollectedEventArg = contextSeeker.FindContext<ItemKindCollectedEventArg>();

                var flyableEntityTarget = new BoardFlyableEntityTarget(
                    contextSeeker,
                    itemKindCollectedEventArg.CellCoordinate);

                // For example, with PathType EndTarget the path is built as (null, target).
                acceptor.Value = new FlyableEntityPath(
                    PathType == FlyableEntityPathType.StartTarget ? flyableEntityTarget : null,
                    PathType == FlyableEntityPathType.EndTarget ? flyableEntityTarget : null
                );
            }
        }
    }
}
