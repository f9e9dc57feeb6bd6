/*
 * Draws a debug overlay for a widget that takes part in isometric sorting. The overlay shows the
 * floor diamond, the outer bounding box and the key points, all computed from the widget's pivot,
 * size and scale and from values its isometric target provider reports. GetRenderObject decides
 * per node whether to draw, then fills a pooled RenderObject with the widget and its provider.
 * Render later rebuilds every point in the widget's local space and draws lines, a rectangle and
 * crosses.
 */
using System;
using Lime;

namespace Cyvinix.Core1.Common.IsometricSorting
{
    public class IsometricDebugInfoPresenter : IPresenter
    {
        /// <summary>
        /// When non-null, this provider is used for every node. When null, each node must itself
        /// implement the provider interface or nothing is drawn.
        /// </summary>
        private readonly IsometricTargetRenderChainBuilder.IIsometricTargetProvider targetProvider;
        
        /// <summary>
        /// Optional per-node filter checked before anything else; null means every node is
        /// eligible.
        /// </summary>
        private readonly Func<Node, bool> onIsEnabled;

        /// <summary>
        /// Pooled render object: GetRenderObject sets Target and TargetProvider and captures the
        /// widget's render state before Render runs.
        /// </summary>
        public class RenderObject : WidgetRenderObject
        {
            public Widget Target;
            public IsometricTargetRenderChainBuilder.IIsometricTargetProvider TargetProvider;

            private const float DebugCrossSize = 8f;

            public override void Render()
            {
                // Draws two lines, each DebugCrossSize long and 2 wide, crossing at the given
                // point.
                void DrawCross(Vector2 vector2, Color4 color)
                {
                    var crossHorizontal = new Vector2(DebugCrossSize / 2f, 0);
                    var crossVertical = new Vector2(0, DebugCrossSize / 2f);
                    Renderer.DrawLine(vector2 - crossHorizontal, vector2 + crossHorizontal, color, 2);
                    Renderer.DrawLine(vector2 - crossVertical, vector2 + crossVertical, color, 2);
                }

                // Returns Scale.X / Scale.Y, so the diagonal Y offsets below follow the widget's
                // aspect; for example, scale (2,1) gives 2. A Y scale of about zero falls back to
                // 1 instead of dividing by it.
                float GetYScaleFactor()
                {
                    if (Math.Abs(Target.Scale.Y) > float.Epsilon)
                    {
                        return Target.Scale.X / Target.Scale.Y;
                    }

                    return 1f;
                }
                
                // Applies the render state captured in GetRenderObject, so the coordinates below
                // are the widget's own (Pivot * Size is the pivot point).
                PrepareRenderState();

                // Pivot point in the widget's coordinates; for example, Size (100,50) and Pivot
                // (0.5,1) give (50,50).
                var worldPivot = Target.Pivot * Target.Size;

                // привязка к границам виджета при вычислениях сортировок небольшая, должна быть больше, делаю её максимально возможной
                var leftOrthProjection = Vector2.Zero;
                // A positive padding places the left corner that far left of the pivot and half as
                // far in Y (times the scale factor), a 2:1 slope. Otherwise the widget's left edge
                // is used. In the example with no padding and scale 1: X = 50 - 100*0.5 = 0, Y =
                // 50 - 50/2 = 25, so (0,25).
                if (TargetProvider.GetLeftOrthPadding() > 0)
                {
                    leftOrthProjection = Target.Pivot * Target.Size;
                    leftOrthProjection.X -= TargetProvider.GetLeftOrthPadding();
                    leftOrthProjection.Y -= TargetProvider.GetLeftOrthPadding() / 2f * GetYScaleFactor();
                }
                else
                {
                    leftOrthProjection = Target.Pivot * Target.Size;
                    leftOrthProjection.X -= Target.Width * Target.Pivot.X;
                    leftOrthProjection.Y -= Target.Width * Target.Pivot.X / 2f * GetYScaleFactor();
                }

                var rightOrthProjection = Vector2.Zero;
                // Mirrors the left corner: the padding, or the distance from the pivot to the
                // right edge. In the example, X = 50 + 100*0.5 = 100, Y = 25, so (100,25).
                if (TargetProvider.GetRightOrthPadding() > 0)
                {
                    rightOrthProjection = Target.Pivot * Target.Size;
                    rightOrthProjection.X += TargetProvider.GetRightOrthPadding();
                    rightOrthProjection.Y -= TargetProvider.GetRightOrthPadding() / 2f * GetYScaleFactor();
                }
                else
                {
                    rightOrthProjection = Target.Pivot * Target.Size;
                    rightOrthProjection.X += Target.Width * (1 - Target.Pivot.X);
                    rightOrthProjection.Y -= Target.Width * (1 - Target.Pivot.X) / 2f * GetYScaleFactor();
                }

                // The near corner starts at the pivot itself; only the floor height and footing
                // offset below move it.
                var nearOrthProjection = Target.Pivot * Target.Size;

                // делаем относительно пола
                leftOrthProjection.Y  += TargetProvider.GetHeightAboveFloor();
                rightOrthProjection.Y += TargetProvider.GetHeightAboveFloor();
                nearOrthProjection.Y  += TargetProvider.GetHeightAboveFloor();
                
                // делаем с учётом апперенса
                leftOrthProjection +=  TargetProvider.GetFootingOffset();
                rightOrthProjection +=  TargetProvider.GetFootingOffset();
                nearOrthProjection +=  TargetProvider.GetFootingOffset();
                
                // Completes the parallelogram: far = left + right - near. In the example,
                // (0+100-50, 25+25-50) = (50,0).
                var farOrthProjection = new Vector2(
                    leftOrthProjection.X + rightOrthProjection.X - nearOrthProjection.X,
                    leftOrthProjection.Y + rightOrthProjection.Y - nearOrthProjection.Y
                );

                var sizeA = leftOrthProjection;
                var sizeB = nearOrthProjection;

                // The two edges meeting at the near corner use Transparentify(0.25f). The two far
                // edges below use 0.4f, so the pairs look different.
                Renderer.DrawLine(sizeA, sizeB, Color4.Blue.Transparentify(0.25f));

                var sizeC = rightOrthProjection;
                var sizeD = nearOrthProjection;

                Renderer.DrawLine(sizeC, sizeD, Color4.Blue.Transparentify(0.25f));

                var sizeAa = leftOrthProjection;
                var sizeBb = farOrthProjection;

                Renderer.DrawLine(sizeAa, sizeBb, Color4.Blue.Transparentify(0.4f));

                var sizeCc = rightOrthProjection;
                var sizeDd = farOrthProjection;

                Renderer.DrawLine(sizeCc, sizeDd, Color4.Blue.Transparentify(0.4f));

                // Connects the shifted near corner back to the pivot, showing the combined floor
                // height and footing offset; it has zero length when both are zero.
                Renderer.DrawLine(nearOrthProjection, Target.Pivot * Target.Size, Color4.Blue, 2);

                // внешняя область
                Vector2 lsizeA;
                Vector2 sizeC1;
                // Both branches start from the full widget rectangle. Without
                // IsIntersectionBBoxWidthByWidget, the box's X range is narrowed to span from the
                // left corner's X to the right corner's X, while Y keeps the widget's full height.
                if (TargetProvider.IsIntersectionBBoxWidthByWidget())
                {
                    lsizeA = Vector2.Zero;
                    sizeC1 = Target.Size;
                }
                else
                {
                    lsizeA = Vector2.Zero;
                    sizeC1 = Target.Size;
                    lsizeA.X = leftOrthProjection.X;
                    sizeC1.X = rightOrthProjection.X;
                }

                // Gray lines join each of the box's four corners to the pivot.
                Renderer.DrawLine(lsizeA, worldPivot, Color4.Gray.Transparentify(0.25f));
                Renderer.DrawLine(sizeC1, worldPivot, Color4.Gray.Transparentify(0.25f));
                Renderer.DrawLine(new Vector2(lsizeA.X, sizeC1.Y), worldPivot, Color4.Gray.Transparentify(0.25f));
                Renderer.DrawLine(new Vector2(sizeC1.X, lsizeA.Y), worldPivot, Color4.Gray.Transparentify(0.25f));

                Renderer.DrawRectOutline(lsizeA, sizeC1, Color4.White.Transparentify(0.25f));

                // Orange marks the left and right corners, green the near corner, red the raw
                // pivot.
                DrawCross(leftOrthProjection, Color4.Orange);
                DrawCross(rightOrthProjection, Color4.Orange);
                DrawCross(nearOrthProjection, Color4.Green);
                DrawCross(Target.Pivot * Target.Size, Color4.Red);
            }
        }

        /// <summary>
        /// With no provider given, every node must implement the provider interface itself.
        /// </summary>
        public IsometricDebugInfoPresenter(Func<Node, bool> onIsEnabled = null)
            : this(null, onIsEnabled)
        {
        }

        public IsometricDebugInfoPresenter(IsometricTargetRenderChainBuilder.IIsometricTargetProvider targetProvider, Func<Node, bool> onIsEnabled = null)
        {
            this.targetProvider = targetProvider;
            this.onIsEnabled = onIsEnabled;
        }

        public bool PartialHitTest(Node node, ref HitTestArgs args)
        {
            return false;
        }

        public Lime.RenderObject GetRenderObject(Node node)
        {
            if (onIsEnabled != null && !onIsEnabled(node))
            {
                return null;
            }
            
            // A provider passed to the constructor takes precedence over the node's own
            // implementation.
            var target = targetProvider ?? node as IsometricTargetRenderChainBuilder.IIsometricTargetProvider;
            // No overlay is drawn for non-widgets, for nodes with no provider, or when the
            // provider asks to be ignored by sorting.
            if (!(node is Widget widget) || target == null || target.IsIsometricSortingIgnored())
            {
                return null;
            }

            // Objects come from RenderObjectPool, so every field used by Render is reassigned here
            // on each call.
            var robj = RenderObjectPool<RenderObject>.Acquire();
            robj.TargetProvider = target;
            robj.Target = widget;
            robj.CaptureRenderState(widget);
            return robj;
        }
    }
}
