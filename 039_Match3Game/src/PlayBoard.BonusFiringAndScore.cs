/*
 * Fires board bonuses (line, area bomb, kite, flash, mystery bag) and keeps the per-cell score
 * list that drives score pop-ups. FireBonus picks a handler from the item's kind or modifier, and
 * each handler breaks cells through AutoBreak with a DamageReason. Kite targets come from
 * GetCellsAvailableAsKiteTarget through TryPopNextKiteTarget; during the final cascade a stack of
 * preset targets filled by FireRemainingKites is used first. Scores go into cellScores through
 * AddScoreNew; RemoveCellScore can lift a cell's pending score onto DamageReason.AccumulatedScore,
 * and CommitAccumulatedScore later adds it back as one figure. The end-of-level routines fire the
 * remaining flashes and kites, then wait for a static field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common;
using Lime;
using Match3.Game.AdaptiveHints;
using Match3.Game.Common;
using Match3.Game.Common.Components;
using Match3.Game.Mechanics;

namespace Match3.Game
{
public partial class PlayBoard : Board, IPlayBoard, IMatch3BoardMonitorContext, IContextSeeker, IPlagueResolver, IMovingHardTrashResolver, ICellRaceResolver, ILinkedBrickResolver, ISyncLinkedBrickResolver, ISpawnerResolver, IColorDamagerResolver, IGoalsResolver, IMatch3EventReactionStrategy.IEnvironment
{
    /// <summary>
    /// Breaks both arms of the line from center, holds cells from falling, breaks the center and
    /// hides the bonus widget. With rotatedFX and an item present, the center's final break waits
    /// until the widget's animation stops; otherwise it happens at once.
    /// </summary>
    private void FireLineBonus(
        IntVector2 center,
        IntVector2 dir,
        bool butter = false,
        DamageReason reason = null,
        bool rotatedFX = false
    ) {
        // Reuses the flash damage instance at center when one matches IsFromLine; if none exists,
        // the reason is wrapped with FromLine.
        bool TryGetFlashDamageReason(out DamageReason outReason)
            => TryGetFlashDamageInstance(center, reason, DamageReason.IsFromLine, out outReason);

        // Prepare
        if (!TryGetFlashDamageReason(out DamageReason damageReason)) {
            damageReason = DamageReason.FromLine(reason);
        }

        var cell = Cells[center.X, center.Y];
        var item = cell.Item; // check for null in some places
        // Chooses between the fast and slow start-cell lock times and the HideFast or HideSlow
        // animation.
        bool fromBonus = DamageReason.IsFromBonus(reason, false);
        var settings = Match3GlobalEnvironment.Instance.BonusConfig.LineSettings;
        float cellBreakDelay = rotatedFX ? settings.LineRotationDelay : 0f; // rotated FX has a delay before appearing - especially for sync, so we need to adjust breaking of neighbouring cells

        // Action
        (var secondDirCornerCells, float secondDirBreakAnimDelay) = AutoBreakInDirection(center, dir, damageReason, butter, fromBonus, cellBreakDelay);
        (var firstDirCornerCells, float firstDirBreakAnimDelay) = AutoBreakInDirection(center, -dir, damageReason, butter, fromBonus, cellBreakDelay);
        // Declared here so that the local BreakSingle closure captures it; it is assigned before
        // either call to BreakSingle.
        BreakType breakType;

        // With cascade falling only the center is locked, for a fixed time. Otherwise both arms
        // and the center are locked for the longer of the two arm delays, so they release
        // together: for delays of 0.4 and 0.6, everything stays locked for 0.6.
        if (settings.CascadeFalling) {
            cell.LockFromFalling(fromBonus
                ? settings.FastLineBonusStartCellLockFallingTime
                : settings.SlowLineBonusStartCellLockFallingTime
            );
        } else {
            float maxBreakAnimDelay = Math.Max(firstDirBreakAnimDelay, secondDirBreakAnimDelay);
            LockFromFallInDirection(center, dir, secondDirCornerCells, maxBreakAnimDelay);
            LockFromFallInDirection(center, -dir, firstDirCornerCells, maxBreakAnimDelay);
            cell.LockFromFalling(maxBreakAnimDelay);
        }

        // Center cell is breaking
        breakType = dir.X == 0
            ? BreakType.LineHorizontalCenter
            : BreakType.LineVerticalCenter;
        cell.AutoBreak(settings.LineBonusStartCellBreakTime, damageReason, breakType, butter);

        // item was read before the center broke, so it is null only for an empty cell; in that
        // case only the immediate BreakSingle runs.
        if (item != null) {
            var kind = item.kind;
            // A blocker bomb reports the kind it was built on, not its own kind.
            if (kind == ItemKind.ItemBlockerBombKind) {
                kind = item.blockerBombBasisItemKind;
            }

            AddScore(
                center,
                Match3GlobalEnvironment.Instance.Config.FireLineBombScore,
                0,
                kind
            );

            // For example, fromBonus with rotatedFX gives "HideFastRotate", and neither flag gives
            // "HideSlow".
            string bonusAnimation = fromBonus ? "HideFast" : "HideSlow";
            bonusAnimation += rotatedFX ? "Rotate" : string.Empty;

            var bonusWidget = RemoveBonusWidget(
                item,
                bonusAnimation,
                () => {}
            );

            // The center's pending Cell score (0 if there is none) moves onto the damage reason,
            // so that CommitAccumulatedScore can show it as one number.
            if (bonusWidget != null) {
                damageReason.AccumulatedScore = RemoveCellScore(center);
                new LimeReferenceHelper<INumberAcceptor>(
                    new OnceCitronLifeCycleProvider(bonusWidget),
                    "PrimaryAudioSource",
                    ReferenceTargetPathTypeEnum.Relative,
                    false,
                    true,
                    string.Empty,
                    null,
                    null,
                    null
                );
            }

            // Accepts a null widget.
            FixLineBonusFrontPlane(bonusWidget);

            // The widget is unlinked only after its hide animation has stopped.
            bonusWidget
                ?.DefaultAnimation
                .ScheduleAssuredStopped(bonusWidget.Unlink);

            // Defers the center's final break until the rotated animation ends; the return skips
            // the immediate break below.
            if (rotatedFX) {
                bonusWidget?.DefaultAnimation.ScheduleAssuredStopped(() => { BreakSingle(center); });
                return;
            }
        }
        BreakSingle(center);

        // The center cell is broken at once with the line's damage.
        void BreakSingle(IntVector2 position) => Cells[position.X, position.Y].AutoBreak(0, damageReason, breakType, butter);
    }

    /// <summary>
    /// Moves each descendant whose Id ends with "_Front_Plane" to the line-bonus front layer. If no
    /// descendant matches, the whole widget moves there instead. A null widget is ignored.
    /// </summary>
    private void FixLineBonusFrontPlane(Widget widget) {
        if (widget != null) {
            bool found = false;
            foreach (var childWidget in widget.DescendantsOf<Widget>()) {
                if (childWidget.Id.EndsWith("_Front_Plane")) {
                    childWidget.Layer = BoardLayerResolver.Resolve(BoardLayer.LineBonusFront);
                    found = true;
                }
            }

            if (!found) {
                widget.Layer = BoardLayerResolver.Resolve(BoardLayer.LineBonusFront);
            }
        }
    }

    /// <summary>
    /// Takes the score stashed on the reason and clears it first, so a second commit adds nothing,
    /// then adds it as a Cell score at center. Returns null for a null reason, no stash, or a stash
    /// of 0 or less.
    /// </summary>
    private CellScore CommitAccumulatedScore(IntVector2 center, DamageReason damageReason) {
        if (damageReason != null && damageReason.AccumulatedScore.HasValue) {
            int score = damageReason.AccumulatedScore.Value;
            damageReason.AccumulatedScore = null;

            if (score > 0)
                return AddScoreNew(center, score, 0, ItemKind.None, CellScoreType.Cell);
        }

        return null;
    }

    /// <summary>
    /// Only a fired kind reaches the hint update and the report at the end. Invalid cells, empty
    /// cells and items that match no branch return early.
    /// </summary>
    void FireBonus(IntVector2 center, bool reportToGameScreen = true, BreakType breakType = BreakType.Default, DamageReason reason = null) {
        if (!IsValidCell(center))
            return;

        var cell = GetCell(center);
        var item = cell?.Item;
        if (item == null)
            return;

        ModType modifier = item.modifier;
        ItemKind mainKind = item.kind;

        // AreaBomb
        if (mainKind == ItemKind.AreaBomb) {
            // The kind passed on as the cause of the explosion depends only on whether the reason
            // comes from a flash.
            var reasonKind =
                DamageReason.IsFromFlash(reason, false) ?
                (ItemKind) (-10) : // Flash
                (ItemKind) (-16);

            ExplodeAreaBomb(center, item, false, reason, reasonKind);
        }
        // Line
        else if (mainKind.IsLineBonus()) {
            // When the break is not line-shaped, or rotation is off, the bonus fires along its own
            // axis: HorizontalBomb along Right, anything else along Down. Otherwise the axis
            // follows the incoming line's break type, and rotatedFX is set only when the bomb's
            // kind differs from that axis. For example, a VerticalBomb hit by a vertical line
            // fires along Right and rotates.
            if (!breakType.IsLine() || !Match3GlobalEnvironment.Instance.BonusConfig.LineSettings.RotateSequentialLine) {
                IntVector2 shift = mainKind == ItemKind.HorizontalBomb ? IntVector2.Right : IntVector2.Down;
                FireLineBonus(center, shift, false, reason);
            } else if (breakType.IsLineVertical()) {
                FireLineBonus(center, IntVector2.Right, false, reason, mainKind is ItemKind.VerticalBomb);
            } else if (breakType.IsLineHorizontal()) {
                FireLineBonus(center, IntVector2.Down, false, reason, mainKind is ItemKind.HorizontalBomb);
            }
        }
        // Kite TakeOff
        else if (mainKind == ItemKind.Kite) {
            // Butter is read from the cell before the takeoff explosion breaks it.
            bool butter = CanPeekButterFrom(cell);
            FireKiteTakeoffExplosion(center, false, reason, butter);
            FireKite(center, reason, ItemKind.None, false, null);
        }
        // Flash
        else if (mainKind == ItemKind.ItemFlashBombKind) {
            // The target is the board's major marble kind when the hit-based setting is on.
            // Otherwise it is the stored dyingFlashBonusKind, or a random marble kind on the board
            // when none is stored.
            bool majorMarbleByHit = Match3GlobalEnvironment.Instance.BonusConfig.DiscoBallSettings.SelectMajorItemKindFromBoardByHit;

            var targetKind = majorMarbleByHit
                ? GetMajorMarbleKindFromBoardForLightning()
                : item.dyingFlashBonusKind == ItemKind.None
                    ? GetRandomMarbleKindFromBoard(false)
                    : item.dyingFlashBonusKind;

            FireFlashBonus(cell, targetKind, reason, center, LogicBoard.InvalidCell, null);
        }
        // Mystery Box
        else if (modifier == ModType.MysteryBag) {
            OpenMysteryBag(center);
        } else {
            return;
        }

        // Firing a bonus that has an adaptive-hint target removes that target's missing-bonus
        // entry.
        if (BoardMonitor is not null && AdaptiveHintType.TryGetBonusTarget(item.kind, out var target)) {
            BoardMonitor.Change(editor => editor.MissingBonusTimes.Remove(target));
        }

        // Bonuses spawned by a flash raise OnFireBonusFromFlash instead of OnFireBonus.
        if (reportToGameScreen) {
            if (item.bonusSpawnedByFlash == null) {
                OnFireBonus?.Invoke(item, reason);
            }
            else {
                OnFireBonusFromFlash?.Invoke(item);
            }
        }
    }

    /// <summary>
    /// Explode always runs first. A null item still counts as one exploded bomb and then returns.
    /// Otherwise the hide animation is chosen: fast when the reason is a bonus, a shift toward the
    /// swipe for a bonus swipe, and a random explosion for anything else.
    /// </summary>
    private void ExplodeAreaBomb(IntVector2 center, Item item, bool butter = false, DamageReason reason = null, ItemKind bonusThatCausedIt = ItemKind.None) {
        bool fromBonus = DamageReason.IsFromBonus(reason, false);
        Explode(center, bonusThatCausedIt, butter, reason, fromBonus);

        if (item == null) {
            ExplodedAreaBombs += 1;
            return;
        }

        string animation;
        const string nodeId = "Bomb";
        string bonusId = nodeId;
        if (fromBonus) {
            animation = "HideFast";
            bonusId += "Fast";
        } else {
            const int maxTick = 3;

            if (DamageReason.IsFromBonusSwipe(reason, out Direction swipeDirection)) {
                animation = swipeDirection switch {
                    Direction.Left => "Shift_Left",
                    Direction.Right => "Shift_Right",
                    _ => "Shift_Center"
                };
            }
            else {
                // Any result other than 0 or 1 selects "Explode_2".
                int result = Mathf.RandomInt(maxTick);
                animation = result switch {
                    0 => "Explode",
                    1 => "Explode_1",
                    _ => "Explode_2"
                };
            }
        }

        // The speed factor is looked up under "Bomb", or "BombFast" when the reason is a bonus.
        if (BoardSpeedFactors.TryGet(bonusId, out float speedFactor)) {
            BoardSpeedFactors.ApplyToVisual(item.bonusWidget, speedFactor);
        }

        // Creates a widget at the cell center when the item has none, so the hide animation can
        // play.
        if (item.bonusWidget is null) {
            item.bonusWidget = BoardAnimsFrame[GetBonusWidgetId(ItemKind.AreaBomb)].Clone<Widget>();
            item.bonusWidget.AddToNode(mechanicsContainer);
            item.bonusWidget.Position = CellCenter(center);
        }

        RemoveBonusWidget(item, animation);

        AddScore(
            center,
            Match3GlobalEnvironment.Instance.Config.Fire3x3BombScore,
            0,
            item.kind
        );

        // The flag keeps the same item from raising ExplodedAreaBombs twice.
        if (!item.IsAreaBombScoreCounted) {
            ExplodedAreaBombs += 1;
            item.IsAreaBombScoreCounted = true;
        }
    }

    /// <summary>
    /// Opens a mystery bag by first choosing the blocker or bonus group, then a weighted spawn
    /// within that group. A group counts only if it has entries and a positive weight; with
    /// neither, the method throws.
    /// </summary>
    void OpenMysteryBag(IntVector2 pos) {
        MysteryBagSpawns ??= MysteryBagSpawnSet.FromContext(null);
        var spawnSet = MysteryBagSpawns;
        bool hasSpawnsOfBlockers = spawnSet.Spawns.Any(s => !MysteryBagHelpers.IsBonus(s.Item1)) && spawnSet.BlockerSpawnWeight > 0.0f;
        bool hasSpawnsOfBonuses = spawnSet.Spawns.Any(s => MysteryBagHelpers.IsBonus(s.Item1)) && spawnSet.BonusSpawnWeight > 0.0f;
        if (!hasSpawnsOfBlockers && !hasSpawnsOfBonuses) {
            throw new Lime.Exception("No blockers or bonuses in spawns for Mystery Box");
        }
        bool spawnBonus;
        if (hasSpawnsOfBlockers && hasSpawnsOfBonuses) {
            // With weights 3 (blocker) and 1 (bonus), the roll falls in [0, 4), and only rolls of
            // 3 or more pick a bonus.
            float randomNumber = Lime.Mathf.RandomFloat(0.0f, spawnSet.BlockerSpawnWeight + spawnSet.BonusSpawnWeight);
            spawnBonus = randomNumber >= spawnSet.BlockerSpawnWeight;
        } else {
            spawnBonus = hasSpawnsOfBonuses;
        }
        // Picks a weighted spawn by Item2 among the chosen group; a null result spawns nothing.
        var spawn = spawnSet.Spawns.Where(s => MysteryBagHelpers.IsBonus(s.Item1) == spawnBonus).RandomWeightedOrDefault(s => s.Item2);
        if (spawn != null) {
            ActivateMysteryBagSpawn(spawn.Item1, pos);
        }
    }

    /// <summary>
    /// Scans rows in order and keeps only eligible cells whose Accumulated value equals the highest
    /// seen so far; each entry maps to that cell's Local value. A cell is eligible when it exists,
    /// is not locked by a longboard, and has fewer scheduled kites than the damage it can still
    /// take.
    /// </summary>
    public Dictionary<IntVector2, int> GetCellsAvailableAsKiteTarget(ItemKind bonusKind, bool withButter, IEnumerable<GoalType> goalTypes) {
        int GetScheduledKiteCount(IntVector2 coordinate) => flyingKites.GetValueOrDefault(coordinate)?.Count ?? 0;

        int? maxScore = null;
        Dictionary<IntVector2, int> result = new Dictionary<IntVector2, int>();
        var valuenessMap = kiteAnalyzer.GetCellsValuenessMap(bonusKind, withButter, goalTypes);

        for (int y = 0; y < Height; y++) {
            for (int x = 0; x < Width; x++) {
                int cumulativeScore = valuenessMap[x, y].Accumulated;
                // While maxScore is null this comparison is false, so the first cells are always
                // examined.
                if (maxScore > cumulativeScore) {
                    continue;
                }

                IntVector2 coordinate = new IntVector2(x, y);
                if (!TryGetCell(coordinate, out Cell cell) || cell.isLockedByLongboard) {
                    continue;
                }

                bool hasMechanic = TryFindMechanic(coordinate, out IntVector2 mechanicCorner, out IMechanic mechanic);
                bool isCoverFold = hasMechanic && Match3.Game.Mechanics.MechanicFactory.IsCoverFold(mechanic);

                int scheduledKiteFlyCount = 0;
                {
                    // Kites already flying at any cell of the same mechanic count toward this
                    // cell. Infinity slices add the kites at every infinity-slice mechanic, cover
                    // folds add those at every fold in the group, and other mechanics add those at
                    // each of their part cells.
                    if (!hasMechanic) {
                        scheduledKiteFlyCount += GetScheduledKiteCount(coordinate);
                    }
                    else {
                        if (Match3.Game.Mechanics.MechanicFactory.IsInfinitySlices(mechanic)) {
                            foreach (var (inifinityCoordinate, infinityMechanic) in Mechanics) {
                                if (Match3.Game.Mechanics.MechanicFactory.IsInfinitySlices(infinityMechanic)) {
                                    scheduledKiteFlyCount += GetScheduledKiteCount(inifinityCoordinate);
                                }
                            }
                        }
                        else if (!isCoverFold) {
                            foreach (var (offset, _) in mechanic.Parts) {
                                IntVector2 candidate = mechanicCorner + offset;
                                scheduledKiteFlyCount += GetScheduledKiteCount(candidate);
                            }
                        }
                        else {
                            if (coverFoldManager.TryGetGroup(mechanic, out int group) && coverFoldManager.TryGetCoverFolds(group, out var groupedFolds)) {
                                foreach (var (mechanicCoordinate, mechanicRoot) in Mechanics) {
                                    if (groupedFolds.Contains(mechanicRoot)) {
                                        scheduledKiteFlyCount += GetScheduledKiteCount(mechanicCoordinate);
                                    }
                                }
                            }
                        }
                    }
                }

                int getPossibleDamageCount(IMechanic mechanic) => mechanic == null ? 0 : mechanic.GetCurrentPossibleDamageCount();

                // Damage capacity is the mechanic's own count; a cover fold stops there. Otherwise
                // underlays and galantine hit points are added, plus one for an empty cell or one
                // holding a marble, bonus or flash. A plain marble cell with no mechanic gives 1,
                // so a single scheduled kite rules it out.
                int currentPossibleMechanicDamageCount = getPossibleDamageCount(mechanic);
                if (!isCoverFold) {
                    if (Underlays.TryGetValue(coordinate, out var underlays)) {
                        currentPossibleMechanicDamageCount += underlays.Sum(getPossibleDamageCount);
                    }

                    currentPossibleMechanicDamageCount += cell.GetGalantineHitPoints();

                    if (cell.Item == null || cell.Item.IsMarble || cell.Item.IsBonusOrFlash) {
                        currentPossibleMechanicDamageCount++;
                    }
                }

                if (scheduledKiteFlyCount >= currentPossibleMechanicDamageCount) {
                    continue;
                }

                // A higher Accumulated value discards the earlier cells, and an equal one adds to
                // them. For values 5, 7, 7 in scan order, the result holds the last two cells.
                if (!maxScore.HasValue || maxScore.Value < cumulativeScore) {
                    maxScore = cumulativeScore;
                    result.Clear();
                }

                result[coordinate] = valuenessMap[x, y].Local;
            }
        }

        return result;
    }

    /// <summary>
    /// Launches one kite at a popped target and, if the double-kite booster is active and the
    /// settings allow doubling, a second one at another popped target. The second kite uses the
    /// single-kite takeoff config and carries the bonus only when DoubledWithBonus is set.
    /// </summary>
    void FireKite(IntVector2 center, DamageReason reason, ItemKind withBonus, bool forceButter, KiteBonusSettings.TakeoffSettings takeoffSettings = null) {
        bool butter = forceButter || CanPeekButterFrom(GetCell(center));

        if (!TryPopNextKiteTarget(center, withBonus, butter, out _, out IntVector2 targetFirst, out bool isTargetFirstSpecial)) {
            return;
        }

        var takeoffConfig = Match3GlobalEnvironment.Instance.BonusConfig.KiteSettings.SingleKiteTakeoff;
        if (takeoffSettings is null)
            takeoffSettings = takeoffConfig;

        DestroyCellWithKite(center, targetFirst, withBonus, forceButter, isTargetFirstSpecial, takeoffSettings, reason);

        // If no second target remains, only the first kite flies.
        if (DoubleKiteBoosterActive && takeoffSettings.DoubledByPowerUp) {
            if (!TryPopNextKiteTarget(center, withBonus, butter, out _, out IntVector2 targetSecond, out bool isTargetSecondSpecial)) {
                return;
            }

            var secondBonus = takeoffSettings.DoubledWithBonus
                ? withBonus
                : ItemKind.None;

            DestroyCellWithKite(center, targetSecond, secondBonus, forceButter, isTargetSecondSpecial, takeoffConfig, reason);
        }
    }

    /// <summary>
    /// Final-cascade targets on the stack take priority and are marked special. Otherwise the
    /// method takes the board's best cells: none gives false, and a single one is returned
    /// directly.
    /// </summary>
    private bool TryPopNextKiteTarget(IntVector2 source, ItemKind bonus, bool withButter,
        out ISet<IntVector2> allTargetCandidates, out IntVector2 target, out bool isSpecial) {

        ISet<IntVector2> CreateSetFrom(IntVector2 coordinate) => new HashSet<IntVector2> { coordinate };

        if (FinalCascadeActive && kitesWinCascadeTargets.TryPop(out target)) {
            allTargetCandidates = CreateSetFrom(target);
            isSpecial = true;
            return true;
        }

        isSpecial = false;

        Dictionary<IntVector2, int> options = GetCellsAvailableAsKiteTarget(bonus, withButter, GetGoalTypes(true));

        // No targets available
        if (options.Count == 0) {
            target = default(IntVector2);
            allTargetCandidates = null;
            return false;
        }

        if (options.Count == 1) {
            target = options.Keys.First();
            allTargetCandidates = CreateSetFrom(target);
            return true;
        }

        bool checkForWeight = Match3GlobalEnvironment.Instance.BonusConfig.KiteSettings.PreferHighWeightedCellWhenWithBonus;
        // For a kite carrying a bonus, when the preference is on, only the options with the
        // highest weight stay; for example, {a:2, b:5, c:5} leaves {b, c}. The target is then
        // drawn at random from the candidates.
        if (checkForWeight && bonus.IsBonus()) {
            int maxValue = int.MinValue;
            allTargetCandidates = new HashSet<IntVector2>();
            foreach (var (coordinate, weight) in options) {
                if (maxValue <= weight) {
                    if (maxValue < weight) {
                        maxValue = weight;
                        allTargetCandidates.Clear();
                    }

                    allTargetCandidates.Add(coordinate);
                }
            }
        }
        else {
            allTargetCandidates = options.Keys.ToHashSet();
        }

        target = allTargetCandidates.GetRandom();
        return true;
    }

    /// <summary>
    /// Plays the takeoff effect and disposes of it once its animation stops. It then damages the
    /// takeoff cell and, unless a flash caused it while around-damage is off, its prime-direction
    /// neighbours, plus the diagonals when diagonalsToo is set.
    /// </summary>
    void FireKiteTakeoffExplosion(IntVector2 pos, bool diagonalsToo, DamageReason reason, bool butter) {
        bool isHardWallStopBonuses = Match3GlobalEnvironment.Instance.Config.IsHardWallStopBonuses;
        bool dealDamageAroundWhenActivatedByFlash = Match3GlobalEnvironment.Instance.BonusConfig.KiteSettings.DealsDamageAroundWhenActivatedByFlash;
        string effectName = diagonalsToo ? "KiteBombExp" : "KiteExp";

        var explodeEffectWidget = CreateEffect(effectName, BoardLayer.KiteTakeoffExplosion);
        explodeEffectWidget.Position = CellCenter(pos);
        explodeEffectWidget.RunAnimation("KiteStart").SubscribeStopped(explodeEffectWidget.UnlinkAndDispose);
        ICellRaceLockTag lockTag = CellRaceLockTag.CreateForDamage();

        if (!TryGetFlashDamageInstance(pos, reason, DamageReason.IsFromKiteTakeOff, out DamageReason damageReason)) {
            damageReason = DamageReason.FromKiteTakeOff(reason);
        }

        // The takeoff cell's score moves onto the reason and is committed after
        // 0.3 s, also used here as the lock time, so the whole explosion shows
        // as a single number.
        damageReason.AccumulatedScore = RemoveCellScore(pos);

        List<IntVector2> relativeDamagePositions = new List<IntVector2>(9) { IntVector2.Zero};

        var wasFlashReaction = DamageReason.IsFromFlash(reason, false);
        if (dealDamageAroundWhenActivatedByFlash || !wasFlashReaction) {
            // Calculate directions
            relativeDamagePositions.AddRange(Toolbox.PrimeDirections);

            if (diagonalsToo) {
                relativeDamagePositions.AddRange(DirectionHelpers.AllDiagonals.Select(DirectionHelpers.ToIntVector));
            }
        }

        // An offset that points through a wall damages the wall at the source cell. When hard
        // walls stop bonuses, the neighbour past the wall is skipped. Offsets with no direction
        // skip the wall check.
        foreach (var relativePosition in relativeDamagePositions) {
            var dir = DirectionHelpers.ToDirection(relativePosition);
            if (dir != Direction.Undefined && IsWallInDirection(pos, dir)) {
                const float effectDuration = 0.05f;
                GetCellSafe(pos)
                    ?.AutoBreakIntercellular(effectDuration, damageReason, dir, BreakType.Default);

                if (isHardWallStopBonuses)
                    continue;
            }

            // Skips missing cells, cells locked by a longboard, and cells that cannot be reserved
            // for 0.05 s under this explosion's shared lock tag.
            if (!TryGetCell(pos + relativePosition, out var cell) || cell.isLockedByLongboard || !cellRaceResolver.TryReserve(cell.Coordinate, 0.05f, lockTag))
                continue;

            cell.LockFromFalling(0.3f);
            cell.AutoBreak(0.05f, damageReason, BreakType.KiteTakeOff, butter);
        }

        softTasks.Add(Task.Delay(0.3f, () => { CommitAccumulatedScore(pos, damageReason); }), null);
    }

    private void AddScore(IntVector2 xy, int count,
        int combo = 0, ItemKind color = ItemKind.None, CellScoreType type = CellScoreType.Cell) {

    }

    /// <summary>
    /// Returns null for a count of 0 or less. Otherwise the count is multiplied, added to Score,
    /// and merged into an existing entry with the same coordinate and type. Example: with a
    /// multiplier of 2, a count of 30 adds 60, and an existing entry of 40 becomes 100. The entry
    /// keeps the larger combo and takes the new color only when it is non-negative.
    /// </summary>
    private CellScore AddScoreNew(IntVector2 xy, int count,
        int combo = 0, ItemKind color = ItemKind.None, CellScoreType type = CellScoreType.Cell) {
        if (count <= 0)
            return null;

        count *= ScoreMultiplier;

        Score += count;

        foreach (var effect in cellScores) {
            if (effect.coord == xy && effect.type == type) {
                effect.score += count;
                effect.combo = Math.Max(effect.combo, combo);
                if ((int) color >= 0)
                    effect.color = color;

                return effect;
            }
        }

        var cellScore = new CellScore {
            coord = xy,
            score = count,
            combo = combo,
            color = color,
            type = type
        };

        cellScores.Add(cellScore);

        return cellScore;
    }

    /// <summary>
    /// Removes only the first Cell-type entry at xy and returns its score, or 0 when there is none.
    /// </summary>
    private int RemoveCellScore(IntVector2 xy) {
        for (var index = 0; index < cellScores.Count; index++) {
            var cellScore = cellScores[index];
            if (cellScore.coord == xy && cellScore.type == CellScoreType.Cell) {
                cellScores.RemoveAt(index);
                return cellScore.score;
            }
        }

        return 0;
    }

    private void AddScore(int x, int y, int count, int combo = 0, ItemKind color = ItemKind.None, CellScoreType type = CellScoreType.Cell) {
        AddScore(new IntVector2(x, y),
            count,
            combo,
            color, type);
    }

    private CellScore AddScoreNew(int x, int y, int count, int combo = 0, ItemKind color = ItemKind.None, CellScoreType type = CellScoreType.Cell) {
        return AddScoreNew(new IntVector2(x, y),
            count,
            combo,
            color, type);
    }

    /// <summary>
    /// Fewer than three marbles give no score, but every count is still added to
    /// comboMarbleCounter. Four marbles with an ItemScore of 10 give 40. A non-negative
    /// comboCounter is incremented and passed as the combo; a negative one passes 0.
    /// </summary>
    private void AddScoreByMarbleCount(int x, int y, int count, ItemKind color) {
        int score = 0;
        if (count >= 3)
            score = ItemScore * count;


        if (score > 0) {
            // The match sound uses the marble color, or a fixed fallback kind for anything else.
            playMatchSoundOfType = color.IsMarble() ? color : (ItemKind) (-16);
            if (comboCounter >= 0) {
                comboCounter++;
                AddScoreNew(x, y, score, comboCounter, color);
            }
            else {
                AddScoreNew(x, y, score, 0, color);
            }
        }

        comboMarbleCounter += count;
    }

    public void AddScoreGeneric(int count) {}
    public void AddScoreGeneric(int count, Vector2 pos) {}

    /// <summary>
    /// Time-bonus items that are not bonuses and have no modifier become area bombs and lose the
    /// flag. A montpensier flag is cleared and its fade-out timer started.
    /// </summary>
    public void TurnAllTimeBonusesToAreaBombs() {
        for (int x = 0; x < Width; x++) {
            for (int y = 0; y < Height; y++) {
                Cell cell = Cells[x, y];

                if (cell != null && cell.Item != null && cell.Item.timeBonus &&
                    !cell.Item.IsBonus && cell.Item.modifier == ModType.None) {
                    cell.Item.kind = ItemKind.AreaBomb;
                    cell.Item.timeBonus = false;
                }

                if (cell != null && cell.Item != null && cell.Item.montpensier) {
                    cell.Item.montpensier = false;
                    cell.Item.montpensierFadeOutTimer = MontpensierFadeTime;
                }
            }
        }
    }

    /// <summary>
    /// Yields once per frame, refreshing the last-activity time, until IsFieldStatic2 holds and no
    /// idle steps remain.
    /// </summary>
    public IEnumerator<object> WaitForFieldStaticRoutine() {
        while (!IsFieldStatic2() || HasIdleSteps()) {
            UpdateLastSignificantActivity();
            yield return null;
        }
    }

    /// <summary>
    /// Breaks each auto-fireable flash after 0.01 s and calls handled once for each one, then
    /// yields the wait routine unless skipWaiting is set.
    /// </summary>
    IEnumerator<object> FireRemainingFlashBonuses(Action handled, bool skipWaiting) {
        foreach (Cell cell in EnumerateCells()) {
            if (CanAutoFirePowerUp(cell) && cell.Item.kind == ItemKind.ItemFlashBombKind) {
                cell.AutoBreak(0.01f, DamageReason.FromWinCascadeFirework(), BreakType.Default, false);
                handled?.Invoke();
            }
        }

        yield return skipWaiting ? null : WaitForFieldStaticRoutine();
    }

    /// <summary>
    /// Collects the kites, and records a priority for area and line bombs among the other cells
    /// through GetBonusPriority.
    /// </summary>
    IEnumerator<object> FireRemainingKites(Action handled, bool skipWaiting) {
        List<(IntVector2, int)> bigBonusesCoordinates = new List<(IntVector2, int)>();
        List<IntVector2> kiteCoordinate = new List<IntVector2>();
        foreach (Cell cell in EnumerateCells()) {
            if (CanAutoFirePowerUp(cell) && cell.Item.kind == ItemKind.Kite) {
                kiteCoordinate.Add(cell.Coordinate);
            }
            else {
                GetBonusPriority(cell, ref bigBonusesCoordinates,
                    new[] {
                        ItemKind.AreaBomb,
                        ItemKind.HorizontalBomb,
                        ItemKind.VerticalBomb
                    });
            }
        }

        // Pushed in ascending priority, so the highest Item2 is popped first by
        // TryPopNextKiteTarget. The targets are pushed before any kite breaks, so the kites find
        // them.
        foreach (var bonus in bigBonusesCoordinates.OrderBy(c => c.Item2).ToList()) {
            kitesWinCascadeTargets.Push(bonus.Item1);
        }

        // Re-reads each cell by coordinate before breaking it, then calls handled once per kite.
        foreach (var cellCoordinate in kiteCoordinate) {
            if (TryGetCell(cellCoordinate, out var cell)) {
                cell.AutoBreak(0.01f, DamageReason.FromWinCascadeFirework(), BreakType.Default, false);
                handled?.Invoke();
            }
        }

        yield return skipWaiting ? null : WaitForFieldStaticRoutine();
    }
}
}
