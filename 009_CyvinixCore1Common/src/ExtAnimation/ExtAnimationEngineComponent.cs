/*
 * Switches animations on the owner node to ExtAnimationEngine and back to DefaultAnimationEngine,
 * depending on whether settings apply to each one. Settings are resolved by animation Id: a
 * CustomSettings entry wins, otherwise DefaultSettings is used while DefaultSettingsEnabled is
 * true, otherwise the animation gets none. A FillStateHelper, started and stopped from OnBuilt and
 * OnInGameOwnerChanged, calls OnFillStateInner to redo the engine swap. Per-animation runtime
 * state is cached by Id and created on first request through EnsureRuntimeStateFor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lime;
using Yuzu;
using Cyvinix.Core1.Common.CyvinixLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using static Cyvinix.Core1.Common.Extensions.AnimationExtensions;
using static Cyvinix.Core1.Common.Extensions.AnimationExtensions.StartMode;
using static Cyvinix.Core1.Common.Extensions.AnimationExtensions.BlendingType;

namespace Cyvinix.Core1.Common.ExtAnimation
{
    [TangerineRegisterComponent]
    [TangerineMenuPath("Animation/")]
    [TangerineTooltip("Подменяет AnimationEngine, давая возможность увеличить количество настроек\nпо запуску анимации от триггеров и из кода\nReplaces AnimationEngine, making it possible to increase the number of settings\nfor starting animation from triggers and from code")]
    public class ExtAnimationEngineComponent : CyvinixComponent<ExtAnimationEngineComponent>
    {        
        /// <summary>
        /// Keyed by animation Id, with a null Id stored under "". Entries are only added, never
        /// removed, so a state outlives any engine swap or re-fill.
        /// </summary>
        private readonly Dictionary<string, ExtAnimationEngine.AnimationRuntimeState> runtimeStates = new Dictionary<string, ExtAnimationEngine.AnimationRuntimeState>();
        /// <summary>
        /// Records exactly which animations this component moved to ExtAnimationEngine, so the next
        /// fill can put only those back on the default engine.
        /// </summary>
        private readonly List<Animation> appliedAnimations = new List<Animation>();
        /// <summary>
        /// Driven by the OnBuilt and OnInGame hierarchy conditions and given OnFillStateInner as
        /// its fill callback.
        /// </summary>
        private readonly FillStateHelper<FillStateHelperPredefinedEnums.HierarchyDependentComponent> fillStateHelper;

        /// <summary>
        /// When false, an animation with no CustomSettings entry is not switched and keeps
        /// animating through the default engine.
        /// </summary>
        [YuzuMember]
        [TangerineStaticProperty]
        [TangerineTooltip("Включены ли настройки по умолчанию, если - нет, то в случае\nесли для анимация не определены CustomSettings, то анимирование\nбудет происходить так, как если бы никакого ExtAnimationEngine\nзадано бы не было\nAre the default settings enabled, if not, then if CustomSettings\nare not defined for the animation, the animation will proceed as\nif no ExtAnimationEngine were set")]
        public bool DefaultSettingsEnabled
        {
            get => defaultSettingsEnabled;
            // The setter only stores the field. Animations are not re-switched until the next
            // fill, so changing this at runtime has no effect on engines until then.
            [Obsolete("Yuzu Only")]
            set => defaultSettingsEnabled = value;
        }

        [YuzuMember]
        [TangerineStaticProperty]
        [TangerineTooltip("Настройки анимирования для всех анимаций и запусков, берутся они\nесли не заданы CustomSettings для анимации\nAnimation settings for all animations and launches, they are taken\nif CustomSettings for animation are not set")]
        public AnimationSettings DefaultSettings
        {
            get => defaultSettings;
            [Obsolete("Yuzu Only")]
            set => defaultSettings = value;
        }

        /// <summary>
        /// Keys are animation Ids, and an animation with a null Id matches key "". A matching entry
        /// is used even when DefaultSettingsEnabled is false.
        /// </summary>
        [YuzuMember]
        [TangerineStaticProperty]
        [TangerineTooltip("Кастомные настройки для конкретной анимации по ее названию, если они заданы,\nто будут взяты они, иначе DefaultSettings\nCustom settings for a specific animation by its name, if they are specified,\nthey will be taken, otherwise DefaultSettings")]
        public Dictionary<string, AnimationSettings> CustomSettings
        {
            get => customSettings;
            [Obsolete("Yuzu Only")]
            set => customSettings = value;
        }

        /// <summary>
        /// With these defaults, every animation on the owner is switched to ExtAnimationEngine
        /// using a fresh AnimationSettings.
        /// </summary>
        private bool defaultSettingsEnabled = true;
        private AnimationSettings defaultSettings = new AnimationSettings();
        private Dictionary<string, AnimationSettings> customSettings = new Dictionary<string, AnimationSettings>();

        public ExtAnimationEngineComponent()
        {
            fillStateHelper = new FillStateHelper<FillStateHelperPredefinedEnums.HierarchyDependentComponent>(
                true,
                true,
                onFillState: OnFillStateInner);
        }

        /// <summary>
        /// Serializable, editor-facing form of the settings. TryGetAnimationSettingsFor copies all
        /// seven of its values into an ExtAnimationEngine.AnimationSettings.
        /// </summary>
        public class AnimationSettings
        {            
            /// <summary>
            /// Defaults are IgnoreSameMarker, Manual blending and separator "To". Both batch
            /// providers start as null, and the two enums start at their default values.
            /// </summary>
            private StartMode startMode = IgnoreSameMarker;
            private BlendingType blendingType = BlendingType.Manual;
            /// <summary>
            /// With "To", going from marker Idle to marker Run looks for a transition marker named
            /// IdleToRun, following the tooltip's [FromMarker]To[ToMarker] format.
            /// </summary>
            private string manualBlendingSeparator = "To";
            private IBatchProvider blendingBatchProvider;
            private IBatchProvider restoreBatchProvider;
            private AnimationExtensions.TriggersInvocationMode restoreInvocationMode;
            private ExtAnimationEngine.QueueType queueType;

            [YuzuMember]
            [TangerineStaticProperty]
            [TangerineTooltip("Режим запуска анимаций при изменений условий.\nАнимация будет запущена только при старте виджета,\nне выйдет из первой активации, или всегда.\n\nThe mode of launching animations when conditions change.\nThe animation will be launched only at the start of the widget,\nwill not exit from the first activation, or always.")]
            public StartMode StartMode
            {
                get => startMode;
                [Obsolete("Yuzu Only")]
                set => startMode = value;
            }

            [YuzuMember]
            [TangerineStaticProperty]
            [TangerineTooltip("Режим смешивания анимаций.\nManual - будет искать переходный маркер от запущенного к желаемому\nв формате имени [FromMarker]To[ToMarker]\nAnimation Blending Mode\nManual - will search for a transitional marker from the launched to the desired one\nin the format of the name [FromMarker]To[ToMarker]")]
            public BlendingType BlendingType
            {
                get => blendingType;
                [Obsolete("Yuzu Only")]
                set => blendingType = value;
            }

            [YuzuMember]
            [TangerineStaticProperty]
            [TangerineTooltip("Разделитель в названии переходного маркера при BlendingType.Manual\nSeparator in the name of the transition marker at BlendingType.Manual")]
            public string ManualBlendingSeparator
            {
                get => manualBlendingSeparator;
                [Obsolete("Yuzu Only")]
                set => manualBlendingSeparator = value;
            }

            [YuzuMember]
            [TangerineStaticProperty]
            [TangerineTooltip("Задает источник номера батча. Чаще всего - это номер текущего кадра игры.\nТребуется для того, чтобы анимация не прыгала, если во время одного кадра\nпроизошло несколько изменений состояний подряд. Тогда система постарается\nсделать так, чтобы в итоге запустилась анимация только для самого\nпоследнего состояния.\n\nSpecifies the source of the batch number. Most often, this is the number\nof the current game frame. It is required so that the animation does not\njump if several state changes occur in a row during one frame. Then the\nsystem will try to make sure that, as a result, the animation starts only\nfor the most recent state.")]
            public IBatchProvider BlendingBatchProvider
            {
                get => blendingBatchProvider;
                [Obsolete("Yuzu Only")]
                set => blendingBatchProvider = value;
            }
            
            [YuzuMember]
            [TangerineStaticProperty]
            [TangerineTooltip("Батчинг для восстановления самой первой анимации, работавшей на начало кадра,\nесли в итоге за кадр вернулись к ней.\nСоздает нагрузку, использовать когда действительно нужен.\nЗадает источник номера батча. Чаще всего - это номер текущего кадра игры.\nТребуется для того, чтобы анимация не прыгала, если во время одного кадра\nпроизошло несколько изменений состояний подряд. Тогда система постарается\nсделать так, чтобы в итоге запустилась анимация только для самого\nпоследнего состояния.\n\nBatching to restore the very first animation that worked at the beginning of the frame,\nif eventually returned to it for the frame.\nBuilds a load, use it when you really need it.\nSpecifies the source of the batch number. Most often, this is the number\nof the current game frame. It is required so that the animation does not\njump if several state changes occur in a row during one frame. Then the\nsystem will try to make sure that, as a result, the animation starts only\nfor the most recent state.")]
            public IBatchProvider RestoreBatchProvider
            {
                get => restoreBatchProvider;
                [Obsolete("Yuzu Only")]
                set => restoreBatchProvider = value;
            }

            [YuzuMember]
            [TangerineStaticProperty]
            [TangerineTooltip("Как происходит перемотка при восстановлении анимации из-за батчинга в кадре.\nТяжело, но надежно, или легковесно, но с возможными расхождениями.\nHow the rewind occurs when the animation is restored due to batching in the frame.\nHeavy, but reliable, or lightweight, but with possible discrepancies.")]
            public AnimationExtensions.TriggersInvocationMode RestoreInvocationMode
            {
                get => restoreInvocationMode;
                [Obsolete("Yuzu Only")]
                set => restoreInvocationMode = value;
            }

            [YuzuMember]
            [TangerineStaticProperty]
            [TangerineTooltip("Режим откладывания анимации в очередь, если уже есть запущенная:\nNone - ничего не делать\nOnlyLastWithTruncation - добавить в очередь, и все, что в ней было удалить,\nпри этом убрать очередь совсем, если текущий маркер и так равен требуемому\nThe mode of postponing the animation in the queue, if there is already one running:\nNone - do nothing\nOnlyLastWithTruncation - add to the queue, and everything that was in it to be deleted,\nwhile removing the queue altogether, if the current marker is already equal to the required one")]
            public ExtAnimationEngine.QueueType QueueType
            {
                get => queueType;
                [Obsolete("Yuzu Only")]
                set => queueType = value;
            }

            public AnimationSettings() { }
        }

        /// <summary>
        /// Builds a new result on each call from the values read at that moment, so edits to the
        /// settings objects show up on the next call. For example, with CustomSettings holding
        /// "Show" and DefaultSettingsEnabled false, Id "Show" returns true with its custom values,
        /// while Id "Hide" returns false.
        /// </summary>
        public bool TryGetAnimationSettingsFor(Animation animation, out ExtAnimationEngine.AnimationSettings result)
        {
            // Dictionary lookups throw on a null key, so a null Id is mapped to "" before the
            // lookup.
            string animationId = animation.Id ?? "";
            if (CustomSettings.TryGetValue(animationId, out var animationSettings))
            {
                result = new ExtAnimationEngine.AnimationSettings(
                    startMode: animationSettings.StartMode,
                    blendingType: animationSettings.BlendingType,
                    blendingBatchProvider: animationSettings.BlendingBatchProvider,
                    manualBlendingSeparator: animationSettings.ManualBlendingSeparator,
                    restoreBatchProvider: animationSettings.RestoreBatchProvider,
                    restoreInvocationMode: animationSettings.RestoreInvocationMode,
                    queueType: animationSettings.QueueType);
                return true;
            }
            else if (!DefaultSettingsEnabled)
            {
                // result carries no usable settings here, so callers must check the return value
                // before reading it.
                result = default;
                return false;
            }
            else
            {
                result = new ExtAnimationEngine.AnimationSettings(
                    startMode: DefaultSettings.StartMode,
                    blendingType: DefaultSettings.BlendingType,
                    blendingBatchProvider: DefaultSettings.BlendingBatchProvider,
                    manualBlendingSeparator: DefaultSettings.ManualBlendingSeparator,
                    restoreBatchProvider: DefaultSettings.RestoreBatchProvider,
                    restoreInvocationMode: DefaultSettings.RestoreInvocationMode,
                    queueType: DefaultSettings.QueueType);
                return true;
            }
        }

        /// <summary>
        /// Lazily creates one state per Id. Two animations with the same Id, or both with a null
        /// Id, share a single state object.
        /// </summary>
        public ExtAnimationEngine.AnimationRuntimeState EnsureRuntimeStateFor(Animation animation)
        {
            string animationId = animation.Id ?? "";
            if (runtimeStates.TryGetValue(animationId, out var state))
                return state;
            state = new ExtAnimationEngine.AnimationRuntimeState();
            runtimeStates[animationId] = state;
            return state;
        }

        /// <summary>
        /// The base call runs first, then the OnBuilt condition is reported to the helper.
        /// </summary>
        protected override void OnBuilt()
        {
            base.OnBuilt();
            fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyDependentComponent.OnBuilt);
        }

        protected override void OnInGameOwnerChanged()
        {
            base.OnInGameOwnerChanged();
            // A null Owner counts as not in game, so the OnInGame condition is stopped.
            if (Owner?.IsInGame() ?? false)
                fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyDependentComponent.OnInGame);
            else
                fillStateHelper.Stop(FillStateHelperPredefinedEnums.HierarchyDependentComponent.OnInGame);
        }
        
        /// <summary>
        /// Reverts every animation switched by the previous fill before scanning again. This keeps
        /// repeated calls from stacking, and it undoes switches on animations that were removed
        /// from the owner or no longer have applicable settings.
        /// </summary>
        private void OnFillStateInner(bool animated)
        {
            foreach (var animation in appliedAnimations)
                animation.AnimationEngine = DefaultAnimationEngine.Instance;
            // Cleared before rebuilding, so the list matches only the current pass.
            appliedAnimations.Clear();
            
            // Returning after the revert means a component without an owner leaves no animation on
            // ExtAnimationEngine.
            if (Owner == null)
                return;
            // Animations that fail the settings check are left untouched. For example, with
            // DefaultSettingsEnabled false and CustomSettings holding only "Show", only the
            // animation with Id "Show" is switched.
            foreach (var animation in Owner.Animations)
                if (TryGetAnimationSettingsFor(animation, out var animationSettings))
                {
                    appliedAnimations.Add(animation);
                    // Only the engine swap is recorded; the resolved settings are thrown away here
                    // and not stored by this component.
                    animation.AnimationEngine = ExtAnimationEngine.Instance;
                }
        }
    }
}
