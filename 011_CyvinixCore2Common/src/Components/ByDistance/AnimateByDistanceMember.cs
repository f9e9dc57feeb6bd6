/*
 * Plays an animation on the owning node, named by the marker that FindAppropriateMarker matches,
 * and records the size used for that choice. Update re-runs the selection whenever the target's
 * current size differs from the recorded one.
 */
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Lime;

namespace Cyvinix.Core2.Common.Components.ByDistance
{
    public class AnimateByDistanceMember : BaseByDistanceMultiComponentMember
    {
		private Vector2? lastProcessedSize;

        protected override void OnFillState(bool animated)
        {
			var animationNameOfFoundMarker = FindAppropriateMarker(out var size);
			lastProcessedSize = size;

            // A null or empty name means no marker matched, so the node's animation is left as it
            // is.
            if (string.IsNullOrEmpty(animationNameOfFoundMarker))
            {
                return;
            }

            GetNodeOwner().TryRunAnimation(animationNameOfFoundMarker, selectAnimationsHelper.AnimationId);
        }

        protected override void OnCleanState()
        {
        }

		public override void Update(float delta)
		{
			base.Update(delta);

			// Only a successful size read that differs from the size stored at the last fill
			// triggers OnModelChanged.
			if (TryGetTargetSize(out var size) && lastProcessedSize != size)
			{
				OnModelChanged();
			}
		}
    }
}
