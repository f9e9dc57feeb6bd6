/*
 * Carries out the single-cell hammer power-up. IsAvailableToInteractWith allows only idle,
 * unreserved cells holding an item, pad or blocker, minus several protected cases. PowerUpRoutine
 * plays the hit effect over the cell, or over its mechanic centre, and holds the cell reserved and
 * fall-locked until the hit marker frame. OnHit then applies one shovel break with a timed fall
 * lock. Each step in the effect setup that fails logs an error, removes any effect already
 * created, and applies the hit at once.
 */
using System.Collections.Generic;
using Cyvinix.Core1.Common;
using Lime;
using Match3.Game.Common.Components.PowerUps.Settings;
using Match3.Game.Mechanics;

namespace Match3.Game.Common.Components.PowerUps
{
    public class Hammer : PowerUp
    {
        /// <summary>
        /// One static tag is shared by every hammer reservation, so the hammer frees only its own
        /// locks.
        /// </summary>
        private static readonly ICellRaceLockTag reserveByHammerTag = CellRaceLockTag.CreateForDamage();
        private readonly HammerSettings uniqueSettings;

        public Hammer(HammerSettings settings, IPowerUpProvider provider)
            : base(settings, provider)
        {
            uniqueSettings = settings;
        }

        public override bool IsAvailableToInteractWith(Cell cell)
        {
            if(Provider.IsCellReserved(cell.Coordinate))
            {
                return false;
            }

            var isPad = cell.Content.IsPad();
            // A cornerstone item is protected only when it is unblocked, not on a pad and not in a
            // bubble.
            var isCornerstone = cell.Item?.kind == ItemKind.ItemCornerstoneKind && cell.blocked == 0 && !isPad && !cell.Content.IsBubble();
            var isMaxWaffle = cell.IsWaffle && cell.IsWaffleFull;
            var isDesert = cell.blocked == CellBlocker.DeepDesert;
            // Excludes sync-linked bricks that shovel damage cannot currently hit.
            var isLinkForMechanicWithLevelLimit = cell.Content.IsSyncLinkedBrick() && !cell.Content.CanHit(DamageReason.FromShovel());

            // An empty cell with no pad, blocker or item is never a target.
            if(!(isPad || cell.blocked != 0 || cell.Item != null))
            {
                return false;
            }

            return !cell.isSqueezed
                && !isDesert
                && !isMaxWaffle
                && !isCornerstone
                && cell.blocked != CellBlocker.Lock
                && !isLinkForMechanicWithLevelLimit
                && cell.state == CellState.Idle
                && !cell.Content.IsWalkerTarget();
        }

        protected override IEnumerator<object> PowerUpRoutine(Cell[] cells)
        {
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

            // The effect sits on the cell centre for an empty-cell mechanic, and on the mechanic's
            // centre otherwise.
            effect.Position = cell.Content.IsEmptyCellMechanic()
                ? Provider.CellCenter(cell.Position)
                : Provider.MechanicCenter(cell.Position);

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
                // Holds the cell idle-locked until the hit frame so nothing falls into it before
                // the blow lands.
                var reserved = false;
                if(Provider.TryReserveCell(cell.Coordinate, reserveByHammerTag))
                {
                    cell.LockFromFalling();
                    cell.state = CellState.LockedByPowerUp;
                    reserved = true;
                }

                while(animation.Frame < hitMarker.Frame)
                {
                    yield return null;
                }

                // Released before OnHit so that OnHit can reserve the cell again with a timed
                // lock.
                if(reserved)
                {
                    Provider.FreeCell(cell.Coordinate, reserveByHammerTag);
                    cell.lockedFromFallingTimer = 0f;
                    cell.state = CellState.Idle;
                }
            }

            OnHit(cell);
            // Waits for the whole animation before the effect is removed.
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

            var startCellLockFallingTime = uniqueSettings.StartCellLockFallingTime;

            // If the cell is already reserved by anything else, the hammer does nothing to it.
            if(Provider.TryReserveCell(cell.Coordinate, startCellLockFallingTime, reserveByHammerTag))
            {
                // Zero delay breaks immediately, using the shovel damage reason and break type.
                cell.AutoBreak(0f, DamageReason.FromShovel(), BreakType.Shovel);
                cell.LockFromFalling(startCellLockFallingTime);
            }
        }
    }
}
