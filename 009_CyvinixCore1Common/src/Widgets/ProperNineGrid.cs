/*
 * Widget that draws one texture as a nine-grid of corners, edges and a middle, with border sizes
 * given as fractions of the texture. Each render runs BuildNineGrid, which stores in the parts
 * field a list of destination rectangles with their UV ranges, and the render object draws one
 * sprite per part. The content hit test reads the same list, so it finds nothing before the first
 * render. FillType chooses between repeating the middle strip (Tiled) and stretching a single copy
 * of it.
 */
using System;
using Yuzu;
using Lime;
using Rectangle = Lime.Rectangle;
using System.Collections.Generic;

namespace Cyvinix.Core1.Common.Widgets
{
	[TangerineRegisterNode]
	[TangerineMenuPath("Custom/Proper Nine Grid")]
	public class ProperNineGrid : Widget
	{
		private List<NineGridPart> parts;
		private ITexture tileImage;
		/// <summary>
		/// Border sizes are fractions of the texture: RelativeToTexture multiplies them by
		/// ImageSize, so 0.2 on a 100-pixel-wide texture means 20 pixels.
		/// </summary>
		private float topBoarderSize;
		private float bottomBoarderSize;
		private float leftBoarderSize;
		private float rightBoarderSize;
		private Type fillType = Type.Tiled;
		[YuzuMember]
		public ITexture TileImage
		{
			get
			{
				return tileImage;
			}
			[Obsolete("Yuzu Only")]
			set
			{
				tileImage = value;
			}
		}

		[YuzuMember]
		public float TopBoarderSize
		{
			get
			{
				return topBoarderSize;
			}
			[Obsolete("Yuzu Only")]
			set
			{
				topBoarderSize = value;
			}
		}

		[YuzuMember]
		public float BottomBoarderSize
		{
			get
			{
				return bottomBoarderSize;
			}
			[Obsolete("Yuzu Only")]
			set
			{
				bottomBoarderSize = value;
			}
		}

		[YuzuMember]
		public float LeftBoarderSize
		{
			get
			{
				return leftBoarderSize;
			}
			[Obsolete("Yuzu Only")]
			set
			{
				leftBoarderSize = value;
			}
		}

		[YuzuMember]
		public float RightBoarderSize
		{
			get
			{
				return rightBoarderSize;
			}
			[Obsolete("Yuzu Only")]
			set
			{
				rightBoarderSize = value;
			}
		}

		[YuzuMember]
		public Type FillType
		{
			get
			{
				return fillType;
			}
			[Obsolete("Yuzu Only")]
			set
			{
				fillType = value;
			}
		}
		public ProperNineGrid()
		{
			Presenter = DefaultPresenter.Instance;
			HitTestMethod = HitTestMethod.Contents;
		}

		protected override bool PartialHitTestByContents(ref HitTestArgs args)
		{
			// Преобразуем в локальную систему координат
			var worldToLocal = LocalToWorldTransform;
			worldToLocal = worldToLocal.CalcInversed();
			var localPoint = worldToLocal.TransformVector(args.Point);

			// Переворачиваем координаты в отрицательном диапазоне
			var local0 = new Vector2();
			var local1 = Size;
			// A negative Size mirrors the widget; flipping both the point and the bound keeps the
			// range check in positive coordinates.
			if (local1.X < 0)
			{
				localPoint.X = -localPoint.X;
				local1.X = -local1.X;
			}
			if (local1.Y < 0)
			{
				localPoint.Y = -localPoint.Y;
				local1.Y = -local1.Y;
			}

			if (localPoint.X >= local0.X && localPoint.Y >= local0.Y && localPoint.X < local1.X && localPoint.Y < local1.Y)
			{
				if(parts == null)
					return false;
				// The first part containing the point decides the hit. The point's offset inside
				// that part maps linearly onto the part's UV range, so halfway across a part
				// spanning U 0.2 to 0.8 gives 0.5, which is then scaled to a pixel.
				foreach (var part in parts)
				{
					var deltaP = localPoint - part.Position;

					if (deltaP.X >= 0 && deltaP.Y >= 0 && deltaP.X < part.Size.X && deltaP.Y < part.Size.Y)
					{
						var deltaU = part.UvDot0.X + (part.UvDot1.X - part.UvDot0.X) * (deltaP.X / part.Size.X);
						var deltaV = part.UvDot0.Y + (part.UvDot1.Y - part.UvDot0.Y) * (deltaP.Y / part.Size.Y);
						var pixelU = (int)(TileImage.ImageSize.Width * deltaU);
						var pixelV = (int)(TileImage.ImageSize.Height * deltaV);
						return !TileImage.IsTransparentPixel(pixelU, pixelV);
					}
				}
				return false;

			}

			return false;
		}

		protected override Lime.RenderObject GetRenderObject()
		{
			// Rebuilt on every call, so size, border and fill changes show on the next render.
			// Each build allocates a new list, so later builds never alter the list a render
			// object holds.
			var ro = Lime.RenderObjectPool<RenderObject>.Acquire();
			ro.CaptureRenderState(this);
			ro.Texture = TileImage;
			ro.Color = GlobalColor;
			ro.Parts = BuildNineGrid();
			return ro;
		}

		private List<NineGridPart> BuildNineGrid()
		{
			if (TileImage == null) return null;
			parts = new List<NineGridPart>();
			// Rectangle is used here as four border thicknesses (left, top, right, bottom), not as
			// a box.
			var boarders = new Rectangle(LeftBoarderSize, TopBoarderSize, RightBoarderSize, BottomBoarderSize);
			float scaleMul;
			// A scaleMul of 1 makes the middle tile at the texture's own middle size. A scaleMul
			// of 0 forces the fallback below, which yields a single stretched tile.
			switch (FillType)
			{
				case Type.Sliced:
					scaleMul = 0;
					break;
				case Type.Tiled:
					scaleMul = 1;
					break;
				case Type.Simple:
				default:
					boarders = Rectangle.Empty;
					scaleMul = 0;
					break;
			}

			// Along an axis where the widget is no larger than the texture, each border is its
			// fraction times the widget size; otherwise it keeps its texture-pixel size. For a
			// 100-pixel texture with a 0.2 border, width 50 gives 10 and width 250 gives 20.
			var fitsByWidth = Size.X <= TileImage.ImageSize.Width;
			var fitsByHeight = Size.Y <= TileImage.ImageSize.Height;
			var boardersFromTexture = RelativeToTexture(boarders);
			var dstBoarders = new Rectangle(fitsByWidth ? boarders.Left * Size.X : boardersFromTexture.Left,
				fitsByHeight ? boarders.Top * Size.Y : boardersFromTexture.Top,
				fitsByWidth ? boarders.Right * Size.X : boardersFromTexture.Right,
				fitsByHeight ? boarders.Bottom * Size.Y : boardersFromTexture.Bottom);
			// Holds the middle area's edge coordinates, not thicknesses: right and bottom are Size
			// minus the borders.
			var inner = new Rectangle(fitsByWidth ? boarders.Left * Size.X : boardersFromTexture.Left,
				fitsByHeight ? boarders.Top * Size.Y : boardersFromTexture.Top,
				fitsByWidth ? Size.X - boarders.Right * Size.X : Size.X - boardersFromTexture.Right,
				fitsByHeight ? Size.Y - boarders.Bottom * Size.Y : Size.Y - boardersFromTexture.Bottom);

			#region Child boarders points
			// Inner-edge UVs: leftTop and bottomRight are the left and right U values, topLeft and
			// rightBottom the top and bottom V values. For 0.2 borders they are 0.2 and 0.8.
			var bottomRight = (TileImage.ImageSize.Width - boardersFromTexture.Right) / TileImage.ImageSize.Width;
			var rightBottom = (TileImage.ImageSize.Height - boardersFromTexture.Bottom) / TileImage.ImageSize.Height;
			var leftTop = boardersFromTexture.Left / TileImage.ImageSize.Width;
			var topLeft = boardersFromTexture.Top / TileImage.ImageSize.Height;
			// Tile size in texture pixels. For Sliced and Simple it is 0, and the next lines
			// replace it with the whole middle extent, so the count becomes 1.
			var innerXUvDot = (TileImage.ImageSize.Width - boardersFromTexture.Left - boardersFromTexture.Right) * scaleMul;
			var innerYUvDot = (TileImage.ImageSize.Height - boardersFromTexture.Top - boardersFromTexture.Bottom) * scaleMul;
			innerXUvDot = innerXUvDot <= 0 ? Mathf.Abs(Size.X - boardersFromTexture.Right - boardersFromTexture.Left) : innerXUvDot;
			innerYUvDot = innerYUvDot <= 0 ? Mathf.Abs(Size.Y - boardersFromTexture.Bottom - boardersFromTexture.Top) : innerYUvDot;
			// Tiled example: a 100-pixel texture with 20-pixel borders at width 250 gives a
			// 60-pixel tile and ceil(210 / 60) = 4 columns.
			var countX = (int)Math.Ceiling((Size.X - boardersFromTexture.Right - boardersFromTexture.Left) / innerXUvDot);
			var countY = (int)Math.Ceiling((Size.Y - boardersFromTexture.Bottom - boardersFromTexture.Top) / innerYUvDot);
			countX = countX <= 0 ? 1 : countX;
			countY = countY <= 0 ? 1 : countY;
			#endregion

			#region Inner
			for (int y = 0; y < countY; y++)
			{
				for (int x = 0; x < countX; x++)
				{
					// The last column takes the width that is left: 250 - (60 * 3 + 20 + 20) = 30
					// in the example.
					var innerSize = x == countX - 1 ? Size.X - (innerXUvDot * x + dstBoarders.Left + dstBoarders.Right) : innerXUvDot;
					var innerUvDot = y == countY - 1 ? Size.Y - (innerYUvDot * y + dstBoarders.Top + dstBoarders.Bottom) : innerYUvDot;
					// When tiling, the last column's UV is cut to the same share of the strip:
					// (0.8 - 0.2) * (30 / 60) + 0.2 = 0.5, so the column shows the strip's left
					// half rather than squeezing all of it.
					var rightBottomInnerUvDot = x == countX - 1 && scaleMul > 0 ? (bottomRight - leftTop) * (innerSize / innerXUvDot) + leftTop : bottomRight;
					var bottomRightInnerUvDot = y == countY - 1 && scaleMul > 0 ? (rightBottom - topLeft) * (innerUvDot / innerYUvDot) + topLeft : rightBottom;
					if (countX == 1)
					{
						rightBottomInnerUvDot = bottomRight;
					}

					if (countY == 1)
					{
						bottomRightInnerUvDot = rightBottom;
					}
					parts.Add(new NineGridPart(
						new Vector2(innerXUvDot * x + inner.Left, innerYUvDot * y + inner.Top),
						new Vector2(innerSize, innerUvDot),
						new Vector2(leftTop, topLeft),
						new Vector2(rightBottomInnerUvDot, bottomRightInnerUvDot)));
				}
			}

			#endregion

			// Top and bottom edges reuse the middle's columns. Here the last column's UV is cut
			// only when the widget is wider than the texture.
			for (int x = 0; x < countX; x++)
			{
				var innerSize = x == countX - 1 ? Size.X - (innerXUvDot * x + dstBoarders.Left + dstBoarders.Right) : innerXUvDot;
				var innerUvDot = x == countX - 1 && fitsByWidth == false ? (bottomRight - leftTop) * (innerSize / innerXUvDot) + leftTop : bottomRight;
				parts.Add(new NineGridPart(
					new Vector2(innerXUvDot * x + inner.Left, 0),
					new Vector2(innerSize, dstBoarders.Top),
					new Vector2(leftTop, 0),
					new Vector2(innerUvDot, topLeft)));
				parts.Add(new NineGridPart(
					new Vector2(innerXUvDot * x + inner.Left, inner.Bottom),
					new Vector2(innerSize, dstBoarders.Bottom),
					new Vector2(leftTop, rightBottom),
					new Vector2(innerUvDot, 1)));

			}

			// Left and right edges reuse the middle's rows in the same way, cut only when the
			// widget is taller than the texture.
			for (int y = 0; y < countY; y++)
			{
				var innerYSize = y == countY - 1 ? Size.Y - (innerYUvDot * y + dstBoarders.Top + dstBoarders.Bottom) : innerYUvDot;
				var bottomUvDot = y == countY - 1 && fitsByHeight == false ? (rightBottom - topLeft) * (innerYSize / innerYUvDot) + topLeft : rightBottom;
				parts.Add((new NineGridPart(
					new Vector2(0, innerYUvDot * y + inner.Top),
					new Vector2(dstBoarders.Left, innerYSize),
					new Vector2(0, topLeft),
					new Vector2(leftTop, bottomUvDot))));
				parts.Add(new NineGridPart(
					new Vector2(inner.Right, innerYUvDot * y + inner.Top),
					new Vector2(dstBoarders.Right, innerYSize),
					new Vector2(bottomRight, topLeft),
					new Vector2(1, bottomUvDot)));
			}

			// Four corners follow. A grid of 4 columns and 1 row ends with 4 + 8 + 2 + 4 = 18
			// parts.
			parts.Add(new NineGridPart(
				new Vector2(0, inner.Bottom),
				new Vector2(dstBoarders.Left, dstBoarders.Bottom),
				new Vector2(0, rightBottom),
				new Vector2(leftTop, 1)));
			parts.Add(new NineGridPart(
				new Vector2(0, 0),
				new Vector2(dstBoarders.Left, dstBoarders.Top),
				new Vector2(0, 0),
				new Vector2(leftTop, topLeft)));
			parts.Add(new NineGridPart(
				new Vector2(inner.Right, inner.Bottom),
				new Vector2(dstBoarders.Right, dstBoarders.Bottom),
				new Vector2(bottomRight, rightBottom),
				new Vector2(1, 1)));
			parts.Add(new NineGridPart(
				new Vector2(inner.Right, 0),
				new Vector2(dstBoarders.Right, dstBoarders.Top),
				new Vector2(bottomRight, 0),
				new Vector2(1, topLeft)));
			return parts;
		}


		private Rectangle RelativeToTexture(Rectangle bordersRelative)
		{
			return new Rectangle(
				bordersRelative.Left * TileImage.ImageSize.Width,
				bordersRelative.Top * TileImage.ImageSize.Height,
				bordersRelative.Right * TileImage.ImageSize.Width,
				bordersRelative.Bottom * TileImage.ImageSize.Height);
		}
		private class RenderObject : WidgetRenderObject
		{
			public ITexture Texture;
			public Color4 Color;
			public List<NineGridPart> Parts;

			public override void Render()
			{
				// Texture is null only when BuildNineGrid returned null Parts, so returning here
				// keeps the loop off a null list.
				if (Texture == null) return;
				PrepareRenderState();
				foreach (var part in Parts)
				{
					Renderer.DrawSprite(Texture, Color, part.Position, part.Size, part.UvDot0, part.UvDot1);
				}
			}

			protected override void OnRelease()
			{
				Texture = null;
				Parts = null;
			}
		}

		public enum Type
		{
			Sliced,
			Tiled,
			Simple,
		}
		/// <summary>
		/// One sprite of the grid: Position and Size are in local widget coordinates, and UvDot0
		/// and UvDot1 are its top-left and bottom-right UVs.
		/// </summary>
		private struct NineGridPart
		{
			public readonly Vector2 Position;
			public readonly Vector2 Size;
			public readonly Vector2 UvDot0;
			public readonly Vector2 UvDot1;

			public NineGridPart(Vector2 position, Vector2 size, Vector2 uvDot0, Vector2 uvDot1)
			{
				Position = position;
				Size = size;
				UvDot0 = uvDot0;
				UvDot1 = uvDot1;
			}
		}
	}
}
