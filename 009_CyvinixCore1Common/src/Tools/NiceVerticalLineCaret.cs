/*
 * Draws a text caret on a SimpleText node, as a line from the caret's X position at the top down
 * through the node's height times its Y scale, or as a rectangle outline when Width is positive.
 */
using Lime;

namespace Cyvinix.Core1.Common.Tools
{
	public class NiceVerticalLineCaret : CustomPresenter, ICaretPresenter
	{
		public Vector2 Position { get; set; }
		public bool Visible { get; set; }

		public Color4 Color { get; set; } = Color4.Black;
		public float Thickness { get; set; } = 1f;
		float Width { get; set; }

		public override void Render(Node node)
		{
			if (!Visible)
				return;

			// The node must be a SimpleText, or this cast throws an InvalidCastException.
			var text = (SimpleText)node;
			var p0 = new Vector2(Position.X, 0);
			var p1 = p0 + new Vector2 (Width, text.Size.Y * text.Scale.Y);

			if (Width <= 0)
				RendererWrapper.Current.DrawLine (p0, p1, Color, Thickness, LineCap.Butt);
			else
				RendererWrapper.Current.DrawRectOutline(p0, p1, Color, Thickness);
		}
	}
}
