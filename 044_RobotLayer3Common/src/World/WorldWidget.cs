/*
 * Root widget of a loaded world. It draws on the world render layer and acts as the isometric
 * sorting host for nested targets. It builds the world's navigation graph from a child mesh
 * widget.
 */
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.IsometricSorting;
using Cyvinix.Core1.Common.NavigationSystem;
using Cyvinix.Core1.Common.Assets;
using Lime;
using Robot.Layer2.Common;

namespace Robot.Layer3.Common.World
{
    [TangerineRegisterNode(CanBeRoot = true)]
    [TangerineMenuPath("Custom/Robot/")]
    public class WorldWidget : CitronBaseFrame, IPropertyLocker
    {
        public NavigationGraph NavigationGraph { get; private set; }

        /// <summary>
        /// Builds the graph using WorldManager's screen-to-ground projection, then unlinks the mesh
        /// widget. A second call finds no mesh and keeps the existing graph. A world with no mesh
        /// keeps a null graph.
        /// </summary>
        public void EnsureNavigationGraph()
        {
            var navigationMeshWidget = TryFind<NavigationMeshWidget>("NavigationMeshWidget");

            if (navigationMeshWidget == null)
            {
                return;
            }

            NavigationGraph = navigationMeshWidget.BuildNavigationGraph(WorldManager.Instance.CalcScreenToGroundTransform());
            navigationMeshWidget.Unlink();
        }

        public WorldWidget()
        {
            Layer = RenderLayers.World;
            RenderChainBuilder = new IsometricHostRenderChainBuilder(
                this
            );
        }

        /// <summary>
        /// External edits to Size and Pivot are blocked. Both feed the camera start position and
        /// CalculateZeroPositionToWorldTransform.
        /// </summary>
        bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
        {
            if (!isExternal)
            {
                return false;
            }

            switch (propertyName)
            {
                case nameof(Size):
                case nameof(Pivot):
                    return true;

                default:
                    return false;
            }
        }
    }
}
