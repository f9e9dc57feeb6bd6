/*
 * Marks one navigation point and works out its neighbours for graph building. A link exists when
 * either point lists the other's Id in AttachedPoints. Inside a group that allows sibling
 * connections, a point also links to the siblings just before and after it, wrapping around so the
 * group forms a ring, as the next/previous flags permit. Layout properties such as Size and
 * Rotation are locked, so a point is edited only by its position.
 */
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.NavigationSystem
{
    [TangerineRegisterNode]
    [TangerineMenuPath("Custom/Robot/")]
    [TangerineAllowedParentTypes(new[]
    {
        typeof(NavigationMeshWidget),
        typeof(NavigationPointsGroupWidget)
    })]
    public class NavigationPointWidget : CitronBaseFrame, INavigationMeshItem, IPropertyLocker
    {
        // Ids are compared with other points' Id values across the whole mesh, and a link listed
        // on either side is enough.
        [YuzuMember]
        public List<string> AttachedPoints
        {
            get => attachedPointsIds;
            [System.Obsolete("Yuzu Only")]
            set => attachedPointsIds = value;
        }

        [YuzuMember]
        public bool IsAttachedNextPoint
        {
            get => isAttachedNextPoint;
            [System.Obsolete("Yuzu Only")]
            set => isAttachedNextPoint = value;
        }

        [YuzuMember]
        public bool IsAttachedPreviousPoint
        {
            get => isAttachedPreviousPoint;
            [System.Obsolete("Yuzu Only")]
            set => isAttachedPreviousPoint = value;
        }

        private List<string> attachedPointsIds = new List<string>();
        // Both flags default to true, so points in a group join their ring neighbours unless
        // switched off.
        private bool isAttachedNextPoint = true;
        private bool isAttachedPreviousPoint = true;

        public NavigationPointWidget()
        {
        }

        public IEnumerable<NavigationPointWidget> EnumerateNeighbours()
        {
            // Walks up while the parents are mesh items and keeps the outermost one, the mesh.
            // Explicit links can therefore reach points in any group of that mesh.
            var nodesParent = Parent;
            INavigationMeshItem navigationMeshWidget = null;
            while (nodesParent is INavigationMeshItem parent)
            {
                navigationMeshWidget = parent;
                nodesParent = nodesParent.Parent;
            }

            if (navigationMeshWidget == null)
            {
                yield break;
            }

            foreach (var navigationPointWidget in navigationMeshWidget.EnumerateNavigationPointWidgets())
            {
                bool isDirectConnection = false;
                if (navigationPointWidget != this)
                {
                    // Yields once per matching id, so an id listed twice yields the same neighbour
                    // twice.
                    foreach (var attachedId in AttachedPoints)
                    {
                        if (attachedId.Equals(navigationPointWidget.Id))
                        {
                            isDirectConnection = true;
                            yield return navigationPointWidget;
                        }
                    }

                    // The reverse link is checked only when there is no direct one, so points
                    // linked both ways are yielded once here.
                    if (!isDirectConnection)
                    {
                        foreach (var attachedId in navigationPointWidget.AttachedPoints)
                        {
                            if (attachedId.Equals(Id))
                            {
                                yield return navigationPointWidget;
                            }
                        }
                    }
                }
            }

            // A direct mesh parent returns false and a group returns true.
            if (!((INavigationMeshItem) Parent).IsSiblingConnectionsAllowed())
            {
                yield break;
            }

            var thisIndex = Parent.Nodes.IndexOf(this);
            // The last sibling's next is the first one. With a single child, both the next and the
            // previous sibling are the point itself.
            var nextSibling = (thisIndex + 1 >= Parent.Nodes.Count ? Parent.Nodes.First() : Parent.Nodes[thisIndex + 1]);

            if (nextSibling is NavigationPointWidget nextWidget)
            {
                if (IsAttachedNextPoint || nextWidget.IsAttachedPreviousPoint)
                {
                    // Skipped when the sibling is already in AttachedPoints, since the explicit
                    // pass has yielded it.
                    if (!attachedPointsIds.Contains(nextWidget.Id))
                    {
                        yield return nextWidget;
                    }
                }
            }

            // The first sibling's previous is the last one.
            var prevSibling = thisIndex > 0 ? Parent.Nodes[thisIndex - 1] : Parent.Nodes.Last();

            if (prevSibling is NavigationPointWidget prevWidget)
            {
                if (IsAttachedPreviousPoint || prevWidget.IsAttachedNextPoint)
                {
                    if (!attachedPointsIds.Contains(prevSibling.Id))
                    {
                        yield return prevWidget;
                    }
                }
            }
        }

        // A point is a leaf in the mesh tree, so it yields only itself.
        public IEnumerable<NavigationPointWidget> EnumerateNavigationPointWidgets()
        {
            yield return this;
        }

        public bool IsSiblingConnectionsAllowed()
        {
            return false;
        }

        bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
        {
            // These layout properties are locked for both internal and external edits.
            switch (propertyName)
            {
                case nameof(Size):
                case nameof(Pivot):
                case nameof(Scale):
                case nameof(Anchors):
                case nameof(Rotation):
                case nameof(Padding):
                    return true;
            }

            return false;
        }

        protected override void OnBuilt()
        {
            base.OnBuilt();
        }
    }
}
