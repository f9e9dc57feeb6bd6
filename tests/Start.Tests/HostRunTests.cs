using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text.Json.Nodes;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Yuzu;
using Xunit;

/// <summary>
/// Starts of the host program, as a player starts the game, with the game's server stand-in: the
/// saves it keeps across starts and the bundles it serves. (Each start is a process of its own: the
/// game's singletons live for the process.)
/// </summary>
public class HostRunTests
{
	[Fact]
	public void TheProgressIsKeptAcrossTwoStarts()
	{
		var home = GameRun.NewHome();
		Assert.Equal(0, GameRun.RunHost(home, 200).ExitCode);
		var (exitCode, output) = GameRun.RunHost(home, 200);
		Assert.Equal(0, exitCode);
		Assert.DoesNotContain("Reset game progress by GDPR request", output);
		// The second start found the save the first one made.
		var saves = JsonNode.Parse(File.ReadAllText(Path.Combine(home, ".local", "share", "GameServer", "Saves.json")));
		Assert.Single(saves["Saves"].AsArray());
	}

	/// <summary>The last main-sequence level passed (0 for level 1), as the game's shared storage file keeps it.</summary>
	private static int LastPassedLevelIndex(string home)
	{
		var path = Path.Combine(home, ".local", "share", "Sample Studio", "SharedStorage.dat");
		using var stream = File.OpenRead(path);
		var data = PersistenceLibrary.CreateForGameProgress().ReadObject<AsyncStorage2.StorageData>(path, stream);
		var storage = data.Members["Robot.Layer3.Common.Match3Meta.Match3MetaManager+Storage"];
		return (int)storage.GetType().GetField("TempLastPassedLevelIndex").GetValue(storage);
	}

	/// <summary>
	/// The README's example: started into the next level (GameStartMode 2), the touches of one
	/// swap win level 1; the next start goes on at level 2, where the same touches win nothing.
	/// </summary>
	[Fact]
	public void TheReadmesTouchesWinLevel1AndTheNextStartGoesOnAtLevel2()
	{
		var home = GameRun.NewHome();
		GameRun.SetGameStartMode(home, 2);
		string[] touches = { "wait 150", "down 257 554", "move 257 469", "up" };
		var (exitCode, output) = GameRun.RunHost(home, 400, touches);
		Assert.Equal(0, exitCode);
		Assert.Contains("Scene 'Group_Match3/Assets_Fragments/Scenes/FragmentMatch3WinRewards'", output);
		Assert.Equal(0, LastPassedLevelIndex(home));

		(exitCode, output) = GameRun.RunHost(home, 300, touches);
		Assert.Equal(0, exitCode);
		Assert.DoesNotContain("FragmentMatch3WinRewards", output);
		Assert.Equal(0, LastPassedLevelIndex(home));
	}

	[Fact]
	public void APatchServedIsDownloadedAndItsSettingsOverrideTheBuiltInOnesFromTheNextStart()
	{
		// A Data.Light patch whose game settings name another log file, put in the served folder.
		var folder = Path.Combine(AppContext.BaseDirectory, "bundles", "1.0");
		var info = Path.Combine(folder, "Data.Light.Android.json");
		var pack = Path.Combine(folder, "Data.Light.0.pack");
		var shipped = File.ReadAllText(info);
		using (var data = new ZipArchive(Assembly.Load("Assets.Android").GetManifestResourceStream("Assets.Android.Data.Android")))
		using (var settings = new StreamReader(data.GetEntry("Master/GameSettings.json").Open()))
		using (var zip = ZipFile.Open(pack, ZipArchiveMode.Create)) {
			using (var writer = new StreamWriter(zip.CreateEntry("Manifest.json").Open()))
				writer.Write("{\"BundleVersion\": 0}");
			using (var writer = new StreamWriter(zip.CreateEntry("Master/GameSettings.json").Open()))
				writer.Write(settings.ReadToEnd().Replace("\"Log.txt\"", "\"PatchedLog.txt\""));
		}
		File.WriteAllText(info, "{\"ActualVersion\": 0, \"Patches\": [{\"BaseVersion\": -1, \"CurrentVersion\": 0, \"Path\": \"1.0/Data.Light.0.pack\", \"Size\": " + new FileInfo(pack).Length + "}]}");
		try {
			var home = GameRun.NewHome();
			Assert.Equal(0, GameRun.RunHost(home, 300).ExitCode);
			Assert.Equal(0, GameRun.RunHost(home, 100).ExitCode);
			Assert.True(File.Exists(Path.Combine(home, ".local", "share", "Sample Studio", "PatchedLog.txt")));
		} finally {
			File.WriteAllText(info, shipped);
			File.Delete(pack);
		}
	}
}
