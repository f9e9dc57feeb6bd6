using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using AlarmManager = Android.App.AlarmManager;
using CyvaNex.Common.CascadeEvent;
using CyvaNex.Common.ConditionalRewardEvent;
using CyvaNex.Common.GDPR;
using CyvaNex.Common.InGameCollectableCards;
using CyvaNex.Common.Notifications;
using CyvaNex.Common.PlayStreakEvent;
using CyvaNex.Common.RateUs;
using CyvaNex.Common.SafeEventSystem;
using CyvaNex.Common.Tournament;
using CyvaNex.Common.WinStreakEvent;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.RewardSystem;
using Lime;
using Match3.Game;
using Quarenia.Analytics;
using Robot.Layer3.Common.Activities;
using Robot.Layer3.Common.Match3Game;
using Robot.Layer3.Common.Match3Meta;
using Robot.Layer3.Common.Player;
using Robot.Layer3.Common.QuestSystem;
using Xunit;

/// <summary>
/// The meta jobs of a new player from the program's start through the host's classes. The game
/// lives once for the process (GameRun.Started), so each test takes the state the others leave.
/// </summary>
public class MetaJobsTests
{
	/// <summary>Closes the popups a reward put on the screen, as their close buttons do (their art is absent).</summary>
	private static void ClosePopups()
	{
		foreach (var fragment in ActivityManager.Instance.GetActivity().Fragments.Where(f => f.IsBehaviour(Fragment.BehaviourType.Independent)).ToList())
			fragment.RemoveFromActivity();
	}

	/// <summary>
	/// An observer beside the game's own consumers, taking every event the manager hands out. The
	/// game's consumers show nothing here: Evdemex's SDK (a stand-in here) sends its events nowhere,
	/// and Firebase, AppsFlyer and Facebook take marketing events only, of which a start sends one
	/// (Marketing) that none of their maps names.
	/// </summary>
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
		var host = GameRun.Started;
		var observer = new Observer();
		AnalyticsManager.Instance.Register(observer);
		Assert.Equal(GdprManager.ManagerState.Unaccepted, GdprManager.Instance.State);
		host.Frame(1 / 60f);
		Assert.False(AnalyticsManager.Instance.LicenseAgreementsAccepted);
		Assert.Empty(observer.Events);

		GdprManager.Instance.Accept(30);
		Assert.True(AnalyticsManager.Instance.LicenseAgreementsAccepted);
		// The held events of the start come first (once the player's id is known), the device's
		// user update among them.
		Assert.True(GameRun.Until(() => observer.Events.Any(e => e.Type == AnalyticsEventType.UserUpdate)));
		var held = observer.Events.Count;
		PlayerHealth.Instance.ConsumeLife();
		Assert.True(GameRun.Until(() => observer.Events.Skip(held).Any(e => (e as CustomAnalyticsEvent)?.EventName == "Lives.Changed")));
	}

	[Fact]
	public void NotificationsAreScheduledInTheBackgroundAndCancelledWhenSwitchedOff()
	{
		var host = GameRun.Started;
		var button = new NotificationsSwitch();
		button.Click();
		Assert.True(NotificationManager.Instance.IsNotificationsEnabled);
		// A level's start takes a life, so the lives are full again later.
		PlayerHealth.Instance.ConsumeLife();
		host.Frame(1 / 60f);
		host.ToBackground();
		Assert.True(SpinWait.SpinUntil(() => { lock (AlarmManager.Scheduled) return AlarmManager.Scheduled.Count > 0; }, 5000));
		host.ToForeground();

		button.Click();
		Assert.False(NotificationManager.Instance.IsNotificationsEnabled);
		host.Frame(1 / 60f);
		Assert.True(SpinWait.SpinUntil(() => { lock (AlarmManager.Scheduled) return AlarmManager.Scheduled.Count == 0; }, 5000));
	}

	/// <summary>
	/// The next level of the main sequence (level 1) is started from the main menu as the game's
	/// start into the next level does, and won as a player wins it: one swap on the board, the
	/// swipe passed to the host as touches. The win screen leaves the level by itself.
	/// </summary>
	private static void WinTheNextLevel(Action onTheWinScreen)
	{
		var host = GameRun.Started;
		Assert.True(GameRun.Until(() => ActivityManager.Instance.GetActivity() is ActivityStart));
		Match3MetaManager.Instance.TryStartNextLevel();
		Match3Manager.Instance.ActivateLevel(new Match3StartParameters(new HashSet<Match3PrelevelBoosterType>()));
		ActivityManager.Instance.ShowActivity<ActivityMatch3>();
		PlayBoard Board() => ((IContextSeeker)ActivityManager.Instance.GetActivity()).FindContext<PlayBoard>();
		Assert.True(GameRun.Until(() => Board() != null && Match3Manager.Instance.CurrentState == Match3Manager.State.PrePlay));
		// The board's items settle (fall in) before a swap is taken.
		for (var i = 0; i < 60; i++)
			host.Frame(1 / 60f);
		GameRun.Swipe(Board(), new IntVector2(1, 4), new IntVector2(1, 3));
		Assert.True(GameRun.Until(() => Match3Manager.Instance.CurrentState == Match3Manager.State.Win));
		onTheWinScreen();
		Assert.True(GameRun.Until(() => Match3Manager.Instance.CurrentState == Match3Manager.State.None));
	}

	[Fact]
	public void EachLiveEventCountsAWonLevelThenTheWorldHandsOutTheRateUsOfferAndTheQuestDays()
	{
		var host = GameRun.Started;
		var winStreak = WinStreakEventManager.Instance;
		var playStreak = PlayStreakEventManager.Instance;
		var safe = SafeEventManager.Instance;
		var cascade = CascadeEventManager.Instance;
		var conditional = ConditionalRewardEventManager.Instance;
		var tournament = TournamentManager.Instance;
		int CascadeScore() => cascade.GetItem(false).CurrentScore + cascade.GetItem(false).UnconsumedScore;
		int Hammers() => PlayerInventory.Instance.GetPowerUpItem(Match3PowerUpTypesManager.Instance.GetPowerUpType("Hammer")).Count;
		(int WinStreakLevel, int PlayStreakScores, int SafeScores, int CascadeScores, int Hammers, int TournamentScores) Counts() =>
			(winStreak.GetItem().Level, playStreak.GetItem().ScoresCount, safe.GetItem(false).ScoreCount, CascadeScore(), Hammers(), tournament.GetPlayerScore());
		Assert.Equal(WinStreakEventManager.WinStreakState.Available, winStreak.GetItem().State);
		Assert.Equal(PlayStreakEventManager.PlayStreakState.Available, playStreak.State);
		Assert.Equal(SafeEventManager.SafeEventState.Available, safe.GetItem(false).State);
		Assert.Equal(CascadeEventManager.CascadeEventState.Available, cascade.GetItem(false).EventState);
		// The weekly tournament opens once the server offers its contest and registers the player
		// in a team.
		Assert.True(GameRun.Until(() => tournament.ActiveTournament?.State == TournamentManager.TournamentState.Active));
		Assert.NotNull(tournament.ActiveTournament.TeamId);
		Assert.Equal(ConditionalRewardEventManager.ItemState.Unready, conditional.GetItem("FirstWin").State);
		Assert.Equal(RateUsManager.RateUsState.Unavailable, RateUsManager.Instance.State);
		var before = Counts();

		// The win screen's consumer of the play streak (its art is absent) takes the win's
		// progression reward.
		WinTheNextLevel(() => {
			LockHelper.ILock playStreakConsumer = null;
			RewardsManager.Instance.ConsumersRegistry.Lock(new BasicRewardConsumer(new PlayStreakEventManager.PlayStreakEventMatch3WinConsumerId()), ref playStreakConsumer);
			Assert.True(GameRun.Until(() => playStreak.GetItem().ScoresCount > before.PlayStreakScores));
			playStreakConsumer.Free();
		});

		// The win streak gains a level; the play streak two scores, a won level giving its life back
		// (a free win); the safe its scores and the cascade one for each goal marble the swap
		// collected; the level's difficulty pays a hammer; the tournament gains its scores. The first
		// win's reward and the rate-us offer are open now.
		Assert.Equal((before.WinStreakLevel + 1, before.PlayStreakScores + 2, before.SafeScores + 100, before.CascadeScores + 3, before.Hammers + 1, before.TournamentScores + 10), Counts());
		Assert.Equal(ConditionalRewardEventManager.ItemState.Ready, conditional.GetItem("FirstWin").State);
		Assert.Equal(RateUsManager.RateUsState.Available, RateUsManager.Instance.State);

		// The level leaves for the world, where the first win's reward is handed out and the store's
		// review is asked for.
		var console = Console.Out;
		var output = new StringWriter();
		Console.SetOut(output);
		try {
			Assert.True(GameRun.Until(() => output.ToString().Contains("Store review: in-app review requested"), ClosePopups));
		} finally {
			Console.SetOut(console);
		}
		Assert.True(GameRun.Until(() => conditional.GetItem("FirstWin").State == ConditionalRewardEventManager.ItemState.Claimed, ClosePopups));
		// The world's rewards send the tournament's new scores to the server, which takes them.
		Assert.True(GameRun.Until(() => tournament.ActiveTournament.SavedScoreRecordsCount == tournament.ActiveTournament.ScoreRecords.Count, ClosePopups));

		// The quest day's reward, a star, is handed out in the world too; the quest's buy button
		// spends it.
		var quests = QuestManager.Instance;
		QuestItem Quest(string id) => quests.GetQuest(id);
		Assert.True(GameRun.Until(() => Quest("Quest1").State == QuestItem.QuestState.Purchasable, ClosePopups));
		var stars = quests.QuestCurrency;
		quests.PurchaseQuest(Quest("Quest1").Type);
		Assert.Equal((QuestItem.QuestState.Purchased, stars - 1), (Quest("Quest1").State, quests.QuestCurrency));

		// The quest's cutscene (its art is absent) finishes it at its end: day 1 is done, its card
		// is the player's, and day 2 hands out its reward, a star that buys its quest.
		quests.FinishQuest(Quest("Quest1").Type);
		Assert.Equal(2, quests.CurrentQuestDayNumber);
		Assert.Equal(InGameCollectableCardsManager.ItemState.Owned, InGameCollectableCardsManager.Instance.GetItem("Card1").State);
		Assert.True(GameRun.Until(() => quests.QuestCurrency == stars, ClosePopups));
		Assert.Equal(QuestItem.QuestState.Purchasable, Quest("Quest2").State);
	}
}
