using System.Collections.Generic;
using System.Linq;

namespace Match3.Game
{
	/// <summary>
	/// Tells how close the board is to a win: whether one more move, or one hammer blow, could
	/// complete the goals.
	/// </summary>
	public class BoardAnalyzer
	{
		/// <summary>
		/// A move clears at least a match of three.
		/// </summary>
		private const int HitsPerMove = 3;
		private const int HitsPerHammer = 1;

		private readonly List<BoardGoal> goals;

		public BoardAnalyzer(PlayBoard board, PowerUpsController powerUps, List<BoardGoal> goals)
		{
			this.goals = goals;
		}

		/// <summary>
		/// True when a single goal is left and one move could finish it.
		/// </summary>
		public bool CheckMonetizationPoint() => IsOneGoalLeftWithin(HitsPerMove);

		/// <summary>
		/// True when a single goal is left and one hammer blow could finish it.
		/// </summary>
		public bool CalculateHammer() => IsOneGoalLeftWithin(HitsPerHammer);

		private bool IsOneGoalLeftWithin(int hits)
		{
			var open = goals.Where(goal => !goal.IsCompleted).ToList();
			if (open.Count != 1) {
				return false;
			}
			var goal = open[0];
			var left = goal.HitPoints?.Invoke() ?? goal.Target - goal.GetCurrent(true, false);
			return left > 0 && left <= hits;
		}
	}
}
