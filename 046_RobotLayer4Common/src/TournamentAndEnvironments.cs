/*
 * Runs the tournament's level sequence and the tournament-side hooks around it.
 * TournamentEventLevelManager keeps progress in shared async storage. It draws chunks of main-city
 * level orders, grouped by difficulty, using a Random seeded from the tournament start date, and
 * exposes them through a virtual city whose config it rebuilds after each change.
 * TournamentGameProvider queues a TournamentWonIntent on a win; handling that intent calls
 * FinishLevel, which advances progress and may draw the next chunk. The difficulty provider
 * component reads the next tournament level's preview from that city, and the remaining classes
 * supply update-window scenes, the world path and camera start, and a state string naming the game
 * provider found in context.
 */
using System.Linq;

namespace Robot.Layer4.Common
{
	/// <summary>
	/// Singleton that must be created through Activate before Instance, City or the level methods
	/// are used; a second Activate throws InvalidOperationException.
	/// </summary>
	public class TournamentEventLevelManager
	{
		public const string CityId = "Tournament";
		/// <summary>
		/// Source of the LevelsPattern array, which is read again on every chunk generation.
		/// </summary>
		private readonly Cyvinix.Core1.Common.SettingsProvider.SettingsProvider<TournamentEventLevelManager.Settings> settingsProvider;
		/// <summary>
		/// Filled by the Subscribe call in Initialize with the subscription to tournament manager
		/// changes.
		/// </summary>
		private Cyvinix.Core1.Common.Utils.ISubscription subscription;
		private Match3.Meta.City city;
		/// <summary>
		/// Null whenever there is no active tournament or no current levels; GetCityConfig hands
		/// this field to the virtual city, so the city sees each rebuild.
		/// </summary>
		private Match3.Meta.CityConfig cityConfig;
		public static TournamentEventLevelManager Instance { get; set; }
		public Match3.Meta.City City {
			get {
				return city;
			}
		}
		/// <summary>
		/// Counts from the start of the current tournament without wrapping, unlike
		/// GetNextLevelNumber; LastPassedLevel 14 gives 15.
		/// </summary>
		public int NextPlayerLevel {
			get {
				return Cyvinix.Core1.Common.Store.AsyncStorage2<Cyvinix.Core1.Common.Store.SharedStorage>.Instance.Get<Storage>().LastPassedLevel + 1;
			}
		}
		private TournamentEventLevelManager(Cyvinix.Core1.Common.SettingsProvider.SettingsProvider<TournamentEventLevelManager.Settings> settingsProvider) {
			this.settingsProvider = settingsProvider;
		}
		/// <summary>
		/// Creates the singleton and runs Initialize at once, which builds the virtual city and the
		/// first config from stored progress.
		/// </summary>
		public static void Activate(Cyvinix.Core1.Common.SettingsProvider.SettingsProvider<TournamentEventLevelManager.Settings> settingsProvider) {
			if (Instance != null) {
				throw new System.InvalidOperationException("TournamentEventLevelManager already activated");
			}
			Instance = new TournamentEventLevelManager(settingsProvider);
			Instance.Initialize();
		}
		private void Initialize() {
			// The city is given the GetCityConfig method rather than a config, so it reads
			// whatever cityConfig holds at the time of the call.
			city = new Match3.Meta.VirtualCity(CityId, GetCityConfig);
			// Tournament changes go to TournamentManagerChanged, which resets storage when the
			// active tournament id differs from the stored one.
			CyvaNex.Common.Tournament.TournamentManager.Instance.Changed.Subscribe(ref subscription, null, TournamentManagerChanged);
			UpdateCityConfig();
		}
		private Match3.Meta.CityConfig GetCityConfig() {
			return cityConfig;
		}
		/// <summary>
		/// Returns without action while no tournament is active, so stored progress is kept between
		/// tournaments; a new id starts a reset that also draws the first chunk and rebuilds the
		/// config.
		/// </summary>
		private void TournamentManagerChanged() {
			var activeTournamentId = CyvaNex.Common.Tournament.TournamentManager.Instance.ActiveTournament?.Id;
			if (activeTournamentId == null) {
				return;
			}
			var storage = Cyvinix.Core1.Common.Store.AsyncStorage2<Cyvinix.Core1.Common.Store.SharedStorage>.Instance.Get<Storage>();
			if (storage.TournamentId != activeTournamentId) {
				Cyvinix.Core1.Common.Store.AsyncStorage2<Cyvinix.Core1.Common.Store.SharedStorage>.Change<Storage>(ResetForNewTournament, true);
			}
		}
		/// <summary>
		/// Rebuilds the tournament city config from storage. The first TotalUsedLevels positions
		/// hold placeholder copies of main level 0, and the next positions hold the current chunk
		/// in drawn order. For example, TotalUsedLevels 6 and CurrentLevels [4, 9, 2] give 9
		/// levels, and the seventh is built from main level order 4, which is index 3.
		/// </summary>
		private void UpdateCityConfig() {
			// Clearing first means an early return leaves the city with no config rather than a
			// stale one.
			cityConfig = null;
			var storage = Cyvinix.Core1.Common.Store.AsyncStorage2<Cyvinix.Core1.Common.Store.SharedStorage>.Instance.Get<Storage>();
			var currentLevels = storage.CurrentLevels;
			var totalUsedLevels = storage.TotalUsedLevels;
			// A chunk stored from an earlier tournament still yields no config while no tournament
			// is active.
			if (CyvaNex.Common.Tournament.TournamentManager.Instance.ActiveTournament == null || currentLevels.Count == 0) {
				return;
			}
			cityConfig = new Match3.Meta.CityConfig(new Match3.Meta.CityConfig.CityConfigData());
			var mainLevels = Match3.Meta.CityManager.GetConfig(Match3.Meta.City.Main).Levels;
			// Already played levels are represented by placeholders so that level numbering keeps growing.
			for (var i = 0; i < totalUsedLevels; i++) {
				cityConfig.AddLevel(mainLevels[0].Level);
			}
			for (var i = 0; i < currentLevels.Count; i++) {
				// Level orders are 1-based, so order n is read from main config index n - 1.
				var levelIndex = currentLevels[i] - 1;
				cityConfig.AddLevel(mainLevels[levelIndex].Level);
				// The level just added sits at index totalUsedLevels + i and also receives the
				// source level's metadata, such as its difficulty.
				cityConfig.Levels[totalUsedLevels + i].MetadataCollection
					.AddRange(mainLevels[levelIndex].MetadataCollection);
			}
			cityConfig.Save(city);
		}
		/// <summary>
		/// Moves the current chunk into UsedLevels, then draws one level order per LevelsPattern
		/// entry from the unused, non-forbidden levels among the first levelCount main levels, and
		/// appends the result to CurrentLevels.
		/// </summary>
		private void GenerateNextLevelChunk() {
			// On the recursive call CurrentLevels is already empty, so this moves nothing and
			// TotalUsedLevels is not increased twice.
			Cyvinix.Core1.Common.Store.AsyncStorage2<Cyvinix.Core1.Common.Store.SharedStorage>.Change<Storage>(MoveCurrentLevelsToUsed, true);
			var newLevels = new System.Collections.Generic.List<int>();
			var startDate = CyvaNex.Common.Tournament.TournamentManager.Instance.ActiveTournament.Info.StartDate;
			// The seed depends only on the tournament start date, so any draw with the same start
			// date gets the same random sequence; ticks divided by int.MaxValue fit in an int for
			// any DateTime.
			var random = new System.Random((int)(startDate.Ticks / int.MaxValue));
			var mainConfig = Match3.Meta.CityManager.GetConfig(Match3.Meta.City.Main);
			var storage = Cyvinix.Core1.Common.Store.AsyncStorage2<Cyvinix.Core1.Common.Store.SharedStorage>.Instance.Get<Storage>();
			var usedLevels = storage.UsedLevels;
			// ForceLevelCount is set to the main level count on each tournament reset, so the pool
			// size stays fixed for that tournament even if the main config later grows; when it is
			// null, the full current main level count is used.
			var levelCount = storage.ForceLevelCount ?? mainConfig.Levels.Count;
			// Levels without a LevelDifficultyMeta fall into difficulty 0, and each group holds
			// level orders, not configs.
			var levelsByDifficulty = mainConfig.Levels
				.Take(levelCount)
				.Where(level => !usedLevels.Contains(level.Order))
				.Where(level => !level.TryGetMetadata<Robot.Layer3.Common.Match3Meta.Match3CustomMeta>(out var customMeta) || !customMeta.IsForbiddenForTournament)
				.GroupBy(level => level.TryGetMetadata<CyvaNex.Common.LevelDifficultyEvent.LevelDifficultyMeta>(out var difficultyMeta) ? difficultyMeta.Difficulty : 0)
				.ToDictionary(group => group.Key, group => group.Select(level => level.Order).ToList());
			// If every level is used or forbidden the dictionary is empty; difficulty 0 is used and
			// the shortfall below resets the used pool.
			var maxDifficulty = levelsByDifficulty.Count == 0 ? 0 : levelsByDifficulty.Keys.Max();
			// Each pattern entry is a wanted difficulty, and the pattern length is the chunk size.
			var pattern = settingsProvider.GetValue<int[]>(Settings.LevelsPattern);
			var levelOrder = 0;
			for (var i = 0; i < pattern.Length; i++) {
				// Example: pattern [1, 3, 5] with maxDifficulty 4 asks for difficulties 1, 3 and
				// 4; a negative entry asks for 0.
				var difficulty = System.Math.Clamp(pattern[i], 0, maxDifficulty);
				// The loop stops at the first difficulty with no group or no candidate left, so
				// later pattern entries are not tried even if their groups still have levels.
				if (
					!levelsByDifficulty.TryGetValue(difficulty, out var candidates) ||
					!Cyvinix.Core1.Common.Extensions.CollectionsExtensions.TryPopRandom<int>(candidates, out levelOrder, random)
				) {
					break;
				}
				newLevels.Add(levelOrder);
			}
			// If UsedLevels is already empty the full pool cannot satisfy the pattern, so the
			// shorter chunk is kept.
			if (newLevels.Count < pattern.Length && usedLevels.Count > 0) {
				// Not enough unused levels left: start over with the whole pool.
				Cyvinix.Core1.Common.Store.AsyncStorage2<Cyvinix.Core1.Common.Store.SharedStorage>.Change<Storage>(ClearUsedLevels, false);
				// The recursive call runs with an empty UsedLevels, so it does not recurse again.
				GenerateNextLevelChunk();
				return;
			}
			// Appended rather than assigned, since CurrentLevels is a get-only list.
			Cyvinix.Core1.Common.Store.AsyncStorage2<Cyvinix.Core1.Common.Store.SharedStorage>.Change<Storage>(
				new Cyvinix.Core1.Common.Store.AsyncStorage2MemberProcessor<Storage>((ref Storage s) => s.CurrentLevels.AddRange(newLevels)),
				true
			);
		}
		/// <summary>
		/// Wraps around the config length: LastPassedLevel 9 with 9 config levels gives 1, and 7
		/// gives 8. A built config is required, which the difficulty provider checks before
		/// calling.
		/// </summary>
		public int GetNextLevelNumber() {
			var storage = Cyvinix.Core1.Common.Store.AsyncStorage2<Cyvinix.Core1.Common.Store.SharedStorage>.Instance.Get<Storage>();
			return storage.LastPassedLevel % GetCityConfig().Levels.Count + 1;
		}
		/// <summary>
		/// Reached from TournamentWonIntent.Handle; levels of other cities are ignored, and nothing
		/// is counted before a tournament id has been stored.
		/// </summary>
		public void FinishLevel(Robot.Layer3.Common.Match3Meta.Match3LevelId level) {
			if (level.CityId != CityId) {
				return;
			}
			var storage = Cyvinix.Core1.Common.Store.AsyncStorage2<Cyvinix.Core1.Common.Store.SharedStorage>.Instance.Get<Storage>();
			if (!string.IsNullOrEmpty(storage.TournamentId)) {
				Cyvinix.Core1.Common.Store.AsyncStorage2<Cyvinix.Core1.Common.Store.SharedStorage>.Change<Storage>(AdvancePassedLevel, true);
			}
		}
		/// <summary>
		/// Keeps the previous tournament's passed count, then empties all progress before drawing
		/// the first chunk; GenerateNextLevelChunk and UpdateCityConfig run from inside this
		/// storage change.
		/// </summary>
		private void ResetForNewTournament(ref Storage s) {
			s.PreviousPassedLevelCount = s.LastPassedLevel;
			s.LastPassedLevel = 0;
			s.TournamentId = CyvaNex.Common.Tournament.TournamentManager.Instance.ActiveTournament?.Id;
			s.ForceLevelCount = Match3.Meta.CityManager.GetConfig(Match3.Meta.City.Main).Levels.Count;
			s.TotalUsedLevels = 0;
			s.UsedLevels.Clear();
			s.CurrentLevels.Clear();
			GenerateNextLevelChunk();
			UpdateCityConfig();
		}
		/// <summary>
		/// Draws a new chunk once the passed count reaches a multiple of the current chunk size;
		/// with chunks of 3, passing levels 3 and 6 each trigger a draw.
		/// </summary>
		private void AdvancePassedLevel(ref Storage s) {
			s.LastPassedLevel++;
			if (s.LastPassedLevel % s.CurrentLevels.Count == 0) {
				GenerateNextLevelChunk();
				UpdateCityConfig();
			}
		}
		/// <summary>
		/// TotalUsedLevels counts every level ever moved here, while UsedLevels is emptied when the
		/// pool runs out, so the placeholder count keeps growing across pool resets.
		/// </summary>
		private static void MoveCurrentLevelsToUsed(ref Storage s) {
			s.TotalUsedLevels += s.CurrentLevels.Count;
			s.UsedLevels.AddRange(s.CurrentLevels);
			s.CurrentLevels.Clear();
		}
		private static void ClearUsedLevels(ref Storage s) {
			s.UsedLevels.Clear();
		}
		/// <summary>
		/// Persisted tournament progress; the members marked YuzuMember are serialized by Yuzu.
		/// </summary>
		private class Storage : Cyvinix.Core1.Common.Store.IAsyncStorage2Member
		{
			[Yuzu.YuzuMember]
			public string TournamentId { get; set; }
			[Yuzu.YuzuMember]
			public int LastPassedLevel { get; set; }
			[Yuzu.YuzuMember]
			public int PreviousPassedLevelCount { get; set; }
			[Yuzu.YuzuMember]
			public int? ForceLevelCount { get; set; }
			[Yuzu.YuzuMember]
			public int TotalUsedLevels { get; set; }
			[Yuzu.YuzuMember]
			public System.Collections.Generic.List<int> CurrentLevels { get; } = new System.Collections.Generic.List<int>();
			[Yuzu.YuzuMember]
			public System.Collections.Generic.List<int> UsedLevels { get; } = new System.Collections.Generic.List<int>();
			/// <summary>
			/// MemberwiseClone is shallow, so the clone shares the CurrentLevels and UsedLevels
			/// lists with the original.
			/// </summary>
			public Cyvinix.Core1.Common.Store.IAsyncStorage2Member Clone() {
				return (Storage)MemberwiseClone();
			}
			public void OnChanged() {
			}
		}
		/// <summary>
		/// Keys for settingsProvider; LevelsPattern is read as an int array of difficulties.
		/// </summary>
		public enum Settings
		{
			LevelsPattern,
		}
	}
}

namespace Robot.Layer4.Common
{
	/// <summary>
	/// Game provider that adds tournament steps to win rewards, the post-win flow and game start.
	/// </summary>
	public class TournamentGameProvider : GameProvider
	{
		public TournamentGameProvider(Cyvinix.Core1.Common.SettingsProvider.SettingsProvider<GameProvider.Settings> settingsProvider, Robot.Layer3.Common.Match3Meta.Match3MetaLevelInfo metaLevelInfo, GameProvider.IEventsConsumer eventsConsumer) : base(settingsProvider, metaLevelInfo, eventsConsumer) { }
		/// <summary>
		/// Keeps the base reward intents and appends a TournamentWonIntent, whose handling advances
		/// tournament progress.
		/// </summary>
		protected override System.Collections.Generic.List<Cyvinix.Core2.Common.IntentSystem.IIntent> OnBuildWinRewardsIntents() {
			var intents = base.OnBuildWinRewardsIntents();
			intents.Add(new TournamentWonIntent(MetaLevelInfo.LevelId));
			return intents;
		}
		/// <summary>
		/// Base rewards are applied before the tournament event screen is opened.
		/// </summary>
		protected override void OnRewardOnWin(Robot.Layer3.Common.Match3Game.Match3StartParameters startParameters, Robot.Layer3.Common.Match3Game.Match3WinParameters winParameters) {
			base.OnRewardOnWin(startParameters, winParameters);
			CyvaNex.Common.Tournament.TournamentManager.Instance.OpenEventScreen();
		}
		/// <summary>
		/// The tournament manager is told of the start after the base start logic has run.
		/// </summary>
		protected override void OnStart() {
			base.OnStart();
			CyvaNex.Common.Tournament.TournamentManager.Instance.TrackGameStart();
		}
		/// <summary>
		/// Serializable intent that carries the won level's id until it is handled.
		/// </summary>
		public class TournamentWonIntent : Cyvinix.Core2.Common.IntentSystem.IIntent
		{
			[Yuzu.YuzuMember]
			public Robot.Layer3.Common.Match3Meta.Match3LevelId LevelId;
			/// <summary>
			/// Parameterless constructor for Yuzu deserialization, which then fills LevelId.
			/// </summary>
			[System.Obsolete("Yuzu Only")]
			public TournamentWonIntent() {
			}
			public TournamentWonIntent(Robot.Layer3.Common.Match3Meta.Match3LevelId levelId) {
				LevelId = levelId;
			}
			/// <summary>
			/// Goes through TournamentEventLevelManager.Instance, so the manager must have been
			/// activated by the time the intent is handled.
			/// </summary>
			void Cyvinix.Core2.Common.IntentSystem.IIntent.Handle() {
				TournamentEventLevelManager.Instance.FinishLevel(LevelId);
			}
		}
	}
}

namespace Robot.Layer4.Common
{
	/// <summary>
	/// Editor component that supplies the next tournament level's LevelDifficultyMeta to consumers
	/// of ILevelDifficultyMetaProvider.
	/// </summary>
	[Lime.TangerineRegisterComponentAttribute]
	[Lime.TangerineMenuPathAttribute("Level Difficulty/")]
	[Lime.TangerineTooltipAttribute("Компонент необходим, чтобы пробрасывать данные о сложности следующего уровня турнира в\nLevelDifficultyEventComponent\n\nThe component is required for forwarding data on the complexity of the next level to\nthe LevelDifficultyEventComponent.")]
	public class TournamentLevelDifficultyProviderComponent : Cyvinix.Core1.Common.CitronLifeCycle.CitronComponent<Robot.Layer4.Common.TournamentLevelDifficultyProviderComponent>, CyvaNex.Common.LevelDifficultyEvent.ILevelDifficultyMetaProvider
	{
		private readonly Cyvinix.Core1.Common.Utils.SubscriptionHelper metaChanged;
		Cyvinix.Core1.Common.Utils.SubscriptionHelper CyvaNex.Common.LevelDifficultyEvent.ILevelDifficultyMetaProvider.MetaChanged => metaChanged;
		CyvaNex.Common.LevelDifficultyEvent.LevelDifficultyMeta CyvaNex.Common.LevelDifficultyEvent.ILevelDifficultyMetaProvider.CurrentMeta {
			get {
				var levelManager = TournamentEventLevelManager.Instance;
				// Returns null when the tournament city has no config (no active tournament or no
				// generated levels) or no preview exists for the next level number.
				if (Match3.Meta.CityManager.GetConfig(levelManager.City) == null) {
					return null;
				}
				return Robot.Layer3.Common.Match3Meta.Match3MetaManager.Instance
					.GetLevelPreview(levelManager.City, levelManager.GetNextLevelNumber())
					?.FindMetaOrDefault<CyvaNex.Common.LevelDifficultyEvent.LevelDifficultyMeta>();
			}
		}
		/// <summary>
		/// MetaChanged forwards subscriptions to Match3MetaManager's Subscribe and Unsubscribe, so
		/// listeners are notified through the meta manager.
		/// </summary>
		public TournamentLevelDifficultyProviderComponent() {
			var metaManager = Robot.Layer3.Common.Match3Meta.Match3MetaManager.Instance;
			metaChanged = new Cyvinix.Core1.Common.Utils.LegacySubscriptionHelper(
				"TournamentLevelDifficultyProviderComponent",
				64,
				new System.Action<System.Action>(metaManager.Subscribe),
				new System.Action<System.Action>(metaManager.Unsubscribe)
			);
		}
	}
}

namespace Robot.Layer4.Common
{
	/// <summary>
	/// Supplies the scene paths for the update-available and forced-update windows, each paired
	/// with the number 50.
	/// </summary>
	public class UpdateManagerEnvironment : CyvaNex.Common.UpdateManager.IUpdateManagerEnvironment
	{
		public (string, int) HasUpdateWindowInfo { get; }
		public (string, int) ForcedUpdateWindowInfo { get; }
		public UpdateManagerEnvironment() {
			HasUpdateWindowInfo = ("Assets_Fragments/Scenes/FragmentHasUpdate", 50);
			ForcedUpdateWindowInfo = ("Assets_Fragments/Scenes/FragmentForcedUpdate", 50);
		}
	}
}

namespace Robot.Layer4.Common
{
	/// <summary>
	/// Provides the world widget path and the camera start parameters after the first cutscene in
	/// the quest manager's watched list.
	/// </summary>
	public class WorldManagerExtension : Robot.Layer3.Common.World.IWorldManagerExtension, Robot.Layer3.Common.World.IWorldProvider
	{
		/// <summary>
		/// Its only source wraps QuestManager Subscribe and Unsubscribe, so it fires on quest
		/// manager changes.
		/// </summary>
		public Cyvinix.Core1.Common.Utils.SubscriptionHelper WoldPathChanged { get; }
		public const string DefaultWorldWidgetPath = "Group_World/Master/MapMainWorld";
		public WorldManagerExtension() {
			var questManager = Robot.Layer3.Common.QuestSystem.QuestManager.Instance;
			WoldPathChanged = new Cyvinix.Core1.Common.Utils.CompoundSubscriptionHelper(
				"WorldManagerExtension",
				new Cyvinix.Core1.Common.Utils.SubscriptionHelper[] {
					new Cyvinix.Core1.Common.Utils.LegacySubscriptionHelper(
						"QuestManager.Instance.Subscribe",
						50,
						new System.Action<System.Action>(questManager.Subscribe),
						new System.Action<System.Action>(questManager.Unsubscribe)
					),
				}
			);
		}
		/// <summary>
		/// Falls back to DefaultWorldWidgetPath when the quest manager's world path is null or
		/// empty.
		/// </summary>
		string Robot.Layer3.Common.World.IWorldProvider.GetWorldPath() {
			var actualWorldPath = Robot.Layer3.Common.QuestSystem.QuestManager.Instance.ActualWorldPath;
			return string.IsNullOrEmpty(actualWorldPath) ? DefaultWorldWidgetPath : actualWorldPath;
		}
		int Robot.Layer3.Common.World.IWorldManagerExtension.CalcIdForWorldPath(string worldPath) {
			return CalcIdForWorldPath(worldPath);
		}
		/// <summary>
		/// Returns false with position (1, 1) and zoom 1 when there is no watched cutscene, or when
		/// the first one matches neither of its quest's cutscene paths with a transform.
		/// </summary>
		bool Robot.Layer3.Common.World.IWorldManagerExtension.TryGetCameraStartParams(out Lime.Vector2 position, out float zoom, Cyvinix.Core1.Common.Camera.Camera camera) {
			position = Lime.Vector2.One;
			zoom = 1f;
			var cutscenes = Robot.Layer3.Common.QuestSystem.QuestManager.Instance.GetWatchedInReversOrderCutscenes();
			if (cutscenes.Count == 0) {
				return false;
			}
			var (cutscenePath, quest) = cutscenes[0];
			var afterCutsceneTransform = quest.ComputerGeneratedImageryTransformAfterCutscene;
			// The after-cutscene transform is checked first, so when both paths match it takes
			// precedence over the appearance transform.
			if (quest.CutscenePath == cutscenePath && !(afterCutsceneTransform is null)) {
				zoom = afterCutsceneTransform.Zoom;
				// A near-zero zoom is replaced by 1 so that the division below stays finite.
				if (Cyvinix.Core1.Common.Extensions.Matrix32Extensions.EqualsApproximate(zoom, 0f)) {
					zoom = 1f;
				}
				var pivotOffset = afterCutsceneTransform.Size * afterCutsceneTransform.Pivot;
				// Example: position (100, 100), viewport (800, 600), zoom 2, size (200, 100) and
				// pivot (0.5, 0.5) give (150, 100) + (100, 50) = (250, 150).
				position = (-afterCutsceneTransform.Position + camera.ViewportSize / 2f) / zoom + pivotOffset;
				return true;
			}
			// Same computation, for the quest's appearance cutscene.
			var appearanceTransform = quest.ComputerGeneratedImageryTransformAppearanceAfterCutscene;
			if (quest.AppearanceCutscenePath == cutscenePath && !(appearanceTransform is null)) {
				zoom = appearanceTransform.Zoom;
				if (Cyvinix.Core1.Common.Extensions.Matrix32Extensions.EqualsApproximate(zoom, 0f)) {
					zoom = 1f;
				}
				var pivotOffset = appearanceTransform.Size * appearanceTransform.Pivot;
				position = (-appearanceTransform.Position + camera.ViewportSize / 2f) / zoom + pivotOffset;
				return true;
			}
			return false;
		}
		/// <summary>
		/// The id is the string's hash, so equal paths give equal ids, though distinct paths may
		/// collide.
		/// </summary>
		public static int CalcIdForWorldPath(string worldPath) {
			return worldPath.GetHashCode();
		}
	}
}

namespace Robot.Layer4.Common
{
	/// <summary>
	/// Setup has an empty body, so calling it has no effect.
	/// </summary>
	public static class CitrusEnvironment
	{
		public static void Setup() {
		}
	}
}

namespace Robot.Layer4.Common.StateProviders
{
	/// <summary>
	/// Editor state provider that names the kind of match3 game provider in context as one of the
	/// GameProviderState values.
	/// </summary>
	[Lime.TangerineMenuPathAttribute("Match3 Meta/")]
	[Lime.TangerineTooltipAttribute("Состояние зависит от матч3 уровня, найденного в контексте.\n\nThe state depends on the match3 level found in the context.")]
	public class GameProviderStateProvider : Cyvinix.Core1.Common.States.IStateProvider
	{
		[Lime.TangerineInspectAttribute]
		[Lime.TangerineReadOnlyAttribute]
		[Lime.TangerineStaticPropertyAttribute]
		public string AvailableStates => Cyvinix.Core1.Common.Extensions.EnumExtensions.EnumToJoinString<GameProviderState>(", ");
		public enum GameProviderState
		{
			None,
			Common,
			Tournament,
			Undefined,
		}
		public GameProviderStateProvider() {
		}
		/// <summary>
		/// The subscription's value comes from GetState, and the other two delegates do nothing.
		/// </summary>
		void Cyvinix.Core1.Common.States.IStateProvider.Subscribe(out Cyvinix.Core1.Common.Utils.IResultSubscription<string> subscription, System.Action onChanged, Cyvinix.Core1.Common.Utils.IContextSeeker contextSeeker) {
			subscription = null;
			new Cyvinix.Core1.Common.Utils.DelegatableNaiveResultSubscription<string>(
				out subscription,
				_ => { },
				() => GetState(contextSeeker),
				_ => { }
			).Start();
		}
		/// <summary>
		/// Looks for the provider in the given context, then in the current activity. No provider
		/// gives None, a TournamentGameProvider gives Tournament, a MainSequenceGameProvider gives
		/// Common, and any other provider gives Undefined.
		/// </summary>
		private static string GetState(Cyvinix.Core1.Common.Utils.IContextSeeker contextSeeker) {
			var gameProvider = contextSeeker?.FindContext<Robot.Layer3.Common.Match3Game.Match3GameProvider>(null, null);
			if (gameProvider is null) {
				Cyvinix.Core1.Common.Utils.ContextSeeker.AnalyzeObject<Robot.Layer3.Common.Match3Game.Match3GameProvider>(
					Cyvinix.Core2.Common.ActivitiesSystem.ActivityManager.Instance.GetActivity(), null, null, out gameProvider
				);
			}
			if (gameProvider is null) {
				return GameProviderState.None.ToString();
			}
			if (gameProvider is TournamentGameProvider) {
				return GameProviderState.Tournament.ToString();
			}
			if (gameProvider is MainSequenceGameProvider) {
				return GameProviderState.Common.ToString();
			}
			return GameProviderState.Undefined.ToString();
		}
	}
}
