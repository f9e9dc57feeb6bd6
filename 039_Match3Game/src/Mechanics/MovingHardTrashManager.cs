/*
 * Moves registered hard-trash mechanics one swap each, through a coroutine that runs on a
 * TaskList. Register records the turn a piece was registered in. ProcessRoutine moves a piece only
 * in a later turn and only when the resolver finds its swap source, choosing a random swap
 * direction. Moving and Moved bracket each move: the source and target cells are reserved with one
 * shared lock tag and freed afterwards, and a piece with no swap source has its move cancelled.
 * Broken mechanics leave the registry through the static MechanicBroken event, which
 * PerformDispose unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Lime;
using Match3.Game.Common;
using Match3.Game.Common.Components.Mechanics;

namespace Match3.Game.Mechanics
{
    public class MovingHardTrashManager : Disposable
    {
        public MovingHardTrashManager(IMovingHardTrashResolver movingHardTrashResolver)
        {
            processRoutineTag = new object();
            entries = new Dictionary<IMovingHardTrash, int>();
            movingEntries = new Dictionary<IMovingHardTrash, IntVector2>();
            resolver = movingHardTrashResolver;
            // This subscribes to a static event, so PerformDispose must run to release this
            // manager.
            MechanicFactory.MechanicBroken += OnMechanicBroken;
        }

        public void Register(IMovingHardTrash movingHardTrash)
        {
            // Null and repeat registrations are ignored.
            if (movingHardTrash == null || entries.ContainsKey(movingHardTrash))
            {
                return;
            }

            movingHardTrash.Moving += OnMoving;
            movingHardTrash.Moved += OnMoved;
            // The stored turn keeps a piece from moving in the turn it was registered.
            entries.Add(movingHardTrash, resolver.GetCurrentTurn());
        }

        /// <summary>
        /// Does mechanic is moving from <c>fromPosition</c>
        /// </summary>
        public bool HasMovingFrom(IntVector2 fromPosition)
        {
            // Scans the source positions of every move in progress.
            return movingEntries.ContainsValue(fromPosition);
        }

        public void ScheduleProcess(TaskList tasks, bool forced = false)
        {
            // One routine runs at a time, identified by its tag, and it is added only while forced
            // requests are pending. The count rises after this check, so a forced call with
            // nothing pending only records a request, and a later call starts the routine.
            if (processQueue > 0 && !tasks.AnyTagged(processRoutineTag))
            {
                tasks.Add(ProcessRoutine, processRoutineTag);
            }

            if (forced)
            {
                processQueue++;
            }
        }

        /// <summary>
        /// Static, so every manager instance uses the same tag to reserve a move's cells.
        /// </summary>
        private static readonly ICellRaceLockTag reserveByHardTrashMovingTag = CellRaceLockTag.CreateForContent();
        private readonly object processRoutineTag;
        private readonly Dictionary<IMovingHardTrash, int> entries;
        private readonly Dictionary<IMovingHardTrash, IntVector2> movingEntries;
        private IMovingHardTrashResolver resolver;
        /// <summary>
        /// Pending forced requests; each completed pass of ProcessRoutine takes one.
        /// </summary>
        private int processQueue;

        protected override void PerformDispose()
        {
            foreach (var (entry, _) in entries)
            {
                entry.Moving -= OnMoving;
                entry.Moved -= OnMoved;
            }

            resolver = null;

            entries.Clear();
            movingEntries.Clear();

            MechanicFactory.MechanicBroken -= OnMechanicBroken;
        }

        private IEnumerator<object> ProcessRoutine()
        {
            var processedEntries = new HashSet<IMovingHardTrash>();
            var ignoredEntries = new HashSet<IMovingHardTrash>();

            while (true)
            {
                // Each frame tries every entry that is not moving, not yet processed in this pass
                // and not waiting for a later turn.
                foreach (var (entry, turn) in entries)
                {
                    var movingHardTrash = entry;
                    var moveTurn = turn;

                    if (movingHardTrash.IsMoving || processedEntries.Contains(movingHardTrash) ||
                        ignoredEntries.Contains(movingHardTrash))
                    {
                        continue;
                    }

                    // A piece without a swap source or initial item is retried in later frames,
                    // not ignored.
                    if (!resolver.TryGetSwapSource(movingHardTrash, out var sourcePosition, out var initialItem) ||
                        !initialItem)
                    {
                        continue;
                    }

                    // Registered in an earlier turn: the piece moves in a random swap direction
                    // from its source. Registered this turn: it is ignored for the rest of the
                    // routine.
                    if (moveTurn < resolver.GetCurrentTurn())
                    {
                        var direction = resolver.GetSwapDirections(sourcePosition).GetRandom();
                        movingHardTrash.Move(direction);
                        processedEntries.Add(movingHardTrash);
                    }
                    else
                    {
                        ignoredEntries.Add(movingHardTrash);
                    }
                }

                // Drops broken entries so the counts below compare only live entries.
                processedEntries.RemoveWhere(e => !entries.ContainsKey(e));
                ignoredEntries.RemoveWhere(e => !entries.ContainsKey(e));
                // The pass ends when every non-ignored entry has moved; e.g. 5 entries with 1
                // ignored need 4 processed. Another pending request starts a new pass; otherwise
                // the routine ends.
                if (processedEntries.Count == entries.Count - ignoredEntries.Count)
                {
                    if (--processQueue > 0)
                    {
                        processedEntries.Clear();
                    }
                    else
                    {
                        yield break;
                    }
                }

                // Waits a frame before checking again.
                yield return null;
            }

        }

        private void OnMoving(IMovingHardTrash movingHardTrash, Direction direction, CancelEventArgs eventArgs)
        {
            // Another listener has already vetoed the move.
            if (eventArgs.Cancel) return;

            if (resolver.TryGetSwapSource(movingHardTrash, out var sourcePosition, out var initialItem) && initialItem)
            {
                resolver.TryReserve(sourcePosition, reserveByHardTrashMovingTag);
                resolver.TryReserve(sourcePosition + direction.ToIntVector(), reserveByHardTrashMovingTag);
                // Remembers the source so OnMoved frees the same two cells.
                movingEntries.Add(movingHardTrash, sourcePosition);
            }
            else
            {
                eventArgs.Cancel = true;
            }
        }

        private void OnMoved(IMovingHardTrash movingHardTrash, Direction direction, CancelEventArgs eventArgs)
        {
            // Skips cancelled moves and moves this manager did not reserve.
            if (eventArgs.Cancel || !movingEntries.TryGetValue(movingHardTrash, out var sourcePosition)) return;

            resolver.Free(sourcePosition, reserveByHardTrashMovingTag);
            resolver.Free(sourcePosition + direction.ToIntVector(), reserveByHardTrashMovingTag);
            movingEntries.Remove(movingHardTrash);
        }

        private void OnMechanicBroken(IMechanic mechanic)
        {
            if (!MechanicFactory.IsMovingHardTrash(mechanic)) return;

            foreach (var (entry, _) in entries)
            {
                var movingHardTrash = entry;

                if (!movingHardTrash.Equals(mechanic)) continue;

                // Breaks right after removal, so the enumeration does not continue over the
                // changed dictionary.
                entries.Remove(movingHardTrash);
                break;
            }
        }
    }
}
