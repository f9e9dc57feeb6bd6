/*
 * Closes each turn and drives the color-damager bonuses: flash bombs fired by a swap or on their
 * own, and marble color damagers. FireFlashBonus and ForceFireFlashBonus prepare the bonus cell
 * and queue a coroutine in tasks. That coroutine settles the color to destroy, spreads beams that
 * collect targets into a dictionary keyed by coordinate, and hands them to
 * FireColorDamagerTargetsRoutine, which breaks them in timed batches. The runningColorDamagers set
 * holds colors being destroyed, and each routine removes its color when it ends. The shade helpers
 * share one counter, so overlapping damagers show a single shade.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common;
using Lime;
using Match3.Game;
using Match3.Game.AdaptiveHints;
using Match3.Game.Common;
using Match3.Game.Mechanics;
namespace Match3.Game
{
    public partial class PlayBoard
    {
        /// <summary>
        /// The processingTurn flag lets the turn-closing work run once per processed turn: combo
        /// resets, tornado moves and desert growth. Spawn cleanup and teleport clearing run on
        /// every call. A dummy turn raises OnEndDummyTurn and returns, so it never also raises
        /// OnEndTurn.
        /// </summary>
        private void EndTurn()
        {
            if (processingTurn) {
                processingTurn = false;
                // Multicombo listeners get the combo count before it is reset a few lines below.
                OnMulticombo?.Invoke(comboCounter);
                chainReactionCounter = 0;
                comboCounter = -2;
                movesFinder.Start();
                waveTimer = 0;
                matchSoundNumber = 0;
                prioritizedBlockerBomb = null;
                // Each tornado is offered the position from GetPosForTornado(false). An invalid
                // position leaves it where it is. Otherwise the old cell gets blockedByTornado = 1
                // and the new cell -1, and a move starts from the widget's current position toward
                // the new cell center with moveTime at 0.
                foreach(Tornado t in tornados) {
                    IntVector2 newCell = GetPosForTornado(false);
                    if(IsValidCell(newCell)) {
                        Cell c = GetCell(t.currentCell);
                        c.blockedByTornado = 1;
                        t.previousCell = t.currentCell;
                        t.currentCell = newCell;
                        c = GetCell(t.currentCell);
                        c.blockedByTornado = -1;
                        t.moving = true;
                        t.moveSource = t.widget.Position;
                        t.moveTarget = CellCenter(newCell);
                        t.moveTime = 0;
                    }
                }
                BoardMonitor?.Change(editor => {
                    // The keys are copied with ToArray before any value is rewritten, so the loop
                    // does not enumerate the live key collection while the dictionary is being
                    // written. Every tracked target's missing-bonus count grows by one per
                    // finished turn.
                    foreach (AdaptiveHintTargets missingHintTarget in editor.MissingBonusTimes.Keys.ToArray())
                        editor.MissingBonusTimes[missingHintTarget] = editor.MissingBonusTimes[missingHintTarget] + 1;
                });
                // deepDesertTurns counts consecutive turns with no destroyed desert piece, and any
                // turn that destroys one resets it to 0.
                if (!desertPieceDestroyed) {
                    deepDesertTurns++;
                } else {
                    deepDesertTurns = 0;
                }
                if (!desertPieceDestroyed) {
                    // On a turn with no destroyed desert, the Desert blocker is applied to
                    // candidates through ForRandomIn. A true result flags the sand sound for
                    // playback.
                    if (DesertCandidates().ForRandomIn(c => c.blocked = CellBlocker.Desert, null)) {
                        playSandSound = true;
                    }
                }
                // Example: turns 1 and 2 destroy no desert, so the counter reads 1 and then 2. On
                // turn 2 it returns to 0 and each deepDeserts position is marked, with extra
                // growth from the flagged candidates once per position. Turn 3 then counts 1
                // again.
                if (deepDesertTurns == 2) { // special case after two opened deep desert turns
                    deepDesertTurns = 0;
                    foreach (IntVector2 v in deepDeserts) {
                        MarkDesert(v);
                        if (FlaggedDesertCandidates().ForRandomIn(c => c.blocked = CellBlocker.Desert, null)) {
                            playSandSound = true;
                        }
                    }
                }
            }
            // From here on, the code runs even when no turn was being processed.
            CleanUpSpawns();
            for (int i = 0; i < Width; i++) {
                for (int j = 0; j < Height; j++) {
                    // Teleport records live on items and are wiped at every turn end, so they
                    // never carry into the next turn. The null-conditional chain skips holes,
                    // empty cells and items without a list.
                    Cells[i, j]?.Item?.teleports?.Clear();
                }
            }
            if (dummyTurn) {
                OnEndDummyTurn?.Invoke();
                return;
            }
            OnEndTurn?.Invoke();
        }

        /// <summary>
        /// Drops spawn points whose cell is only a teleport spawner, clearing that flag. Real
        /// spawners stay. The loop runs backwards so RemoveAt never shifts an index not yet
        /// visited. Example: with spawns [A, B] where B is teleport-only, i = 1 removes B and then
        /// i = 0 checks A.
        /// </summary>
        private void CleanUpSpawns() {
            for (int i = spawns.Count - 1; i >= 0; i--) {
                Cell c = GetCell(spawns[i]);
                if (c.spawner || !c.teleportSpawner) continue;
                c.teleportSpawner = false;
                spawns.RemoveAt(i);
            }
        }

        private void ResetMatchProcessingFlags() {
            for (int i = 0; i < Width; i++) {
                for (int j = 0; j < Height; j++) {
                    // Null entries in Cells are board holes and are skipped.
                    Cell c = Cells[i, j];
                    if (c != null) {
                        c.matchProcessing = false;
                    }
                }
            }
        }

        // Cells are swept line by line along the primary direction: moving left or right steps
        // from column to column, moving up or down from row to row.
        private static int GetLinePrimaryIndexFromCoordinate(IntVector2 coordinate, Direction primaryDirection) {
            return primaryDirection.IsHorizontal() ? coordinate.X : coordinate.Y;
        }

        /// <summary>
        /// Yields ItemKind.None for an off-board coordinate, a missing cell or an empty cell, so
        /// callers never need their own bounds or null checks.
        /// </summary>
        private ItemKind GetColorSafe(IntVector2 center) {
            var centerCell = IsValidCell(center) ? GetCell(center) : null;
            return centerCell?.Item?.kind ?? ItemKind.None;
        }

        /// <summary>
        /// A cell qualifies only if it holds an item and is not locked, longboard-locked,
        /// galantine, plague or a cover fold. The color-damager tag must also be able to reserve
        /// it. Its item must match destroyKind, or, when destroyKind is a trash kind, the cell may
        /// be any trash variant. Because &amp;&amp; binds tighter than ||, the trash alternative
        /// only widens the kind match inside the parentheses.
        /// </summary>
        private bool CanCellBeHitByColorDamager(Cell cell, ItemKind destroyKind) {
            return cell != null && cell.Item != null && cell.blocked != CellBlocker.Lock && !cell.isLockedByLongboard && !cell.IsGalantine && !cell.IsPlague &&
                cellRaceResolver.CanReserve(cell.Coordinate, reserveByColorDamagerTag) &&
                !MechanicFactory.IsCoverFold(cell.Content) &&
                (cell.Item.kind == destroyKind ||
                 destroyKind.IsTrash() && (cell.IsTrash || cell.IsTrashInnateLevelOne || cell.IsTrashInnateLevelTwo));
        }

        /// <summary>
        /// Adds to the target rule the requirement that the cell is Idle, so cells already moving
        /// or dying are passed over.
        /// </summary>
        private bool CanIdleCellBeHitByColorDamager(Cell cell, ItemKind destroyKind) {
            return cell != null && cell.state == CellState.Idle && CanCellBeHitByColorDamager(cell, destroyKind);
        }

        /// <summary>
        /// Coroutine for a flash bonus. A spawnKind other than None makes ignoreCounting true: the
        /// source then gets a new spawnKind item once the flash has died, and the target
        /// dictionary's source entry is replaced. Steps run in order: settle the color, score and
        /// colorize, optionally register shared damage reasons, wait for the shade delay and for
        /// the widget's dying layer, reserve the source, collect targets, let the source die, fire
        /// the targets, then unregister the color and commit score.
        /// </summary>
        private IEnumerator<object> FlashColorDamagerRoutine(IntVector2 sourceCoordinate, ItemKind destroyKind, ItemKind spawnKind, bool spreadButter, DamageReason mainDamageReason, IntVector2 swapPairCoordinate, SwapData swapData) {
            var commonSettings = Match3GlobalEnvironment.Instance.BonusConfig.DiscoBallSettings;
            var comboSettings = commonSettings.GetActivationSettings(spawnKind);
            var ignoreCounting = spawnKind != ItemKind.None;
            var scores = Match3GlobalEnvironment.Instance.Config.FireFlashBombScore;
            var sourceCell = GetCell(sourceCoordinate);
            var sourceItem = sourceCell.Item;
            var sourceWidget = sourceItem?.bonusWidget;
            // Clearing taken damage before arming the auto-break timer makes the source cell break
            // itself after DetonationAutoBreakTime, with a combo-removal reason wrapped around the
            // main reason.
            sourceCell.ClearTakenDamage();
            sourceCell.SetAutoBreakTimer(commonSettings.DetonationAutoBreakTime, DamageReason.FromBonusComboRemoval(mainDamageReason));
            // Waiting for read destroyKind from Item's data at the moment of the "detonation"
            while (destroyKind == ItemKind.None) {
                // Each frame a color is chosen: the board's major marble kind when configured, a
                // random marble when the item stored no dyingFlashBonusKind, or the stored kind
                // otherwise. A kind passed in skips this loop, and its registration then belongs
                // to the caller.
                if (commonSettings.SelectMajorItemKindFromBoardByHit)
                    destroyKind = GetMajorMarbleKindFromBoardForLightning();
                else if (sourceItem.dyingFlashBonusKind == ItemKind.None) {
                    destroyKind = GetRandomMarbleKindFromBoard(true);
                } else
                    destroyKind = sourceItem.dyingFlashBonusKind;
                if (destroyKind != ItemKind.None) {
                    runningColorDamagers.Add(destroyKind);
                    break;
                }
                // Невозможно выставить ошибочный цвет, если все фишки уже обнулены.
                // Проверка на "IsFieldStatic" для того, так как пока поле движется, ещё могут появиться новые цвета.
                if (IsFieldStatic() && !EnumerateCells().Any(cell => cell.DamagePending)) {
                    break;
                }
                yield return null;
            }
            // If the loop broke out with None, the routine carries on with None: scoring still
            // runs, and colorizing is skipped.
            AddScore(sourceCoordinate, scores, 0, destroyKind);
            if (sourceWidget != null && destroyKind != ItemKind.None) {
                if (((Node)sourceWidget).TryFind<Widget>(commonSettings.ColorizeWidgetId, out var sourceColorizeWidget)) {
                    Colorize(sourceColorizeWidget, destroyKind);
                }
            }
            var damageReason = DamageReason.FromFlash(destroyKind, spawnKind, mainDamageReason);
            // With SingleDamageFromAllSpawned on, the reasons the spawned bonuses will use are
            // stored in colorDamagerDamageInstances. Line bombs get a line reason, area bombs a
            // bomb reason, and kites both a kite and a kite take-off reason. Any other kind gets
            // the flash reason itself.
            if (comboSettings.SingleDamageFromAllSpawned) {
                switch (spawnKind) {
                    case ItemKind.HorizontalBomb:
                    case ItemKind.VerticalBomb:
                        colorDamagerDamageInstances.Add(DamageReason.FromLine(damageReason));
                        break;
                    case ItemKind.AreaBomb:
                        colorDamagerDamageInstances.Add(DamageReason.FromBomb(damageReason));
                        break;
                    case ItemKind.Kite:
                        colorDamagerDamageInstances.Add(DamageReason.FromKite(damageReason));
                        colorDamagerDamageInstances.Add(DamageReason.FromKiteTakeOff(damageReason));
                        break;
                    default:
                        colorDamagerDamageInstances.Add(damageReason);
                        break;
                }
            }
            // The source cell's score moves into the reason's AccumulatedScore and is only
            // credited by CommitAccumulatedScore at the end.
            damageReason.AccumulatedScore = RemoveCellScore(sourceCoordinate);
            yield return null;
            // Cells hit by the swap's match are held in place before detonation so they do not
            // fall into the flash's area.
            if (swapData?.hitCellsByMatch != null) {
                foreach (var hitCell in swapData.hitCellsByMatch) {
                    GetCell(hitCell).LockFromFalling(commonSettings.LockFromFallingTimeBeforeDetonation);
                }
            }
            ShowColorDamagerShade(commonSettings);
            yield return commonSettings.DelayBeforeSpreadingStarts;
            if (sourceWidget != null) {
                int waitingForLayer = BoardLayerResolver.Resolve(BoardLayer.DyingBonusWidgets);
                // The wait ends once the bonus widget reaches the DyingBonusWidgets layer. It also
                // ends if the item is gone, since then the layer might never change.
                while (sourceWidget.Layer != waitingForLayer) {
                    if (sourceCell.Item == null) { // Something already destroyed the item
                        break;
                    }
                    yield return null;
                }
            }
            cellRaceResolver.TryReserve(sourceCoordinate, reserveByColorDamagerTag);
            // A collection of items that we'll participate in the lightning game
            var targets = new Dictionary<IntVector2, (Widget, Item)> { { sourceCoordinate, (null, null) } };
            // The source coordinate is seeded as a (null, null) target, so it goes through the
            // firing pass like any other target. SpreadColorDamagerBeams adds the collected cells.
            yield return SpreadColorDamagerBeams(destroyKind, commonSettings, sourceCoordinate, true, targets, spawnKind);
            HideColorDamagerShade(commonSettings);
            yield return commonSettings.DelayBeforeDie;
            sourceWidget?.RunAnimationAndDie(commonSettings.BonusDieMarkerId);
            yield return commonSettings.DelayAfterDie;
            // In the spawning case the source cell is held before detonation and given a new item
            // with an effect. The dictionary entry then records that item, so the firing pass can
            // check it by reference. Without spawning, only the after-detonation falling lock is
            // set.
            if (ignoreCounting) {
                sourceCell.LockFromFalling(commonSettings.LockFromFallingTimeBeforeDetonation);
                if (TryCreateItemWithEffect(sourceCoordinate, destroyKind, spawnKind, commonSettings, out var targetEffectWidget, out var targetItem)) {
                    if (spawnKind.IsBonus()) {
                        // cell.Item is non-null here because TryCreateItemWithEffect returns false
                        // when the cell ends up empty. A fresh object serves as the
                        // bonusSpawnedByFlash marker.
                        sourceCell.Item.bonusSpawnedByFlash = new object();
                    }
                    targets[sourceCell.Coordinate] = (targetEffectWidget, targetItem);
                }
            } else {
                sourceCell.lockedFromFallingTimer = commonSettings.LockFromFallingTimeAfterDetonation;
            }
            // The swap partner and the match-hit cells switch to the after-detonation falling
            // lock, which replaces the earlier before-detonation hold.
            if (IsValidCell(swapPairCoordinate)) {
                GetCell(swapPairCoordinate).lockedFromFallingTimer = commonSettings.LockFromFallingTimeAfterDetonation;
            }
            if (swapData?.hitCellsByMatch != null) {
                foreach (var hitCell in swapData.hitCellsByMatch) {
                    GetCell(hitCell).lockedFromFallingTimer = commonSettings.LockFromFallingTimeAfterDetonation;
                }
            }
            // An area-bomb combo plays its own board animation; every other spawn kind uses the
            // common one.
            var animationName = spawnKind == ItemKind.AreaBomb
                ? commonSettings.FireBoardBombComboAnimationId
                : commonSettings.FireBoardAnimationId;
            FireBoardAnimation(animationName);
            yield return FireColorDamagerTargetsRoutine(damageReason, spreadButter, commonSettings, comboSettings, targets);
            // The color is released and the score committed only after every batch has fired, so
            // an overlapping flash of the same color stays blocked until then.
            ExplodedLightningBombs++;
            runningColorDamagers.Remove(destroyKind);
            CommitAccumulatedScore(sourceCoordinate, damageReason);
        }

        /// <summary>
        /// Flash fired on its own, with no swap and no spawned kind. Unlike the swap flash it bobs
        /// the area at the source, shows no shade, skips the dying-layer wait and the shared damage
        /// registration, and spreads beams with false. It uses mainDamageReason directly for score
        /// and breaking.
        /// </summary>
        private IEnumerator<object> ForcedFlashColorDamagerRoutine(IntVector2 sourceCoordinate, ItemKind destroyKind, bool spreadButter, DamageReason mainDamageReason) {
            var commonSettings = Match3GlobalEnvironment.Instance.BonusConfig.DiscoBallSettings;
            var comboSettings = commonSettings.GetActivationSettings(ItemKind.None);
            var scores = Match3GlobalEnvironment.Instance.Config.FireFlashBombScore;
            var sourceCell = GetCell(sourceCoordinate);
            var sourceItem = sourceCell.Item;
            var sourceWidget = sourceItem?.bonusWidget;
            sourceCell.ClearTakenDamage();
            sourceCell.SetAutoBreakTimer(commonSettings.DetonationAutoBreakTime, mainDamageReason);
            AreaBob(sourceCoordinate.X, sourceCoordinate.Y);
            // Waiting for read destroyKind from Item's data at the moment of the "detonation"
            while (destroyKind == ItemKind.None) {
                if (commonSettings.SelectMajorItemKindFromBoardByHit)
                    destroyKind = GetMajorMarbleKindFromBoardForLightning();
                else if (sourceItem.dyingFlashBonusKind == ItemKind.None) {
                    destroyKind = GetRandomMarbleKindFromBoard(true);
                } else
                    destroyKind = sourceItem.dyingFlashBonusKind;
                if (destroyKind != ItemKind.None) {
                    runningColorDamagers.Add(destroyKind);
                    break;
                }
                // Невозможно выставить ошибочный цвет, если все фишки уже обнулены.
                // Проверка на "IsFieldStatic" для того, так как пока поле движется, ещё могут появиться новые цвета.
                if (IsFieldStatic() && !EnumerateCells().Any(cell => cell.DamagePending)) {
                    break;
                }
                yield return null;
            }
            AddScore(sourceCoordinate, scores, 0, destroyKind);
            if (sourceWidget != null && destroyKind != ItemKind.None) {
                if (((Node)sourceWidget).TryFind<Widget>(commonSettings.ColorizeWidgetId, out var sourceColorizeWidget)) {
                    Colorize(sourceColorizeWidget, destroyKind);
                }
            }
            // The score travels on mainDamageReason, so the caller's reason object is the one
            // committed at the end.
            mainDamageReason.AccumulatedScore = RemoveCellScore(sourceCoordinate);
            yield return commonSettings.DelayBeforeSpreadingStarts;
            cellRaceResolver.TryReserve(sourceCoordinate, reserveByColorDamagerTag);
            // A collection of items that we'll participate in the lightning game
            var targets = new Dictionary<IntVector2, (Widget, Item)> { { sourceCoordinate, (null, null) } };
            yield return SpreadColorDamagerBeams(destroyKind, commonSettings, sourceCoordinate, false, targets, ItemKind.None);
            yield return commonSettings.DelayBeforeDie;
            sourceWidget?.RunAnimationAndDie(commonSettings.BonusDieMarkerId);
            yield return commonSettings.DelayAfterDie;
            sourceCell.lockedFromFallingTimer = commonSettings.LockFromFallingTimeAfterDetonation;
            yield return FireColorDamagerTargetsRoutine(mainDamageReason, spreadButter, commonSettings, comboSettings, targets);
            ExplodedLightningBombs++;
            runningColorDamagers.Remove(destroyKind);
            CommitAccumulatedScore(sourceCoordinate, mainDamageReason);
        }

        /// <summary>
        /// Marble damager variant. Its target dictionary starts empty, so the source is never
        /// broken here. The color comes from the caller and is not added to runningColorDamagers in
        /// this routine, but it is removed when the routine ends. The colorDamager may be null; it
        /// is told to stop spawning color once the beams are done.
        /// </summary>
        private IEnumerator<object> MarbleColorDamagerRoutine(IColorDamager colorDamager, IntVector2 sourceCoordinate, ItemKind destroyKind, ItemKind spawnKind, bool spreadButter, DamageReason mainDamageReason) {
            var commonSettings = Match3GlobalEnvironment.Instance.MechanicsConfig.MarbleColorDamagerSettings;
            var comboSettings = commonSettings.GetActivationSettings(spawnKind);
            var damageReason = DamageReason.FromMarbleDamagerBolt(destroyKind, mainDamageReason);
            // A collection of items that we'll participate in the lightning game
            var targets = new Dictionary<IntVector2, (Widget, Item)>();
            ShowColorDamagerShade(commonSettings);
            yield return SpreadColorDamagerBeams(destroyKind, commonSettings, sourceCoordinate, true, targets, spawnKind);
            HideColorDamagerShade(commonSettings);
            colorDamager?.StopSpawnColor();
            yield return commonSettings.DelayAfterDie;
            yield return FireColorDamagerTargetsRoutine(damageReason, spreadButter, commonSettings, comboSettings, targets);
            runningColorDamagers.Remove(destroyKind);
            CommitAccumulatedScore(sourceCoordinate, damageReason);
        }

        /// <summary>
        /// Breaks collected targets in the order given by EnumerateCoordinatesOrRandom over the
        /// whole board, skipping coordinates that are not targets. A batch closes when it is full,
        /// or, with IsNewLineResetBatch, when the line index changes and the batch is non-empty.
        /// Example: BatchMaxSize 3, horizontal direction, targets ordered (0,1), (0,4), (2,0). The
        /// first two fire in column 0, then (2,0) changes the line, so the batch interval passes
        /// before it fires.
        /// </summary>
        private IEnumerator<object> FireColorDamagerTargetsRoutine(DamageReason damageReason, bool spreadButter, ColorDamagerSettings colorDamagerSettings, ColorDamagerSettings.ActivationSettings comboSettings, Dictionary<IntVector2, (Widget effect, Item item)> targets) {
            // Missing inputs or an empty target set end the routine at once, and nothing is
            // broken.
            if (damageReason == null || targets == null || targets.Count == 0 || colorDamagerSettings == null || comboSettings == null) {
                yield break;
            }
            var lockTag = CellRaceLockTag.CreateForDamage();
            var coordinates = comboSettings.EnumerateCoordinatesOrRandom(IntVector2.Zero, new IntVector2(Width, Height));
            int? previousLineIndex = null;
            // Values of 0 or less are treated as 1. With 0 the first target would already count as
            // a full batch.
            int batchMaxSize = Math.Max(comboSettings.BatchMaxSize, 1);
            int batchSize = 0;
            // For flickering-vulnerable settings every target is released from the color-damager
            // reservation and set Idle up front. Otherwise each target is released only just
            // before it breaks.
            if (colorDamagerSettings.IsFlickeringItemVulnerable) {
                foreach (var (targetCoordinate, _) in targets) {
                    if (TryGetCell(targetCoordinate, out var targetCell)) {
                        cellRaceResolver.Free(targetCoordinate, reserveByColorDamagerTag);
                        targetCell.state = CellState.Idle;
                    }
                }
            }
            var droppedTargets = new HashSet<IntVector2>();
            foreach (var coordinate in coordinates) {
                if (!targets.TryGetValue(coordinate, out var target) || droppedTargets.Contains(coordinate)) {
                    continue;
                }
                int currentLineIndex = GetLinePrimaryIndexFromCoordinate(coordinate, comboSettings.PrimaryDirection);
                bool batchFull = batchSize == batchMaxSize;
                bool lineChanged = comboSettings.IsNewLineResetBatch && previousLineIndex.HasValue && previousLineIndex.Value != currentLineIndex;
                // Precedence reads as batchFull || (lineChanged && batchSize > 0), so a line
                // change never waits before the first target of a batch.
                if (batchFull || lineChanged && batchSize > 0) {
                    batchSize = 0;
                    if (comboSettings.BatchInterval > 0f) {
                        float accumulatedBatchTime = 0f;
                        while (accumulatedBatchTime < comboSettings.BatchInterval) {
                            // Frame deltas accumulate until the interval passes. Example: with an
                            // interval of 0.1 and frames of 0.016, six frames reach 0.096, so a
                            // seventh is needed, reaching 0.112.
                            accumulatedBatchTime += Task.Current.Delta;
                            foreach (var (waitingCoordinate, (waitingEffect, waitingItem)) in targets) {
                                if (!TryGetCell(waitingCoordinate, out var waitingCell) || droppedTargets.Contains(waitingCoordinate)) {
                                    continue;
                                }
                                float lockTime = colorDamagerSettings.LockFromFallingTimeBeforeDetonation;
                                // A target whose cell lost its item, or now holds a different item
                                // than the one recorded, is dropped for good. Its effect is hidden
                                // and it gets the after-detonation lock. The others stay held
                                // before detonation.
                                if (waitingCell.Item == null || !ReferenceEquals(waitingItem, waitingCell.Item)) {
                                    droppedTargets.Add(waitingCoordinate);
                                    waitingEffect?.RunAnimationAndDie(colorDamagerSettings.TargetEffectHideMarkerId);
                                    lockTime = colorDamagerSettings.LockFromFallingTimeAfterDetonation;
                                }
                                waitingCell.lockedFromFallingTimer = lockTime;
                            }
                            yield return null;
                        }
                    }
                }
                // Checking droppedTargets again catches targets dropped during the wait that just
                // ended. Remove returning false skips a coordinate already fired.
                if (targets.Remove(coordinate) && !droppedTargets.Contains(coordinate)) {
                    previousLineIndex = currentLineIndex;
                    batchSize++;
                    var cell = GetCell(coordinate);
                    target.effect?.RunAnimationAndDie(colorDamagerSettings.TargetEffectHideMarkerId);
                    UnAnimateItem(cell.Item);
                    if (!colorDamagerSettings.IsFlickeringItemVulnerable) {
                        cellRaceResolver.Free(coordinate, reserveByColorDamagerTag);
                        cell.state = CellState.Idle;
                    }
                    // The item breaks as a flash after DetonationAutoBreakTime. The cell is
                    // reserved with a fresh damage lock tag for the same time, so other damage
                    // cannot claim it meanwhile.
                    cell.AutoBreak(colorDamagerSettings.DetonationAutoBreakTime, damageReason, BreakType.Flash, spreadButter);
                    cellRaceResolver.TryReserve(cell.Coordinate, colorDamagerSettings.DetonationAutoBreakTime, lockTag);
                    cell.lockedFromFallingTimer = colorDamagerSettings.LockFromFallingTimeAfterDetonation;
                }
            }
        }

        /// <summary>
        /// Gives up with a warning when settings, the cell, the effect template or, in the end, an
        /// item is missing; effect and item are then null. For a bonus spawnKind, an empty cell or
        /// a plain cell is first given that bonus. A plain cell holds an unmodified, non-bonus item
        /// and is neither chained nor gravity-capped. Other spawn kinds animate the existing item.
        /// The cloned effect is colorized for marble colors and shown at the cell center in
        /// overlays.
        /// </summary>
        private bool TryCreateItemWithEffect(IntVector2 cellCoordinate, ItemKind destroyKind, ItemKind spawnKind, ColorDamagerSettings colorDamagerSettings, out Widget effect, out Item item) {
            if (colorDamagerSettings == null) {
                Log.Instance.Warning("Here is no color damager settings");
                effect = null;
                item = null;
                return false;
            }
            if (!TryGetCell(cellCoordinate, out var cell)) {
                Log.Instance.Warning(string.Format("Can't create an item in an invalid cell at {0}", cellCoordinate));
                effect = null;
                item = null;
                return false;
            }
            if (!BoardAnimsFrame.TryFind<Widget>(colorDamagerSettings.TargetEffectId, out var targetEffectTemplate)) {
                Log.Instance.Warning($"Effect template with id {colorDamagerSettings.TargetEffectId} doesn't exist");
                effect = null;
                item = null;
                return false;
            }
            // Grouping is (plain-item test) || Item == null. For an empty cell the
            // null-conditional modifier compares unequal to ModType.None, so the first operand
            // short-circuits without touching the item.
            if (cell.Item?.modifier == ModType.None && !cell.Item.IsBonus && !cell.IsChained &&  !cell.IsGravityCap || cell.Item == null) {
                if (spawnKind.IsBonus()) {
                    var newItemKind = spawnKind;
                    if (spawnKind.IsLineBonus()) {
                        // A line bonus becomes a horizontal or vertical bomb with even odds from
                        // the logic RNG.
                        newItemKind = Mathf.RandomBool(Toolbox.LogicRng) ? ItemKind.HorizontalBomb : ItemKind.VerticalBomb;
                    }
                    ReplaceItemKind(cell, newItemKind);
                }
            }
            if (cell.Item == null) {
                Log.Instance.Warning($"There is no item to create effect at {cellCoordinate}");
                effect = null;
                item = null;
                return false;
            }
            if (!spawnKind.IsBonus()) {
                AnimateItem(cell.Item, Board.GetItemAnimationWidgetId(cell.Item.kind), colorDamagerSettings.TargetAnimationId, BoardLayer.Items);
            }
            item = cell.Item;
            effect = targetEffectTemplate.Clone<Widget>();
            if (destroyKind.IsMarble()) {
                Colorize(effect, destroyKind);
            }
            effect.Position = CellCenter(cellCoordinate);
            effect.RunAnimation(colorDamagerSettings.TargetEffectShowMarkerId);
            effect.AddToNode(overlays);
            return true;
        }

        /// <summary>
        /// colorDamagerShade pairs a count of active damagers with the shade widget. Only the first
        /// damager creates the shade. Example: two overlapping damagers take the count 0→1, which
        /// creates it, then 1→2. The tuple is unpacked and written back because the locals are
        /// copies.
        /// </summary>
        private void ShowColorDamagerShade(ColorDamagerSettings colorDamagerSettings) {
            if (colorDamagerSettings == null || FinalCascadeActive) {
                return;
            }
            var (stackCounter, shadeWidget) = colorDamagerShade;
            if (stackCounter++ == 0) { // First ColorDamager shows shade
                shadeWidget = CreateEffect(colorDamagerSettings.FadeEffectId, BoardLayer.FlashShade);
                shadeWidget.Position = boardCenter;
                shadeWidget.RunAnimation(colorDamagerSettings.FadeEffectShowMarkerId);
            }
            colorDamagerShade = (stackCounter, shadeWidget);
        }

        /// <summary>
        /// Mirrors the show call under the same guards: the count drops, and only the damager that
        /// takes it to 0 plays the hide animation and removes the widget.
        /// </summary>
        private void HideColorDamagerShade(ColorDamagerSettings colorDamagerSettings) {
            if (colorDamagerSettings == null || FinalCascadeActive) {
                return;
            }
            var (stackCounter, shadeWidget) = colorDamagerShade;
            if (--stackCounter == 0) { // Last ColorDamager hides shade
                shadeWidget.RunAnimationAndDie(colorDamagerSettings.FadeEffectHideMarkerId);
            }
            colorDamagerShade = (stackCounter, shadeWidget);
        }

        /// <summary>
        /// Prepares a swapped flash bonus and queues its routine. A bonus partner becomes the spawn
        /// kind, and the color is left for the routine to choose. Otherwise the partner's kind
        /// becomes the color, and the spawn kind is ItemFlashBombKind. The swap partner is held
        /// from falling only for a non-bonus partner.
        /// </summary>
        private void FireFlashBonus(Cell cell, ItemKind kind, DamageReason reason, IntVector2 center, IntVector2 swapPair, SwapData swapData) {
            var settings = Match3GlobalEnvironment.Instance.BonusConfig.DiscoBallSettings;
            cell.ClearPendingDamage();
            cell.Item.dyingFlashBonus = true;
            cell.state = CellState.Idle;
            if (Match3GlobalEnvironment.Instance.Config.IsButterFillingByBonusSwap && TryGetCell(swapPair, out var swapCell) && CanPeekButterFrom(swapCell) && CanPutButterTo(cell)) {
                AnimateButterShowing(cell, (center - swapPair).ToDirection());
            }
            var ignoreCounting = kind.IsBonus();
            var modifiedDestroyKind = ignoreCounting ? ItemKind.None : kind;
            var modifiedSpawnKind = ignoreCounting ? kind : ItemKind.ItemFlashBombKind;
            if (modifiedDestroyKind != ItemKind.None) {
                // If that color is already being destroyed by another flash, None is passed on so
                // the routine settles a color at detonation. Otherwise the color is registered
                // here, before the routine starts.
                if (runningColorDamagers.Contains(modifiedDestroyKind)) {
                    modifiedDestroyKind = ItemKind.None;
                } else {
                    runningColorDamagers.Add(modifiedDestroyKind);
                }
            }
            // An item without a bonus widget gets a clone of the flash bomb widget, so the routine
            // always has a widget to colorize and animate.
            if (cell.Item.bonusWidget == null) {
                var w = ((Widget)BoardAnimsFrame)[Board.GetBonusWidgetId(ItemKind.ItemFlashBombKind)].Clone<Widget>();
                w.AddToNode(mechanicsContainer);
                cell.Item.bonusWidget = w;
            }
            cell.LockFromFalling(settings.LockFromFallingTimeBeforeDetonation);
            if (IsValidCell(swapPair) && !ignoreCounting) {
                GetCell(swapPair).LockFromFalling(settings.LockFromFallingTimeBeforeDetonation);
            }
            bool spreadButter = CanPeekButterFrom(cell);
            tasks.Add(FlashColorDamagerRoutine(cell.Coordinate, modifiedDestroyKind, modifiedSpawnKind, spreadButter, reason, swapPair, swapData));
            TutorialConditionDone?.Invoke();
        }

        /// <summary>
        /// Fires a flash bonus without a swap. An invalid coordinate does nothing. The color is
        /// always chosen at detonation by the routine.
        /// </summary>
        private void ForceFireFlashBonus(IntVector2 cellCoordinate) {
            if (!TryGetCell(cellCoordinate, out var cell)) {
                return;
            }
            var reason = new DamageReason("FireFlashBombOnItsOwn", null);
            var settings = Match3GlobalEnvironment.Instance.BonusConfig.DiscoBallSettings;
            cell.ClearPendingDamage();
            cell.Item.dyingFlashBonus = true;
            cell.state = CellState.Idle;
            cell.LockFromFalling(settings.LockFromFallingTimeBeforeDetonation);
            bool spreadButter = CanPeekButterFrom(cell);
            var modifiedDestroyKind = ItemKind.None;
            tasks.Add(ForcedFlashColorDamagerRoutine(cell.Coordinate, modifiedDestroyKind, spreadButter, reason));
        }

        /// <summary>
        /// Kills the cell with a combo-removal reason. If that leaves the cell Dying, its bonus
        /// widget, animation and item are removed at once instead of waiting. The cell ends Idle in
        /// every case.
        /// </summary>
        private void ComboDieImmediately(Cell cell, DamageReason parentDamage) {
            Die(cell, DamageReason.FromBonusComboRemoval(parentDamage), BreakType.Default, null);
            if (cell.state == CellState.Dying) {
                if (cell.Item != null) {
                    RemoveBonusWidget(cell.Item, null, null, null);
                    UnAnimateItem(cell.Item);
                }
                cell.Item = null;
            }
            cell.state = CellState.Idle;
        }

        /// <summary>
        /// When anim is given, the bonus widget is sped up by the named factor if one exists, and
        /// the removal animation's widget is returned; with no anim the result is null. A cell
        /// still swapping after Die is reset to Idle.
        /// </summary>
        private Widget ComboDieWithAnimation(Cell cell, string anim, string speedFactorName, DamageReason reason, Action onStartFalling = null) {
            Widget w = null;
            if (anim != null) {
                if (BoardSpeedFactors.TryGet(speedFactorName, out float factor)) {
                    BoardSpeedFactors.ApplyToVisual(cell.Item.bonusWidget, factor);
                }
                w = RemoveBonusWidget(cell.Item, anim, onStartFalling, null);
            }
            Die(cell, reason);
            if (CellStateExtensions.IsSwapping(cell.state)) {
                cell.state = CellState.Idle;
            }
            return w;
        }
    }
}
