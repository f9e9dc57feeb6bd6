/*
 * Fills a match-3 board before play and produces the items that spawn during play. It also answers
 * whether a turn is still running and rebuilds spawner, deep-desert and waffle data from the
 * cells. Fill resolves random and random-group items to concrete colors and records which colors
 * of predefined marbles sit near each cell. It then lifts predefined items out, runs drop
 * simulation until the field is still, puts those items back and fills the holes that remain.
 * Finally it rerolls colors that form matches or sit too close to predefined marbles, and
 * reshuffles when no move exists. GenerateRandomItem keeps spawn counters in fields across calls,
 * so each call advances the cornerstone, blocker-bomb, trash and mystery-bag schedules.
 */
using Lime;
using Match3;
using Match3.Game.Common;
using Match3.Game.Common.Components;
using Match3.Game.Common.Extra;
using Match3.Game.Mechanics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Match3.Game
{
	public partial class PlayBoard : Board,
		IPlayBoard,
		IMatch3BoardMonitorContext,
		Cyvinix.Core1.Common.Utils.IContextSeeker,
		IPlagueResolver,
		IMovingHardTrashResolver,
		ICellRaceResolver,
		ILinkedBrickResolver,
		ISyncLinkedBrickResolver,
		ISpawnerResolver,
		IColorDamagerResolver,
		IGoalsResolver,
		IMatch3EventReactionStrategy.IEnvironment
	{
#pragma warning disable CS0067
		public event System.EventHandler<SwapArgs> ItemSwapping;
#pragma warning restore CS0067
		public event RequestGoalTypesHandler RequestGoalTypes;
		public event System.Func<GoalType, int?> RequestGoalCountLeft;

		private bool IsWonComplimentsAvailable() => wonCompliment != null && Match3GlobalEnvironment.Instance.IsComplimentsVisible && !IsSkipCompliments;
		private bool IsMatchesComplimentsAvailable() => matchesCompliment != null && Match3GlobalEnvironment.Instance.IsComplimentsVisible && !IsSkipCompliments;

		public float PauseTimer { get; set; }

		/// <summary>
		/// Unlike LockControl, this also counts soft tasks and always counts pending idle steps, so
		/// input can be accepted while this still reports a turn in progress.
		/// </summary>
		public bool IsProcessingTurn()
		{
			return idleSteps != 0 || Locked || tasks.Count > 0 || softTasks.Count > 0 || HasAnyMovingTornado();
		}

		public bool LockControl()
		{
			// When either flag is set, pending idle steps block control as well.
			var disableParallelMovesInThisAreaOnly = DisableParallelMoves || DisableParallelMovesInThisAreaOnly;
			return LockedByGameScreen || Locked || tasks.Count > 0 || HasAnyMovingTornado() || (disableParallelMovesInThisAreaOnly && idleSteps != 0);
		}

		private bool HasAnyMovingTornado()
		{
			foreach (var tornado in tornados)
			{
				if (tornado.moving)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The mouse position is taken into frame space by inverting the frame's world transform,
		/// then floor-divided by cell size. Floor rather than a cast means a point at X = -10 with
		/// 64-wide cells maps to column -1, not 0. The shared mouseCell field is returned, so each
		/// call overwrites the previous result.
		/// </summary>
		public IntVector2 GetMouseCell()
		{
			var pos = frame.LocalToWorldTransform
				.CalcInversed()
				.TransformVector(frame.Input.MousePosition);

			mouseCell.X = (int)Math.Floor(pos.X / LogicBoard.CellSize.X);
			mouseCell.Y = (int)Math.Floor(pos.Y / LogicBoard.CellSize.Y);
			return mouseCell;
		}

		/// <summary>
		/// Returns false with ItemRandom when there are no allowed items or every allowed item is a
		/// resource marble.
		/// </summary>
		bool TryGetRandomBlockerBombItemKind(out ItemKind kind)
		{
			if (allowedItems.Count > 0)
			{
				var items = from item in allowedItems where item.IsNotResourceMarble() select item;
				if (items.Any())
				{
					kind = items.GetRandom();
					return true;
				}
			}
			kind = ItemKind.ItemRandom;
			return false;
		}

		/// <summary>
		/// Precedence when specials are allowed: cornerstone, then blocker bomb, then trash, each
		/// returning early. Otherwise a colored marble is made, which may carry a time bonus or a
		/// mystery-bag modifier.
		/// </summary>
		public Item GenerateRandomItem(bool noSpecials = true, ItemKind ignoreMarbleKind = ItemKind.None, bool allowCornersone = true)
		{
			if (isTestMode)
			{
				return new Item {
					kind = RandomMarbleKind(ItemKind.None),
				};
			}

			var res = new Item();

			if (!noSpecials)
			{
                // The stone counter advances on every call while cornerstones may spawn, even when
                // allowCornersone is false. A call that is not allowed past the interval therefore
                // makes the next allowed call spawn at once.
                if (IsSpawnAllowed(ItemKind.ItemCornerstoneKind))
                {
					stoneSpawnCounter++;
					if (stoneSpawnCounter >= StoneSpawnInterval && allowCornersone)
					{
						stoneSpawnCounter = 0;
						SpawnMoreStones--;
						res.kind = ItemKind.ItemCornerstoneKind;
						return res;
					}
				}

				// If no basis color is available, the counter is not reset, so the bomb is retried
				// on the next call.
				if (SpawnMoreBlockerBomb > 0)
				{
					blockerBombSpawnCounter++;
					if (blockerBombSpawnCounter >= BlockerBombSpawnInterval && TryGetRandomBlockerBombItemKind(out ItemKind kind))
					{
						blockerBombSpawnCounter = 0;
						SpawnMoreBlockerBomb--;
						res.kind = ItemKind.ItemBlockerBombKind;
						res.blockerBombBasisItemKind = kind;
						InitBlockerBomb(res);
						return res;
					}
				}

				// Trash counts down from TrashPeriod and spawns when it hits zero. When trash is a
				// goal and too few trash cells remain, the counter is clamped to 2. Example: 7
				// becomes 2, then decrements to 1 with no trash, and the next call reaches 0 and
				// spawns trash. A counter at or below zero is only reloaded, so a TrashPeriod of 0
				// yields no trash.
				if (trashSpawnCounter > 0)
				{
					if (goalItemKinds.Contains(ItemKind.ItemTrash1Kind))
					{
						var count = EnumerateCells().Count(c => c.IsTrash || c.IsTrashInnateLevelOne || c.IsTrashInnateLevelTwo);
						if (count < Match3GlobalEnvironment.Instance.Config.MinimumGoalMarbleCountOnBoard)
						{
							trashSpawnCounter = Math.Min(
								trashSpawnCounter,
								2
							);
						}
					}

					trashSpawnCounter--;
					if (trashSpawnCounter == 0)
					{
						trashSpawnCounter = TrashPeriod;
						res.kind = ItemKind.ItemTrash1Kind;
						return res;
					}
				}
				else
					trashSpawnCounter = TrashPeriod;
			}

			res.kind = RandomMarbleKind(ignoreMarbleKind);

			// The time bonus returns before the mystery-bag step, so that item never gets the
			// modifier and the mystery counter does not tick on that call. While spawnedTimeBonus
			// stays set, no further bonus is made.
			if (SpawnTimeBonuses && comboMarbleCounter >= Match3GlobalEnvironment.Instance.Config.MatchedMarblesForTimeBonus && !spawnedTimeBonus)
			{
				spawnedTimeBonus = true;
				res.timeBonus = true;
				return res;
			}

			if (!noSpecials)
			{
				// A color that cannot become a mystery box reloads the countdown instead of
				// ticking it, so ineligible colors reset progress.
				if (mysteryBagSpawnCounter > 0 && CanMakeMysteryBoxFrom(res.kind))
				{
					mysteryBagSpawnCounter--;
					if (mysteryBagSpawnCounter == 0)
					{
						mysteryBagSpawnCounter = MysteryBagPeriod;
						res.modifier = ModType.MysteryBag;
					}
				}
				else
					mysteryBagSpawnCounter = MysteryBagPeriod;
			}

			return res;
		}

		/// <summary>
		/// Checks only that occupied cells are Idle. Fill uses it to stop its drop simulation loop.
		/// IsFieldStatic2 is the stricter test.
		/// </summary>
		public bool IsFieldStatic()
		{
			for (var x = 0; x < Width; x++)
			{
				for (var y = 0; y < Height; y++)
				{
					if (Cells[x, y] != null && Cells[x, y].Item != null && Cells[x, y].state != CellState.Idle)
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Beyond cell states, requires that no spawn block, task, flying key or kite, crawler or
		/// walker is active. No cell may have a falling lock, pending damage, a race reservation, a
		/// live auto-destroy timer, or a blocker bomb whose collected count differs from its
		/// progress.
		/// </summary>
		public bool IsFieldStatic2()
		{
			if (blockSpawnTimer > 0f || tasks.Count > 0 || softTasks.Count > 0 || numFlyingKeys > 0 || crawlerManager.ContainsActiveCrawlers || walkerManager.ContainsActiveWalkers)
			{
				return false;
			}

			foreach (var (_, flyingKite) in flyingKites)
			{
				if (flyingKite.Count > 0)
				{
					return false;
				}
			}

			for (var x = 0; x < Width; x++)
			{
				for (var y = 0; y < Height; y++)
				{
					var cell = Cells[x, y];

					if (cell is null)
					{
						continue;
					}

					if (cell.lockedFromFallingTimer > 0f || cell.DamagePending || cellRaceResolver.IsReserved(cell.Coordinate) ||
						(cell.Item != null && (
						cell.Item.blockerBombCollectedItems != cell.Item.blockerBombProgress ||
						cell.state != CellState.Idle ||
						cell.Item.autoDestroyTimer > 0f
						))
					)
					{
						return false;
					}
				}
			}

			return true;
		}

		public bool HasIdleSteps()
		{
			return idleSteps > 0;
		}

		/// <summary>
		/// Runs up to 20 passes and stops after a pass that changes nothing. In Default mode the
		/// proximity map loosens with the count: passes at 20–16 use the distance-2 map, 15–11 the
		/// 3×3 map, 10–6 the orthogonal map, and 5–1 none. A null map makes CheckItemInMap false,
		/// so those last passes reroll only matches. Fixed FillControl modes use one map on every
		/// pass.
		/// </summary>
		void ReplaceMatchedItems(int[,] map20, int[,] map15, int[,] map10)
		{
			var maxIterationCount = 20;
			bool changedSomething = true;

			for (; changedSomething && maxIterationCount > 0; maxIterationCount--)
			{
				int[,] map = null;
				if (FillControl == FillControl.Restrict_2_0 || (FillControl == FillControl.Default && maxIterationCount > 15))
				{
					map = map20;
				}
				else if (FillControl == FillControl.Restrict_1_5 || (FillControl == FillControl.Default && maxIterationCount > 10))
				{
					map = map15;
				}
				else if (FillControl == FillControl.Restrict_1_0 || (FillControl == FillControl.Default && maxIterationCount > 5))
				{
					map = map10;
				}

				changedSomething = false;

				for (var x = 0; x < Width; x++)
				{
					for (var y = 0; y < Height; y++)
					{
						if (Cells[x, y] != null && Cells[x, y].Item != null && !Cells[x, y].Item.predefined)
						{
							if (CheckItemInMap(map, x, y, Cells[x, y].Item.kind))
							{
								Cells[x, y].Item.kind = RandomMarbleKind(ItemKind.None);
								changedSomething = true;
							}
						}
					}
				}

				// Match rectangles are inclusive from corner to corner. Predefined cells inside
				// them keep their kind.
				matchProcessor.FindMatches((lt, rb) => {
					for (var px = lt.X; px <= rb.X; px++)
					{
						for (var py = lt.Y; py <= rb.Y; py++)
						{
							if (Cells[px, py].Item != null && !Cells[px, py].Item.predefined)
							{
								Cells[px, py].Item.kind = RandomMarbleKind(ItemKind.None);
								changedSomething = true;
							}
						}
					}
				}, true);
			}
		}

		/// <summary>
		/// Draws random marble kinds until one fits, throwing after 1000 draws. A blocker bomb
		/// rejects kinds whose value is below 4, and a mystery-bag item needs a kind
		/// CanMakeMysteryBoxFrom accepts. Callers must first put the random item into the cell,
		/// because the checks read cell.Item.
		/// </summary>
		private ItemKind CreateItemKindFromRandom(int x, int y)
		{
			var cell = Cells[x, y];

			var isBomb = cell.Item.kind == ItemKind.ItemBlockerBombKind &&
			cell.Item.blockerBombBasisItemKind == ItemKind.ItemRandom;
			if (cell == null || cell.Item == null || !(cell.Item.kind == ItemKind.ItemRandom || isBomb))
			{
				throw new System.ArgumentException("The cell must contain random item or color bomb with a random item");
			}

			bool mysteryBag = (cell.Item.modifier == ModType.MysteryBag);

			int iter = 0;

			while (true)
			{
				iter++;
				if (iter > 1000)
				{
					throw new Lime.Exception("Cannot create random marble");
				}

				var kind = RandomMarbleKind(ItemKind.None);
				if (cell.Item.kind == ItemKind.ItemBlockerBombKind)
				{
					if ((int)kind < 4) continue; // Nothing except for marbles can be bombs
				}

				if (!mysteryBag || CanMakeMysteryBoxFrom(kind))
				{
					return kind;
				}
			}
		}

		/// <summary>
		/// Each map entry is a bitmask of kind values: a kind with value 5 sets bit 32.
		/// </summary>
		private void AddItemToMap(int[,] map, int x, int y, ItemKind kind)
		{
			int ikind = (int)kind;
			map[x, y] |= 1 << ikind;
		}

		/// <summary>
		/// Kinds outside 0–30 and a null map count as absent.
		/// </summary>
		private bool CheckItemInMap(int[,] map, int x, int y, ItemKind kind)
		{
			int ikind = (int)kind;
			if ((ikind < 0) || (ikind >= 31) || (map == null))
			{
				return false;
			}
			return (map[x, y] & (1 << ikind)) != 0;
		}

		void Fill()
		{
			var mapFor20 = new int[Width, Height];
			var mapFor15 = new int[Width, Height];
			var mapFor10 = new int[Width, Height];

			if (allowedItems.Count > 0)
			{
				// Groups map each random-group kind to its candidate colors.
				var groups = GetRandomMarbleGroups(allowedItems, matchProcessor);

				if (groups.Count > 0)
				{
					// все решения приводят к матчу
					foreach (var group in groups)
					{
						if (group.Value.Count == 0)
						{
							Lime.Logger.Write("WARNING: any replacement for {0} will result in a match", group.Key);
							group.Value.AddRange(allowedItems);
						}
					}

					// Greedy assignment picks a group with the fewest candidates, breaking ties at
					// random, and rewrites its cells to one candidate. It then removes that color
					// from the other groups so groups get distinct colors. A group left with no
					// candidates has its cells emptied.
					while (groups.Count > 0)
					{
						var min = groups.Select(ak => ak.Value.Count).Min();
						var group = groups.Where(ak => ak.Value.Count == min).ToList().GetRandom();

						var oldcount = group.Key;
						var newcount = group.Value.Count > 0 ? group.Value.Random() : ItemKind.None;

						if (newcount == ItemKind.None)
						{
							Lime.Logger.Write("WARNING: can't generate replacement for {0}", oldcount);
						}
						else
						{
							randomGroupReplacements[oldcount] = newcount;
						}

						for (var i = 0; i < Width; i++)
						{
							for (var j = 0; j < Height; j++)
							{
								var cell = Cells[i, j];
								if (cell != null && cell.Item != null && cell.Item.kind == oldcount)
								{
									if (newcount != ItemKind.None)
									{
										cell.Item.kind = newcount;
									}
									else
									{
										cell.Item = null;
									}
								}
							}
						}

						groups.Remove(oldcount);
						foreach (var g in groups)
						{
							g.Value.RemoveAll(i => { return i == newcount; });
						}
					}
				}

				// For each cell, predefined marbles within Manhattan distance 2 go into mapFor20,
				// those in the surrounding 3×3 square into mapFor15, and orthogonal neighbours
				// into mapFor10. Example: a predefined red at (3,5) marks (3,3) in mapFor20 only,
				// (4,4) in mapFor20 and mapFor15, and (3,4) in all three.
				for (var i = 0; i < Width; i++)
				{
					for (var j = 0; j < Height; j++)
					{
						if (Cells[i, j] != null)
						{
							for (int ddx = -2; ddx <= 2; ddx++)
							{
								for (int ddy = -2; ddy <= 2; ddy++)
								{
									int absdx = Math.Abs(ddx);
									int absdy = Math.Abs(ddy);
									int cellDistance = absdx + absdy;
									if (cellDistance > 0 && cellDistance <= 2 && IsValidCell(i + ddx, j + ddy))
									{
										var item = Cells[i + ddx, j + ddy].Item;
										if (item is { predefined: true, IsMarble: true })
										{
											AddItemToMap(mapFor20, i, j, item.kind);
											if (absdx < 2 && absdy < 2)
											{
												AddItemToMap(mapFor15, i, j, item.kind);
												if (cellDistance == 1)
												{
													AddItemToMap(mapFor10, i, j, item.kind);
												}
											}
										}
									}
								}
							}
						}
					}
				}

				for (var i = 0; i < Width; i++)
				{
					for (var j = 0; j < Height; j++)
					{
						if (Cells[i, j] != null)
						{
							// Blocker bombs with a random basis get a concrete one here and are
							// marked predefined, so they are lifted out and restored with the
							// other predefined items.
							if (Cells[i, j].Item != null && Cells[i, j].Item.kind == ItemKind.ItemBlockerBombKind
								&& Cells[i, j].Item.blockerBombBasisItemKind == ItemKind.ItemRandom)
							{
								Cells[i, j].Item.blockerBombBasisItemKind = CreateItemKindFromRandom(i, j);
								Cells[i, j].Item.predefined = true;
							}
						}
					}
				}
			}
			else
			{
				// With no allowed colors, random and random-group items cannot be resolved and are
				// removed.
				for (var i = 0; i < Width; i++)
				{
					for (var j = 0; j < Height; j++)
					{
						var cell = Cells[i, j];
						if (cell != null && cell.Item != null)
						{
							if ((cell.Item.kind == ItemKind.ItemRandom) || (cell.Item.IsRandomGroup))
							{
								Cells[i, j].Item = null;
							}
						}
					}
				}
			}

			// True only if at least one blocker covers the position and every covering blocker is
			// a wrapper.
			bool IsWrappersOnly(IntVector2 position)
			{
				var result = false;
				foreach (var (key, blocker, _, _) in blockerDescriptions.Values)
				{
					// Проверяем, что текущий блокер занимает искомую клетку
					if (EnumerateMechanicCells(key, blocker).Any(blockedCell => blockedCell.Coordinate == position))
					{
						if (!blocker.IsWrapper)
						{
							return false;
						}
						result = true;
					}
				}
				return result;
			}

			// Predefined and random items are held aside so their cells are empty during
			// DropItemsSimulate. Whatever lands there is overwritten when they are restored.
			var items = new Item[Width, Height];
			for (var i = 0; i < Width; i++)
			{
				for (var j = 0; j < Height; j++)
				{
					var cell = Cells[i, j];
					if ((cell != null) && (cell.Item != null))
					{
						if ((cell.Item.predefined) || (cell.Item.kind == ItemKind.ItemRandom))
						{
							items[i, j] = cell.Item;
							cell.Item = null;
						}
					}
				}
			}

			filling = true;
			blockSpawnTimer = 0f;

			do
			{
				DropItemsSimulate();
			} while (!IsFieldStatic());

			ReplaceRandomKindItemsWithColoredItems();

			filling = false;

			for (var i = 0; i < Width; i++)
			{
				for (var j = 0; j < Height; j++)
				{
					if (Cells[i, j] != null && Cells[i, j].Item != null)
					{
						// Clears slideHistory on every item left after the simulation.
						Cells[i, j].Item.slideHistory = null;
					}
				}
			}

			// Restore predefined items
			for (var i = 0; i < Width; i++)
			{
				for (var j = 0; j < Height; j++)
				{
					if (items[i, j] != null)
					{
						var cell = Cells[i, j];

						// A blocker bomb that landed in a reserved slot is removed before the
						// saved item overwrites it.
						if (cell != null && cell.Item != null && cell.Item.kind == ItemKind.ItemBlockerBombKind)
						{
							RemoveBlockerBomb(cell.Item);
						}

						cell.Item = items[i, j];

						if (cell.Item.kind == ItemKind.ItemBlockerBombKind)
						{
							InitBlockerBomb(cell, 1); // do not reset blockerBombProgress (it has been loaded from file)
						}
						else if (cell.Item.kind == ItemKind.ItemRandom)
						{
							if (allowedItems.Count > 0)
							{
								cell.Item.kind = CreateItemKindFromRandom(i, j);
								cell.Item.predefined = false;
							}
							else
							{
								cell.Item = null;
							}
						}
					}
				}
			}

			var processVoid = !IsLongboard || Match3GlobalEnvironment.Instance.Config.ProcessVoidImmediatelyOnLongboard;

			for (var i = 0; i < Width; i++)
			{
				for (var j = 0; j < Height; j++)
				{
					var cell = Cells[i, j];
					if (cell != null)
					{
						// Predefined items of kind None mark void cells. They are cleared only
						// when processVoid holds and are otherwise left in place, and in both
						// cases the cell gets no generated item.
						if ((cell.Item?.kind == ItemKind.None) && (cell.Item.predefined))
						{
							if (processVoid)
							{
								cell.Item.predefined = false;
								cell.Item = null;
							}
							continue;
						}
					}

					// Remaining holes get a special-free item only on desert cells or cells
					// covered solely by wrappers or a pending wrapper.
					if (cell != null && cell.blocked != CellBlocker.DeepDesert && cell.Item == null
						&& !cell.IsOriginallyGalantine && !cell.IsOriginallyGalantineEgg)
					{
						if (cell.blocked == CellBlocker.Desert || IsWrappersOnly(cell.Coordinate)
							|| IsOnlyWrapperPended(cell.Coordinate))
						{
							cell.Item = GenerateRandomItem(true);
						}
					}
				}
			}

			ReplaceMatchedItems(mapFor20, mapFor15, mapFor10);
			StartNextLongboardArea();

			// Убедимся, что комбинации всегда возможны
			for (var c = 0; c < 200 && !HasMoves(false); c++)
			{
				for (var i = 0; i < Width; i++)
				{
					for (var j = 0; j < Height; j++)
					{
						if (TryGetCell(i, j, out Cell cell))
						{
							if (cell.Item?.predefined == false)
							{
								cell.Item.kind = RandomMarbleKind(ItemKind.None);
							}
						}
					}
				}
				ReplaceMatchedItems(mapFor20, mapFor15, mapFor10);
			}

			for (var i = 0; i < Width; i++)
			{
				for (var j = 0; j < Height; j++)
				{
					if (Cells[i, j] != null && Cells[i, j].Item != null)
					{
						var item = Cells[i, j].Item;
						item.rotationSpeed = 0;
						item.BaseRotation = 0;
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds the spawn list and resets each cell's spawn memory and output speed. Spawner
		/// cells use their own SpawnerExtra or a clone of the default one.
		/// </summary>
		public void InitSpawns()
		{
			spawns.Clear();
			spawnerGroups.Clear();
			foreach (var cell in EnumerateCells())
			{
				cell.spawner = IsSpawner(cell.X, cell.Y);
				cell.previousSpawn1 = ItemKind.None;
				cell.previousSpawn2 = ItemKind.None;
				cell.spawnerOutputSpeed = ItemFallSpeed;
				if (cell.spawner)
				{
					if (!CellExtraFactory.TryGet(cell.Extras, out SpawnerExtra spawnerExtra))
					{
						spawnerExtra = SpawnerExtra.Default.Clone();
					}
					cell.ResetSpawnerSequence(this, spawnerExtra);
					spawns.Add(cell.Coordinate);
				}
				else
				{
					cell.ResetSpawnerSequence();
				}
			}
			spawns.TrimExcess();
		}

		/// <summary>
		/// Collects deep-desert coordinates in column order, x outer and y inner.
		/// </summary>
		public void InitDeepDeserts()
		{
			deepDeserts = new List<IntVector2>();
			for (var x = 0; x < Width; x++)
			{
				for (var y = 0; y < Height; y++)
				{
					if (Cells[x, y] != null && Cells[x, y].blocked == CellBlocker.DeepDesert)
					{
						deepDeserts.Add(new IntVector2(x, y));
					}
				}
			}
		}

		/// <summary>
		/// The first pass drops old-format waffles. The second scans x then y, so the left and
		/// bottom neighbours are already done, and joins each waffle cell to their old-format
		/// waffles. New-format neighbours are ignored, and when both neighbours exist the left
		/// group is merged into the bottom one. The third pass counts total and filled cells per
		/// waffle.
		/// </summary>
		public void FindWaffles()
		{
			for (var x = 0; x < Width; x++)
			{
				for (var y = 0; y < Height; y++)
				{
					var cell = Cells[x, y];

					if (cell != null && cell.waffle != null && cell.waffle.UsesOldFormat)
					{
						cell.waffle = null;
					}
				}
			}

			for (var x = 0; x < Width; x++)
			{
				for (var y = 0; y < Height; y++)
				{
					var cell = Cells[x, y];

					if (cell != null && cell.IsWaffle && cell.waffle == null)
					{
						var bottom = IsValidCell(x, y - 1) ? Cells[x, y - 1].waffle : null;
						var left = IsValidCell(x - 1, y) ? Cells[x - 1, y].waffle : null;

						if (bottom != null && bottom.UsesOldFormat == false)
						{
							bottom = null;
						}

						if (left != null && left.UsesOldFormat == false)
						{
							left = null;
						}

						if (bottom != null && left != null)
						{
							ReplaceWaffles(left, bottom);

							cell.waffle = bottom;
						}
						else if (left != null)
						{
							cell.waffle = left;
						}
						else if (bottom != null)
						{
							cell.waffle = bottom;
						}
						else
						{
							cell.waffle = new Waffle
							{
								UsesOldFormat = true
							};
						}
					}
				}
			}

			for (var x = 0; x < Width; x++)
			{
				for (var y = 0; y < Height; y++)
				{
					var cell = Cells[x, y];

					if (cell != null && cell.IsWaffle && cell.waffle != null && cell.waffle.UsesOldFormat)
					{
						cell.waffle.NumTotalCells++;

						if (cell.IsWaffleFull)
						{
							cell.waffle.NumFilledCells++;
						}
					}
				}
			}
		}

		/// <summary>
		/// Repoints every cell holding the same Waffle instance, scanning the whole board for each
		/// merge.
		/// </summary>
		private void ReplaceWaffles(Waffle from, Waffle to)
		{
			for (var x = 0; x < Width; x++)
			{
				for (var y = 0; y < Height; y++)
				{
					if (Cells[x, y] != null && ReferenceEquals(Cells[x, y].waffle, from))
					{
						Cells[x, y].waffle = to;
					}
				}
			}
		}
	}
}
