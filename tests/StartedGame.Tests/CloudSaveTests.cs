using System.Threading;
using CyvaNex.Common.CloudSave;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using Robot.Layer3.Common.Player;
using Xunit;

public class CloudSaveTests
{
	[Fact]
	public void UploadsFollowTheChangesOfProgressAndNotTheFrames()
	{
		// Driven from this test's thread, as the host drives the game from its main thread.
		var host = GameRun.Started;
		var uploads = 0;
		ISubscription subscription = null;
		CloudSaveManager.Instance.Changed.Subscribe(ref subscription, () => uploads++);
		// Idle: the game's time changes the save every frame.
		for (var i = 0; i < 300; i++) {
			host.Frame(1 / 60f);
			Thread.Sleep(16);
		}
		Assert.InRange(uploads, 2, 20);

		// A life spent reaches the server.
		PlayerHealth.Instance.ConsumeLife();
		var changed = SharedStorage.Instance.ChangeDate;
		for (var i = 0; i < 600 && !(CloudSaveManager.Instance.LastUploadedSave?.ChangeDate >= changed); i++) {
			host.Frame(1 / 60f);
			Thread.Sleep(16);
		}
		Assert.True(CloudSaveManager.Instance.LastUploadedSave.ChangeDate >= changed);
		subscription.Unsubscribe();
	}
}
