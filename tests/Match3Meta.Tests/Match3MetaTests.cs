/*
 * Sets up an isolated config and level-pool folder and a local-only city, writes three level
 * files, then saves the city config. The main sequence gets two of the levels and a branch gets
 * the third. After a reload, tier packs are loaded by level identity and checked for the right
 * level and parsed values, and a clone is checked for a fresh key.
 */
using System;
using System.IO;
using Match3.Meta;
using Xunit;

public class Match3MetaTests
{
	[Fact]
	public void LevelIsPickedFromTheSavedCityConfig()
	{
		// A fresh GUID folder per run keeps level files from earlier runs out of the pool.
		var root = Path.Combine(Path.GetTempPath(), $"match3meta-{Guid.NewGuid():N}");
		var configs = Directory.CreateDirectory(Path.Combine(root, "Master")).FullName;
		var levels = Directory.CreateDirectory(Path.Combine(root, "Pool")).FullName;
		CfgManager.ResetConfigsDirectories(configs, levels);
		CityManager.OnlyLocal = true;

		var city = new City("Test");
		var config = CityManager.CreateNewCity(city, CityConfig.CurrentVersion, 0, 0);
		var ids = new LevelIdentifier[3];
		for (var i = 0; i < ids.Length; i++) {
			ids[i] = new LevelIdentifier(Guid.NewGuid());
			// Each file has two tiers with turnLimit 10 + i, so ids[1] carries turnLimit 11 and
			// the board text "ab\n".
			File.WriteAllText(Path.Combine(levels, ids[i].GetFilename()), $"Tier 1\nturnLimit = {10 + i}\nboard =\nab\n\nTier 2\ntimeLimit = 5\n");
		}
		config.AddLevel(ids[0]);
		config.AddLevel(ids[1]);
		// The branch is attached to index 1, which the later lookup reaches as level index 0 with
		// sublevel 0.
		config.AddBranchLevel(ids[2], config.AddBranch(1));
		CityManager.SaveConfig(city);
		// Invalidate drops the cached state, so the loads below come from the saved config.
		CityManager.Invalidate();

		var second = CityConfig.LoadTierPack(new LevelIdentity(city, 1, null, null), true);
		Assert.Equal(ids[1], second.Identifier);
		Assert.Equal(1, second.LevelIndex);
		Assert.Equal(11, second[0].turnLimit);
		// A copy is written and read back as text, and gets its own key.
		var copy = second.Clone();
		Assert.NotEqual(second.Identifier, copy.Identifier);
		Assert.Equal((11, "ab\n", 5), (copy[0].turnLimit, copy[0].board, copy[1].timeLimit));
		// A branch hangs on its 1-based unlocking level: level index 0, sublevel 0.
		Assert.Equal(ids[2], CityConfig.LoadTierPack(new LevelIdentity(city, 0, 0, null), true).Identifier);
		Assert.Contains(city, CityManager.EnumerateCities(), City.EqualityComparer);
	}
}
