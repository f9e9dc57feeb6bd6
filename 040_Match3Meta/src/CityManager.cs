/*
 * Keeps a static, lazily filled cache of city configs and a sorted city list, backed by per-city
 * JSON files plus CityList.json. GetConfig reads a regular city's config on first request and
 * caches it only if the read succeeds. LoadAllConfigs pulls in the built-in Main and Pool cities
 * and every id in the list. Creating, deleting and moving a city require local mode, update the
 * cache, reset the sorted list and rewrite CityList.json. Changing OnlyLocal clears the cache so
 * later reads come from the newly selected source.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cyvinix.Core1.Common.Yuzu;
using Lime;
using Match3.Game;
using Yuzu;

namespace Match3.Meta
{
	public static class CityManager
	{
		public const string CityListConfigName = "CityList.json";

		private class CityListData
		{
			[YuzuMember]
			public List<string> CityIds { get; } = new List<string>();
		}

		/// <summary>
		/// allConfigsLoaded means LoadAllConfigs has run; a null sortedCities means AllCities must
		/// rebuild the list.
		/// </summary>
		private static bool allConfigsLoaded = false;
		private static List<City> sortedCities = null;
		private static readonly Dictionary<City, CityConfig> configs = new Dictionary<City, CityConfig>();
		/// <summary>
		/// Main and Pool sort first, in this order, and cannot be deleted or moved.
		/// </summary>
		private static readonly List<City> builtInCities = new List<City> { City.Main, City.Pool };
		private static bool onlyLocal;

		/// <summary>
		/// Holds only cities whose config loaded, because GetConfig caches successful reads only.
		/// </summary>
		public static List<City> AllCities
		{
			get {
				if (sortedCities == null) {
					LoadAllConfigs();
					sortedCities = configs.Keys.ToList();
					sortedCities.Sort(CitySortFunc);
				}
				return sortedCities;
			}
		}

		public static IEnumerable<City> EnumerateCities()
		{
			foreach (var city in AllCities) {
				if (city != City.Pool) {
					yield return city;
				}
			}
		}

		public static bool OnlyLocal
		{
			get => onlyLocal;
			set {
				// Setting the current value again keeps the cache; a real change clears it.
				if (onlyLocal != value) {
					Invalidate();
					onlyLocal = value;
				}
			}
		}

		public static void Invalidate()
		{
			configs.Clear();
			allConfigsLoaded = false;
			sortedCities = null;
		}

		public static CityConfig CreateNewCity(City city, int configVersion, int numberOfLevels, int numberOfKb)
		{
			EnsureLocalMode();
			LoadAllConfigs();
			foreach (var key in configs.Keys.ToList())
			{
				if (City.EqualityComparer.Equals(key, city))
				{
					// A duplicate id throws before anything is written.
					throw new System.Exception($"City \"{city.Id}\" already exists");
				}
			}
			// The new config is padded with Dummy levels and key buildings up to the requested
			// counts.
			var config = new CityConfig(new CityConfig.CityConfigData { Version = configVersion});
			config.SetLevelsLength(numberOfLevels);
			config.SetKeyBuildingsLength(numberOfKb);
			// The file is saved before the city enters the cache; SaveCityList then rebuilds the
			// list through AllCities, which includes the new city.
			config.Save(city);
			configs.Add(city, config);
			sortedCities = null;
			SaveCityList();
			return config;
		}

		public static void DeleteCity(City city)
		{
			EnsureLocalMode();
			if (builtInCities.Any(c => City.EqualityComparer.Equals(c, city)))
			{
				throw new System.Exception($"Can't delete built-in city \"{city.Id}\"");
			}
			LoadAllConfigs();
			// The file is deleted from LocalConfigsDir. First throws if the city has no loaded
			// config.
			var entry = configs.First(kv => City.EqualityComparer.Equals(kv.Key, city));
			var path = Path.Combine(CfgManager.LocalConfigsDir, CityConfig.ConfigFileName(city.Id));
			File.Delete(path);
			configs.Remove(entry.Key);
			sortedCities = null;
			SaveCityList();
		}

		public static CityConfig GetConfig(City city)
		{
			if (city == null) {
				return null;
			} else if (city is ExternalCity) {
				throw new InvalidOperationException("External city does not have a config");
			} else if (city is VirtualCity virtualCity) {
				return virtualCity.GetConfig();
			}
			// Keys are matched by City.EqualityComparer in a linear scan, not by the dictionary's
			// own lookup.
			foreach (var key in configs.Keys) {
				if (City.EqualityComparer.Equals(city, key)) {
					return configs[key];
				}
			}
			try {
				var config = CityConfig.ReadConfig(city, onlyLocal);
				configs[city] = config;
				sortedCities = null;
				return config;
			} catch (Lime.Exception) {
				return null;
			}
		}

		public static void SaveConfig(City city)
		{
			EnsureLocalMode();
			// Cities without a config are skipped silently.
			GetConfig(city)?.Save(city);
		}

		public static void MoveConfig(City oldCity, City newCity)
		{
			EnsureLocalMode();
			if (builtInCities.Any(c => City.EqualityComparer.Equals(c, oldCity)))
			{
				throw new System.Exception($"Can't move built-in city \"{oldCity.Id}\"");
			}
			LoadAllConfigs();
			if (configs.Keys.Any(key => City.EqualityComparer.Equals(key, newCity)))
			{
				throw new System.Exception($"City \"{newCity.Id}\" already exists");
			}
			var entry = configs.First(kv => City.EqualityComparer.Equals(kv.Key, oldCity));
			var oldPath = Path.Combine(CfgManager.LocalConfigsDir, CityConfig.ConfigFileName(oldCity.Id));
			var newPath = Path.Combine(CfgManager.LocalConfigsDir, CityConfig.ConfigFileName(newCity.Id));
			// Renames the file on disk, then re-keys the same CityConfig object under newCity.
			File.Move(oldPath, newPath);
			configs.Remove(entry.Key);
			configs.Add(newCity, entry.Value);
			sortedCities = null;
			SaveCityList();
		}

		/// <summary>
		/// Built-ins come first, ordered by their position in builtInCities; the rest sort by Id
		/// with string CompareTo, e.g. Main, Pool, "alpha", "beta".
		/// </summary>
		private static int CitySortFunc(City x, City y)
		{
			int indexX = builtInCities.IndexOf(x);
			int indexY = builtInCities.IndexOf(y);
			if (indexX >= 0 && indexY >= 0) {
				return indexX.CompareTo(indexY);
			}
			if (indexX >= 0) {
				return -1;
			}
			if (indexY >= 0) {
				return 1;
			}
			return x.Id.CompareTo(y.Id);
		}

		private static void EnsureLocalMode()
		{
			if (!onlyLocal) {
				throw new InvalidOperationException($"{nameof(CityManager)} must be in Local mode " +
					"to edit City list");
			}
		}

		private static void LoadAllConfigs()
		{
			if (allConfigsLoaded) {
				return;
			}
			foreach (var city in builtInCities) {
				GetConfig(city);
			}
			// A missing or unreadable city list leaves only the built-in cities.
			var cityListData = LoadCityList();
			if (cityListData != null) {
				foreach (var cityId in cityListData.CityIds) {
					var city = new City(cityId);
					if (!configs.Keys.Any(key => City.EqualityComparer.Equals(key, city))) {
						GetConfig(city);
					}
				}
			}
			allConfigsLoaded = true;
		}

		private static CityListData LoadCityList()
		{
			// Any exception while opening or parsing counts as having no list.
			try {
				using (var stream = CfgManager.OpenConfigFileRead(CityListConfigName, onlyLocal)) {
					return PersistenceLibrary.ForSettings.ReadObject<CityListData>(CityListConfigName, stream);
				}
			} catch (System.Exception) {
				return null;
			}
		}

		private static void SaveCityList()
		{
			var cityListData = new CityListData();
			// Built from AllCities, so the list includes the built-ins and only cities whose
			// config is in the cache.
			foreach (var city in AllCities) {
				cityListData.CityIds.Add(city.Id);
			}
			using (var stream = CfgManager.OpenConfigFileWrite(CityListConfigName)) {
				PersistenceLibrary.ForSettings.WriteObject(CityListConfigName, stream, cityListData);
			}
		}
	}
}
