/*
 * Draws a widget filled with a staggered grid of one diamond-shaped isometric tile taken from a
 * texture atlas, and hit-tests it against that tile's opaque pixels. DescriptionFile names both
 * the texture (the path as given) and the atlas description (the path plus ".json"). Both are
 * loaded lazily and dropped by ResetTile, and TileId then picks a tile from that description.
 * Sprite height follows from SpriteWidth and the tile's aspect. GetRenderObject copies widget
 * state into a pooled RenderObject that emits the diamonds, while TryGetTilePoint maps a local
 * point back onto the same layout so the hit test can read one texture pixel.
 */
using Lime;
using System;
using System.Collections.Generic;
using Yuzu;

namespace Cyvinix.Core1.Common.Isometric
{
	[TangerineRegisterNode]
	[TangerineMenuPath(@"Custom/Isometric/")]
	public class IsometricTiledImage : CitronLifeCycle.CitronBaseFrame
	{
		private const string DescriptionFileExtension = "json";
		private string descriptionFilePath;
		private ITexture sourceTexture;
		private IsometricTileAtlasDescription atlasDescription;
		/// <summary>
		/// Drawn size of one diamond; X is set through SpriteWidth and Y is derived in
		/// OnSpriteChanged.
		/// </summary>
		protected Vector2 spriteSize;

		[YuzuMember, TangerineFileProperty(DescriptionFileExtension)]
		public string DescriptionFile
		{
			get => descriptionFilePath;
			[Obsolete("Yuzu Only")]
			set
			{
				// Clears the cached texture, description and tile, so TileId must be assigned
				// after this for its selection to survive.
				descriptionFilePath = value;
				ResetTile();
			}
		}

		[YuzuMember, TangerineDropDownListPropertyEditor(nameof(ListAvailableTileIds))]
		public string TileId
		{
			get => Tile?.Id ?? string.Empty;
			[Obsolete("Yuzu Only")]
			set
			{
				// Looks the id up in the current atlas; if it is not found, Tile becomes null and
				// the sprite height drops to 0.
				Tile = AtlasDescription?.Find(value);
				OnSpriteChanged();
			}
		}

		[YuzuMember]
		public float SpriteWidth
		{
			get => this.spriteSize.X;
			[Obsolete("Yuzu Only")]
			set
			{
				this.spriteSize.X = value;
				OnSpriteChanged();
			}
		}

		protected ITexture SourceTexture
		{
			get
			{
				if (sourceTexture == null)
				{
					// Created once and reused until ResetTile; a null path falls back to an empty
					// string.
					sourceTexture = new SerializableTexture(descriptionFilePath ?? "");
				}
				return sourceTexture;
			}
		}

		protected IsometricTileAtlasDescription AtlasDescription
		{
			get
			{
				if (atlasDescription == null)
				{
					// For a path "tiles/grass" the description is read from "tiles/grass.json",
					// while the texture uses the bare path.
					var descriptionAssetPath = descriptionFilePath == null ? string.Empty : descriptionFilePath + "." + DescriptionFileExtension;
					atlasDescription = IsometricTileAtlasDescription.Get(descriptionAssetPath);
				}
				return atlasDescription;
			}
		}

		protected IsometricTileAtlasDescription.TileDescription Tile { get; set; }

		public IsometricTiledImage()
		{
			// Runs before any tile is chosen, so the sprite height starts at 0 until TileId is
			// set.
			this.SpriteWidth = 100f;
			this.HitTestMethod = HitTestMethod.Contents;
		}

		public IEnumerable<(string name, object value)> ListAvailableTileIds()
		{
			foreach (var tile in AtlasDescription.Tiles)
			{
				// The id serves as both the shown label and the stored value.
				yield return (tile.Id, tile.Id);
			}
		}

		protected override Lime.RenderObject GetRenderObject()
		{
			var globalBlending = GlobalBlending;
			var globalShader = GlobalShader;

			// Pooled object; OnRelease drops its texture and material references when it goes back
			// to the pool.
			var ro = RenderObjectPool<RenderObject>.Acquire();
			ro.Texture = SourceTexture;
			ro.Material = WidgetMaterial.GetInstance(globalBlending, globalShader, 1, TextureBlending.Multiply, false);
			ro.Color = GlobalColor;
			ro.LocalToWorldTransform = this.LocalToWorldTransform;
			ro.Tile = this.Tile;
			ro.WidgetSize = this.Size;
			ro.SpriteSize = this.spriteSize;
			return ro;
		}

		protected override bool PartialHitTestByContents(ref HitTestArgs args)
		{
			if (Tile == null)
			{
				return false;
			}

			// The test point is in world space, so it is mapped back into widget-local space
			// first.
			Matrix32 localToWorldTransformInversed = this.LocalToWorldTransform;
			localToWorldTransformInversed = localToWorldTransformInversed.CalcInversed();
			Vector2 localPoint = localToWorldTransformInversed.TransformVector(args.Point);

			if (!TryGetTilePoint(localPoint, out var tilePoint))
			{
				return false;
			}

			var imageSize = SourceTexture.ImageSize;
			// Tile.UV marks the tile's left corner, which sits at half the tile height. Half the
			// height is subtracted to reach the tile's top edge in the atlas, and tilePoint is
			// then offset from that top-left pixel.
			var heightReducer = Tile.CalcHeight(imageSize) / 2f;
			var x = imageSize.Width * Tile.UV.X;
			var y = imageSize.Height * (Tile.UV.Y - heightReducer);

			return !SourceTexture.IsTransparentPixel(tilePoint.X + (int)x, tilePoint.Y + (int)y);
		}

		protected virtual void OnSpriteChanged()
		{
			// Example: width 100 and Aspect 2 give height 50.
			this.spriteSize.Y = Tile == null ? 0 : this.spriteSize.X / Tile.Aspect;
		}

		/// <summary>
		/// Maps a local point to a pixel offset inside the tile image, or returns false if the
		/// point lies outside every drawn diamond. The usable area is cut down to whole
		/// half-sprites: with sprite 100x50 and Size 320x130, the limits are 300 by 125.
		/// </summary>
		protected virtual bool TryGetTilePoint(in Vector2 localPoint, out IntVector2 tilePoint)
		{
			tilePoint = IntVector2.Zero;
			var halfSpriteSize = spriteSize / 2f;

			var xn = (Size.X / halfSpriteSize.X).Floor();
			var yn = (Size.Y / halfSpriteSize.Y).Floor();

			var xLimit = xn * halfSpriteSize.X;
			var yLimit = yn * halfSpriteSize.Y;

			if (localPoint.X < 0 || localPoint.X > xLimit || localPoint.Y < 0 || localPoint.Y > yLimit)
			{
				return false;
			}

			// Position inside a sprite-sized cell. The cell's centre diamond covers the middle,
			// and each corner triangle belongs to a diagonally offset diamond.
			var remain = new Vector2(localPoint.X % spriteSize.X, localPoint.Y % spriteSize.Y);

			var onLeftEdge = localPoint.X < halfSpriteSize.X;
			var onTopEdge = localPoint.Y < halfSpriteSize.Y;
			var onRightEdge = localPoint.X + halfSpriteSize.X > xLimit;
			var onBottomEdge = localPoint.Y + halfSpriteSize.Y > yLimit;

			// A point in a corner triangle is shifted by half a sprite into the neighbouring
			// offset diamond's coordinates. At the matching widget border no such diamond exists,
			// so the point misses.
			if (TileGeometryHelper.IsLeftTopOutside(spriteSize, remain))
			{
				if (onLeftEdge || onTopEdge)
				{
					return false;
				}
				else
				{
					remain += halfSpriteSize;
				}
			}
			else if (TileGeometryHelper.IsLeftBottomOutside(spriteSize, remain))
			{
				if (onLeftEdge || onBottomEdge)
				{
					return false;
				}
				else
				{
					remain.X += halfSpriteSize.X;
					remain.Y -= halfSpriteSize.Y;
				}
			}
			else if (TileGeometryHelper.IsRightTopOutside(spriteSize, remain))
			{
				if (onRightEdge || onTopEdge)
				{
					return false;
				}
				else
				{
					remain.X -= halfSpriteSize.X;
					remain.Y += halfSpriteSize.Y;
				}
			}
			else if (TileGeometryHelper.IsRightBottomOutside(spriteSize, remain))
			{
				if (onRightEdge || onBottomEdge)
				{
					return false;
				}
				else
				{
					remain -= halfSpriteSize;
				}
			}
			else if (localPoint.X + (spriteSize.X - remain.X) > xLimit || localPoint.Y + (spriteSize.Y - remain.Y) > yLimit)
			{
				return false;
			}

			var imageSize = SourceTexture.ImageSize;
			var textureFullWidth = imageSize.Width * Tile.Width;
			var textureFullHeight = imageSize.Height * Tile.CalcHeight(imageSize);
			// Scales the cell position to pixels of the tile's region, e.g. remain.X 25 of sprite
			// width 100 over a 200-pixel-wide tile gives 50.
			tilePoint.X = (int)((remain.X / spriteSize.X) * textureFullWidth);
			tilePoint.Y = (int)((remain.Y / spriteSize.Y) * textureFullHeight);
			return true;
		}

		private void ResetTile()
		{
			this.sourceTexture = null;
			this.atlasDescription = null;
			this.Tile = null;
		}

		/// <summary>
		/// Tests which side of a diamond edge, through two of the cell's corner midpoints, a point
		/// lies on. The sign compared differs per edge so that each test is true in that corner's
		/// outside triangle.
		/// </summary>
		protected static class TileGeometryHelper
		{
			public static bool IsLeftTopOutside(in Vector2 tileSize, in Vector2 point)
			{
				return (GeometryUtils.CalcPointHalfPlane(point, TileLeft(tileSize), TileTop(tileSize)) < 0);
			}

			public static bool IsRightTopOutside(in Vector2 tileSize, in Vector2 point)
			{
				return (GeometryUtils.CalcPointHalfPlane(point, TileRight(tileSize), TileTop(tileSize)) > 0);
			}

			public static bool IsLeftBottomOutside(in Vector2 tileSize, in Vector2 point)
			{
				return (GeometryUtils.CalcPointHalfPlane(point, TileLeft(tileSize), TileBottom(tileSize)) > 0);
			}

			public static bool IsRightBottomOutside(in Vector2 tileSize, in Vector2 point)
			{
				return (GeometryUtils.CalcPointHalfPlane(point, TileRight(tileSize), TileBottom(tileSize)) < 0);
			}

			private static Vector2 TileLeft(in Vector2 tileSize)
			{
				return new Vector2(0, tileSize.Y / 2);
			}

			private static Vector2 TileTop(in Vector2 tileSize)
			{
				return new Vector2(tileSize.X / 2, 0);
			}

			private static Vector2 TileRight(in Vector2 tileSize)
			{
				return new Vector2(tileSize.X, tileSize.Y / 2);
			}

			private static Vector2 TileBottom(in Vector2 tileSize)
			{
				return new Vector2(tileSize.X / 2, tileSize.Y);
			}
		}

		private class RenderObject : Lime.RenderObject
		{
			private const int VertexPerTile = 4;
			private readonly Vertex[] vertexBucket;

			public ITexture Texture;
			public IMaterial Material;
			public Color4 Color;
			public Matrix32 LocalToWorldTransform;
			public IsometricTileAtlasDescription.TileDescription Tile;
			public Vector2 WidgetSize;
			public Vector2 SpriteSize;

			public RenderObject()
			{
				// Room for two diamonds of four vertices each, refilled for every cell.
				vertexBucket = new Vertex[VertexPerTile * 2];
			}

			public override void Render()
			{
				if (Tile == null || Tile.IsDummy)
				{
					return;
				}

				Renderer.Transform1 = LocalToWorldTransform;
				var tileSize = new Vector2(Tile.Width, Tile.CalcHeight(Texture.ImageSize));
				var halfSpriteSize = SpriteSize / 2f;

				// With sprite 100x50 and widget 320x130, m is 3 and n is 2. The 20 spare pixels
				// across are less than half a sprite, so the last column draws only its centre
				// diamond, while 30 spare pixels down still allow the second diamond on the last
				// row.
				var n = (int)(WidgetSize.Y / SpriteSize.Y).Floor(); // y
				var m = (int)(WidgetSize.X / SpriteSize.X).Floor(); // x
				var useLessXSpace = WidgetSize.X - m * SpriteSize.X < halfSpriteSize.X;
				var useLessYSpace = WidgetSize.Y - n * SpriteSize.Y < halfSpriteSize.Y;

				for (int row = 0; row < n; row++)
				{
					for (int column = 0; column < m; column++)
					{
						var isTwoLine = !((column == m - 1 && useLessXSpace) || (row == n - 1 && useLessYSpace));
						var vertices = TwoLineTileVertices(row, column, halfSpriteSize, tileSize);
						var vertextToRender = (isTwoLine ? 2 : 1) * VertexPerTile;
						// The same buffer is refilled for the next cell after this draw. When both
						// diamonds are sent, the joining strip triangles have zero area, because
						// the second diamond's left and top corners coincide with the first's
						// bottom and right.
						Renderer.DrawTriangleStrip(Texture, null, Material, vertices, vertextToRender);
					}
				}
			}

			protected override void OnRelease()
			{
				// Cleared so a pooled object holds no texture or material between uses.
				Texture = null;
				Material = null;
			}

			private Vertex[] TwoLineTileVertices(int row, int column, in Vector2 halfSpriteSize, in Vector2 tileSize)
			{
				// Centre of the cell's first diamond; the pass with line equal to 1 shifts the
				// second diamond by half a sprite right and down.
				var spriteFixer = new Vector2(this.SpriteSize.X * column + halfSpriteSize.X, this.SpriteSize.Y * row + halfSpriteSize.Y);
				for (int line = 0; line < 2; line++)
				{
					var virtexIndex = line * VertexPerTile;

					// Corners go left, top, bottom, right, so each strip of four forms the
					// diamond's two triangles; Tile.UV maps to the left corner and tileSize spans
					// the texture region.
					ref var vertex1 = ref vertexBucket[virtexIndex];
					vertex1.Pos = new Vector2(spriteFixer.X + halfSpriteSize.X * line - halfSpriteSize.X, spriteFixer.Y + halfSpriteSize.Y * line);
					vertex1.UV1 = this.Tile.UV;
					vertex1.Color = Color;

					ref var vertex2 = ref vertexBucket[virtexIndex + 1];
					vertex2.Pos = new Vector2(spriteFixer.X + halfSpriteSize.X * line, spriteFixer.Y + halfSpriteSize.Y * line - halfSpriteSize.Y);
					vertex2.UV1.X = Tile.UV.X + tileSize.X / 2;
					vertex2.UV1.Y = Tile.UV.Y - tileSize.Y / 2;
					vertex2.Color = Color;

					ref var vertex3 = ref vertexBucket[virtexIndex + 2];
					vertex3.Pos = new Vector2(spriteFixer.X + halfSpriteSize.X * line, spriteFixer.Y + halfSpriteSize.Y * line + halfSpriteSize.Y);
					vertex3.UV1.X = Tile.UV.X + tileSize.X / 2;
					vertex3.UV1.Y = Tile.UV.Y + tileSize.Y / 2;
					vertex3.Color = Color;

					ref var vertex4 = ref vertexBucket[virtexIndex + 3];
					vertex4.Pos = new Vector2(spriteFixer.X + halfSpriteSize.X * line + halfSpriteSize.X, spriteFixer.Y + halfSpriteSize.Y * line);
					vertex4.UV1.X = Tile.UV.X + tileSize.X;
					vertex4.UV1.Y = Tile.UV.Y;
					vertex4.Color = Color;
				}

				return vertexBucket;
			}
		}
	}
}
