/*
 * Fills one reward box on a quest day's timeline from a QuestManager.RewardItem. A list supplies
 * the item through ProvideEntity, or an opener supplies it directly; either way SetRewardItem
 * stores it and starts the fill helper. FillStateInner writes the item's timeline position into
 * number acceptors, passes its reward type to reward components, and shows the owner only while
 * the item is not consumed. A click on the referenced button loads the info fragment
 * asynchronously, passes the same item to that fragment's own QuestDayRewardComponent, and adds
 * the fragment to the current activity. External edits of the reference and path properties are
 * locked.
 */
using System;
using System.Runtime.CompilerServices;
using Lime;
using Yuzu;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.EntitiesLists;
using Cyvinix.Core1.Common.Utils;
using StatesLibrary = Cyvinix.Core1.Common.Utils.StatesLibrary;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.Extensions;
using Cyvinix.Core2.Common.RewardSystem;

namespace Robot.Layer3.Common.QuestSystem
{
    /// <summary>
    /// Компонент необходим для заполнения "коробочки" на таймлайне квестового дня - где расположена и как выглядит.
    /// 
    /// The component is required to fill the "box" on the timeline of the quest day -
    /// where it is located and how it looks.
    /// </summary>
    [TangerineRegisterComponent]
    [TangerineMenuPath("Quests/")]
    [TangerineTooltip(
        "Компонент необходим для заполнения \"коробочки\" на таймлайне квестового дня - где расположена и как выглядит.\n\n" +
        "The component is required to fill the \"box\" on the timeline of the quest day -\n" +
        "where it is located and how it looks.")]
    public class QuestDayRewardComponent : CitronComponent<QuestDayRewardComponent>, IListEntityComponent, IPropertyLocker
    {
        /// <summary>
        /// Reasons passed to the fill helper: the component being built, and a new reward item
        /// arriving.
        /// </summary>
        private enum Flags
        {
            OnBuilt,
            Entity,
        }
        private FillStateHelper<Flags> fillStateHelper;
        private QuestManager.RewardItem rewardItem;
        /// <summary>
        /// Weak, so a closed info fragment can still be collected; it only stops a second fragment
        /// from opening while the first is not Hidden.
        /// </summary>
        private WeakReference<Fragment> lastShowedFragment;

        /// <summary>
        /// The constructor gives it an empty relative path.
        /// </summary>
        private readonly LimeReferenceHelper<INumberAcceptor> positionNumberAcceptorReferenceHelper;
        [Yuzu.YuzuMember]
        [TangerineStaticProperty]
        [Obsolete("Yuzu Only")]
        public LimeReferenceHelper<INumberAcceptor> PositionNumberAcceptorReference
        {
            get => positionNumberAcceptorReferenceHelper;
            set => positionNumberAcceptorReferenceHelper.SyncSetWith(value);
        }

        /// <summary>
        /// The constructor's default relative path is "Reward".
        /// </summary>
        private readonly LimeReferenceHelper<IRewardComponent> rewardComponentReferenceHelper;
        [Yuzu.YuzuMember]
        [TangerineStaticProperty]
        [Obsolete("Yuzu Only")]
        public LimeReferenceHelper<IRewardComponent> RewardComponentReference
        {
            get => rewardComponentReferenceHelper;
            set => rewardComponentReferenceHelper.SyncSetWith(value);
        }

        /// <summary>
        /// The constructor's default relative path is "ShowInfoButton"; ShowInfo is attached to
        /// this widget's Clicked event.
        /// </summary>
        private readonly LimeReferenceHelper<Widget> showInfoOnClickReferenceHelper;
        [Yuzu.YuzuMember]
        [TangerineStaticProperty]
        [Obsolete("Yuzu Only")]
        public LimeReferenceHelper<Widget> ShowInfoOnClickReference
        {
            get => showInfoOnClickReferenceHelper;
            set => showInfoOnClickReferenceHelper.SyncSetWith(value);
        }

        /// <summary>
        /// Asset path of the info fragment; when null or empty, clicks do nothing.
        /// </summary>
        [Yuzu.YuzuMember]
        [TangerineStaticProperty]
        [TangerineFileProperty(new[] { "tan" })]
        public string InfoFragmentPath { get; [Obsolete("Yuzu Only")]set; }

        protected override void OnBuilt()
        {
            base.OnBuilt();
            fillStateHelper.Start(Flags.OnBuilt);
        }

        private void FillStateInner(bool animated)
        {
            // Before any item is provided, for example at OnBuilt, nothing is written and
            // visibility is left as it is.
            if (rewardItem == null)
            {
                return;
            }

            // position
            foreach (var numberAcceptor in positionNumberAcceptorReferenceHelper.EnumerateReferencedInstances())
            {
                numberAcceptor.Number = rewardItem.TimelinePosition;
            }

            // reward
            foreach (var rewardComponent in rewardComponentReferenceHelper.EnumerateReferencedInstances())
            {
                rewardComponent.ProvideType(rewardItem?.Type.RewardType);
            }

            // Recomputed on every fill, so the box is hidden only while the state is Consumed and
            // is shown again if the state changes.
            Owner.AsWidget.Visible = rewardItem.State != QuestManager.RewardItem.ItemState.Consumed;
        }

        private void ShowInfo()
        {
            // already showed
            if (string.IsNullOrEmpty(InfoFragmentPath) ||
                (lastShowedFragment != null &&
                 lastShowedFragment.TryGetTarget(out var showedFragment) &&
                 showedFragment.VisibilityState != StatesLibrary.TransitionalVisibilityWidgetState.Hidden))
            {
                return;
            }

            // show
            WidgetExtensions.LoadInGameAssetAsync<Fragment>(InfoFragmentPath, (nextFragment) =>
            {
                // The loaded fragment must carry a QuestDayRewardComponent; otherwise it is not
                // added and lastShowedFragment keeps its previous value.
                var questDayRewardComponent = nextFragment?.Components.Get<QuestDayRewardComponent>();
                if (questDayRewardComponent == null)
                {
                    return;
                }

                lastShowedFragment = new WeakReference<Fragment>(nextFragment);
                // The rewardItem field is read when the load finishes, so the fragment receives
                // the item held at that moment.
                questDayRewardComponent.SetRewardItem(rewardItem);
                ActivityManager.Instance.GetActivity().AddFragment(
                    nextFragment, Activity.AddMode.Normal, Fragment.BehaviourType.Independent, Owner);
            });
        }

        void IListEntityComponent.ProvideEntity(IListEntity entity, bool animated, IListEntityComponent.EntityAction action, IListEntity anotherEntity)
        {
            // Entities of other types are ignored, and the previously set item stays.
            if (entity is QuestManager.RewardItem rewardItem)
            {
                SetRewardItem(rewardItem);
            }
        }

        private void SetRewardItem(QuestManager.RewardItem rewardItem)
        {
            this.rewardItem = rewardItem;
            // Each new item restarts filling with the Entity reason, even if it is the same
            // object.
            fillStateHelper.Start(Flags.Entity);
        }

        bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
        {
            // Internal edits are never locked; external edits are locked only for the four
            // properties below.
            if (!isExternal) return false;
            switch (propertyName)
            {
                // references
                case nameof(PositionNumberAcceptorReference):
                case nameof(RewardComponentReference):
                case nameof(ShowInfoOnClickReference):
                case nameof(InfoFragmentPath):
                    return true;
            }
            return false;
        }

        public QuestDayRewardComponent()
        {
            positionNumberAcceptorReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(
                this,
                "",
                ReferenceTargetPathTypeEnum.Relative,
                true,
                true,
                "");

            rewardComponentReferenceHelper = new LimeReferenceHelper<IRewardComponent>(
                this,
                "Reward",
                ReferenceTargetPathTypeEnum.Relative,
                false,
                true,
                string.Empty);

            showInfoOnClickReferenceHelper = new LimeReferenceHelper<Widget>(
                this,
                "ShowInfoButton",
                ReferenceTargetPathTypeEnum.Relative,
                false,
                false,
                string.Empty);

            CtorPartial();
        }

        void CtorPartial()
        {
            fillStateHelper = new FillStateHelper<Flags>(
                true,
                false,
                onFillState: FillStateInner);

            positionNumberAcceptorReferenceHelper.Resetup(
                null,
                null,
                fillStateHelper.ModelChangedForSubscription);

            // The two lambdas add and remove ShowInfo on the referenced widget's Clicked event.
            showInfoOnClickReferenceHelper.Resetup((widget) => widget.Clicked += ShowInfo, (widget) => widget.Clicked -= ShowInfo);
        }
    }
}
