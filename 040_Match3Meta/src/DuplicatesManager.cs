/*
 * Finds level identifiers that occur more than once across the pool config and the city configs,
 * and exposes the result as a read-only dictionary from identifier to the set of cities holding
 * it. DetectDuplicates takes the (config, city) pairs from GetAllLevelsEntries, groups them by
 * level identifier and rebuilds the private dictionary. Every lookup member reads that dictionary,
 * so they all see nothing until DetectDuplicates has run. TryGetCitySequence turns a hit into a
 * comma-separated list of city ids.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Match3.Meta
{
    public class DuplicatesManager : IReadOnlyDictionary<LevelIdentifier, IEnumerable<City>>
    {
        public DuplicatesManager()
        {
            duplicates = new Dictionary<LevelIdentifier, IEnumerable<City>>();
        }

        public void DetectDuplicates()
        {
            // Count() counts entries, not distinct cities, so a level listed twice in one city
            // still counts as a duplicate. The dummy identifier is left out however often it
            // appears.
            var duplicatesQuery = GetAllLevelsEntries(includePool: true, includeKB: true)
                .GroupBy(entry => entry.Item1.Level)
                .Where(group => !group.Key.Equals(LevelIdentifier.Dummy) && group.Count() > 1);

            // Cleared before rebuilding, so keys from an earlier run that are no longer duplicated
            // disappear.
            duplicates.Clear();

            foreach (var group in duplicatesQuery)
            {
                // The SortedSet merges repeats of the same city. Example: a level twice in city A
                // and once in B gives a group of 3 and the set {A, B}; twice in A alone gives {A}.
                var sortedCities = new SortedSet<City>(group.Select(t => t.Item2), City.Comparer);
                duplicates.Add(group.Key, sortedCities);
            }
        }

        public bool TryGetCitySequence(LevelIdentifier identifier, out string citySequence)
        {
            if (TryGetValue(identifier, out var cities))
            {
                citySequence = FormatCityCollection(cities);

                return true;
            }

            citySequence = null;

            return false;
        }

        /// <summary>
        /// Lazy iterator. Pool levels come first when requested, then for each city its levels and
        /// then its key buildings. Cities whose config is null add nothing.
        /// </summary>
        static IEnumerable<Tuple<TierPackConfig, City>> GetAllLevelsEntries(bool includePool, bool includeKB)
        {
            if (includePool)
            {
                var poolConfig = CityManager.GetConfig(City.Pool);
                foreach (var level in poolConfig.Levels)
                {
                    yield return new Tuple<TierPackConfig, City>(level, City.Pool);
                }
            }

            foreach (var city in CityManager.EnumerateCities())
            {
                var config = CityManager.GetConfig(city);
                if (config != null)
                {
                    foreach (var level in config.Levels)
                    {
                        yield return new Tuple<TierPackConfig, City>(level, city);
                    }

                    if (includeKB)
                    {
                        foreach (var kb in config.KeyBuildings)
                        {
                            yield return new Tuple<TierPackConfig, City>(kb, city);
                        }
                    }
                }
            }
        }

        private static string FormatCityCollection(IEnumerable<City> cities)
        {
            // The order follows the SortedSet's comparer, e.g. ids "a" and "b" give "a, b".
            return string.Join(", ", cities.Select(city => city.Id));
        }

        public IEnumerable<LevelIdentifier> Keys => duplicates.Keys;

        public IEnumerable<IEnumerable<City>> Values => duplicates.Values;

        public int Count => duplicates.Count;

        public IEnumerable<City> this[LevelIdentifier key] => duplicates[key];

        public bool ContainsKey(LevelIdentifier key) => duplicates.ContainsKey(key);

        public bool TryGetValue(LevelIdentifier key, out IEnumerable<City> value) => duplicates.TryGetValue(key, out value);

        public IEnumerator<KeyValuePair<LevelIdentifier, IEnumerable<City>>> GetEnumerator() => duplicates.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private Dictionary<LevelIdentifier, IEnumerable<City>> duplicates;
    }
}
