/*
 * Carries a start and end target pair. FlyableEntityComponent accepts it and copies only the
 * non-null ends into its own targets.
 */
using Lime;

namespace Cyvinix.Core1.Common.FlyableEntity
{
    public class FlyableEntityPath
    {
        public readonly IFlyableEntityTarget StartTarget;
        public readonly IFlyableEntityTarget EndTarget;

        public FlyableEntityPath(IFlyableEntityTarget startTarget, IFlyableEntityTarget endTarget)
        {
            StartTarget = startTarget;
            EndTarget = endTarget;
        }
    }
}
