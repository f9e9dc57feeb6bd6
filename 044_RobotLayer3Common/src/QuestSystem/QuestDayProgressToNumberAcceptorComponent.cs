/*
 * Keeps every referenced INumberAcceptor set to the quest manager's progress through the current
 * day, a value from 0 to 1. The fill helper is started when the component is built and when its
 * owner enters the game, and stopped when the owner leaves. Starting the helper subscribes to
 * QuestManager, and cleaning it unsubscribes. A quest change or a change in the referenced
 * acceptors leads back to FillStateInner, which pushes the day progress into each acceptor.
 */
using Lime;
using Yuzu;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;

namespace Robot.Layer3.Common.QuestSystem
{
    /// <summary>
    /// Передает прогресс текущего дня (от 0 до 1) в NumberAcceptor.
    /// Можно использовать, чтобы передать в NumberAcceptorToFrameProgressComponent,
    /// а он уже передаст во FrameProgress.
    /// 
    /// Passes the progress of the current day (0 to 1) to the NumberAcceptor.
    /// Can be used to pass to NumberAcceptorToFrameProgressComponent,
    /// and it will already pass to FrameProgress.
    /// </summary>
    [TangerineRegisterComponent]
    [TangerineMenuPath("Quests/")]
    [TangerineTooltip(
        "Передает прогресс текущего дня (от 0 до 1) в NumberAcceptor.\n" +
        "Можно использовать, чтобы передать в NumberAcceptorToFrameProgressComponent,\n" +
        "а он уже передаст во FrameProgress.\n\n" +
        "Passes the progress of the current day (0 to 1) to the NumberAcceptor.\n" +
        "Can be used to pass to NumberAcceptorToFrameProgressComponent,\n" +
        "and it will already pass to FrameProgress.")]
    public class QuestDayProgressToNumberAcceptorComponent : CitronComponent<QuestDayProgressToNumberAcceptorComponent>
    {
        /// <summary>
        /// Driven by the HierarchyIndependentComponent reasons: OnBuilt once, then OnOwnerChanged
        /// toggled between Start and Stop.
        /// </summary>
        private FillStateHelper<FillStateHelperPredefinedEnums.HierarchyIndependentComponent> fillStateHelper;

        private readonly LimeReferenceHelper<INumberAcceptor> dayNumberAcceptorReferenceHelper;
        [Yuzu.YuzuMember]
        [TangerineStaticProperty]
        public LimeReferenceHelper<INumberAcceptor> DayNumberAcceptorReference
        {
            get => dayNumberAcceptorReferenceHelper;
            // The helper field is readonly, so deserialization copies the value into the existing
            // helper instead of replacing it, keeping the handler attached in CtorPartial.
            set => dayNumberAcceptorReferenceHelper.SyncSetWith(value);
        }

        protected override void OnBuilt()
        {
            base.OnBuilt();
            fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnBuilt);
        }

        protected override void OnInGameOwnerChanged()
        {
            base.OnInGameOwnerChanged();
            // A null owner counts as not in game and stops the helper.
            if (Owner?.IsInGame() == true)
            {
                fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnOwnerChanged);
            }
            else
            {
                fillStateHelper.Stop(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnOwnerChanged);
            }
        }

        private void OnStartState()
        {
            // The same delegate is passed to Unsubscribe in OnCleanState, so the pair must stay
            // symmetric or the subscription leaks.
            QuestManager.Instance.Subscribe(fillStateHelper.ModelChangedForSubscription);
        }

        private void OnCleanState()
        {
            QuestManager.Instance.Unsubscribe(fillStateHelper.ModelChangedForSubscription);
        }

        private void FillStateInner(bool animated)
        {
            // day
            foreach (var numberAcceptor in dayNumberAcceptorReferenceHelper.EnumerateReferencedInstances())
            {
                // GetDayProgress is read once per acceptor, so all acceptors receive the current
                // value; with no referenced acceptors nothing is written.
                numberAcceptor.Number = QuestManager.Instance.GetDayProgress();
            }
        }

        public QuestDayProgressToNumberAcceptorComponent()
        {
            // Must exist before CtorPartial, which calls Resetup on it.
            dayNumberAcceptorReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(this);
            CtorPartial();
        }

        void CtorPartial()
        {
            fillStateHelper = new FillStateHelper<FillStateHelperPredefinedEnums.HierarchyIndependentComponent>(
                true,
                false,
                onFillState: FillStateInner,
                onStartState: OnStartState,
                onCleanState: OnCleanState);
            // Registers the fill helper's change handler with the reference helper, so changes in
            // the referenced acceptors reach the same handler that quest updates use.
            dayNumberAcceptorReferenceHelper.Resetup(null, null, fillStateHelper.ModelChangedForSubscription);
        }
    }
}
