/*
 * Holds a graph of navigation points and finds routes through it with A*, using straight-line
 * distance to the goal as the estimate. Points are bucketed into square sectors so
 * FindClosestPoint can search outward from a position instead of scanning every node. Search
 * bookkeeping is stored on the points through a private interface, so each search holds the lock
 * and resets every node when it ends. Disabled point ids and group ids deactivate points for one
 * search, busy points make their edges costlier, and a random factor perturbs edge costs so equal
 * routes vary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lime;

namespace Cyvinix.Core1.Common.NavigationSystem
{
	public partial class NavigationGraph
	{
		public partial class NavigationPoint : INavigationPoint
		{
			public string Id { get; }
			public string GroupId { get; }
			public Vector2 Position { get; }

			/// <summary>
			/// Per-search A* state, reachable only through INavigationPoint so outside code cannot
			/// touch it.
			/// </summary>
			bool INavigationPoint.IsActive { get; set; }
			NavigationPoint INavigationPoint.CameFrom { get; set; }
			float INavigationPoint.GScore { get; set; }
			float INavigationPoint.FScore { get; set; }

			/// <summary>
			/// Outgoing edges as (neighbour, cost) pairs; a link is one-way unless the neighbour
			/// lists it back.
			/// </summary>
			public readonly List<(NavigationPoint, float)> Neighbours;

			void INavigationPoint.Reset()
			{
				((INavigationPoint)this).IsActive = true;
				((INavigationPoint)this).CameFrom = null;
				((INavigationPoint)this).FScore = 0;
				((INavigationPoint)this).GScore = 0;
			}
		}

		public struct NavigationGraphSettings
		{
			public float BusyPointFactor { get; private set; }

			public NavigationGraphSettings(float busyPointFactor)
			{
				BusyPointFactor = busyPointFactor;
			}
		}
		
		private class Sector
		{
			public List<NavigationPoint> Points { get; set; } = new List<NavigationPoint>();
		}

		/// <summary>
		/// Side of one square sector, in position units.
		/// </summary>
		private const int SectorSize = 128;

		private List<NavigationPoint> Nodes { get; }
		/// <summary>
		/// Minimum corner of the node bounding box; sector indices are measured from it.
		/// </summary>
		private readonly Vector2 leftTopPosition;
		private readonly Sector[,] sectors;
		private readonly int wightSectors;
		private readonly int heightSectors;
		/// <summary>
		/// Edge under examination in FindPath, kept on the instance and guarded by the same lock.
		/// </summary>
		private (NavigationPoint, float) currentNeighbour = (null, default);

		/// <summary>
		/// Example: nodes spanning X from 0 to 300 give (int)(300 / 128) + 1 = 3 columns covering 0
		/// to 383.
		/// </summary>
		public NavigationGraph(List<NavigationPoint> nodes)
		{
			Nodes = nodes;
			leftTopPosition = new Vector2(float.MaxValue, float.MaxValue);
			var rightBottomPosition = new Vector2(float.MinValue, float.MinValue);
			foreach (var node in nodes) {
				leftTopPosition = new Vector2(Mathf.Min(node.Position.X, leftTopPosition.X),
					Mathf.Min(node.Position.Y, leftTopPosition.Y));
				rightBottomPosition = new Vector2(Mathf.Max(node.Position.X, rightBottomPosition.X),
					Mathf.Max(node.Position.Y, rightBottomPosition.Y));
			}
			// With no nodes the box collapses to the origin, giving a single 1 by 1 sector grid.
			if (nodes.Count == 0) {
				leftTopPosition = Vector2.Zero;
				rightBottomPosition = Vector2.Zero;
			}
			wightSectors = (int)((rightBottomPosition.X - leftTopPosition.X) / SectorSize) + 1;
			heightSectors = (int)((rightBottomPosition.Y - leftTopPosition.Y) / SectorSize) + 1;
			sectors = new Sector[wightSectors, heightSectors];
			foreach (var node in nodes) {
				// The offset is truncated to int before dividing, so nodes land in sectors by
				// whole units.
				int x = (int)(node.Position.X - leftTopPosition.X) / SectorSize;
				int y = (int)(node.Position.Y - leftTopPosition.Y) / SectorSize;
				if (sectors[x, y] == null) {
					sectors[x, y] = new Sector();
				}
				sectors[x, y].Points.Add(node);
			}
		}

		public List<Vector2> FindPath(NavigationPoint startPoint, Vector2 endPosition, IEnumerable<string> disabledPoints,
			IEnumerable<string> disabledGroups, float randomFactorFindPath, HashSet<NavigationPoint> busyPoints,
			float busyPointWeight, bool ignoreDisabledPointsForEndPoint = false)
		{
			// With the ignore flag, the end point may be a disabled point. The search still
			// accepts the goal when it is inactive.
			var endPoint = FindClosestPoint(endPosition,
				ignoreDisabledPointsForEndPoint ? null : disabledPoints,
				ignoreDisabledPointsForEndPoint ? null : disabledGroups);
			return FindPath(startPoint, endPoint, disabledPoints, disabledGroups, randomFactorFindPath, busyPoints,
				busyPointWeight);
		}

		public List<Vector2> FindPath(Vector2 startPosition, NavigationPoint endPoint, IEnumerable<string> disabledPoints,
			IEnumerable<string> disabledGroups, float randomFactorFindPath, HashSet<NavigationPoint> busyPoints,
			float busyPointWeight)
		{
			var startPoint = FindClosestPoint(startPosition, disabledPoints, disabledGroups);
			return FindPath(startPoint, endPoint, disabledPoints, disabledGroups, randomFactorFindPath, busyPoints,
				busyPointWeight);
		}

		public List<Vector2> FindPath(Vector2 startPosition, Vector2 endPosition, IEnumerable<string> disabledPoints,
			IEnumerable<string> disabledGroups, float randomFactorFindPath, HashSet<NavigationPoint> busyPoints,
			float busyPointWeight, bool ignoreDisabledPointsForEndPoint = false)
		{
			var startPoint = FindClosestPoint(startPosition, disabledPoints, disabledGroups);
			var endPoint = FindClosestPoint(endPosition, ignoreDisabledPointsForEndPoint ? null : disabledPoints, ignoreDisabledPointsForEndPoint ? null : disabledGroups);
			return FindPath(startPoint, endPoint, disabledPoints, disabledGroups, randomFactorFindPath, busyPoints, busyPointWeight);
		}

		/// <summary>
		/// Returns positions from start to goal, or null when the open set empties without reaching
		/// the goal.
		/// </summary>
		public List<Vector2> FindPath(NavigationPoint startPoint, NavigationPoint endPoint,
			IEnumerable<string> disabledPoints, IEnumerable<string> disabledGroups, float randomFactorFindPath,
			HashSet<NavigationPoint> busyPoints, float busyPointWeight)
		{
			// Search state is shared on the nodes, so only one search runs at a time. The finally
			// block restores every node, even on an exception.
			lock (this) {
				try {
					if (disabledPoints != null) {
						SetPointsIsActive(disabledPoints, false);
					}
					if (disabledGroups != null) {
						SetGroupsIsActive(disabledGroups, false);
					}
					var start = startPoint;
					var goal = endPoint;
					HashSet<NavigationPoint> closeSet = new HashSet<NavigationPoint>();

					// The open set is a list scanned linearly for the lowest FScore.
					List<NavigationPoint> openSet = new List<NavigationPoint> { start };
					((INavigationPoint)start).GScore = 0;
					((INavigationPoint)start).FScore = (start.Position - goal.Position).Length;

					while (openSet.Count > 0) {
						NavigationPoint current = openSet.First();
						for (int i = 0; i < openSet.Count; i++)
							if (((INavigationPoint)openSet[i]).FScore < ((INavigationPoint)current).FScore)
								current = openSet[i];

						if (current == goal) {
							var path = ReconstructPath(current);
							path.Reverse();
							return path;
						}
						openSet.Remove(current);
						closeSet.Add(current);

						for (int e = 0, iLen = current.Neighbours.Count; e < iLen; e++) {
							currentNeighbour = current.Neighbours[e];
							INavigationPoint neighbour = currentNeighbour.Item1;
							// Closed points are skipped. Inactive points are skipped unless they
							// are the goal.
							if (!closeSet.Contains(currentNeighbour.Item1) && (neighbour.IsActive || currentNeighbour.Item1 == goal)) {
								// Edge cost is increased by busyPointWeight when either end is
								// busy, then scaled by a random value in [1 - r, 1 + r]. Example:
								// cost 10, weight 5 and r = 0.1 give 13.5 to 16.5.
								float tentativeG = ((INavigationPoint)current).GScore +
												   ((busyPoints != null &&
													   (busyPoints.Contains(currentNeighbour.Item1) ||
														busyPoints.Contains(current))
														 ? currentNeighbour.Item2 + busyPointWeight
														 : currentNeighbour.Item2)
												   * Mathf.RandomFloat(1 - randomFactorFindPath,
													   1 + randomFactorFindPath));
								// A newly seen point always takes this route. A point already open
								// only does so when the new cost is lower.
								if (!openSet.Contains(currentNeighbour.Item1)) {
									openSet.Add(currentNeighbour.Item1);
								} else if (tentativeG >= neighbour.GScore) {
									continue;
								}
								neighbour.CameFrom = current;
								neighbour.GScore = tentativeG;
								neighbour.FScore = neighbour.GScore + (currentNeighbour.Item1.Position - goal.Position).Length;
							}
						}
					}
					return null;
				} finally {
					foreach (var point in Nodes) {
						((INavigationPoint)point).Reset();
					}
				}
			}
		}

		/// <summary>
		/// Walks depth-first from the closest usable point. Neighbours are kept within
		/// straight-line range of that start point, not within path distance, and disabled ids and
		/// groups are skipped.
		/// </summary>
		public HashSet<NavigationPoint> GetReachablePoints(Vector2 position, IEnumerable<string> disabledPoints,
			IEnumerable<string> disabledGroups, float range)
		{
			HashSet<string> hashDisabledPoints = null;
			HashSet<string> hashDisabledGroups = null;
			if (disabledPoints != null) {
				hashDisabledPoints = new HashSet<string>(disabledPoints);
			}
			if (disabledGroups != null) {
				hashDisabledGroups = new HashSet<string>(disabledGroups);
			}
			var starPoint = FindClosestPoint(position, disabledPoints, disabledGroups);
			HashSet<NavigationPoint> reachablePoints = new HashSet<NavigationPoint>();
			void CheckAndAddNeighbours(NavigationPoint currentPoint)
			{
				reachablePoints.Add(currentPoint);
				foreach (var currentNeighbour in currentPoint.Neighbours) {
					if ((starPoint.Position - currentNeighbour.Item1.Position).Length < range
						&& !reachablePoints.Contains(currentNeighbour.Item1) 
						&& (hashDisabledPoints == null || !hashDisabledPoints.Contains(currentNeighbour.Item1.Id))
						&& (hashDisabledGroups == null || !hashDisabledGroups.Contains(currentNeighbour.Item1.GroupId))) {
						CheckAndAddNeighbours(currentNeighbour.Item1);
					}
				}
			}
			CheckAndAddNeighbours(starPoint);
			return reachablePoints;
		}

		/// <summary>
		/// Returns the nearest active point not listed as disabled, or null when none exists.
		/// </summary>
		public NavigationPoint FindClosestPoint(Vector2 position, IEnumerable<string> disabledPoints,
			IEnumerable<string> disabledGroups)
		{
			HashSet<string> hashDisabledPoints = null;
			HashSet<string> hashDisabledGroups = null;
			if (disabledPoints != null) {
				hashDisabledPoints = new HashSet<string>(disabledPoints);
			}
			if (disabledGroups != null) {
				hashDisabledGroups = new HashSet<string>(disabledGroups);
			}
			float distance = float.MaxValue;
			NavigationPoint point = null;
			var distanceInSectors = 1;
			var iteratedAllSectors = true;
			lock (this) {
				// After the first pass that finds a point, one more wider pass runs. A point in a
				// farther sector can be closer than one found nearby, for example across a
				// diagonal.
				while (iteratedAllSectors) {
					if (point != null) {
						iteratedAllSectors = false;
					}

					List<(int, int)> sectorsIndex = new List<(int, int)>();
					// Despite their names, these are the column and row of the sector holding the
					// position.
					int indexLeftTop = (int)((position.X - leftTopPosition.X) / SectorSize);
					int indexRightBottom = (int)((position.Y - leftTopPosition.Y) / SectorSize);
					for (var fromDistanceX = -distanceInSectors; fromDistanceX <= distanceInSectors; fromDistanceX++) {
						for (var fromDistanceY = -distanceInSectors; fromDistanceY <= distanceInSectors; fromDistanceY++) {
							if (indexLeftTop + fromDistanceX >= 0 && indexRightBottom + fromDistanceY >= 0
								&& indexLeftTop + fromDistanceX < wightSectors && indexRightBottom + fromDistanceY < heightSectors) {
								// The first pass covers the 3 by 3 block including the centre.
								// Later passes cover the whole wider square except its centre, so
								// inner sectors are scanned again.
								if (fromDistanceX != 0 || fromDistanceY != 0 || distanceInSectors <= 1) {
									sectorsIndex.Add((indexLeftTop + fromDistanceX, indexRightBottom + fromDistanceY));
								}
							}
						}
					}

					foreach (var sectorIndex in sectorsIndex) {
						var currentSector = sectors[sectorIndex.Item1, sectorIndex.Item2];
						if (currentSector != null) {
							var currentPoints = currentSector.Points;
							if (currentPoints != null) {
								foreach (var node in currentPoints) {
									if (hashDisabledPoints != null && hashDisabledPoints.Contains(node.Id)) {
										continue;
									}
									if (hashDisabledGroups != null && hashDisabledGroups.Contains(node.GroupId)) {
										continue;
									}
									if (!((INavigationPoint)node).IsActive) {
										continue;
									}
									var subtractDistance = (position - node.Position).Length;
									// On equal distance the later node wins.
									if (distance < subtractDistance) {
										continue;
									}
									distance = subtractDistance;
									point = node;
								}
							}
						}
					}
					distanceInSectors++;
					// Stops once the square has grown past any sector of the grid, even if nothing
					// was found.
					if (distanceInSectors > Math.Abs(indexLeftTop) + Math.Abs(indexRightBottom) + wightSectors + heightSectors) {
						break;
					}
				}
			}
			return point;
		}

		/// <summary>
		/// The new point is not added to Nodes or to any sector, and its edges lead only outward.
		/// Other points cannot route back into it.
		/// </summary>
		public NavigationPoint CreateNavigationPoint(Vector2 point, List<Vector2> neighbours,
			IEnumerable<string> disabledPoints, IEnumerable<string> disabledGroups)
		{
			NavigationPoint newPoint = new NavigationPoint("startPoint", string.Empty, point);
			foreach (var neighbourPosition in neighbours) {
				var neighbour = FindClosestPoint(neighbourPosition, disabledPoints, disabledGroups);
				newPoint.Neighbours.Add((neighbour,
					(neighbour.Position - point).Length));
			}
			return newPoint;
		}

		/// <summary>
		/// Follows CameFrom links from the goal, producing positions in goal-to-start order.
		/// </summary>
		private List<Vector2> ReconstructPath(NavigationPoint node)
		{
			var path = new List<Vector2> { node.Position };
			NavigationPoint current = node;
			while (((INavigationPoint)current).CameFrom != null) {
				current = ((INavigationPoint)current).CameFrom;
				path.Add(current.Position);
			}
			return path;
		}

		/// <summary>
		/// Compares each node id with each given id, so the cost grows with nodes times ids.
		/// </summary>
		private void SetPointsIsActive(IEnumerable<string> points, bool isActive)
		{
			foreach (var currentPoint in Nodes) {
				foreach (var p in points) {
					if (currentPoint.Id.Equals(p)) {
						((INavigationPoint)currentPoint).IsActive = isActive;
					}
				}
			}
		}

		private void SetGroupsIsActive(IEnumerable<string> groupsId, bool isActive)
		{
			foreach (var currentPoint in Nodes) {
				if (groupsId.Contains(currentPoint.GroupId)) {
					((INavigationPoint)currentPoint).IsActive = isActive;
				}
			}
		}
		/// <summary>
		/// Bookkeeping that A* writes during a search. FindPath clears it with Reset after every
		/// search.
		/// </summary>
		private interface INavigationPoint
		{
			bool IsActive { get; set; }
			NavigationPoint CameFrom { get; set; }
			float GScore { get; set; }
			float FScore { get; set; }
			void Reset();
		}
	}
}
