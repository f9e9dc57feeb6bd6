/*
 * Carries out the cross-hammer power-up, which hits one cell and sends projectiles in four
 * directions. PowerUpRoutine plays a hit effect over the target cell and keeps the cell reserved
 * and idle-locked until the hit marker's frame, then calls OnHit. OnHit breaks the target cell
 * and, for each direction, BreakCellsOnForceWay walks the board, queues delayed break actions and
 * gets a projectile sized to the walked distance. All queued actions run only after the four walks
 * are done, because each action reads the projectile timings that its walk assigns at the end.
 * Each step in the effect setup that fails logs an error, removes any effect already created, and
 * applies the hit at once.
 */
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common;
using Lime;
using Match3.Game.Common.Components.PowerUps.Settings;
using Match3.Game.Mechanics;

namespace Match3.Game.Common.Components.PowerUps
{
    public class CrossHammer: PowerUp
    {
        /// <summary>
        /// One static tag is shared by every reservation this power-up makes, so it frees only what
        /// it reserved itself.
        /// </summary>
        private static readonly ICellRaceLockTag reserveByCrossHammerTag = CellRaceLockTag.CreateForDamage();
        private readonly CrossHammerSettings uniqueSettings;

        public CrossHammer(CrossHammerSettings settings, IPowerUpProvider provider)
            : base(settings, provider)
        {
            uniqueSettings = settings;
        }

        /// <summary>
        /// Only an idle, unsqueezed, unreserved cell that no walker targets can be picked.
        /// </summary>
        public override bool IsAvailableToInteractWith(Cell cell)
        {
            return !cell.isSqueezed
                && !Provider.IsCellReserved(cell.Coordinate)
                && cell.state == CellState.Idle
                && !cell.Content.IsWalkerTarget();
        }

        protected override IEnumerator<object> PowerUpRoutine(Cell[] cells)
        {
            // With no cells, OnHit only logs an error.
            if(cells.Length == 0)
            {
                OnHit(cells);
                yield break;
            }

            var cell = cells[0];

            if(!Provider.GetOverlayEffectById(uniqueSettings.HitEffectId, out var effect))
            {
                Log.Instance.Error($"Effect with id {uniqueSettings.HitEffectId} is missed");
                OnHit(cell);
                yield break;
            }

            effect.Position = Provider.CellCenter(cell.Position);
            effect.Layer = Match3GlobalEnvironment.Instance.PowerUpEffectLayer;

            var hitAnimationIsPlaying = effect.Animations.TryFind(uniqueSettings.HitAnimationId, out var animation);
            if(!hitAnimationIsPlaying)
            {
                Log.Instance.Error($"Animation with id {uniqueSettings.HitAnimationId} can't start");
                effect.UnlinkAndDispose();
                OnHit(cell);
                yield break;
            }

            var markerIsFound = animation.TryRun(uniqueSettings.HitStartMarkerId);
            if(!markerIsFound)
            {
                Log.Instance.Error($"Marker with id {uniqueSettings.HitStartMarkerId} is missed");
                effect.UnlinkAndDispose();
                OnHit(cell);
                yield break;
            }

            if(!string.IsNullOrEmpty(uniqueSettings.BoardEffectId))
            {
                Provider.FireBoardEffect(uniqueSettings.BoardEffectId);
            }

            if(!animation.Markers.TryFind(uniqueSettings.HitMarkerId, out var hitMarker))
            {
                Log.Instance.Error($"Marker with id {uniqueSettings.HitMarkerId} is missed");
            }
            else
            {
                // During the wind-up the cell is held so that nothing falls into it or changes it
                // before the hit frame.
                var reserved = false;
                if(Provider.TryReserveCell(cell.Coordinate, reserveByCrossHammerTag))
                {
                    cell.LockFromFalling();
                    cell.state = CellState.LockedByPowerUp;
                    reserved = true;
                }

                // Waits one frame per iteration until the animation reaches the hit marker.
                while(animation.Frame < hitMarker.Frame)
                {
                    yield return null;
                }

                // The reservation is released before OnHit, which reserves the cell again with a
                // timed fall lock.
                if(reserved)
                {
                    Provider.FreeCell(cell.Coordinate, reserveByCrossHammerTag);
                    cell.state = CellState.Idle;
                    cell.lockedFromFallingTimer = 0f;
                }
            }

            OnHit(cell);
            // Yielding the animation waits for it to finish before the effect is disposed.
            yield return animation;
            effect.UnlinkAndDispose();
        }

        private void OnHit(params Cell[] cells)
        {
            if(cells.Length == 0)
            {
                Log.Instance.Error("There is no valid cells to interact with");
                return;
            }

            var cell = cells[0];
            var damageReason = DamageReason.FromCrossHammer();

            var startCellLockFallingTime = uniqueSettings.StartCellLockFallingTime;
            const float breakDelay = 0.01f;

            // The 0.01 second break delay and the start-cell fall lock apply only if the cell can
            // be reserved; the four directional sweeps run either way.
            if(Provider.TryReserveCell(cell.Coordinate, startCellLockFallingTime, reserveByCrossHammerTag))
            {
                cell.AutoBreak(breakDelay, damageReason);
                cell.LockFromFalling(startCellLockFallingTime);
            }

            var breakCellsActions = new List<System.Action>();

            // Butter spreads along the paths only when the start cell has butter and can accept
            // it.
            var hasButter = cell.hasButter && cell.CanSpreadButterHere();
            breakCellsActions.AddRange(BreakCellsOnForceWay(cell.Position, damageReason, hasButter, Direction.Up, out var upProjectile));
            breakCellsActions.AddRange(BreakCellsOnForceWay(cell.Position, damageReason, hasButter, Direction.Right, out var rightProjectile));
            breakCellsActions.AddRange(BreakCellsOnForceWay(cell.Position, damageReason, hasButter, Direction.Down, out var downProjectile));
            breakCellsActions.AddRange(BreakCellsOnForceWay(cell.Position, damageReason, hasButter, Direction.Left, out var leftProjectile));

            // The list is empty when no direction produced a projectile, since a walk without one
            // returns no actions.
            if(breakCellsActions.Count == 0)
            {
                return;
            }

            foreach(var breakCellAction in breakCellsActions)
            {
                breakCellAction();
            }

            var startPosition = Provider.CellCenter(cell.Position);

            // A null projectile means that direction was skipped; otherwise the projectile is
            // attached to the board, run from the hit cell's centre, and disposed when its
            // animation stops or fails to start.
            void RunProjectile(Projectile projectile)
            {
                if(projectile == null)
                {
                    return;
                }

                Provider.AttachEffectToBoard(projectile.Visual);
                if(projectile.TryRun(startPosition, false, out var animation))
                {
                    animation.ScheduleAssuredStopped(projectile.Dispose);
                }
                else
                {
                    Log.Instance.Error($"Effect with id {uniqueSettings.ProjectileEffectId} is missed");
                    projectile.Dispose();
                }
            }

            RunProjectile(upProjectile);
            RunProjectile(rightProjectile);
            RunProjectile(downProjectile);
            RunProjectile(leftProjectile);
        }

        /// <summary>
        /// Walks outward from startPosition and returns actions that break each cell and cell
        /// border on the way, timed by the projectile's per-step durations. The walk stops at the
        /// board edge, at a hard-wall border when the config makes hard walls stop bonuses, or
        /// after a cell the projectile cannot pass. The actions must not run before this method
        /// returns, because they index time, which is replaced by the real durations only at the
        /// end.
        /// </summary>
        private IEnumerable<System.Action> BreakCellsOnForceWay(
            IntVector2 startPosition,
            DamageReason damageReason,
            bool hasButter,
            Direction direction,
            out Projectile projectile)
        {
            // When true, hard-wall borders are damaged but do not stop the walk.
            var walkThrough = !Match3GlobalEnvironment.Instance.Config.IsHardWallStopBonuses;
            IntVector2 vectorDirection;

            var actions = new List<System.Action>();
            var distance = 0;
            // A placeholder; the closures capture the variable itself, so they read the durations
            // assigned just before returning.
            var time = new float[0];

            // Checks whether any valid cell lies further along the direction before the board
            // edge, so the walk can step across holes.
            bool GoChangingTimeByValue(IntVector2 pos, IntVector2 dir)
            {
                do
                {
                    pos += dir;
                    if(!Provider.IsCellWithinBoard(in pos))
                    {
                        return false;
                    }
                } while (!Provider.IsValidCell(pos));

                return true;
            }

            var intercellularIsAHardWall = false;

            vectorDirection = direction.ToIntVector();
            var checkingPosition = startPosition;

            var breakAttribute = direction == Direction.Up
                ? BreakType.CrossHammerUp
                : direction == Direction.Down
                    ? BreakType.CrossHammerDown
                    : direction == Direction.Left
                        ? BreakType.CrossHammerLeft
                        : direction == Direction.Right
                            ? BreakType.CrossHammerRight
                            : BreakType.Default;

            while(true)
            {
                // A border found before stepping uses the current distance, so the border nearest
                // the start cell uses time[0].
                var hasIntercellular = Provider.TryFindIntercellularInDirection(checkingPosition, direction, out var intercellularPosition, out var intercellular);
                if(hasIntercellular)
                {
                    var savedCnt = distance;
                    actions.Add(
                        () =>
                        {
                            Provider.GetCell(intercellularPosition).AutoBreakIntercellular(time[savedCnt], damageReason, intercellular.Anchor, breakAttribute);
                        });

                    // A hard wall that stops the walk is still damaged, since its action was
                    // already queued.
                    if(!walkThrough && MechanicFactory.IsHardWall(intercellular))
                    {
                        intercellularIsAHardWall = true;
                        break;
                    }
                }

                checkingPosition += vectorDirection;

                if(!Provider.IsValidCell(checkingPosition))
                {
                    // A hole with no valid cell beyond it ends the walk; otherwise the hole counts
                    // as one step and the walk continues.
                    if(!GoChangingTimeByValue(checkingPosition, vectorDirection))
                    {
                        break;
                    }

                    distance++;
                    continue;
                }

                distance++;
                var currentCell = Provider.GetCell(checkingPosition);

                var butter = currentCell.CanSpreadButterHere();
                // Once a cell on the path with butter is reached, each later cell that can take
                // butter gets it.
                if(!hasButter && currentCell.hasButter && butter)
                {
                    hasButter = true;
                }

                var savedButter = hasButter && butter;
                // A cell holding an item with autoDestroyBonus is not broken but does not stop the
                // walk.
                if(currentCell.Item == null || !currentCell.Item.autoDestroyBonus)
                {
                    // Distance was increased first, so the first cell after the start cell uses
                    // time[1].
                    var savedCnt = distance;
                    var cellPos = checkingPosition;
                    actions.Add(
                        () =>
                        {
                            var duration = time[savedCnt];
                            var normalizationTime = time[time.Length - 1];

                            // Horizontal paths lock falling for the setting's own time, plus the
                            // step's delay when CascadeFalling is set; vertical paths lock until
                            // the last step's time.
                            if(direction.IsHorizontal())
                            {
                                normalizationTime = uniqueSettings.CascadeFalling
                                    ? uniqueSettings.DamagedCellLockFallingTime + duration
                                    : uniqueSettings.DamagedCellLockFallingTime;
                            }

                            if(Provider.TryReserveCell(
                                currentCell.Coordinate,
                                normalizationTime,
                                reserveByCrossHammerTag))
                            {
                                currentCell.AutoBreak(duration, damageReason, breakAttribute, savedButter);
                                currentCell.LockFromFalling(normalizationTime);
                            }

                            // Swapping the direction's components gives the perpendicular
                            // neighbours; for direction (0,1) they are (X+1,Y) and (X-1,Y), and
                            // each shakes away from the path for the step's delay.
                            var neighborCellPos = new IntVector2(cellPos.X + vectorDirection.Y, cellPos.Y + vectorDirection.X);
                            if(Provider.IsValidCell(neighborCellPos))
                            {
                                var neighborCell = Provider.GetCell(neighborCellPos);
                                neighborCell.ShakeEffectForce = (neighborCellPos - cellPos).ToVector2();
                                neighborCell.ShakeEffectTimer = duration;
                            }

                            neighborCellPos = new IntVector2(cellPos.X - vectorDirection.Y, cellPos.Y - vectorDirection.X);
                            if(Provider.IsValidCell(neighborCellPos))
                            {
                                var neighborCell = Provider.GetCell(neighborCellPos);
                                neighborCell.ShakeEffectForce = (neighborCellPos - cellPos).ToVector2();
                                neighborCell.ShakeEffectTimer = duration;
                            }
                        });
                }

                // A cell the projectile cannot pass is still broken, since its action was queued
                // above.
                if(!CanPassThrough(currentCell))
                {
                    intercellularIsAHardWall = true;
                    break;
                }
            }

            var scope = intercellularIsAHardWall;
            // Long fly mode asks for distance 0 only when no wall or brick stopped the walk;
            // otherwise the count is clamped, so 3 steps with bounds (2, 5) gives 4.
            if(uniqueSettings.IsLongFlyMode && !scope)
            {
                distance = 0;
            }
            else
            {
                var (min, max) = uniqueSettings.GetProjectileBounds();
                distance = Mathf.Clamp(distance + 1, min, max);
            }


            // Without a projectile the direction does nothing: the queued actions are dropped.
            if(!Provider.TryGetProjectile(uniqueSettings.ProjectileEffectId, distance, direction, out projectile))
            {
                return Enumerable.Empty<System.Action>();
            }

            time = projectile.GetDurations(false);
            return actions;
        }

        /// <summary>
        /// Hard bricks stop the projectile unless the settings let it pass through them.
        /// </summary>
        private bool CanPassThrough(Cell cell)
        {
            if(uniqueSettings.IsProjectilePassThroughHardBrick)
            {
                return true;
            }

            return !cell.IsHardBrick;
        }
    }
}
