/*
 * Wraps one effect widget and hands out its named child containers, so callers can attach desert,
 * highlight, glow and bubble widgets to it. The constructor hides the widget, records the starting
 * positions of every descendant image named "Render", and gives the "ME" combiner under
 * "HighlightMask" an inverted-silhouette material that uses that combiner's blending. After adding
 * desert nodes, callers must call UpdateSize, or the block stays hidden.
 */
using System.Linq;
using Lime;

namespace Match3.Game
{
	internal class Block
	{
		public readonly Widget Widget;
		private readonly Widget desertMask;
		private readonly Widget bubbles;
		private readonly Image[] desertRender;
		private readonly Vector2[] desertRenderOffsets;

		public Block(Widget effect)
		{
			Widget = effect;
			desertMask = Widget["DesertMask"];
			bubbles = Widget["Bubbles/Container"];
			// Only images named "Render" are collected; the next array holds their positions at
			// construction, one per image at the same index.
			desertRender = Widget.DescendantsOf<Image>("Render").ToArray();
			desertRenderOffsets = new Vector2[desertRender.Length];
			for (var i = 0; i < desertRender.Length; i++) {
				desertRenderOffsets[i] = desertRender[i].Position;
			}
			Widget.Visible = false;

			ImageCombiner silhuette = Widget["HighlightMask"].Find<ImageCombiner>("ME");
			silhuette.CustomMaterial = InvertedSilhuetteMaterial.GetInstance(silhuette.Blending);
		}

		public void UnlinkAndDispose()
		{
			Widget.UnlinkAndDispose();
		}

		public void AddNode(Widget widget)
		{
			desertMask.AddNode(widget);
		}

		public void AddHighlightMask(Widget widget)
		{
			Widget["Glow"].AddNode(widget);
		}

		public void AddHighlight(Widget widget)
		{
			Widget["Highlights/Container"].AddNode(widget);
		}

		public void AddBubble(Widget bubble)
		{
			bubbles.AddNode(bubble);
		}

		public void UpdateSize()
		{
			// The block is shown only while the desert mask holds at least one node; an empty mask
			// hides it again.
			Widget.Visible = desertMask.Nodes.Count > 0;
		}
	}
}
