/*
 * Tests quest progression, the player's currency and lives, and the match-3 level flow on the
 * shared test game. Settings come from the program's Data folder, and quest days come from files
 * the test writes into a Quests folder under the run's temp folder. The static constructor finds
 * Data by walking up from the test binaries and attaches both folders to the current aggregate
 * bundle. Consumer records quest events into the static calls list, and Level records each hook
 * the match-3 manager calls, together with the start parameters it was given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Cyvinix.Core1.Common.BundleManager;
using Cyvinix.Core1.Common.Native;
using Cyvinix.Core1.Common.SettingsProvider;
using Cyvinix.Core1.Common.StorageManagement;
using Cyvinix.Core1.Common.Yuzu;
using Cyvinix.Core2.Common.RewardSystem;
using Lime;
using Match3.Game;
using Match3.Game.Common.Support;
using Robot.Layer3.Common.Match3Game;
using Robot.Layer3.Common.Player;
using Robot.Layer3.Common.QuestSystem;
using Robot.Layer3.Common.World.Items;
using Xunit;

public class Layer3Tests
{
	/// <summary>
	/// Shared across tests and never cleared; the quest test asserts its exact contents.
	/// </summary>
	private static readonly List<string> calls = new List<string>();

	/// <summary>The shared test game with the program's Data folder and a folder for the quest days.</summary>
	static Layer3Tests()
	{
		TestGame.Ensure();
		if (NativeEnvironment.Instance == null)
			NativeEnvironment.Initialize(new Device());
		var data = new DirectoryInfo(AppContext.BaseDirectory);
		// The test binaries must sit somewhere below a folder that holds
		// Data/Master/GameSettings.json.
		while (!File.Exists(Path.Combine(data.FullName, "Data", "Master", "GameSettings.json")))
			data = data.Parent;
		// Created before it is attached, so the quest test can write day files into it afterwards.
		Directory.CreateDirectory(Path.Combine(TestGame.Folder, "Quests"));
		// The bundle manager makes its own bundle current; the folders are attached to it.
		AssetBundleManager.Instance.EnsureAssetBundleForCurrentThread();
		var bundle = (AggregateAssetBundle)AssetBundle.Current;
		bundle.Attach(new UnpackedAssetBundle(Path.Combine(data.FullName, "Data")));
		bundle.Attach(new UnpackedAssetBundle(Path.Combine(TestGame.Folder, "Quests")));
	}

	/// <summary>
	/// Every manager reads its settings from the same GameSettings.json.
	/// </summary>
	private static SettingsProvider<T> Settings<T>() => new SettingsProvider<T>("Master/GameSettings.json", PersistenceLibrary.ForSettings, true);

	[Fact]
	public void QuestAppearsIsBoughtAndFinishedAndOpensTheNext()
	{
		var day = new QuestDay(1);
		var first = new QuestType { Id = "First", NextQuestIds = new List<string> { "Second" } };
		var second = new QuestType { Id = "Second", StarsCost = 3 };
		day.QuestTypesList.AddRange(new[] { first, second });
		// The name matches the format "Day{0:D5}" for day 1, since D5 pads 1 to 00001.
		using (var stream = File.Create(Path.Combine(TestGame.Folder, "Quests", "Day00001")))
			new Persistence().WriteObject("Day00001", stream, day, Persistence.Format.Json);

		// The cheats handed out here are used below to earn quest currency.
		QuestManager.Activate("Day{0:D5}", Settings<QuestManager.Setting>(), null, new Consumer(), 0, null, out var cheats);
		var quests = QuestManager.Instance;
		Assert.Equal(QuestItem.QuestState.Purchasable, quests.GetQuest("First").State);
		// Second is Unavailable until First, which names it in NextQuestIds, is finished.
		Assert.Equal(QuestItem.QuestState.Unavailable, quests.GetQuest("Second").State);

		quests.PurchaseQuest(quests.GetQuest("First").Type);
		Assert.Equal(QuestItem.QuestState.Purchased, quests.GetQuest("First").State);
		quests.FinishQuest(quests.GetQuest("First").Type);
		Assert.Equal(QuestItem.QuestState.Finished, quests.GetQuest("First").State);
		// Finishing First reports its completion and then the appearance of Second, in that order.
		Assert.Equal(new[] { "Completed First", "Appeared Second" }, calls);
		// The next quest is reachable now, but costs more stars than the player has.
		Assert.Equal(QuestItem.QuestState.Available, quests.GetQuest("Second").State);
		cheats.EarnQuestCurrency(5, "Test");
		Assert.Equal(QuestItem.QuestState.Purchasable, quests.GetQuest("Second").State);
		quests.PurchaseQuest(quests.GetQuest("Second").Type);
		// The player earned 5 stars and Second costs 3, so the balance is 5 − 3 = 2.
		Assert.Equal((QuestItem.QuestState.Purchased, 2), (quests.GetQuest("Second").State, quests.QuestCurrency));
	}

	[Fact]
	public void InventoryAndHealthChangeAsTheManagersSay()
	{
		PlayerInventory.Activate(Settings<PlayerInventory.Setting>(), new Consumer(), new Consumer());
		var inventory = PlayerInventory.Instance;
		// Two sources, tagged 1 and 2, give 10 + 5 = 15 in total.
		inventory.EarnSoftCurrency(10, 1);
		inventory.EarnSoftCurrency(5, 2);
		// 16 exceeds the 15 held, so the spend fails and nothing is taken.
		Assert.False(inventory.SpendSoftCurrency(16));
		Assert.True(inventory.SpendSoftCurrency(7));
		// The latest-numbered source is spent first.
		Assert.Equal((8, 8, 0), (inventory.SoftCurrency, inventory.GetSoftCurrency(1), inventory.GetSoftCurrency(2)));

		PlayerHealth.Activate(Settings<PlayerHealth.Setting>(), new Consumer());
		var health = PlayerHealth.Instance;
		Assert.Equal(PlayerHealth.ModeType.Full, health.CalculateMode(false));
		// ConsumeLife returns a handle through which the life can be given back.
		var life = health.ConsumeLife();
		Assert.Equal((health.MaxHealth - 1, PlayerHealth.ModeType.NotFull), (health.CalculateHealth(false), health.CalculateMode(false)));
		life.Return();
		// The second Return leaves health at MaxHealth, not above it.
		life.Return();
		Assert.Equal(health.MaxHealth, health.CalculateHealth(false));
		for (var i = 0; i < health.MaxHealth; i++)
			health.ConsumeLife();
		// With every life used up, no handle is returned.
		Assert.Null(health.ConsumeLife());
		health.AddInfinityHealthTime(60, "Test");
		Assert.Equal(PlayerHealth.ModeType.Infinity, health.CalculateMode(false));
		// In Infinity mode a handle is still returned, but it is not significant, since no life
		// was taken.
		Assert.False(health.ConsumeLife().IsSignificant());
	}

	[Fact]
	public void Match3ManagerStartsTheQueuedLevelAndHandsTheResultToItsProvider()
	{
		Match3Manager.Activate(Settings<Match3Manager.Setting>());
		var manager = Match3Manager.Instance;
		var level = new Level();
		manager.PushLevel(level, Match3Manager.DuplicationType.None);
		// Pushing a level puts the manager in Preview; activating it moves to Ready, and the first
		// move moves to Play.
		Assert.Equal(Match3Manager.State.Preview, manager.CurrentState);
		var start = new Match3StartParameters(new HashSet<Match3PrelevelBoosterType>());
		manager.ActivateLevel(start);
		Assert.Equal((Match3Manager.State.Ready, level), (manager.CurrentState, manager.CurrentLevel));

		var win = new Match3WinParameters();
		manager.ProvideBoardState(new Match3Manager.BoardState { IsMoveMade = true });
		Assert.Equal(Match3Manager.State.Play, manager.CurrentState);
		manager.ProvideBoardState(new Match3Manager.BoardState { IsMoveMade = true, Phase = Match3Manager.BoardState.PhaseType.Win, WinParameters = win });
		// This board state asks for exit after the win, which returns the manager to None and
		// clears the current level.
		manager.ProvideBoardState(new Match3Manager.BoardState { IsMoveMade = true, IsExitRequired = true, Phase = Match3Manager.BoardState.PhaseType.Win, WinParameters = win });
		Assert.Equal(Match3Manager.State.None, manager.CurrentState);
		Assert.Null(manager.CurrentLevel);
		// By then the hooks have run in this order: Start, Spend on the first move, Return, Won,
		// Reward.
		Assert.Equal(new[] { "Start", "Spend", "Return", "Won", "Reward" }, level.Calls);
		// Each hook that records parameters was given the same object passed to ActivateLevel.
		Assert.All(level.Parameters, p => Assert.Same(start, p));
	}

	private class Consumer : QuestManager.IEventsConsumer, IPlayerInventoryEnvironment, PlayerInventory.IEventsConsumer, PlayerHealth.IEventsConsumer
	{
		void QuestManager.IEventsConsumer.OnQuestCompleted(QuestType questType, QuestDay currentQuestDay) => calls.Add("Completed " + questType.Id);
		void QuestManager.IEventsConsumer.OnQuestDayCompleted(QuestDay passedQuestDay) => calls.Add("DayCompleted");
		void QuestManager.IEventsConsumer.OnQuestAppeared(QuestType questType, QuestDay currentQuestDay) => calls.Add("Appeared " + questType.Id);
		void QuestManager.IEventsConsumer.OnQuestCurrencyEarned(int count, string reason) { }
		void QuestManager.IEventsConsumer.OnQuestCurrencySpent(int count, string reason) { }
		bool IPlayerInventoryEnvironment.IsSkinAvailable(string skinId) => true;
		void IPlayerInventoryEnvironment.ShowCurrencyPurchasing(Action onDone) => onDone();
		void PlayerInventory.IEventsConsumer.OnAnySkinChanging() { }
		void PlayerInventory.IEventsConsumer.OnPowerUpSpending(string id) { }
		void PlayerInventory.IEventsConsumer.OnPowerUpEarning(string id, int count, int reasonTag) { }
		void PlayerInventory.IEventsConsumer.OnBoosterSpending(string id) { }
		void PlayerInventory.IEventsConsumer.OnBoosterEarning(string id, int count, int reasonTag) { }
		void PlayerInventory.IEventsConsumer.OnAnySkinChanged(string itemId, ItemSkinPurchaseInfo skinPurchaseInfo) { }
		void PlayerHealth.IEventsConsumer.OnInfinityHealthTimeAdded(double seconds, string reasonTag) { }
	}

	/// <summary>A level of the meta that records what the manager tells it.</summary>
	private class Level : Match3GameProvider
	{
		public readonly List<string> Calls = new List<string>();
		public readonly List<Match3StartParameters> Parameters = new List<Match3StartParameters>();

		public Level() : base("1", 0, null, null, false, false) { }

		public override bool IsExtraTurnsBonusesWithReward => false;
		public override ILevelPlaySummary LevelPlaySummary => null;
		public override IMatch3BoardMonitor BoardMonitor => null;
		public override RewardType GetRewardType(RewardSelectType selectType) => null;
		public override void OnMatch3ItemKindCollected(ItemKindCollectedEventArg itemKindCollectedEventArg) { }
		protected override bool OnSpendOnFirstMove(Match3StartParameters startParameters) => Record("Spend", startParameters);
		protected override void OnReturnOnWin(Match3StartParameters startParameters, Match3WinParameters winParameters) => Record("Return", startParameters);
		protected override void OnWon() => Calls.Add("Won");
		protected override void OnRewardOnWin(Match3StartParameters startParameters, Match3WinParameters winParameters) => Record("Reward", startParameters);
		protected override void OnReplay() => Calls.Add("Replay");
		protected override void OnFailed(Match3Manager.Match3FailReason reason) => Calls.Add("Failed");
		protected override void OnMovesReplenished() { }
		protected override void OnStart() => Calls.Add("Start");
		public override bool IsSpendsAcquired() => true;
		public override bool IsSkipCompliments() => false;
		public override bool IsBoardDrawingDisabled() => true;
		public override string GetCustomBoardPath() => null;

		/// <summary>
		/// Shared by the hooks that receive start parameters; it returns true so it can also serve
		/// as the result of OnSpendOnFirstMove.
		/// </summary>
		private bool Record(string call, Match3StartParameters parameters)
		{
			Calls.Add(call);
			Parameters.Add(parameters);
			return true;
		}
	}
}
