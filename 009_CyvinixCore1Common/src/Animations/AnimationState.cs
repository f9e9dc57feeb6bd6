/*
 * Immutable snapshot of one running animation: its id, current marker, time elapsed past that
 * marker, and an opaque object tagging its source.
 */
namespace Cyvinix.Core1.Common.Animations;

public class AnimationState
{
	public readonly string MarkerId;
	public readonly string AnimationId;
	public readonly double AnimationTime;
	public readonly object Reason;

	public AnimationState(string animationId, string markerId, double animationTime, object reason)
	{
		this.AnimationId = animationId;
		this.MarkerId = markerId;
		this.AnimationTime = animationTime;
		this.Reason = reason;
	}
}
