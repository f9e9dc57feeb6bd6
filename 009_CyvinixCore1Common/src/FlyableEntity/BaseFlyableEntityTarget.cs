/*
 * A placeholder target that never reports a position and ignores every lifecycle notification. As
 * a start target, it makes FlyableEntityComponent fall back to the owner widget's current
 * Position.
 */
using Lime;

namespace Cyvinix.Core1.Common.FlyableEntity
{
    public class BaseFlyableEntityTarget : IFlyableEntityTarget
    {
        bool IFlyableEntityTarget.TryGetPositionInSpaceOf(Widget space, out Vector2 position)
        {
            position = Vector2.Zero;
            return false;
        }

        void IFlyableEntityTarget.OnOwnerChanged()
        {
        }

        void IFlyableEntityTarget.OnComponentOwnerChanged(FlyableEntityComponent owner)
        {
        }

        void IFlyableEntityTarget.OnInGameOwnerChanged()
        {
        }

        void IFlyableEntityTarget.OnBuilt()
        {
        }
    }
}
