using CyvaNex.Common.Network;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.GameSystem;
using Robot.Layer3.Common.Match3Meta;
using Robot.Layer3.Common.QuestSystem;
using Xunit;

public class StartTests
{
	private class BackActivity : Activity
	{
		public bool BackPressed;
		protected override void OnBackButtonPressed(BackButtonEventArgs eventArgs) => BackPressed = eventArgs.Handled = true;
	}

	[Fact]
	public void TheHostStartsTheGameRunsItsFramesAndHandsOnTheBackPress()
	{
		// The game shows its first activity once every initialization step has run.
		var host = GameRun.Started;
		Assert.NotNull(ActivityManager.Instance.GetActivity());
		Assert.True(Game.Instance.FrameIndex > 0);
		Assert.NotNull(SharedStorage.Instance);
		Assert.NotNull(LocalEncryptedStorage.Instance);
		Assert.NotNull(NetworkManager.Instance);
		Assert.NotNull(QuestManager.Instance);
		Assert.NotNull(Match3MetaManager.Instance);

		var activity = ActivityManager.Instance.ShowActivity<BackActivity>();
		host.Frame(1 / 60f);
		host.BackPressed();
		Assert.True(activity.BackPressed);
	}
}
