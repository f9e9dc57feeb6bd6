/*
 * Keeps a single match-3 meta manager that builds per-city level lists on demand, tracks
 * main-sequence progress in persistent shared storage, and gates level starts behind registered
 * conditions. Activate creates the instance, and Initialize loads settings, loads the main city
 * and subscribes to city config and storage changes. Level lists are built by EnsureCity and
 * ConsumeDirty and rebuilt in place when a loaded city's config changes; the nested fragment
 * flushes those rebuilds on every update. Progress is one stored index of the last passed main
 * level, and the next level is the one after it. TempFinishLevel advances that index, while
 * IncreaseAttempts and TempFinishLevel keep a capacity-bounded, newest-first log of attempts.
 */
using Match3.Game;
using Match3.Meta;
using Robot.Layer3.Common.Match3Game;
using System;
using System.Collections.Generic;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Lime;
using System.Linq;
using Cyvinix.Core1.Common.Store;
using Yuzu;
using System.Text.RegularExpressions;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.PlatformInfo;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core2.Common.RewardSystem;

namespace Robot.Layer3.Common.Match3Meta
{
	public class Match3MetaManager :
		IMatch3StartCondition
	{
		/// <summary>
		/// Set only by Activate and null before it, so Activate must run before
		/// FragmentMatch3MetaDirtyConsumer updates or anything reads Instance.
		/// </summary>
		public static Match3MetaManager Instance { get; private set; }

		/// <summary>
		/// City id of the main progression; only levels of this city advance progress in
		/// TempFinishLevel or are checked by this class's own start condition.
		/// </summary>
		private const string MainSequence = "MainSequence";

		public readonly SubscriptionHelper LevelChanged;
		public readonly SubscriptionHelper DataChanged;

		private event Action StateChanged;

		/// <summary>
		/// Invoked by TryStartLevel with the chosen level entry; the manager itself never launches
		/// gameplay.
		/// </summary>
		private readonly Action<Match3MetaLevelInfo, Match3Manager.DuplicationType> onStartLevelReaction;
		private readonly string settingsPath;

		private readonly Match3.Meta.City mainCity;
		/// <summary>
		/// Cities whose level lists await a rebuild; EnsureCity and OnCityConfigChanged fill it,
		/// and ConsumeDirty empties it.
		/// </summary>
		private readonly List<Match3.Meta.City> dirtyCities = new List<Match3.Meta.City>();

		private readonly List<Match3DeclineReason> declineReasons = new List<Match3DeclineReason>();
		/// <summary>
		/// Holds at most one reason, from the last declined TryStartLevel, until
		/// ConsumeDeclineReasons runs and clears it.
		/// </summary>
		private readonly List<Match3DeclineReason> unconsumedReasons = new List<Match3DeclineReason>();

		/// <summary>
		/// Uses City.EqualityComparer so a City newly built from an id, as in TryStartLevel, finds
		/// the entry of an equal city already loaded.
		/// </summary>
		private readonly Dictionary<Match3.Meta.City, List<Match3MetaLevelInfo>> cityToLevelsMap = new Dictionary<Match3.Meta.City, List<Match3MetaLevelInfo>>(Match3.Meta.City.EqualityComparer);

		private Match3MetaManagerSettings settings;
		private ISubscription storageSubscription;

		private Match3MetaManager(Action<Match3MetaLevelInfo, Match3Manager.DuplicationType> onStartLevelReaction, string settingsPath)
		{
			mainCity = new Match3.Meta.City(MainSequence);

			this.onStartLevelReaction = onStartLevelReaction;
			this.settingsPath = settingsPath;

			LevelChanged = new BasicSubscriptionHelper($"{nameof(LevelChanged)}@{nameof(Match3MetaManager)}", 200);
			DataChanged = new BasicSubscriptionHelper($"{nameof(DataChanged)}@{nameof(Match3MetaManager)}", 64);
		}

		private void Initialize()
		{
			// The main city is loaded first so the cityToLevelsMap[mainCity] lookups in
			// ObtainNextLevelInfo, GetLatestPassedLevelPreview and the cheat actions find an
			// entry.
			EnsureCity(mainCity);

			Match3.Meta.CityConfig.CityChanged += OnCityConfigChanged;

			settings = Node.Load<Match3MetaManagerSettings>(settingsPath);

			// Relays changes of the stored Storage member as DataChanged notifications.
			AsyncStorage2<SharedStorage>.Instance.DataChanged.Subscribe(ref storageSubscription, null, typeof(Storage), _ =>
			{
				DataChanged?.Notify();
			});
		}

		public void Subscribe(Action onChanged)
		{
			StateChanged += onChanged;
			// The handler runs at once on subscription, so the subscriber sees the current state
			// without waiting for a change.
			onChanged();
		}

		public void Unsubscribe(Action onChanged)
		{
			StateChanged -= onChanged;
		}

		public void RegisterDeclineReason(IMatch3StartCondition condition, Action reaction)
		{
			// Reasons are checked in registration order by FindUnpassedDeclineReason, and the
			// first failing one wins; the condition's own change events are re-raised as
			// StateChanged.
			declineReasons.Add(new Match3DeclineReason(condition, reaction));
			condition.Subscribe(OnConditionChanged);
		}

		private void OnConditionChanged()
		{
			StateChanged?.Invoke();
		}

		/// <returns>First found unpassed <see cref="Match3DeclineReason"/>.<br/>
		/// Returns <see langword="null"/> if there are no unpassed reasons.
		/// </returns>
		private Match3DeclineReason FindUnpassedDeclineReason(Match3LevelId levelId)
		{
			foreach (var reason in declineReasons)
			{
				if (!reason.Condition.CheckCondition(levelId))
					return reason;
			}

			return null;
		}

		/// <summary>
		/// Runs decline reasons collected by <see cref="TryStartLevel"/>.
		/// </summary>
		public void ConsumeDeclineReasons()
		{
			// Clearing afterwards makes each declined attempt's reaction run only once.
			foreach (var reason in unconsumedReasons)
				reason.Reaction();

			unconsumedReasons.Clear();
		}

		public void TryStartNextLevel(Match3Manager.DuplicationType duplicationType = Match3Manager.DuplicationType.None)
		{
			var nextLevelInfo = ObtainNextLevelInfo();
			if (nextLevelInfo == null)
				return;

			TryStartLevel(nextLevelInfo.LevelId, duplicationType);
		}

		private void TryStartLevelByHash(string levelHash)
		{
			// An empty or non-hex string returns without effect; \Z also accepts a single trailing
			// newline.
			if (!Regex.IsMatch(levelHash, @"\A[0-9a-fA-F]+\Z")) // Is this a valid hash?
				return;

			// The pool city is loaded so its levels are searched as well; only cities already in
			// the map are scanned, and the first hash match in map enumeration order is started.
			EnsureCity(Match3.Meta.City.Pool);

			foreach (var (_, levels) in cityToLevelsMap)
			{
				foreach (var level in levels)
				{
					if (level.LevelInfo.GetLevelHash() != levelHash) 
						continue;

					TryStartLevel(level.LevelId);
					return;
				}
			}
		}

		public void TryStartLevel(Match3LevelId levelId, Match3Manager.DuplicationType duplicationType = Match3Manager.DuplicationType.None, bool isNeedToCheckDeclineReasons = true)
		{
			// A declined start replaces any reason still unconsumed from an earlier attempt, and
			// onStartLevelReaction is not called.
			if (isNeedToCheckDeclineReasons)
			{
				var failCondition = FindUnpassedDeclineReason(levelId);
				if (failCondition != null)
				{
					unconsumedReasons.Clear();
					unconsumedReasons.Add(failCondition);
					return;
				}
			}

			// An equal city found through the comparer reuses its loaded list; an unknown city is
			// built from config here.
			var city = new Match3.Meta.City(levelId.CityId);
			EnsureCity(city);

			var levels = cityToLevelsMap[city];
			// An index past the city's last level returns silently.
			if (levelId.Index >= levels.Count)
				return;

			onStartLevelReaction(levels[levelId.Index], duplicationType);
		}

		public Match3LevelId BuildLevelId(string cityId, int levelIndex) =>
			new Match3LevelId(cityId, levelIndex);

		/// <summary>
		/// <paramref name="storage"/> must be null except cases when <see cref="ChangeSharedStorageProcessor"/> is used.
		/// </summary>
		public IMatch3LevelPreview GetNextLevelPreview(SharedStorage storage = null) => ObtainNextLevelInfo(storage);

		/// <param name="levelNumber">1(one)-based index</param>
		public IMatch3LevelPreview GetLevelPreview(Match3.Meta.City city, int levelNumber)
		{
			EnsureCity(city);

			var levels = cityToLevelsMap[city];

			// levelNumber is 1-based: 1 gives levels[0], and 0 or a number above the level count
			// gives null.
			var index = levelNumber - 1;
			if (index < 0 || index >= levels.Count)
				return null;

			return levels[index];
		}

		public void IncreaseAttempts(Match3MetaLevelInfo metaLevelInfo)
		{
			// Only the current next main level counts; reference equality works because entries
			// are reused across rebuilds, so a stale copy never matches.
			if (!ReferenceEquals(metaLevelInfo, ObtainNextLevelInfo()))
				return;

			AsyncStorage2<SharedStorage>.Change((ref Storage storage) =>
			{
				// Matches only an unfinished entry for the same level and the current build
				// version; otherwise a fresh entry with one attempt is made.
				var i = storage.LevelsLog.FindIndex(logItem =>
					logItem.BuildVersion == PlatformInfoManager.Instance?.BuildVersion &&
					Match3LevelId.Comparer.Equals(logItem.LevelId, metaLevelInfo.LevelId) &&
					!logItem.IsFinished);

				LevelLogItem log;
				if (i >= 0)
				{
					log = storage.LevelsLog[i];
					log.AttemptsCount++;
					// LevelLogItem is a struct, so the incremented copy must be removed and
					// reinserted to take effect; reinserting at 0 keeps the log newest first.
					storage.LevelsLog.RemoveAt(i);
				}
				else
				{
					log = new LevelLogItem(metaLevelInfo.LevelId, 1, false, PlatformInfoManager.Instance?.BuildVersion);
				}

				storage.LevelsLog.Insert(0, log);

				// Trims the oldest entries from the end: with capacity 3 and 4 entries after the
				// insert, RemoveRange(3, 1) drops the last one.
				if (storage.LevelsLog.Count > settings.LevelsLogCapacity)
					storage.LevelsLog.RemoveRange(settings.LevelsLogCapacity, storage.LevelsLog.Count - settings.LevelsLogCapacity);

				// A missing key leaves attempts at 0, so the first attempt stores 1; the counter
				// is per city, not per level.
				storage.CityIdToAttemptsCount.TryGetValue(metaLevelInfo.LevelId.CityId, out var attempts);
				storage.CityIdToAttemptsCount[metaLevelInfo.LevelId.CityId] = attempts + 1;
			});
		}

		public int GetAttempts(Match3MetaLevelInfo metaLevelInfo)
		{
			// Returns 0 for null or for any entry that is not the current next main level.
			if (metaLevelInfo == null || !ReferenceEquals(metaLevelInfo, ObtainNextLevelInfo()))
				return 0;

			AsyncStorage2<SharedStorage>.Instance.Get<Storage>().CityIdToAttemptsCount.TryGetValue(metaLevelInfo.LevelId.CityId, out var attempts);

			return attempts;
		}

		public void TempFinishLevel(Match3LevelId levelId, bool increaseAttempts)
		{
			// Finishing counts only for the main sequence and only for its current next level;
			// anything else is ignored.
			if (levelId.CityId != MainSequence)
				return;

			var nextLevelInfo = ObtainNextLevelInfo();
			if (nextLevelInfo == null || !Match3LevelId.Comparer.Equals(nextLevelInfo.LevelId, levelId))
				return;

			AsyncStorage2<SharedStorage>.Change((ref Storage storage) =>
			{
				var i = storage.LevelsLog.FindIndex(logItem =>
					logItem.BuildVersion == PlatformInfoManager.Instance?.BuildVersion &&
					Match3LevelId.Comparer.Equals(logItem.LevelId, levelId) &&
					!logItem.IsFinished);

				LevelLogItem log;
				if (i >= 0)
				{
					log = storage.LevelsLog[i];
					if (increaseAttempts)
						log.AttemptsCount++;

					log.IsFinished = true;
					storage.LevelsLog.RemoveAt(i);
				}
				else
				{
					// No open entry for this build means a new finished entry with one attempt,
					// whatever increaseAttempts says.
					log = new LevelLogItem(levelId, 1, true, PlatformInfoManager.Instance?.BuildVersion);
				}

				storage.LevelsLog.Insert(0, log);

				if (storage.LevelsLog.Count > settings.LevelsLogCapacity)
					storage.LevelsLog.RemoveRange(settings.LevelsLogCapacity, storage.LevelsLog.Count - settings.LevelsLogCapacity);

				// Advancing the index makes the following level the next one, and the city's
				// attempt counter restarts from 0.
				storage.TempLastPassedLevelIndex++;
				storage.CityIdToAttemptsCount[levelId.CityId] = 0;
			});

			// StateChanged refreshes decline-condition subscribers, while LevelChanged goes
			// through the subscription helper.
			StateChanged?.Invoke();
			LevelChanged?.Notify();
		}

		/// <summary>
		/// Enumerates the log newest first; with merging, an entry absorbs the older entry right
		/// after it when both are the same level and that older one is unfinished.
		/// </summary>
		public IEnumerable<LevelLogItem> EnumerateLog(bool mergeSameNeighbours)
		{
			if (!mergeSameNeighbours)
			{
				foreach (var item in AsyncStorage2<SharedStorage>.Instance.Get<Storage>().LevelsLog)
					yield return item;

				yield break;
			}

			var log = AsyncStorage2<SharedStorage>.Instance.Get<Storage>().LevelsLog;
			for (var i = 0; i < log.Count; i++)
			{
				var a = log[i];
				var b = i < log.Count - 1 ? (LevelLogItem?)log[i + 1] : null;

				if (b == null ||
					!Match3LevelId.Comparer.Equals(a.LevelId, b.Value.LevelId) ||
					b.Value.IsFinished) // We assume it's a beginning of some say "collapsed" sequence
				{
					yield return a;
				}
				else
				{
					// Example: [L5 finished, 2 attempts][L5 unfinished, 3 attempts] becomes one
					// finished L5 with 5; only pairs merge, so a third equal entry stands alone.
					yield return new LevelLogItem(a.LevelId, a.AttemptsCount + b.Value.AttemptsCount, a.IsFinished, a.BuildVersion);
					i++;
				}
			}
		}

		/// <param name="customStorage">set null by default and only in case of <see cref="AsyncStorage2Path.Custom"/> is used must be changed
		/// </param>
		public IMatch3LevelPreview GetLatestPassedLevelPreview(SharedStorage customStorage = null)
		{
			// An index past the end is clamped to the last main level: index 12 with 10 levels
			// returns levels[9]; -1, meaning nothing passed, returns null.
			var index = (customStorage ?? AsyncStorage2<SharedStorage>.Instance).Get<Storage>().TempLastPassedLevelIndex;
			var mainLevels = cityToLevelsMap[mainCity];

			if (index < 0 || mainLevels.Count == 0)
				return null;

			return mainLevels[Math.Min(index, mainLevels.Count - 1)];
		}

		/// <summary>
		/// Yields reward types from the settings list chosen by selectType, in settings order,
		/// whose availability conditions pass now; any other value yields nothing.
		/// </summary>
		public IEnumerable<RewardType> GetAvailableRewardTypeListByRewardSelectType(RewardSelectType selectType, IContextSeeker contextSeeker)
		{
			switch (selectType)
			{
				case RewardSelectType.Common:
					foreach (var commonReward in settings.CommonRewards)
					{
						if (commonReward.AvailabilityConditions.CheckImmediately(contextSeeker))
							yield return commonReward.RewardType;
					}
					break;
				case RewardSelectType.Additional:
					foreach (var additionalReward in settings.AdditionalRewards)
					{
						if (additionalReward.AvailabilityConditions.CheckImmediately(contextSeeker))
							yield return additionalReward.RewardType;
					}
					break;
			}
		}

		private void EnsureCity(Match3.Meta.City city)
		{
			// Only cities not yet in the map are built; later config changes go through
			// OnCityConfigChanged.
			if (cityToLevelsMap.ContainsKey(city))
				return;

			dirtyCities.Add(city);
			ConsumeDirty(); // Dirty list "in" consuming due to need of first city get for Startup wnd
		}

		/// <summary>
		/// Existing level entries are kept by position and only their content loaders are reset, so
		/// references held elsewhere stay valid; extra configured levels get new entries.
		/// </summary>
		private void ConsumeDirty()
		{
			foreach (var city in dirtyCities)
			{
				if (!cityToLevelsMap.TryGetValue(city, out var levels))
				{
					levels = new List<Match3MetaLevelInfo>();
					cityToLevelsMap[city] = levels;
				}

				var cityConfig = CityManager.GetConfig(city);

				var cityConfigMetadata = cityConfig.MetadataCollection;

				// levelIndex is the 0-based index in the level id, and the entry's number is
				// levelIndex + 1.
				var levelIndex = 0;
				foreach (var tierPackConfig in cityConfig.Levels)
				{
					if (levelIndex < levels.Count)
					{
						var metaLevelInfo = levels[levelIndex];
						metaLevelInfo.ResetContent(() =>
						{
							var tierPackMetadata = tierPackConfig.MetadataCollection;
							// Metadata is loaded lazily and merged from the city config, the tier
							// pack config and the loaded tier pack, in that order.
							var loadedTierPackMetadata = Match3.Meta.CityConfig.LoadTierPack(tierPackConfig, false).MetadataCollection;

							var metadata = new List<object>()
								.MergeEntitiesCollections(Cloner.Clone, cityConfigMetadata, tierPackMetadata, loadedTierPackMetadata);

							return metadata;
						});
						metaLevelInfo.LevelInfo.ResetContent(() => Match3.Meta.CityConfig.LoadTierPack(tierPackConfig, false).First());
					}
					else
					{
						levels.Add(new Match3MetaLevelInfo(
							levelIndex + 1,
							BuildLevelId(city.Id, levelIndex),
							new Match3LevelInfo(() => Match3.Meta.CityConfig.LoadTierPack(tierPackConfig, false).First()),
							() =>
							{
								var tierPackMetadata = tierPackConfig.MetadataCollection;
								var loadedTierPackMetadata = Match3.Meta.CityConfig.LoadTierPack(tierPackConfig, false).MetadataCollection;

								var metadata = new List<object>()
									.MergeEntitiesCollections(Cloner.Clone, cityConfigMetadata, tierPackMetadata, loadedTierPackMetadata);

								return metadata;
							}));
					}

					levelIndex++;
				}

				// Called with the number of configured levels after the loop.
				levels.Reduce(levelIndex);
			}

			dirtyCities.Clear();
		}

		/// <param name="storage">set null by default and only in case of <see cref="AsyncStorage2Path.Custom"/> is used must be changed
		/// </param>
		private Match3MetaLevelInfo ObtainNextLevelInfo(SharedStorage storage = null)
		{
			// The stored default of -1 makes index 0, the first main level; past the last level
			// the result is null, meaning every level is passed.
			var index = (storage ?? AsyncStorage2<SharedStorage>.Instance).Get<Storage>().TempLastPassedLevelIndex + 1;

			var mainLevels = cityToLevelsMap[mainCity];
			if (index < 0 || index >= mainLevels.Count)
				return null;

			return mainLevels[index];
		}

		private void OnCityConfigChanged(Match3.Meta.City city)
		{
			// Cities never loaded are ignored; a loaded one is only marked, and ConsumeDirty
			// rebuilds it later.
			if (!cityToLevelsMap.ContainsKey(city))
				return;

			dirtyCities.Add(city);
		}

		void IMatch3StartCondition.Subscribe(Action onChanged)
		{
			onChanged();
		}

		bool IMatch3StartCondition.CheckCondition(Match3LevelId levelId)
		{
			// Levels outside the main sequence always pass; main-sequence levels fail once every
			// main level is passed.
			return levelId.CityId != MainSequence || ObtainNextLevelInfo() != null;
		}

		/// <summary>
		/// Persisted state; Clone gives the copy its own dictionary and list so changes to one do
		/// not alter the other.
		/// </summary>
		class Storage: IAsyncStorage2Member
		{
			[YuzuMember]
			public int TempLastPassedLevelIndex = -1;

			[YuzuMember]
			public Dictionary<string, int> CityIdToAttemptsCount = new Dictionary<string, int>();

			[YuzuMember]
			public List<LevelLogItem> LevelsLog = new List<LevelLogItem>();

			void IAsyncStorage2Member.OnChanged()
			{
			}

			IAsyncStorage2Member IAsyncStorage2Member.Clone()
			{
				var clone = (Storage)MemberwiseClone();
				clone.CityIdToAttemptsCount = new Dictionary<string, int>(CityIdToAttemptsCount);
				clone.LevelsLog = new List<LevelLogItem>(LevelsLog);
				return clone;
			}
		}

		/// <summary>
		/// Being a struct, list items are copies, so edits must be written back into the list.
		/// </summary>
		public struct LevelLogItem
		{
			[YuzuMember]
			public Match3LevelId LevelId;
			[YuzuMember]
			public int AttemptsCount;
			[YuzuMember]
			public bool IsFinished;
			[YuzuMember]
			public string BuildVersion;

			public LevelLogItem(Match3LevelId levelId, int attemptsCount, bool isFinished, string buildVersion)
			{
				LevelId = levelId;
				AttemptsCount = attemptsCount;
				IsFinished = isFinished;
				BuildVersion = buildVersion;
			}
		}

		/// <summary>
		/// Runs ConsumeDirty on every update so rebuilds from config changes are applied.
		/// </summary>
		public class FragmentMatch3MetaDirtyConsumer : Fragment
		{
			[Obsolete("For Yuzu only")]
			public FragmentMatch3MetaDirtyConsumer() { }

			public FragmentMatch3MetaDirtyConsumer(int fragmentLayer)
				: base(fragmentLayer)
			{ }

			protected override void OnUpdating(float delta)
			{
				base.OnUpdating(delta);

				Instance.ConsumeDirty();
			}
		}

		public static void Activate(Action<Match3MetaLevelInfo, Match3Manager.DuplicationType> onStartLevelReaction, string settingsPath, out ICheatActions cheatActions)
		{
			// A second activation throws; the returned cheat actions are bound to the new
			// instance.
			if (Instance != null)
				throw new InvalidOperationException($"{nameof(Match3MetaManager)} already activated");

			Instance = new Match3MetaManager(onStartLevelReaction, settingsPath);
			Instance.Initialize();
			cheatActions = new PrivateCheatActionsImpl(Instance);
		}

		private class PrivateCheatActionsImpl : ICheatActions
		{
			private readonly Match3MetaManager manager;

			public PrivateCheatActionsImpl(Match3MetaManager manager)
			{
				this.manager = manager;
			}

			void ICheatActions.ShiftProgress(int delta)
			{
				AsyncStorage2<SharedStorage>.Change((ref Storage storage) =>
				{
					// Clamps to [-1, last main index]: from 3 with delta -10 the index becomes -1,
					// so the first level is next again.
					storage.TempLastPassedLevelIndex = Mathf.Clamp(storage.TempLastPassedLevelIndex + delta, -1, manager.cityToLevelsMap[manager.mainCity].Count - 1);
					storage.CityIdToAttemptsCount[MainSequence] = 0;
				});

				manager.StateChanged?.Invoke();
				manager.LevelChanged?.Notify();
			}

			void ICheatActions.SetProgress(int levelNumber)
			{
				// Sets the stored index to levelNumber itself, then clamped: from 2 with
				// levelNumber 5, delta is 3 and the index becomes 5.
				var delta = levelNumber - AsyncStorage2<SharedStorage>.Instance.Get<Storage>().TempLastPassedLevelIndex;
				((ICheatActions)this).ShiftProgress(delta);
			}
		}

		public interface ICheatActions
		{
			void ShiftProgress(int delta);
			void SetProgress(int levelNumber);
		}

		/// <summary>
		/// Picks whether GetAvailableRewardTypeListByRewardSelectType reads CommonRewards or
		/// AdditionalRewards from settings.
		/// </summary>
		public enum RewardSelectType
		{
			Common,
			Additional
		}
	}
}
