/*
 * Applies damage from matches, bonuses, shovels, walkers and bombs to board cells and the walls
 * between them, and adds up the score this earns. BreakCellHelper handles one cell: it clears
 * deserts, hits pads, bubbles, chains, gravity caps and blocker layers, steps ice down, and for
 * plain breaks spreads damage to the four neighbours through TryBreakWallHelper and BreakNearby.
 * AutoBreakInDirection walks a line outward from a start cell and queues delayed breaks. Those
 * breaks can only run once the projectile's per-step timings exist, so they are run after the
 * projectile is created. Explode computes a radial wave of delays around a centre, schedules
 * AutoBreak and fall locks per exploded cell, and commits the accumulated score once the wave
 * ends. The remaining helpers drive shake effects, fall locks and kite launches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Match3.Game.Common;
using Match3.Game.Common.Components;
using Match3.Game.Extensions;
using Match3.Game.Mechanics;
using CellMechanic = Match3.Game.Mechanics.CellMechanic;

namespace Match3.Game
{
	public partial class PlayBoard : Board, IPlayBoard, IMatch3BoardMonitorContext, IContextSeeker, IPlagueResolver, IMovingHardTrashResolver, ICellRaceResolver, ILinkedBrickResolver, ISyncLinkedBrickResolver, ISpawnerResolver, IColorDamagerResolver, IGoalsResolver, IMatch3EventReactionStrategy.IEnvironment
	{
		/// <summary>
		/// Tries to destroy a breakable wall between the matched object and the direction (up/down, left/right).
		/// </summary>
		private bool TryBreakWallHelper(IntVector2 position, Direction direction, DamageReason reason, ref int score)
		{
			// An empty border counts as success, so callers treat a missing wall the same as a
			// broken one and let damage pass.
			if (!TryFindIntercellularInDirection(position, direction, out var borderPosition, out var cellBorder))
			{
				// There is no wall here.
				return true;
			}
			// The level is read before the hit so score is only paid when the hit lowers it, keyed
			// on the old level; for example a level 2 wall dropping to 1 adds
			// HitBreakableWallLv2Score.
			var prevLevel = cellBorder.Level;
			var hit = new CellMechanic.CellContentHit(reason);
			// A false result tells BreakCellHelper's neighbour loop that this wall blocks damage
			// spreading to the next cell.
			if (!cellBorder.TryHit(hit))
			{
				// Unable to break the wall.
				return false;
			}
			// Successfully breaking the wall.
			if (cellBorder.Level != prevLevel)
			{
				score += prevLevel switch
				{
					1 => Match3GlobalEnvironment.Instance.Config.HitBreakableWallLv1Score,
					2 => Match3GlobalEnvironment.Instance.Config.HitBreakableWallLv2Score,
					3 => Match3GlobalEnvironment.Instance.Config.HitBreakableWallLv3Score,
					_ => 0
				};
			}
			// True is returned whether or not the level changed, so an absorbed hit still lets
			// damage through.
			return true;
		}

		/// <summary>
		/// Break breakable walls between the matched object and the up, down, left, right direction.
		/// </summary>
		private void BreakWalls(IntVector2 position, DamageReason reason)
		{
			foreach (var direction in DirectionHelpers.AllDirections)
			{
				// Score is reset per direction so each broken wall is booked separately with its
				// own orientation.
				var score = 0;
				TryBreakWallHelper(position, direction, reason, ref score);
				if (score > 0)
				{
					// A left or right neighbour is separated by an upright wall, so horizontal
					// directions map to VerticalWall and vertical ones to HorizontalWall.
					var wallScoreType = DirectionHelpers.IsHorizontal(direction) ? CellScoreType.VerticalWall : CellScoreType.HorizontalWall;
					AddScore(position.X, position.Y, score, 0, ItemKind.None, wallScoreType);
				}
			}
		}

		private void BreakCell(int x, int y, bool bonus, DamageReason damageReason, BreakType attribute = BreakType.Default)
		{
			// All score gathered by the helper, including wall and ice score, is booked as a
			// single Cell score at (x, y).
			AddScore(x, y, BreakCellHelper(x, y, bonus, damageReason, attribute), 0, ItemKind.None, CellScoreType.Cell);
		}

		private int BreakCellHelper(int x, int y, bool bonus, DamageReason damageReason, BreakType attribute = BreakType.Default)
		{
			bool affectedByWaterfall = attribute == BreakType.Waterfall;
			bool affectedByKite = attribute == BreakType.Kite;
			bool affectedByShovel = attribute == BreakType.Shovel;
			bool affectedByWalker = attribute == BreakType.Walker;
			var isFlashAndFlashArea = attribute == BreakType.FlashAndFlash;
			var isShovelBreakAllBlockerLevels =
				Match3GlobalEnvironment.Instance.Config.IsShovelBreakAllBlockerLevels;
			int addScore = 0;
			var cell = Cells[x, y];
			bool isDeepDesert = cell.blocked == CellBlocker.DeepDesert;
			bool isDesert = cell.blocked == CellBlocker.Desert;
			// True when the desert on this cell was cleared on the previous tick; it suppresses
			// shovel wall breaking and neighbour spreading further down.
			bool isDesertClearedToday = cell.DesertClearedTick == tick - 1;
			bool isLock = cell.blocked == CellBlocker.Lock;
			// Captured before the desert is cleared below, so a desert cell still counts as
			// blocked for the pad check and the shovel wall step.
			bool cellIsNotCleared = cell.blocked != CellBlocker.None;
			if (isDesert)
			{
				cell.blocked = CellBlocker.None;
				desertPieceDestroyed = true;
				playSandSound = true;
			}

			// With the shovel-breaks-all option, trash above level 1 pays extra here. Level 3 adds
			// both the Lv2 and the Lv3 score, and level 1 adds nothing; the trash itself is not
			// hit in this block.
			if (affectedByShovel && isShovelBreakAllBlockerLevels &&
				Chips.TryGetValue(cell.Coordinate, out var cellChip) &&
				MechanicFactory.IsTrash(cellChip))
			{
				var trashLevel = cellChip.Level;
				if (trashLevel > 1)
				{
					addScore += Match3GlobalEnvironment.Instance.Config.RemoveTrashLv2ItemScore;
					if (trashLevel > 2)
					{
						addScore += Match3GlobalEnvironment.Instance.Config.RemoveTrashLv3ItemScore;
					}

				}
			}

			// Pads are only hit when the cell had no blocker on entry.
			if (!cellIsNotCleared && MechanicFactory.IsPad(cell.Content))
			{
				// A pad already held by a dying mechanic is left alone, except for a walker, whose
				// hit breaks all levels and nested content anyway.
				if (!affectedByWalker && IsLockedFromFallingByDyingMechanics(cell.Coordinate))
				{
					// not need to do anything already destroyed
				}
				else
				{
					cell.Content.TryHit(new CellMechanic.CellContentHit(damageReason)
					{
						IsBreakAllNested = affectedByWalker,
						IsBreakAllLevels = affectedByWalker || attribute == BreakType.BoardCleanUp,
					});
				}
			}

			// Bubbles are hit whatever blocker the cell has, before the deep desert and lock
			// shield below.
			if (MechanicFactory.IsBubble(cell.Content))
			{
				cell.Content.TryHit(new CellMechanic.CellContentHit(damageReason)
				{
					IsBreakAllNested = affectedByWalker,
					IsBreakAllLevels = (affectedByShovel && isShovelBreakAllBlockerLevels) || affectedByWalker || attribute == BreakType.BoardCleanUp,
				});
			}

			// Read before any hit, so the neighbour spread near the end uses the frozen state the
			// cell had on entry.
			var isItemFrozen = cell.IsItemFrozen;
			// Deep desert shields its content unless a shovel is used, and a lock always shields
			// it. The ice step after this block runs either way.
			if ((!isDeepDesert || affectedByShovel) && !isLock)
			{
				if (cell.IsChained)
				{
					// Chain score is added before the hit and does not depend on whether TryHit
					// succeeds.
					addScore += Match3GlobalEnvironment.Instance.Config.DestroyIceScore;
					playChainBreakSound = true;
					if (cell.Item?.kind == ItemKind.ItemBlockerBombKind)
					{
						DestroyBlockerBombChain(cell.Item, false);
					}
					else
					{
						var hit = new CellMechanic.CellContentHit(damageReason)
						{
							IsBreakAllNested = affectedByWalker,
							IsBreakAllLevels = (affectedByShovel && isShovelBreakAllBlockerLevels) || affectedByWalker || attribute == BreakType.BoardCleanUp
						};
						if (cell.Content.TryHit(hit))
						{
							// A walker also kills the freed item after a successful hit, except
							// bonus or flash items.
							if (affectedByWalker && cell.Item?.IsBonusOrFlash != true)
							{
								Die(cell, damageReason, attribute);
							}
						}
					}
				}
				else if (cell.IsGravityCap)
				{
					// Gravity cap score is likewise added regardless of the hit result.
					addScore += Match3GlobalEnvironment.Instance.Config.DestroyGravityCapScore;
					var hit = new CellMechanic.CellContentHit(damageReason)
					{
						IsBreakAllNested = affectedByWalker,
						IsBreakAllLevels = (affectedByShovel && isShovelBreakAllBlockerLevels) || affectedByWalker
					};
					if (cell.Content.TryHit(hit))
					{
						if (affectedByWalker && cell.Item?.IsBonusOrFlash != true)
						{
							Die(cell, damageReason, attribute);
						}
					}
				}
				else if (MechanicFactory.IsWalker(cell.Content))
				{
					cell.Content.TryHit(new CellMechanic.CellContentHit(damageReason)
					{
						IsBreakAllNested = affectedByWalker,
						IsBreakAllLevels = affectedByWalker,
					});
				}
				else if (MechanicFactory.IsWalkerTarget(cell.Content))
				{
					cell.Content.TryHit(new CellMechanic.CellContentHit(damageReason));
				}
				if (affectedByShovel)
				{
					// The tutorial hook fires for every shovel break that gets past the shield
					// check.
					TutorialConditionDone?.Invoke();
				}
				// Blocker layers are only damaged by bonus hits. TryAddDamage is called only when
				// bonus is true, and it must accept this reason before anything is hit.
				if (bonus && cell.TryAddDamage(damageReason) && cell.blocked != CellBlocker.None)
				{
					var breakAllLevels = (affectedByShovel && isShovelBreakAllBlockerLevels) || affectedByWalker ||
										 attribute == BreakType.BoardCleanUp;
					var hit = new CellMechanic.CellContentHit(damageReason)
					{
						IsBreakAllNested = affectedByWalker,
						IsBreakAllLevels = breakAllLevels,
					};
					// The blocker lookup runs up front because the cover fold and obstacle
					// branches both need its result.
					bool foundBlocker = TryFindBlocker(cell.Coordinate, out var blockerPosition, out var blocker);
					// These mechanics apply the hit to their own state, so the cell only forwards
					// it.
					if
					(
						cell.IsMatchAround || cell.IsHoodedQuadSlices || cell.IsColorQuadSlices ||
						cell.IsHardBrick || cell.IsTrashPack ||
						MechanicFactory.IsColorBrick(cell.Content) ||
						MechanicFactory.IsBubblePack(cell.Content) ||
						MechanicFactory.IsInfinitySlices(cell.Content) ||
						MechanicFactory.IsLinkedBrick(cell.Content) ||
						MechanicFactory.IsHardQuadSlices(cell.Content) ||
						MechanicFactory.IsSyncLinkedBrick(cell.Content)
					)
					{
						cell.Content.TryHit(hit);
					}
					else if (MechanicFactory.IsCoverFold(cell.Content))
					{
						TryHitCoverFold(cell, blocker, hit);
					}
					else
					{
						// A cell counts as an obstacle only if a blocker was found and its content
						// is an obstacle mechanic. The emptiness test further narrows this after
						// the destroy animation starts.
						var obstacle = foundBlocker && MechanicFactory.IsObstacle(cell.Content);
						// The level is read before the animation and the unblocking, which would
						// otherwise lose it.
						var blockerLevel = obstacle ? blocker.Level : 0;
						AnimateBlockedDestroy(x, y, hit);
						bool emptyCell = MechanicFactory.IsEmptyCellMechanic(cell.Content);
						obstacle &= emptyCell;
						if (obstacle)
						{
							cell.blocked = CellBlocker.None;
							// Only the levels above the first pay score; for example a level 3
							// obstacle gives HitWallScore times 2, and a level 1 obstacle gives
							// nothing.
							addScore += Match3GlobalEnvironment.Instance.Config.HitWallScore * (blockerLevel - 1);
						}
						else if (cell.IsGalantine)
						{
							// Hit points are read before the decrease, and score is only paid if
							// this hit, or a break-all hit, clears the blocker completely.
							blockerLevel = cell.GetGalantineHitPoints(false);
							cell.blocked = breakAllLevels ? CellBlocker.None : Cell.DecreaseGalantine(cell.blocked);
							// originallyBlocked is kept in step with the reduced blocker.
							cell.originallyBlocked = cell.blocked;
							addScore += cell.blocked switch
							{
								CellBlocker.None => Match3GlobalEnvironment.Instance.Config.HitWallScore * (blockerLevel - 1),
								_ => 0
							};
						}
						else if (cell.IsGalantineEgg)
						{
							blockerLevel = cell.GetGalantineHitPoints(false);
							cell.blocked = breakAllLevels ? CellBlocker.None : Cell.DecreaseGalantine(cell.blocked);
							cell.originallyBlocked = cell.blocked;
							addScore += cell.blocked switch
							{
								CellBlocker.None => Match3GlobalEnvironment.Instance.Config.HitWallScore * (blockerLevel - 1),
								_ => 0
							};
							// A fully cleared egg locks the cell from falling for half a second.
							// It gives berry score and counts as removed only while someone
							// subscribes to EggCollected.
							if (cell.blocked == CellBlocker.None)
							{
								cell.LockFromFalling(0.5f);
								if (EggCollected != null)
								{
									playRaspberrySound = true;
									AddScore(new IntVector2(x, y), Match3GlobalEnvironment.Instance.Config.BerryScore, 0, ItemKind.None, CellScoreType.Cell);
									RemovedEggs++;
									EggCollected(CellCenter(x, y));
								}
							}
						}
						else if (cell.IsPlague)
						{
							cell.Content.TryHit(hit);
						}
						else if (cell.IsWaffle && !cell.IsWaffleFull && cell.waffle != null)
						{
							// HitWaffle returns the score for this waffle hit, and only waffles
							// that are not yet full take it.
							addScore += HitWaffle(cell);
						}
					}
				}
			}
			// Ice runs outside the shield block above, so it is stepped down even when the earlier
			// branches were skipped.
			if (cell.IsIce)
			{
				addScore += Match3GlobalEnvironment.Instance.Config.DestroyIceScore;
				try
				{
					if (!bonus)
					{
						// For plain damage, a shovel with the break-all option or a board clean-up
						// removes every ice layer at once.
						if ((affectedByShovel && isShovelBreakAllBlockerLevels) || attribute == BreakType.BoardCleanUp)
						{
							cell.blocked = CellBlocker.None;
						}
						else
						{
							AnimateBlockedDestroy(x, y, new CellMechanic.CellContentHit(damageReason));
							// Don't use --cell.blocked since it has some special logic inside
							cell.blocked = cell.blocked == CellBlocker.IceCube1 ? CellBlocker.None : cell.blocked - 1;
							return addScore;
						}
					}
					else
					{
						// Don't use --cell.blocked since it has some special logic inside
						cell.blocked = cell.blocked == CellBlocker.IceCube1 ? CellBlocker.None : cell.blocked - 1;
					}
				}
				finally
				{
					// Because this runs in finally, the removal is counted on the early return
					// too.
					if (cell.blocked == CellBlocker.None)
					{
						RemovedIceCount++;
					}
				}
			}
			var coordinate = new IntVector2(x, y);
			// A shovel on a cell that was unblocked on entry also hits all four surrounding walls,
			// unless the desert was cleared on the previous tick.
			if (affectedByShovel && !cellIsNotCleared && !isDesertClearedToday)
			{
				foreach (var direction in DirectionHelpers.AllDirections)
				{
					TryBreakWallHelper(coordinate, direction, damageReason, ref addScore);
				}
			}

			// Plain breaks on unfrozen cells splash onto each neighbour. This is where matches
			// damage adjacent blockers.
			if (!bonus && !isDesertClearedToday && !isItemFrozen)
			{
				// Hits from the MatchTwoAreaBombs break type tell BreakNearby not to process
				// kites.
				bool processKites = attribute != BreakType.MatchTwoAreaBombs;
				foreach (var direction in DirectionHelpers.AllDirections)
				{
					var directionIntVector = DirectionHelpers.ToIntVector(direction);
					var nextCoordinate = coordinate + directionIntVector;
					// If the neighbour is already being match-processed, the wall between is not
					// hit at all. Otherwise the splash only reaches the neighbour when the wall is
					// absent or gives way.
					if (IsMatchProcessing(nextCoordinate.X, nextCoordinate.Y) ||
							TryBreakWallHelper(coordinate, direction, damageReason, ref addScore))
					{
						BreakNearby(nextCoordinate.X, nextCoordinate.Y, damageReason, processKites, false, true);
					}
				}
			}
			if (affectedByWaterfall)
			{
				// A waterfall break only hits the wall under the cell.
				TryBreakWallHelper(coordinate, Direction.Down, damageReason, ref addScore);
			}
			// If this hit changed a deep desert cell, the deep desert state is rebuilt.
			if (isDeepDesert && cell.blocked != CellBlocker.DeepDesert)
			{
				InitDeepDeserts();
			}
			return addScore;
		}

		private bool IsFPSMayBeLow() =>
		overlays.Nodes.Count > PlayBoard.ItemScore;

		/// <summary>
		/// Returns true once a later step lands on a valid cell, skipping holes; it returns false
		/// when the walk leaves the board. For example, from (2,0) going (1,0) with a hole at (3,0)
		/// and a valid (4,0), it returns true.
		/// </summary>
		private bool HaveCellsInDirection(IntVector2 pos, IntVector2 dir)
		{
			// assuming we are starting from a valid position we need to make sure there are more valid cells in the direction
			// skip holes by stepping the direction one more time until board edge is encountered.
			do
			{
				pos += dir;
				if (!IsCellWithinBoard(in pos))
				{
					return false;
				}
			} while (!IsValidCell(pos));

			return true;
		}

		/// <summary>
		/// Runs an animation of flying projectile across the field, breaking the cells with no damage.
		/// Cells which outside the board do the damage instead.
		/// </summary>
		/// <param name="c">Position of cell on board</param>
		/// <param name="dir">Direction of projectile flying</param>
		/// <param name="damageReason">Type of damage</param>
		/// <param name="butter">An event type with a sweet break</param>
		/// <param name="fastPunch">True if a substantially fast projectile</param>
		/// <param name="rotationDelay">Delay for animation</param>
		/// <returns>Score for cells, which damaged by projectile. And time after which animation will ends</returns>
		private (int score, float duration) AutoBreakInDirection(IntVector2 c, IntVector2 dir,
			DamageReason damageReason, bool butter, bool fastPunch = false, float rotationDelay = 0f)
		{
			bool isFromTap = DamageReason.IsFromTap(damageReason, true);
			var bonusSettings = Match3GlobalEnvironment.Instance.BonusConfig.LineSettings;
			// The start cell's butter is inherited unless the start is a pad or butter cannot
			// spread there.
			if (!butter && IsValidCell(c))
			{
				var cell = GetCell(c);
				butter = cell.hasButter && !MechanicFactory.IsPad(cell.Content) && cell.CanSpreadButterHere();
			}
			// Every break is stored as a closure because its delay comes from the projectile's
			// durations, which are only known after the projectile is created.
			var actions = new List<Action>();
			bool hardWallDetected = false;
			var startC = c;
			int projectileTimeCnt = 0;
			// The closures capture this variable rather than its value, so they see the array
			// assigned from GetDurations before they run.
			float[] time = Array.Empty<float>();
			var totalDuration = 0.0f;
			var direction = DirectionHelpers.ToDirection(dir);
			var isBonusesPassThroughHardWalls = !Match3GlobalEnvironment.Instance.Config.IsHardWallStopBonuses;
			// One tag is shared by every reservation along this line.
			var lockTag = CellRaceLockTag.CreateForDamage();
			
			while (true)
			{
				// break objects on board
				if (TryFindIntercellularInDirection(c, direction, out var borderPosition, out var cellBorder))
				{
					{
						// The step counter is copied because the closure would otherwise see its
						// final value.
						int savedCnt = projectileTimeCnt;
						var savedPos = c;

						actions.Add(() =>
						{
							var delay = time[savedCnt] + rotationDelay;
							// The border is broken from this position's cell if it exists;
							// otherwise it is broken from the next cell, facing back.
							if (TryGetCell(savedPos, out var borderCell))
							{
								borderCell.AutoBreakIntercellular(delay, damageReason, direction);
							}
							else if (TryGetCell(savedPos + DirectionHelpers.ToIntVector(direction), out var nextCell))
							{
								nextCell.AutoBreakIntercellular(
									delay, damageReason, DirectionHelpers.Inverse(direction)
								);
							}
						});
					}

					// A hard wall ends the line when the config says hard walls stop bonuses, and
					// the line then counts as blocked.
					if (!isBonusesPassThroughHardWalls && MechanicFactory.IsHardWall(cellBorder))
					{
						hardWallDetected = true;
						break;
					}
				}

				c += dir;
				if (!IsValidCell(c))
				{
					// Holes still use up a time step, so the timing stays aligned with the
					// projectile's flight. The walk ends when no valid cell remains in this
					// direction.
					if (!HaveCellsInDirection(c, dir))
					{
						break;
					}
					projectileTimeCnt++;
					continue;
				}

				projectileTimeCnt++;
				var cell = GetCell(c);
				// break object in cell
				if (cell.IsMatchAround || cell.IsHoodedQuadSlices || cell.IsColorQuadSlices || cell.IsTrashPack || cell.IsHardQuadSlices)
				{
					{
						int savedCnt = projectileTimeCnt;
						bool savedButter = butter;
						actions.Add(() =>
						{
							cell.AutoBreak(time[savedCnt] + rotationDelay, damageReason, BreakType.Default, savedButter);
						});
					}
					continue;
				}
				else if (cell.IsHardBrick)
				{
					bool bonusesPassThroughHardBricks =
						bonusSettings.IsLineBonusPassThroughHardBrick;
					{
						int savedCnt = projectileTimeCnt;
						bool savedButter = butter;
						actions.Add(() =>
						{
							cell.AutoBreak(time[savedCnt] + rotationDelay, damageReason, BreakType.Default, savedButter);
						});
					}
					// A hard brick is always hit; the line then goes on only if LineSettings lets
					// line bonuses pass through hard bricks.
					if (bonusesPassThroughHardBricks)
					{
						continue;
					}
					hardWallDetected = true;
					break;
				}
				else if (cell.Item == null || !cell.Item.autoDestroyBonus)
				{
					int savedCnt = projectileTimeCnt;
					var cellPos = c;
					bool savedButter = butter;
					actions.Add(() =>
					{
						var delay = time[savedCnt] + rotationDelay;
						var verticalPrefix = dir.X == 0;
						var breakType =
							(BreakType)(verticalPrefix ? dir.Y > 0 ? 14 : 13 : dir.X > 0 ? 17 : 16);
						float lockTime = delay;
						// A vertical line keeps each cell locked until the last step's time, so
						// cells cannot fall while the column is still breaking. A horizontal line
						// adds a fixed fast or slow lock after each cell's own delay.
						if (verticalPrefix)
						{
							// Letting the last cell finish the breaking chain atop all other cells.
							lockTime = time.Last() + rotationDelay;
						}
						else
						{
							lockTime += fastPunch
								? bonusSettings.FastLineBonusLockFallingTime
								: bonusSettings.SlowLineBonusLockFallingTime;
						}

						// totalDuration is set from inside the closures, which all run before the
						// method returns, so the returned value is final.
						totalDuration = Mathf.Max(totalDuration, lockTime);
						// The break and fall lock only apply if the race resolver grants this cell
						// at this delay. The shake of the side cells happens in either case.
						if (cellRaceResolver.TryReserve(cell.Coordinate, delay, lockTag))
						{
							bool cellButter = savedButter && cell.CanSpreadButterHere();
							cell.LockFromFalling(lockTime);
							cell.AutoBreak(delay, damageReason, breakType, cellButter);
						}
						// The cells on both sides of the path across the line are shaken away from
						// it; for dir (1,0) these are (x, y+1) and (x, y-1).
						var shakeCellPos = new IntVector2(cellPos.X + dir.Y, cellPos.Y + dir.X);
						if (IsValidCell(shakeCellPos))
						{
							var shakeCell = GetCell(shakeCellPos);
							shakeCell.ShakeEffectForce = (shakeCellPos - cellPos).ToVector2();
							shakeCell.ShakeEffectTimer = delay;
						}

						var shakeCellPos2 = new IntVector2(cellPos.X - dir.Y, cellPos.Y - dir.X);
						if (IsValidCell(shakeCellPos2))
						{
							var shakeCell = GetCell(shakeCellPos2);
							shakeCell.ShakeEffectForce = (shakeCellPos2 - cellPos).ToVector2();
							shakeCell.ShakeEffectTimer = delay;
						}

					});
				}
				if (cell.hasButter)
				{
					// Butter picked up on the way stays on for every later cell, because each
					// closure captures the butter value of its own step.
					butter |= cell.CanSpreadButterHere();
				}
			}

			// The reported damage is the number of steps taken, holes included, before the walk
			// stopped.
			var damage = projectileTimeCnt;

			// Without a hard wall, the projectile length is recounted as the steps from the start
			// until it leaves the board rectangle, so it flies to the edge and not just to the
			// last valid cell.
			if (!hardWallDetected)
			{
				var feedBack = new IntRectangle(boardMins, boardMaxs + IntVector2.One);
				var step = startC + dir;
				projectileTimeCnt = 0;

				while (feedBack.Contains(step))
				{
					projectileTimeCnt++;
					step += dir;
				}
			}

			var projectileDirection = DirectionHelpers.ToDirection(dir);
			if (bonusSettings.IsLongFlyMode && !hardWallDetected)
			{
				projectileTimeCnt = 0;
			}
			else
			{
				var limits = bonusSettings.GetProjectileBounds(projectileDirection, fastPunch);
				var min = limits.Item1;
				var max = limits.Item2;
				// The length is clamped to the configured bounds; for example a count of 6 gives
				// 7, and bounds (3, 5) reduce it to 5.
				projectileTimeCnt = Mathf.Clamp(projectileTimeCnt + 1, min, max);
			}

			var effect = bonusSettings.ProjectileEffectId;
			// If no projectile can be made, the method returns before the queued actions run, so
			// the line breaks nothing.
			if (!projectileManager.TryCreate(effect, projectileTimeCnt, projectileDirection, out var projectile))
			{
				Log.Instance.Error("Unable to create a linear bonus projectile due to the lack of a template");
				return (damage, 0);
			}

			// This fills the array the queued closures index by their step number.
			time = projectile.GetDurations(fastPunch);
			
			// The visual is added after the rotation delay and disposed when its animation stops,
			// or at once if it fails to start.
			tasks.ScheduleIfNeed(rotationDelay, () =>
			{
				widgets.AddNode(projectile.Visual);
				if (projectile.TryRun(CellCenter(startC), fastPunch, out var ani))
				{
					ani.ScheduleAssuredStopped(projectile.Dispose, true);
				}
				else
				{
					projectile.Dispose();
				}
			});
			
			// Running the actions here only schedules the delayed breaks; the damage itself lands
			// at each cell's delay.
			foreach (var action in actions)
			{
				action();
			}
			
			return (damage, totalDuration);
		}

		private void SpawnFirework(Vector2 pos, Vector2 velocity, float angle, ItemKind color)
		{
			// The animation frame of the first Stop marker sets how long the generated flight path
			// is.
			var firework = FireEffect("BonusProjectileFirework", pos, "Start", true);
			firework.Rotation = angle;
			Colorize(firework, color);

			int k = 0;
			foreach (var marker in firework.DefaultAnimation.Markers)
			{
				if (marker.Action == MarkerAction.Stop)
				{
					k = marker.Frame;
					break;
				}
			}

			var animator = firework["Firework"].Animators["Position"];
			animator.Keys.Clear();
			List<Vector2> bestPoints = null;

			// Five random wobbling paths are built and the one whose final point has the largest Y
			// is kept.
			for (int i = 0; i < 5; i++)
			{
				List<Vector2> points = new List<Vector2>();

				float randAngle = -90f;
				float maxDeviation = 15;
				// The first step is 0.05 times the speed. Each later key widens the angle spread
				// by 30 degrees up to 120 and shortens the step by 30, down to a minimum of 30.
				float userStepLen = (float)(velocity.Length * 3f / 30.0 * 0.5);
				var cur = firework.Size / 2;
				points.Add(cur);

				for (int j = 3; j <= k; j += 3)
				{
					randAngle += Mathf.RandomFloat(-maxDeviation, maxDeviation);
					cur += Vector2.CosSinRough(randAngle * Mathf.DegToRad) * userStepLen;
					points.Add(cur);

					maxDeviation = Mathf.Min(maxDeviation + 30, 120);
					userStepLen = Mathf.Max(30, userStepLen - 30);
				}

				if (bestPoints == null || bestPoints[bestPoints.Count - 1].Y < cur.Y)
				{
					bestPoints = points;
				}
			}

			for (int i = 0; i < bestPoints.Count; i++)
			{
				// Keys go every third frame, matching the j steps of the path builder.
				animator.Keys.Add(i * 3, bestPoints[i], KeyFunction.Spline);
			}

			int rand = Mathf.RandomInt(1, 6);
			Match3GlobalEnvironment.Instance.PlaySound($"BonusFireworks/BonusFirework{rand}", "BonusFirework", 0, 50);
		}

		/// <summary>
		/// Create visual effect of bomb explosion, break cells on board
		/// </summary>
		/// <param name="center">Position of cell on board</param>
		/// <param name="bonusThatCausedIt">Kind of the bonus that caused the explosion</param>
		/// <param name="butter">An event type with a sweet break</param>
		/// <param name="reason">Damage type</param>
		/// <param name="fastAnimation">True if it is a substantially fast explosion</param>
		private void Explode(IntVector2 center, ItemKind bonusThatCausedIt, bool butter, DamageReason reason,
			bool fastAnimation)
		{
			// The centre cell's butter is used unless butter was already forced by the caller.
			if (!butter && IsValidCell(center))
			{
				var cell = GetCell(center);
				butter = cell.hasButter && cell.CanSpreadButterHere();
			}
			var bombSettings = Match3GlobalEnvironment.Instance.BonusConfig.BombSettings;
			// An AreaBomb cause selects the double bomb settings. Either radius is raised to at
			// least 1.
			var isDoubleBomb = bonusThatCausedIt == ItemKind.AreaBomb;
			var radius = isDoubleBomb ? Mathf.Max(bombSettings.DoubleBombRadius, 1) : Mathf.Max(bombSettings.SingleBombRadius, 1);
			float slopeK = isDoubleBomb ? bombSettings.DoubleBombWaveSpeedFactor : bombSettings.SingleBombWaveSpeedFactor;
			float baseDelay = isDoubleBomb
				? bombSettings.DoubleBombExplosionDamageDelayTime
				: bombSettings.SingleBombExplosionDamageDelayTime;
			var baseAnimationName = "Boom";
			var effectName = isDoubleBomb ? "BonusBombExpCombo" : "BonusBombExp";
			var explodeEffect = CreateEffect(effectName, BoardLayer.BonusProjectiles);
			var combinableEffectId = isDoubleBomb ? "BombCombo" : "Bomb";
			bool isQuickAnimation = fastAnimation && !isDoubleBomb;
			bool isFromKite = DamageReason.IsFromKite(reason, false);
			// A flash damage instance for this cell is reused when there is one; otherwise a new
			// bomb reason wraps the incoming one.
			if (!TryGetFlashDamageInstance(center, reason, DamageReason.IsFromBomb, out var explosionDamageReason))
			{
				explosionDamageReason = DamageReason.FromBomb(reason);
			}

			// The board animation is picked in this order: swipe, final cascade, kite, then plain
			// bomb. A swipe also turns off the fast variant.
			if (DamageReason.IsFromBonusSwipe(reason, false))
			{
				// player should see his own swipe effect
				FireBoardAnimation("BombShift", 0f);
				baseAnimationName = "BoomSwipe";
				isQuickAnimation = false;
			}
			else if (FinalCascadeActive)
			{
				FireBoardAnimation("BombFinalCascade", 0f);
			}
			else if (isFromKite)
			{
				FireBoardAnimation("BombKiteCombo", 0f);
			}
			else
			{
				FireBoardAnimation(isDoubleBomb ? "BombCombo" : "Bomb", 0f);
			}

			// The fast variant only applies to a single bomb and changes the delay, the speed
			// factor key and the animation name.
			if (isQuickAnimation)
			{
				baseDelay = bombSettings.FastBombExplosionDamageDelayTime;
				combinableEffectId += "Fast";
				baseAnimationName += "Fast";
			}
			var animation = explodeEffect.DefaultAnimation.Markers;
			float unlockTime = 0;

			var minimalWaveDelayTime = bombSettings.MinimalWaveDelayTime;
			var maximalWaveDelayTime = bombSettings.MaximalWaveDelayTime;
			var additionalLockCellTimeByExplosion = bombSettings.AdditionalLockCellTimeByExplosion;
			// A speed factor divides every timing; for example a factor of 2 halves a base delay
			// of 0.4 to 0.2. Without one it is 1, which keeps the score threshold below unchanged.
			if (BoardSpeedFactors.TryGet(combinableEffectId, out var speedFactor))
			{
				BoardSpeedFactors.ApplyToVisual(explodeEffect, speedFactor);
				slopeK /= speedFactor;
				baseDelay /= speedFactor;
				minimalWaveDelayTime /= speedFactor;
				additionalLockCellTimeByExplosion /= speedFactor;
				maximalWaveDelayTime /= speedFactor;
			}
			else
			{
				speedFactor = 1.0f;
			}

			var explodedCells = AreaBombExplosion.Explode(this, center, radius);

			var lockTag = CellRaceLockTag.CreateForDamage();
			foreach (var explodedCell in explodedCells)
			{
				var offset = explodedCell.Position - center;
				// Delay grows with distance from the centre; for example base 0.1, slope 0.05 and
				// offset (3,4) give 0.1 + 5 × 0.05 = 0.35, raised to the minimal wave delay if
				// lower.
				var cellDamageTime = Mathf.Max(minimalWaveDelayTime, baseDelay + offset.Length() * slopeK);
				// unlockTime is a running maximum, so each cell's lock at the end of this loop
				// uses the largest delay seen so far.
				unlockTime = Mathf.Max(unlockTime, cellDamageTime + additionalLockCellTimeByExplosion);

				// These mechanics are broken without a race reservation and without butter.
				if (explodedCell.IsMatchAround || explodedCell.IsHoodedQuadSlices || explodedCell.IsColorQuadSlices ||
					explodedCell.IsTrashPack)
				{
					explodedCell.AutoBreak(cellDamageTime, explosionDamageReason, BreakType.AreaBomb);
				}
				else if (explodedCell.Item?.autoDestroyBonus != true &&
					cellRaceResolver.TryReserve(explodedCell.Coordinate, cellDamageTime, lockTag))
				{
					explodedCell.AutoBreak(cellDamageTime, explosionDamageReason, BreakType.AreaBomb, butter);
				}
				// Only cells that hold an item or a blocker get the damage highlight.
				if (explodedCell.Item != null || explodedCell.blocked > CellBlocker.None)
				{
					var dmgEffect = CreateEffect("BombDamage", BoardLayer.CellDeathHighlights);
					dmgEffect.Position = CellCenter(explodedCell.Coordinate);
					dmgEffect.Scale *= LogicBoard.CellSize / dmgEffect.Size;
					dmgEffect.RunAnimationWithDelayAndDie(cellDamageTime, "Start");
				}

				foreach (var direction in DirectionHelpers.AllDirections)
				{
					if (!IsWallInDirection(explodedCell.Coordinate, direction))
					{
						continue;
					}
					// Walls around each exploded cell are hit at the same moment as the cell.
					explodedCell.AutoBreakIntercellular(cellDamageTime, explosionDamageReason, direction);
				}

				explodedCell.LockFromFalling(unlockTime);
			}
			
			// Score is committed after the wave only when it lasts longer than 0.3 seconds at this
			// speed.
			if (unlockTime > 0.3f / speedFactor)
			{
				DamageReason scoreDmgReason;
				if (isFromKite)
				{
					scoreDmgReason = reason;
				}
				else
				{
					// the whole explosion gets attributed to the clicked cell,
					// so remove the score for just the clicked cell
					scoreDmgReason = explosionDamageReason;
					// For non-kite explosions the clicked cell's own score is taken out and
					// carried in the reason, so the whole blast is booked at the centre.
					scoreDmgReason.AccumulatedScore = RemoveCellScore(center);
				}
				softTasks.Add(Task.Delay(unlockTime, () => CommitAccumulatedScore(center, scoreDmgReason)));
			}

			if (!Match3GlobalEnvironment.Instance.IsTestingFrameSkipMode)
			{
				for (int x = 0; x < Width; x++)
				{
					for (int y = 0; y < Height; y++)
					{
						if (x == center.X && y == center.Y || !IsValidCell(x, y))
						{
							continue;
						}
						var cell = Cells[x, y];
						// Cells with no damage time from this blast shake outward, with the timing
						// clamped between the minimal and maximal wave delays.
						if (cell.GetCellDamageTime(explosionDamageReason) == 0 && !cell.IsChained &&
							!cell.IsMatchAround && !cell.IsHoodedQuadSlices && !cell.IsColorQuadSlices)
						{
							var cellOffset = new Vector2(x, y) - (Vector2)center;
							var shakeTime = Mathf.Clamp(baseDelay + cellOffset.Length * slopeK, minimalWaveDelayTime,
								maximalWaveDelayTime);

							cell.ShakeEffectForce = cellOffset;
							cell.ShakeEffectTimer = shakeTime;
						}
						else if (cell.Item != null && !cell.Item.IsBonusOrFlash && cell.blocked == CellBlocker.None)
						{
							var cellOffset = ((Vector2) center) - new Vector2(x, y);
							// Damaged plain items get an upward implosion push. It has no extra
							// delay within distance 2 and adds 0.2 per unit beyond that, so
							// distance 4 waits 0.4 longer. Its strength falls off as 0.3 raised to
							// distance over radius.
							float implosionImpactTime =
								(Mathf.Max(cellOffset.Length, 2) - 2) * 0.2f;
							cellOffset = Vector2.Up * Mathf.Pow(0.3f, cellOffset.Length / radius);

							cell.Item.bombImplosionEffectForce = cellOffset * BombImplosionEffectForceGain;
							cell.Item.bombImplosionEffectTimer =
								BombImplosionEffectDuration + implosionImpactTime + baseDelay;
						}
					}
				}
			}

			explodeEffect.Position = CellCenter(center);

			// In frame-skip test mode the effect is unlinked without playing.
			if (!Match3GlobalEnvironment.Instance.IsTestingFrameSkipMode)
			{
				explodeEffect.RunAnimationAndDie(baseAnimationName);
			}
			else
			{
				explodeEffect.Unlink();
			}


			CreateShakeEffectForConfluentMesh();
		}

		/// <summary>
		/// Creates effect on cells near shovel
		/// </summary>
		/// <param name="center">Position of cell on board</param>
		private void ShovelBob(IntVector2 center)
		{
			var timeFactor = 0.2f;

			for (int x = 0; x < Width; x++)
			{
				for (int y = 0; y < Height; y++)
				{
					if (x == center.X && y == center.Y || !IsValidCell(x, y))
					{
						continue;
					}

					var cell = Cells[x, y];
					if (cell == null)
					{
						continue;
					}

					Vector2 cellOffset = new Vector2(x, y) - (Vector2)center;
					if (cellOffset.Length > 3f)
					{
						continue;
					}
					// Cells within distance 3 of the shovel shake. The timer is max(0.05, distance
					// × 0.2) plus 0.2, so a cell 2 away shakes after 0.6.
					float shakeTime = Mathf.Max(0.05f, cellOffset.Length * timeFactor);

					cell.ShakeEffectForce = cellOffset;
					cell.ShakeEffectTimer = shakeTime + 0.2f;
				}
			}

			CreateShakeEffectForConfluentMesh();
		}

		/// <summary>
		/// Creates effect for shaking around objects. There are waffle chips in this case
		/// </summary>
		private void CreateShakeEffectForConfluentMesh()
		{
			IsNeedCalculatedMesh = true;
			// The previous waffle shake is removed first, so only one shake effect is attached to
			// the waffle meshes at a time.
			ConfluentMeshesForWaffles.RemoveEffect(ShakeEffectForWaffles);
			ShakeEffectForWaffles = new ShakeEffect(
				IntVector2.One, GetPositionOffsetForShakeEffect, IsCalculatedMesh);
			ConfluentMeshesForWaffles.AddEffect(ShakeEffectForWaffles);
		}

		/// <summary>
		/// Marks the series of cells to be locked against falling.
		/// </summary>
		private void LockFromFallInDirection(IntVector2 from, IntVector2 step, int length, float time)
		{
			// Locking starts at the cell after from. Missing cells still count toward length.
			for (; length > 0; length--)
			{
				from += step;
				if (TryGetCell(from, out var cell))
				{
					cell.LockFromFalling(time);
				}
			}
		}

		private IEnumerable<Cell> GetCellsInDirection(IntVector2 from, IntVector2 dir)
		{
			var center = from;
			// Cells are produced lazily and holes are skipped, using the same edge test as the
			// line bonus; null board slots are left out.
			while (HaveCellsInDirection(center, dir))
			{
				center += dir;
				if (Cells[center.X, center.Y] is {} cell)
				{
					yield return cell;
				}
			}
		}

		/// <summary>
		/// Launches a kite from the source cell towards the destination cell and starts its flight animation.
		/// </summary>
		private void DestroyCellWithKite(IntVector2 src, IntVector2 dst, ItemKind bonus, bool forceButter, bool isSpecialKite, KiteBonusSettings.TakeoffSettings param, DamageReason reason)
		{
			ExplodedKites++;
			var config = Match3GlobalEnvironment.Instance.BonusConfig;
			var originChip = GetCell(src);
			// The origin cell stays locked for the kite's takeoff time.
			originChip.LockFromFalling(config.KiteSettings.TakeOffTime);

			if (!forceButter)
			{
				if (IsValidCell(src))
				{
					// Unless forced, butter comes from whether the origin cell can give its butter
					// to the kite.
					forceButter = CanPeekButterFrom(originChip);
				}
			}

			// A flash damage instance for the source is reused when there is one; otherwise a new
			// kite reason is made.
			if (!TryGetFlashDamageInstance(src, reason, DamageReason.IsFromKite, out var kiteDamageReason))
			{
				kiteDamageReason = DamageReason.FromKite();
			}

			BuildKiteFlightAnimationUniversal(src, dst, bonus, forceButter, isSpecialKite, kiteDamageReason, reason, param);

			// The pitch index goes up once per launched kite.
			bonusPitchIndex++;
		}
	}
}
