/*
 * Draws the board's items, bonus widgets, turn-limit overlays, keys and waffle tiles, and updates
 * the row-transition, waffle-mesh and galantine shake-grid state. An item is either drawn at once
 * through RendererWrapper, with optional rotation and directional clipping (DrawSpriteClipped,
 * then DrawClippedHelper, then DrawGradient), or queued as a render job through the
 * ILayeredRenderer methods into mechanicRenderQueue. PrepareRender records each layer under its
 * resolved index so that PerformRender can walk those chains, optionally under a stencil test, and
 * then clear the record. fieldTransitionProgress is shared state: it drives per-row offsets and
 * alphas and the fade-in of anims. Spawn-area removal recreates area 0 when the last area goes, so
 * at least one area remains.
 */
using Lime;
using System;
using System.Collections.Generic;
using System.Linq;
using Match3.Game.Mechanics;
using Match3.Game.Common;
using System.Runtime.CompilerServices;
using Rectangle = Lime.Rectangle;
using Match3.Game.Common.Extra;
using Match3.Game.Common.Components;
using Cyvinix.Core1.Common.Utils;

namespace Match3.Game
{
	public partial class Board : LogicBoard, IContextSeeker, ILinkerResolver, ILayeredRenderer, ISpawnResolver
	{
		#region Draw functions
		/// <summary>
		/// Builds one item's frame. An item with a widget only queues its bonus. Otherwise scale
		/// and offset come from the dying state, the bob, match and combo timers and the cell zoom.
		/// The bonus is queued first. The body is then drawn as a queued drop-capsule job, as a
		/// clipped sprite, or by resizing a chip. Time-bonus and turn overlays follow.
		/// </summary>
		public virtual void DrawItem(Item item)
		{
			// Maps the configured top galantine level, 1 to 5, to its blocker. Any other config
			// value throws, so every DrawItem call fails while the config is out of range.
			CellBlocker MaxGalantineCellBlocker()
			{
				switch (Match3GlobalEnvironment.Instance.Config.MaxGalantineLevel) {
					case 1:
						return CellBlocker.Galantine1;
					case 2:
						return CellBlocker.Galantine2;
					case 3:
						return CellBlocker.Galantine3;
					case 4:
						return CellBlocker.Galantine4;
					case 5:
						return CellBlocker.Galantine5;
					default:
						throw new Lime.Exception("Invalid MaxGalantineLevel");
				}
			}

			Cell cell = item.cell;

			// dontMoveBonus later stops the bonus, capsule and sprite from taking the bob, combo
			// and shake offsets.
			CheckMechanicFreezesContent(cell, out var freezed, out var dontMoveBonus);

			// A null cell makes the comparison false, so items without a cell still get their
			// bonus drawn.
			bool nonDrawableGalantineBonus = item.IsBonusOrFlash && cell?.blocked == MaxGalantineCellBlocker();

			// A widget-based item is shown by its widget. Only its bonus job is queued, with unit
			// scale, no offset and no highlight.
			if (item.widget != null) {
				if (!nonDrawableGalantineBonus) {
					DrawBonusFromItem(item, 1, Vector2.Zero, 0);
				}
				return;
			}

			var rPos = Vector2.Zero;
			// Plague cells count as unblocked, so their items use the normal scale factor.
			bool blocked = (item.cell != null) && (item.cell.blocked != CellBlocker.None) && !item.cell.IsPlague;

			float scale = blocked ? item.AdvancedScaleFactorInsideBlocker : item.AdvancedScaleFactor;
			float highlight = 0f;

			if (cell != null && cell.state == CellState.Dying) {
				// These kinds and trash contents vanish at once while dying. Other non-bonus items
				// shrink as scale = 1 - timer * 4, clamped: timer 0.1 gives 0.6, and 0.25 or more
				// gives 0. This replaces the blocked scale chosen above.
				if (item.kind >= ItemKind.ItemMarble1 || item.kind == ItemKind.ItemCornerstoneKind || item.kind == ItemKind.Reserved
					 || MechanicFactory.IsTrash(cell.Content) || MechanicFactory.IsHardTrash(cell.Content) || MechanicFactory.IsMovingHardTrash(cell.Content)
					 || MechanicFactory.IsTrashInnateLevelOne(cell.Content) || MechanicFactory.IsTrashInnateLevelTwo(cell.Content)
				) {
					return;
				} else if (!item.IsBonusOrFlash) {
					scale = (1 - cell.timer * 4).Clamp(0, 1);
				}
			}

			if (item.bobEffectTimer > 0) {
				// x forms a triangle over the normalized timer: 0 at both ends and 1 halfway. At a
				// quarter of the duration, x = 1 - 0.25 * 2 = 0.5. The same x grows the scale and
				// pushes the item along bobEffectAngle.
				float x = item.bobEffectTimer / LogicBoard.BobEffectDuration;
				x = 1 - (x - 0.5f).Abs() * 2;
				scale += x * LogicBoard.BobEffectMarbleScale;
				rPos += Vector2.CosSinRough(item.bobEffectAngle * Mathf.DegToRad) * x * LogicBoard.BobEffectGainFactor;
			}

			if (item.matchHighlightTimer > 0) {
				// x counts elapsed blinks. The cosine mapping gives 0 at whole counts and 1 at
				// half counts, so each blink is a smooth pulse: x = 0.5 gives cos(pi) = -1, then
				// 0.5 + 0.5 = 1.
				float x = (item.matchHighlightTimer / LogicBoard.MatchHighlightTime) * LogicBoard.MatchHighlightBlinks;
				x = Mathf.Cos(x * Mathf.Pi * 2) * -0.5f + 0.5f;
				scale += x * LogicBoard.MatchHighlightSize;
				highlight = x * LogicBoard.MatchHighlightBrightness;
			}

			if (item.comboHighlightTimer > 0 && item.comboHighlightTimer < LogicBoard.ComboHighlightTime) {
				// ComboHighlightBlinks (2) makes two pulses over ComboHighlightTime. The guard above
				// excludes the boundary values.
				float x = item.comboHighlightTimer / LogicBoard.ComboHighlightTime * LogicBoard.ComboHighlightBlinks;
				x = Mathf.Cos(x * Mathf.Pi * 2) * -0.5f + 0.5f;
				scale += x * LogicBoard.ComboHighlightSize;
				highlight = x * LogicBoard.ComboHighlightBrightness;
				// The combo pulse also shifts the item toward comboHighlightDirection, in cell
				// units. Its highlight replaces the match highlight rather than adding to it.
				rPos += LogicBoard.CellSize * (Vector2)item.comboHighlightDirection * x * LogicBoard.ComboHighlightOffset;
			}

			// The cell zoom multiplies everything accumulated so far. With no cell the factor is
			// 1.
			scale *= cell?.ZoomInFactor ?? 1;

			var pos = item.Position + rPos;
			var color = Color4.White;
			var type = MarbleTextureType.ItemWithShadow;
			if (cell != null) {
				// Special and spiral deaths use the texture without a shadow.
				if (cell.state == CellState.DyingSpecial || cell.state == CellState.DyingSpiral) {
					type = MarbleTextureType.OnlyItem;
				}
			}
			GetItemTextureAndSize(item, out var itemTex, out var itemRect, type);
			// An ice bomb only counts while a turn limit is active.
			bool iceBomb = item.turnLimit > 0 && item.iceBomb;

			color *= globalColor;
			if (!nonDrawableGalantineBonus) {
				// The bonus scale comes from config, not from the accumulated item scale. Its
				// offset follows rPos unless dontMoveBonus is set.
				float s = blocked ? Match3GlobalEnvironment.Instance.Config.BlockedBonusScale : Match3GlobalEnvironment.Instance.Config.BonusDefaultScale;
				Vector2 p = dontMoveBonus ? Vector2.Zero : rPos;
				DrawBonusFromItem(item, s, p, highlight);
			}
			float imageScale = scale;
			// Only the item image shrinks by 10%. The time-bonus and turn overlays keep the
			// unshrunk scale.
			if (iceBomb) {
				imageScale *= 0.9f;
			}
			// For a cornerstone, the scale is replaced by a config value, dropping the bob,
			// highlight and zoom. The capsule widget is positioned and queued as a render job
			// instead of being drawn now.
			if (item.kind == ItemKind.ItemCornerstoneKind && !suppressCapsuleTemplpate) {
				imageScale = blocked ? Match3GlobalEnvironment.Instance.Config.BlockedCornerstoneScale : Match3GlobalEnvironment.Instance.Config.CornerstoneDefaultScale;
				InitDropCapsule(item);
				item.DropCapsule.Position = dontMoveBonus ? pos : pos + GetPositionOffsetForShakeEffect(cell) * LogicBoard.CellSize;
				item.DropCapsule.Scale = Vector2.One * imageScale;
				item.DropCapsule.Color = color;
				ILayeredRenderer renderer = this;
				IntVector2 coordinate = cell?.Coordinate ?? InvalidCell;
				// Cells that are, or were originally, galantine render on the Galantine layer. All
				// others use Items.
				BoardLayer boardLayer = (cell?.IsGalantine == true || cell?.IsOriginallyGalantine == true) ? BoardLayer.Galantine : BoardLayer.Items;

				// An unclipped item needs one job. A clipped one gets a DuplicateItem stencil job,
				// plus a second copy shifted by clippingPairOffset when its cell has a teleport
				// source.
				if (item.clipping == 0) {
					renderer.EnqueueRenderJob(new SimpleRenderJob() {
						Visual = item.DropCapsule,
						Priority = MechanicFactory.CalcRenderOrder(coordinate, Vector2.Zero),
						BoardLayer = boardLayer
					});
				} else {
					renderer.EnqueueRenderJob(new SimpleRenderJob() {
						Visual = item.DropCapsule,
						Priority = MechanicFactory.CalcRenderOrder(coordinate, Vector2.Zero),
						BoardLayer = boardLayer,
						StencilValue = (byte)StencilValue.DuplicateItem
					});
					if (item.clippingPairOffset != Vector2.Zero && item.cell.teleportSource != InvalidCell) {
						int priority = MechanicFactory.CalcRenderOrder(coordinate, item.clippingPairOffset);
						renderer.EnqueueRenderJob(new SimpleRenderJob() {
							Visual = item.DropCapsule,
							Offset = item.clippingPairOffset,
							Priority = priority,
							BoardLayer = boardLayer,
							StencilValue = (byte)StencilValue.DuplicateItem
						});
					}
				}
			} else if (itemTex != null) {
				// Despite its name, llCorner is the top-left corner that DrawSpriteClipped
				// expects: the centre minus half the size, plus the shake offset.
				Vector2 offset = dontMoveBonus ? Vector2.Zero : GetPositionOffsetForShakeEffect(cell) * LogicBoard.CellSize;
				Vector2 size = itemRect * imageScale;
				Vector2 llCorner = pos - size * 0.5f + offset;

				DrawSpriteClipped(item, itemTex, color, llCorner, size);

				if (highlight > 0) {
					// A second pass with additive blending and alpha = highlight brightens the
					// sprite. The push and pop restore the previous blending.
					RendererWrapper.Current.PushState(RenderState.Blending);
					RendererWrapper.Current.Blending = Blending.Add;

					var col = color * Color4.FromFloats(1, 1, 1, highlight);
					DrawSpriteClipped(item, itemTex, col, llCorner, size);

					RendererWrapper.Current.PopState();
				}

				// The overlay is drawn while active or while its fade timer runs. The fade factor
				// goes from 0 toward 1 as the timer drops.
				if (item.montpensier || item.montpensierFadeOutTimer > 0) {
					var col = color;
					if (item.montpensierFadeOutTimer > 0) {
						col = col.Transparentify(1 - item.montpensierFadeOutTimer / LogicBoard.MontpensierFadeTime);
					}

					RendererWrapper.Current.PushState(RenderState.Transform1);
					// The per-kind matrix, indexed by kind minus one, is scaled and moved to the
					// corner, so the sprite is drawn in unit space.
					RendererWrapper.Current.MultiplyTransform1(
						montpensierTransforms[(int)item.kind - 1] * Matrix32.Scaling(imageScale, imageScale) * Matrix32.Translation(llCorner)
					);

					RendererWrapper.Current.DrawSprite(montpensierTexture, col, Vector2.Zero, Vector2.One, Vector2.Zero, Vector2.One);
					RendererWrapper.Current.PopState();
				}

			} else {
				// With no texture, the item is drawn by a chip at its coordinate, and only the
				// chip's scale is set here.
				if (Chips.TryGetValue(cell.Coordinate, out var chip)) {
					chip.ItemScale = new Vector2(imageScale);
				}
			}

			if (item.timeBonus) {
				// This overlay uses scale rather than imageScale, so the ice-bomb shrink and the
				// cornerstone override do not apply.
				RendererWrapper.Current.DrawSprite(timeBonusTexture, color, pos - itemRect * scale * 0.5f, itemRect * scale, Vector2.Zero, Vector2.One);
			}

			if (item.turnLimit > 0) {
				DrawTurnsOverlay(item, globalColor, pos, scale, item.iceBomb);
			}
		}

		/// <summary>
		/// Queues a BonusRenderJob for the item's bonus widget. A bonus that is still spawning goes
		/// to its own layer, with no stencil and no duplicate. A clipped item gets a stencil-tagged
		/// job plus, when paired, a shifted copy. cell is dereferenced without a check, so an item
		/// with a bonus widget needs a cell.
		/// </summary>
		void DrawBonusFromItem(Item item, float scale, Vector2 offset, float highlight)
		{
			if (item.bonusWidget == null) {
				return;
			}

			var cell = item.cell;
			int priority = MechanicFactory.CalcRenderOrder(cell.Coordinate, Vector2.Zero);
			BoardLayer boardLayer = (cell.IsGalantine || cell.IsOriginallyGalantine) ? BoardLayer.Galantine : BoardLayer.Items;

			var renderJob = new BonusRenderJob(priority, boardLayer, item.bonusWidget, globalColor, offset, highlight, scale);
			ILayeredRenderer renderer = this;

			if (item.spawningBonus) {
				renderJob.BoardLayer = BoardLayer.SpawningBonus;
				renderer.EnqueueRenderJob(renderJob);
				return;
			}

			if (item.clipping == 0) {
				renderer.EnqueueRenderJob(renderJob);
			} else {
				renderJob.StencilValue = (byte)StencilValue.DuplicateItem;
				renderer.EnqueueRenderJob(renderJob);

				if (item.clippingPairOffset == Vector2.Zero || cell.teleportSource == InvalidCell) {
					return;
				}

				// The duplicate's offset is the caller's offset plus the pair offset. Its priority
				// is recomputed from the pair offset.
				offset += item.clippingPairOffset;
				priority = MechanicFactory.CalcRenderOrder(cell.Coordinate, item.clippingPairOffset);

				renderer.EnqueueRenderJob(new BonusRenderJob(priority, boardLayer, item.bonusWidget, globalColor, offset, highlight, scale) {
					StencilValue = (byte)StencilValue.DuplicateItem
				});
			}
		}

		/// <summary>
		/// The fan radius is the mean cell side * 0.9 * scale: for 80 by 80 cells at scale 1 that
		/// is 72. When requested, the snowflake icon is drawn centred at 1.4 times its image size
		/// times scale.
		/// </summary>
		private void DrawTurnsOverlay(Item item, Color4 color, Vector2 position, float scale, bool snowflakeIcon)
		{
			DrawFan(position, (LogicBoard.CellSize.X + LogicBoard.CellSize.Y) * 0.5f * 0.9f * scale, color, item.turnLimit, item.turnsLeft);

			if (snowflakeIcon) {
				Vector2 insize = (Vector2)iceBombIcoTexture.ImageSize * 1.4f;
				RendererWrapper.Current.DrawSprite(iceBombIcoTexture, color,
					position - insize * scale * 0.5f, insize * scale,
					Vector2.Zero, Vector2.One);
			}
		}

		/// <summary>
		/// Adds the MarbleGroup node's position, measured from its parent's centre, to the item
		/// position. If the node is absent, the plain item position is returned. The item must have
		/// a widget.
		/// </summary>
		private Vector2 GetItemPositionFromAnimation(Cell cell)
		{
			Vector2 pos = cell.Item.Position;
			var group = cell.Item.widget.TryFindNode("MarbleGroup");
			if (group != null) {
				pos += (group as Widget).Position - (group.Parent as Widget).Size / 2;
			}

			return pos;
		}

		private void DrawItemAfterWidget(Cell cell, Color4 color)
		{
			// Widget items get their turn fan at unit scale after the widget is drawn, but not
			// while the cell is dying.
			if (cell.state != CellState.Dying && cell.Item.turnLimit > 0) {
				var pos = GetItemPositionFromAnimation(cell);
				DrawTurnsOverlay(cell.Item, color, pos, 1f, cell.Item.iceBomb);
			}
		}

		/// <summary>
		/// Runs after the main item pass. It draws the turn overlay for widget items and a key icon
		/// at 0.8 of the mean cell side, centred on the item or on its animated marble and clipped
		/// like the item.
		/// </summary>
		private void PostDrawItem(Cell cell, Color4 color)
		{
			if (cell?.Item == null) {
				return;
			}

			if (cell.Item.widget != null) {
				DrawItemAfterWidget(cell, color);
			}

			if (cell.Item.HaveKey) {
				Vector2 pos = (cell.Item.widget == null) ? cell.Item.Position : GetItemPositionFromAnimation(cell);
				Vector2 sz = new Vector2((LogicBoard.CellSize.X + LogicBoard.CellSize.Y) / 2 * 0.8f);

				DrawSpriteClipped(cell.Item, keyTexture, color, pos - sz / 2, sz);
			}
		}

		/// <summary>
		/// Draws the sprite clipped by item.clipping
		/// The sprite is assumed to be of logical field cell size.
		/// </summary>
		private static void DrawSpriteClipped(Item item, ITexture tex, Color4 color, Vector2 leftTopCorner, Vector2 imageSize)
		{
			float clip = item.clipping;
			bool isBlocked = (item.cell != null) && (item.cell.blocked != CellBlocker.None);

			// Blocked items ignore AdvancedRotation. When rotating, the transform pivots on the
			// sprite centre, and the sprite is then drawn centred on the origin.
			float rotation = item.BaseRotation + (isBlocked ? 0 : item.AdvancedRotation);
			Vector2 pos = leftTopCorner;

			if (rotation != 0) {
				RendererWrapper.Current.PushState(RenderState.Transform1);
				RendererWrapper.Current.MultiplyTransform1(
					Matrix32.TransformationRough(Vector2.Zero, Vector2.One, rotation * Mathf.DegToRad, leftTopCorner + imageSize / 2)
				);
				pos = -imageSize / 2;
			}

			// The clip fraction is capped at 1. The main part is cut by clip inside the rotation.
			// After the pop, the paired part is drawn unrotated at the pair offset, cut by the
			// rest. For example, clip 0.3 cuts 30% from the main part and 70% from the pair.
			if (clip > 0) {
				Vector2 po = item.clippingPairOffset;

				clip = Mathf.Min(clip, 1);
				DrawClippedHelper(tex, color, pos, imageSize, clip, item.clipDirection);

				if (rotation != 0) {
					RendererWrapper.Current.PopState();
				}

				if (po != Vector2.Zero) {
					pos = leftTopCorner + po;
					DrawClippedHelper(tex, color, pos, imageSize, 1 - clip, item.clippingPairDirection);
				}
			} else {
				RendererWrapper.Current.DrawSprite(tex, color, pos, imageSize, Vector2.Zero, Vector2.One);

				// The pop must mirror the push in both branches, or the transform stack is left
				// unbalanced.
				if (rotation != 0) {
					RendererWrapper.Current.PopState();
				}
			}
		}

		/// <summary>
		/// Draw sprite clipped by one side [clip] fraction and fade out ending with a special gradient effect
		/// </summary>
		private static void DrawClippedHelper(
			ITexture tex, Color4 color, Vector2 leftTop, Vector2 imageSize, float clip, Direction clipDir)
		{
			// (UV1..UV2) basic rect for texture drawing
			var rect = new Rectangle(
				clipDir == Direction.Left ? clip : 0,
				clipDir == Direction.Up ? clip : 0,
				clipDir == Direction.Right ? clip : 0,
				clipDir == Direction.Down ? clip : 0
			);
			// rect holds the clip for each side. uvRect spans from (left, top) to (1 - right, 1 -
			// bottom). For a Left clip of 0.3 it is (0.3, 0) to (1, 1), drawn 0.3 of the width in
			// and 0.7 wide.
			var uvRect = new Rectangle(rect.A, Vector2.One - rect.B);

			float gradientLen = 0;
			// Above 0.85, the colour fades by (clip - 0.85) / 0.15, so 0.925 gives 0.5, and the
			// gradient covers the remaining 1 - clip. Below 0.1 it equals clip. In between it runs
			// from 0.1 to 0.15. Both joins match: 0.15 at 0.85, and 0.1 at 0.1.
			if (clip > 0.85f) {
				color = color.Transparentify((clip - 0.85f) / 0.15f);
				gradientLen = 1 - clip;
			} else if (clip < 0.1f) {
				gradientLen = clip;
			} else {
				gradientLen = Mathf.Lerp((clip - 0.1f) / 0.75f, 0.1f, 0.15f);
			}

			if (gradientLen > 0) {
				var col = color;
				col.A = 0;

				// Gradient rect colored with col (from color to transparent)
				var r = uvRect;
				// The strip sits on the clipped side of the kept area and reaches back into the
				// cut part. For a Left clip of 0.3, gradientLen is 0.1 + 0.05 * 0.2667 = 0.113, so
				// u runs from about 0.187 to 0.3. An unknown direction disables it.
				switch (clipDir) {
					case Direction.Left:
						r.Right = r.Left;
						r.Left -= gradientLen;
						break;

					case Direction.Up:
						r.Bottom = r.Top;
						r.Top -= gradientLen;
						break;

					case Direction.Right:
						r.Left = r.Right;
						r.Right += gradientLen;
						break;

					case Direction.Down:
						r.Top = r.Bottom;
						r.Bottom += gradientLen;
						break;

					default:
						gradientLen = 0;
						break;
				}

				if (gradientLen > 0) {
					// The same leftTop + uv * imageSize mapping places both the strip and the
					// sprite, so each covers exactly its own texture coordinates.
					DrawGradient(tex, new Rectangle(leftTop + r.A * imageSize, leftTop + r.B * imageSize), r, clipDir, color, col);
				}
			}

			RendererWrapper.Current.DrawSprite(tex, color, leftTop + uvRect.A * imageSize, (uvRect.B - uvRect.A) * imageSize, uvRect.A, uvRect.B);
		}

		/// <summary>
		/// Fills the shared static fanVertices quad in the order top-left, top-right, bottom-right,
		/// bottom-left, with UV2 copying UV1. color1 goes on the edge touching the kept area and
		/// color2 on the outer edge. Any other direction throws.
		/// </summary>
		private static void DrawGradient(ITexture tex, Rectangle rc, Rectangle uv, Direction dir, Color4 color1, Color4 color2)
		{
			fanVertices[0].Pos = new Vector2(rc.Left, rc.Top);
			fanVertices[1].Pos = new Vector2(rc.Right, rc.Top);
			fanVertices[2].Pos = new Vector2(rc.Right, rc.Bottom);
			fanVertices[3].Pos = new Vector2(rc.Left, rc.Bottom);

			fanVertices[0].UV1 = new Vector2(uv.Left, uv.Top);
			fanVertices[1].UV1 = new Vector2(uv.Right, uv.Top);
			fanVertices[2].UV1 = new Vector2(uv.Right, uv.Bottom);
			fanVertices[3].UV1 = new Vector2(uv.Left, uv.Bottom);

			fanVertices[0].UV2 = fanVertices[0].UV1;
			fanVertices[1].UV2 = fanVertices[1].UV1;
			fanVertices[2].UV2 = fanVertices[2].UV1;
			fanVertices[3].UV2 = fanVertices[3].UV1;

			switch (dir) {
				case Direction.Left:
					fanVertices[0].Color = color2;
					fanVertices[1].Color = color1;
					fanVertices[2].Color = color1;
					fanVertices[3].Color = color2;
					break;

				case Direction.Up:
					fanVertices[0].Color = color2;
					fanVertices[1].Color = color2;
					fanVertices[2].Color = color1;
					fanVertices[3].Color = color1;
					break;

				case Direction.Right:
					fanVertices[0].Color = color1;
					fanVertices[1].Color = color2;
					fanVertices[2].Color = color2;
					fanVertices[3].Color = color1;
					break;

				case Direction.Down:
					fanVertices[0].Color = color1;
					fanVertices[1].Color = color1;
					fanVertices[2].Color = color2;
					fanVertices[3].Color = color2;
					break;

				default:
					throw new ArgumentException();
			}

			RendererWrapper.Current.DrawTriangleFan(tex, fanVertices, 4);
		}
		#endregion

		protected Vector2 TransitedPosition(in IntVector2 position)
		{
			return TransitedPosition(position.X, position.Y);
		}

		// Aligns an item (X, Y) according to row transition progress
		protected Vector2 TransitedPosition(int x, int y)
		{
			// Even and odd rows slide in from opposite sides by 1 - progress. For example,
			// progress 0.25 on row 2 gives x + 0.75, and on row 3 gives x - 0.75.
			float offset = 1 - RowTransitionProgress(y);
			return new Vector2(x + ((y % 2 == 0) ? 1 : -1) * offset, y);
		}

		// Color alpha for item (X, Y) according to row transition progress
		protected byte TransitedAlpha(in IntVector2 position)
		{
			return TransitedAlpha(position.X, position.Y);
		}

		protected byte TransitedAlpha(int x, int y)
		{
			// The alpha tracks the row's progress: 0.5 gives 127.
			return (byte)(255 * RowTransitionProgress(y));
		}

		/// <summary>
		/// The transition is split into Height + 2 slots. Row y runs while the overall progress
		/// moves from delta * (Height - y) to one slot later, so higher rows start first. With
		/// Height 8, delta is 0.1: row 7 runs from 0.1 to 0.2 and row 0 from 0.8 to 0.9.
		/// </summary>
		private float RowTransitionProgress(int y)
		{
			float delta = 1f / (Height + 2); // Field has 2 extra rows for items transition
			float passedWay = fieldTransitionProgress - delta * (Height - y);
			return (passedWay / delta).Clamp(0, 1);
		}

		/// <summary>
		/// The lock holds only while this is a PlayBoard that is Locked; once released, it is never
		/// set again here. Every row finishes before progress reaches 1, and anims then fade in as
		/// progress goes from 1 to 2.
		/// </summary>
		private void UpdateTransitionEffect(float delta) {
			if (isTransitionLocked) {
				if (!(this is PlayBoard pBoard) || !pBoard.Locked) {
					isTransitionLocked = false;
				}
			}

			if (!isTransitionLocked) {
				fieldTransitionProgress += delta / transitionTime;
			}

			// Animations stay transparent during the transition and fade in after it
			float progress = (fieldTransitionProgress - 1).Clamp(0, 1);
			byte alpha = (byte)(255 * progress);
			anims.Color = new Color4(255, 255, 255, alpha);
		}

		/// <summary>
		/// Draws each waffle cell in the drawing area. The tile is chosen by a 4-bit key and by
		/// whether the cell was originally WaffleEmpty. Each bit is set when IsWaffleBorder is
		/// false for the left (1), up (2), right (4) or down (8) neighbour.
		/// </summary>
		private void RenderWaffles(bool isOverBoard)
		{
			SetRenderingLayer((isOverBoard) ? BoardLayer.OverBoardWaffles : BoardLayer.Waffles);
			IntRectangle area = GetDrawingArea();
			for (int j = area.Top; j < area.Bottom; ++j) {
				for (int i = area.Left; i < area.Right; ++i) {
					Cell c = Cells[i, j];

					if (c?.IsWaffle != true) {
						continue;
					}

					Color4 color = ModulateAlpha(globalColor, TransitedAlpha(i, j));
					int key = 0;
					if (!IsWaffleBorder(c, GetCellSafe(i - 1, j))) {
						key |= 0b0001;
					}
					if (!IsWaffleBorder(c, GetCellSafe(i, j - 1))) {
						key |= 0b0010;
					}
					if (!IsWaffleBorder(c, GetCellSafe(i + 1, j))) {
						key |= 0b0100;
					}
					if (!IsWaffleBorder(c, GetCellSafe(i, j + 1))) {
						key |= 0b1000;
					}
					ITexture image = waffleTiles[key, c.originallyBlocked == CellBlocker.WaffleEmpty ? 1 : 0];

					// If tile undergoes some neighborhood effect
					// draw it as a set of separate pieces
					// with corners on separate piece texture
					bool[] dontCutCorner = new bool[] {
						((key & 0b0011) != 0b0011) || !IsWaffleBorder(c, GetCellSafe(i - 1, j - 1)),
						((key & 0b0110) != 0b0110) || !IsWaffleBorder(c, GetCellSafe(i + 1, j - 1)),
						((key & 0b1001) != 0b1001) || !IsWaffleBorder(c, GetCellSafe(i - 1, j + 1)),
						((key & 0b1100) != 0b1100) || !IsWaffleBorder(c, GetCellSafe(i + 1, j + 1))
					};
					IntVector2 pos = new IntVector2(i, j);

					if (dontCutCorner[0] && dontCutCorner[1] && dontCutCorner[2] && dontCutCorner[3]) {
						ConfluentMeshesForWaffles.RenderTile(image, color, pos, isOverBoard);
					} else {
						ConfluentMeshesForWaffles.RenderTile(image, waffleCorners, color, pos, isOverBoard, dontCutCorner);
					}

					// Waffle tier visual behavior:
					// if it's animating, show it on the field instead of the regular waffle tier graphics.
					// Otherwise, draw it as regular image.
					if (c.waffleVisual != null && c.waffleVisual.DefaultAnimation.IsRunning) {
						var waffleChain = AddWidgetToLayeredRenderChain(c.waffleVisual, currentRenderingLayer, ConfluentMeshesForWaffles.GetApproxTileOffset(pos));
						RenderChainInBoardSpace(waffleChain);
					} else {
						// Both indices are the enum values shifted by the same constant.
						image = waffleTiers[(int)c.originallyBlocked - 14, (int)c.blocked - 14];
						ConfluentMeshesForWaffles.RenderTile(image, color, pos, isOverBoard);
					}
				}
			}
		}

		/// <summary>
		/// Relaxing is forced while meshes need recalculation or in the editor, and each waffle
		/// tile is then pulled toward its transited position. After Update, relaxing continues next
		/// frame unless the static flag was already set. The static flag is refreshed last, so
		/// switching to static takes one extra frame.
		/// </summary>
		private void UpdateWaffles(float delta)
		{
			if (IsNeedCalculatedMesh || IsForEditor) {
				ConfluentMeshesForWaffles.IsMeshRelaxing = true;
			}

			if (ConfluentMeshesForWaffles.IsMeshRelaxing) {
				IntRectangle area = GetDrawingArea();
				for (int y = area.Top; y < area.Bottom; ++y) {
					for (int x = area.Left; x < area.Right; ++x) {
						if (Cells[x, y]?.IsWaffle == true) {
							Vector2 position = TransitedPosition(x, y);
							ConfluentMeshesForWaffles.RelaxateTile(new IntVector2(x, y), position);
						}
					}
				}
			}

			ConfluentMeshesForWaffles.Update(delta);

			ConfluentMeshesForWaffles.IsMeshRelaxing = !ConfluentMeshesForWaffles.IsMeshToStaticPosition;
			ConfluentMeshesForWaffles.IsMeshToStaticPosition = !IsNeedCalculatedMesh;
		}

		/// <summary>
		/// Applies a 3x3 blur on the half-cell grid with weights 1/4, 1/8 and 1/16, which sum to 1.
		/// x and y must lie between 1 and the grid size minus 2. Before UpdateGalantine has run, it
		/// returns zero.
		/// </summary>
		protected Vector2 GetBlurredShockwaveOffset(int x, int y)
		{
			// 2x as many grids for better control
			if (galantineVertexOffsets == null) {
				return Vector2.Zero;
			}

			return
				 galantineVertexOffsets[x, y] * 0.25f
				+ galantineVertexOffsets[x - 1, y] * 0.125f
				+ galantineVertexOffsets[x + 1, y] * 0.125f
				+ galantineVertexOffsets[x, y - 1] * 0.125f
				+ galantineVertexOffsets[x, y + 1] * 0.125f
				+ galantineVertexOffsets[x - 1, y - 1] * 0.0625f
				+ galantineVertexOffsets[x - 1, y + 1] * 0.0625f
				+ galantineVertexOffsets[x + 1, y - 1] * 0.0625f
				+ galantineVertexOffsets[x + 1, y + 1] * 0.0625f;
		}

		protected Vector2 GetBlurredShockwaveOffsetForCell(int x, int y)
		{
			// Cell (x, y) sits at grid point (2x + 2, 2y + 2). Cell (0, 0) maps to (2, 2), which
			// leaves a border so the blur neighbours stay in bounds.
			return GetBlurredShockwaveOffset(x * 2 + 2, y * 2 + 2);
		}

		/// <summary>
		/// Maintains a (2W + 3) by (2H + 3) offset grid, reallocated when the board size changes.
		/// Cell centres get shake offsets. Corners average their four diagonal centres, and edges
		/// average the two corners beside them, so the passes must run in this order. The outer
		/// ring is never written and stays zero, which damps the border.
		/// </summary>
		protected void UpdateGalantine(float delta)
		{
			IntVector2 gridSize = new IntVector2(Width * 2 + 3, Height * 2 + 3);
			if (galantineVertexOffsets == null || galantineVertexOffsets.GetLength(0) != gridSize.X || galantineVertexOffsets.GetLength(1) != gridSize.Y) {
				galantineVertexOffsets = new Vector2[gridSize.X, gridSize.Y];
			}

			for (int x = 0; x < Width; x++) {
				for (int y = 0; y < Height; y++) {
					galantineVertexOffsets[x * 2 + 2, y * 2 + 2] = GetPositionOffsetForShakeEffect(Cells[x, y]) * LogicBoard.CellSize;
				}
			}

			for (int x = 0; x <= Width; x++) {
				for (int y = 0; y <= Height; y++) {
					IntVector2 tl = new IntVector2(x * 2 + 1, y * 2 + 1);

					galantineVertexOffsets[tl.X, tl.Y] =
						(galantineVertexOffsets[tl.X - 1, tl.Y - 1] + galantineVertexOffsets[tl.X + 1, tl.Y - 1] + galantineVertexOffsets[tl.X - 1, tl.Y + 1] + galantineVertexOffsets[tl.X + 1, tl.Y + 1]) * 0.25f;
				}
			}

			for (int x = 0; x < Width; x++) {
				for (int y = 0; y <= Height; y++) {
					IntVector2 t = new IntVector2(x * 2 + 2, y * 2 + 1);
					galantineVertexOffsets[t.X, t.Y] = (galantineVertexOffsets[t.X - 1, t.Y] + galantineVertexOffsets[t.X + 1, t.Y]) * 0.5f;
				}
			}

			for (int x = 0; x <= Width; x++) {
				for (int y = 0; y < Height; y++) {
					IntVector2 l = new IntVector2(x * 2 + 1, y * 2 + 2);
					galantineVertexOffsets[l.X, l.Y] = (galantineVertexOffsets[l.X, l.Y - 1] + galantineVertexOffsets[l.X, l.Y + 1]) * 0.5f;
				}
			}
		}

		/// <summary>
		/// Builds a fresh mesh group on each call: one mesh per waffle, over the distinct cells
		/// that hold that waffle object.
		/// </summary>
		private void InitConfluentMeshForWaffles()
		{
			ConfluentMeshesForWaffles = new ConfluentMeshGroup<Waffle>();

			var waffles = GetAllWaffles();
			foreach (var waffle in waffles) {
				var pos = new HashSet<IntVector2>(SpecificCellPositions((IntVector2 p) => GetCell(p).waffle == waffle));
				ConfluentMesh mesh = new ConfluentMesh(
					4, 4,
					pos.ToList(),
					new IntVector2(2, 2)
				);
				ConfluentMeshesForWaffles.AddConfluentMesh(waffle, mesh);
			}
		}

		protected void RefreshConfluentMeshesForWaffles()
		{
			InitConfluentMeshForWaffles();
		}

		/// <summary>
		/// Only cover-fold mechanics get the configured opacity. Every other mechanic gets 0, and
		/// the position is unused.
		/// </summary>
		float ILayeredRenderer.GetOpacityFor(Vector2 position, IMechanic mechanic)
		{
			if (MechanicFactory.IsCoverFold(mechanic)) {
				return Match3GlobalEnvironment.Instance.Config.CoverFoldOpacity;
			}

			return 0f;
		}

		void ILayeredRenderer.EnqueueRenderJob(IMechanicRenderJob renderJob)
		{
			// Jobs are only queued here, not drawn.
			mechanicRenderQueue.Enqueue(renderJob);
		}

		void ILayeredRenderer.PrepareRender(Widget visual, BoardLayer layer, Vector2 offset) {
			// TryAdd keeps the first layer recorded for a resolved index, and the widget is then
			// added to that layer's chain.
			boardLayersOrderedByResolved.TryAdd(BoardLayerResolver.Resolve(layer), layer);
			AddWidgetToLayeredRenderChain(visual, layer, offset);
		}

		/// <summary>
		/// Renders each recorded chain on its layer. With a stencil value, drawing is limited to
		/// pixels whose stencil equals it. It then restores the previous layer and clears the
		/// record, so PrepareRender must run again before the next call.
		/// </summary>
		void ILayeredRenderer.PerformRender(byte? stencilValue) {
			BoardLayer prevLayer = currentRenderingLayer;
			foreach ((int layerResolved, BoardLayer boardLayer) in boardLayersOrderedByResolved) {
				LayeredRenderChain chain = renderChains[layerResolved];
				SetRenderingLayer(boardLayer);
				if (stencilValue != null) {
					RendererWrapper.Current.PushState(RenderState.StencilState);
					ApplyStencilMask((byte) stencilValue, CompareFunc.Equal);
					RenderChainInBoardSpace(chain);
					RendererWrapper.Current.PopState();
				} else {
					RenderChainInBoardSpace(chain);
				}
			}
			SetRenderingLayer(prevLayer);
			boardLayersOrderedByResolved.Clear();
		}

		public IEnumerable<int> GetSpawnAreasIds() => areas.Keys;

		/// <summary>
		/// Picks the smallest unused non-negative id: keys {0, 1, 3} give 2. It always succeeds.
		/// </summary>
		public bool TryAddSpawnArea(out int newAreaId)
		{
			newAreaId = 0;
			while (areas.ContainsKey(newAreaId)) {
				newAreaId++;
			}
			areas.Add(newAreaId, new HashSet<IntVector2>());
			return true;
		}

		/// <summary>
		/// For an unknown id, returns false with the same id. Otherwise it removes each part
		/// through RemoveSpawnAreaPart, which must shrink the set or the loop never ends. It then
		/// drops the id from every spawner and recreates area 0 if none remain.
		/// </summary>
		public bool TryRemoveSpawnArea(int id, out int nextAreaId)
		{
			if (!areas.TryGetValue(id, out var area)) {
				nextAreaId = id;
				return false;
			}

			while (area.Count > 0) {
				RemoveSpawnAreaPart(id, area.First());
			}
			areas.Remove(id);

			foreach (Cell cell in EnumerateCells()) {
				if (CellExtraFactory.TryGet(cell.Extras, out SpawnerMechanicExtra spawnerExtra)) {
					spawnerExtra.SpawnAreasIds.Remove(id);
				}
			}

			if (areas.Count == 0) {
				areas[0] = new HashSet<IntVector2>();
			}
			// A result of 0 means no greater key, because a key greater than a non-negative id is
			// never 0. The next id is then the last key: for keys {0, 2, 5}, removing 2 gives 5,
			// and removing 5 gives the last remaining key.
			int i = areas.Keys.FirstOrDefault(a => a > id);
			nextAreaId = i == 0 ? areas.Keys.LastOrDefault() : i;

			return true;
		}

		protected override void ClearSpawnAreas()
		{
			// The keys are copied because removal changes the dictionary. Removing the last area
			// recreates area 0, so one empty area 0 remains afterwards.
			foreach (int id in areas.Keys.ToArray()) {
				TryRemoveSpawnArea(id, out _);
			}
		}
	}
}
