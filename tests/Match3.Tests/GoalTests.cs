/*
 * Reads GoalsLevel.txt from the test output's Data folder into a LevelInfo and checks the goals
 * and turn limit derived from it. A second test writes that level, extended with a spawner of
 * trash only, into a fresh directory set as the config directories, then checks WarningHelper's
 * warnings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lime;
using Match3.Game;
using Match3.Game.Common.Extra;
using Match3.Meta;
using Xunit;

namespace Match3.Tests
{
	public class GoalTests
	{
		[Fact]
		public void LevelGoalsCountTheScoreDropsOnBoardAndStillToComeAndMarbles()
		{
			TestEnvironment.Install();
			var info = new LevelInfo();
			using (var reader = new StreamReader(Path.Combine(System.AppContext.BaseDirectory, "Data", "GoalsLevel.txt"))) {
				info.LoadLevel(reader);
			}
			info.OnLoad();

			var goals = BoardGoal.GetGoals(info, 4);

			// One drop stands on the board and two more are still to spawn.
			Assert.Equal(
				new[] { (GoalType.Score, 500), (GoalType.Drop, 3), (BoardGoal.GetGoalType(ItemKind.ItemMarble3), 12) },
				goals.Select(g => (g.Type, g.Target)));
			Assert.Equal(20, info.turnLimit);
		}

		[Fact]
		public void ADropLevelWhoseOnlySpawnerSpawnsTrashIsWarnedToHaveNoCornerstoneSource()
		{
			TestEnvironment.Install();
			// A new Guid-named temp directory starts empty, so only the level written here is
			// found there.
			var levels = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), $"match3goals-{Guid.NewGuid():N}")).FullName;
			CfgManager.ResetConfigsDirectories(levels, levels);
			var id = new LevelIdentifier(Guid.NewGuid());
			var spawner = CellExtraManager.FormatJsonExtra(IntVector2.Zero, new List<ICellExtraData> { new SpawnerExtra(new[] { new SpawnerData("Trash") }) });
			// A "Tier 1" line, then the level text trimmed of trailing whitespace, then the
			// spawner's JSON line for cell (0, 0).
			File.WriteAllText(Path.Combine(levels, id.GetFilename()),
				"Tier 1\n" + File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "GoalsLevel.txt")).TrimEnd() + "\n" + spawner + "\n");

			var warnings = WarningHelper.GetWarnings(new[] { new WarningHelper.LevelDescription { Identifier = id, Order = 1 } });

			// The warnings are grouped, so every group is flattened before the message is searched
			// for.
			Assert.Contains(warnings.Values.SelectMany(w => w), w => w.WarningMessage == "Has no cornerstone source");
		}
	}
}
