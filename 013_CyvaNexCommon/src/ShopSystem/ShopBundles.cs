/*
 * Defines a root-capable scene node that stores the serialized list of ShopBundleType entries
 * shown in the premium shop editor menu.
 */
using System.Collections.Generic;
using Lime;
using Yuzu;

namespace CyvaNex.Common.ShopSystem
{
    [TangerineRegisterNode(CanBeRoot = true)]
    [TangerineMenuPath("Custom/Premium Shop/")]
    public class ShopBundles : Frame
    {
        [YuzuMember]
        public List<ShopBundleType> Types
        {
            get => types;
            [System.Obsolete("Yuzu Only")]
            set
            {
                types = value;
            }
        }

        private List<ShopBundleType> types = new List<ShopBundleType>();
    }
}
