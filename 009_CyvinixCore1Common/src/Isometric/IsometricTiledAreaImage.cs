/*
 * Draws one isometric atlas tile repeated over a diamond-shaped area of AreaSize.X by AreaSize.Y
 * cells, and a fractional size draws partial cells at the far edges. OnSpriteChanged recomputes
 * the area's four corner points whenever the sprite or AreaSize changes. IsAreaContains tests
 * points against those corners, and TryGetTilePoint maps a local point inside the area to a pixel
 * of the source tile. Drawing is handed to a pooled RenderObject that receives a snapshot of
 * texture, material, transform, tile and sizes, and emits one four-vertex triangle strip per cell.
 */
using Lime;
using Yuzu;
using Cyvinix.Core1.Common.Utils;

namespace Cyvinix.Core1.Common.Isometric
{
	[TangerineRegisterNode]
	[TangerineMenuPath("Custom/Isometric/")]
	public class IsometricTiledAreaImage : IsometricTiledImage
	{
		/// <summary>
		/// These corners are valid only after OnSpriteChanged has run with a non-null Tile.
		/// </summary>
		private Vector2 areaSize;
		private Vector2 areaTop;
		private Vector2 areaLeft;
		private Vector2 areaRight;
		private Vector2 areaBottom;

		[YuzuMember]
		public Vector2 AreaSize
		{
			get => areaSize;
			[System.Obsolete("Yuzu Only")]
			set
			{
				areaSize = value;
				OnSpriteChanged();
			}
		}

		protected override void OnSpriteChanged()
		{
			base.OnSpriteChanged();
			if (Tile == null) {
				return;
			}
			Vector2 halfSpriteSize = spriteSize / 2;
			// Example: X = 3 gives ceil(2) - 1 = 1 and X = 4 gives ceil(2.5) - 1 = 2. The left
			// corner is pushed down by that many sprite heights, so areaTop lands at y 0 for odd X
			// and at half a sprite for even X.
			int count = ((AreaSize.X + 1) / 2).Ceiling() - 1;
			areaLeft = new Vector2(0, halfSpriteSize.Y + count * spriteSize.Y);
			areaTop = new Vector2(AreaSize.X * halfSpriteSize.X, areaLeft.Y - AreaSize.X * halfSpriteSize.Y);
			areaBottom = new Vector2(AreaSize.Y * halfSpriteSize.X, areaLeft.Y + AreaSize.Y * halfSpriteSize.Y);
			// The fourth corner completes the parallelogram: right = top + bottom - left, where
			// left.X is 0.
			areaRight = new Vector2(areaTop.X + areaBottom.X, areaBottom.Y - areaLeft.Y + areaTop.Y);
		}

		protected override Lime.RenderObject GetRenderObject()
		{
			Blending blending = GlobalBlending;
			ShaderId shader = GlobalShader;
			// Pooled objects are reused, and OnRelease clears the texture and material references.
			var ro = RenderObjectPool<RenderObject>.Acquire();
			ro.Texture = SourceTexture;
			ro.Material = WidgetMaterial.GetInstance(blending, shader, 1, TextureBlending.Multiply);
			ro.Color = GlobalColor;
			ro.LocalToWorldTransform = LocalToWorldTransform;
			ro.Tile = Tile;
			ro.AreaSize = AreaSize;
			ro.SpriteSize = spriteSize;
			return ro;
		}

		/// <summary>
		/// The point is first wrapped into one sprite-sized cell by modulo. The four ordered checks
		/// are exclusive, and each shifts the wrapped point by half a sprite on both axes before it
		/// is scaled into tile pixels.
		/// </summary>
		protected override bool TryGetTilePoint(in Vector2 localPoint, out IntVector2 tilePoint)
		{
			if (!IsAreaContains(localPoint)) {
				tilePoint = IntVector2.Zero;
				return false;
			}
			Vector2 halfSpriteSize = spriteSize / 2;
			Vector2 modPoint = new Vector2(localPoint.X % spriteSize.X, localPoint.Y % spriteSize.Y);
			if (TileGeometryHelper.IsLeftTopOutside(spriteSize, modPoint)) {
				modPoint += halfSpriteSize;
			} else if (TileGeometryHelper.IsLeftBottomOutside(spriteSize, modPoint)) {
				modPoint.X += halfSpriteSize.X;
				modPoint.Y -= halfSpriteSize.Y;
			} else if (TileGeometryHelper.IsRightTopOutside(spriteSize, modPoint)) {
				modPoint.X -= halfSpriteSize.X;
				modPoint.Y += halfSpriteSize.Y;
			} else if (TileGeometryHelper.IsRightBottomOutside(spriteSize, modPoint)) {
				modPoint -= halfSpriteSize;
			}
			var size = SourceTexture.ImageSize;
			var tileWidth = size.Width * Tile.Width;
			var tileHeight = size.Height * Tile.CalcHeight(size);
			// Example: with spriteSize (100,50), modPoint.X 25, a 512-wide texture and Tile.Width
			// 0.25, tileWidth is 128 and X = 25/100*128 = 32.
			tilePoint.X = (int)(modPoint.X / spriteSize.X * tileWidth);
			tilePoint.Y = (int)(modPoint.Y / spriteSize.Y * tileHeight);
			return true;
		}

		/// <summary>
		/// All four comparisons are strict, so a point exactly on an edge gives 0 and counts as
		/// outside.
		/// </summary>
		private bool IsAreaContains(in Vector2 point)
		{
			return GeometryUtils.CalcPointHalfPlane(point, areaLeft, areaTop) > 0
				&& GeometryUtils.CalcPointHalfPlane(point, areaRight, areaTop) < 0
				&& GeometryUtils.CalcPointHalfPlane(point, areaLeft, areaBottom) < 0
				&& GeometryUtils.CalcPointHalfPlane(point, areaRight, areaBottom) > 0;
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
			public Vector2 AreaSize;
			public Vector2 SpriteSize;

			public RenderObject()
			{
				vertexBucket = new Vertex[VertexPerTile];
			}

			public override void Render()
			{
				// Dummy tiles carry placeholder geometry and are skipped entirely.
				if (Tile == null || Tile.IsDummy) {
					return;
				}
				Renderer.Transform1 = LocalToWorldTransform;
				var halfSpriteSize = SpriteSize / 2;
				// Half the tile's extent in UV units: the width is a fraction of the texture
				// width, and the height comes from CalcHeight.
				var halfTileSize = new Vector2(Tile.Width, Tile.CalcHeight(Texture.ImageSize)) / 2;
				Vector2 positionOffset = Vector2.Zero;
				// This is the same row offset as in OnSpriteChanged, so the drawn cells line up
				// with the corners used for hit testing.
				int rowOffset = ((AreaSize.X + 1) / 2).Ceiling() - 1;
				// Each inner step moves half a sprite right and up. Each outer step moves half a
				// sprite right and, through the added row, half a sprite down.
				for (int i = 0; i < AreaSize.Y; i++) {
					// Example: AreaSize.Y 2.5 gives parts 1, 1, 0.5 for rows 0 to 2.
					float tileHeightPart = Mathf.Min(1, AreaSize.Y - i);
					positionOffset.X = halfSpriteSize.X * i;
					positionOffset.Y = -halfSpriteSize.Y * i;
					for (int j = 0; j < AreaSize.X; j++) {
						float tileWidthPart = Mathf.Min(1, AreaSize.X - j);
						Vertex[] vertices = TileVertices(positionOffset, rowOffset + i, halfSpriteSize,
							halfTileSize, tileWidthPart, tileHeightPart);
						Renderer.DrawTriangleStrip(Texture, null, Material, vertices, VertexPerTile);
						positionOffset.X += halfSpriteSize.X;
						positionOffset.Y -= halfSpriteSize.Y;
					}
				}
			}

			protected override void OnRelease()
			{
				Texture = null;
				Material = null;
			}

			/// <summary>
			/// Builds the vertices in strip order left, top, bottom, right. Tile.UV is the left
			/// corner in the atlas, and the right corner sits at UV.X + Tile.Width. A partial width
			/// pulls the top and right corners back toward the left one; for example, a part of 0.5
			/// puts the top vertex halfway along the left-top edge, with the UVs shrunk by the same
			/// fraction.
			/// </summary>
			private Vertex[] TileVertices(in Vector2 positionOffset, int row, in Vector2 halfSpriteSize,
				in Vector2 halfTileSize, float tileWidthPart, float tileHeightPart)
			{
				float offsetX = positionOffset.X + halfSpriteSize.X;
				float offsetY = positionOffset.Y + halfSpriteSize.Y + row * SpriteSize.Y;
				vertexBucket[0] = new Vertex() {
					Pos = new Vector2(offsetX - halfSpriteSize.X, offsetY),
					UV1 = Tile.UV,
					Color = Color
				};
				float wp = 1 - tileWidthPart;
				vertexBucket[1] = new Vertex() {
					Pos = new Vector2(offsetX - wp * halfSpriteSize.X, offsetY - tileWidthPart * halfSpriteSize.Y),
					UV1 = new Vector2(
						Tile.UV.X + halfTileSize.X - wp * halfTileSize.X,
						Tile.UV.Y - halfTileSize.Y + wp * halfTileSize.Y
					),
					Color = Color
				};
				float hp = 1 - tileHeightPart;
				vertexBucket[2] = new Vertex() {
					Pos = new Vector2(offsetX - hp * halfSpriteSize.X, offsetY + tileHeightPart * halfSpriteSize.Y),
					UV1 = new Vector2(
						Tile.UV.X + halfTileSize.X - hp * halfTileSize.X,
						Tile.UV.Y + halfTileSize.Y - hp * halfTileSize.Y
					),
					Color = Color
				};
				vertexBucket[3] = new Vertex() {
					Pos = new Vector2(offsetX + halfSpriteSize.X - (2 - tileWidthPart - tileHeightPart) * halfSpriteSize.X,
						offsetY + (tileHeightPart - tileWidthPart) * halfSpriteSize.Y),
					UV1 = new Vector2(
						Tile.UV.X + Tile.Width - (2 - tileWidthPart - tileHeightPart) * halfTileSize.X,
						Tile.UV.Y + (tileHeightPart - tileWidthPart) * halfTileSize.Y
					),
					Color = Color
				};
				// The same buffer is reused and overwritten on every call, and it is consumed by
				// DrawTriangleStrip before the next call.
				return vertexBucket;
			}
		}
	}
}
