using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AlarmManager = Android.App.AlarmManager;
using CyvaNex.Common.GDPR;
using CyvaNex.Common.Notifications;
using Quarenia.Analytics;
using Robot.Layer3.Common.Player;
using Xunit;

/// <summary>
/// The meta jobs of a new player from the program's start through the host's classes. The game
/// lives once for the process (GameRun.Started), so each test takes the state the others leave.
/// </summary>
public class MetaJobsTests
{
	private static readonly System.Collections.Concurrent.BlockingCollection<Action> gameThreadActions = new System.Collections.Concurrent.BlockingCollection<Action>();

	private static AndroidHost.Host Host => GameRun.Started;

	/// <summary>
	/// The game checks that its frames run on the thread that started it, and xunit may run each
	/// test on another thread: every test runs on this one thread.
	/// </summary>
	static MetaJobsTests()
	{
		new Thread(() => {
			foreach (var action in gameThreadActions.GetConsumingEnumerable())
				action();
		}) { IsBackground = true }.Start();
	}

	private static void OnGameThread(Action test)
	{
		System.Runtime.ExceptionServices.ExceptionDispatchInfo failure = null;
		using var done = new ManualResetEventSlim();
		gameThreadActions.Add(() => {
			try {
				test();
			} catch (Exception e) {
				failure = System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e);
			}
			done.Set();
		});
		done.Wait();
		failure?.Throw();
	}

	/// <summary>Runs frames until the condition holds (at most about ten seconds).</summary>
	private static bool Until(Func<bool> condition)
	{
		for (var i = 0; i < 600 && !condition(); i++) {
			Host.Frame(1 / 60f);
			Thread.Sleep(15);
		}
		return condition();
	}

	/// <summary>An observer beside the game's own consumers, taking every event the manager hands out.</summary>
	private class Observer : IAnalyticsConsumer
	{
		public readonly List<AnalyticsEvent> Events = new List<AnalyticsEvent>();
		void IAnalyticsConsumer.Prepare(Action<Action> invokeOnNextFrameAction) { }
		void IAnalyticsConsumer.Activate() { }
		void IAnalyticsConsumer.Deactivate() { }
		void IAnalyticsConsumer.TrackEvent(AnalyticsEvent @event) => Events.Add(@event);
	}

	/// <summary>The switch button of the notifications request, whose art is absent.</summary>
	private class NotificationsSwitch : SwitchNotificationsEnabilityOnClickComponent
	{
		public void Click() => OnClick();
	}

	[Fact]
	public void AnalyticsEventsAreHeldUntilGdprIsAcceptedThenReachTheConsumers()
	{
		OnGameThread(() => {
			_ = Host;
			var observer = new Observer();
			AnalyticsManager.Instance.Register(observer);
			Assert.Equal(GdprManager.ManagerState.Unaccepted, GdprManager.Instance.State);
			Host.Frame(1 / 60f);
			Assert.False(AnalyticsManager.Instance.LicenseAgreementsAccepted);
			Assert.Empty(observer.Events);

			GdprManager.Instance.Accept(30);
			Assert.True(AnalyticsManager.Instance.LicenseAgreementsAccepted);
			// The held events of the start come first (once the player's id is known), the device's
			// user update among them.
			Assert.True(Until(() => observer.Events.Any(e => e.Type == AnalyticsEventType.UserUpdate)));
			var held = observer.Events.Count;
			PlayerHealth.Instance.ConsumeLife();
			Assert.True(Until(() => observer.Events.Skip(held).Any(e => (e as CustomAnalyticsEvent)?.EventName == "Lives.Changed")));
		});
	}

	[Fact]
	public void NotificationsAreScheduledInTheBackgroundAndCancelledWhenSwitchedOff()
	{
		OnGameThread(() => {
			_ = Host;
			var button = new NotificationsSwitch();
			button.Click();
			Assert.True(NotificationManager.Instance.IsNotificationsEnabled);
			// A level's start takes a life, so the lives are full again later.
			PlayerHealth.Instance.ConsumeLife();
			Host.Frame(1 / 60f);
			Host.ToBackground();
			Assert.True(SpinWait.SpinUntil(() => { lock (AlarmManager.Scheduled) return AlarmManager.Scheduled.Count > 0; }, 5000));
			Host.ToForeground();

			button.Click();
			Assert.False(NotificationManager.Instance.IsNotificationsEnabled);
			Host.Frame(1 / 60f);
			Assert.True(SpinWait.SpinUntil(() => { lock (AlarmManager.Scheduled) return AlarmManager.Scheduled.Count == 0; }, 5000));
		});
	}
}
