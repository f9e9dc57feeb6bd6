/*
 * Holds the editor-authored settings that ExtendedStorageManager loads: an ordered list of
 * reactions. Each reaction pairs a storage occupation reason with the path of a scene to show when
 * taking disk space for that reason fails.
 */
using System.Collections.Generic;
using Cyvinix.Core1.Common.StorageManagement;
using Lime;
using Yuzu;

namespace CyvaNex.Common.StorageManagement
{
    [TangerineRegisterNode(CanBeRoot = true), TangerineMenuPath("Custom/Setup/"), TangerineTooltip("Настройки поведения при работе с диском\nDisk Behavior Settings")]
    public class ExtendedStorageManagerDescription : Frame
    {
        /// <summary>
        /// Order matters because ExtendedStorageManager uses the first reaction whose reason
        /// matches. The list starts empty, so an asset with no reactions produces no rewards.
        /// </summary>
        private List<OccupationReasonReaction> occupationReasonReactions = new List<OccupationReasonReaction>();

        [YuzuMember, TangerineStaticProperty, TangerineTooltip("Список описаний реакций на разные причины занять место на диске\nList of descriptions of reactions to various reasons to take up disk space")]
        public List<OccupationReasonReaction> OccupationReasonReactions
        {
            get { return occupationReasonReactions; }
            // The setter is meant only for Yuzu deserialization; the attribute warns on any other
            // use at compile time.
            [System.Obsolete("Yuzu Only")]
            set { occupationReasonReactions = value; }
        }

        public class OccupationReasonReaction
        {
            /// <summary>
            /// Matched against a failed request's reason through IsEqualsTo.
            /// </summary>
            private StorageManager.IOccupationReason reason;
            private string failedPresenter;

            [YuzuMember, TangerineStaticProperty, TangerineTooltip("Сопоставляемая причина\nComparable reason")]
            public StorageManager.IOccupationReason Reason
            {
                get { return reason; }
                [System.Obsolete("Yuzu Only")]
                set { reason = value; }
            }

            /// <summary>
            /// The editor restricts this path to tan or scene files. The path is loaded as a
            /// Fragment, and if it cannot be loaded nothing is shown.
            /// </summary>
            [YuzuMember, TangerineStaticProperty, TangerineFileProperty(new[] { "tan", "scene" }, null, null), TangerineTooltip("Путь до сцену, которую показывать, если не удалось занять место на диске\nPath to the scene to show if it fails to take up disk space")]
            public string FailedPresenter
            {
                get { return failedPresenter; }
                [System.Obsolete("Yuzu Only")]
                set { failedPresenter = value; }
            }
        }
    }
}
