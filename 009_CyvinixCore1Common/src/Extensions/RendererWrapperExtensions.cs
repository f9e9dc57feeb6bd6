/*
 * Copies a widget's world transform, global blending and global shader into a renderer wrapper
 * before drawing.
 */
using Lime;

namespace Cyvinix.Core1.Common.Extensions
{
	public static class RendererWrapperExtensions
	{
		public static void PrepareRendererState(this RendererWrapper rendererWrapper, Widget widget)
		{
			rendererWrapper.Transform1 = widget.LocalToWorldTransform;
			rendererWrapper.Blending = widget.GlobalBlending;
			rendererWrapper.Shader = widget.GlobalShader;
		}
	}
}
