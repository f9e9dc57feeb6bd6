/*
 * Three tests share GameRun.Started, a game that is already running and is advanced only when the
 * test calls host.Frame. Each test sets up an activity or input through the host, runs frames, and
 * then checks what the game observed. The first test checks the startup singletons and that a back
 * press reaches the shown activity. The second checks that back in the start activity activates
 * FragmentStartGame. The third checks, frame by frame, the root input state produced by host
 * touches.
 */
using System.Collections.Generic;
using System.Threading;
using AndroidHost;
using CyvaNex.Common.Network;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.GameSystem;
using Lime;
using Robot.Layer3.Common.Activities;
using Robot.Layer3.Common.Fragments;
using Robot.Layer3.Common.Match3Meta;
using Robot.Layer3.Common.QuestSystem;
using Xunit;

/// <summary>The game started in this test process as the host starts it, driven from the test's thread.</summary>
public class StartedGameTests
{
	/// <summary>
	/// The activity records that its back handler ran, so the test can tell the press reached the
	/// current activity.
	/// </summary>
	private class BackActivity : Activity
	{
		public bool BackPressed;
		/// <summary>
		/// The chained assignment first sets Handled to true and then copies that value into
		/// BackPressed.
		/// </summary>
		protected override void OnBackButtonPressed(BackButtonEventArgs eventArgs) => BackPressed = eventArgs.Handled = true;
	}

	[Fact]
	public void TheHostStartsTheGameRunsItsFramesAndHandsOnTheBackPress()
	{
		// The game shows its first activity once every initialization step has run.
		var host = GameRun.Started;
		Assert.NotNull(ActivityManager.Instance.GetActivity());
		// A frame index above zero shows that frames had already run before the host was returned.
		Assert.True(Game.Instance.FrameIndex > 0);
		Assert.NotNull(SharedStorage.Instance);
		Assert.NotNull(LocalEncryptedStorage.Instance);
		Assert.NotNull(NetworkManager.Instance);
		Assert.NotNull(QuestManager.Instance);
		Assert.NotNull(Match3MetaManager.Instance);

		var activity = ActivityManager.Instance.ShowActivity<BackActivity>();
		// One frame runs before the press so the shown activity can become current; the next test
		// waits for that by looping.
		host.Frame(1 / 60f);
		host.BackPressed();
		Assert.True(activity.BackPressed);
	}

	[Fact]
	public void BackInTheMainMenuLeavesTheMenu()
	{
		var host = GameRun.Started;
		var start = ActivityManager.Instance.ShowActivity<ActivityStart>();
		// The loop is capped at 60 frames, and the back press is sent even if the start activity
		// never became current.
		for (var i = 0; i < 60 && ActivityManager.Instance.GetActivity() != start; i++)
			host.Frame(1 / 60f);
		host.BackPressed();
		host.Frame(1 / 60f);
		Assert.Contains(start.Fragments, fragment => fragment is FragmentStartGame && fragment.IsActive);
	}

	[Fact]
	public void ATouchPassedToTheHostReachesTheGamesInput()
	{
		var host = GameRun.Started;
		var input = Game.Root.Input;
		(Vector2, bool, bool, bool) frameInput = default;
		// Read runs inside the root's Updating, so it samples the input during the frame that
		// consumed the touch.
		void Read(float delta) => frameInput = (input.MousePosition, input.IsMousePressed(0), input.WasMousePressed(0), input.WasMouseReleased(0));
		var seen = new List<(Vector2, bool, bool, bool)>();
		Game.Root.Updating += Read;
		// Traced: the down gives (100,200) pressed and just-pressed; the move gives (300,400)
		// pressed only; the up gives just-released; the empty action gives all flags false with
		// the position kept.
		foreach (var touch in new System.Action[] { () => host.TouchDown(new Vector2(100, 200)), () => host.TouchMove(new Vector2(300, 400)), host.TouchUp, () => { } }) {
			touch();
			host.Frame(1 / 60f);
			seen.Add(frameInput);
		}
		// Read is removed so later frames of the shared game do not keep writing frameInput.
		Game.Root.Updating -= Read;
		Assert.Equal(new[] {
			(new Vector2(100, 200), true, true, false),
			(new Vector2(300, 400), true, false, false),
			(new Vector2(300, 400), false, false, true),
			(new Vector2(300, 400), false, false, false),
		}, seen);
	}
}
