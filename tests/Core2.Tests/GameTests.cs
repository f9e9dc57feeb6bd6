/*
 * Checks the startup callback order of the shared test game, the callbacks run by one frame, that
 * a second Game.Activate throws, and that a fast-forward runs its time in steps before the next
 * frame and then reports that it is done.
 */
using System;
using System.Linq;
using Cyvinix.Core2.Common.GameSystem;
using Xunit;

[Collection("Game")]
public class GameTests
{
	[Fact]
	public void StartsInTheDocumentedOrderAndThenRunsEachFrameThroughItsExtension()
	{
		TestGame.Ensure();
		var startup = new[] {
			"OnGetGameEnvironment", "OnEnvironmentSetup", "OnInitializeLogging", "OnInitializeStorages",
			"OnInitializeAssetBundle", "OnFirstFastInitializing", "OnInalienableInitializing",
			"OnAdditionalInitializing", "OnLoadFonts", "OnGameStart",
		};
		Assert.Equal(startup, TestGame.Calls.Take(startup.Length));

		TestGame.Calls.Clear();
		TestGame.Frame();
		Assert.Equal(new[] { "OnFrameUpdating", "OnFrameUpdated", "OnRootRendered", "OnRootAfterEndFrame" }, TestGame.Calls);
		// The game is already active, so activating it again throws.
		Assert.Throws<InvalidOperationException>(() => Game.Activate(null));
	}

	[Fact]
	public void AFastForwardRunsItsTimeBeforeTheNextFrameAndReportsWhenDone()
	{
		TestGame.Ensure();
		int frame = Game.Instance.FrameIndex;
		bool done = false;
		// The delegate returns the seconds to run and a callback invoked when they have run.
		Game.Instance.FastForward(() => (0.1f, () => done = true));
		TestGame.Frame();
		Assert.True(done);
		// 0.1 s at most 0.03 s a step is four steps, then the frame's own update.
		Assert.True(Game.Instance.FrameIndex - frame >= 5);
	}
}

/// <summary>
/// Declares the Game collection, whose tests share one game and so run without parallelism.
/// </summary>
[CollectionDefinition("Game", DisableParallelization = true)]
public class GameCollection
{
}
