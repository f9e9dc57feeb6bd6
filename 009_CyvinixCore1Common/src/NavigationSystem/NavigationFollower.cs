/*
 * Moves a point along a list of positions over time. Each Update adds the elapsed time to a stored
 * budget, which a small state machine then spends: it turns in place toward the next point,
 * travels to it, advances the index and turns again. Time left over in one state carries into the
 * next, so one large delta can finish a turn and part of a move. After the last point the follower
 * turns to its exit rotation, and the public State becomes Finished. FindPath builds a follower
 * from a route found in a NavigationGraph, and can re-plan from a follower that is already between
 * two points.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Lime;

namespace Cyvinix.Core1.Common.NavigationSystem
{
	public class NavigationFollower
	{
		/// <summary>
		/// Coarse state for callers: both moving inner states report Moving, and Deactivated
		/// reports Finished.
		/// </summary>
		public enum StateType
		{
			Rotating,
			Moving,
			Finished
		}

		/// <summary>
		/// MovingWithRotationBeforePoint travels while already turning toward the following
		/// segment. Finished is a one-step state that advances the index. Deactivated is the end
		/// state.
		/// </summary>
		private enum InnerStateType
		{
			Rotating,
			Moving,
			MovingWithRotationBeforePoint,
			Finished,
			Deactivated
		}

		private readonly NavigationFollowerSettings settings;
		/// <summary>
		/// Fraction of the turn toward the following segment to make before reaching a point; null
		/// disables turning before points.
		/// </summary>
		private readonly float? preRotationFactor;
		/// <summary>
		/// Rotation aimed for once every point is passed; when null the follower keeps its current
		/// rotation.
		/// </summary>
		private readonly float? exitRotation;
		/// <summary>
		/// Index of the point being approached; it equals Path.Count once all points are passed.
		/// </summary>
		private int currentPathIndex;
		/// <summary>
		/// Time not yet spent by the state machine; each state uses what it needs and stores the
		/// rest.
		/// </summary>
		private float accumulatedDeltaTime;
		private readonly StateHelper<InnerStateType> stateHelper;

		public Vector2 Position { get; private set; }
		public float Rotation { get; private set; }
		public StateType State { get; private set; }
		private List<Vector2> Path { get; }

		public NavigationFollower(NavigationFollowerSettings settings, List<Vector2> path, Vector2 startPosition,
			float startRotationAngle, float? exitRotation = null, float? preRotationFactor = null)
			: this(settings, path, startPosition, startRotationAngle, 0
			, exitRotation, preRotationFactor) { }

		/// <summary>
		/// currentPathIndex lets FindPath start at 1 when re-planning. The closing Update processes
		/// the state once with a tiny time, so the state reflects the first step right after
		/// construction.
		/// </summary>
		private NavigationFollower(NavigationFollowerSettings settings, List<Vector2> path, Vector2 startPosition, float startRotationAngle, int currentPathIndex
			, float? exitRotation = null, float? preRotationFactor = null)
		{
			stateHelper = new StateHelper<InnerStateType>(InnerStateType.Rotating, ProcessStateInner, OnStateChangedInner);
			Path = path;
			Position = startPosition;
			Rotation = startRotationAngle;
			this.settings = settings;
			this.exitRotation = exitRotation;
			this.currentPathIndex = currentPathIndex;
			State = StateType.Rotating;
			this.preRotationFactor = preRotationFactor;
			Update(0.001f);
		}

		/// <summary>
		/// Yields 0 when no exit rotation was given.
		/// </summary>
		public float GetExitRotation()
		{
			return exitRotation.GetValueOrDefault();
		}

		public void Update(float delta)
		{
			accumulatedDeltaTime += delta;
			stateHelper.ProcessState();
		}

		public Vector2? GetNextPointPosition()
		{
			if (currentPathIndex < Path.Count) {
				return Path[currentPathIndex];
			}
			return null;
		}

		public Vector2? GetPreviousPointPosition()
		{
			if (currentPathIndex - 1 >= 0) {
				return Path[currentPathIndex - 1];
			}
			return null;
		}

		/// <summary>
		/// Inner Finished has no case, so State stays Moving during the step that advances the
		/// index.
		/// </summary>
		private void OnStateChangedInner(InnerStateType newValue, InnerStateType oldValue)
		{
			switch (newValue) {
				case InnerStateType.Rotating:
					State = StateType.Rotating;
					break;
				case InnerStateType.Moving:
				case InnerStateType.MovingWithRotationBeforePoint:
					State = StateType.Moving;
					break;
				case InnerStateType.Deactivated:
					State = StateType.Finished;
					break;
			}
		}

		private void ProcessStateInner()
		{
			float angle;
			float differenceAngle;
			float factor;
			float deltaAngle;
			float deltaLength;
			float pathLength;
			switch (stateHelper.Value) {
				case InnerStateType.Rotating:
					angle = GetAimRotation();
					// Turning stops at the aim, and any time left over is kept. For example, with
					// RotationSpeed 90 and 1 s stored, deltaAngle is 90. If the gap is 30, then
					// (90 - 30) / 90 ≈ 0.67 s is left for moving.
					differenceAngle = Mathf.Wrap180(angle - Rotation);
					deltaAngle = Mathf.Wrap180(settings.RotationSpeed * accumulatedDeltaTime);
					if (Mathf.Abs(deltaAngle) >= Mathf.Abs(differenceAngle)) {
						accumulatedDeltaTime = (Mathf.Abs(deltaAngle) - Mathf.Abs(differenceAngle)) / settings.RotationSpeed;
					} else {
						accumulatedDeltaTime = 0;
					}
					if (!differenceAngle.EqualsApproximate(0)) {
						CalculateFactorForAngle();
						Rotation += differenceAngle * factor;
					}
					if (!accumulatedDeltaTime.Equals(0)
						|| differenceAngle.EqualsApproximate(0)) {
						Rotation = angle;
						stateHelper.Value = InnerStateType.Moving;
					}
					break;
				// A point is approached in one of two ways. If the turn toward the following
				// segment takes longer than the travel, the follower hands over to
				// MovingWithRotationBeforePoint. Otherwise it moves straight while facing the
				// point.
				case InnerStateType.Moving:
					if (Path.Count <= currentPathIndex) {
						stateHelper.Value = InnerStateType.Deactivated;
						return;
					}
					var pathVector = Path[currentPathIndex] - Position;
					pathLength = pathVector.Length;
					differenceAngle = GetAimRotationBeforPoint();
					// The float? product is null when preRotationFactor is null, so the difference
					// becomes 0 and the switch below never fires.
					differenceAngle = preRotationFactor * differenceAngle ?? 0;
					var rotationalSpeed = settings.RotationalSpeedWhenMoving > 0
						? settings.RotationalSpeedWhenMoving
						: settings.RotationSpeed;
					// Example: a difference of 90 at speed 180 needs 0.5 s. A 40-unit leg at
					// MoveSpeed 100 takes 0.4 s. Since 0.5 > 0.4, the turn starts early.
					var timeForDifferenceAngle = differenceAngle / rotationalSpeed;
					if (Mathf.Abs(timeForDifferenceAngle) > pathLength / settings.MoveSpeed) {
						stateHelper.Value = InnerStateType.MovingWithRotationBeforePoint;
						return;
					}
					// Overshooting the point keeps the surplus time for the next state. Otherwise
					// all stored time is spent on this step.
					deltaLength = accumulatedDeltaTime * settings.MoveSpeed;
					if (deltaLength >= pathLength) {
						accumulatedDeltaTime = (deltaLength - pathLength) / settings.MoveSpeed;
						deltaAngle = Mathf.Wrap180(rotationalSpeed * accumulatedDeltaTime);
					} else {
						deltaAngle = Mathf.Wrap180(rotationalSpeed * accumulatedDeltaTime);
						accumulatedDeltaTime = 0;
					}

					angle = GetAimRotation();
					differenceAngle = Mathf.Wrap180(angle - Rotation);
					if (!differenceAngle.EqualsApproximate(0)) {
						CalculateFactorForAngle();
						Rotation += differenceAngle * factor;
					}
					if (!pathLength.EqualsApproximate(0)) {
						CalculateFactorForPath();
						Position += pathVector * factor;
					}
					// Arrival snaps to the exact point so rounding doesn't drift. Finished then
					// advances the index.
					if (!accumulatedDeltaTime.Equals(0) || pathLength.EqualsApproximate(0)) {
						Position = Path[currentPathIndex];
						stateHelper.Value = InnerStateType.Finished;
					}
					break;
				// Moves toward the point while turning toward the following segment.
				case InnerStateType.MovingWithRotationBeforePoint:
					if (Path.Count <= currentPathIndex) {
						stateHelper.Value = InnerStateType.Deactivated;
						return;
					}
					pathVector = Path[currentPathIndex] - Position;
					pathLength = pathVector.Length;
					deltaLength = accumulatedDeltaTime * settings.MoveSpeed;
					rotationalSpeed = settings.RotationalSpeedWhenMoving > 0
						? settings.RotationalSpeedWhenMoving
						: settings.RotationSpeed;
					if (deltaLength >= pathLength) {
						accumulatedDeltaTime = (deltaLength - pathLength) / settings.MoveSpeed;
						deltaAngle = Mathf.Wrap180(rotationalSpeed * accumulatedDeltaTime);
					} else {
						deltaAngle = Mathf.Wrap180(rotationalSpeed * accumulatedDeltaTime);
						accumulatedDeltaTime = 0;
					}
					if (!pathLength.EqualsApproximate(0)) {
						CalculateFactorForPath();
						Position += pathVector * factor;
						differenceAngle = GetAimRotationBeforPoint();
						differenceAngle = preRotationFactor * differenceAngle ?? 0;
						CalculateFactorForAngle();
						Rotation += differenceAngle * factor;
					}
					// Only leftover time ends this state. The index advances here directly,
					// skipping Finished. It goes to Moving when the index is still within the
					// path, else to Rotating.
					if (!accumulatedDeltaTime.Equals(0)) {
						Position = Path[currentPathIndex];
						stateHelper.Value = IncreaseCurrentPathIndex() ? InnerStateType.Moving : InnerStateType.Rotating;
					}
					break;
				// Moving enters Finished only while Path[currentPathIndex] exists, so the
				// increment stays within Count and the next state is Rotating.
				case InnerStateType.Finished:
					var isLastPoint = IncreaseCurrentPathIndex();
					if (isLastPoint) {
						stateHelper.Value = InnerStateType.Rotating;
					}
					break;
			}

			// Writes the shared angle and differenceAngle locals. At the last point the aim is the
			// current rotation, so the difference is 0.
			float GetAimRotationBeforPoint()
			{
				if (currentPathIndex + 1 < Path.Count) {
					angle = IsometricMath.GetRotationForDirection(Path[currentPathIndex], Path[currentPathIndex + 1]);
				} else {
					angle = Rotation;
				}
				differenceAngle = Mathf.Wrap180(angle - Rotation);
				return differenceAngle;
			}

			// Part of the remaining turn made this step, capped at 1. Example: deltaAngle 10 and
			// difference 40 turn a quarter of the way.
			void CalculateFactorForAngle()
			{
				factor = Math.Abs(deltaAngle / differenceAngle);
				factor = Mathf.Min(factor, 1);
			}

			// Part of the remaining distance covered this step, capped at 1, so the position never
			// passes the point.
			void CalculateFactorForPath()
			{
				factor = deltaLength / pathLength;
				factor = Mathf.Min(factor, 1);
			}
		}

		/// <summary>
		/// Finds a route through the graph and wraps it in a new follower. Returns null when the
		/// graph finds no route.
		/// </summary>
		public static NavigationFollower FindPath(NavigationGraph navigationGraph, float rotationAngle, Vector2 startPosition, Vector2 endPosition
			, NavigationFollowerSettings followerSettings, NavigationFollower oldFollower = null, IEnumerable<string> disabledPoints = null
			, IEnumerable<string> disabledGroups = null, float randomFactorFindPath = 0
			, HashSet<NavigationGraph.NavigationPoint> busyPoints = null, float busyPointWeight = 0, float? exitRotation = null, float? preRotationFactor = null
			, bool ignoreDisabledPointsForEndPoint = false) {
			NavigationGraph.NavigationPoint startPoint = null;
			bool startPointWasCreated = false;
			// A follower between two points starts from a temporary graph point at its current
			// position. That point links to the graph points closest to its next and previous path
			// points.
			if (oldFollower != null && oldFollower.State == StateType.Moving) {
				startPointWasCreated = true;
				List<Vector2> points = new List<Vector2>();
				Vector2? firstPointPosition = oldFollower.GetNextPointPosition();
				if (firstPointPosition.HasValue) {
					points.Add(firstPointPosition.Value);
				}
				Vector2? lastPointPosition = oldFollower.GetPreviousPointPosition();
				if (lastPointPosition.HasValue) {
					points.Add(lastPointPosition.Value);
				}
				startPoint =
					navigationGraph.CreateNavigationPoint(oldFollower.Position, points, disabledPoints, disabledGroups);
			}

			var path = new List<Vector2>();
			path = startPoint == null ? navigationGraph.FindPath(startPosition, endPosition, disabledPoints,
				disabledGroups, randomFactorFindPath, busyPoints, busyPointWeight, ignoreDisabledPointsForEndPoint) : navigationGraph.FindPath(startPoint, endPosition, disabledPoints,
				disabledGroups, randomFactorFindPath, busyPoints, busyPointWeight, ignoreDisabledPointsForEndPoint);

			if (path == null) {
				return null;
			}

			// path[0] is the temporary point. The first two entries are replaced by the old
			// segment's ends so the follower stays on that segment. If the route leaves through
			// the old previous point, the order is [next, previous]; otherwise it is [previous,
			// next].
			if (startPointWasCreated && path.Count > 1) {
				var isSameDirection = false;
				var fromOldDirectionPosition = oldFollower.GetPreviousPointPosition();
				if (fromOldDirectionPosition.HasValue) {
					if (path[1].Equals(fromOldDirectionPosition.Value)) {
						isSameDirection = true;
					} else {
						path[1] = fromOldDirectionPosition.Value;
					}
				}

				var toOldDirectionPosition = oldFollower.GetNextPointPosition();
				if (toOldDirectionPosition.HasValue) {
					if (isSameDirection) {
						path[0] = toOldDirectionPosition.Value;
					} else {
						if (fromOldDirectionPosition.HasValue) {
							path[0] = fromOldDirectionPosition.Value;
						}

						path[1] = toOldDirectionPosition.Value;
					}
				}
			}

			// A found route holds at least the goal point. The default exit faces from the last
			// route point toward the requested end position.
			if (!exitRotation.HasValue) {
				exitRotation = IsometricMath.GetRotationForDirection(path[path.Count - 1], endPosition);
			}

			// Index 1 skips path[0], which is behind the follower. The follower starts at
			// startPosition and rotationAngle, not at the old follower's values.
			var follower = new NavigationFollower(followerSettings, path, startPosition, rotationAngle,
				startPointWasCreated && path.Count > 1 ? 1 : 0, exitRotation, preRotationFactor);
			return follower;
		}


		/// <summary>
		/// Direction to the target point. When standing on the point it is the direction along the
		/// next segment, or the current rotation at the last point. After the path it is the exit
		/// rotation.
		/// </summary>
		private float GetAimRotation()
		{
			if (Path.Count <= currentPathIndex) {
				return exitRotation ?? Rotation;
			} else {
				if (Position.X.EqualsApproximate(Path[currentPathIndex].X)
					&& Position.Y.EqualsApproximate(Path[currentPathIndex].Y)) {
					return currentPathIndex + 1 < Path.Count
						? IsometricMath.GetRotationForDirection(Path[currentPathIndex], Path[currentPathIndex + 1])
						: Rotation;
				} else {
					return IsometricMath.GetRotationForDirection(Position, Path[currentPathIndex]);
				}
			}
		}

		/// <summary>
		/// Returns true while the new index is at most Count, so reaching Count still counts as
		/// valid. That state gets one more Rotating pass toward the exit rotation.
		/// </summary>
		private bool IncreaseCurrentPathIndex()
		{
			currentPathIndex++;
			return Path != null && Path.Count > 0 && currentPathIndex <= Path.Count;
		}
	}

	/// <summary>
	/// Speeds for NavigationFollower, in path units and rotation units per second.
	/// </summary>
	public struct NavigationFollowerSettings
	{
		/// <summary>
		/// Speed for turning in place. It is also used while moving when RotationalSpeedWhenMoving
		/// is not positive.
		/// </summary>
		public float RotationSpeed { get; }
		/// <summary>
		/// Скорость пунктов в секунду
		/// </summary>
		public float MoveSpeed { get; }
		/// <summary>
		/// Скорость вращения, когда объект движется
		/// </summary>
		public float RotationalSpeedWhenMoving { get; }

		public NavigationFollowerSettings(float rotationSpeed, float moveSpeed, float rotationalSpeedWhenMoving)
		{
			RotationSpeed = rotationSpeed;
			MoveSpeed = moveSpeed;
			RotationalSpeedWhenMoving = rotationalSpeedWhenMoving;
		}
	}
}
