/*
 * Process-wide cache of tier packs. It holds at most three packs by strong reference in
 * least-recently-used order and demotes older ones to weak references, so they can still be reused
 * while something else keeps them alive. The history list holds the strong keys oldest first and
 * must stay in step with the strong dictionary. GetInfoTierPack checks strong entries, then weak
 * ones, then loads from disk.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Match3.Meta
{
    public class LevelsConfigCache
    {
        private static readonly Lazy<LevelsConfigCache> instanceHolder = new Lazy<LevelsConfigCache>(() => new LevelsConfigCache());

        public static LevelsConfigCache Instance
        {
            get => instanceHolder.Value;
        }

        private LevelsConfigCache()
        {
            levelInfoTierPacks = new Dictionary<LevelIdentifier, LevelInfoTierPack>();
            weakLevelInfoTierPacks = new Dictionary<LevelIdentifier, WeakReference<LevelInfoTierPack>>();
            history = new LinkedList<LevelIdentifier>();
        }

        public LevelInfoTierPack GetInfoTierPack(TierPackConfig config, bool onlyLocal)
        {
            // On a strong hit the key moves to the end of history. LevelIndex is taken from the
            // one-based Order, e.g. Order 5 gives 4.
            if (levelInfoTierPacks.ContainsKey(config.Level))
            {
                history.Remove(config.Level);
                history.AddLast(config.Level);

                var result = levelInfoTierPacks[config.Level];
                result.LevelIndex = config.Order - 1;

                return result;
            }

            if (weakLevelInfoTierPacks.TryGetValue(config.Level, out var infoTierPackReference))
            {
                if (infoTierPackReference.TryGetTarget(out var weakResult))
                {
                    // A live weak entry is promoted back to strong, after the oldest strong entry
                    // is demoted.
                    MoveOldestToWeak();
                    AddToActual(weakResult);

                    weakResult.LevelIndex = config.Order - 1;
                    return weakResult;
                }
                else
                {
                    // The target was collected, so every dead weak entry is pruned, then the pack
                    // is loaded from disk below.
                    CleanWeakDictionary();
                }
            }

            var tierPack = CityConfig.LoadTierPackFromDisk(config, onlyLocal);

            // Example: with three strong entries, loading a fourth demotes the oldest to a weak
            // reference first.
            if (history.Count >= MAX_COUNT_ELEMENTS_IN_CONTAINER)
            {
                MoveOldestToWeak();
            }
            AddToActual(tierPack);

            return tierPack;
        }

        /// <summary>
        /// Demotes the oldest entry when the strong set is at capacity. AddToActual
        /// throws if the identifier is already strongly cached.
        /// </summary>
        public void Add(LevelInfoTierPack levelInfoTierPack)
        {
            if (history.Count >= MAX_COUNT_ELEMENTS_IN_CONTAINER)
            {
                MoveOldestToWeak();
            }
            AddToActual(levelInfoTierPack);
        }

        public void Clear()
        {
            levelInfoTierPacks.Clear();
            weakLevelInfoTierPacks.Clear();
            history.Clear();
        }

        private void AddToActual(LevelInfoTierPack levelInfoTierPack)
        {
            // Removed from the weak set so an identifier never sits in both dictionaries.
            weakLevelInfoTierPacks.Remove(levelInfoTierPack.Identifier);
            history.AddLast(levelInfoTierPack.Identifier);
            // Dictionary.Add throws if the identifier is already strongly cached.
            levelInfoTierPacks.Add(levelInfoTierPack.Identifier, levelInfoTierPack);
        }

        private void MoveOldestToWeak()
        {
            // The first entry is the least recently used, because hits move their key to the end.
            // Throws if history is empty.
            var oldestKey = history.First.Value;
            var oldestValue = levelInfoTierPacks[oldestKey];

            levelInfoTierPacks.Remove(oldestKey);
            history.RemoveFirst();

            // Add throws if this key already has a weak entry.
            weakLevelInfoTierPacks.Add(oldestKey, new WeakReference<LevelInfoTierPack>(oldestValue));
        }

        private void CleanWeakDictionary()
        {
            // The snapshot of the keys allows removing entries while looping.
            var deadLevels = weakLevelInfoTierPacks.Keys.ToList();

            foreach (var level in deadLevels)
            {
                if (!weakLevelInfoTierPacks[level].TryGetTarget(out var _))
                    weakLevelInfoTierPacks.Remove(level);
            }
        }

        private readonly Dictionary<LevelIdentifier, LevelInfoTierPack> levelInfoTierPacks;
        private readonly Dictionary<LevelIdentifier, WeakReference<LevelInfoTierPack>> weakLevelInfoTierPacks;
        private readonly LinkedList<LevelIdentifier> history;
        /// <summary>
        /// Capacity of the strong set; the history count is checked against it.
        /// </summary>
        private readonly int MAX_COUNT_ELEMENTS_IN_CONTAINER = 3;
    }
}
