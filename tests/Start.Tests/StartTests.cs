using System;
using AndroidHost;
using CyvaNex.Common.Network;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.GameSystem;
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
		using var server = new GameServer.Server(ServerSetting.Port());
		var host = new Host();
		host.Create();
		for (var i = 0; i < 600 && NetworkManager.Instance == null; i++)
			host.Frame(1 / 60f);
		Assert.True(Game.Instance.FrameIndex > 0);
		Assert.NotNull(SharedStorage.Instance);
		Assert.NotNull(LocalEncryptedStorage.Instance);
		Assert.NotNull(NetworkManager.Instance);

		var activity = ActivityManager.Instance.ShowActivity<BackActivity>();
		host.Frame(1 / 60f);
		host.BackPressed();
		Assert.True(activity.BackPressed);
		host.Destroy();
	}
}
