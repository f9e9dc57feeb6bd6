/*
 * Delegate taking a BubbleDescription, used to signal replica list changes.
 */
using Lime;

namespace Robot.Layer3.Common.World.Bubbles
{
	public delegate void ReplicasListChanged(BubbleDescription description);
}
