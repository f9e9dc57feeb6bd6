/*
 * Runs a phased animation inside a scene, one that waits for the player at set moments, by passing
 * nearly all of its work to an InteractivePhasedHelper built in the constructor. The component
 * forwards its lifecycle callbacks (OnBuilt, OnInGameOwnerChanged), its Start/Next trigger values,
 * done-change subscriptions and progress events to that helper, and hands it this instance so the
 * helper can reach the owner and settings. While the owner is in game, a task stored on the owner
 * loops the helper's OnTask coroutine every frame. Animation names and continue-button ids live in
 * plain fields, lockers and skip widgets in reference helpers. Three of these settings are locked
 * against external edits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Lime;

namespace Cyvinix.Core1.Common.InteractivePhased
{
    [TangerineRegisterComponent]
    [TangerineTooltip("Позволяет запускать фазированную (с ожиданием реакции игрока в нужных моментах) анимацию\n" +
                      "локально в внутри сцены" +
                      "\nAllows you to run phased (waiting for the player's reaction at the right moments) animation\n" +
                      "locally inside the scene")]
    [TangerineMenuPath("Input/")]
    public class InteractivePhasedComponent :
        CitronComponent<InteractivePhasedComponent>,
        ITriggerable, IInteractivePhasedTarget, IPropertyLocker
    {
        /// <summary>
        /// Defaults to "Main" through the backing field. The setter carries an Obsolete mark, so
        /// ordinary code that assigns it gets a warning and only the serializer is meant to call
        /// it.
        /// </summary>
        [TangerineInspect]
        [TangerineStaticProperty]
        [TangerineTooltip("Идентификатор анимации таймлайн которой будет эдванситься пофазно\n" +
                          "The identifier of the animation timeline which will be advanced in phases")]
        public string AnimationName
        {
            get => animationName;
            [System.Obsolete("Yuzu Only")] set => animationName = value;
        }

        [TangerineInspect]
        [TangerineStaticProperty]
        [TangerineTooltip("Идентификаторы анимаций, которые будут адванситься пофазно после основной\n" +
                          "при реатаче овнера.\n" +
                          "\n" +
                          "The identifiers of the animations, which will be advanced in phases after reattach owner.")]
        public List<string> AdditionalAnimationNames
        {
            get => additionalAnimationNames;
            [System.Obsolete("Yuzu Only")] set => additionalAnimationNames = value;
        }

        /// <summary>
        /// Defaults to "Continue" through the backing field.
        /// </summary>
        [TangerineInspect]
        [TangerineStaticProperty]
        [TangerineTooltip(
            "Кнопки, которые надо нажать, чтобы перейти на следующую фазу.\n" +
            "Если все кнопки невидимы или выключены, то переход в следующую фазу происходит автоматически.\n" +
            "Если все кнопки выключены (а не только невидимы), то просиходит переход в следующую фазу и\n" +
            "одновременно эта фаза полностью пропускается.\n" +
            "List of buttons that must be pressed to proceed to the next phase.\n" +
            "If all buttons are invisible or disabled,\n" +
            "then the transition to the next phase is carried out automatically.\n" +
            "If all buttons are turned off (and not just invisible),\n" +
            "then a transition to the next phase occurs and at the same time it is completely skipped.")]
        public string ContinueButtonsId
        {
            get => continueButtonsId;
            [System.Obsolete("Yuzu Only")] set => continueButtonsId = value;
        }

        /// <summary>
        /// Starts as an empty list and can be replaced only from inside the class. It is also one
        /// of the three properties locked for external edits.
        /// </summary>
        [TangerineInspect]
        [TangerineStaticProperty]
        [TangerineTooltip("См. ContinueButtonsId, это дополнительный список идентфикаторов кнопок к одному " +
                          "ContinueButtonsId" +
                          "\nSee ContinueButtonsId, this is an optional list of button ids to one ContinueButtonsId")]
        public List<string> AdditionalContinueButtonIds { get; private set; } = new List<string>();

        /// <summary>
        /// The setter never swaps the readonly helper object. It syncs the helper built in the
        /// constructor with the assigned value, so any reference to the original helper stays
        /// valid.
        /// </summary>
        [global::Yuzu.YuzuMember]
        [System.Obsolete("Yuzu Only")]
        [TangerineTooltip("Список реализаций IInteractivePhasedLocker (например, InteractivePhasedLockerConditionComponent).\n" +
                          "Если хоть один Locker из этого списка Enabled, то автопереход в следующую фазу не произойдет,\n" +
                          "и будет дожидаться, когда все Locker танет не Enabled." +
                          "\nList of IInteractivePhasedLocker implementations" +
                          "\n(for example, InteractivePhasedLockerConditionComponent).\n" +
                          "If at least one Locker from this list is Enabled,\n" +
                          "then auto-transition to the next phase will not occur,\n" +
                          "and will wait until all Locker is not Enabled.")]
        public LimeReferenceHelper<IInteractivePhasedLocker> LockersReference
        {
            get => lockersReferenceHelper;
            set => lockersReferenceHelper.SyncSetWith(value);
        }

        [global::Yuzu.YuzuMember]
        [TangerineInspect]
        [TangerineStaticProperty]
        [System.Obsolete("Yuzu Only")]
        [TangerineTooltip("Список виджетов, клик по которым, вызывает пропус активной\n" +
                          "(анимация идет по фазе) фазы и переход в следующую.\n" +
                          "A list of widgets, clicking on which causes the skipping of the active\n" +
                          "(animation is in phase) phase and transition to the next.")]
        public LimeReferenceHelper<Widget> SkipWidgetReference
        {
            get => skipWidgetReferenceHelper;
            set => skipWidgetReferenceHelper.SyncSetWith(value);
        }

        /// <summary>
        /// The per-frame task that runs the helper's coroutine. It is null whenever the owner is
        /// absent or not in game.
        /// </summary>
        Task task;

        /// <summary>
        /// The node whose task list holds <see cref="task"/>.
        /// </summary>
        Node taskOwner;

        /// <summary>
        /// The trigger property. Keyframed values reach OnTrigger, which passes Start or Next on to
        /// the helper.
        /// </summary>
        [Trigger]
        [TangerineKeyframeColor(17)]
        public InteractivePhasedComponentAction Action { get; set; }

        private string animationName = "Main";
        private List<string> additionalAnimationNames = new List<string>();
        private string continueButtonsId = "Continue";

        public enum InteractivePhasedComponentAction
        {
            Start,
            Next,
        }

        /// <summary>
        /// The reference helpers are created once in the constructor and are never replaced
        /// afterwards. Their setters sync contents instead.
        /// </summary>
        private readonly LimeReferenceHelper<IInteractivePhasedLocker> lockersReferenceHelper;
        private readonly InteractivePhasedHelper<InteractivePhasedComponent> phasedHelper;
        private readonly LimeReferenceHelper<Widget> skipWidgetReferenceHelper;

        public InteractivePhasedComponent()
        {
            // Lockers are resolved with the Descendants path type and a null second argument. Skip
            // widgets below use the Relative path type with "Skip" in that position.
            lockersReferenceHelper =
                new LimeReferenceHelper<IInteractivePhasedLocker>(this, null, ReferenceTargetPathTypeEnum.Descendants,
                    false,
                    true);
            skipWidgetReferenceHelper =
                new LimeReferenceHelper<Widget>(this, "Skip", ReferenceTargetPathTypeEnum.Relative,
                    false,
                    false, string.Empty);
            // Created after both reference helpers, so they already exist when the helper receives
            // this instance.
            phasedHelper = new InteractivePhasedHelper<InteractivePhasedComponent>(this);
            CtorPartial();
        }

        protected override void OnInGameOwnerChanged()
        {
            base.OnInGameOwnerChanged();

            // The per-frame task runs only when the owner is actually in game. Any earlier task
            // is first removed from the node that holds it.
            taskOwner?.Tasks.Remove(task);
            task = null;
            taskOwner = null;
            // Checks for null before asking whether the owner is in game. A task is created only
            // when both checks pass.
            if (Owner is { } && IsInGamePattern.IsInGame(Owner, false))
            {
                task = Owner.Tasks.Add(OnTask);
                taskOwner = Owner;
            }

            // Runs after the task state is updated, so the helper sees the new owner with the task
            // already in place.
            phasedHelper.OnInGameOwnerChanged();
        }

        protected override void OnBuilt()
        {
            base.OnBuilt();
            phasedHelper.OnBuilt();
        }

        public void OnTrigger(string property, object value, double animationTimeCorrection = 0.0)
        {
            // Uses a substring match, so any property whose name contains "Action" passes. Values
            // that are not InteractivePhasedComponentAction are then dropped by the type pattern
            // below.
            if (!property.Contains("Action"))
            {
                return;
            }

            if (value is InteractivePhasedComponentAction action)
            {
                // An enum value with no case here does nothing.
                switch (action)
                {
                    case InteractivePhasedComponentAction.Start:
                        phasedHelper.Start();
                        break;
                    case InteractivePhasedComponentAction.Next:
                        phasedHelper.Next(false);
                        break;
                }
            }
        }

        /// <summary>
        /// Loops forever. Each pass yields the helper's OnTask result, which Lime runs as a nested
        /// coroutine, then yields null to wait one update before asking the helper again.
        /// </summary>
        IEnumerator<object> OnTask()
        {
            while (true)
            {
                yield return phasedHelper.OnTask();
                yield return null;
            }
        }

        /// <summary>
        /// Callbacks are stored by the helper, so Unsubscribe must go through the same component to
        /// remove them.
        /// </summary>
        public void Subscribe(System.Action onDoneChanged)
        {
            phasedHelper.Subscribe(onDoneChanged);
        }

        public void Unsubscribe(System.Action onDoneChanged)
        {
            phasedHelper.Unsubscribe(onDoneChanged);
        }

        /// <summary>
        /// Handlers are attached straight to the helper's event, and this property stores none of
        /// them itself.
        /// </summary>
        public event Func<string, float, IEnumerator<object>> ProgressChangedFloat
        {
            add => phasedHelper.ProgressChangedFloat += value;
            remove => phasedHelper.ProgressChangedFloat -= value;
        }

        public event Func<string, int, IEnumerator<object>> ProgressChangedInt
        {
            add => phasedHelper.ProgressChangedInt += value;
            remove => phasedHelper.ProgressChangedInt -= value;
        }

        public bool IsCurrentSequenceDone => phasedHelper.IsCurrentSequenceDone;

        /// <summary>
        /// Edits from inside the object are never locked. External edits are locked only for
        /// AnimationName, ContinueButtonsId and AdditionalContinueButtonIds.
        /// </summary>
        bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
        {
            if (!isExternal)
            {
                return false;
            }

            switch (propertyName)
            {
                case nameof(AnimationName):
                    return true;
                case nameof(ContinueButtonsId):
                    return true;
                case nameof(AdditionalContinueButtonIds):
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the current Owner, which is null while the component is detached.
        /// </summary>
        Node IInteractivePhasedTarget.GetOwner() => Owner;

        private void CtorPartial()
        {
        }
    }
}
