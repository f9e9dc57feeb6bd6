/*
 * Immutable record of an animation marker name, an animation time and an arbitrary reason object,
 * all fixed at construction.
 */
using Lime;

namespace Robot.Layer3.Common.World.Characters
{
	public class CharacterAnimation
	{
		public readonly string MarkerName;
		public readonly double AnimationTime;
		public readonly object Reason;

		public CharacterAnimation(string markerName, double animationTime, object reason)
		{
			MarkerName = markerName;
			AnimationTime = animationTime;
			Reason = reason;
		}
	}
}
