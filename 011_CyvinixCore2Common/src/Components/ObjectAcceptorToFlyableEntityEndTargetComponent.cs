/*
 * Registers an editor component, allowed on any Node, that only stores a serialized Id string and
 * adds no behavior of its own.
 */
using System;
using Cyvinix.Core1.Common.CyvinixLifeCycle;
using Lime;
using Yuzu;

namespace Cyvinix.Core2.Common.Components
{
    [TangerineRegisterComponent]
    [TangerineMenuPath("Value Acceptors/")]
    [TangerineAllowedParentTypes(typeof(Node))]
    public class ObjectAcceptorToFlyableEntityEndTargetComponent : CyvinixComponent<ObjectAcceptorToFlyableEntityEndTargetComponent>
    {
        private string id;

        [YuzuMember]
        public string Id
        {
            get => id;
            // The setter is marked obsolete so that direct assignments from code are flagged, and
            // Yuzu deserialization sets the Id.
            [Obsolete("Yuzu Only")] set => id = value;
        }
    }
}
