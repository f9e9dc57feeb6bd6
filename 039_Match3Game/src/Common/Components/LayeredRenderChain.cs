/*
 * Holds the board renderer, the board layer it starts on, and a settable draw offset for layered
 * board rendering.
 */
using Lime;

namespace Match3.Game.Common.Components
{
    public class LayeredRenderChain : RenderChain
    {
        public Vector2 Offset { get; set; }
        public ILayeredRenderer BoardRenderer { get; }

        public LayeredRenderChain(ILayeredRenderer boardRenderer, int boardLayer)
        {
            BoardRenderer = boardRenderer;
            CurrentLayer = boardLayer;
        }
    }
}
