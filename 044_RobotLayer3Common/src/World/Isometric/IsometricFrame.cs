/*
 * A lockable frame that is its own isometric sorting target. Its constructor installs an
 * IsometricTargetRenderChainBuilder that uses the frame both as the node being built and as the
 * provider. That builder pulls height, paddings, footing offset, the box width mode and the
 * sorting-ignore flag through explicit interface methods. Vertical layer values live in an
 * IsometricVerticalLayerHelper bound to the frame for its whole life. On top of the base class's
 * locks, the frame blocks external edits to most isometric layout properties.
 */
using Cyvinix.Core1.Common.IsometricSorting;
using Cyvinix.Core1.Common.Widgets;
using Lime;
using System;
using Robot.Layer3.Common;
using Robot.Layer3.Common.World;
using Yuzu;

namespace Robot.Layer3.Common.World.Isometric
{
    [TangerineRegisterNode(CanBeRoot = true)]
    [TangerineMenuPath("Custom/Isometric/")]
    public class IsometricFrame : FrameLockable, IPropertyLocker, IsometricTargetRenderChainBuilder.IIsometricTargetProvider
    {
        private IsometricVerticalLayerHelper verticalLayerHelper;

        public IsometricFrame()
        {
            // The helper is bound to this frame once. Unlike a component, a frame never changes
            // which widget it describes, so the helper never needs rebinding.
            verticalLayerHelper = new IsometricVerticalLayerHelper(this, 15, 20);
            // The frame is passed twice: first as the node whose chain is built, then as the
            // provider the builder queries.
            RenderChainBuilder = new IsometricTargetRenderChainBuilder(
                this,
                this
            );
        }

        [YuzuMember]
        public IsometricVerticalLayerHelper.VerticalLayer VerticalOrderLayer
        {
            get => verticalLayerHelper.VerticalOrderLayer;
#pragma warning disable CS0618
            [Obsolete("Yuzu Only")]
            set => verticalLayerHelper.VerticalOrderLayer = value;
#pragma warning restore CS0618
        }

        [TangerineStaticProperty]
        [YuzuMember]
        public bool IsVerticalOrderLayerOverriden
        {
            get => verticalLayerHelper.IsVerticalOrderLayerOverriden;
#pragma warning disable CS0618
            [Obsolete("Yuzu Only")]
            set => verticalLayerHelper.IsVerticalOrderLayerOverriden = value;
#pragma warning restore CS0618
        }

        [YuzuMember]
        public IsometricVerticalLayerHelper.VerticalLayer OverridenVerticalOrderLayer
        {
            get => verticalLayerHelper.OverridenVerticalOrderLayer;
#pragma warning disable CS0618
            [Obsolete("Yuzu Only")]
            set => verticalLayerHelper.OverridenVerticalOrderLayer = value;
#pragma warning restore CS0618
        }

        [YuzuMember]
        public int HeightAboveFloor
        {
            // The backing fields are declared further down, after the provider methods.
            get => heightAboveFloor;
#pragma warning disable CS0618
            [Obsolete("Yuzu Only")]
            set => heightAboveFloor = value;
#pragma warning restore CS0618
        }

        [YuzuMember]
        [TangerineValidRange(0, float.MaxValue)]
        public float LeftOrthPadding
        {
            get => leftOrthPadding;
#pragma warning disable CS0618
            [Obsolete("Yuzu Only")]
            set => leftOrthPadding = value;
#pragma warning restore CS0618
        }

        [YuzuMember]
        [TangerineValidRange(0, float.MaxValue)]
        public float RightOrthPadding
        {
            get => rightOrthPadding;
#pragma warning disable CS0618
            [Obsolete("Yuzu Only")]
            set => rightOrthPadding = value;
#pragma warning restore CS0618
        }

        [YuzuMember]
        public Vector2 FootingOffset
        {
            get => footingOffset;
#pragma warning disable CS0618
            [Obsolete("Yuzu Only")]
            set => footingOffset = value;
#pragma warning restore CS0618
        }

        [YuzuMember]
        public bool IsIntersectionBBoxWidthByWidget
        {
            get => isIntersectionBBoxWidthByWidget;
#pragma warning disable CS0618
            [Obsolete("Yuzu Only")]
            set => isIntersectionBBoxWidthByWidget = value;
#pragma warning restore CS0618
        }

        #region IsometricTargetRenderChainBuilder.IIsometricTargetProvider

        bool IsometricTargetRenderChainBuilder.IIsometricTargetProvider.IsSkipByCulling(RenderChain renderChain)
        {
            // Culling is stricter than in IsometricTargetComponent. A visible frame whose
            // ClipChildren is NoRender is skipped before any clip region test is made.
            if (!GloballyVisible || ClipChildren == ClipMethod.NoRender)
            {
                return true;
            }

            // When the frame is visible and allows rendering, the result depends only on whether
            // it intersects the chain's clip region.
            return !ClipRegionTest(renderChain.ClipRegion);
        }

        Widget IsometricTargetRenderChainBuilder.IIsometricTargetProvider.GetTargetWidget()
        {
            // Always the frame itself, so the builder never gets null from a frame.
            return this;
        }

        float IsometricTargetRenderChainBuilder.IIsometricTargetProvider.GetHeightAboveFloor()
        {
            return HeightAboveFloor;
        }

        float IsometricTargetRenderChainBuilder.IIsometricTargetProvider.GetLeftOrthPadding()
        {
            return LeftOrthPadding;
        }

        float IsometricTargetRenderChainBuilder.IIsometricTargetProvider.GetRightOrthPadding()
        {
            return RightOrthPadding;
        }

        Vector2 IsometricTargetRenderChainBuilder.IIsometricTargetProvider.GetFootingOffset()
        {
            return FootingOffset;
        }

        bool IsometricTargetRenderChainBuilder.IIsometricTargetProvider.IsIntersectionBBoxWidthByWidget()
        {
            return IsIntersectionBBoxWidthByWidget;
        }

        bool IsometricTargetRenderChainBuilder.IIsometricTargetProvider.IsIsometricSortingIgnored()
        {
            return verticalLayerHelper.IsIsometricSortingIgnored();
        }

        #endregion

        /// <summary>
        /// Without serialized values, height and paddings start at zero, the footing offset is a
        /// zero vector and the intersection box follows the widget width.
        /// </summary>
        private int heightAboveFloor;
        private float leftOrthPadding;
        private float rightOrthPadding;
        private Vector2 footingOffset;
        private bool isIntersectionBBoxWidthByWidget = true;

        #region NodeBase

        /// <summary>
        /// A lock from the base class always wins first. Internal edits are then never locked here.
        /// For external edits, five properties are locked. HeightAboveFloor and both vertical
        /// override properties stay editable. For example, ("FootingOffset", true) returns true,
        /// while ("HeightAboveFloor", true) returns only the base result.
        /// </summary>
        public override bool IsPropertyLocked(string propertyName, bool isExternal)
        {
            if (base.IsPropertyLocked(propertyName, isExternal))
            {
                return true;
            }

            if (!isExternal)
            {
                return false;
            }

            switch (propertyName)
            {
                // The nameof labels keep these cases matched to the property names if the
                // properties are renamed.
                case nameof(LeftOrthPadding):
                case nameof(RightOrthPadding):
                case nameof(FootingOffset):
                case nameof(IsIntersectionBBoxWidthByWidget):
                case nameof(VerticalOrderLayer):
                    return true;

                default:
                    return false;
            }
        }
        #endregion
    }
}
