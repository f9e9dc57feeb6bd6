using Com.Evdemex.Sdk;
using CyvaNex.Common.GDPR;
using Java.Interop.StandIns;
using Quarenia.Analytics;
using Robot.Layer3.Common.Player;
using Xunit;

/// <summary>
/// The Evdemex consumer of the game started in this test process, behind it the SDK's stand-in:
/// consent given and withdrawn as the GDPR window's buttons give and withdraw it.
/// </summary>
public class EvdemexConsentTests
{
	[Fact]
	public void OnceGdprIsAcceptedEventsAreTrackedAndWithdrawingConsentLeavesTheFramesGoingOn()
	{
		var host = GameRun.Started;
		var sdk = EvdemexSdk.Instance;
		GdprManager.Instance.Accept(30);
		// Activated once the player's id is known too, the consumer starts the SDK for that id.
		Assert.True(GameRun.Until(() => BelviTor.IsStarted));
		Assert.Equal(AnalyticsManager.Instance.UserId, BelviTor.UserId);

		// A life spent is tracked on the next frame, not held.
		var calls = sdk.TrackingCalls;
		PlayerHealth.Instance.ConsumeLife();
		Assert.True(GameRun.Until(() => sdk.TrackingCalls > calls));
		Assert.Equal("Lives.Changed", sdk.LastEventName);

		// Withdrawn: the SDK is shut down and no event is left waiting on it, so the frames go on;
		// a life spent now is held by the analytics manager, as before acceptance.
		GdprManager.Instance.Clear();
		Assert.False(BelviTor.IsStarted);
		calls = sdk.TrackingCalls;
		PlayerHealth.Instance.ConsumeLife();
		for (var i = 0; i < 30; i++)
			host.Frame(1 / 60f);
		Assert.Equal(calls, sdk.TrackingCalls);
	}
}
