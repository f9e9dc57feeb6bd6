/*
 * One deferred render step with a priority and board layer, drawn through a layered renderer.
 */
namespace Match3.Game.Common
{
	public interface IMechanicRenderJob
	{
		int Priority { get; }
		BoardLayer BoardLayer { get; }
		void Render(ILayeredRenderer renderer);
	}
}
