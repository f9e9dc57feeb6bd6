/*
 * Spawns bonus items on the board, rates a candidate swap for hints by trying it and sorting the
 * resulting matches into bonus kinds, and applies area damage to the blockers and content of
 * single cells. SpawnBonus replaces a cell's item. When merging widgets are given, it also starts
 * ResetSpawningBonusTask, which later frees the bonus-spawn reservation in cellRaceResolver and
 * clears the item's spawningBonus flag. CheckMatchForTip swaps two items, collects matches, picks
 * bonus candidates, swaps back and maps what it found to a SwapPriority. BreakNearby decides which
 * parts of a cell take a hit and uses AnimateBlockedDestroy for the hits and effects on blockers,
 * plus HitWaffle for waffle growth. RemoveWaffle and RemoveWaffleTask clear a waffle once all its
 * cells are filled. The methods share board state: sound flags, removal counters, score,
 * reservations and the tasks and softTasks lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lime;
using Yuzu;
using System.Collections;
using Match3.Game.AdaptiveHints;
using Match3.Game.Mechanics;
using Match3.Game.Common;
using Match3.Game.Extensions;
using CellMechanic = Match3.Game.Mechanics.CellMechanic;

namespace Match3.Game
{
	public partial class PlayBoard : Board, IPlayBoard, IMatch3BoardMonitorContext, Cyvinix.Core1.Common.Utils.IContextSeeker, IPlagueResolver, IMovingHardTrashResolver, ICellRaceResolver, ILinkedBrickResolver, ISyncLinkedBrickResolver, ISpawnerResolver, IColorDamagerResolver, IGoalsResolver, Match3.Game.Common.Components.IMatch3EventReactionStrategy.IEnvironment
	{
		#region Spawn bonuses

		/// <summary>
		/// Builds a new item of the given kind at the old item's position and keeps its bonus
		/// widget hidden for BonusCreationDelay. It then puts the new item into the cell, sets the
		/// cell Idle and returns that cell.
		/// </summary>
		Cell SpawnBonus(IntVector2 xy, ItemKind kind, List<Widget> mergingWidgets)
		{
			var cell = Cells[xy.X, xy.Y];
			var item = new Item()
			{
				kind = kind,
				Position = cell.Item.Position,
				dontShowBonusWidgetTimeout = BonusCreationDelay,
			};
			// The match reservation is always released. With merging widgets, the cell is reserved
			// again under the bonus-spawn tag, and only ResetSpawningBonusTask frees that
			// reservation.
			cellRaceResolver.Free(xy, reserveByMatchTag);
			if (mergingWidgets != null) {
				item.spawningBonus = true;
				cellRaceResolver.TryReserve(xy, reserveByBonusSpawnTag);
				softTasks.Add(ResetSpawningBonusTask(item, mergingWidgets));
			}
			UnAnimateItemSoft(cell.Item);
			cell.Item = item;
			cell.state = CellState.Idle;
			// The bonus cell and the dying cells linked to it stay locked from falling for
			// BonusCreationTime, so items above do not drop onto the new bonus.
			cell.LockFromFalling(BonusCreationTime);
			OnBonusSpawned?.Invoke(item);
			// Prevent falling nearest cells to not hit the spawned bonus for some time.
			LockFromFallingAround(xy, BonusCreationTime, new HashSet<IntVector2> { xy });
			return cell;

			// Flood fill over the four prime directions through connected Dying cells. except.Add
			// returns false for a position already in the set, so the origin and visited cells are
			// skipped and the recursion ends. For example, a column of three dying cells under xy
			// gets all three locked.
			void LockFromFallingAround(IntVector2 position, float time, ISet<IntVector2> except)
			{
				foreach (var dir in Toolbox.PrimeDirections) {
					var pos = position + dir;
					if (TryGetCell(pos, out var cell) && cell.state == CellState.Dying && except.Add(pos)) {
						cell.LockFromFalling(time);
						LockFromFallingAround(pos, time, except);
					}
				}
			}
		}

		/// <summary>
		/// A merging widget is done once it has left the board or its animation has stopped.
		/// </summary>
		static bool IsSpawningAnimationFinished(Widget widget) => widget.Parent == null || !widget.DefaultAnimation.IsRunning;

		/// <summary>
		/// Coroutine that runs once per frame. The timer starts at 2/60 of a second and grows by
		/// the frame delta after each resume. The reservation is freed once the timer passes
		/// BonusCreationTime, and spawningBonus is cleared once every merging widget has finished.
		/// Past 2 seconds both steps are forced, so the task ends on the first frame after that.
		/// </summary>
		IEnumerator<object> ResetSpawningBonusTask(Item item, List<Widget> dependency)
		{
			var isCellUnlocked = false;
			var isLayerRestored = false;
			double timer = 2.0 / 60;
			while (true) {
				// The isCellUnlocked guard keeps Free from being called on every frame while the
				// task still waits for the widgets.
				if (timer > 2 || (!isCellUnlocked && timer > BonusCreationTime)) {
					cellRaceResolver.Free(item.cell.Coordinate, reserveByBonusSpawnTag);
					isCellUnlocked = true;
				}
				// TrueForAll on an empty widget list is true, so in that case the flag clears on
				// the first pass.
				if (timer > 2 || (!isLayerRestored && dependency.TrueForAll(IsSpawningAnimationFinished))) {
					item.spawningBonus = false;
					isLayerRestored = true;
				}
				if (isCellUnlocked && isLayerRestored) {
					break;
				}
				yield return null;
				timer += Task.Current.Delta;
			}
		}

		/// <summary>
		/// Rates swapping the cell at leftTop with its right neighbour (horizontal) or lower
		/// neighbour. A missing, blocked, longboard-locked, tornado-blocked or frozen cell, or a
		/// wall between the two, gives SwapPriority.None. The optional matchedItems,
		/// bonusSpawnResult and madeMatches arguments are filled as outputs.
		/// </summary>
		public MatchTipRec CheckMatchForTip(IntVector2 leftTop, bool horizontal, HashSet<Item> matchedItems = null, BonusSpawnResult bonusSpawnResult = null, Dictionary<PlayBoard.MatchRec, List<Item>> madeMatches = null) {
			var cell = GetCell(leftTop);
			var secondCell = GetCell(leftTop + (horizontal ? IntVector2.Right : IntVector2.Down));
			if (cell == null || secondCell == null ||
				cell.blocked != CellBlocker.None ||
				secondCell.blocked != CellBlocker.None ||
				cell.isLockedByLongboard ||
				secondCell.isLockedByLongboard || 
				cell.blockedByTornado != 0 ||
				secondCell.blockedByTornado != 0 ||
				cell.IsItemFrozen || secondCell.IsItemFrozen) {
				return new MatchTipRec(SwapPriority.None, null);
			}
			if ((horizontal && IsWallInDirection(leftTop, Direction.Right)) ||
				(!horizontal && IsWallInDirection(leftTop, Direction.Down))) {
				return new MatchTipRec(SwapPriority.None, null);
			}
			if (cell.Item != null && secondCell.Item != null) {
				// A flash bomb paired with any item whose kind value is non-negative, or two bonus
				// or flash items, gets the top combo priority without any match search.
				if ((cell.Item.kind == ItemKind.ItemFlashBombKind && (int)secondCell.Item.kind >= 0) ||
					(secondCell.Item.kind == ItemKind.ItemFlashBombKind && (int)cell.Item.kind >= 0) ||
					(cell.Item.IsBonusOrFlash && secondCell.Item.IsBonusOrFlash)) {
					if (matchedItems != null) {
						matchedItems.Add(cell.Item);
						matchedItems.Add(secondCell.Item);
					}
					return new MatchTipRec(SwapPriority.DoubleBonusOrLightningFire, null);
				}
			}
			List<MatchRec> matches = null;
			// The items are swapped so the match search sees the board after the move. The only
			// way on from here passes the second SwapItems call below, so the board is restored
			// before any later return.
			SwapItems(cell, secondCell);
			matchProcessor.FindMatchesForTip(leftTop, horizontal, (lt, rb) => {
				if (matches == null) {
					matches = new List<MatchRec>();
				}
				matches.Add(new MatchRec(lt, rb, GetColorSafe(lt)));
			});
			MatchRec bonusFireMatch = null;
			MatchRec kiteBonusMatch = null;
			MatchRec lineBonusMatch = null;
			MatchRec goalMatch = null;
			MatchRec lightningBonusMatch = null;
			Tuple<MatchRec, MatchRec> areaBombMatch = null;
			// The item lists are built only when a caller asked for matchedItems or madeMatches.
			// Otherwise the ?[ ] lookups below return null item lists.
			var matchesWithItems = matchedItems == null && madeMatches == null ? null : new Dictionary<MatchRec, List<Item>>();
			if (matches != null) {
				// Make a map.
				var map = new List<MatchRec>[Width, Height];
				foreach (var mr in matches) {
					for (int x = mr.lt.X; x <= mr.rb.X; x++) {
						for (int y = mr.lt.Y; y <= mr.rb.Y; y++) {
							if (map[x, y] == null) {
								map[x, y] = new List<MatchRec>();
							}
							map[x, y].Add(mr);
						}
					}
				}
				// Any match of length 5 or more becomes the lightning candidate. If there are
				// several, the last one wins. It is taken off the map so its cells do not count as
				// crossings.
				foreach (var mr in matches) {
					if (mr.Length >= 5) {
						lightningBonusMatch = mr;
						RemoveMatchRecFromMap(mr, map);
					}
				}
				// A cell is a crossing when at least two non-square matches shorter than 5 cover
				// it. The count stops at 2. For example, a horizontal 3-match and a vertical
				// 3-match sharing one cell give that cell two entries. The first two entries of
				// the cell's list then become the area-bomb pair, unless either one is flagged
				// usedInBonusSpawn.
				for (int x = 0; x < Width; x++) {
					for (int y = 0; y < Height; y++) {
						var stackedMatches = map[x, y];
						if (stackedMatches == null) {
							continue;
						}
						var cnt = 0;
						for (int i = 0; i < stackedMatches.Count && cnt < 2; i++) {
							if (stackedMatches[i].Type != MatchType.Square && stackedMatches[i].Length < 5) {
								cnt++;
							}
						}
						if (cnt >= 2 && !Cells[x, y].IsItemFrozen) {
							var cross = stackedMatches[0];
							var otherCross = stackedMatches[1];
							cross.crossSpawn = true;
							otherCross.crossSpawn = true;
							if (!cross.usedInBonusSpawn && !otherCross.usedInBonusSpawn) {
								areaBombMatch = new Tuple<MatchRec, MatchRec>(cross, otherCross);
								RemoveMatchRecFromMap(cross, map);
								RemoveMatchRecFromMap(otherCross, map);
							}
						}
					}
				}
				// Only non-square matches of exactly length 4 that are not used by a bonus become
				// the line candidate. The last one wins.
				foreach (var mr in matches) {
					if (mr.Length == 4 && mr.Type != MatchType.Square && !mr.usedInBonusSpawn) {
						lineBonusMatch = mr;
						RemoveMatchRecFromMap(mr, map);
					}
				}
				// Square matches become the kite candidate. A matched cell whose item has a bonus
				// modifier marks its match as bonusFireMatch. Each matched item is recorded per
				// match and in matchedItems.
				foreach (var mr in matches) {
					if (mr.Type == MatchType.Square && !mr.usedInBonusSpawn) {
						kiteBonusMatch = mr;
					}
					foreach (var p in mr.Cells) {
						var c = GetCell(p);
						if (c.Item.modifier.IsBonus()) {
							bonusFireMatch = mr;
						}
						if (matchesWithItems != null) {
							matchesWithItems.AppendValueCollectionOrCreate(mr, c.Item);
							matchedItems?.Add(c.Item);
						}
					}
				}
			}
			// Second swap, which restores the original item positions before the result is judged.
			SwapItems(cell, secondCell);
			// After the swap-back, a bonus in the first cell takes precedence over one in the
			// second.
			Cell swappedBonusCell = null;
			if (cell.Item != null && cell.Item.IsBonus) {
				swappedBonusCell = cell;
			} else if (secondCell.Item != null && secondCell.Item.IsBonus) {
				swappedBonusCell = secondCell;
			}
			if (swappedBonusCell != null && matchedItems != null) {
				matchedItems.Add(swappedBonusCell.Item);
			}
			// Without any match, a swap that involves a bonus still rates SingleBonusFire, and
			// anything else rates None.
			if (matches == null) {
				return new MatchTipRec(swappedBonusCell == null ? SwapPriority.None : SwapPriority.SingleBonusFire, null);
			}
			// The caller's dictionary is cleared and refilled with this call's matches.
			// matchesWithItems is non-null here because madeMatches is non-null.
			if (madeMatches != null) {
				madeMatches.Clear();
				foreach (var match in matchesWithItems) {
					madeMatches.Add(match.Key, match.Value);
				}
			}
			if (bonusSpawnResult != null) {
				bonusSpawnResult.IsAreaBombSpawned = areaBombMatch != null;
				bonusSpawnResult.IsLightningSpawned = lightningBonusMatch != null;
				bonusSpawnResult.IsLineSpawned = lineBonusMatch != null;
				bonusSpawnResult.IsKiteSpawned = kiteBonusMatch != null;
			}
			// IsGoalNotAchieved may be null, which counts as no open goal. The checks first test
			// bonus kinds tied to an unachieved goal, in the order lightning, bomb, line, kite.
			// They then test the same kinds without a goal, then bonus fire, then a swapped bonus,
			// then a regular match. For example, a swap making both a 5-match and a 4-match, with
			// only the BonusLine goal open, returns GoalBonusSpawn with the 4-match's items.
			var isAnyBonus = IsGoalNotAchieved != null && IsGoalNotAchieved(GoalType.AnyBonus);
			if (lightningBonusMatch != null && (isAnyBonus || (IsGoalNotAchieved != null && IsGoalNotAchieved(GoalType.BonusLightning)))) {
				return new MatchTipRec(SwapPriority.GoalBonusSpawn, matchesWithItems?[lightningBonusMatch]);
			}
			if (areaBombMatch != null && (isAnyBonus || (IsGoalNotAchieved != null && IsGoalNotAchieved(GoalType.BonusBomb)))) {
				if (matchesWithItems == null) {
					return new MatchTipRec(SwapPriority.GoalBonusSpawn, null);
				}
				// For an area bomb, the items of both crossing matches are joined in order, first
				// match then second.
				return new MatchTipRec(SwapPriority.GoalBonusSpawn, matchesWithItems[areaBombMatch.Item1].Concat(matchesWithItems[areaBombMatch.Item2]).ToList());
			}
			if (lineBonusMatch != null && (isAnyBonus || (IsGoalNotAchieved != null && IsGoalNotAchieved(GoalType.BonusLine)))) {
				return new MatchTipRec(SwapPriority.GoalBonusSpawn, matchesWithItems?[lineBonusMatch]);
			}
			if (kiteBonusMatch != null && (isAnyBonus || (IsGoalNotAchieved != null && IsGoalNotAchieved(GoalType.BonusKite)))) {
				return new MatchTipRec(SwapPriority.GoalBonusSpawn, matchesWithItems?[kiteBonusMatch]);
			}
			if (lightningBonusMatch != null) {
				return new MatchTipRec(SwapPriority.LightningSpawn, matchesWithItems?[lightningBonusMatch]);
			}
			if (areaBombMatch != null) {
				if (matchesWithItems == null) {
					return new MatchTipRec(SwapPriority.BombSpawn, null);
				}
				return new MatchTipRec(SwapPriority.BombSpawn, matchesWithItems[areaBombMatch.Item1].Concat(matchesWithItems[areaBombMatch.Item2]).ToList());
			}
			if (lineBonusMatch != null) {
				return new MatchTipRec(SwapPriority.LineSpawn, matchesWithItems?[lineBonusMatch]);
			}
			if (kiteBonusMatch != null) {
				return new MatchTipRec(SwapPriority.KiteSpawn, matchesWithItems?[kiteBonusMatch]);
			}
			if (goalMatch != null) {
				return new MatchTipRec(SwapPriority.GoalAchieving, matchesWithItems?[goalMatch]);
			} else if (bonusFireMatch != null) {
				return new MatchTipRec(SwapPriority.SingleBonusFire, matchesWithItems?[bonusFireMatch]);
			} else if (swappedBonusCell != null) {
				return new MatchTipRec(SwapPriority.SingleBonusFire, null);
			} else {
				// A regular swap reports the items of the first match found.
				return new MatchTipRec(SwapPriority.Regular, matchesWithItems?[matches[0]]);
			}
		}

		#endregion

		#region Clear blockers

		/// <summary>
		/// Applies the hit, or the effects of the hit, for the content of one cell. Obstacles and
		/// surprise boxes return early only when a blocker is found, the hit succeeds and the
		/// blocker's Level is 0. Otherwise control falls through to the checks below.
		/// </summary>
		private void AnimateBlockedDestroy(int x, int y, CellMechanic.CellContentHit blockerHit)
		{
			var cell = Cells[x, y];
			var isBlockerFound = TryFindBlocker(cell.Coordinate, out var _, out var blocker);
			if (isBlockerFound) {
				if ((MechanicFactory.IsObstacle(cell.Content) || MechanicFactory.IsSurpriseBox(cell.Content)) && cell.Content.TryHit(blockerHit) && blocker.Level == 0) {
					playWallBreakSound = true;
					return;
				}
			}
			// These mechanics take the hit directly and get no extra effects here.
			if (MechanicFactory.IsCrawlerArea(cell.Content) || MechanicFactory.IsPadPack(cell.Content) ||
				MechanicFactory.IsWalker(cell.Content) || MechanicFactory.IsInfinityMarbleDamager(cell.Content) || MechanicFactory.IsInfinitySlices(cell.Content)
				|| MechanicFactory.IsLinkedBrick(cell.Content) || MechanicFactory.IsSyncLinkedBrick(cell.Content) || MechanicFactory.IsMarbleDamager(cell.Content)) {
				cell.Content.TryHit(blockerHit);
				return;
			}
			if (MechanicFactory.IsCoverFold(cell.Content)) {
				TryHitCoverFold(cell, blocker, blockerHit);
				return;
			}
			// Plague takes the hit. If no shake is running, a shake force is built as the sum of
			// the direction vectors toward plague neighbours, with diagonals weighted 0.7. For
			// example, plague to the right and down-right gives right plus 0.7 times down-right.
			// Without plague neighbours the force stays zero and no shake starts.
			if (cell.IsPlague) {
				cell.Content.TryHit(blockerHit);
				if (cell.ShakeEffectTime <= 0) {
					var forceVec = Vector2.Zero;
					foreach (var dir in DirectionHelpers.AllDirections) {
						var testPos = cell.Coordinate + dir.ToIntVector();
						var testCell = GetCellSafe(testPos);
						if (testCell != null && testCell.IsPlague) {
							forceVec += dir.ToVector();
						}
					}
					foreach (var dir in DirectionHelpers.AllDiagonals) {
						var testPos = cell.Coordinate + dir.ToIntVector();
						var testCell = GetCellSafe(testPos);
						if (testCell != null && testCell.IsPlague) {
							forceVec += dir.ToVector() * 0.7f;
						}
					}
					if (forceVec != Vector2.Zero) {
						cell.ShakeEffectTime = LogicBoard.ShakeEffectTime;
						cell.ShakeEffectForce = forceVec;
					}
				}
			} else if (cell.IsGalantine || cell.IsGalantineEgg) {
				// A bubble underlay in a galantine cell is hit together with it.
				if (Underlays.TryGetValue(cell.Coordinate, out var mechanics)) {
					mechanics.Find(MechanicFactory.IsBubble)?.Parts[IntVector2.Zero].TryHit(blockerHit);
				}
				Widget dyingGalantine = null;
				// The current hit points minus one selects the set of blow animations, and one of
				// them is picked at random.
				var actualHitPoints = cell.GetGalantineHitPoints(false)  - 1;
				var dyingGalantineAnimations = galantineBlowsPath[actualHitPoints];
				if (dyingGalantineAnimations.Length != 0) {
					var i = Lime.Mathf.RandomInt(0, dyingGalantineAnimations.Length - 1);
					dyingGalantine = FireEffect(dyingGalantineAnimations[i], CellCenter(x, y), "Start", false);
				}
				if (dyingGalantine != null) {
					dyingGalantine.Layer = BoardLayerResolver.Resolve(BoardLayer.DyingGalantine);
					var dyingItemSize = dyingGalantine.Size * dyingGalantine.Scale;
					// The effect is scaled so that its size matches one cell.
					dyingGalantine.Scale *= LogicBoard.CellSize / dyingItemSize;
					// When the frame rate may be low, one particle emitter is removed to lighten
					// the effect.
					if (IsFPSMayBeLow()) {
						var secondEmitter = dyingGalantine.TryFind<Node>("ParticleEmitter10");
						secondEmitter?.UnlinkAndDispose();
					}
					// Slime is shown when the hit breaks all levels or when the galantine or egg
					// is at its last level.
					var showSlime = blockerHit.IsBreakAllLevels || cell.blocked == CellBlocker.Galantine1 || cell.blocked == CellBlocker.Galantine1Egg;
					dyingGalantine["Level"].RunAnimation(cell.GetGalantineHitPoints(false).ToString());
					playGalantineSound = true;
					var slime = dyingGalantine["SlimeFrame"];
					slime.Visible = showSlime;
					// Show blown galantine, but get rid of the corners touching other pieces
					if (showSlime) {
						// Marks, by the integer value of each direction, which straight neighbours
						// are galantine or egg cells.
						var touchingDirection = new[] { false, false, false, false, false, };
						foreach (var dir in DirectionHelpers.AllDirections) {
							var testPos = cell.Coordinate + dir.ToIntVector();
							var testingCell = GetCellSafe(testPos);
							if (testingCell == null) {
								continue;
							}
							if (testingCell.IsGalantine || testingCell.IsGalantineEgg) {
								touchingDirection[(int)dir] = true;
							}
						}
						// Each slime corner looks at its two adjacent straight directions. If both
						// touch a galantine, the corner is hidden with "Off". If only one touches,
						// it plays "No" plus that direction, and if neither touches, it plays
						// "Full".
						foreach (var dia in DirectionHelpers.AllDiagonals) {
							var slimeDiagonal = slime[dia.ToString()];
							var cwDir = dia.Rotate45CCW();
							var ccwDir = dia.Rotate45CW();
							bool isCwTouching = touchingDirection[(int)cwDir];
							bool isCcwTouching = touchingDirection[(int)ccwDir];
							if (isCwTouching && isCcwTouching) {
								slimeDiagonal.RunAnimation("Off");
							} else if (isCwTouching && !isCcwTouching) {
								slimeDiagonal.RunAnimation("No" + cwDir);
							} else if (!isCwTouching && isCcwTouching) {
								slimeDiagonal.RunAnimation("No" + ccwDir);
							} else {
								slimeDiagonal.RunAnimation("Full");
							}
						}
					}
				}
				cell.LockFromFalling(0.25f);
				// Shake near neighbours
				if (cell.ShakeEffectTime <= 0) {
					var forceVec = Vector2.Zero;
					foreach (var dir in DirectionHelpers.AllDirections) {
						var testPos = cell.Coordinate + dir.ToIntVector();
						var testCell = GetCellSafe(testPos);
						if (testCell == null) {
							continue;
						}
						if (testCell.IsGalantine || testCell.IsGalantineEgg) {
							forceVec += dir.ToVector();
						}
					}
					foreach (var dir in DirectionHelpers.AllDiagonals) {
						var testPos = cell.Coordinate + dir.ToIntVector();
						var testCell = GetCellSafe(testPos);
						if (testCell == null) {
							continue;
						}
						if (testCell.IsGalantine || testCell.IsGalantineEgg) {
							forceVec += dir.ToVector() * 0.7f;
						}
					}
					if (forceVec != Vector2.Zero) {
						cell.ShakeEffectTime = LogicBoard.ShakeEffectTime;
						cell.ShakeEffectForce = forceVec;
					}
				}
			} else if (cell.IsIce) {
				playWallBreakSound = true;
				cell.LockFromFalling(0.25f);
			}
		}

		/// <summary>
		/// Applies one hit of damageReason to the cell at x, y. The call does nothing off the board
		/// or when the cell already holds this damage reason, so repeated calls with the same
		/// reason hit once. The flags turn on hits to galantine, match-around content and trash.
		/// </summary>
		private void BreakNearby(int x, int y, DamageReason damageReason, bool hitMatchAround, bool hitGalantine, bool hitTrash)
		{
			if (!IsValidCell(x, y)) {
				return;
			}
			var cell = Cells[x, y];
			if (cell.ContainsDamage(damageReason)) {
				return;
			}
			var blockerHit = new CellMechanic.CellContentHit(damageReason);
			bool somethingWasDestroyed = false;
			// Read before any hit, so a galantine cleared during this call still blocks the trash
			// hits below.
			var isGalantine = cell.IsGalantine;
			// Desert is handled only in the else branch, so its enum value does not compare above
			// None.
			if (cell.blocked > CellBlocker.None) {
				if (cell.IsObstacle || cell.IsSurpriseBox || (hitGalantine && (cell.IsGalantine || cell.IsGalantineEgg)))
				{
					// The content kind is captured before the hit. The cell only counts as cleared
					// if its content became an empty mechanic afterwards.
					var isObstacle = MechanicFactory.IsObstacle(cell.Content);
					var isSurpriseBox = MechanicFactory.IsSurpriseBox(cell.Content);
					AnimateBlockedDestroy(x, y, blockerHit);
					cell.TryAddDamage(damageReason);
					var isEmptyContent = MechanicFactory.IsEmptyCellMechanic(cell.Content);
					isObstacle &= isEmptyContent;
					isSurpriseBox &= isEmptyContent;
					// A last-level galantine, an egg, or an emptied obstacle or box clears the
					// blocker and scores the destroy value. An egg adds a 0.5 second lock, plus
					// berry score and a RemovedEggs count when EggCollected has a handler. Other
					// hits lower the galantine one level and score the hit value.
					if (cell.blocked == CellBlocker.Galantine1 || cell.blocked == CellBlocker.Galantine1Egg || isObstacle || isSurpriseBox)
					{
						if (cell.blocked == CellBlocker.Galantine1Egg)
						{
							cell.LockFromFalling(0.5f);
							if (EggCollected != null)
							{
								playRaspberrySound = true;
								AddScore(x, y, Match3GlobalEnvironment.Instance.Config.BerryScore, 0, ItemKind.None, CellScoreType.Cell);
								RemovedEggs++;
								EggCollected(CellCenter(x, y));
							}
						}
						else if (isSurpriseBox)
						{
							cell.LockFromFalling(0.65f);
						}
						cell.blocked = CellBlocker.None;
						cell.originallyBlocked = CellBlocker.None;
						AddScore(x, y, Match3GlobalEnvironment.Instance.Config.DestroyWallScore, 0, ItemKind.None, CellScoreType.Cell);
					}
					else
					{
						if (cell.IsGalantine || cell.IsGalantineEgg)
						{
							cell.blocked = Cell.DecreaseGalantine(cell.blocked);
						}
						AddScore(x, y, Match3GlobalEnvironment.Instance.Config.HitWallScore, 0, ItemKind.None, CellScoreType.Cell);
					}
					somethingWasDestroyed = true;
				}
				if (MechanicFactory.IsCrawlerArea(cell.Content) || MechanicFactory.IsPadPack(cell.Content) ||
					MechanicFactory.IsWalker(cell.Content) || MechanicFactory.IsCoverFold(cell.Content) ||
					MechanicFactory.IsInfinityMarbleDamager(cell.Content) || MechanicFactory.IsInfinitySlices(cell.Content) 
					|| MechanicFactory.IsLinkedBrick(cell.Content) || MechanicFactory.IsSyncLinkedBrick(cell.Content) || MechanicFactory.IsMarbleDamager(cell.Content)) {
					AnimateBlockedDestroy(x, y, blockerHit);
					cell.TryAddDamage(damageReason);
					somethingWasDestroyed = true;
				}
				// Plague ignores damage that comes from a kite.
				if (MechanicFactory.IsPlague(cell.Content) && !DamageReason.IsFromKite(damageReason)) {
					AnimateBlockedDestroy(x, y, blockerHit);
					cell.TryAddDamage(damageReason);
					somethingWasDestroyed = true;
				}
				if (hitMatchAround) {
					// The && binds tighter than ||, so the shovel and cheat exclusions apply only
					// to ColorQuadSlices. MatchAround and HoodedQuadSlices cells take the hit for
					// any reason. On success, MatchAround is removed from the monitor's missing
					// bonus times.
					if (cell.IsMatchAround || cell.IsHoodedQuadSlices || cell.IsColorQuadSlices && !DamageReason.IsFromShovel(damageReason) && !DamageReason.IsFromCheat(damageReason)) {
						if (cell.Content.TryHit(blockerHit)) {
							BoardMonitor?.Change(editor => editor.MissingBonusTimes.Remove(AdaptiveHintTargets.MatchAround));
							somethingWasDestroyed = true;
						}
					}
				}
				if (cell.IsTrashPack && cell.Content.TryHit(blockerHit)) {
					somethingWasDestroyed = true;
				}
				if (MechanicFactory.IsBubblePack(cell.Content) && cell.Content.TryHit(blockerHit)) {
					somethingWasDestroyed = true;
				}
				// A waffle cell that is not yet full grows by one step, and HitWaffle supplies the
				// score.
				if (cell.IsWaffle && !cell.IsWaffleFull && cell.waffle != null) {
					AnimateBlockedDestroy(x, y, blockerHit);
					AddScore(x, y, HitWaffle(cell), 0, ItemKind.None, CellScoreType.Cell);
					somethingWasDestroyed = true;
				}
				// Ice is lowered only on an Idle or TestingForMatch cell that is not being
				// processed for a match. Going below IceCube1 clears the blocker, counts the cube,
				// scores it and returns at once, so the trash checks below are skipped on that
				// call.
				if (cell.IsIce && (cell.state == CellState.Idle || cell.state == CellState.TestingForMatch)) {
					if (!cell.matchProcessing) {
						AnimateBlockedDestroy(x, y, blockerHit);
						cell.blocked--;
						if (cell.blocked < CellBlocker.IceCube1) {
							cell.blocked = CellBlocker.None;
							RemovedIceCount++;
							AddScore(x, y, Match3GlobalEnvironment.Instance.Config.RemoveIceCubeBlockerScore, 0,
								ItemKind.None, CellScoreType.Cell);
							return;
						}
						somethingWasDestroyed = true;
					}
				}
				if (MechanicFactory.IsColorBrick(cell.Content) && cell.Content.TryHit(blockerHit)) {
					somethingWasDestroyed = true;
				}
			} else if (cell.blocked == CellBlocker.Desert) {
				cell.blocked = CellBlocker.None;
				desertPieceDestroyed = true;
				playSandSound = true;
				cell.DesertClearedTick = tick;
				somethingWasDestroyed = true;
			}
			// Config score for trash levels 1 to 3, and 0 for any other level.
			int GetRemoveTrashScore(int trashLevel)
			{
				switch (trashLevel) {
				case 1:
					return Match3GlobalEnvironment.Instance.Config.RemoveTrashLv1ItemScore;
				case 2:
					return Match3GlobalEnvironment.Instance.Config.RemoveTrashLv2ItemScore;
				case 3:
					return Match3GlobalEnvironment.Instance.Config.RemoveTrashLv3ItemScore;
				default:
					return 0;
				}
			}
			{
				// Three nearly identical blocks handle plain trash, innate level-one trash and
				// innate level-two trash. Each needs hitTrash, an item, an Idle or TestingForMatch
				// cell, no chain, no Lock and no galantine at entry. The ContainsDamage check
				// skips trash once an earlier step of this call recorded the damage. For example,
				// an obstacle hit above, or a successful hit in the previous trash block, blocks
				// the later ones.
				var doHitTrash = hitTrash &&
					cell.Item != null &&
					(cell.state == CellState.Idle || cell.state == CellState.TestingForMatch) &&
					((MechanicFactory.IsTrash(cell.Content)) &&
					!cell.IsChained && cell.blocked != CellBlocker.Lock) &&
					!isGalantine;
				if (doHitTrash && !cell.ContainsDamage(damageReason)) {
					// Trash is hit with the reason wrapped as breakable-trash damage.
					var trashBlockerHit = new CellMechanic.CellContentHit(DamageReason.FromBreakableTrash(damageReason));
					if (cell.Content.TryHit(trashBlockerHit)) {
						cell.TryAddDamage(damageReason);
						int removeScoreForTrash = 0;
						// The score comes from the chip's level when the chip at this cell is
						// trash. Otherwise the cell still bobs and scores 0.
						if (Chips.TryGetValue(cell.Coordinate, out var chip) && MechanicFactory.IsTrash(chip)) {
							removeScoreForTrash = GetRemoveTrashScore(chip.Level);
						}
						AreaBob(x, y);
						AddScore(x, y, removeScoreForTrash, 0, ItemKind.None, CellScoreType.Cell);
						somethingWasDestroyed = true;
					}
				}
			}
			{
				var doHitTrash = hitTrash &&
					cell.Item != null &&
					(cell.state == CellState.Idle || cell.state == CellState.TestingForMatch) &&
					((MechanicFactory.IsTrashInnateLevelOne(cell.Content)) &&
					!cell.IsChained && cell.blocked != CellBlocker.Lock) &&
					!isGalantine;
				if (doHitTrash && !cell.ContainsDamage(damageReason)) {
					var trashBlockerHit = new CellMechanic.CellContentHit(DamageReason.FromBreakableTrash(damageReason));
					if (cell.Content.TryHit(trashBlockerHit)) {
						cell.TryAddDamage(damageReason);
						int removeScoreForTrash = 0;
						if (Chips.TryGetValue(cell.Coordinate, out var chip) && MechanicFactory.IsTrashInnateLevelOne(chip)) {
							removeScoreForTrash = GetRemoveTrashScore(1);
						}
						AreaBob(x, y);
						AddScore(x, y, removeScoreForTrash, 0, ItemKind.None, CellScoreType.Cell);
						somethingWasDestroyed = true;
					}
				}
			}
			{
				var doHitTrash = hitTrash &&
					cell.Item != null &&
					(cell.state == CellState.Idle || cell.state == CellState.TestingForMatch) &&
					((MechanicFactory.IsTrashInnateLevelTwo(cell.Content)) &&
					!cell.IsChained && cell.blocked != CellBlocker.Lock) &&
					!isGalantine;
				if (doHitTrash && !cell.ContainsDamage(damageReason)) {
					var trashBlockerHit = new CellMechanic.CellContentHit(DamageReason.FromBreakableTrash(damageReason));
					if (cell.Content.TryHit(trashBlockerHit)) {
						cell.TryAddDamage(damageReason);
						int removeScoreForTrash = 0;
						if (Chips.TryGetValue(cell.Coordinate, out var chip) && MechanicFactory.IsTrashInnateLevelTwo(chip)) {
							removeScoreForTrash = GetRemoveTrashScore(2);
						}
						AreaBob(x, y);
						AddScore(x, y, removeScoreForTrash, 0, ItemKind.None, CellScoreType.Cell);
						somethingWasDestroyed = true;
					}
				}
			}
		}

		/// <summary>
		/// Creates the waffle visual on the first hit, from a template chosen by the original
		/// blocker value. If there is no template it returns 0 and leaves blocked as it was. Each
		/// later hit raises blocked by one and plays the Grow animation derived from the new value.
		/// </summary>
		private int HitWaffle(Cell cell)
		{
			// First hit creates visual effect
			if (cell.waffleVisual == null) {
				cell.waffleVisual = waffleAnimTemplates[(int)cell.originallyBlocked - 15]?.Clone<Widget>();
				if (cell.waffleVisual == null) {
					return 0;
				}
				cell.waffleVisual.AddToNode(mechanicsContainer);
				cell.waffleVisual.Position = CellCenter(cell.X, cell.Y);
				cell.waffleVisual.Scale = LogicBoard.CellSize / cell.waffleVisual.Size;
			}
			cell.blocked++;
			cell.waffleVisual.RunAnimation("Grow" + ((int)cell.blocked - 14));
			// A full cell raises the waffle's filled count and returns the fill score, including
			// on the cell that completes the waffle. Reaching the total starts the removal of the
			// whole waffle.
			if (cell.IsWaffleFull) {
				cell.waffle.NumFilledCells++;
				if (cell.waffle.NumFilledCells >= cell.waffle.NumTotalCells) {
					RemoveWaffle(cell.waffle);
				}
				return Match3GlobalEnvironment.Instance.Config.FillWaffleCellScore;
			}
			return 0;
		}

		/// <summary>
		/// Counts the removal, marks every cell of this waffle as dying and queues the clearing
		/// task.
		/// </summary>
		private void RemoveWaffle(Waffle waffle)
		{
			RemovedWafflesCount++;
			foreach (var c in SpecificCells(c => c.waffle == waffle)) {
				c.DyingWaffle = true;
			}
			tasks.Add(RemoveWaffleTask(waffle));
		}

		IEnumerator<object> RemoveWaffleTask(Waffle waffle)
		{
			// ToList takes a snapshot now, because the predicate would match nothing after the
			// loop below sets cell.waffle to null.
			var waffleCells = SpecificCells(c => c.waffle == waffle).ToList();
			// Wait until the last waffle hit animation is finished
			while (waffleCells.Any(c => c.waffleVisual != null && c.waffleVisual.DefaultAnimation.IsRunning)) {
				yield return null;
			}
			var effect = new SheetMeshEffect();
			ConfluentMeshesForWaffles.AddEffect(waffle, effect);
			// Waits until the shared mesh has dropped the added effect before the cells are
			// cleared.
			while (ConfluentMeshesForWaffles.HasEffect(waffle, effect))
			{
				yield return null;
			}
			// Resets every cell of the waffle: blocker, original blocker, waffle link, visual and
			// dying flag.
			foreach (var cell in waffleCells) {
				cell.blocked = CellBlocker.None;
				cell.originallyBlocked = CellBlocker.None;
				cell.waffle = null;
				cell.waffleVisual?.Unlink();
				cell.waffleVisual = null;
				cell.DyingWaffle = false;
			}
			ConfluentMeshesForWaffles.RemoveConfluentMeshe(waffle);
			yield return 0.1f;
		}

		#endregion
	}
}
