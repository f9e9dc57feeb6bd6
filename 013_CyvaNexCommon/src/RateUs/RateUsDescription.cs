/*
 * Node with editor-editable settings for the rate-us feature: three condition sets and the scene
 * path of the custom rating popup. Each property is a serialized member whose setter is marked as
 * meant only for deserialization, so code reads the values and the serializer writes them.
 */
using Cyvinix.Core1.Common.Conditions;
using Yuzu;
using Lime;
using System;

namespace CyvaNex.Common.RateUs
{
    [TangerineRegisterNode(CanBeRoot = true)]
    [TangerineMenuPath("Custom/Setup/")]
    [TangerineTooltip("Параметры RateUs системы\nRateUs system parameters")]
    public class RateUsDescription : Frame
    {
        /// <summary>
        /// Starts as an empty condition set, so a description saved without this member still has a
        /// non-null value.
        /// </summary>
        private AvailabilityConditions availabilityConditions = new AvailabilityConditions();
        [YuzuMember]
        [TangerineTooltip("Условия, при которых RateUsManager становится доступным.\nConditions under which RateUsManager becomes available.")]
        public AvailabilityConditions AvailabilityConditions
        {
            get => availabilityConditions;
            // Marking the setter obsolete flags any assignment from ordinary code, while the
            // serializer can still fill the property on load.
            [Obsolete("Yuzu Only")]
            set => availabilityConditions = value;
        }

        private AvailabilityConditions customPopupConditions = new AvailabilityConditions();
        [YuzuMember]
        [TangerineTooltip("Условия появления окна оценки.\nConditions for the appearance of the evaluation window.")]
        public AvailabilityConditions CustomPopupConditions
        {
            get => customPopupConditions;
            [Obsolete("Yuzu Only")]
            set => customPopupConditions = value;
        }

        /// <summary>
        /// Has no default instance, unlike the two condition sets above, so it stays null unless a
        /// value is assigned, typically on load.
        /// </summary>
        private AvailabilityConditions nativePopupConditions;
        [YuzuMember]
        [TangerineTooltip("Условия появления нативного окна оценки.\nConditions for the native appearance of the evaluation window.")]
        public AvailabilityConditions NativePopupConditions
        {
            get => nativePopupConditions;
            [Obsolete("Yuzu Only")]
            set => nativePopupConditions = value;
        }
        
        /// <summary>
        /// Static, file-typed property holding the scene asset path, without extension, that the
        /// custom popup reward loads as its presenter.
        /// </summary>
        private string customPopupFragmentPath = "Group_RateUs/Assets_Fragments/Scenes/FragmentRateUsCustomPopup";
        [YuzuMember]
        [TangerineStaticProperty]
        [TangerineFileProperty("tan", "scene")]
        [TangerineTooltip("Путь до сцены оценки игры\nThe path to the scene to the game evaluation.")]
        public string CustomPopupFragmentPath
        {
            get => customPopupFragmentPath;
            [Obsolete("Yuzu Only")]
            set => customPopupFragmentPath = value;
        }
    }
}
