/*
 * Keeps one city's editable layout of main levels, key buildings and branches, and provides static
 * helpers that load level tier packs and search all cities for matching levels. An instance wraps
 * a serializable data object that edits change in place. The constructor and each insert or remove
 * renumber the affected list so that every entry's Order is its 1-based position. Save writes the
 * data to the city's JSON file, skipping the write when the content is unchanged, and raises
 * CityChanged. Lookups by LevelIdentity choose the branch, key-building or main list; a branch is
 * found by an UnlockingLevel equal to the main index plus one. Searches visit the pool city first,
 * then the cities that CityManager enumerates, and yield one TierIdentity per hit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cyvinix.Core1.Common.Yuzu;
using Lime;
using Match3.Game;
using Match3.Meta;
using Yuzu;

namespace Match3.Meta
{
	public class CityConfig
	{
		public static readonly int CurrentVersion = 1;
		/// <summary>
		/// Serialized shape of a city's config file; CityConfig exposes these lists read-only and
		/// changes them only through its own methods.
		/// </summary>
		public class CityConfigData
		{
			[YuzuMember]
			public int Version;
			[YuzuMember]
			public List<LevelTierPackConfig> Levels { get; } = new List<LevelTierPackConfig>();
			[YuzuMember]
			public List<KeyBuildingTierPackConfig> KeyBuildings { get; } = new List<KeyBuildingTierPackConfig>();
			[YuzuMember]
			public List<BranchConfig> Branches { get; } = new List<BranchConfig>();
			/// <summary>
			/// Holds objects of mixed types; TryGetMetadata finds entries by type rather than by
			/// position.
			/// </summary>
			[YuzuMember]
			public List<object> MetadataCollection { get; private set; } = new List<object>();
		}
		/// <summary>
		/// Every edit changes this object in place, so Save persists whatever state it holds when
		/// it is called.
		/// </summary>
		protected CityConfigData data;

		public int Version => data.Version;
		public IReadOnlyList<LevelTierPackConfig> Levels => data.Levels;
		public IReadOnlyList<KeyBuildingTierPackConfig> KeyBuildings => data.KeyBuildings;
		public IReadOnlyList<object> MetadataCollection => data.MetadataCollection;
		public IReadOnlyList<BranchConfig> Branches => data.Branches;

		/// <summary>
		/// The event is static, so subscribers hear about saves of any city: after a file write for
		/// regular cities, and with no write for virtual ones.
		/// </summary>
		public static event Action<City> CityChanged;

		public CityConfig(CityConfigData cityConfigData)
		{
			data = cityConfigData;
			// Renumber on construction so that Order matches list position whatever values the
			// file held; branch level lists are not renumbered here.
			UpdateOrder(data.Levels);
			UpdateOrder(data.KeyBuildings);
		}

		public void Save(City city)
		{
			// External cities cannot be saved, and virtual cities only notify listeners without
			// touching disk; any other city is written to "<Id>.json" before the event fires.
			if (city is ExternalCity) {
				throw new InvalidOperationException();
			} else if (city is VirtualCity) {
				CityChanged?.Invoke(city);
			} else {
				WriteConfig(ConfigFileName(city.Id), data);
				CityChanged?.Invoke(city);
			}
		}

		/// <summary>
		/// A non-null sublevel selects a branch level: levelIndex 4 with sublevel 0 returns the
		/// first level of the branch whose UnlockingLevel is 5. First throws if no such branch
		/// exists.
		/// </summary>
		public LevelTierPackConfig GetLevel(int levelIndex, int? sublevel)
		{
			if (sublevel != null) {
				var branch = Branches.First(b => b.UnlockingLevel == levelIndex + 1);
				return branch.Levels[sublevel.Value];
			} else {
				return Levels[levelIndex];
			}
		}

		public bool HasKeyTier(int levelIndex, int? sublevel) => Levels[levelIndex].HaveKeyTier;

		public int GetKeyTier(int levelIndex, int? sublevel) => Levels[levelIndex].KeyTier;

		public int GetSaltTier(int levelIndex) => Levels[levelIndex].TierToUnlockKB;

		/// <summary>
		/// Appends to the end, so Order is set to count + 1 without a full renumber. Null or Dummy
		/// ids throw here, whereas the Insert methods ignore them silently.
		/// </summary>
		public LevelTierPackConfig AddLevel(LevelIdentifier levelId)
		{
			if (levelId == null || levelId.Equals(LevelIdentifier.Dummy)) {
				throw new ArgumentException("Invalid levelId", nameof(levelId));
			}
			var newTierPackConfig = new LevelTierPackConfig {
				Order = Levels.Count + 1,
				Level = levelId
			};
			data.Levels.Add(newTierPackConfig);
			return newTierPackConfig;
		}

		public KeyBuildingTierPackConfig AddKeyBuilding(LevelIdentifier kbLevelId)
		{
			if (kbLevelId == null || kbLevelId.Equals(LevelIdentifier.Dummy)) {
				throw new ArgumentException("Invalid kbLevelId", nameof(kbLevelId));
			}
			var newTierPackConfig = new KeyBuildingTierPackConfig {
				Order = KeyBuildings.Count + 1,
				Level = kbLevelId
			};
			data.KeyBuildings.Add(newTierPackConfig);
			return newTierPackConfig;
		}

		/// <summary>
		/// Existing branches with the same UnlockingLevel are not checked; lookups that use First
		/// get the earliest one.
		/// </summary>
		public BranchConfig AddBranch(int unlockingLevel)
		{
			var newBranchConfig = new BranchConfig {
				UnlockingLevel = unlockingLevel
			};
			data.Branches.Add(newBranchConfig);
			return newBranchConfig;
		}

		/// <summary>
		/// Order counts within the given branch only, starting at 1 for its first level.
		/// </summary>
		public LevelTierPackConfig AddBranchLevel(LevelIdentifier branchLevelId, BranchConfig branch)
		{
			if (branchLevelId == null || branchLevelId.Equals(LevelIdentifier.Dummy)) {
				throw new ArgumentException("Invalid branchLevelId", nameof(branchLevelId));
			}
			var newTierPackConfig = new LevelTierPackConfig {
				Order = branch.Levels.Count + 1,
				Level = branchLevelId
			};
			branch.Levels.Add(newTierPackConfig);
			return newTierPackConfig;
		}

		/// <summary>
		/// Null or Dummy ids return without error. Insert shifts later entries, then UpdateOrder
		/// renumbers: inserting at 1 into [A, B] gives A=1, new=2, B=3.
		/// </summary>
		public void InsertLevel(int index, LevelIdentifier levelId)
		{
			if (levelId == null || levelId.Equals(LevelIdentifier.Dummy)) {
				return;
			}
			data.Levels.Insert(index, new LevelTierPackConfig {
				Level = levelId
			});
			UpdateOrder(data.Levels);
		}

		public void InsertKeyBuilding(int index, LevelIdentifier levelId)
		{
			if (levelId == null || levelId.Equals(LevelIdentifier.Dummy)) {
				return;
			}
			data.KeyBuildings.Insert(index, new KeyBuildingTierPackConfig {
				Level = levelId
			});
			UpdateOrder(data.KeyBuildings);
		}

		public void InsertBranchLevel(int index, LevelIdentifier levelId, int branchUnlockingLevel)
		{
			if (levelId == null || levelId.Equals(LevelIdentifier.Dummy)) {
				return;
			}
			// First throws InvalidOperationException when no branch has this UnlockingLevel.
			var branch = data.Branches.First(b => b.UnlockingLevel == branchUnlockingLevel);
			branch.Levels.Insert(index, new LevelTierPackConfig {
				Level = levelId
			});
			UpdateOrder(branch.Levels);
		}

		/// <summary>
		/// Returns the removed identifier; renumbering closes the gap, so [A, B, C] minus index 0
		/// leaves B=1, C=2.
		/// </summary>
		public LevelIdentifier RemoveLevelAt(int index)
		{
			LevelIdentifier prevLevel = data.Levels[index].Level;
			data.Levels.RemoveAt(index);
			UpdateOrder(data.Levels);
			return prevLevel;
		}

		public LevelIdentifier RemoveKeyBuildingAt(int index)
		{
			LevelIdentifier prevKeyBuilding = data.KeyBuildings[index].Level;
			data.KeyBuildings.RemoveAt(index);
			UpdateOrder(data.KeyBuildings);
			return prevKeyBuilding;
		}

		public LevelIdentifier RemoveBranchLevelAt(int index, int branchUnlockingLevel)
		{
			var branch = data.Branches.First(b => b.UnlockingLevel == branchUnlockingLevel);
			var prevLevel = branch.Levels[index].Level;
			branch.Levels.RemoveAt(index);
			UpdateOrder(branch.Levels);
			return prevLevel;
		}

		/// <summary>
		/// The entry keeps its position and Order, and only its identifier changes. No null or
		/// Dummy check applies to the new id.
		/// </summary>
		public LevelIdentifier ReplaceBranchLevelAt(int index, LevelIdentifier levelId, int branchUnlockingLevel)
		{
			var branchLevel = data.Branches.First(b => b.UnlockingLevel == branchUnlockingLevel).Levels[index];
			LevelIdentifier prevLevel = branchLevel.Level;
			branchLevel.Level = levelId;
			return prevLevel;
		}

		public LevelIdentifier ReplaceLevelAt(int index, LevelIdentifier levelId)
		{
			var levelConfig = data.Levels[index];
			LevelIdentifier prevLevel = levelConfig.Level;
			levelConfig.Level = levelId;
			return prevLevel;
		}

		public LevelIdentifier ReplaceKeyBuildingAt(int index, LevelIdentifier kbId)
		{
			var kbConfig = data.KeyBuildings[index];
			LevelIdentifier prevKb = kbConfig.Level;
			kbConfig.Level = kbId;
			return prevKb;
		}

		/// <summary>
		/// Shrinking removes entries from the tail and returns their ids in their old order. Going
		/// from 5 to 3 returns the former entries 3 and 4. Growing pads with Dummy entries numbered
		/// by position and returns an empty array, as does an equal length. A negative length
		/// throws on the index.
		/// </summary>
		public LevelIdentifier[] SetLevelsLength(int length)
		{
			if (data.Levels.Count > length) {
				int count = data.Levels.Count - length;
				var removedLevels = new LevelIdentifier[count];
				for (int i = 0; i < count; ++i) {
					// The index stays at length because each RemoveAt shifts the next tail entry
					// into that slot.
					removedLevels[i] = data.Levels[length].Level;
					data.Levels.RemoveAt(length);
				}
				return removedLevels;
			} else {
				while (data.Levels.Count != length) {
					data.Levels.Add(new LevelTierPackConfig {
						Order = Levels.Count + 1,
						Level = LevelIdentifier.Dummy
					});
				}
				return new LevelIdentifier[0];
			}
		}

		/// <summary>
		/// Same shrink and pad rules as SetLevelsLength, applied to key buildings.
		/// </summary>
		public LevelIdentifier[] SetKeyBuildingsLength(int length)
		{
			if (data.KeyBuildings.Count > length) {
				int count = data.KeyBuildings.Count - length;
				var removedLevels = new LevelIdentifier[count];
				for (int i = 0; i < count; ++i) {
					removedLevels[i] = data.KeyBuildings[length].Level;
					data.KeyBuildings.RemoveAt(length);
				}
				return removedLevels;
			} else {
				while (data.KeyBuildings.Count != length) {
					data.KeyBuildings.Add(new KeyBuildingTierPackConfig {
						Order = KeyBuildings.Count + 1,
						Level = LevelIdentifier.Dummy
					});
				}
				return new LevelIdentifier[0];
			}
		}

		/// <summary>
		/// Returns the first entry whose type is T or derives from it; null entries never match,
		/// because "is" is false for null.
		/// </summary>
		public bool TryGetMetadata<T>(out T value) where T : class
		{
			value = data.MetadataCollection.FirstOrDefault(metadata => metadata is T) as T;
			return value != null;
		}

		public T GetMetadata<T>() where T : class
		{
			if (!TryGetMetadata<T>(out T value)) {
				// The message names the requested type and the config's Version.
				throw new InvalidOperationException($"Metadata {typeof(T)} is absent in {nameof(CityConfig)} {Version}");
			}
			return value;
		}

		/// <summary>
		/// Example: an id "abc" gives "abc.json".
		/// </summary>
		public static string ConfigFileName(string cityId) => $"{cityId}.json";

		/// <summary>
		/// Reads the config through CityManager, which loads it on first use. The branch case is
		/// checked before the key-building case, and the pack comes from LevelsConfigCache rather
		/// than straight from disk.
		/// </summary>
		public static LevelInfoTierPack LoadTierPack(LevelIdentity levelIdentity, bool onlyLocal = false)
		{
			var config = CityManager.GetConfig(levelIdentity.City);
			if (levelIdentity.IsBranchLevel) {
				var branch = config.Branches.First(b => b.UnlockingLevel == (levelIdentity.Index + 1));
				return LoadTierPack(branch.Levels[levelIdentity.Sublevel.Value], onlyLocal);
			} else if (levelIdentity.IsKbLevel) {
				return LoadTierPack(config.KeyBuildings[levelIdentity.KbIndex.Value], onlyLocal);
			} else {
				return LoadTierPack(config.Levels[levelIdentity.Index], onlyLocal);
			}
		}

		/// <summary>
		/// Uses the same list dispatch as LoadTierPack but returns the config entry itself without
		/// loading any level data.
		/// </summary>
		public static TierPackConfig GetTierPackConfig(LevelIdentity levelIdentity)
		{
			var config = CityManager.GetConfig(levelIdentity.City);
			if (levelIdentity.IsBranchLevel) {
				var branch = config.Branches.First(b => b.UnlockingLevel == (levelIdentity.Index + 1));
				return branch.Levels[levelIdentity.Sublevel.Value];
			} else if (levelIdentity.IsKbLevel) {
				return config.KeyBuildings[levelIdentity.KbIndex.Value];
			} else {
				return config.Levels[levelIdentity.Index];
			}
		}

		public static LevelInfoTierPack LoadTierPack(TierPackConfig config, bool onlyLocal = false)
		{
			return LevelsConfigCache.Instance.GetInfoTierPack(config, onlyLocal);
		}

		public static LevelInfoTierPack LoadTierPackFromDisk(LevelIdentity identity, bool onlyLocal = false)
		{
			var config = GetTierPackConfig(identity);
			return LoadTierPackFromDisk(config, onlyLocal);
		}

		public static LevelInfoTierPack LoadTierPackFromDisk(TierPackConfig tierPackConfig, bool onlyLocal = false)
		{
			// Order - 1 turns the 1-based Order back into a zero-based index: Order 3 passes 2.
			// The key-building flag comes from the config's runtime type.
			return LoadTierPackFromDisk(tierPackConfig.Level, tierPackConfig.Order - 1,
				tierPackConfig is KeyBuildingTierPackConfig, onlyLocal);
		}

		/// <summary>
		/// Opens the identifier's file (its explicit Filename or "&lt;Key&gt;.txt"), parses it,
		/// then stamps the identifier on the pack and the file name on each level info. The stream
		/// is disposed once parsing ends.
		/// </summary>
		public static LevelInfoTierPack LoadTierPackFromDisk(LevelIdentifier levelIdentifier,
			int levelIndex = -1, bool isKB = false, bool onlyLocal = false)
		{
			string filename = levelIdentifier.GetFilename();
			using (Stream stream = CfgManager.OpenLevelFileRead(filename, onlyLocal)) {
				var levelInfoTierPack = LevelInfoTierPack.LoadTierPacksData(stream, levelIndex, isKB);
				levelInfoTierPack.Identifier = levelIdentifier;
				foreach (var levelInfo in levelInfoTierPack) {
					levelInfo.FileName = filename;
				}
				return levelInfoTierPack;
			}
		}

		/// <summary>
		/// Lazy: nothing is read until enumeration. Dummy entries never match, and every hit
		/// carries tier 0.
		/// </summary>
		public static IEnumerable<TierIdentity> FindLevels(LevelIdentifier identifier)
		{
			return FindLevels(identifier.Equals);
		}

		public static IEnumerable<TierIdentity> FindLevels(Func<LevelIdentifier, bool> predicate)
		{
			return TraverseCities(TraverseStrategy.ByTierPack, predicate);
		}

		/// <summary>
		/// Matches on each tier's StatisticsKey, loading every non-empty tier pack through the
		/// cache while enumerating; a pack yields at most its first matching tier.
		/// </summary>
		public static IEnumerable<TierIdentity> FindLevelTiers(Guid tierGuid)
		{
			return FindLevelTiers(tierGuid.Equals);
		}

		public static IEnumerable<TierIdentity> FindLevelTiers(Func<Guid, bool> predicate)
		{
			return TraverseCities(TraverseStrategy.ByTier, predicate);
		}

		private static void UpdateOrder(IEnumerable<TierPackConfig> tierPackConfigs)
		{
			// Pre-increment makes the first entry's Order 1, not 0.
			int order = 0;
			foreach (var config in tierPackConfigs) {
				config.Order = ++order;
			}
		}

		private static IEnumerable<TierIdentity> TraverseCities<T>(
			TraverseStrategy.Traverser<T> traverser, Func<T, bool> predicate)
		{
			// Pool is visited here because EnumerateCities skips it.
			foreach (var tierIdentity in TraverseCity(City.Pool, traverser, predicate)) {
				yield return tierIdentity;
			}
			foreach (var city in CityManager.EnumerateCities()) {
				foreach (var tierIdentity in TraverseCity(city, traverser, predicate)) {
					yield return tierIdentity;
				}
			}
		}

		private static IEnumerable<TierIdentity> TraverseCity<T>(City city,
			TraverseStrategy.Traverser<T> traverser, Func<T, bool> predicate)
		{
			// Cities whose config cannot be loaded yield nothing instead of failing the whole
			// search.
			var config = CityManager.GetConfig(city);
			if (config == null) {
				yield break;
			}
			foreach (var (level, tier) in TraverseLevels(config.Levels, traverser, predicate)) {
				yield return new TierIdentity(city, level, null, null, tier);
			}
			foreach (var (kbLevel, tier) in TraverseLevels(config.KeyBuildings, traverser, predicate)) {
				// Key-building hits use index -1 and carry their list position as kbIndex, because
				// the TierIdentity constructor takes kbIndex before sublevel.
				yield return new TierIdentity(city, -1, kbLevel, null, tier);
			}
			foreach (var branch in config.Branches) {
				foreach (var (level, tier) in TraverseLevels(branch.Levels, traverser, predicate)) {
					// Branch hits map back to the main index: the second level of the branch
					// unlocked at 5 gives index 4, sublevel 1.
					yield return new TierIdentity(city, branch.UnlockingLevel - 1, null, level, tier);
				}
			}
		}

		private static IEnumerable<(int, int)> TraverseLevels<T>(
			IEnumerable<TierPackConfig> source, TraverseStrategy.Traverser<T> traverser, Func<T, bool> predicate)
		{
			// The counter advances on misses too, so yielded positions are real list indexes.
			int level = 0;
			foreach (var tierPackConfig in source) {
				if (traverser(tierPackConfig, predicate, out int tier)) {
					yield return (level, tier);
				}
				level++;
			}
		}

		/// <summary>
		/// The constructor renumbers the loaded lists. Open and parse errors propagate to the
		/// caller, and GetConfig catches Lime.Exception.
		/// </summary>
		public static CityConfig ReadConfig(City city, bool onlyLocal)
		{
			var configName = ConfigFileName(city.Id);
			using (Stream stream = CfgManager.OpenConfigFileRead(configName, onlyLocal)) {
				var data = PersistenceLibrary.ForSettings.ReadObject<CityConfigData>(
					configName, stream);
				return new CityConfig(data);
			}
		}

		/// <summary>
		/// Serializes into memory first, then compares with the existing local file byte by byte
		/// and returns without writing if they match. Any mismatch, or any failure to open or read
		/// the file, throws into the empty catch and falls through to overwrite.
		/// </summary>
		private static void WriteConfig(string configName, CityConfigData data)
		{
			using (var memoryStream = new MemoryStream()) {
				PersistenceLibrary.ForSettings.WriteObject(configName, memoryStream, data);
				try {
					using (var configStream = CfgManager.OpenConfigFileRead(configName, true)) {
						memoryStream.Seek(0, SeekOrigin.Begin);
						while (true) {
							int b1 = memoryStream.ReadByte();
							// Carriage returns are skipped in both the new bytes and the file
							// bytes, so CRLF and LF line endings count as equal.
							if (b1 == (byte)'\r') {
								continue;
							}
							int b2;
							do {
								b2 = configStream.ReadByte();
							} while (b2 == (byte)'\r');
							// Equal only when both streams end together; if one ends first, -1 is
							// compared with a real byte and counts as a mismatch.
							if (b1 == -1 && b2 == -1) {
								break;
							} else if (b1 != b2) {
								throw new System.Exception();
							}
						}
						return;
					}
				} catch (System.Exception) { }
				using (Stream stream = CfgManager.OpenConfigFileWrite(configName)) {
					// Rewind, because serializing and comparing leave the position past the data.
					memoryStream.Seek(0, SeekOrigin.Begin);
					memoryStream.CopyTo(stream);
				}
			}
		}

		/// <summary>
		/// Two matchers share the Traverser signature, so one walk serves both identifier and
		/// tier-key searches; each returns the matched tier through its out parameter.
		/// </summary>
		private static class TraverseStrategy
		{
			public delegate bool Traverser<T>(TierPackConfig tierPackConfig, Func<T, bool> predicate, out int tier);

			public static bool ByTierPack(TierPackConfig tierPackConfig, Func<LevelIdentifier, bool> predicate, out int tier)
			{
				tier = 0;
				return !IsDummy(tierPackConfig) && predicate(tierPackConfig.Level);
			}

			public static bool ByTier(TierPackConfig tierPackConfig, Func<Guid, bool> predicate, out int tier)
			{
				var tierPack = LoadTierPack(tierPackConfig, false);
				for (int i = 0; i < tierPack.Count; ++i) {
					// Dummy entries never match here, even though their pack has already been
					// loaded.
					if (!IsDummy(tierPackConfig) && predicate(tierPack[i].StatisticsKey)) {
						tier = i;
						return true;
					}
				}
				tier = 0;
				return false;
			}

			private static bool IsDummy(TierPackConfig tierPackConfig)
			{
				return tierPackConfig.Level.Equals(LevelIdentifier.Dummy);
			}
		}
	}
}
