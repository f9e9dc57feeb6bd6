/*
 * Widget that, on each update, asks a supplied callback for textured tiles and mirrors them as
 * child Image widgets. It stretches to fill its container whenever it gets a parent. A change in
 * tile count triggers a full rebind of images in list order. Otherwise images are looked up by
 * texture and only moved and resized, so each tile needs a distinct texture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lime;

namespace Match3.Game.Common;

public class Match3BoardMask : Widget
{
	private readonly Func<Widget, List<(ITexture texture, Vector2 position, Vector2 size)>> getTiles;
	private readonly Dictionary<ITexture, Image> tilesWidgets = new();

	public Match3BoardMask(Func<Widget, List<(ITexture texture, Vector2 position, Vector2 size)>> getTiles)
	{
		this.getTiles = getTiles;
		Updating += Update;
	}

	private void Update(float delta)
	{
		var tiles = getTiles?.Invoke(this);
		if (tiles == null) {
			return;
		}
		// Rebuild path: add Images until there are as many as tiles, bind the first ones in order,
		// record them by texture, and unlink the surplus.
		if (tilesWidgets.Count != tiles.Count)
		{
			while (Nodes.Count < tiles.Count)
			{
				Nodes.Add(new Image());
			}
			tilesWidgets.Clear();

			var images = Descendants.Select(node => node as Image).ToList();
			for (var i = 0; i < images.Count; i++)
			{
				var widget = images[i];
				if (i < tiles.Count)
				{
					tilesWidgets[tiles[i].texture] = widget;
					widget.Texture = tiles[i].texture;
					widget.Position = tiles[i].position;
					widget.Size = tiles[i].size;
				}
				else
				{
					widget.Unlink();
				}
			}
		}
		else
		{
			foreach (var (texture, position, size) in tiles)
			{
				// This path needs the same textures as at the last rebuild, because only a change
				// in count triggers rebinding.
				var widget = tilesWidgets[texture];
				widget.Position = position;
				widget.Size = size;
			}
		}
	}

	protected override void OnParentChanged(Node oldParent)
	{
		base.OnParentChanged(oldParent);
		if (Parent != null)
		{
			ExpandToContainerWithAnchors();
		}
	}
}
