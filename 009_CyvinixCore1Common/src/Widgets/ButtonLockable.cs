using System;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.Widgets
{
    /// <summary>
    /// Button with strict properties locking
    /// </summary>
    /// <seealso cref="Lime.Button" />
    [TangerineRegisterNode(CanBeRoot = true)]
    [TangerineMenuPath("Custom/Lockable/")]
    public class ButtonLockable : Button, IPropertyLocker
    {
        /// <summary>Gets or sets a value indicating whether Size property is locked.</summary>
        /// <value>
        ///   <c>true</c> if this instance is size locked; otherwise, <c>false</c>.</value>
        [YuzuMember] public bool SizeLocked { get; [Obsolete("Yuzu Only")] set; }

        /// <summary>Gets or sets a value indicating whether Scale property is locked.</summary>
        /// <value>
        ///   <c>true</c> if this instance is scale locked; otherwise, <c>false</c>.</value>
        [YuzuMember] public bool ScaleLocked { get; [Obsolete("Yuzu Only")] set; }

        /// <summary>Gets or sets a value indicating whether Rotation property is locked.</summary>
        /// <value>
        ///   <c>true</c> if this instance is rotation locked; otherwise, <c>false</c>.</value>
        [YuzuMember] public bool RotationLocked { get; [Obsolete("Yuzu Only")] set; }

        /// <summary>Gets or sets a value indicating whether Pivot property is locked.</summary>
        /// <value>
        ///   <c>true</c> if this instance is pivot locked; otherwise, <c>false</c>.</value>
        [YuzuMember] public bool PivotLocked { get; [Obsolete("Yuzu Only")] set; }

        /// <summary>Gets or sets a value indicating whether Position property is locked.</summary>
        /// <value>
        ///   <c>true</c> if this instance is position locked; otherwise, <c>false</c>.</value>
        [YuzuMember] public bool PositionLocked { get; [Obsolete("Yuzu Only")] set; }
        
        /// <summary>Gets or sets a value indicating whether Anchors property is locked.</summary>
        /// <value>
        ///   <c>true</c> if this instance is anchors locked; otherwise, <c>false</c>.</value>
        [YuzuMember] public bool AnchorsLocked { get; [Obsolete("Yuzu Only")] set; }

        /// <summary>Gets or sets a value indicating whether HitTestMethod property is locked.</summary>
        /// <value>
        ///   <c>true</c> if this instance HitTestMethod is locked; otherwise, <c>false</c>.</value>
        [YuzuMember]
        public bool HitTestMethodLocked { get; [Obsolete("Yuzu Only")] set; }
        
        /// <inheritdoc />
        public ButtonLockable() { }

        /// <inheritdoc />
        public ButtonLockable(string path) { }
        
        /// <inheritdoc />
        bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
        {
            // Edits from inside the node are never blocked. Only external edits are checked.
            if (!isExternal)
                return false;
            
            switch (propertyName)
            {
                // Layout properties are blocked only when their matching flag is set.
                case nameof(Size): return SizeLocked;
                case nameof(Scale): return ScaleLocked;
                case nameof(Rotation): return RotationLocked;
                case nameof(Pivot): return PivotLocked;
                case nameof(Position): return PositionLocked;
                case nameof(Anchors): return AnchorsLocked;
                case nameof(HitTestMethod): return HitTestMethodLocked;

                // The lock flags themselves always reject external edits, so outside code cannot
                // unlock a property.
                case nameof(SizeLocked): return true;
                case nameof(ScaleLocked): return true;
                case nameof(RotationLocked): return true;
                case nameof(PivotLocked): return true;
                case nameof(PositionLocked): return true;
                case nameof(AnchorsLocked): return true;
                case nameof(HitTestMethodLocked): return true;
            }
            
            // Properties not listed here are never locked.
            return false;
        }
    }
}
