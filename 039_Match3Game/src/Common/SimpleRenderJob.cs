/*
 * Draws one Visual widget on its BoardLayer at Offset, preparing the render before performing it
 * with the optional StencilValue; a null renderer does nothing.
 */
using Lime;

namespace Match3.Game.Common
{
	public class SimpleRenderJob : IMechanicRenderJob
	{
		public byte? StencilValue;
		public Widget Visual;
		public Vector2 Offset;
		public int Priority { get; set; }
		public BoardLayer BoardLayer { get; set; }
		public virtual void Render(ILayeredRenderer renderer)
		{
			renderer?.PrepareRender(Visual, BoardLayer, Offset);
			renderer?.PerformRender(StencilValue);
		}
	}
}
