/*
 * Defines a root-capable scene node that stores a serialized list of InGamePurchaseType entries
 * for editing in Tangerine.
 */
using System.Collections.Generic;
using CyvaNex.Common.InGamePurchaseSystem;
using Lime;
using Yuzu;

namespace CyvaNex.Common.ShopSystem
{
    [TangerineRegisterNode(CanBeRoot = true)]
    [TangerineMenuPath("Custom/Setup/")]
    public class InGamePurchaseTypes : Frame
    {
        [YuzuMember]
        public List<InGamePurchaseType> Types
        {
            get => types;
            [System.Obsolete("Yuzu Only")]
            set
            {
                types = value;
            }
        }

        /// <summary>
        /// Starts as an empty list, so a node with no serialized types still has a non-null
        /// collection.
        /// </summary>
        private List<InGamePurchaseType> types = new List<InGamePurchaseType>();
    }
}
