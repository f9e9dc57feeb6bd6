/*
 * Handles the end-of-level firing of leftover bonuses, move and match checks, board-wide animation
 * cues, squeezing play down to chosen cells, and the special clearing of remaining items.
 * FireRemainingAreaBombs and FireRemainingLineBombs are coroutines. Each one ranks the bombs that
 * can auto-fire through GetBonusPriority and GetBonusesCount, breaks the top-ranked bomb, and
 * waits for the field to settle before ranking again. HasMoves counts the moves found by
 * MovesFinder and can drop moves whose only effect is firing a bonus that the config says does not
 * prevent a shuffle. The squeeze methods set per-cell isSqueezed flags, and TryFindCombos reads
 * those flags to skip squeezed cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common;
using Lime;
using Match3.Game.Common;
using Match3.Game.Common.Components;
using Match3.Game.Mechanics;
using CellMechanic = Match3.Game.Mechanics.CellMechanic;
using Yuzu;

namespace Match3.Game
{
	public partial class PlayBoard : Board, IPlayBoard, IMatch3BoardMonitorContext, IContextSeeker, IPlagueResolver, IMovingHardTrashResolver,
		ICellRaceResolver, ILinkedBrickResolver, ISyncLinkedBrickResolver, ISpawnerResolver, IColorDamagerResolver, IGoalsResolver,
		IMatch3EventReactionStrategy.IEnvironment
	{
		/// <summary>
		/// The bombs count comes from EnumerateBonusesOnBoard(true), so it can include area bombs
		/// that cannot fire yet. It only chooses between the multi-bomb loop and the single-bomb
		/// branch.
		/// </summary>
		private IEnumerator<object> FireRemainingAreaBombs(Action handled, bool skipWaiting)
		{
			var order = new List<(Lime.IntVector2 Point, int Priority)>();
			var chainBombStartedCells = new List<Lime.IntVector2>();
			var bombs = EnumerateBonusesOnBoard(true).Count(c => c.Item.kind == ItemKind.AreaBomb);
			if (bombs == 0)
				yield break;
			if (bombs > 1)
			{
				// Ranking is redone on every pass because each explosion changes which bonuses
				// remain. The loop ends when no fireable area bomb is left. With skipWaiting set,
				// only one bomb fires and the coroutine ends after one frame.
				while (true)
				{
					order.Clear();
					foreach (var cell in EnumerateCells())
						GetBonusPriority(cell, ref order, ItemKind.AreaBomb);
					// The sort is descending and stable, so order[0] is the bomb whose blast
					// covers the most other bonuses. On a tie, the cell found first by
					// EnumerateCells wins.
					order = order.OrderByDescending(c => c.Priority).ToList();
					if (order.Count == 0)
						yield break;
					if (TryGetCell(order[0].Point, out var bomb))
					{
						// Every fired bomb breaks after a 0.01 delay with a win-cascade damage
						// reason, and handled is invoked once per fired bomb.
						bomb.AutoBreak(0.01f, DamageReason.FromWinCascadeFirework(null), BreakType.Default, false);
						handled?.Invoke();
					}
					if (skipWaiting)
					{
						yield return null;
						yield break;
					}
					yield return WaitForFieldStaticRoutine();
				}
			}
			else
				foreach (var cell in EnumerateCells())
					if (CanAutoFirePowerUp(cell) && cell.Item.kind == ItemKind.AreaBomb)
					{
						chainBombStartedCells.Add(cell.Coordinate);
					}
					else
					{
						GetBonusPriority(cell, ref order, ItemKind.HorizontalBomb, ItemKind.VerticalBomb);
						order = order.OrderByDescending(c => c.Priority).ToList();
					}
			// If the single area bomb is not fireable, chainBombStartedCells stays empty and only
			// the top line bomb (if any) fires.
			if (chainBombStartedCells.Count > 0 && TryGetCell(chainBombStartedCells[0], out var cellForChainBomb))
			{
				cellForChainBomb.AutoBreak(0.01f, DamageReason.FromWinCascadeFirework(null), BreakType.Default, false);
				handled?.Invoke();
			}
			if (order.Count > 0 && TryGetCell(order[0].Point, out var cellForBomb))
			{
				cellForBomb.AutoBreak(0.01f, DamageReason.FromWinCascadeFirework(null), BreakType.Default, false);
				handled?.Invoke();
			}
			// This is a single wait after the single-bomb step; no re-ranking follows it.
			yield return skipWaiting ? null : WaitForFieldStaticRoutine();
		}

		/// <summary>
		/// Fires line bombs one at a time, highest priority first, re-ranking after the field
		/// becomes static each time. It stops when none can fire, or after the first bomb when
		/// skipWaiting is set.
		/// </summary>
		private IEnumerator<object> FireRemainingLineBombs(Action handled, bool skipWaiting)
		{
			var order = new List<(Lime.IntVector2 Point, int Priority)>();
			while (true)
			{
				order.Clear();
				foreach (var cell in EnumerateCells())
				{
					GetBonusPriority(cell, ref order, ItemKind.VerticalBomb, ItemKind.HorizontalBomb);
					order = order.OrderByDescending(c => c.Priority).ToList();
				}
				if (order.Count == 0)
					yield break;
				if (TryGetCell(order[0].Point, out var bomb))
				{
					bomb.AutoBreak(0.01f, DamageReason.FromWinCascadeFirework(null), BreakType.Default, false);
					handled?.Invoke();
				}
				if (skipWaiting)
				{
					yield return null;
					yield break;
				}
				yield return WaitForFieldStaticRoutine();
			}
		}

		/// <summary>
		/// Appends (coordinate, count of other bombs in its blast) for a fireable cell. A null or
		/// empty bonusesKinds accepts any kind, but only the three bomb kinds actually get an
		/// entry.
		/// </summary>
		private void GetBonusPriority(Cell cell, ref List<(Lime.IntVector2 Point, int Priority)> order, params ItemKind[] bonusesKinds)
		{
			if (!CanAutoFirePowerUp(cell))
				return;
			if (bonusesKinds != null && bonusesKinds.Length > 0 && !bonusesKinds.Contains(cell.Item.kind))
				return;
			switch (cell.Item.kind)
			{
				case ItemKind.AreaBomb:
					var radius = Match3GlobalEnvironment.Instance.BonusConfig.BombSettings.SingleBombRadius;
					// The area blast uses the configured single-bomb radius, through the same
					// AreaBombExplosion.Explode used for real explosions.
					var areaCells = AreaBombExplosion.Explode(this, cell.Coordinate, radius);
					order.Add((cell.Coordinate, GetBonusesCount(areaCells, cell)));
					break;
				case ItemKind.HorizontalBomb:
					var list = new List<Cell>();
					// A horizontal bomb covers its whole row on both sides. For example, a row
					// that also holds one vertical bomb and one area bomb gives this bomb priority
					// 2.
					list.AddRange(GetCellsInDirection(cell.Coordinate, IntVector2.Right));
					list.AddRange(GetCellsInDirection(cell.Coordinate, IntVector2.Left));
					order.Add((cell.Coordinate, GetBonusesCount(list, cell)));
					break;
				case ItemKind.VerticalBomb:
					var lst = new List<Cell>();
					lst.AddRange(GetCellsInDirection(cell.Coordinate, IntVector2.Up));
					lst.AddRange(GetCellsInDirection(cell.Coordinate, IntVector2.Down));
					order.Add((cell.Coordinate, GetBonusesCount(lst, cell)));
					break;
			}
		}

		/// <summary>
		/// Counts area, horizontal and vertical bombs among cellsList. It skips the bomb's own cell
		/// and empty cells, so flash bombs and other bonuses add nothing to the priority.
		/// </summary>
		private int GetBonusesCount(IEnumerable<Cell> cellsList, Cell excludedCell)
		{
			var cascadingCount =  0;
			foreach (var cell in cellsList)
			{
				if (cell.Coordinate == excludedCell.Coordinate || cell.Item == null)
					continue;
				var kind = cell.Item.kind;
				if (kind == ItemKind.AreaBomb || kind == ItemKind.HorizontalBomb || kind == ItemKind.VerticalBomb)
					cascadingCount++;
			}
			return cascadingCount;
		}

		/// <summary>
		/// A null cell or empty cell fails here. So does a cell locked by a longboard, one that is
		/// not idle, or one covered by any blocker.
		/// </summary>
		private bool CanAutoFirePowerUp(Cell cell)
		{
			return cell?.Item != null
			       && !cell.isLockedByLongboard
			       && cell.state == CellState.Idle
			       && cell.blocked == CellBlocker.None;
		}

		/// <summary>
		/// Scans row by row from the top-left and fires the first eligible bonus or flash of the
		/// requested kind (any kind when Kind is null). Flash bombs go through ForceFireFlashBonus;
		/// other bonuses get a 0.01 auto-destroy timer. Returns false when nothing matched.
		/// </summary>
		public bool FireRandomPowerUp(ItemKind? Kind = null)
		{
			for (int y = 0; y < Height; y++)
			{
				for (int x = 0; x < Width; x++)
				{
					var cell = Cells[x, y];
					if (CanAutoFirePowerUp(cell))
					{
						if (Kind == null || cell.Item.kind == Kind)
						{
							if (cell.Item.IsBonusOrFlash)
							{
								if (cell.Item.kind == ItemKind.ItemFlashBombKind)
									ForceFireFlashBonus(new IntVector2(x, y));
								else
									cell.Item.SetAutoDestroyTimer(0.01f, DamageReason.FromWinCascadeFirework(null));
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// With localOnLongboard set, only waffles in longboard-exclusive cells count; otherwise
		/// any waffle returns true.
		/// </summary>
		public bool AreWafflesOnBoard(bool localOnLongboard = false)
		{
			for (int x = 0; x < Width; x++)
			{
				for (int y = 0; y < Height; y++)
				{
					var cell = Cells[x, y];
					if (cell?.waffle != null)
					{
						if (localOnLongboard ? cell.isLongboardExclusive : true)
							return true;
					}
				}
			}
			return false;
		}

		public int NumBlockedCells(CellBlocker blocker, bool localOnLongboard = false)
		{
			int count = 0;
			for (int x = 0; x < Width; x++)
			{
				for (int y = 0; y < Height; y++)
				{
					var cell = Cells[x, y];
					// A null cell yields a null blocker, which never equals blocker. The
					// short-circuit then keeps isLongboardExclusive from being read on null.
					if (cell?.blocked == blocker && (localOnLongboard ? cell.isLongboardExclusive : true))
						count++;
				}
			}
			return count;
		}

		/// <summary>
		/// A bob starts only on an idle, unblocked neighbour whose item is not already bobbing
		/// (timer exactly 0). A null item makes the comparison false, so nothing happens.
		/// </summary>
		private void AreaBobHelper(int x, int y, float angle)
		{
			if (IsValidCell(x, y) && TryGetCell(x, y, out Cell cell) && (cell.state == CellState.Idle) && (cell.blocked == CellBlocker.None) 
			                                                               && cell.Item?.bobEffectTimer == 0f)
			{
			
				cell.Item.bobEffectTimer = LogicBoard.BobEffectDuration;
				cell.Item.bobEffectAngle = angle;
			}
		}

		private void AreaBob(int x, int y)
		{
			// The angles in degrees are 180 for the left neighbour, 0 for the right, 270 for y - 1
			// and 90 for y + 1.
			AreaBobHelper(x - 1, y, 90f + 90f);
			AreaBobHelper(x + 1, y, 90f - 90f);
			AreaBobHelper(x, y - 1, 90f + 180f);
			AreaBobHelper(x, y + 1, 90f - 0f);
		}

		public void Wave()
		{
			// When the fall direction has been modified, the wave delay follows FallRow, so a cell
			// with FallRow 3 starts after 0.21. Items already waving or locked by a longboard keep
			// their timer.
			if (haveModifiedFallDirection)
			{
				// Синхронизовать волну с движением в новом направлении падения
				for (int x = 0; x < Width; x++)
					for (int y = 0; y < Height; y++)
					{
						var cell = Cells[x, y];
						if (cell == null)
							continue;
						CheckMechanicFreezesContent(
							cell, out var isFrozenBy7FreezeBlock, out var isFrozenByChain); 
						if (cell.Item != null && !isFrozenByChain && !isFrozenBy7FreezeBlock
												&& cell.Item.waveTimer <= 0f && !cell.isLockedByLongboard)
							cell.Item.waveTimer = cell.FallRow * 0.07f;
					}
				return;
			}

			for (int x = 0; x < Width; x++)
				for (int y = 0; y < Height; y++)
				{
					var cell = Cells[x, y];
					if (cell == null)
						continue;
					CheckMechanicFreezesContent(cell, out var isFrozenBy7FreezeBlock, out var isFrozenByChain);
					// The delay grows with distance from the top-left corner. Cell (0,0) waits
					// sqrt(2)*0.11 ≈ 0.156, and cell (2,3) waits sqrt(9+16)*0.11 = 0.55. Frozen
					// items are left out.
					if (cell.Item != null && !isFrozenByChain && !isFrozenBy7FreezeBlock)
						cell.Item.waveTimer =
							Mathf.Sqrt(Mathf.Sqr((float)(x + 1)) + Mathf.Sqr((float)(y + 1))) * 0.11f;
				}
		}

		/// <summary>
		/// Marks every existing cell not in cells as squeezed, leaving only the listed cells
		/// playable. Cells already squeezed are not unsqueezed here. A selection on a newly
		/// squeezed cell is reset.
		/// </summary>
		public void SqueezePlayToCells(params IntVector2[] cells)
		{
			IsSqueezed = true;
			AllowDoubleTapInSqueeze = true;
			var cellList = new List<IntVector2>(cells);
			for (int x = 0; x < Width; x++)
			{
				for (int y = 0; y < Height; y++)
				{
					var point = new IntVector2(x, y);
					var cell = GetCell(point);
					if (cell != null && !cellList.Contains(point))
					{
						if (selectedCell == point)
							ResetSelectedCell();
						cell.isSqueezed = true;
					}
				}
			}
		}

		public void SqueezeAllCells()
		{
			IsSqueezed = true;
			AllowDoubleTapInSqueeze = true;
			for (int x = 0; x < Width; x++)
			{
				for (int y = 0; y < Height; y++)
				{
					var cell = Cells[x, y];
					if (cell != null)
					{
						if (selectedCell == new IntVector2(x, y))
							ResetSelectedCell();
						cell.isSqueezed = true;
					}
				}
			}
		}

		/// <summary>
		/// Clears the board flag and every cell flag. AllowDoubleTapInSqueeze keeps whatever value
		/// the squeeze methods set.
		/// </summary>
		public void UnsqueezePlay()
		{
			IsSqueezed = false;
			for (int x = 0; x < Width; x++)
			{
				for (int y = 0; y < Height; y++)
				{
					var cell = Cells[x, y];
					if (cell != null)
					{
						cell.isSqueezed = false;
					}
				}
			}
		}

		/// <summary>
		/// Timed items (turnLimit &gt; 0) play their explosion animation unless
		/// noTimeBombsAndBonuses is set. Other unblocked items are sent flying as DyingSpecial.
		/// Only flying items are counted in affectedCellsCount, which decides the return value.
		/// </summary>
		public bool TryStartSpecialLosingEffect(out int affectedCellsCount, bool noTimeBombsAndBonuses = false)
		{
			affectedCellsCount = 0;
			for (int x = 0; x < Width; x++)
			{
				for (int y = 0; y < Height; y++)
				{
					var cell = Cells[x, y];
					if (cell?.Item != null && !cell.isLockedByLongboard)
					{
						if (cell.Item.turnLimit > 0)
						{
							if (!noTimeBombsAndBonuses)
							{
								cell.state = CellState.Dying;
								cell.timer = 0f;
								AnimateItem(
									cell.Item,
									cell.Item.iceBomb ? "IceBombMarble" : "TimedMarble",
									"Explosion", BoardLayer.AnimatedItems
								);
							}
						}
						else if (cell.blocked == CellBlocker.None)
						{
							// With noTimeBombsAndBonuses set, only bonuses that are not flash
							// bombs fly off; plain marbles stay.
							if (!noTimeBombsAndBonuses || (cell.Item.kind != ItemKind.ItemFlashBombKind && cell.Item.IsBonus))
							{
								cell.state = CellState.DyingSpecial;
								UnAnimateItem(cell.Item);
								if (cell.Item.kind == ItemKind.ItemBlockerBombKind)
									blockerBombs.Remove(cell.Item);
								// Horizontal speed is random in -160..160 and vertical speed in
								// -400..-500. The spin direction then follows the sign of the
								// horizontal speed.
								cell.Item.velocity = new Lime.Vector2(
									Mathf.RandomFloat(-160f, 160f),
									Mathf.RandomFloat(-400f, -500f)
								);
								cell.Item.rotationSpeed =
									cell.Item.velocity.X < 0
										? Mathf.RandomFloat(
											-200f, -50f)
										: Mathf.RandomFloat(
											50f, 200f);
								affectedCellsCount++;
								// When the config includes remaining items in rewards, trash
								// removals are counted by level and marble kinds are tallied.
								if (Match3GlobalEnvironment.Instance.Config.IncludeRemainingItemsInRewards)
								{
									if (cell.IsTrash)
									{
										RemovedTrashCount++;
									}
									if (cell.IsTrashInnateLevelOne)
									{
										RemovedTrashInnateLevelOneCount++;
									}
									if (cell.IsTrashInnateLevelTwo)
									{
										RemovedTrashInnateLevelTwoCount++;
									}
									// Kind k maps to MatchedMarbles[k - 1] only for 1 <= k <=
									// Length. For example, kind 3 increments index 2, while kind
									// 0, negative kinds and larger kinds are skipped.
									if (0 < (int)cell.Item.kind && (int)cell.Item.kind - 1 < MatchedMarbles.Length)
									{
										MatchedMarbles[(int)cell.Item.kind - 1]++;
										CollectedResource?.Invoke(cell.Item, null, true, DamageReason.FromWinCascadeFirework(null));
									}
								}
								if (TryFindChip(cell.Coordinate, out _, out var chip))
									chip.IsDyingSpecial = true;

								// Bubbles are hit with IsBreakAllLevels, so every level breaks at
								// once.
								if (cell.Content.IsBubble())
								{
									var hit = new CellMechanic.CellContentHit(DamageReason.FromWinCascadeFirework(null)) { IsBreakAllLevels = true };
									cell.Content.TryHit(hit);
								}
							}
						}
					}
				}
			}
			return affectedCellsCount > 0;
		}

		/// <summary>
		/// Always pauses spawning for ComboHighlightTime. With forever set, it also clears every
		/// cell's spawner flag and the spawns list, so spawning does not resume when the timer
		/// ends.
		/// </summary>
		public void BlockSpawn(bool forever = false)
		{
			if (forever)
			{
				EnumerateCells().ToList().ForEach(c =>
				{
					c.spawner = false;
				});
				spawns.Clear();
			}
			blockSpawnTimer = ComboHighlightTime;
		}

		public bool HasMoves(bool withoutExclusions = false)
		{
			return AvailableMovesCount(withoutExclusions) > 0;
		}

		private int AvailableMovesCount(bool withoutExclusions = false)
		{
			// Without exclusions, every found move counts; otherwise moves are filtered by
			// AvailableMovesCountWithExclusions.
			return withoutExclusions ? FindAllMoves().Count : AvailableMovesCountWithExclusions(FindAllMoves());
		}

		/// <summary>
		/// Kinds not listed here are treated as preventing a shuffle.
		/// </summary>
		bool IsBonusPreventsShuffle(ItemKind kind)
		{
			var gameConfig = Match3GlobalEnvironment.Instance.Config;
			return kind switch
			{
				ItemKind.ItemFlashBombKind => gameConfig.IsBonusLightningPreventsShuffle,
				ItemKind.HorizontalBomb => gameConfig.IsBonusLinePreventsShuffle,
				ItemKind.VerticalBomb => gameConfig.IsBonusLinePreventsShuffle,
				ItemKind.AreaBomb => gameConfig.IsBonusBombPreventsShuffle,
				ItemKind.Kite => gameConfig.IsBonusKitePreventsShuffle,
				_ => true
			};
		}

		/// <summary>
		/// A move is skipped when it only fires a single bonus whose kind does not prevent a
		/// shuffle. For example, if line bombs do not prevent shuffles and the only move swaps a
		/// horizontal bomb with a marble, the count is 0 and HasMoves returns false. Moves of other
		/// priorities always count.
		/// </summary>
		private int AvailableMovesCountWithExclusions(IEnumerable<FoundMove> foundMoves)
		{
			var result = 0;
			foreach (var move in foundMoves)
			{
				switch ((SwapPriority)move.Priority)
				{
					case SwapPriority.DoubleBonusOrLightningFire:
						var isLeftTopBonus = TryGetCell(move.LeftTop, out var box) && box.Item?.IsBonusOrFlash == true;
						var isRightTopBonus = TryGetCell(move.RightBottom, out var box2) && box2.Item?.IsBonusOrFlash == true;
						// Skipped only when exactly one of the two cells is a bonus; a swap of two
						// bonuses always counts.
						if (isLeftTopBonus != isRightTopBonus
							&& !IsBonusPreventsShuffle((isLeftTopBonus ? box.Item.kind : box2.Item.kind)))
						{
							continue;
						}
						break;
					case SwapPriority.SingleBonusFire:
						// For a horizontal single-bonus swap, only the LeftTop cell is checked; a
						// vertical swap checks both cells.
						if (move.Type == MoveType.HorizontalSwap)
						{
							if (TryGetCell(move.LeftTop, out var box4))
							{
								if (box4.Item?.IsBonusOrFlash == true && !IsBonusPreventsShuffle(box4.Item.kind))
									continue;
							}
						}
						else
						{
							var isLeftBonus = TryGetCell(move.LeftTop, out var box3) && box3.Item?.IsBonusOrFlash == true;
							var isRightBonus = TryGetCell(move.RightBottom, out var box5) && box5.Item?.IsBonusOrFlash == true;
							if (isLeftBonus && !IsBonusPreventsShuffle(box3.Item.kind) || isRightBonus && !IsBonusPreventsShuffle(box5.Item.kind))
								continue;
						}

						break;
				}
				result++;
			}
			return result;
		}

		public List<FoundMove> FindAllMoves()
		{
			// A new MovesFinder runs on each call, so the list reflects the current board.
			var moveFinder = new MovesFinder(this);
			moveFinder.FindAllMoves();
			return moveFinder.FoundMoves;
		}

		public bool HasMatches()
		{
			bool hasMatches = false;
			// The callback sets the flag for any match found, so the result is true if at least
			// one match exists.
			matchProcessor.FindMatches((xy1, xy2) => hasMatches = true, false);
			return hasMatches;
		}

		public bool Shuffle(bool allowMatches = true)
		{
			return Match3.Game.Shuffle.Do(this, allowMatches, false);
		}

		public bool ShuffleTheBestWay()
		{
			return Match3.Game.Shuffle.Do(this, false, true);
		}

		public void ShowCornerstoneTargets()
		{
			// Old markers are removed first so repeated calls do not stack. While the game screen
			// animation holds the lock, the call only removes them.
			widgets.Nodes.RemoveAll(w => w.Id == "CornerstoneTarget");
			if (IsLockedByGameScreenAnimation)
				return;
			for (int x = 0; x < Width; x++)
			{
				for (int y = 0; y < Height; y++)
				{
					if (IsValidCell(x, y) && Cells[x, y].cornerstoneTarget)
					{
						var effect = CreateEffect("CornerstoneTarget", BoardLayer.CornerstoneTargets);
						effect.Position = CellCenter(x, y);
						// The marker is turned to the cell's fall direction, offset by -90
						// degrees.
						effect.Rotation = Cells[x, y].FallDirection.ToAngleDeg() - 90;
						effect.RunAnimation("Start");
					}
				}
			}
		}
	
		#region Firing of bonus effects
		/// <summary>
		/// Clones a named template into overlays or widgets and disposes it once its default
		/// animation stops.
		/// </summary>
		private Widget FireEffect(string name, Vector2 pos, string animation = "Start", bool useOverlays = true)
		{
			var effect = BoardAnimsFrame.FindNode(name).Clone<Widget>();
			effect.Position = pos; 
			if (useOverlays)
			{
				overlays.AddNode(effect);
			} else 
			{
				widgets.AddNode(effect);
			}
			effect.RunAnimation(animation);
			effect.DefaultAnimation.ScheduleAssuredStopped(effect.UnlinkAndDispose, true);
			return effect;
		}

		private Widget IceEffect(string name, Vector2 pos, bool show)
		{
			// If the clone is not a Widget, null is returned and nothing is added. The effect is
			// unlinked, not disposed, when its animation stops.
			var effect = BoardAnimsFrame.FindNode(name).Clone() as Widget;
			if (effect != null)
			{
				effect.Position = pos;
				overlays.AddNode(effect);
				effect.RunAnimation(show ? "Shown" : "None");
				effect.DefaultAnimation.ScheduleAssuredStopped(effect.Unlink, true);
			}
			return effect;
		}
		#endregion
		
		protected override void AnimateItem(Item item, string sourceWidgetName, string animation, BoardLayer layer = BoardLayer.AnimatedItems)
		{
			// Item animations are suppressed while the board is filling.
			if (filling)
				return;
			base.AnimateItem(item, sourceWidgetName, animation, layer);
		}

		/// <summary>
		/// Only unmodified items of non-negative kinds, Reserved or Cornerstone can have their
		/// animation overridden.
		/// </summary>
		bool CanOverrideAnimation(Item item)
		{
			return item.modifier == ModType.None && (item.kind >= 0 || item.kind == ItemKind.Reserved ||
			                                          item.kind == ItemKind.ItemCornerstoneKind);
		}

		private bool IsItemAnimateFalling(Item item)
		{
			// An item counts as falling if its widget, its drop capsule or its chip animator is
			// playing a fall.
			return (item.widget != null && item.widget.CurrentAnimation == "Fall")
				|| (item.DropCapsule != null && item.DropCapsule.CurrentAnimation == "Fall")
				|| (Chips.TryGetValue(item.cell.Coordinate, out var chip) && chip.Animator.IsFalling);
		}

		/// <summary>
		/// The chain overlay is shown only for chained cells; level 2 plays Level2 and any other
		/// level plays Level1.
		/// </summary>
		private void InitBlockerBomb(Cell cell, int level)
		{
			InitBlockerBomb(cell.Item);
			var chain = cell.Item.widget["Chain"];
			if (cell.IsChained)
			{
				chain.Visible = true;
				chain.RunAnimation(level == 2 ? "Level2" : "Level1");
				return;
			}
			chain.Visible = false;
		}

		/// <summary>
		/// Registers the bomb in blockerBombs; RemoveBlockerBomb disposes the widget and
		/// unregisters it.
		/// </summary>
		private void InitBlockerBomb(Item blocker)
		{
			blocker.widget = CreateEffect("BlockerBomb", BoardLayer.AnimatedItems);
			blocker.widget.RunAnimation("Def");
			Colorize(blocker.widget, blocker.blockerBombBasisItemKind, 1f);
			blockerBombs.Add(blocker);
		}

		private void RemoveBlockerBomb(Item blocker)
		{
			if (blocker.widget != null)
			{
				blocker.widget.UnlinkAndDispose();
				blocker.widget = null;
			}
			blockerBombs.Remove(blocker);
		}
		
		/// <summary>
		/// Returns FoundMove.Invalid when no combo exists; otherwise returns the combo with the
		/// largest priority key.
		/// </summary>
		public FoundMove FindHighestPriorityCombo()
		{
			if (!TryFindCombos(out var combos))
				return FoundMove.Invalid;
			var priority = combos.Keys.Max();
			return combos[priority];
		}

		/// <summary>
		/// Возвращает все комбинации бонусов
		/// </summary>
		public bool TryFindCombos(out Dictionary<int, FoundMove> combos)
		{
			// Only idle, unsqueezed bonuses with no pending damage and no auto-destroy pending can
			// take part in a combo.
			bool IsBonus(Cell cell)
			{
				return cell?.Item != null && cell.Item.IsBonusOrFlash && !cell.Item.autoDestroyBonus && !cell.DamagePending
										   && cell.state == CellState.Idle && !cell.isSqueezed;
			}
			var possibleMoves = new Dictionary<int, FoundMove>();
			// Pairs each cell with its right or lower neighbour. Neighbours beyond the board edge
			// are null, and IsBonus rejects them.
			void Check(IntVector2 xy, bool horizontal)
			{
				var cell = GetCell(xy);
				var rightCell = xy.X + 1 < Width ? GetCell(xy + IntVector2.Right) : null;
				var bottomCell = xy.Y + 1 < Height ? GetCell(xy + IntVector2.Down) : null;
				var nextCell = horizontal ? rightCell : bottomCell;
				if (IsBonus(cell) && IsBonus(nextCell) && CanSwap(xy, horizontal ? IntVector2.Right : IntVector2.Down))
				{
					var priority = GetComboPriority(cell, nextCell);
					// Учитывать по одной комбинации, t.е. вертикаль + диско и горизонталь + диско - это только 1 комбинация 
					if (!possibleMoves.ContainsKey(priority))
						possibleMoves[priority] = new FoundMove(xy, horizontal ? MoveType.HorizontalSwap : MoveType.VerticalSwap, 0);
				}
			}
			// Columns are scanned left to right, top to bottom within each, so the first pair
			// found for a priority is the one kept.
			for (int x = 0; x < Width; x++)
			{
				for (int y = 0; y < Height; y++)
				{
					var xy = new IntVector2(x, y);
					Check(xy, true);
					Check(xy, false);
				}
			}
			if (possibleMoves.Count > 0)
			{
				combos = possibleMoves;
				return true;
			}
			combos = null;
			return false;
		}
		
		/// <summary>
		/// Counts open marbles by colour, skipping colours already being cleared by a running color
		/// damager. Ties go to the colour that reached the maximum first, and an empty board gives
		/// ItemKind.None.
		/// </summary>
		private ItemKind GetMajorMarbleKindFromBoardForLightning()
		{
			var colorCount = new Dictionary<ItemKind, int>();
			var colorWithMaxCount = ItemKind.None;
			var maxCount = 0;
			foreach (var cell in EnumerateOpenedMarblesFromBoard())
			{
				var colorKind = cell.Item.kind;
				if (runningColorDamagers.Contains(colorKind))
					continue;
				var count = colorCount.GetValueOrDefault(colorKind) + 1;
				colorCount[colorKind] = count;
				if (maxCount < count)
				{
					maxCount = count;
					colorWithMaxCount = colorKind;
				}
			}
			return colorWithMaxCount;
		}

		/// <summary>
		/// Avoiding goal-hitting colours takes precedence over preferring them; null passes no
		/// preference.
		/// </summary>
		private ItemKind GetRandomMarbleKindForLightning()
		{
			var settings = Match3GlobalEnvironment.Instance.BonusConfig.DiscoBallSettings;
			bool? hitGoalPreferred = null;
			if (settings.ColorizeAvoidHitGoal)
				hitGoalPreferred = false;
			else if (settings.ColorizePreferHitGoal)
				hitGoalPreferred = true;

			return GetRandomMarbleKindFromBoard(hitGoalPreferred);
		}

		private IEnumerable<Cell> EnumerateOpenedMarblesFromBoard()
		{
			// Excludes longboard-locked and galantine cells, and keeps only marbles.
			return EnumerateCells().Where(c => !c.isLockedByLongboard && !c.IsGalantine && c.Item?.IsMarble == true);
		}
		
		/// <summary>
		/// Генерирует элемент из процентов
		/// </summary>
		private ItemKind RandomMarbleKind(ItemKind ignoreMarbleKind = ItemKind.None)
		{
			// Test mode draws uniformly from allowedItems, or returns ItemRandom2 when that list
			// is empty.
			if (isTestMode)
				return allowedItems.Count == 0 ? ItemKind.ItemRandom2 : Toolbox.Random(allowedItems);
			
			var result = ItemKind.ItemRandom2;
			// The reweighted list is built lazily on first use, after intensity is marked invalid
			// so ReweightAllowedItems recomputes it.
			if (allowedItemsReweightedByHelper == null)
			{
				IsHelperIntensityInvalidated = true;
				ReweightAllowedItems();
			}

			if (allowedItemsReweightedByHelper.Count > 0)
			{
				// Up to 8 draws try to avoid ignoreMarbleKind. A negative ignoreMarbleKind accepts
				// the first draw, and after 8 misses the last draw is returned even if it equals
				// the ignored kind.
				for (var retries = 8;retries > 0;retries--)
				{
					result = Toolbox.Random(allowedItemsReweightedByHelper);
					if (ignoreMarbleKind < 0 || ignoreMarbleKind != result)
						break;
				}
			}

			return result;
		}
	}
}
