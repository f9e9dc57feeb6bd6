/*
 * Listens for a checkpoint marker in one of the owner node's animations and, each time it fires,
 * picks one follow-up marker and runs it. FillState subscribes StartAnimation to the CustomAction
 * of every marker whose id equals the checkpoint id, and CleanState detaches them and resets the
 * rotation index. StartAnimation collects candidates from the six fixed slots and then
 * AdditionalMarkers, skipping empty slots and failed conditions, and chooses one by ChoiceType.
 * Subscription runs through a FillStateHelper driven by build, owner and in-game-owner conditions.
 * A SelectAnimationsHelper holds the animation and marker ids and is shared with each additional
 * marker description.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.Components
{
    public class RedirectOnMarkerMember : MultiComponentMember
    {
        /// <summary>
        /// Strategy used by StartAnimation to pick an index into the filtered candidate list.
        /// </summary>
        public enum Type
        {
            Specific,
            Next,
            Random,
            First
        }

        /// <summary>
        /// Slots stored in the shared helper. CheckPoint is the trigger marker; Marker1 to Marker6
        /// are candidate follow-ups.
        /// </summary>
        public enum MarkerType
        {
            CheckPoint,
            Marker1,
            Marker2,
            Marker3,
            Marker4,
            Marker5,
            Marker6
        }

        private enum Condition
        {
            OnInGameOwnerChanged,
            OnOwnerChanged,
            OnBuilt
        }

        /// <summary>
        /// Extra candidate entry. StartAnimation checks these after the six fixed slots, so they
        /// come later in the candidate order.
        /// </summary>
        public class MarkerDescription
        {
            /// <summary>
            /// Set through ProvideAnimationHelper by the owning member when the entry is added to
            /// AdditionalMarkers. The editor list below reads from it.
            /// </summary>
            private SelectAnimationsHelper<MarkerType> selectAnimationsHelper;

            [YuzuMember]
            [TangerineDropDownListPropertyEditor("TangerineListMarkerIds")]
            [TangerineTooltip("Дополнительный маркер, который нужно запустить после контрольного маркера.\n\nThe additional marker to run after the check marker.")]
            public string MarkerId { get; [Obsolete("Yuzu Only")] set; }

            [YuzuMember]
            [TangerineTooltip("Условия, которые должны проходить, чтобы маркер попал в анализ выбора\nConditions that must pass for a marker to be included in the selection analysis")]
            public AvailabilityConditions MarkerConditions { get; [Obsolete("Yuzu Only")] set; }

            public void ProvideAnimationHelper(SelectAnimationsHelper<MarkerType> selectAnimationsHelper)
            {
                this.selectAnimationsHelper = selectAnimationsHelper;
            }

            public IEnumerable<(string, object)> TangerineListMarkerIds()
            {
                return selectAnimationsHelper.TangerineListMarkerIds(true);
            }
        }

        /// <summary>
        /// Fixed candidate slots in the order they are checked. CheckPoint is left out, so the
        /// trigger marker itself is never a candidate.
        /// </summary>
        private static readonly MarkerType[] MarkerTypes =
        {
            MarkerType.Marker1, MarkerType.Marker2, MarkerType.Marker3, MarkerType.Marker4, MarkerType.Marker5, MarkerType.Marker6
        };

        /// <summary>
        /// Reused buffer rebuilt on every StartAnimation call. Indices chosen by ChoiceType refer
        /// to this filtered list, not to slot numbers.
        /// </summary>
        private readonly List<string> markers = new List<string>();
        /// <summary>
        /// Markers whose CustomAction currently holds StartAnimation, kept so CleanState can detach
        /// exactly those.
        /// </summary>
        private readonly List<Marker> markersForSubscription = new List<Marker>();
        /// <summary>
        /// Last chosen index. -1 means nothing has been chosen since the last CleanState, so Next
        /// starts at 0.
        /// </summary>
        private int currentAnimationNumber = -1;

        /// <summary>
        /// Created in CtorPartial with FillState and CleanState as its fill and clean callbacks.
        /// </summary>
        private FillStateHelper<Condition> fillStateHelper;

        [YuzuMember]
        [TangerineDropDownListPropertyEditor("TangerineListAnimationIds")]
        [TangerineTooltip("Анимация, маркер которой будет запускаться.\n\nThe animation whose marker will be triggered.")]
        public string AnimationId
        {
            get => selectAnimationsHelper.DisplayAnimationId;
            [Obsolete("Yuzu Only")]
            set
            {
                // A model change is reported only when the helper accepts a new value, so
                // subscriptions are rebuilt only for a real change.
                if (selectAnimationsHelper.TryChangeDisplayAnimationId(value))
                {
                    ModelChangedPartial();
                }
            }
        }

        [YuzuMember]
        [TangerineDropDownListPropertyEditor("TangerineListMarkerIds")]
        [Obsolete("Yuzu Only")]
        [TangerineTooltip("Маркер, после которого запускаем нужный нам маркер.\n\nThe marker after which we start the marker we need.")]
        public string CheckPointMarkerId
        {
            get => selectAnimationsHelper.GetMarkerId(MarkerType.CheckPoint);
            set
            {
                // The checkpoint id decides which markers FillState subscribes to, so a change has
                // to be reported to rebuild subscriptions.
                if (selectAnimationsHelper.TryChangeMarkerId(MarkerType.CheckPoint, value))
                {
                    ModelChangedPartial();
                }
            }
        }

        [YuzuMember]
        [TangerineDropDownListPropertyEditor("TangerineListMarkerIds")]
        [Obsolete("Yuzu Only")]
        [TangerineTooltip("Маркер, который нужно запустить после контрольного маркера.\n\nThe marker to run after the check marker.")]
        public string Marker1Id { get => selectAnimationsHelper.GetMarkerId(MarkerType.Marker1); set => selectAnimationsHelper.SetMarkerId(MarkerType.Marker1, value); }
        [YuzuMember]
        [TangerineDropDownListPropertyEditor("TangerineListMarkerIds")]
        [Obsolete("Yuzu Only")]
        [TangerineTooltip("Маркер, который нужно запустить после контрольного маркера.\n\nThe marker to run after the check marker.")]
        public string Marker2Id { get => selectAnimationsHelper.GetMarkerId(MarkerType.Marker2); set => selectAnimationsHelper.SetMarkerId(MarkerType.Marker2, value); }
        [YuzuMember]
        [TangerineDropDownListPropertyEditor("TangerineListMarkerIds")]
        [Obsolete("Yuzu Only")]
        [TangerineTooltip("Маркер, который нужно запустить после контрольного маркера.\n\nThe marker to run after the check marker.")]
        public string Marker3Id { get => selectAnimationsHelper.GetMarkerId(MarkerType.Marker3); set => selectAnimationsHelper.SetMarkerId(MarkerType.Marker3, value); }
        [YuzuMember]
        [TangerineDropDownListPropertyEditor("TangerineListMarkerIds")]
        [Obsolete("Yuzu Only")]
        [TangerineTooltip("Маркер, который нужно запустить после контрольного маркера.\n\nThe marker to run after the check marker.")]
        public string Marker4Id { get => selectAnimationsHelper.GetMarkerId(MarkerType.Marker4); set => selectAnimationsHelper.SetMarkerId(MarkerType.Marker4, value); }
        [YuzuMember]
        [TangerineDropDownListPropertyEditor("TangerineListMarkerIds")]
        [Obsolete("Yuzu Only")]
        [TangerineTooltip("Маркер, который нужно запустить после контрольного маркера.\n\nThe marker to run after the check marker.")]
        public string Marker5Id { get => selectAnimationsHelper.GetMarkerId(MarkerType.Marker5); set => selectAnimationsHelper.SetMarkerId(MarkerType.Marker5, value); }
        [YuzuMember]
        [TangerineDropDownListPropertyEditor("TangerineListMarkerIds")]
        [Obsolete("Yuzu Only")]
        [TangerineTooltip("Маркер, который нужно запустить после контрольного маркера.\n\nThe marker to run after the check marker.")]
        public string Marker6Id { get => selectAnimationsHelper.GetMarkerId(MarkerType.Marker6); set => selectAnimationsHelper.SetMarkerId(MarkerType.Marker6, value); }

        /// <summary>
        /// Items added here get the shared helper through the CollectionChanged handler set up in
        /// the constructor.
        /// </summary>
        [YuzuMember]
        [TangerineTooltip("Список дополнительных маркеров, которые нужно запустить после контрольного маркера.\n\nThe additional markers to run after the check marker.")]
        public System.Collections.ObjectModel.ObservableCollection<MarkerDescription> AdditionalMarkers { get; private set; } = new System.Collections.ObjectModel.ObservableCollection<MarkerDescription>();

        /// <summary>
        /// Random is the default when the value is not set.
        /// </summary>
        private Type choiceType = Type.Random;
        [YuzuMember]
        [TangerineTooltip("Тип запуска маркеров.\nSelected - запускать выбранный маркер по индексу из доступных.\nNext - запускать маркера по очереди.\nRandom - запускать случайный маркер.\n\nMarker launch type.\n1 Selected - launch the selected marker by index from the available ones.\n2 Next - launch markers one by one.\n3 Random - launch a random marker.")]
        public Type ChoiceType
        {
            get => choiceType;
            [Obsolete("Yuzu Only")]
            set => choiceType = value;
        }

        /// <summary>
        /// One-based: 1 selects the first available candidate.
        /// </summary>
        private int specificMarkerNumber = 1;
        [YuzuMember]
        [TangerineTooltip("Номер запускаемого маркера. Работает при ChoiceType == Specific.\n\nThe number of the marker to launch. Works when ChoiceType == Specific.")]
        public int SpecificMarkerNumber
        {
            get => specificMarkerNumber;
            [Obsolete("Yuzu Only")]
            set => specificMarkerNumber = value;
        }

        /// <summary>
        /// Null conditions mean the slot is always a candidate. Conditions are checked at trigger
        /// time, not at subscription time.
        /// </summary>
        [YuzuMember]
        [TangerineTooltip("Условия, которые должны проходить, чтобы маркер попал в анализ выбора\nConditions that must pass for a marker to be included in the selection analysis")]
        public AvailabilityConditions Marker1Conditions { get; [Obsolete("Yuzu Only")] set; }

        [YuzuMember]
        [TangerineTooltip("Условия, которые должны проходить, чтобы маркер попал в анализ выбора\nConditions that must pass for a marker to be included in the selection analysis")]
        public AvailabilityConditions Marker2Conditions { get; [Obsolete("Yuzu Only")] set; }

        [YuzuMember]
        [TangerineTooltip("Условия, которые должны проходить, чтобы маркер попал в анализ выбора\nConditions that must pass for a marker to be included in the selection analysis")]
        public AvailabilityConditions Marker3Conditions { get; [Obsolete("Yuzu Only")] set; }

        [YuzuMember]
        [TangerineTooltip("Условия, которые должны проходить, чтобы маркер попал в анализ выбора\nConditions that must pass for a marker to be included in the selection analysis")]
        public AvailabilityConditions Marker4Conditions { get; [Obsolete("Yuzu Only")] set; }

        [YuzuMember]
        [TangerineTooltip("Условия, которые должны проходить, чтобы маркер попал в анализ выбора\nConditions that must pass for a marker to be included in the selection analysis")]
        public AvailabilityConditions Marker5Conditions { get; [Obsolete("Yuzu Only")] set; }

        [YuzuMember]
        [TangerineTooltip("Условия, которые должны проходить, чтобы маркер попал в анализ выбора\nConditions that must pass for a marker to be included in the selection analysis")]
        public AvailabilityConditions Marker6Conditions { get; [Obsolete("Yuzu Only")] set; }

        /// <summary>
        /// Readonly and created in the constructor. It is passed to every additional marker
        /// description.
        /// </summary>
        private readonly SelectAnimationsHelper<MarkerType> selectAnimationsHelper;

        public override void OnBuilt()
        {
            base.OnBuilt();
            // Starts the OnBuilt condition of the fill-state helper once base building is done.
            fillStateHelper.Start(Condition.OnBuilt);
        }

        private void CleanState()
        {
            // Отписываемся от всех маркеров
            foreach (Marker marker in markersForSubscription)
            {
                // Removal is attempted only when the marker has a CustomAction attached.
                if (marker.CustomAction != null)
                {
                    marker.CustomAction -= StartAnimation;
                }
            }
            // Clearing the list and resetting the index leaves no stale subscriptions and makes a
            // later Next rotation restart from the first candidate.
            markersForSubscription.Clear();
            currentAnimationNumber = -1;
        }

        private void FillState(bool animated)
        {
            CleanState();
            // The checkpoint id is read before looking up the animation; an empty id means there
            // is nothing to listen for.
            var nextMarkerId = selectAnimationsHelper.GetMarkerId(MarkerType.CheckPoint);

            // If the owner has no animation with the helper's AnimationId, or the checkpoint is
            // unset, no subscription is made. The state was already cleaned above.
            if (!GetNodeOwner().Animations.TryFind(selectAnimationsHelper.AnimationId, out var animation) ||
                string.IsNullOrEmpty(nextMarkerId))
            {
                return;
            }

            // Для всех маркеров анимации с именем nextMarkerId подключаемся к Action, чтобы запустить следущий маркер.
            foreach (var markerAct in animation.Markers.Where(marker => marker.Id == nextMarkerId))
            { 
                // Every marker with the matching id is subscribed, so an animation with two
                // checkpoint markers of the same id triggers StartAnimation twice per pass.
                markerAct.CustomAction += StartAnimation;
                markersForSubscription.Add(markerAct);
            }
        }

        /// <summary>
        /// Runs when a checkpoint marker fires. Candidates are rebuilt each time, so condition
        /// results and slot edits take effect on the next trigger.
        /// </summary>
        private void StartAnimation()
        {
            markers.Clear();
            foreach (var markerType in MarkerTypes)
            {
                var markerId = selectAnimationsHelper.GetMarkerId(markerType);
                // Empty slots are skipped and do not take an index, so with Marker1 empty and
                // Marker2 set, Marker2 becomes index 0.
                if (string.IsNullOrEmpty(markerId))
                {
                    continue;
                }

                // CheckPoint maps to null, but it never reaches this switch because MarkerTypes
                // does not contain it.
                var markerConditions = markerType switch
                {
                    MarkerType.Marker1 => Marker1Conditions,
                    MarkerType.Marker2 => Marker2Conditions,
                    MarkerType.Marker3 => Marker3Conditions,
                    MarkerType.Marker4 => Marker4Conditions,
                    MarkerType.Marker5 => Marker5Conditions,
                    MarkerType.Marker6 => Marker6Conditions,
                    _ => null
                };

                // A fresh DefaultNodesContextSeeker built from the current owner is used for each
                // check.
                if (markerConditions is null ||
                    markerConditions.CheckImmediately(new DefaultNodesContextSeeker(GetNodeOwner())))
                {
                    markers.Add(markerId);
                }
            }

            foreach (var additionalMarker in AdditionalMarkers)
            {
                var conditions = additionalMarker.MarkerConditions;

                // Same rule as the fixed slots: no conditions means the entry is always included.
                if (conditions is null ||
                    conditions.CheckImmediately(new DefaultNodesContextSeeker(GetNodeOwner())))
                {
                    markers.Add(additionalMarker.MarkerId);
                }
            }

            // With no candidates nothing runs, and currentAnimationNumber keeps its previous
            // value.
            if (markers.Count <= 0)
            {
                return;
            }

            // Выбор какой маркер будет запущен.

            // По индексу (specificMarkerNumber - 1)
            switch (ChoiceType)
            {
                // Example: with 3 candidates, SpecificMarkerNumber 2 gives index 1, while 0 or 5
                // falls back to index 0.
                case Type.Specific:
                {
                    // Если в индексе есть ошибка, то значение привоодится к 0.
                    currentAnimationNumber = SpecificMarkerNumber > markers.Count ||
                                             SpecificMarkerNumber < 1
                        ? 0
                        : SpecificMarkerNumber - 1;
                    break;
                }
                // Следующий
                case Type.Next:
                {
                    // Example: with 3 candidates, successive triggers give 0, 1, 2, 0. If the
                    // candidate count shrinks, an index at or past the new count wraps to 0.
                    currentAnimationNumber++;
                    if (currentAnimationNumber >= markers.Count)
                    {
                        currentAnimationNumber = 0;
                    }
                    break;
                }

                // Случайный
                case Type.Random:
                {
                    // The bounds passed are 0 and Count - 1, so one candidate always gives index
                    // 0.
                    currentAnimationNumber = Mathf.RandomInt(0, markers.Count - 1);
                    break;
                }
                // First, and any value outside the enum, always run the first available candidate.
                case Type.First:
                default:
                    currentAnimationNumber = 0;
                    break;
            }

            // Запускается маркер.
            selectAnimationsHelper.TryRunContinuousAnimation(markers[currentAnimationNumber], AnimationExtensions.StartMode.Always);
        }

        public RedirectOnMarkerMember()
        {
            // The helper is created with whatever owner is available now. OnOwnerChanged passes it
            // each later owner.
            var e = GetNodeOwner();
            selectAnimationsHelper = new SelectAnimationsHelper<MarkerType>(e);
            // Hands the shared helper to each newly added description so its marker list comes
            // from the same animation. Removed items keep their reference.
            AdditionalMarkers.CollectionChanged += (sender, args) =>
            {
                // NewItems is null for changes that add nothing, such as removals, so there is
                // nothing to hand out.
                if (args.NewItems == null)
                {
                    return;
                }
                foreach (MarkerDescription markerDescription in args.NewItems)
                {
                    markerDescription?.ProvideAnimationHelper(selectAnimationsHelper);
                }
            };
            // Must run in the constructor so that fillStateHelper exists before OnBuilt or
            // OnOwnerChanged use it.
            CtorPartial();
        }

        public IEnumerable<(string, object)> TangerineListAnimationIds() => selectAnimationsHelper.TangerineListAnimationIds();

        /// <summary>
        /// The flag passed to the helper is the same one each MarkerDescription uses for its own
        /// list.
        /// </summary>
        public IEnumerable<(string, object)> TangerineListMarkerIds() => selectAnimationsHelper.TangerineListMarkerIds(true);

        protected override void OnOwnerChanged()
        {
            base.OnOwnerChanged();
            var e = GetNodeOwner();
            // The helper is updated before the fill-state conditions, so FillState finds
            // animations on the new owner.
            selectAnimationsHelper.OnOwnerChanged(e);
            OnOwnerChangedPartial();
        }

        private void CtorPartial()
        {
            // Only the fill and clean callbacks are supplied. Start and restart hooks are left
            // null.
            fillStateHelper = new FillStateHelper<Condition>(
                true,
                false,
                onFillState: FillState,
                onStartState: null,
                onCleanState: CleanState,
                onRestartState: null,
                null
            );
        }

        private void OnOwnerChangedPartial()
        {
            var owner = GetNodeOwner();
            // The in-game condition is started only for an owner that IsInGamePattern accepts, and
            // stopped otherwise, including when the owner is null.
            if (owner is not null && IsInGamePattern.IsInGame(owner, false))
            {
                fillStateHelper.Start(Condition.OnInGameOwnerChanged);
            }
            else
            {
                fillStateHelper.Stop(Condition.OnInGameOwnerChanged);
            }

            // Independent of the in-game check: any non-null owner starts this condition.
            if (owner is not null)
            {
                fillStateHelper.Start(Condition.OnOwnerChanged);
            }
            else
            {
                fillStateHelper.Stop(Condition.OnOwnerChanged);
            }

        }

        private void ModelChangedPartial()
        {
            // Passes the model change to the fill-state helper. Its arguments are null and false.
            fillStateHelper.ModelChanged(null, false);
        }
    }
}
