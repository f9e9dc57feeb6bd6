using System.IO;
using System.Linq;
using Match3.Game;
using Xunit;

namespace Match3.Tests
{
	public class GoalTests
	{
		[Fact]
		public void LevelGoalsCountTheScoreDropsOnBoardAndStillToComeAndMarbles()
		{
			// Install runs once per process, so every test may call it.
			TestEnvironment.Install();
			var info = new LevelInfo();
			// The level file is read from Data beside the test binaries, so it must be copied to
			// the output folder.
			using (var reader = new StreamReader(Path.Combine(System.AppContext.BaseDirectory, "Data", "GoalsLevel.txt"))) {
				info.LoadLevel(reader);
			}
			info.OnLoad();

			var goals = BoardGoal.GetGoals(info, 4);

			// One drop stands on the board and two more are still to spawn.
			Assert.Equal(
				new[] { (GoalType.Score, 500), (GoalType.Drop, 3), (BoardGoal.GetGoalType(ItemKind.ItemMarble3), 12) },
				goals.Select(g => (g.Type, g.Target)));
			// The turn limit comes straight from the level file.
			Assert.Equal(20, info.turnLimit);
		}
	}
}
