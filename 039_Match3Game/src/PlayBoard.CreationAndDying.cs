/*
 * Builds the play board's mechanic managers and contents when the board is created, wires per-turn
 * and longboard events, and decides how a damaged cell dies. OnCreate constructs every manager
 * before base creation and the overridden creation steps, because CreateBlockers needs
 * coverFoldManager and the closing loops register mechanics and decorators into those managers.
 * OnMechanicBreak repeats that registration after each break. Die is the central damage path. It
 * may retag flash damage, then chooses between a blocker bomb blast, a spiral death, trash
 * counting and a dying animation, and finally feeds matching blocker bombs and sends keys to
 * locks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Match3.Game.Common.Components;
using Match3.Game.Common.Components.Mechanics;
using Match3.Game.Common.Extra;
using Match3.Game.Extensions;
using Match3.Game.Mechanics;

namespace Match3.Game
{
	public partial class PlayBoard : Board, IPlayBoard, IMatch3BoardMonitorContext, IContextSeeker, IPlagueResolver,
		IMovingHardTrashResolver, ICellRaceResolver, ILinkedBrickResolver, ISyncLinkedBrickResolver, ISpawnerResolver,
		IColorDamagerResolver, IGoalsResolver, IMatch3EventReactionStrategy.IEnvironment
	{
		/// <summary>
		/// Managers come first because the creation steps and the registration loops below use
		/// them. The creation steps then run in a fixed order: CreateDecorators places the void
		/// placeholder items before Fill runs, and waffles are found before filling.
		/// </summary>
		protected override void OnCreate()
		{
			SpawnerMechanicsManager = new SpawnerMechanicsManager(this);
			crawlerManager = new CrawlerManager(GetDrawingArea());
			walkerManager = new WalkerManager();
			coverFoldManager = new CoverFoldManager();
			plagueManager = new PlagueManager(this);
			movingHardTrashManager = new MovingHardTrashManager(this);
			infinitySlicesManager = new InfinitySlicesManager(this);
			linkedBrickManager = new LinkedBrickManager(this);
			colorDamagerManager = new ColorDamagerManager(this);
			syncLinkedBrickManager = new SyncLinkedBrickManager(mechanicsLinker, this);
			
			base.OnCreate();
			InitializeSpawnAreas();
			InitializeMechanics();
			CreateBlockers();
			CreateChips();
			CreateIntercellulars();
			CreateDecorators();
			GenerateDecals();
			UpdateCellPositions();
			UpdateTeleportFlags();
			UpdateFallSources();
			MarkCornerstoneTargets();
			InitSpawns();
			InitDeepDeserts();
			FindWaffles();
			Fill();
			CleanUpSpawns();
			SetupPendingMechanics();
			CreateUnderlays();

			movesFinder.Start();
			// The timer starts WaveInitialDelay short of WaveInterval. For example, with an
			// interval of 5 and a delay of 2 it starts at 3.
			waveTimer = WaveInterval - WaveInitialDelay;

			UpdateBoardCenter();
			// Waffles that are already complete at creation are removed at once. The >= comparison
			// also catches a filled count above the total.
			foreach (var waffle in GetAllWaffles())
			{
				if (waffle.NumFilledCells >= waffle.NumTotalCells)
				{
					RemoveWaffle(waffle);
				}
			}

			// Teleport visuals are not built in testing frame-skip mode.
			if (!Match3GlobalEnvironment.Instance.IsTestingFrameSkipMode)
			{
				UpdateTeleports();
			}

			// At turn start both movers are scheduled into softTasks. The config flag only decides
			// which of the two is scheduled first, and the moving hard trash call passes true here
			// and false at turn end.
			OnBeginTurn += () =>
			{
				if (Match3GlobalEnvironment.Instance.Config.IsMovingHardTrashMovesAfterWalker)
				{
					walkerManager.ScheduleProcess(softTasks);
					movingHardTrashManager.ScheduleProcess(softTasks, true);
				}
				else
				{
					movingHardTrashManager.ScheduleProcess(softTasks, true);
					walkerManager.ScheduleProcess(softTasks);
				}
				plagueManager.Reset(true);
			};
			// One handler serves both real and dummy turn ends. It clears
			// colorDamagerDamageInstances after the plague step, so damage recorded this turn is
			// not carried into the next one.
			void OnEndTurnLocal()
			{
				if (Match3GlobalEnvironment.Instance.Config.IsMovingHardTrashMovesAfterWalker)
				{
					walkerManager.ScheduleProcess(softTasks);
					movingHardTrashManager.ScheduleProcess(softTasks, false);
				}
				else
				{
					movingHardTrashManager.ScheduleProcess(softTasks, false);
					walkerManager.ScheduleProcess(softTasks);
				}
				plagueManager.Process();
				plagueManager.Reset(false);
				colorDamagerDamageInstances.Clear();
			}
			OnEndTurn += OnEndTurnLocal;
			OnEndDummyTurn += OnEndTurnLocal;

			// Longboard boards only. The crawler's active region is set now and refreshed on every
			// area change, and walkers are rescheduled at that point too.
			if (LongboardAreas.Count > 0)
			{
				crawlerManager.SetActiveRegion(GetActiveRegion());
				OnAreaChanged += () =>
				{
					crawlerManager.SetActiveRegion(GetActiveRegion());
					walkerManager.ScheduleProcess(softTasks);
				};

				// When void is not processed immediately, placeholders are cleared lazily on
				// preview changes and area changes.
				if (!Match3GlobalEnvironment.Instance.Config.ProcessVoidImmediatelyOnLongboard)
				{
					LongboardPreviewChanged += ProcessVoid;
					OnAreaChanged += ProcessVoid;
				}
			}

			// Nothing is cleared while a longboard preview is showing. Otherwise each cell not
			// locked by the longboard loses a predefined None item, which is the placeholder
			// CreateDecorators makes from VoidExtra, so the cell becomes empty.
			void ProcessVoid()
			{
				if (IsLongboardPreview)
				{
					return;
				}

				foreach (var cell in EnumerateCells())
				{
					if (!cell.isLockedByLongboard)
					{
						// The null-conditional makes the comparison false when Item is null, so
						// the predefined read that follows never sees a null Item.
						if (cell.Item?.kind == ItemKind.None && cell.Item.predefined)
						{
							cell.Item.predefined = false;
							cell.Item = null;
						}
					}
				}
			}

			// Each mechanic goes to at most one manager: the first matching check wins, and
			// mechanics that match none are ignored. Both marble damager kinds share
			// colorDamagerManager.
			foreach (var (coordinate, mechanic) in Mechanics)
			{
				if (MechanicFactory.IsCrawlerArea(mechanic))
				{
					crawlerManager.Register(coordinate, mechanic as ICrawlerArea);
				}
				else if (MechanicFactory.IsWalker(mechanic))
				{
					walkerManager.Register(coordinate, mechanic as IWalker);
				}
				else if (MechanicFactory.IsWalkerTarget(mechanic))
				{
					walkerManager.Register(coordinate, mechanic as IWalkerTarget);
				}
				else if (MechanicFactory.IsPlague(mechanic))
				{
					plagueManager.Register(coordinate, mechanic as IPlague);
				}
				else if (MechanicFactory.IsMovingHardTrash(mechanic))
				{
					movingHardTrashManager.Register(mechanic as IMovingHardTrash);
				}
				else if (MechanicFactory.IsLinkedBrick(mechanic))
				{
					linkedBrickManager.Register(coordinate, mechanic as ILinkedBrick);
				}
				else if (MechanicFactory.IsSyncLinkedBrick(mechanic))
				{
					syncLinkedBrickManager.Register(coordinate, mechanic as ISyncLinkedBrick);
				}
				else if (MechanicFactory.IsMarbleDamager(mechanic))
				{
					colorDamagerManager.Register(coordinate, mechanic as IColorDamager);
				}
				else if (MechanicFactory.IsInfinityMarbleDamager(mechanic))
				{
					colorDamagerManager.Register(coordinate, mechanic as IColorDamager);
				}
			}

			// Spawners are matched by interface, not by a factory check. Infinity slices are
			// registered at description.Position.
			foreach (var (mechanic, description) in blockerDescriptions)
			{
				if (mechanic is ISpawnerMechanic spawnerMechanic)
				{
					SpawnerMechanicsManager.Register(spawnerMechanic);
				}
				else if (MechanicFactory.IsInfinitySlices(mechanic))
				{
					infinitySlicesManager.Register(description.Position, mechanic as IInfinitySlices);
				}
			}

			// A coordinate can hold several decorators, and each one is checked on its own.
			foreach (var (coordinate, decorators) in Decorators)
			{
				foreach (var decorator in decorators)
				{
					if (MechanicFactory.IsWalkerPath(decorator))
					{
						walkerManager.Register(coordinate, decorator as IWalkerPath);
					}
					else if (MechanicFactory.IsCrawler(decorator))
					{
						crawlerManager.Register(coordinate, decorator as ICrawler);
					}
				}
			}
		}

		/// <summary>
		/// Groups cover folds into chains. A fold whose To is Undefined is taken as the chain's
		/// end. The loop walks back through each From direction, registering every fold it reaches
		/// into one group, until a fold with an Undefined From ends the chain. If a step lands on a
		/// cell without a cover fold, the group is dropped. All members of a chain get the same
		/// cloned HitStrategy instance.
		/// </summary>
		protected override void CreateBlockers()
		{
			base.CreateBlockers();

			foreach (var (coordinate, mechanic) in Mechanics)
			{
				if (MechanicFactory.IsCoverFold(mechanic))
				{
					var coverFold = mechanic as ICoverFold;
					if (coverFold != null && coverFold.To == Direction.Undefined)
					{
						var groupId = coverFoldManager.AddGroup();
						coverFoldManager.Register(groupId, coverFold);

						MechanicTypesManager.Instance.TryGetAvailableMechanicTypeById("CoverFold",
							out var mechanicType);
						// Cloning once per chain gives the chain its own strategy object, separate
						// from the mechanic type's template, and shares it across the chain.
						var newHitStrategy = Cloner.Clone(mechanicType.HitStrategy);
						coverFold.SetHitStrategy(newHitStrategy);

						var currentCoords = coordinate;
						var currentFrom = coverFold.From;
						while (currentFrom != Direction.Undefined)
						{
							// For example, if a fold at (3,2) has From pointing left, the next
							// cell checked is (2,2).
							currentCoords += currentFrom.ToIntVector();

							if (Mechanics.TryGetValue(currentCoords, out var nextMechanic)
							    && MechanicFactory.IsCoverFold(nextMechanic)
							    && nextMechanic is ICoverFold nextCoverFold)
							{
								coverFoldManager.Register(groupId, nextCoverFold);
								nextCoverFold.SetHitStrategy(newHitStrategy);
								currentFrom = nextCoverFold.From;
							}
							else
							{
								coverFoldManager.RemoveGroup(groupId);
								break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Each cell that lost at least one VoidExtra gets a predefined None item. This placeholder
		/// holds the cell until ProcessVoid clears it.
		/// </summary>
		protected override void CreateDecorators()
		{
			base.CreateDecorators();

			foreach (Cell cell in EnumerateCells())
			{
				if (CellExtraFactory.RemoveAll<VoidExtra>(cell.Extras) > 0)
				{
					cell.Item = new Item { kind = ItemKind.None, predefined = true };
				}
			}
		}

		/// <summary>
		/// A broken trash chip marks the item at its coordinate as collected, stopping at the first
		/// equal chip. The break counters are raised before base handling. Afterwards every
		/// mechanic in Mechanics is offered to the managers again through the first-match chain.
		/// </summary>
		protected override void OnMechanicBreak(IMechanic breakMechanic, MechanicBreakData breakData)
		{
			if (MechanicFactory.IsTrash(breakMechanic))
			{
				foreach (var (coordinate, mechanic) in Chips)
				{
					if (breakMechanic.Equals(mechanic))
					{
						GetCell(coordinate).Item.IsCollected = true;
						break;
					}
				}
			}

			if (MechanicFactory.IsGravityCap(breakMechanic))
			{
				RemovedGravityCapCount += 1;
			}

			if (MechanicFactory.IsMovingHardTrash(breakMechanic))
			{
				RemovedMovingHardTrashCount += 1;
			}

			base.OnMechanicBreak(breakMechanic, breakData);

			foreach (var (coordinate, mechanic) in Mechanics)
			{
				if (MechanicFactory.IsCrawlerArea(mechanic))
				{
					crawlerManager.Register(coordinate, mechanic as ICrawlerArea);
				}
				else if (MechanicFactory.IsWalker(mechanic))
				{
					walkerManager.Register(coordinate, mechanic as IWalker);
				}
				else if (MechanicFactory.IsWalkerTarget(mechanic))
				{
					walkerManager.Register(coordinate, mechanic as IWalkerTarget);
				}
				else if (MechanicFactory.IsPlague(mechanic))
				{
					plagueManager.Register(coordinate, mechanic as IPlague);
				}
				else if (MechanicFactory.IsMovingHardTrash(mechanic))
				{
					movingHardTrashManager.Register(mechanic as IMovingHardTrash);
				}
				else if (MechanicFactory.IsLinkedBrick(mechanic))
				{
					linkedBrickManager.Register(coordinate, mechanic as ILinkedBrick);
				}
				else if (MechanicFactory.IsMarbleDamager(mechanic))
				{
					colorDamagerManager.Register(coordinate, mechanic as IColorDamager);
				}
				else if (MechanicFactory.IsInfinityMarbleDamager(mechanic))
				{
					colorDamagerManager.Register(coordinate, mechanic as IColorDamager);
				}
			}
		}

		/// <summary>
		/// If CalcBoardMaxMins fails, the bounds fall back to the whole grid. For example, on a 9×9
		/// board the bounds are (0,0) and (8,8), and the center is the midpoint of those two cell
		/// centers.
		/// </summary>
		private void UpdateBoardCenter()
		{
			if (!CalcBoardMaxMins(out boardMins, out boardMaxs))
			{
				boardMins = IntVector2.Zero;
				boardMaxs = new IntVector2(Width - 1, Height - 1);
			}
			boardCenter = (CellCenter(boardMins) + CellCenter(boardMaxs)) * 0.5f;
		}

		/// <summary>
		/// Rebuilds all teleport visuals from scratch by clearing the container first. An exit
		/// visual sits half a cell against the fall direction and an entry visual half a cell along
		/// it. Both are rotated to the fall angle minus 90 degrees and kept on the cell so they can
		/// be reached later.
		/// </summary>
		private void UpdateTeleports()
		{
			teleportsContainer.Nodes.Clear();

			for (var x = 0; x < Width; x++)
			{
				for (var y = 0; y < Height; y++)
				{
					var cell = Cells[x, y];

					if (cell != null)
					{
						var teleportLayer = BoardLayerResolver.Resolve(BoardLayer.PortalsBack);
						
						if (cell.isSourceTeleportVisible && cell.teleportSource != InvalidCell)
						{
							var teleportVisual = BoardAnimsFrame["TeleportOut"].Clone() as Widget;
							// The exit visual is moved back by half a cell. For example, with a
							// CellSize of 80 it sits 40 units behind the center, opposite to the
							// fall direction.
							var pos = CellCenter(x, y) + cell.FallDirection.ToVector() * -0.5f * CellSize;
							pos.Y += Match3GlobalEnvironment.Instance.Config.MarblesPositionOffsetY;
							teleportVisual.Position = pos;
							teleportVisual.Rotation = cell.FallDirection.ToAngleDeg() - 90f;
							teleportVisual.RunAnimation("Start");
							teleportVisual["TeleportBack"].Layer = teleportLayer;
							teleportVisual["TeleportAdd"].Layer = teleportLayer;
							teleportsContainer.AddNode(teleportVisual);
							
							cell.teleportVisualExit = new TeleportVisual
							                          {
								                          Visual = teleportVisual
							                          };
							AttachWidgetToPosition(teleportVisual, x, y);
						}

						if (cell.isTargetTeleportVisible && cell.teleportTarget != InvalidCell)
						{
							var teleportVisual = BoardAnimsFrame["TeleportIn"].Clone() as Widget;
							var pos = CellCenter(x, y) + cell.FallDirection.ToVector() * 0.5f * CellSize;
							pos.Y += Match3GlobalEnvironment.Instance.Config.MarblesPositionOffsetY;
							teleportVisual.Position = pos;
							teleportVisual.Rotation = cell.FallDirection.ToAngleDeg() - 90f;
							teleportVisual.RunAnimation("Start");
							teleportVisual["TeleportBack"].Layer = teleportLayer;
							teleportVisual["TeleportAdd"].Layer = teleportLayer;
							teleportsContainer.AddNode(teleportVisual);
							
							cell.teleportVisualEnter = new TeleportVisual
							                          {
								                          Visual = teleportVisual
							                          };
							AttachWidgetToPosition(teleportVisual, x, y);
						}
					}
				}
			}
		}

		/// <summary>
		/// The break animation starts only when the chain is idle, so repeated hits do not restart
		/// it.
		/// </summary>
		private void DestroyBlockerBombChain(Item blocker, bool secondLevel)
		{
			Widget chain = blocker.widget["Chain"];
			if (chain.CurrentAnimation == null)
			{
				chain.RunAnimation(secondLevel ? "Level2Break" : "Break");
			}
		}

		/// <summary>
		/// The bomb always enters the Dying state and plays Blast. Only when explode is true does
		/// it fire line bonuses right and down from its own cell and raise AfterBlockerBombBlast.
		/// The item is dropped from blockerBombs in both cases.
		/// </summary>
		private void DieBlockerBomb(Cell cell, bool explode)
		{
			var item = cell.Item;
			cell.state = CellState.Dying;
			cell.Item.widget.RunAnimation("Blast");
			
			if (explode)
			{
				FireLineBonus(GetCellCoords(item), IntVector2.Right);
				FireLineBonus(GetCellCoords(item), IntVector2.Down);
			}

			blockerBombs.Remove(cell.Item);

			if (explode)
			{
				AfterBlockerBombBlast?.Invoke();
			}
		}

		/// <summary>
		/// The order matters. Flash damage may be retagged first. Then a blocker bomb returns
		/// early, a lightning-combo spiral returns early, and goal collection is skipped for
		/// tornado and consumption. Next come trash counting or the dying animation, and last come
		/// blocker bomb feeding and key flight, which both read the final cell state.
		/// </summary>
		private void Die(Cell cell, DamageReason damageReason, BreakType attribute = BreakType.Default,
			MatchInfo info = null, IntVector2? spawnBonus = null)
		{
			var isTornado = attribute == BreakType.Tornado;
			var isConsumed = attribute == BreakType.PlagueConsumption || attribute == BreakType.SurpriseBox;
			var isFlashAndFlashEnd = attribute == BreakType.FlashAndFlashFinish;
			var isAirplaneShovelle = attribute == BreakType.Shovel;
			var mustSpawnerBreakAllBlockers = Match3GlobalEnvironment.Instance.Config.IsShovelBreakAllBlockerLevels;
			var isDiscoBallSingleDamage =
				Match3GlobalEnvironment.Instance.BonusConfig.DiscoBallSettings.Default.SingleDamageFromAllSpawned;

			// Unless disco ball single damage is on, flash damage is tagged with the dying item's
			// kind, so each color counts as a separate flash source. A cell without an item keeps
			// the damage as it is.
			if (!isDiscoBallSingleDamage && cell.Item != null && DamageReason.IsFromFlash(damageReason))
			{
				damageReason = DamageReason.FromFlash(cell.Item.kind);
			}

			if (cell.Item != null)
			{
				if (cell.Item.kind == ItemKind.ItemBlockerBombKind)
				{
					// A shovel removes a blocker bomb without setting off its line blasts.
					DieBlockerBomb(cell, !isAirplaneShovelle);
					return;
				}

				bool isMarbleFlash = attribute == BreakType.FlashAndFlash;
				var trashCell = Chips.TryGetValue(cell.Coordinate, out var cellTrash) &&
				                MechanicFactory.IsTrash(cellTrash);

				// The spiral death applies to non-trash cells and to level 1 trash. A frozen item
				// is left untouched, and otherwise the spiral speed is picked at random between
				// 1.5 and 2.5.
				if (isMarbleFlash && Match3GlobalEnvironment.Instance.Config.IsLightningLightningUseSpiralEffect &&
				    (!trashCell || ((IMechanicTarget) cellTrash).Level == 1))
				{
					if (cell.IsItemFrozen)
					{
						return;
					}
					cell.state = CellState.DyingSpiral;
					cell.timer = 0;
					cell.spiralDyingSpeed = Mathf.RandomFloat(1.5f, 2.5f);
					return;
				}

				// Items removed by tornado or by plague or surprise box consumption never count
				// toward soup drops, marble goals or time bonuses.
				if (!isTornado && !isConsumed)
				{
					var item = cell.Item;
					if (item.turnLimit == 0)
					{
						if (item.montpensier)
						{
							Match3GlobalEnvironment.Instance.IncCollectedSoupDrops();

							// The global soup drop count is raised even when no collector takes
							// the drop. Collection happens when a handler exists and
							// CanCollectSoupDrop is either missing or returns true.
							if (CollectedSoupDrop != null &&
							    (CanCollectSoupDrop == null || CanCollectSoupDrop != null && CanCollectSoupDrop()))
							{
								AnimateItem(item, GetItemAnimationWidgetId(item.kind), "Dropped",
									BoardLayer.AnimatedItems);
								var widget = item.widget;
								UnAnimateItem(item);
								item.IsCollected = true;
								CollectedSoupDrop(item.Position, widget);
							}
						}

						else if (item.IsMarble && (int) item.kind - 1 < MatchedMarbles.Length)
						{
							if (!cell.IsItemFrozen)
							{
								MatchedMarbles[(int) cell.Item.kind - 1]++;

								// When CollectedResource accepts the item, the item is marked
								// collected and only a fading shadow effect stays at its position.
								if (CollectedResource != null && CollectedResource(item, spawnBonus, false, damageReason))
								{
									item.IsCollected = true;
									UnAnimateItem(item);
									GetItemTextureAndSize(item, out var tex, out var size,
										MarbleTextureType.OnlyShadow);

									if (tex != null)
									{
										var effect = CreateEffect("DisappearingMarbleShadow", BoardLayer.Items);
										var w = effect["Marble"];
										w.Texture = tex;
										w.Size = size;
										effect.Position = item.Position;
										effect.RunAnimationAndDie("Start");
									}
								}
							}
							item.marlbeFlyingToGoalDelay = 0f;
						}
					}

					if (item.timeBonus)
					{
						item.timeBonus = false;
						OnTimeBonus?.Invoke(item.Position);
					}
				}

				TutorialConditionDone?.Invoke();

				// FlashAndFlashFinish damage and frozen items skip both the trash counters and the
				// dying state. Each trash kind has its own counter and sets the paper sound flag.
				if (!isFlashAndFlashEnd && !cell.IsItemFrozen)
				{
					if (cell.IsTrash)
					{
						RemovedTrashCount++;
						playPaperTrashRemoveSound = true;
					}
					else if (cell.IsTrashInnateLevelOne)
					{
						RemovedTrashInnateLevelOneCount++;
						playPaperTrashRemoveSound = true;
					}
					else if (cell.IsTrashInnateLevelTwo)
					{
						RemovedTrashInnateLevelTwoCount++;
						playPaperTrashRemoveSound = true;
					}
					else
					{
						cell.state = CellState.Dying;
						cell.timer = 0;

						if (cell.Item.turnLimit > 0)
						{
							AnimateItem(cell.Item, cell.Item.iceBomb ? "IceBombMarble" : "TimedMarble", "Matched",
								BoardLayer.AnimatedItems);
							playBombOffSound = true;
						}
						else if (spawnBonus != null)
						{
							// The collapse direction is the sign of the offset from the cell to
							// the spawned bonus. For example, cell (2,3) with the bonus at (4,3)
							// gives an offset of (2,0), a sign of (1,0) and CollapseRight. An
							// offset of zero gives CollapseCenter with no adjustment.
							var sourceCoordinates = spawnBonus.Value - new IntVector2(cell.X, cell.Y);
							var animDir = sourceCoordinates.Sign();
							string animName = null;
							var adjustCollapseAnimation = true;

							if (animDir == IntVector2.Right)
								animName = "CollapseRight";
							else if (animDir == IntVector2.Left)
								animName = "CollapseLeft";
							else if (animDir == IntVector2.Up)
								animName = "CollapseUp";
							else if (animDir == IntVector2.Down)
								animName = "CollapseDown";
							else if (animDir == IntVector2.Right + IntVector2.Down)
								animName = "CollapseRightDown";
							else if (animDir == IntVector2.Left + IntVector2.Up)
								animName = "CollapseLeftUp";
							else if (animDir == IntVector2.Left + IntVector2.Down)
								animName = "CollapseLeftDown";
							else if (animDir == IntVector2.Right + IntVector2.Up)
								animName = "CollapseRightUp";
							else if (animDir == IntVector2.Zero)
							{
								animName = "CollapseCenter";
								adjustCollapseAnimation = false;
							}
							else
							{
								animName = "Match";
								adjustCollapseAnimation = false;
							}

							AnimateItem(cell.Item, GetItemAnimationWidgetId(cell.Item.kind), animName,
								BoardLayer.DyingItems);

							// The adjustment runs only when the widget is actually playing the
							// requested animation.
							if (adjustCollapseAnimation && cell.Item.widget != null &&
							    cell.Item.widget.CurrentAnimation == animName)
							{
								AdjustCollapseAnimation(cell.Item.widget, sourceCoordinates);
							}

							var effect = CreateEffect("SpawnBonusDamage", BoardLayer.CellDeathHighlights);
							effect.Position = CellCenter(cell.Coordinate);
							effect.Scale *= CellSize / effect.Size;
							effect.RunAnimationAndDie("Start");
						}
						else if ((int) cell.Item.kind >= 1 && !cell.Item.IsCollected)
						{
							string animationForMarble = null;
							switch (attribute)
							{
								// The Up and Down variants alternate in a checkerboard by (X+Y)%2,
								// so neighbours along a line differ. For example, cell (2,3) has a
								// sum of 5, which is odd, and gets MatchLineHorizontalLeftDown.
								case BreakType.LineHorizontalLeft:
									animationForMarble = (cell.X + cell.Y) % 2 == 0
										? "MatchLineHorizontalLeftUp"
										: "MatchLineHorizontalLeftDown";
									break;
								case BreakType.LineBoxClearLeft:
									animationForMarble = "MatchLineHorizontalLeftDown";
									break;
								case BreakType.LineHorizontalRight:
									animationForMarble = (cell.X + cell.Y) % 2 == 0
										? "MatchLineHorizontalRightUp"
										: "MatchLineHorizontalRightDown";
									break;
								case BreakType.LineBoxClearRight:
									animationForMarble = "MatchLineHorizontalRightDown";
									break;
								case BreakType.LineVerticalUp:
								case BreakType.LineBoxClearUp:
									animationForMarble =
										(cell.X + cell.Y) % 2 == 0 ? "MatchLineVerticalUpLeft" : "MatchLineVerticalUpRight";
									break;
								case BreakType.LineVerticalDown:
								case BreakType.LineBoxClearDown:
									animationForMarble =
										(cell.X + cell.Y) % 2 == 0 ? "MatchLineVerticalDownLeft" : "MatchLineVerticalDownRight";
									break;
								case BreakType.Shovel:
									animationForMarble = "HammerCenter";
									break;
								case BreakType.Flash:
								case BreakType.MarbleDamager:
									animationForMarble = "ExplosionLightning";
									break;
								case BreakType.Kite:
								case BreakType.AreaBomb:
								case BreakType.KiteTakeOff:
									animationForMarble = "Explosion";
									break;
								case BreakType.CrossHammerUp:
									animationForMarble = "CrossHammerUp";
									break;
								case BreakType.CrossHammerRight:
									animationForMarble = "CrossHammerRight";
									break;
								case BreakType.CrossHammerDown:
									animationForMarble = "CrossHammerDown";
									break;
								case BreakType.CrossHammerLeft:
									animationForMarble = "CrossHammerLeft";
									break;
								default:
									animationForMarble = cell.Item.justLanded ? "MatchFalling" : "Match";
									break;
							}

							// Consumed marbles die on the layer behind the regular dying items.
							BoardLayer marlbeLayer = isConsumed ? BoardLayer.DyingItemsBack : BoardLayer.DyingItems;
							
							AnimateItem(cell.Item, GetItemAnimationWidgetId(cell.Item.kind), animationForMarble,
								marlbeLayer);
						}
						else if (cell.Item.kind == ItemKind.ItemFlashBombKind && DamageReason.IsFromFlash(damageReason))
						{
							RemoveBonusWidget(cell.Item, "Hide", onMarkerPlayed: () => { });
						}
						else if (isConsumed && cell.Item.IsBonusOrFlash)
						{
							RunPlagueConsumedAnimation(RemoveBonusWidget(cell.Item));
						}

						if (!isTornado && !isConsumed)
						{
							// Marbles and line bonuses damage their neighbours as a soft task
							// after a 0.1 second delay.
							if (cell.Item.IsMarble || cell.Item.IsLineBonus)
							{
								softTasks.Add(
									DamageNeighboursAfterDelay(damageReason, cell.Coordinate, info, false, 0.1f));
							}
						}
					}
				}

				// Handle blocker bombs

				Item candidate = null;

				// The prioritized bomb wins if it is still tracked, matches the dying item's kind,
				// is not at BlockerBombCapacity and is not under ice or a gravity cap. Otherwise
				// the first bomb in blockerBombs that passes the same checks is used.
				if (prioritizedBlockerBomb != null &&
				    blockerBombs.Contains(prioritizedBlockerBomb) &&
				    prioritizedBlockerBomb.blockerBombBasisItemKind == cell.Item.kind &&
				    prioritizedBlockerBomb.blockerBombProgress != BlockerBombCapacity &&
				    !prioritizedBlockerBomb.cell.IsIce &&
				    !prioritizedBlockerBomb.cell.IsGravityCap
				)
				{
					candidate = prioritizedBlockerBomb;
				}

				if (candidate == null)
				{
					candidate = blockerBombs.FirstOrDefault(
						i => i.blockerBombBasisItemKind == cell.Item.kind &&
						     i.blockerBombProgress != BlockerBombCapacity &&
						     !i.cell.IsIce && !i.cell.IsGravityCap
					);
				}

				if (candidate != null)
				{
					// Progress rises at once, before the collect task runs, so later deaths in the
					// same step see the bomb as fuller.
					candidate.blockerBombProgress++;
					tasks.Add(CollectBlockerBombItemTask(candidate, cell.Item));
				}

				if (cell.Item != null && cell.Item.HaveKey)
				{
					// A key leaves only from a cell that actually entered a dying state. Frozen
					// items and the trash counter paths keep their key.
					if (cell.state == CellState.Dying || cell.state == CellState.DyingSpiral)
					{
						var nextLockCoords = FindLockForKey(cell.Item);
						
						if (nextLockCoords != null)
						{
							// The target lock is flagged as having a key incoming, and the key is
							// cleared from the item before the flight task is queued.
							GetCell(nextLockCoords.Value).KeyIncoming = true;
							numFlyingKeys++;
							cell.Item.HaveKey = false;
							tasks.Add(KeyFlyingIntoLockTask(cell.Item, nextLockCoords.Value));
						}
					}
				}
			}
		}

		/// <summary>
		/// After a 0.1 second delay, the widget fades and shrinks over 0.3
		/// seconds, using k = 1 - t², and then unlinks itself. For example, halfway through k is
		/// 0.75, so the alpha is 0.75.
		/// </summary>
		private void RunPlagueConsumedAnimation(Widget w)
		{
			// A widget with no parent is added to widgets so it stays on the board during the
			// animation.
			if (w.Parent == null)
			{
				widgets.AddNode(w);
			}
			w.Layer = BoardLayerResolver.Resolve(BoardLayer.GalantineItems);
			var startColor = w.Color;
			var startScale = w.Scale;
			
			var time = -0.1f;
			w.Updating += delta =>
			{
				time += delta;
				if (time > 0)
				{
					var k = (time / 0.3f).Clamp(0f, 1f);
					k = 1 - k*k;
					w.Color = startColor * Color4.FromFloats(1f, 1f, 1f, k);
					// The scale runs from full size at k = 1 to half size at k = 0. For example,
					// at the midpoint k is 0.75 and the scale is 0.875.
					w.Scale = startScale * Mathf.Lerp(k, 0.5f, 1f);
				}
				// The unlink happens once the fade has ended, 0.4 seconds after the animation
				// starts.
				if (time > 0.3f)
				{
					w.Unlink();
				}
			};
		}
	}
}
