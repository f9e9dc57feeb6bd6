/*
 * Groups navigation points so that each one joins its neighbours in the ring built from child
 * order, and yields its child points through the mesh-item interface.
 */
using System.Collections.Generic;
using Lime;

namespace Cyvinix.Core1.Common.NavigationSystem
{
    [TangerineRegisterNode]
    [TangerineMenuPath("Custom/Robot/")]
    [TangerineAllowedChildrenTypes(new []{ typeof(NavigationPointWidget) })]
    public class NavigationPointsGroupWidget : Frame, INavigationMeshItem
    {
        public IEnumerable<NavigationPointWidget> EnumerateNavigationPointWidgets()
        {
            // Every child is cast to INavigationMeshItem, so a child of another type throws
            // InvalidCastException.
            foreach (var node in Nodes)
            {
                foreach (var navigationPointWidget in
                    ((INavigationMeshItem) node).EnumerateNavigationPointWidgets())
                {
                    yield return navigationPointWidget;
                }
            }
        }

        // Returns true, which turns on the ring links between the group's child points.
        public bool IsSiblingConnectionsAllowed()
        {
            return true;
        }
    }
}
