using Xunit;

/// <summary>The host program run as a player starts the game (a process of its own: the game's singletons live for the process).</summary>
public class StartTests
{
	/// <summary>
	/// Each first screen (RobotGame's GameStartMode) runs through the host program to its end; the
	/// screen's scene, blank here, is loaded.
	/// </summary>
	[Theory]
	[InlineData(0, "Group_Start/Assets_MainMenu/Scenes/MainMenu")]
	[InlineData(1, "Group_World/Group_GUI/Assets_Fragments/Scenes/FragmentWorldMenu")]
	[InlineData(2, "Group_Match3Game/Group_Legacy/Shell/GameScreenRE3")]
	[InlineData(3, "Group_Dev/Master/ExperimentsFragment")]
	public void EachFirstScreenRunsThroughTheHost(int gameStartMode, string screenScene)
	{
		var home = GameRun.NewHome();
		GameRun.SetGameStartMode(home, gameStartMode);
		var (exitCode, output) = GameRun.RunHost(home, 300);
		Assert.Equal(0, exitCode);
		Assert.Contains("Activity destroyed after 300 frames", output);
		Assert.DoesNotContain("Unhandled exception", output);
		Assert.DoesNotContain("FileNotFoundException", output);
		Assert.Contains($"Scene '{screenScene}'", output);
	}
}
