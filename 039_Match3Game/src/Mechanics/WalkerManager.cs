/*
 * Moves walkers along path cells toward targets, with walkers, targets and path lists all keyed by
 * grid position. Walker Moving and Moved events notify paths that a walker leaves or enters them,
 * consume used paths and re-key the walker. A walker that steps onto a target cell is dropped
 * instead of re-added. ScheduleProcess queues one tagged ProcessRoutine, which moves or kills idle
 * charged walkers and waits frames while any walker is moving. Walkers ask how much more charge
 * they can use, which is bounded by the steps to their path's end and a configured maximum.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Lime;
using Match3.Game.Extensions;

namespace Match3.Game.Mechanics
{
	public class WalkerManager : Disposable
	{
		public bool ContainsActiveWalkers => walkers.Count > 0 && walkers.Values.Any(walker => walker.State == WalkerState.Moving);

		public WalkerManager()
		{
			processRoutineTag = new object();

			walkers = new Dictionary<IntVector2, IWalker>();
			targets = new Dictionary<IntVector2, IWalkerTarget>();
			pathLists = new Dictionary<IntVector2, List<IWalkerPath>>();
			dyingWalkerPositions = new HashSet<IntVector2>();

			MechanicFactory.MechanicBroken += OnMechanicBroken;
		}

		public void Register(IntVector2 position, IWalker walker)
		{
			// TryAdd turns a second walker at an occupied position into a no-op, so events are
			// subscribed only once per accepted walker.
			if (walker == null || !walkers.TryAdd(position, walker)) {
				return;
			}

			walker.Moving += OnWalkerMoving;
			walker.Moved += OnWalkerMoved;
			walker.RequestCurrentPossibleDamageCount += OnWalkerRequestPossibleDamageCount;
		}

		public void Register(IntVector2 position, IWalkerTarget target)
		{
			if (target == null) {
				return;
			}

			// Only the first target at a position is kept, whereas paths accumulate in a list per
			// position.
			targets.TryAdd(position, target);
		}

		public void Register(IntVector2 position, IWalkerPath path)
		{
			if (path == null) {
				return;
			}

			pathLists.AppendValueCollectionOrCreate(position, path);
		}

		public bool IsIdleWalker(IntVector2 position)
		{
			var walker = walkers.GetValueOrDefault(position);
			return walker?.State == WalkerState.Idle;
		}

		public void ScheduleProcess(TaskList tasks)
		{
			// At most one process routine is queued per TaskList, and it is added only if some
			// walker has positive charge.
			if (tasks.AnyTagged(processRoutineTag)) {
				return;
			}

			foreach (var (_, walker) in walkers) {
				if (walker.Charge <= 0) {
					continue;
				}

				tasks.Add(ProcessRoutine, processRoutineTag);

				break;
			}
		}

		protected override void PerformDispose()
		{
			MechanicFactory.MechanicBroken -= OnMechanicBroken;

			foreach (var walker in walkers.Values) {
				walker.Moving -= OnWalkerMoving;
				walker.Moved -= OnWalkerMoved;
				walker.RequestCurrentPossibleDamageCount -= OnWalkerRequestPossibleDamageCount;
			}

			walkers.Clear();
			targets.Clear();
			pathLists.Clear();
		}

		/// <summary>
		/// Follows path links from a position until a path ending in Direction.Undefined; returns null
		/// if there is no path or the chain breaks. Example: from, then two cells, with the second
		/// ending gives 2.
		/// </summary>
		private int? GetStepCountToTargetFrom(IntVector2 from)
		{
			if (!pathLists.TryGetValue(from, out var pathList)) {
				return null;
			}

			// Only the first path registered at the starting cell sets the initial direction.
			var direction = pathList.FirstOrDefault()?.To ?? Direction.Undefined;

			if (direction == Direction.Undefined) {
				return null;
			}

			var currentPosition = from + direction.ToIntVector();
			var totalStepCount = 0;
			var lastStepCount = 0;

			while (true) {
				var nextPaths = pathLists.GetValueOrDefault(currentPosition, EmptyPaths);

				foreach (var path in nextPaths) {
					// A path continues the chain only if it enters from the side opposite the last
					// move.
					if (path.From != direction.Inverse()) {
						continue;
					}

					totalStepCount += 1;

					if (path.To == Direction.Undefined) {
						return totalStepCount;
					}

					direction = path.To;
					currentPosition += direction.ToIntVector();

					break;
				}

				// No matching path at this cell added a step, so the chain is broken.
				if (totalStepCount == lastStepCount) {
					return null;
				}

				lastStepCount = totalStepCount;
			}
		}

		private void OnWalkerMoving(IWalker movedWalker, Direction direction, CancelEventArgs eventArgs)
		{
			// A cancelled move sends no leave or enter notifications.
			if (eventArgs.Cancel) {
				return;
			}

			foreach (var (currentPosition, walker) in walkers) {
				if (!walker.Equals(movedWalker)) {
					continue;
				}

				var currentPositionPaths = pathLists.GetValueOrDefault(currentPosition, EmptyPaths);

				foreach (var currentPositionPath in currentPositionPaths) {
					if (currentPositionPath.To != direction) {
						continue;
					}

					// Only the first path leaving in the move direction is notified, and likewise
					// only the first entering path at the next cell.
					currentPositionPath.WalkerLeave();

					break;
				}

				var nextPosition = currentPosition + direction.ToIntVector();
				var nextPositionPaths = pathLists.GetValueOrDefault(nextPosition, EmptyPaths);

				foreach (var nextPositionPath in nextPositionPaths) {
					if (nextPositionPath.From != direction.Inverse()) {
						continue;
					}

					nextPositionPath.WalkerEnter();

					break;
				}

				break;
			}
		}

		private void OnWalkerMoved(IWalker movedWalker, Direction direction)
		{
			foreach (var (currentPosition, walker) in walkers) {
				if (!walker.Equals(movedWalker)) {
					continue;
				}

				if (pathLists.TryGetValue(currentPosition, out var currentPositionPathList)) {
					for (var i = 0; i < currentPositionPathList.Count; i++) {
						var currentPositionPath = currentPositionPathList[i];

						if (currentPositionPath.To != direction) {
							continue;
						}

						// Removing the used path consumes it, and an emptied list is deleted so
						// lookups fall back to EmptyPaths.
						currentPositionPathList.RemoveAt(i);

						if (currentPositionPathList.Count == 0) {
							pathLists.Remove(currentPosition);
						}

						break;
					}
				}

				var nextPosition = currentPosition + direction.ToIntVector();

				if (pathLists.TryGetValue(nextPosition, out var nextPositionPathList)) {
					for (var i = 0; i < nextPositionPathList.Count; i++) {
						var nextPositionPath = nextPositionPathList[i];

						// At the next cell only an ending path (To is Undefined) is consumed here.
						// A continuing path stays in place for the walker's next move.
						if (nextPositionPath.From != direction.Inverse() || nextPositionPath.To != Direction.Undefined) {
							continue;
						}

						nextPositionPathList.RemoveAt(i);

						if (nextPositionPathList.Count == 0) {
							pathLists.Remove(nextPosition);
						}

						break;
					}
				}

				walkers.Remove(currentPosition);

				// A walker arriving on a target cell is not re-added, which ends its tracking, and
				// the target's dying reservation is released.
				if (targets.ContainsKey(nextPosition)) {
					dyingWalkerPositions.Remove(nextPosition);
				} else {
					walkers.Add(nextPosition, movedWalker);
				}

				// walkers was modified, so the loop must stop here.
				break;
			}
		}

		private int OnWalkerRequestPossibleDamageCount(IWalker sender)
		{
			foreach (var (walkerPosition, walker) in walkers) {
				if (!walker.Equals(sender)) {
					continue;
				}

				var stepCountToTarget = GetStepCountToTargetFrom(walkerPosition);
				var walkerMaxCharge = Match3GlobalEnvironment.Instance.Config.WalkerMaxCharge;
				// Example: 5 steps to the path end, WalkerMaxCharge 3 and charge 1 give min(5, 3)
				// - 1 = 2. No path gives 0, and the result is never negative.
				var maxAvailableCharge = System.Math.Min(stepCountToTarget ?? 0, walkerMaxCharge);

				return System.Math.Max(0, maxAvailableCharge - sender.Charge);
			}

			return 0;
		}

		private void OnMechanicBroken(IMechanic mechanic)
		{
			if (!MechanicFactory.IsWalkerTarget(mechanic)) {
				return;
			}

			foreach (var (targetPosition, target) in targets) {
				if (!mechanic.Equals(target)) {
					continue;
				}

				// Breaking right after Remove keeps the enumerator from moving on over a changed
				// dictionary.
				targets.Remove(targetPosition);

				break;
			}
		}

		private IEnumerator<object> ProcessRoutine()
		{
			var needWaitAnimation = false;

			while (walkers.Count > 0) {
				// A snapshot is iterated so the Moved handler can re-key walkers during the pass.
				foreach (var (walkerPosition, walker) in walkers.ToArray()) {
					if (walker.State == WalkerState.Moving) {
						needWaitAnimation = true;
						continue;
					}

					if (walker.Charge == 0) {
						continue;
					}

					var walkerPositionPaths = pathLists.GetValueOrDefault(walkerPosition, EmptyPaths);

					// Only the first path at the walker's cell is used. Unless simultaneous deaths
					// are configured, adding the target to dyingWalkerPositions lets only one
					// walker die into it at a time.
					foreach (var path in walkerPositionPaths) {
						var pathTarget = walkerPosition + path.To.ToIntVector();

						if (!targets.ContainsKey(pathTarget)) {
							walker.Move(path.To);
						} else if (Match3GlobalEnvironment.Instance.Config.CanWalkersDieSimultaneous || dyingWalkerPositions.Add(pathTarget)) {
							walker.Die(path.To);

							// If Die did not leave the walker moving, the reservation is released
							// at once.
							if (walker.State != WalkerState.Moving) {
								dyingWalkerPositions.Remove(pathTarget);
							}
						}

						break;
					}

					needWaitAnimation = needWaitAnimation || walker.State == WalkerState.Moving;
				}

				// The routine ends after a pass in which no walker is moving; otherwise it waits a
				// frame and repeats.
				if (!needWaitAnimation) {
					yield break;
				}

				yield return null;
				needWaitAnimation = false;
			}
		}

		/// <summary>
		/// Shared empty default for cells without paths, and it is only ever read.
		/// </summary>
		private static readonly List<IWalkerPath> EmptyPaths = new List<IWalkerPath>(0);

		private readonly object processRoutineTag;
		private readonly Dictionary<IntVector2, IWalker> walkers;
		private readonly Dictionary<IntVector2, IWalkerTarget> targets;
		private readonly Dictionary<IntVector2, List<IWalkerPath>> pathLists;
		private readonly HashSet<IntVector2> dyingWalkerPositions;
	}
}
