/*
 * Supplies bubble anchor positions per character, each character held by weak reference, plus a
 * snappable flag.
 */
using System.Collections.Generic;
using Lime;

namespace Robot.Layer3.Common.World.Bubbles
{
	public interface IBubbleProvider
	{
		List<(System.WeakReference<Widget> Character, Vector2 Position)> GetBubbleAnchorPoint(Anchor anchor, Widget requiredTopmostParent);

		bool IsSnappable();
	}
}
