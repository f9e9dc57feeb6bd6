/*
 * A target fixed at one world-space point, captured at construction and mapped into a requested
 * widget's local space. It holds no link to any owner, so every lifecycle notification is ignored.
 */
using Cyvinix.Core1.Common.Extensions;
using Lime;

namespace Cyvinix.Core1.Common.FlyableEntity
{
    public class GlobalPositionFlyableEntityTarget : IFlyableEntityTarget
    {
        private readonly Vector2 globalTargetPosition;

        public GlobalPositionFlyableEntityTarget(Widget target)
        {
            // The point is captured once, so later movement of the widget does not move this
            // target.
            globalTargetPosition = target.GlobalPivotPosition;
        }

        public GlobalPositionFlyableEntityTarget(Vector2 globalTargetPosition)
        {
            this.globalTargetPosition = globalTargetPosition;
        }

        public bool TryGetPositionInSpaceOf(Widget space, out Vector2 position)
        {
            if (space == null)
            {
                position = Vector2.Zero;
                return false;
            }

            // The inverse of the space's local-to-world transform brings the world point into that
            // widget's local coordinates.
            var calculatedPosition = space.LocalToWorldTransform.CalcInversed() * globalTargetPosition;

            // Results failing IsNumber are reported as failure, so the caller falls back instead
            // of placing a widget there.
            if (!calculatedPosition.X.IsNumber() || !calculatedPosition.Y.IsNumber())
            {
                position = Vector2.Zero;
                return false;
            }

            position = calculatedPosition;

            return true;
        }

        void IFlyableEntityTarget.OnComponentOwnerChanged(FlyableEntityComponent owner)
        {
        }

        void IFlyableEntityTarget.OnOwnerChanged()
        {
        }

        void IFlyableEntityTarget.OnBuilt()
        {
        }

        void IFlyableEntityTarget.OnInGameOwnerChanged()
        {
        }
    }
}
