/*
 * Makes its owner widget draw through isometric sorting. When the owner changes, the component
 * replaces the widget's render chain builder with an IsometricTargetRenderChainBuilder built
 * around this component. That builder then reads culling, height, padding, footing and
 * sorting-ignore values back through the provider interface. Vertical layer settings live in an
 * IsometricVerticalLayerHelper that is re-pointed at each new widget owner. When the component
 * leaves a widget, that widget becomes its own render chain builder again.
 */
using System;
using Cyvinix.Core1.Common.IsometricSorting;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.IsometricSorting
{
    [TangerineRegisterComponent]
    [TangerineMenuPath("Isometric/")]
    [TangerineTooltip("[Art]\n" +
        "Овнер будет рисоваться в изометрическом пространстве,\n" +
        "т.е. отдельно и в порядке, обсуловленном изометрическими правилами,\n" +
        "для работы должен быть вложен во виджет с IsometricHostRenderChainBuilder\n\n" +
        "Owner will be drawn in isometric space,\n" +
        "i.e. separately and in the order explained by isometric rules,\n" +
        "to work must be nested in a widget with IsometricHostRenderChainBuilder")]
    [TangerineIconGeneration("IT", 900)]
    public class IsometricTargetComponent : NodeComponent, IsometricTargetRenderChainBuilder.IIsometricTargetProvider
    {
        /// <summary>
        /// Holds the vertical layer state. The three vertical layer properties read and write it
        /// directly, so their values live in the helper and not in this component.
        /// </summary>
        private IsometricVerticalLayerHelper verticalLayerHelper;

        [YuzuMember]
        public IsometricVerticalLayerHelper.VerticalLayer VerticalOrderLayer
        {
            get => verticalLayerHelper.VerticalOrderLayer;
#pragma warning disable CS0618
            // The setter carries an Obsolete attribute labelled for Yuzu, so writes from ordinary
            // code raise a compiler warning.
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

        private int heightAboveFloor;
        private float leftOrthPadding;
        private float rightOrthPadding;
        private Vector2 footingOffset;
        /// <summary>
        /// Defaults to true, so a new component measures the intersection box by the widget's width
        /// unless a serialized value says otherwise.
        /// </summary>
        private bool isIntersectionBBoxWidthByWidget = true;

        [YuzuMember]
        public int HeightAboveFloor
        {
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

        public IsometricTargetComponent()
        {
            // The helper gets whatever Owner is during construction. OnOwnerChanged later sets the
            // helper's owner explicitly, so the real binding happens there.
            verticalLayerHelper = new IsometricVerticalLayerHelper(Owner, 15, 20);
        }

        #region Override

        protected override void OnOwnerChanged(Node oldOwner)
        {
            base.OnOwnerChanged(oldOwner);
            // The previous owner gets itself back as its render chain builder. This is the widget
            // itself, not whatever builder it had before this component replaced it.
            if (oldOwner is Widget)
            {
                oldOwner.RenderChainBuilder = oldOwner as Widget;
            }

            if (Owner is Widget widget)
            {
                // A fresh builder is made for every new widget owner, and it calls back into this
                // component for all its isometric parameters.
                Owner.RenderChainBuilder = new IsometricTargetRenderChainBuilder(
                    Owner,
                    this
                );
                verticalLayerHelper.Owner = Owner;
            }
            else
            {
                // A non-widget or null owner gets no isometric builder, and the helper is detached
                // from any node.
                verticalLayerHelper.Owner = null;
            }
        }

        #endregion

        #region IsometricTargetRenderChainBuilder.IIsometricTargetProvider

        /// <summary>
        /// Skips drawing when there is no owner, when the widget is not globally visible, or when
        /// it lies outside the render chain's clip region.
        /// </summary>
        bool IsometricTargetRenderChainBuilder.IIsometricTargetProvider.IsSkipByCulling(RenderChain renderChain)
        {
            if (Owner == null)
            {
                return true;
            }

            return !Owner.AsWidget.GloballyVisible ||
                   !Owner.AsWidget.ClipRegionTest(renderChain.ClipRegion);
        }

        Widget IsometricTargetRenderChainBuilder.IIsometricTargetProvider.GetTargetWidget()
        {
            return Owner?.AsWidget;
        }

        /// <summary>
        /// The integer height is widened to float for the builder.
        /// </summary>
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

        /// <summary>
        /// The ignore decision is made by the helper from its vertical layer settings.
        /// </summary>
        bool IsometricTargetRenderChainBuilder.IIsometricTargetProvider.IsIsometricSortingIgnored()
        {
            return verticalLayerHelper.IsIsometricSortingIgnored();
        }

        #endregion
    }
}
