/*
 * Serves as the root of a navigation mesh and flattens its point widgets, which sit directly under
 * it or inside group widgets, into a NavigationGraph. BuildNavigationGraph works in two passes.
 * The first creates one graph point per point widget, with its position transformed and the group
 * id taken from a direct group parent. The second links every point to the widgets returned by
 * that point's EnumerateNeighbours. Sibling ring connections are turned off at this level, so only
 * groups produce them.
 */
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Lime;

namespace Cyvinix.Core1.Common.NavigationSystem
{
    [TangerineRegisterNode]
    [TangerineMenuPath("Custom/Robot/")]
    [TangerineAllowedChildrenTypes(new[] { typeof(NavigationPointWidget), typeof(NavigationPointsGroupWidget) })]
    public class NavigationMeshWidget : CitronBaseFrame, INavigationMeshItem
    {
        /// <summary>
        /// Creates a NavigationGraph from the NavigationMeshWidget
        /// </summary>
        /// <param name="matrixTransformation">Matrix that will be applied to all points to build the graph <see cref="IsometricMath.DefaultScreenToWorldProjection" /></param>
        public NavigationGraph BuildNavigationGraph(Matrix32 matrixTransformation)
        {
            // Keyed by widget so the second pass can find the graph point for any neighbour
            // widget. A widget that appeared twice would overwrite its own entry.
            var pointWidgetToNavigationPointMap
                = new Dictionary<NavigationPointWidget, NavigationGraph.NavigationPoint>();
            foreach (var navigationPointWidget in EnumerateNavigationPointWidgets())
            {
                if (navigationPointWidget != null)
                {
                    // The position is taken in the space of this mesh's parent widget, then
                    // multiplied by the matrix. With the identity matrix a point at (10, 20) stays
                    // (10, 20).
                    var position = navigationPointWidget.AsWidget.CalcPositionInSpaceOf(ParentWidget);
                    // Null for points placed directly under the mesh rather than inside a group.
                    var groupId = (navigationPointWidget.Parent as NavigationPointsGroupWidget)?.Id;
                    var navigationPoint = new NavigationGraph.NavigationPoint(
                        navigationPointWidget.Id,
                        groupId,
                        position * matrixTransformation
                    );
                    pointWidgetToNavigationPointMap[navigationPointWidget] = navigationPoint;
                }
            }

            foreach (var (key, value) in pointWidgetToNavigationPointMap)
            {
                if (key != null)
                {
                    var navigationPoint = value;
                    foreach (var neighbourPointWidget in key.EnumerateNeighbours())
                    {
                        // The edge weight is the straight-line distance between the transformed
                        // positions. For example, points at (0, 0) and (3, 4) get weight 5. A
                        // neighbour widget missing from the map makes the indexer throw
                        // KeyNotFoundException.
                        navigationPoint.Neighbours.Add((
                            pointWidgetToNavigationPointMap[neighbourPointWidget],
                            (pointWidgetToNavigationPointMap[key].Position
                             - pointWidgetToNavigationPointMap[neighbourPointWidget].Position).Length));
                    }
                }
            }

            return new NavigationGraph(pointWidgetToNavigationPointMap.Values.ToList());
        }

        public NavigationMeshWidget()
        {
        }

        public NavigationMeshWidget(Vector2 position) : base(position)
        {
        }

        protected override void OnBuilt()
        {
            base.OnBuilt();
        }

        // Every child is cast to INavigationMeshItem, so a child of any other type throws
        // InvalidCastException. Points yield themselves and groups yield their own children, which
        // flattens the whole tree.
        public IEnumerable<NavigationPointWidget> EnumerateNavigationPointWidgets()
        {
            foreach (var node in Nodes)
            {
                foreach (var navigationPointWidget in ((INavigationMeshItem) node)
                    .EnumerateNavigationPointWidgets())
                {
                    yield return navigationPointWidget;
                }
            }
        }

        // Returns false, so points placed directly under the mesh get only explicit AttachedPoints
        // links and no ring links to their siblings.
        public bool IsSiblingConnectionsAllowed()
        {
            return false;
        }
    }
}
