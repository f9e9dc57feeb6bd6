/*
 * Runs the play board's per-frame update. It freezes or advances on the pause timer and maps the
 * pointer to a board cell. Input then goes either to the active power-up mode or to ordinary
 * selection, double-tap, tap-swap and swipe-swap handling. After input it advances the task
 * queues, item ages, timed clearing, item drops, tornado motion and the board state. It then
 * merges and shows floating scores, runs the wave timer and highlight, and plays the one-shot
 * sounds flagged during the frame. Fields such as selectedCell, mouseHold, mouseClickPosition and
 * stripesSelectedCell carry gesture state from one frame to the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lime;
using Match3.Game.Common.Native;

namespace Match3.Game
{
	public partial class PlayBoard : Board, IPlayBoard
	{
		/// <summary>
		/// Called once per frame with the elapsed seconds. The order of steps matters because input
		/// handling adds tasks and sets flags that the later stages of the same frame consume.
		/// </summary>
		protected override void OnUpdate(float delta)
		{
			if (isTestMode)
			{
				// In test mode each frame reseeds both the logic and the visual random generators
				// from one fixed-seed sequence. This makes the random choices in each frame repeat
				// across runs, provided frames run in the same order.
				if (testModeFrameRandom == null) testModeFrameRandom = new Random(12358);
				Toolbox.LogicRng = new Random(testModeFrameRandom.Next());
				Mathf.RandomGenerator = new Random(testModeFrameRandom.Next());
			}

			var nativeEnv = NativeEnvironment.Instance;
			_ = nativeEnv.Match3TestWorkingProperlyWithPauseTimer;

			// While paused, overlay animations are frozen and the rest of the update is skipped,
			// including input, tasks and the tick counter. The remaining time shrinks by delta, so
			// a 0.5 pause lasts about 0.5 seconds of frames.
			if (PauseTimer > 0)
			{
				overlays.AnimationSpeed = 0;
				PauseTimer -= delta;
				return;
			}
			overlays.AnimationSpeed = 1;
			tick++;

			// Converts the pointer into frame-local space and then into cell indices. Math.Floor
			// makes points left of or above the board negative: X = -10 with a cell width of 80
			// gives -1 rather than 0, which IsValidCell then rejects.
			var mousePositionFromFrame = frame.LocalToWorldTransform.CalcInversed()
				.TransformVector(frame.Input.MousePosition);
			var mousePositionCell = new IntVector2(
				(int)Math.Floor(mousePositionFromFrame.X / LogicBoard.CellSize.X),
				(int)Math.Floor(mousePositionFromFrame.Y / LogicBoard.CellSize.Y));
			mouseCell = mousePositionCell;
			// When the input layer is not accepting the primary button, mouseCell becomes invalid
			// so cell-based handling ignores the pointer. mousePositionCell keeps the raw cell for
			// the direction tests further down.
			if (!anims.Input.IsAcceptingKey(Input.GetMouseButtonByIndex(0)))
			{
				mouseCell = LogicBoard.InvalidCell;
			}

			Match3GlobalEnvironment.Instance.OnPlayBoardUpdating(delta, Cells);

			// Walks backwards so that RemoveAt keeps the remaining indices valid. An entry is
			// dropped when its item is gone, is no longer a flash bomb, or has left its cell.
			// Otherwise the bonus widget is colorized once, and the now-set dyingFlashBonusKind
			// stops it from being recolored on later frames.
			for (int i = flashBombColorize.Count - 1; i >= 0; i--)
			{
				if (!flashBombColorize[i].TryGetItem(out Item item) || item.kind != ItemKind.ItemFlashBombKind || item.cell.Item != item)
				{
					flashBombColorize.RemoveAt(i);
					continue;
				}

				if (item.bonusWidget != null && item.dyingFlashBonusKind == ItemKind.None)
				{
					item.dyingFlashBonusKind = GetRandomMarbleKindForLightning();
					Colorize(item.bonusWidget["AnimBall0001Group"], item.dyingFlashBonusKind, 1);
				}
			}

			// Input is handled only when control is not locked. One branch runs per frame, chosen
			// by the active power-up mode, and the final else handles normal play.
			if (!LockControl() && !CheatLocked)
			{
				// Shovel, Wind and CrossHammer follow one pattern: a press on an eligible cell
				// goes to ActivePowerUp. Only once it reports ready is its task added to softTasks
				// and the power-up activated. Shovel and CrossHammer also call BeginTurn; Wind
				// does not.
				if (IsInPowerUpMode(PowerUpType.Shovel))
				{
					ResetSelectedCell();
					if (frame.Input.WasMousePressed(0) && IsValidCell(mouseCell))
					{
						var cell = GetCell(mouseCell);
						if (ActivePowerUp.IsAvailableToInteractWith(cell))
						{
							ActivePowerUp.SelectCell(cell);
							TutorialConditionDone?.Invoke();
							if (ActivePowerUp.IsReadyToInteract)
							{
								softTasks.Add(ActivePowerUp.StartPowerUp(new[] { cell }));
								ActivePowerUp.Activate();
								BeginTurn();

								TurnEvents.Add(TurnEvent.StartedUsingShovel);
								TurnEvents.Add(TurnEvent.StartedUsingPowerUp);
							}
						}
					}
				}
				else if (IsInPowerUpMode(PowerUpType.Waterfall))
				{
					ResetSelectedCell();
					if (frame.Input.WasMousePressed(0) && IsValidCell(mouseCell))
					{
						// Breaks every existing cell in the pressed column, limited on a longboard
						// to the rows of the current area. The delay grows as y gets smaller: with
						// endBoardY = 9, row 8 waits 0.27 + 1*0.05 = 0.32 s and row 0 waits 0.27 +
						// 9*0.05 = 0.72 s. Every cell gets the same fall lock of 0.3 +
						// endBoardY*0.05, which is 0.75 s for 9 rows.
						int x = mouseCell.X;
						var reason = new DamageReason("Waterfall");
						int startY = 0;
						int endBoardY = Height;
						if (IsLongboard)
						{
							LongboardArea area = LongboardAreas[CurrentLongboardAreaIndex];
							startY = area.Rect.Top;
							endBoardY = area.Rect.Bottom;
						}
						for (int y = startY; y < endBoardY; y++)
						{
							Cell cell = Cells[x, y];
							if (cell != null)
							{
								float fallDelay = 0.27f + (endBoardY - y) * 0.05f;
								// Cells that match around or hold quad slices break through
								// AutoBreak. All other cells get a timer tagged with the Waterfall
								// break type.
								if (cell.IsMatchAround || cell.IsHoodedQuadSlices || cell.IsColorQuadSlices)
								{
									cell.AutoBreak(fallDelay, reason);
								}
								else
								{
									cell.SetAutoBreakTimer(fallDelay, reason, type: BreakType.Waterfall);
								}
								cell.lockedFromFallingTimer = 0.3f + (endBoardY * 0.05f);
							}
						}

						PowerUpMode = null;
						PowerUpActivated?.Invoke(mouseCell);

						var startPos = CellCenter(mouseCell);
						// The effect sits at the pressed column's X, vertically midway between the
						// centers of the first row and the row just past the range.
						startPos.Y = (CellCenter(new IntVector2(0, startY)) + CellCenter(new IntVector2(0, endBoardY))).Y / 2;
						FireEffect("WaterfallFX", startPos);

						BeginTurn();
						TurnEvents.Add(TurnEvent.StartedUsingWaterfall);
						TurnEvents.Add(TurnEvent.StartedUsingPowerUp);
					}
				}

				else if (IsInPowerUpMode(PowerUpType.Stripes))
				{
					// Stripes is a press-and-drag gesture. A press picks a plain colored item, and
					// dragging onto another cell paints it as a bomb. Releasing without moving
					// cancels.
					ResetSelectedCell();

					// Release is tested before drag, so releasing over the picked cell hides the
					// marker and clears the pick instead of painting.
					if (frame.Input.WasMouseReleased(0))
					{
						if (IsValidCell(this.stripesSelectedCell))
						{
							anims["PaintStripes"].RunAnimation("Hide");
						}
						stripesSelectedCell = LogicBoard.InvalidCell;
					}

					else if (IsValidCell(stripesSelectedCell) && mouseCell != this.stripesSelectedCell)
					{
						// Uses the raw pointer cell's X, so the direction is decided even if
						// mouseCell was made invalid. Dragging from (3,4) to (3,5) keeps X equal
						// and gives VerticalBomb; any change in X gives HorizontalBomb.
						ItemKind stripesKind = (mousePositionCell.X == stripesSelectedCell.X
							? ItemKind.VerticalBomb : ItemKind.HorizontalBomb);
						Cell stripesCell = GetCell(stripesSelectedCell);
						// The press-time eligibility rule is checked again, because the cell may
						// have changed while dragging. If it now fails, the marker is hidden and
						// nothing is painted.
						if (!stripesCell.isSqueezed &&
							(stripesCell.blocked == CellBlocker.None || stripesCell.IsChained) &&
							stripesCell.Item != null && stripesCell.Item.kind >= 0 &&
							stripesCell.Item.modifier == ModType.None)
						{
							stripesCell.Item.kind = stripesKind;

							PowerUpMode = null;
							PowerUpActivated?.Invoke(LogicBoard.InvalidCell);

							anims["PaintStripes"].RunAnimation(stripesKind == ItemKind.VerticalBomb ? "HideVert" : "HideHoriz");
						}
						else
						{
							anims["PaintStripes"].RunAnimation("Hide");
						}
						stripesSelectedCell = LogicBoard.InvalidCell;
					}

					else if (frame.Input.WasMousePressed(0) && IsValidCell(mouseCell))
					{
						Cell cell = GetCell(mouseCell);
						if (!cell.isSqueezed && (cell.blocked == CellBlocker.None || cell.IsChained)
							&& cell.Item != null && cell.Item.kind >= 0 && cell.Item.modifier == ModType.None)
						{
							stripesSelectedCell = mouseCell;
							anims["PaintStripes"].Position = CellCenter(stripesSelectedCell);
							anims["PaintStripes"].RunAnimation("Show");
						}
					}
				}
				else if (IsInPowerUpMode(PowerUpType.Wind))
				{
					ResetSelectedCell();
					if (frame.Input.WasMousePressed(0) && IsValidCell(mouseCell))
					{
						var cell = GetCell(mouseCell);
						if (ActivePowerUp.IsAvailableToInteractWith(cell))
						{
							ActivePowerUp.SelectCell(cell);
							TutorialConditionDone?.Invoke();
							if (ActivePowerUp.IsReadyToInteract)
							{
								softTasks.Add(ActivePowerUp.StartPowerUp(new[] { cell }));
								ActivePowerUp.Activate();

								TurnEvents.Add(TurnEvent.StartedUsingSwapper);
								TurnEvents.Add(TurnEvent.StartedUsingPowerUp);
							}
						}
					}
				}
				else if (IsInPowerUpMode(PowerUpType.Earthquake))
				{
					ResetSelectedCell();
					// Accepts a press on a cell or anywhere inside the board's parent widget. A
					// press that lands on no valid cell leaves isValidUse false, so the mode stays
					// active.
					if (frame.Input.WasMousePressed(0)
						&& (IsValidCell(mouseCell) || IsMouseWithinBoardPlaceholder()))
					{
						var reason = new DamageReason("Earthquake");
						var damageRadius = 1;
						var isValidUse = false;
						// A cell can be damaged only if no tornado blocks it and it is neither
						// deep desert nor locked. It also must have no pending damage, not be
						// locked by a longboard, and not be a full waffle.
						bool isAvailableToDamage(Cell c) =>
							c.blockedByTornado == 0 &&
							c.blocked != CellBlocker.DeepDesert &&
							c.blocked != CellBlocker.Lock &&
							!c.DamagePending &&
							!c.isLockedByLongboard &&
							(!c.IsWaffle || !c.IsWaffleFull);
						// Only the pass where d equals damageRadius (1) acts. The pressed cell
						// gets a 1 * 0.25 = 0.25 s break timer and a 1 s fall lock. The mode ends
						// and a turn begins only if that cell qualified.
						for (int d = 1; d <= 5; d++)
						{
							if (d == damageRadius && IsValidCell(mouseCell))
							{
								var cell1 = GetCell(mouseCell);
								if (isAvailableToDamage(cell1))
								{
									cell1.SetAutoBreakTimer(d * 0.25f, reason, type: BreakType.Earthquake);
									cell1.lockedFromFallingTimer = 1;
									isValidUse = true;
								}
							}
						}

						if (isValidUse)
						{
							PowerUpMode = null;
							PowerUpActivated?.Invoke(mouseCell);
							BeginTurn();
							TurnEvents.Add(TurnEvent.StartedUsingEarthquake);
							TurnEvents.Add(TurnEvent.StartedUsingPowerUp);
						}
					}
				}
				else if (IsInPowerUpMode(PowerUpType.Shuffle))
				{
					ResetSelectedCell();
					// Shuffle only ends the mode and reports the press through PowerUpActivated;
					// it begins no turn here.
					if (frame.Input.WasMousePressed(0) && (IsValidCell(mouseCell) || IsMouseWithinBoardPlaceholder()))
					{
						PowerUpMode = null;
						PowerUpActivated?.Invoke(mouseCell);
					}
				}
				else if (IsInPowerUpMode(PowerUpType.CrossHammer))
				{
					ResetSelectedCell();
					if (frame.Input.WasMousePressed(0) && IsValidCell(mouseCell))
					{
						var cell = GetCell(mouseCell);
						if (ActivePowerUp.IsAvailableToInteractWith(cell))
						{
							ActivePowerUp.SelectCell(cell);
							TutorialConditionDone?.Invoke();
							if (ActivePowerUp.IsReadyToInteract)
							{
								softTasks.Add(ActivePowerUp.StartPowerUp(new[] { cell }));
								ActivePowerUp.Activate();
								BeginTurn();

								TurnEvents.Add(TurnEvent.StartedUsingCrossHammer);
								TurnEvents.Add(TurnEvent.StartedUsingPowerUp);
							}
						}
					}
				}
				else
				{
					// Normal play. A cell counts as swappable only when it exists and has no
					// blocker; for a missing cell the null-conditional yields null, which compares
					// unequal to None.
					var mouseCellUnderCheck = GetCellSafe(mouseCell);
					bool isMouseCellSwappable = mouseCellUnderCheck?.blocked == CellBlocker.None;

					// Returns the unit direction from selectedCell to mouseCell, or InvalidCell. A
					// direction is returned only when both cells are idle, the selected cell holds
					// an unblocked item, and the offset equals one of Toolbox.PrimeDirections. For
					// example, selected (2,2) and mouse (3,2) return (1,0).
					IntVector2 isMouseCellNextToSelected()
					{
						if (!IsValidCell(selectedCell) || !isMouseCellSwappable)
						{
							return LogicBoard.InvalidCell;
						}

						Cell selCell = Cells[selectedCell.X, selectedCell.Y];
						Cell curCell = Cells[mouseCell.X, mouseCell.Y];

						if (selCell.Item != null && selCell.state == CellState.Idle
							&& curCell.state == CellState.Idle && selCell.blocked == CellBlocker.None)
						{
							IntVector2 delta = mouseCell - selectedCell;
							foreach (var dir in Toolbox.PrimeDirections)
							{
								if (delta == dir)
								{
									return dir;
								}
							}
						}

						return LogicBoard.InvalidCell;
					}

					// Double click & button press detect.
					if (frame.Input.WasMousePressed(0) & isMouseCellSwappable && !GetCell(mouseCell).isSqueezed)
					{
						// A press records where a drag starts and arms swipe tracking. Pressing a
						// cell that is not next to the selection makes it the new selection,
						// wrapped in the before and after hooks. Pressing a neighbour keeps the
						// selection so a release can tap-swap. Pressing the selected cell again
						// marks it for a double tap.
						mouseClickPosition = mousePositionFromFrame;
						mouseHold = true;
						mouseHoldTime = 0;
						if (this.selectedCell != mouseCell)
						{
							if (isMouseCellNextToSelected() == LogicBoard.InvalidCell)
							{
								BeforeSelectedCellChange();
								selectedCell = mouseCell;
								OnCellSelected?.Invoke();
								AfterSelectedCellChange();
							}
						}
						else
						{
							pressedOnSelectedCell = true;
						}
					}

					if (frame.Input.WasMouseReleased(0))
					{
						// First, we check for a double tap.
						bool preventSwap = false; // In this case you don't swap anything, even if it possible
						bool allowBonusActivatingBySingleTap = Match3GlobalEnvironment.Instance.Config.ActivateBonusWithSingleTap;
						// A release on the selected cell runs its double-tap action if the press
						// began on the already-selected cell, or at once when single-tap bonus
						// activation is configured. In that case no swap follows.
						if (selectedCell == mouseCell && TryGetCell(selectedCell, out var cell) &&
							CanDoubleTapCell(cell) && (pressedOnSelectedCell || allowBonusActivatingBySingleTap))
						{
							PerformDoubleTap(cell);
							preventSwap = true;
						}

						if (!preventSwap)
						{
							// With tap-swapping on, a release over a neighbour of the selection
							// swaps toward it and other releases keep the selection. With it off,
							// any release that did not double-tap clears the selection.
							if (Match3GlobalEnvironment.Instance.Config.EnableItemsSwapByTap)
							{
								//Then, if switching by tap is enabled, we check if the selected cell is nearby.
								var dirNextToMouse = isMouseCellNextToSelected();
								if (dirNextToMouse != LogicBoard.InvalidCell)
								{
									TrySwapOrSwing(selectedCell, dirNextToMouse.X, dirNextToMouse.Y);
								}
							}
							else
							{
								ResetSelectedCell();
							}
						}

						mouseHold = false;
					}
				}
			}

			// The flag lasts only while the button is held and the selection still exists, so a
			// later release cannot count as a second tap.
			if (pressedOnSelectedCell)
			{
				if (!IsValidCell(selectedCell) || !frame.Input.IsMousePressed(0))
				{
					pressedOnSelectedCell = false;
				}
			}

			// Leaving Stripes mode by any path drops a pending stripes pick.
			if (!IsInPowerUpMode(PowerUpType.Stripes) && IsValidCell(stripesSelectedCell))
			{
				stripesSelectedCell = LogicBoard.InvalidCell;
			}

			// Both task queues advance after input handling, and then every item on the board ages
			// by delta.
			tasks.Update(delta);
			softTasks.Update(delta); 
			foreach (var cell in EnumerateCells())
			{
				if (cell.Item != null)
				{
					cell.Item.LifeTimer += delta;
				}
			}

			// The cell under the original press point, floored the same way as mousePositionCell.
			var mouseClickCell = new IntVector2(
				(int)Math.Floor(mouseClickPosition.X / LogicBoard.CellSize.X),
				(int)Math.Floor(mouseClickPosition.Y / LogicBoard.CellSize.Y));

			// The drag angle is converted to degrees and wrapped into [0, 360). The bands 30–60,
			// 120–150, 210–240 and 300–330 count as diagonal.
			float swipeAngle = 30;
			float angleRange = (90 - swipeAngle);
			var deltaHold = mousePositionFromFrame - mouseClickPosition;
			float angleHold = 180 / Mathf.Pi * Mathf.Atan2(deltaHold);
			angleHold = Mathf.Wrap360(angleHold);
			if (mouseHold)
			{
				bool inAngleRange = false;
				for (int swipeAngleIndex = 0; swipeAngleIndex < 4; swipeAngleIndex++)
				{
					if (angleHold > swipeAngle + 90 * swipeAngleIndex && angleHold < angleRange + 90 * swipeAngleIndex)
					{ inAngleRange = true; break; }
				}

				// A diagonal drag longer than 1.3 cell widths cancels the selection instead of
				// swapping. Otherwise axes are tried in the fixed order right, left, down, up, and
				// a swap fires once the pointer enters the next cell or travels half a cell. With
				// 80-wide cells, a drag of (+50, -20) has an angle of about 338°, not diagonal,
				// and 50 > 40 swaps right. Clearing mouseHold limits one hold to one swap.
				if (inAngleRange)
				{
					if (deltaHold.Length > LogicBoard.CellSize.X * 1.3f)
					{
						ResetSelectedCell();
					}
				}
				else if (mousePositionCell.X > mouseClickCell.X || deltaHold.X > LogicBoard.CellSize.X * 0.5f)
				{
					TrySwapOrSwing(mouseClickCell, 1, 0);
					mouseHold = false;
				}
				else if (mousePositionCell.X < mouseClickCell.X || deltaHold.X < -LogicBoard.CellSize.X * 0.5f)
				{
					TrySwapOrSwing(mouseClickCell, -1, 0);
					mouseHold = false;
				}
				else if (mousePositionCell.Y > mouseClickCell.Y || deltaHold.Y > LogicBoard.CellSize.Y * 0.5f)
				{
					TrySwapOrSwing(mouseClickCell, 0, 1);
					mouseHold = false;
				}
				else if (mousePositionCell.Y < mouseClickCell.Y || deltaHold.Y < -LogicBoard.CellSize.Y * 0.5f)
				{
					TrySwapOrSwing(mouseClickCell, 0, -1);
					mouseHold = false;
				}
				mouseHoldTime += delta;
			}

			// When blockSpawnTimer runs out, every cell still in DyingSpecial state is emptied and
			// set back to Idle. Any item is passed to UnAnimateItem first.
			if (blockSpawnTimer > 0)
			{
				blockSpawnTimer -= delta;
				if (blockSpawnTimer <= 0)
				{
					blockSpawnTimer = 0;
					for (int y = 0; y < Width; y++)
					{
						for (int x = 0; x < Height; x++)
						{
							var cell = Cells[y, x];
							if (cell != null && cell.state == CellState.DyingSpecial)
							{
								if (cell.Item != null)
								{
									UnAnimateItem(cell.Item);
								}
								cell.Item = null;
								cell.state = CellState.Idle;
							}
						}
					}
				}
			}

			// The bonus pitch index restarts at 0 once its timer expires; the timer is held at 0
			// instead of going further negative.
			bonusPitchTimer -= delta;
			if (bonusPitchTimer <= 0)
			{
				bonusPitchIndex = 0;
				bonusPitchTimer = 0;
			}

			// Reset before dropping, so a value seen afterwards was set during the two calls
			// between. At most one fall sound plays per frame, at that position.
			somethingLanded = null;

			DropItemsContinuous();
			ReplaceRandomKindItemsWithColoredItems();

			if (somethingLanded != null)
			{
				string sound = $"GemFall{Mathf.RandomInt(1, 5)}";
				float pitch = Mathf.RandomFloat(0.9f, 1.1f);
				Match3GlobalEnvironment.Instance.PlaySound(sound, null, somethingLanded.Value, 50, pitch, 0.5f);
			}
			foreach (var tornado in tornados)
			{
				if (tornado.moving)
				{
					// A tornado moves at 1000 units per second but takes at least 0.245 s, so a
					// 160-unit move takes 0.245 s rather than 0.16 s. On arrival it breaks its
					// current cell and restores desertPieceDestroyed to its value before that
					// break. It then marks the cell with blockedByTornado = 2 and kills any item
					// there.
					float moveDuration = (tornado.moveTarget - tornado.moveSource).Length / 1000;
					moveDuration = Mathf.Max(moveDuration, 0.245f);
					tornado.moveTime += delta;
					if (tornado.moveTime >= moveDuration)
					{
						var damageReason = new DamageReason("Update tornado movement");
						tornado.widget.Position = tornado.moveTarget;
						tornado.moving = false;
						bool prevDesertPieceDestroyed = desertPieceDestroyed;
						BreakCell(tornado.currentCell.X, tornado.currentCell.Y, true, damageReason, BreakType.Tornado);
						desertPieceDestroyed = prevDesertPieceDestroyed;

						var newCell = GetCell(tornado.currentCell);
						newCell.blockedByTornado = 2;
						if (newCell.Item != null)
						{
							Die(newCell, damageReason, BreakType.Tornado);
						}
					}
					else
					{
						// In flight, the position is interpolated between source and target by a
						// sine-eased fraction of the elapsed time.
						float wayDone = Toolbox.SineSoftMotion(tornado.moveTime / moveDuration);
						tornado.widget.Position = Vector2.Lerp(wayDone, tornado.moveSource, tornado.moveTarget);
					}
				}
			}

			UpdateState(delta);

			// The selection is dropped as soon as its cell leaves the Idle state.
			if (IsValidCell(selectedCell))
			{
				var cell = Cells[selectedCell.X, selectedCell.Y];
				if (cell.state != CellState.Idle)
				{
					ResetSelectedCell();
				}
			}

			// Each wall score is folded into a cell score. The first choice is the cell at the
			// same coordinate; failing that, the cell to the right for a vertical wall or the cell
			// below for a horizontal wall. A wall score with no such partner stays and is shown on
			// the wall. Iterating backwards keeps RemoveAt safe.
			for (var i = cellScores.Count - 1; i >= 0; i--)
			{
				var score = cellScores[i];
				if (score.type != CellScoreType.Cell)
				{
					var other =
						cellScores.FirstOrDefault(cs => cs.coord == score.coord && cs.type == CellScoreType.Cell) ??
						(score.type == CellScoreType.VerticalWall ? cellScores.FirstOrDefault(cs =>
							cs.coord == score.coord + IntVector2.Right && cs.type == CellScoreType.Cell) : null) ??
						(score.type == CellScoreType.HorizontalWall ? cellScores.FirstOrDefault(cs =>
							cs.coord == score.coord + IntVector2.Down && cs.type == CellScoreType.Cell) : null);

					if (other != null)
					{
						other.score += score.score;
						cellScores.RemoveAt(i);
					}
				}
			}

			if (Match3GlobalEnvironment.Instance.Config.VisualizeMatchScores
				&& !Match3GlobalEnvironment.Instance.IsTestingFrameSkipMode)
			{
				foreach (var score in cellScores)
				{
					Widget addScore;
					// Marble colors use a per-color prototype at index color - 1 when the array is
					// long enough; every other color uses the generic prototype.
					if (score.color.IsMarble() && (int) score.color - 1 < addScoreProtosNew.Length)
					{
						addScore = addScoreProtosNew[(int)score.color - 1].Clone() as Widget;
					}
					else
					{
						addScore = addScoreProto.Clone() as Widget;
					}
					if (score.AbovePowerUpEffect)
					{
						addScore.Layer = Match3GlobalEnvironment.Instance.ScoresOverPowerUpEffectLayer;
					}
					// Scale is a random 1–1.2 times a combo factor of 1 + 0.05 per combo step,
					// capped at 2. Combo 4 gives a factor of 1.2, and combo 20 or more gives 2.
					var scale = Mathf.RandomFloat(1f, 1.2f);
					if (score.combo > 0)
					{
						scale *= Mathf.Min(1f + score.combo * 0.05f, 2.0f);
					}
					addScore.Scale = new Vector2(scale, scale);
					addScore["ScoreText"].Text = score.score.Localize("N0");
					// Wall scores shift half a cell from the cell center to sit on the wall: down
					// for horizontal walls, right for vertical ones.
					var position = score.floatCoord ?? CellCenter(score.coord);
					if (score.type == CellScoreType.HorizontalWall)
					{
						position.Y += LogicBoard.CellSize.Y * 0.5f;
					}
					else if (score.type == CellScoreType.VerticalWall)
					{
						position.X += LogicBoard.CellSize.X * 0.5f;
					}
					addScore.Position = position;
					scoreContainer.AddNode(addScore);
					addScore.RunAnimation("Start");
					// Each popup unlinks and disposes itself once its default animation has
					// stopped.
					addScore.DefaultAnimation.ScheduleAssuredStopped(addScore.UnlinkAndDispose);
				}
			}

			// Cleared every frame whether or not scores were shown, so none carry over to the next
			// frame.
			cellScores.Clear();

			// in this case we dont need below to update that can held to turn datetime auto skipping
			bool needSkipSomeUpdateBecauseOfShowingCutscene = haveModifiedFallDirection
			                                            && (IsLockedByGameScreenAnimation
			                                            || isTransitionLocked || ShowingInitialization);
			// The wave timer runs only when it is not null. It also pauses while a modified fall
			// direction coincides with a screen, transition or initialization lock. Past
			// WaveInterval it fires Wave and restarts from 0.
			if (waveTimer != null && !needSkipSomeUpdateBecauseOfShowingCutscene)
			{
				waveTimer += delta;
				if (waveTimer > WaveInterval)
				{
					Wave();
					waveTimer = 0;
				}
			}

			UpdateSelectedCellHighlight();

			if (playMatchSoundOfType != ItemKind.None)
			{
				// Plain matches pass an increasing sequence number, while bonus and flash-bomb
				// matches pass 0 and leave the counter unchanged. The flag is then cleared, so one
				// sound is raised per frame.
				var isBonus = playMatchSoundOfType.IsBonus() || playMatchSoundOfType == ItemKind.ItemFlashBombKind;
				OnPlayMatchSound?.Invoke(!isBonus ? ++matchSoundNumber : 0,
					MatchSoundIds.GetValueOrDefault(playMatchSoundOfType), isBonus);
				playMatchSoundOfType = ItemKind.None;
			}

			if (playBubbleSounds)
			{
				var random = new Random();
				playBubbleSounds = false;
				// Between 1 and 3 distinct bubble sounds are picked without repeats. The first
				// plays at once, and the rest are delayed by random amounts up to
				// 0.3 seconds.
				var bubblesCount = random.Next(1, 4);
				var soundIndexes = new List<int>(Enumerable.Range(0, bubblesCount));
				for (var i = 0; i < bubblesCount; i++)
				{
					// Pitch is drawn from [0.75, 1.25) and volume from [1.0, 1.6).
					var pitch = (float)random.NextDouble() * 0.5f + 0.75f;
					var volume = (float)random.NextDouble() * 0.6f + 1.0f;
					var soundIndex = soundIndexes[random.Next(0, soundIndexes.Count)];

					bubbleSoundsToPlay.Add((
						() => Match3GlobalEnvironment.Instance.PlaySound($"BubbleWarp{soundIndex}", null, 0, 50, pitch, 0.5f, volume)
					, i == 0 ? 0f : (float)random.NextDouble() * 0.3f));
					soundIndexes.Remove(soundIndex);
				}
			}

			// Each delay is reduced and written back into the list, because the entry is a
			// value-tuple copy. When a delay reaches zero the sound plays and is removed, and i--
			// keeps the following entry from being skipped.
			for (var i = 0; i < bubbleSoundsToPlay.Count; i++)
			{
				var bubbleSound = bubbleSoundsToPlay[i];
				bubbleSound.Item2 -= delta;
				bubbleSoundsToPlay[i] = bubbleSound;
				if (bubbleSound.Item2 <= 0)
				{
					bubbleSound.Item1();
					bubbleSoundsToPlay.RemoveAt(i);
					i--;
				}
			}
			// The flags below are one-shot requests raised during the frame. Each is cleared as it
			// is handled, so its sound plays at most once per frame.
			if (playGalantineSound)
			{
				playGalantineSound = false;
				Match3GlobalEnvironment.Instance.PlaySound("JellyRemove");
			}
			if (playIceCubeBreakSound)
			{
				playIceCubeBreakSound = false;
				Match3GlobalEnvironment.Instance.PlaySound("IceCracking", null, 0, 50, 1.0f, 0.5f, 0.5f);
				Match3GlobalEnvironment.Instance.PlaySound("GlassBreaking", null, 0, 50, 1.0f, 0.5f, 0.5f);
			}
			if (playChainBreakSound)
			{
				playChainBreakSound = false;
				Match3GlobalEnvironment.Instance.PlaySound("IceBreak");
			}
			if (playSandSound)
			{
				playSandSound = false;
				Match3GlobalEnvironment.Instance.PlaySound("SandRemove");
			}
			if (playWallBreakSound)
			{
				playWallBreakSound = false;
			}
			if (playBombOffSound)
			{
				playBombOffSound = false;
				Match3GlobalEnvironment.Instance.PlaySound("BombOff");
			}
			if (playPaperTrashRemoveSound)
			{
				playPaperTrashRemoveSound = false;
				Match3GlobalEnvironment.Instance.PlaySound("Trash", null, 0, 50, 1.0f, 0.5f, 0.7f);
			}
			if (playWallDestroySound)
			{
				playWallDestroySound = false;
				Match3GlobalEnvironment.Instance.PlaySound("WallDestroy", null, 0, 20);
			}
			if (shouldPlaySliceSound)
			{
				shouldPlaySliceSound = false;
				Match3GlobalEnvironment.Instance.PlaySound($"MarbleSlice{Mathf.RandomInt(1, 5)}", null, 0, 50, Mathf.RandomFloat(0.9f, 1.1f), 0.5f);
			}
			if (playRaspberrySound)
			{
				playRaspberrySound = false;
				Match3GlobalEnvironment.Instance.PlaySound("RaspberryCollect");
			}
			// Highlights follow their cell centers. Those whose Hide animation has finished are
			// unlinked and collected, then removed after the loop, since the dictionary cannot
			// change while it is being enumerated.
			List<IntVector2> remove = null;
			foreach (var kv in energeticHighlights)
			{
				kv.Value.Position = CellCenter(kv.Key);
				if (!kv.Value.DefaultAnimation.IsRunning && kv.Value.CurrentAnimation == "Hide")
				{
					Toolbox.CreateListAndAdd(ref remove, kv.Key);
					kv.Value.Unlink();
				}
			}
			remove?.ForEach(v => energeticHighlights.Remove(v));
		}

		/// <summary>
		/// Runs the Show animation only when the highlight goes from hidden to visible, and Hide
		/// only on the reverse change, so animations are not restarted every frame. It is visible
		/// while a valid selected cell holds an item. The method does nothing in frame-skip testing
		/// mode.
		/// </summary>
		private void UpdateSelectedCellHighlight()
		{
			if (Match3GlobalEnvironment.Instance.IsTestingFrameSkipMode) return;

			IntVector2 cell = selectedCell;
			bool wasSelectedCellHighlightShown = isSelectedCellHighlightShown;
			isSelectedCellHighlightShown = IsValidCell(cell) && GetCell(cell).Item != null;
			if (isSelectedCellHighlightShown)
			{
				if (!wasSelectedCellHighlightShown)
				{
					UpdateSelectedCellHighlightPosition();
					selectedCellHighlight.TryRunAnimation("Show");
					isSelectedCellHighlightShown = true;
				}
			}
			else
			{
				if (wasSelectedCellHighlightShown)
				{
					selectedCellHighlight.TryRunAnimation("Hide");
					isSelectedCellHighlightShown = false;
				}
			}
		}

		/// <summary>
		/// Places the highlight at the selected cell's center, shifted vertically by the configured
		/// marble Y offset.
		/// </summary>
		public void UpdateSelectedCellHighlightPosition()
		{
			var vector2 = CellCenter(selectedCell);
			vector2.Y += Match3GlobalEnvironment.Instance.Config.MarblesPositionOffsetY;
			selectedCellHighlight.Position = vector2;
		}

		/// <summary>
		/// Returns true when the pointer lies within the rectangle from the origin to the parent
		/// widget's size, in that widget's local space. Returns false when the frame has no parent.
		/// </summary>
		private bool IsMouseWithinBoardPlaceholder()
		{
			if (frame.ParentWidget != null)
			{
				var boardFrame = new Lime.Rectangle(Vector2.Zero, frame.ParentWidget.Size);
				var mousePos = frame.ParentWidget.LocalMousePosition();
				return boardFrame.Contains(mousePos);
			}

			return false;
		}
	}
}
