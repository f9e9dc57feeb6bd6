/*
 * Renderer that collects mechanic render jobs, prepares visuals per board layer, and performs the
 * render with an optional stencil value.
 */
using Lime;
using Match3.Game.Mechanics;

namespace Match3.Game.Common
{
	public interface ILayeredRenderer
	{
		float GetOpacityFor(Vector2 position, IMechanic mechanic);
		void EnqueueRenderJob(IMechanicRenderJob renderJob);
		void PrepareRender(Widget visual, BoardLayer layer, Vector2 offset);
		void PerformRender(byte? stencilValue);
	}
}
