/*
 * Shows the level's current reward points in every referenced number acceptor. Each fill looks up
 * the play summary from the owner's context and writes its RewardPoints, then subscribes to the
 * summary's runtime-change event so that later changes trigger another fill. A fill first drops
 * the previous subscription and summary, then returns early when the component is disabled, has no
 * owner, or finds no summary. Owner in-game changes and animation updates also request a refill.
 */
using System;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Match3.Game.Common.Components
{
    [TangerineRegisterComponent]
    [TangerineMenuPath("Match3/")]
    [TangerineTooltip("Передает текущее кол-во ревордных очков в матч 3 игре в интерфейс\nPasses the current number of reward points in the match 3 game to the interface")]
    public partial class Match3RewardPointsProviderComponent : CitronComponent<Match3RewardPointsProviderComponent>
    {
        private ISubscription subscription;
        private FillStateHelper fillStateHelper;
        private IContextSeeker contextSeeker;
        private ILevelPlaySummary playSummary;
        /// <summary>
        /// Resolves the relative "RewardPoints" reference to the acceptors that receive the number.
        /// </summary>
        private readonly LimeReferenceHelper<INumberAcceptor> rewardPointsAcceptorReferenceHelper;
        /// <summary>
        /// When false, a fill only unsubscribes and writes nothing, so the acceptors keep their
        /// last value.
        /// </summary>
        private bool enabled = true;

        protected override void OnInGameOwnerChanged()
        {
            base.OnInGameOwnerChanged();
            fillStateHelper.ModelChanged();
        }

        protected override void OnAnimated()
        {
            base.OnAnimated();
            fillStateHelper.ModelChanged();
        }

        [YuzuMember]
        [TangerineTooltip("Активен ли\nIs Active")]
        public bool Enabled
        {
            get => enabled;
            [Obsolete("Yuzu Only")]
            set => SetAnimatedField(ref enabled, value);
        }

        [YuzuMember]
        [Obsolete("Yuzu Only")]
        [TangerineTooltip("Ссылка на виджет или компонент, реализующий INumberAcceptor,\nв него будет передано текущее кол-во ревордных очков\nA link to a widget or component that implements INumberAcceptor,\nthe current number of reward points will be passed to it")]
        public LimeReferenceHelper<INumberAcceptor> RewardPointsAcceptorReference
        {
            get => rewardPointsAcceptorReferenceHelper;
            set => rewardPointsAcceptorReferenceHelper.SyncSetWith(value);
        }

        public Match3RewardPointsProviderComponent()
        {
            rewardPointsAcceptorReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(
                this,
                "RewardPoints",
                ReferenceTargetPathTypeEnum.Relative,
                false,
                true,
                string.Empty,
                null,
                null,
                null);

            CtorPartial();
        }

        /// <summary>
        /// The summary is looked up from the owner each fill; every change of its runtime state
        /// refills, so the acceptor always shows the current reward points.
        /// </summary>
        private void CtorPartial()
        {
            fillStateHelper = new FillStateHelper(true, true, FillState);
        }

        private void FillState(bool animated)
        {
            // Dropping the old subscription first means each fill holds at most one live
            // subscription.
            subscription?.Unsubscribe();
            subscription = null;
            playSummary = null;
            if (!enabled || Owner == null)
            {
                return;
            }

            contextSeeker = new DefaultNodesContextSeeker(Owner);
            playSummary = contextSeeker.FindContext<ILevelPlaySummary>();
            if (playSummary == null)
            {
                return;
            }

            // The subscription is stored through the ref argument, so the next fill can drop it.
            playSummary.RuntimeChanged.Subscribe(ref subscription, () => fillStateHelper.ModelChanged());
            foreach (var acceptor in rewardPointsAcceptorReferenceHelper.EnumerateReferencedInstances())
            {
                acceptor.Number = playSummary.RewardPoints;
            }
        }
    }
}
