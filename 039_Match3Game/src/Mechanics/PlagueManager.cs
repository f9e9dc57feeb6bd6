/*
 * Spreads plague only after a window with no plague hits. Each registered plague's Hit event
 * counts hits, except hits from walkers or power-ups. Reset and Process compare that count with a
 * pending flag, and run ProcessSources when a window closes with zero hits. ProcessSources expands
 * one random plague toward one random neighbour, preferring cells without a bonus or flash item,
 * and grows up one level-1 plague next to a plague of level 2 or more. Sources are keyed by
 * position, and the static MechanicBroken subscription is held only while sources are registered.
 */
using System;
using System.Collections.Generic;
using Lime;
using Match3.Game.Common.Components.Mechanics;
using Match3.Game.Extensions;

namespace Match3.Game.Mechanics
{
    public class PlagueManager : Disposable
    {
        private readonly Dictionary<IntVector2, IPlague> plagueSources;
        private IPlagueResolver resolver;
        private int hits;
        private bool needProcess;

        public PlagueManager(IPlagueResolver plagueResolver)
        {
            plagueSources = new Dictionary<IntVector2, IPlague>();
            // A null resolver is rejected up front.
            resolver = plagueResolver ?? throw new ArgumentNullException(nameof(plagueResolver));
        }

        public void Register(IntVector2 position, IPlague plague)
        {
            // Null plagues and positions that already hold a source are ignored.
            if (plague == null || plagueSources.ContainsKey(position))
            {
                return;
            }

            // The first source starts the static broken-mechanic subscription.
            if (plagueSources.Count == 0)
            {
                StartTrackingGlobalEvents();
            }

            plague.Hit += OnPlagueHit;
            plagueSources.Add(position, plague);
        }

        /// <summary>
        /// Reset hits count after board animations.
        /// </summary>
        /// <param name="processPended">Indicates that any pending check should be executed.</param>
        public void Reset(bool processPended)
        {
            // With processPended, an earlier zero-hit window plus zero hits now triggers
            // processing; otherwise the flag records whether this window had no hits. The first
            // branch leaves needProcess set, so Process can still act on it.
            if (processPended)
            {
                if (needProcess)
                {
                    if (hits == 0)
                    {
                        ProcessSources();
                    }
                }
                else
                {
                    needProcess = hits == 0;
                }
            }

            // Hits are cleared in every case, which starts a new window.
            hits = 0;
        }

        /// <summary>
        /// Expands or grows up plagues if processing is pending and no hits happened; otherwise resets hits.
        /// </summary>
        public void Process()
        {
            // Leftover hits cancel processing, and the flag is cleared either way, so each pending
            // request is used once.
            if (needProcess && hits == 0)
            {
                ProcessSources();
            }
            else
            {
                hits = 0;
            }

            needProcess = false;
        }

        /// <summary>
        /// Moves plague to one of empty neighbour cell.
        /// </summary>
        private void ProcessSources()
        {
            // Expansion directions per plague, split by whether the target cell holds a bonus or
            // flash item.
            var grownDirections = new Dictionary<IPlague, List<Direction>>();
            var bonusGrownDirections = new Dictionary<IPlague, List<Direction>>();
            var needLevelUpItems = new HashSet<IPlague>();

            foreach (var (position, plague) in plagueSources)
            {
                foreach (var candidate in resolver.GetExpansions(position))
                {
                    var direction = DirectionHelpers.ToDirection(candidate.Coordinate - position);
                    // Offsets that give no direction are skipped.
                    if (direction == Direction.Undefined) continue;
                    if (candidate.Item?.IsBonusOrFlash ?? false)
                    {
                        bonusGrownDirections.AppendValueCollectionOrCreate(plague, direction);
                    }
                    else
                    {
                        grownDirections.AppendValueCollectionOrCreate(plague, direction);
                    }
                }

                // Only plagues of level 2 or more can raise their neighbours.
                if (plague.Level < 2) continue;

                foreach (var direction in DirectionHelpers.AllDirections)
                {
                    var candidate = position + direction.ToIntVector();

                    // A neighbour qualifies when it is a registered level-1 plague on a cell where
                    // the resolver allows growth; the set avoids duplicates when two strong
                    // plagues share it.
                    if (!plagueSources.TryGetValue(candidate, out var sourcePlague) ||
                        sourcePlague.Level != 1 ||
                        !resolver.CanGrowUpAt(candidate))
                    {
                        continue;
                    }

                    needLevelUpItems.Add(sourcePlague);
                }
            }

            // Bonus or flash cells are used only when no plain cell is available.
            var dictionaryToUse = grownDirections.Count > 0 ? grownDirections : bonusGrownDirections;

            if (dictionaryToUse.Count > 0)
            {
                // One random plague and one of its directions: a single expansion per call.
                var (plague, availableDirections) = dictionaryToUse.GetRandom();
                var direction = availableDirections.GetRandom();

                plague.ExpandTo(direction);
            }

            // At most one plague grows up per call.
            var newLevelPlague = needLevelUpItems.GetRandom();
            newLevelPlague?.GrowUp();
        }

        #region Event callbacks

        private void StartTrackingGlobalEvents()
        {
            MechanicFactory.MechanicBroken += OnMechanicBroken;
        }

        private void StopTrackingGlobalEvents()
        {
            MechanicFactory.MechanicBroken -= OnMechanicBroken;
        }

        private void OnPlagueHit(CellMechanic.CellContentHit contentHit)
        {
            // Walker and power-up damage do not count as hits.
            if (DamageReason.IsFromWalker(contentHit.DamageReason) || DamageReason.IsFromPowerUp(contentHit.DamageReason)) { return; }

            hits++;
        }

        private void OnMechanicBroken(IMechanic mechanic)
        {
            if (!MechanicFactory.IsPlague(mechanic)) return;

            foreach (var (position, plague) in plagueSources)
            {
                if (!plague.Equals(mechanic)) continue;

                // Stops after the first match; the static subscription ends once the last source
                // is gone.
                if (!plagueSources.Remove(position) || plagueSources.Count != 0) break;

                StopTrackingGlobalEvents();
                break;
            }
        }

        #endregion

        protected override void PerformDispose()
        {
            // Unsubscribes from the static event and from every plague's Hit event.
            StopTrackingGlobalEvents();

            foreach (var plague in plagueSources.Values)
            {
                plague.Hit -= OnPlagueHit;
            }

            plagueSources.Clear();
            resolver = null;
        }
    }
}
