/*
 * Works out which board cells an area bomb hits. A strategy subclass, chosen from the bonus
 * config, supplies the shape test. The shared scan checks each cell in the square around the
 * center against that test. When the config flag IsHardWallStopBonuses is on, the scan also keeps
 * only cells whose path from the center crosses no wall. The result is a new list that no other
 * code shares.
 */
using System.Collections.Generic;
using Lime;
using Match3.Game.Extensions;

namespace Match3.Game
{
	internal static class AreaBombExplosion
	{
		/// <summary>
		/// Subclasses decide only shape membership through IsCellTraversable, and the base class
		/// does the scanning and the wall tracing.
		/// </summary>
		abstract class ExplosionStrategy
		{
			protected readonly PlayBoard PlayBoard;
			protected readonly IntVector2 Center;
			protected readonly int Radius;

			protected abstract bool IsCellTraversable(IntVector2 cellCoordinate);

			protected ExplosionStrategy(PlayBoard playBoard, IntVector2 center, int radius)
			{
				PlayBoard = playBoard;
				Center = center;
				Radius = radius;
			}

			/// <summary>
			/// Scans the (2·Radius+1)² square with x in the outer loop, so Radius 1 gives 9
			/// candidates. The shape test runs first, so wall tracing only happens for cells inside
			/// the shape.
			/// </summary>
			public IEnumerable<Cell> EnumerateCells()
			{
				var result = new List<Cell>();
				for (var x = Center.X - Radius; x <= Center.X + Radius; x++)
				{
					for (var y = Center.Y - Radius; y <= Center.Y + Radius; y++)
					{
						var coords = new IntVector2(x, y);
						if (IsCellTraversable(coords) && TraverseCells(Center, coords)) {
							result.Add(PlayBoard.GetCell(coords));
						}
					}
				}

				return result;
			}

			/// <summary>
			/// Walks from src toward dst one cell at a time and fails at the first wall crossed. It
			/// returns true at once for the center itself or when the config flag is off.
			/// </summary>
			bool TraverseCells(IntVector2 src, IntVector2 dst)
			{
				if (src == dst || !Match3GlobalEnvironment.Instance.Config.IsHardWallStopBonuses) {
					return true;
				} else {
					var delta = dst - src;
					var step = new IntVector2(delta.X.Sign(), delta.Y.Sign());

					// A straight line moves along one axis, and each step checks the wall on the
					// current cell's side facing the next cell.
					if (delta.X == 0 || delta.Y == 0) { // vertical and horizontal case
						do {
							if (PlayBoard.IsWallInDirection(src, step.ToDirection())) {
								return false;
							}
							src += step;
						} while (src != dst);
						return true;
					} else { // diagonal case / and \
						var stepH = new IntVector2(step.X, 0);
						var stepV = new IntVector2(0, step.Y);

						// An exact diagonal is blocked if the current cell has a wall on either
						// side it would leave through, or if both corner cells wall off the
						// diagonal target. The && binds tighter than ||.
						if (delta.X.Abs() == delta.Y.Abs()) { // strictly diagonal case
							do {
								if (
									PlayBoard.IsWallInDirection(src + stepH, stepV.ToDirection()) &&
									PlayBoard.IsWallInDirection(src + stepV, stepH.ToDirection()) ||
									PlayBoard.IsWallInDirection(src, stepH.ToDirection()) ||
									PlayBoard.IsWallInDirection(src, stepV.ToDirection()))
								{
									return false;
								}

								src += step;
							} while (src != dst);
							return true;
						} else { // determine nearest action (improperly)
							var currentPosition = src;
							do {
								float spaceH = Toolbox.TriangleSpaceSquared(currentPosition, dst, src + stepH);
								float spaceV = Toolbox.TriangleSpaceSquared(currentPosition, dst, src + stepV);

								var move = spaceH < spaceV ? stepH : stepV;
								if (PlayBoard.IsWallInDirection(src, move.ToDirection())) {
									return false;
								} else {
									src += move;
								}
							} while (src != dst);
							return true;
						}
					}
				}
			}
		}

		class DiamondExplosion : ExplosionStrategy
		{
			public DiamondExplosion(PlayBoard playBoard, IntVector2 center, int radius) : base(playBoard, center, radius) { }

			protected override bool IsCellTraversable(IntVector2 cellCoordinate)
			{
				// The shape is Manhattan distance ≤ Radius. With Radius 2, (1,1) is in and (2,1)
				// is out.
				return PlayBoard.IsValidCell(cellCoordinate) && (cellCoordinate - Center).ManhattanLength() <= Radius;
			}
		}

		class CircleExplosion : ExplosionStrategy
		{
			public CircleExplosion(PlayBoard playBoard, IntVector2 center, int radius) : base(playBoard, center, radius) { }

			protected override bool IsCellTraversable(IntVector2 cellCoordinate)
			{
				// The shape is Manhattan distance ≤ Radius+1, clipped by the square scan. With
				// Radius 2, (2,1) is in at distance 3 and (2,2) is out at distance 4.
				return PlayBoard.IsValidCell(cellCoordinate) && (cellCoordinate - Center).ManhattanLength() <= Radius + 1;
			}
		}

		class SquareExplosion : ExplosionStrategy
		{
			public SquareExplosion(PlayBoard playBoard, IntVector2 center, int radius) : base(playBoard, center, radius) { }

			protected override bool IsCellTraversable(IntVector2 cellCoordinate)
			{
				var shift = (cellCoordinate - Center).Abs();
				// The shape is Chebyshev distance ≤ Radius, so every valid cell in the scanned
				// square passes.
				return PlayBoard.IsValidCell(cellCoordinate) && System.Math.Max(shift.X, shift.Y) <= Radius;
			}
		}

		public static IEnumerable<Cell> Explode(PlayBoard playBoard, IntVector2 center, int radius)
		{
			ExplosionStrategy CreateStrategy(PlayBoard d, IntVector2 i, int r)
			{
				var bonusConfig = Match3GlobalEnvironment.Instance.BonusConfig;
				// The config value is cast to the enum, and Diamond and any unmatched value both
				// reach the default branch.
				switch ((Match3.Game.Match3GlobalEnvironment.BombExplosionPattern)bonusConfig.BombSettings.ExplosionPattern) {
					case Match3.Game.Match3GlobalEnvironment.BombExplosionPattern.Circle:
						return new CircleExplosion(d, i, r);
					case Match3.Game.Match3GlobalEnvironment.BombExplosionPattern.Square:
						return new SquareExplosion(d, i, r);
					default:
						return new DiamondExplosion(d, i, r);
				}
			}
			return CreateStrategy(playBoard, center, radius).EnumerateCells();
		}
	}
}
