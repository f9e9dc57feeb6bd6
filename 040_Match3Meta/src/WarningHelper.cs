/*
 * Builds editor warnings for a city's levels by loading each level's tier pack from disk and
 * running board, tier and neighbour-level checks on it. GetDescriptionsForCity turns a city config
 * into a list of level identifiers and orders, and GetWarnings walks that list in sequence,
 * keeping the previously loaded pack so that each level can be compared with the one before it.
 * Per-pack checks run through GetWarningsForLevel, which calls the individual Check and Compare
 * helpers. Results are keyed by LevelIndex * 3 + tier index; for example, level index 4, tier
 * index 1 gives key 13, so keys stay distinct only while a pack has at most three tiers. A
 * BackgroundWorker can stop the walk between levels.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Lime;
using Match3.Game;
using Match3.Game.Common.Extra;

namespace Match3.Meta
{
	public static class WarningHelper
	{
		/// <summary>
		/// Pairs a level identifier with its position in the city. GetWarnings treats Order as a
		/// 1-based number: it loads the pack at Order - 1 and prints Order as the level number in
		/// neighbour messages.
		/// </summary>
		public struct LevelDescription
		{
			public LevelIdentifier Identifier;

			public int Order;
		}

		/// <summary>
		/// Used only by SequenceEqual in CompareByResourceGoals, which calls Equals and not
		/// GetHashCode, so goals match by Type alone and their Target is ignored.
		/// </summary>
		private class GoalsEqualityComparer : IEqualityComparer<BoardGoal>
		{
			public bool Equals(BoardGoal previousGoal, BoardGoal currentGoal)
			{
				// A null on either side gives false, so even two null goals do not count as equal.
				if (!(previousGoal == null) && !(currentGoal == null))
				{
					return previousGoal.Type == currentGoal.Type;
				}
				return false;
			}

			public int GetHashCode(BoardGoal obj)
			{
				int hashCode = obj.Type.GetHashCode();
				return (hashCode * 397) ^ obj.Target;
			}
		}

		/// <summary>
		/// Returns null for an ExternalCity, and GetWarnings then returns an empty dictionary for
		/// that null input.
		/// </summary>
		public static LevelDescription[] GetDescriptionsForCity(City city)
		{
			if (city is ExternalCity)
			{
				return null;
			}
			return GetDescriptionsForCity(CityManager.GetConfig(city));
		}

		public static LevelDescription[] GetDescriptionsForCity(CityConfig cityConfig)
		{
			// Returns null rather than an empty array when the config has no levels, which callers
			// get back as an empty warning set.
			if (cityConfig.Levels == null || cityConfig.Levels.Count == 0)
			{
				return null;
			}
			LevelDescription[] array = new LevelDescription[cityConfig.Levels.Count];
			for (int i = 0; i < array.Length; i++)
			{
				array[i] = new LevelDescription
				{
					Identifier = cityConfig.Levels[i].Level,
					Order = cityConfig.Levels[i].Order
				};
			}
			return array;
		}

		/// <summary>
		/// Each suppress flag turns off one group of checks: neighbour-level comparison,
		/// tier-to-tier comparison, or per-board checks. The level-file GUID check always runs.
		/// Cancellation is checked before the loop and after each finished level, so the level in
		/// progress is always merged before the method stops.
		/// </summary>
		public static Dictionary<int, List<LevelWarningDescription>> GetWarnings(LevelDescription[] levels, bool suppressWarningsOfLevels = false, bool suppressWarningsOfTiers = false, bool suppressWarningsOfBoard = false, BackgroundWorker canceller = null)
		{
			Dictionary<int, List<LevelWarningDescription>> warningsByKey = new Dictionary<int, List<LevelWarningDescription>>();
			LevelInfoTierPack previousTierPack = null;
			if (levels == null || (canceller != null && canceller.CancellationPending))
			{
				return warningsByKey;
			}
			for (int i = 0; i < levels.Length; i++)
			{
				LevelDescription levelDescription = levels[i];
				LevelInfoTierPack tierPack;
				try
				{
					// Order - 1 turns the 1-based order into the index passed to the loader. Any
					// exception skips the level instead of aborting the whole city.
					tierPack = CityConfig.LoadTierPackFromDisk(levelDescription.Identifier, levelDescription.Order - 1, isKB: false);
				}
				catch (System.Exception)
				{
					previousTierPack = null;
					continue;
				}
				if (tierPack.Identifier.Equals(LevelIdentifier.Dummy))
				{
					previousTierPack = null;
					continue;
				}
				List<LevelWarningDescription> warningsForCurrentLevel = new List<LevelWarningDescription>();
				List<LevelWarningDescription> warningsForPreviousLevel = new List<LevelWarningDescription>();
				// The neighbour comparison runs only when the previous entry loaded. A failed load
				// or a Dummy pack resets previousTierPack to null, so the level after a gap is
				// never compared with the one before the gap. Only the first tiers of the two
				// levels are compared.
				if (previousTierPack != null && !suppressWarningsOfLevels && CompareByLevelsForCity(previousTierPack[0], tierPack[0], levelDescription.Order, 1, warningsForPreviousLevel, warningsForCurrentLevel))
				{
					if (warningsForPreviousLevel.Count > 0)
					{
						// Neighbour warnings are tied to the level as a whole, so they are copied
						// onto every tier key of the pack. Each tier gets its own new list so that
						// later AddRange calls on one key do not change another.
						for (int tierIndex = 0; tierIndex < previousTierPack.Count; tierIndex++)
						{
							if (!warningsByKey.ContainsKey(previousTierPack.LevelIndex * 3 + tierIndex))
							{
								warningsByKey.Add(previousTierPack.LevelIndex * 3 + tierIndex, new List<LevelWarningDescription>(warningsForPreviousLevel));
							}
							else
							{
								warningsByKey[previousTierPack.LevelIndex * 3 + tierIndex].AddRange(new List<LevelWarningDescription>(warningsForPreviousLevel));
							}
						}
					}
					if (warningsForCurrentLevel.Count > 0)
					{
						for (int tierIndex = 0; tierIndex < tierPack.Count; tierIndex++)
						{
							if (!warningsByKey.ContainsKey(tierPack.LevelIndex * 3 + tierIndex))
							{
								warningsByKey.Add(tierPack.LevelIndex * 3 + tierIndex, new List<LevelWarningDescription>(warningsForCurrentLevel));
							}
							else
							{
								warningsByKey[tierPack.LevelIndex * 3 + tierIndex].AddRange(new List<LevelWarningDescription>(warningsForCurrentLevel));
							}
						}
					}
				}
				// When a key is new, the list from GetWarningsForLevel is stored directly and
				// later appends go into that same list. When the key already exists from the
				// neighbour step, the per-level warnings are appended after those neighbour
				// warnings.
				Dictionary<int, List<LevelWarningDescription>> warningsForLevel = GetWarningsForLevel(tierPack, suppressWarningsOfTiers, suppressWarningsOfBoard);
				foreach (KeyValuePair<int, List<LevelWarningDescription>> item in warningsForLevel)
				{
					if (!warningsByKey.ContainsKey(item.Key))
					{
						warningsByKey.Add(item.Key, item.Value);
						continue;
					}
					warningsByKey[item.Key].AddRange(item.Value);
				}
				// Set only after a successful load, so the next level is compared with this one.
				previousTierPack = tierPack;
				if (canceller != null && canceller.CancellationPending)
				{
					break;
				}
			}
			return warningsByKey;
		}

		/// <summary>
		/// Returns only keys whose tier produced at least one warning. Tiers with nothing to report
		/// get no entry.
		/// </summary>
		private static Dictionary<int, List<LevelWarningDescription>> GetWarningsForLevel(LevelInfoTierPack levelInfoTierPack, bool suppressWarningsOfTiers = false, bool suppressWarningsOfBoard = false)
		{
			Dictionary<int, List<LevelWarningDescription>> warningsByKey = new Dictionary<int, List<LevelWarningDescription>>();
			List<LevelWarningDescription> tierWarnings = new List<LevelWarningDescription>();
			// Warnings from the file check are added before the loop, so they end up under the key
			// of tier index 0.
			CheckLevelFile(levelInfoTierPack, tierWarnings);
			for (int i = 0; i < levelInfoTierPack.Count; i++)
			{
				LevelInfo levelInfo = levelInfoTierPack[i];
				int levelNumber = levelInfoTierPack.LevelIndex + 1;
				int tierNumber = i + 1;
				// Every board check builds its own LogicBoard from the same levelInfo, so one
				// tier's board is built once per check.
				if (!suppressWarningsOfBoard)
				{
					List<ItemKind> allowedItems = levelInfo.GetAllowedItems();
					CheckTeleportBlocking(levelInfo, levelNumber, tierNumber, tierWarnings);
					CheckCornerstones(levelInfo, levelNumber, tierNumber, tierWarnings);
					CheckSpawners(levelInfo, levelNumber, tierNumber, tierWarnings);
					CheckPlagueBlockingGoals(levelInfo, levelNumber, tierNumber, tierWarnings, allowedItems);
					CheckRandomMarbleGroups(levelInfo, levelNumber, tierNumber, tierWarnings, allowedItems);
					CheckButter(levelInfo, levelNumber, tierNumber, tierWarnings);
					CheckSyncLinkedBrickLinks(levelInfo, levelNumber, tierNumber, tierWarnings);
				}
				if (!suppressWarningsOfTiers)
				{
					// Every tier is compared with every other tier, so one mismatch between tiers
					// 1 and 2 is reported on both, once from each side. The != test only skips
					// comparing a tier with itself.
					for (int j = 0; j < levelInfoTierPack.Count; j++)
					{
						LevelInfo otherTierInfo = levelInfoTierPack[j];
						if (levelInfo != otherTierInfo)
						{
							CompareByTiersForLevel(levelInfo, otherTierInfo, levelNumber, tierNumber, j + 1, tierWarnings);
						}
					}
				}
				// The list is replaced only after it has been stored. An empty list is reused for
				// the next tier, which is safe because nothing was added to it.
				if (tierWarnings.Count > 0)
				{
					warningsByKey.Add(levelInfoTierPack.LevelIndex * 3 + i, tierWarnings);
					tierWarnings = new List<LevelWarningDescription>();
				}
			}
			return warningsByKey;
		}

		/// <summary>
		/// Returns true when at least one of the three aspects matches. Each match adds a mirrored
		/// pair of warnings: the previous level is labelled numberLevel - 1 and points at
		/// numberLevel, and the current level is the reverse. KB levels are never compared.
		/// </summary>
		private static bool CompareByLevelsForCity(LevelInfo previousLevelInfo, LevelInfo currentLevelInfo, int numberLevel, int numberTier, List<LevelWarningDescription> warningsForPreviousLevel, List<LevelWarningDescription> warningsForCurrentLevel)
		{
			if (previousLevelInfo.IsKbLevel || currentLevelInfo.IsKbLevel)
			{
				return false;
			}
			bool result = false;
			if (CompareByMarbles(previousLevelInfo, currentLevelInfo))
			{
				warningsForPreviousLevel.Add(new LevelWarningDescription
				{
					NumberLevel = numberLevel - 1,
					WarningMessage = $"Marbles are identical to level {numberLevel}"
				});
				warningsForCurrentLevel.Add(new LevelWarningDescription
				{
					NumberLevel = numberLevel,
					WarningMessage = $"Marbles are identical to level {numberLevel - 1}"
				});
				result = true;
			}
			if (CompareByResourceGoals(previousLevelInfo, currentLevelInfo))
			{
				warningsForPreviousLevel.Add(new LevelWarningDescription
				{
					NumberLevel = numberLevel - 1,
					WarningMessage = $"ResourceGoals are identical to level {numberLevel}"
				});
				warningsForCurrentLevel.Add(new LevelWarningDescription
				{
					NumberLevel = numberLevel,
					WarningMessage = $"ResourceGoals are identical to level {numberLevel - 1}"
				});
				result = true;
			}
			if (CompareByLevelType(previousLevelInfo, currentLevelInfo))
			{
				warningsForPreviousLevel.Add(new LevelWarningDescription
				{
					NumberLevel = numberLevel - 1,
					WarningMessage = $"LevelTypes are identical to level {numberLevel}"
				});
				warningsForCurrentLevel.Add(new LevelWarningDescription
				{
					NumberLevel = numberLevel,
					WarningMessage = $"LevelTypes are identical to level {numberLevel - 1}"
				});
				result = true;
			}
			return result;
		}

		/// <summary>
		/// The logic is the reverse of the neighbour check: tiers of one level are expected to
		/// share marbles and level type, so a warning is added only when they differ.
		/// </summary>
		private static void CompareByTiersForLevel(LevelInfo currentLevelInfo, LevelInfo levelInfo, int numberLevel, int numberCurrentTier, int numberTier, List<LevelWarningDescription> warnings)
		{
			if (currentLevelInfo.IsKbLevel || levelInfo.IsKbLevel)
			{
				return;
			}
			if (!CompareByMarbles(currentLevelInfo, levelInfo))
			{
				warnings.Add(new LevelWarningDescription
				{
					NumberLevel = numberLevel,
					NumberTier = numberCurrentTier,
					WarningMessage = $"Marbles are not identical to tier {numberTier}"
				});
			}
			if (!CompareByLevelType(currentLevelInfo, levelInfo))
			{
				warnings.Add(new LevelWarningDescription
				{
					NumberLevel = numberLevel,
					NumberTier = numberCurrentTier,
					WarningMessage = $"LevelTypes are not identical to tier {numberTier}"
				});
			}
		}

		private static bool CompareByMarbles(LevelInfo previousLevelInfo, LevelInfo currentLevelInfo)
		{
			// SequenceEqual depends on order, so the same allowed items listed in a different
			// order count as different marbles.
			return previousLevelInfo.GetAllowedItems().SequenceEqual(currentLevelInfo.GetAllowedItems());
		}

		private static bool CompareByLevelType(LevelInfo previousLevelInfo, LevelInfo currentLevelInfo)
		{
			return previousLevelInfo.GetLevelType().Equals(currentLevelInfo.GetLevelType());
		}

		private static bool CompareByResourceGoals(LevelInfo previousLevelInfo, LevelInfo currentLevelInfo)
		{
			int maximumGoalCount = Match3GlobalEnvironment.Instance.Config.MaximumGoalCount;
			// Both goal lists are cut to the configured maximum goal count. They must have the
			// same length and the same goal types in the same order; targets are not compared.
			return BoardGoal.GetGoals(previousLevelInfo, maximumGoalCount).SequenceEqual(BoardGoal.GetGoals(currentLevelInfo, maximumGoalCount), new GoalsEqualityComparer());
		}

		private static void CheckLevelFile(LevelInfoTierPack tierPack, List<LevelWarningDescription> warnings)
		{
			// Critical warning when the pack's identifier key differs from the first tier's
			// StatisticsKey.
			if (!tierPack.Identifier.Key.Equals(tierPack[0].StatisticsKey))
			{
				warnings.Add(new LevelWarningDescription
				{
					NumberLevel = tierPack.LevelIndex + 1,
					WarningMessage = "The file GUID does not match the first tier GUID",
					IsCritical = true
				});
			}
		}

		private static void CheckPlagueBlockingGoals(LevelInfo levelInfo, int levelNumber, int tierNumber, List<LevelWarningDescription> warnings, List<ItemKind> levelMarbles)
		{
			LogicBoard board = Match3GlobalEnvironment.Instance.BoardProvider.GetBoard<LogicBoard>(levelInfo, 1);
			List<BoardGoal> goals = BoardGoal.GetGoals(levelInfo, Match3GlobalEnvironment.Instance.Config.MaximumGoalCount);
			bool hasPlague = board.EnumerateCells().Any((Cell c) => c.IsPlague);
			bool hasNonRenewableGoal = false;
			foreach (BoardGoal item in goals)
			{
				// A generic-marble or resource goal whose item kind is not among the allowed
				// marbles cannot be refilled by spawning. Once one such goal is found, the search
				// stops.
				if ((item.IsGenericMarbleGoal || item.IsResourceGoal) && !levelMarbles.Contains(BoardGoal.GetGoalItemKind(item.Type)))
				{
					hasNonRenewableGoal = true;
					break;
				}
			}
			// Both conditions are needed: non-renewable goals with no plague cell, or plague with
			// only renewable goals, produce no warning.
			if (hasNonRenewableGoal && hasPlague)
			{
				warnings.Add(new LevelWarningDescription
				{
					NumberLevel = levelNumber,
					NumberTier = tierNumber,
					WarningMessage = $"Level {levelNumber} tier {tierNumber} has non-renewable goals that can be eaten by plague"
				});
			}
		}

		private static void CheckTeleportBlocking(LevelInfo levelInfo, int levelNumber, int tierNumber, List<LevelWarningDescription> warnings)
		{
			LogicBoard board = Match3GlobalEnvironment.Instance.BoardProvider.GetBoard<LogicBoard>(levelInfo, 1);
			foreach (Cell item in board.EnumerateCells())
			{
				// One warning is added per teleport source whose target cell is blocked by
				// DeepDesert, so several teleports into the same blocked cell give several
				// warnings.
				if (!(item.teleportTarget == LogicBoard.InvalidCell) && board.GetCell(item.teleportTarget).blocked == CellBlocker.DeepDesert)
				{
					warnings.Add(new LevelWarningDescription
					{
						NumberLevel = levelNumber,
						NumberTier = tierNumber,
						WarningMessage = $"Teleport to ({item.teleportTarget}) is blocked by DeepDesert"
					});
				}
			}
		}

		private static void CheckCornerstones(LevelInfo levelInfo, int levelNumber, int tierNumber, List<LevelWarningDescription> warnings)
		{
			LogicBoard board = Match3GlobalEnvironment.Instance.BoardProvider.GetBoard<LogicBoard>(levelInfo, 1);
			// The source search runs only when there is a Drop goal and SpawnMoreStones is above
			// zero. The ease-of-drop scan below runs on every board regardless.
			if (BoardGoal.GetGoals(levelInfo, Match3GlobalEnvironment.Instance.Config.MaximumGoalCount).Any((BoardGoal goal) => goal.Type == GoalType.Drop) && board.SpawnMoreStones > 0)
			{
				bool hasInfiniteSource = false;
				bool hasFiniteSource = false;
				foreach (Cell item in board.EnumerateCells())
				{
					if (!CellExtraFactory.TryGet<SpawnerExtra>(item.Extras, out SpawnerExtra extra))
					{
						continue;
					}
					foreach (SpawnerData entry in extra.Entries)
					{
						// Only cornerstone entries count. An advanced one-shot entry only counts
						// as a finite source; any other entry is an infinite source and ends the
						// search.
						if (entry.SpawnKind.TryGetItem(out var itemKind) && itemKind == ItemKind.ItemCornerstoneKind)
						{
							if (entry.IsAdvanced && entry.IsOnce)
							{
								hasFiniteSource = true;
							}
							else if (!entry.IsAdvanced || !entry.IsOnce)
							{
								hasInfiniteSource = true;
								break;
							}
						}
					}
					if (hasInfiniteSource)
					{
						break;
					}
				}
				// With no source at all, the warning is critical. With only finite sources, the
				// level can still start, so the warning is non-critical.
				if (!hasInfiniteSource)
				{
					warnings.Add(new LevelWarningDescription
					{
						NumberLevel = levelNumber,
						NumberTier = tierNumber,
						WarningMessage = (hasFiniteSource ? "Has no cornerstone infinite source" : "Has no cornerstone source"),
						IsCritical = !hasFiniteSource
					});
				}
			}
			// The scan runs row by row. The message prints the column j before the row i, and only
			// an explicit false from IsCornerstoneEasyToDrop is reported.
			for (int i = 0; i < board.Height; i++)
			{
				for (int j = 0; j < board.Width; j++)
				{
					if (board.IsCornerstoneEasyToDrop(j, i) == false)
					{
						warnings.Add(new LevelWarningDescription
						{
							NumberLevel = levelNumber,
							NumberTier = tierNumber,
							WarningMessage = $"It's difficult to drop the cornerstone at ({j}x{i})"
						});
					}
				}
			}
		}

		private static void CheckSpawners(LevelInfo levelInfo, int levelNumber, int tierNumber, List<LevelWarningDescription> warnings)
		{
			LogicBoard board = Match3GlobalEnvironment.Instance.BoardProvider.GetBoard<LogicBoard>(levelInfo, 1);
			foreach (Cell cell in board.EnumerateCells())
			{
				// Every message from this cell ends with its coordinate, formatted as X x Y.
				string message = $"({cell.X}x{cell.Y})";
				// A spawner cell covered by an infinity damager or infinity slices extra is
				// reported even if it has no SpawnerExtra, because this test comes before the
				// SpawnerExtra lookup.
				if (board.IsSpawner(cell.X, cell.Y) && (CellExtraFactory.Contains<InfinityMarbleDamagerExtra>(cell.Extras) || CellExtraFactory.Contains<InfinitySlicesExtra>(cell.Extras)))
				{
					AddWarning("Spawner is blocked at " + message);
				}
				if (!CellExtraFactory.TryGet<SpawnerExtra>(cell.Extras, out var extra))
				{
					continue;
				}
				List<SpawnerData> entries = extra.Entries;
				if (entries.Any((SpawnerData item) => item.Weight == 0))
				{
					AddWarning("Spawner contains entry(-ies) with zero-weight at " + message);
				}
				// Spawning cornerstones is flagged only when the board starts with none.
				if (board.NumCornerstones(false) == 0 && entries.Exists(delegate(SpawnerData entry)
				{
					ItemKind itemKind;
					return entry.SpawnKind.TryGetItem(out itemKind) && itemKind == ItemKind.ItemCornerstoneKind;
				}))
				{
					AddWarning("Spawner contains Cornerstone at " + message);
				}
				if (entries.Any((SpawnerData item) => !item.IsValidRange))
				{
					AddWarning("Spawner entry(-ies) contains invalid range " + message, isCritical: false);
				}
				// Entries are grouped by spawn kind id. Exactly one group means every entry spawns
				// the same kind, even if there are several entries. An empty entry list gives zero
				// groups and no warning.
				IGrouping<string, SpawnerData>[] groupsByKind = entries.GroupBy((SpawnerData item) => item.SpawnKind.Id).ToArray();
				if (groupsByKind.Length == 1)
				{
					AddWarning("Spawner contains only one unique entry at " + message, isCritical: false);
				}
				if (!groupsByKind.All(UniqueGroupsOnly))
				{
					AddWarning("Spawner contains duplicate entries at " + message, isCritical: false);
				}
			}
			// Local helper that captures the level and tier numbers. Warnings are critical unless
			// the caller passes false.
			void AddWarning(string message, bool isCritical = true)
			{
				warnings.Add(new LevelWarningDescription
				{
					NumberLevel = levelNumber,
					NumberTier = tierNumber,
					WarningMessage = message,
					IsCritical = isCritical
				});
			}
			// Within one spawn kind, every entry must have a different Group value. For example,
			// two entries of the same kind both in group 2 give a count of 2 against 1 distinct
			// group, which fails the check.
			static bool UniqueGroupsOnly(IEnumerable<SpawnerData> data)
			{
				SpawnerData[] groupEntries = data.ToArray();
				return groupEntries.Length == (from item in groupEntries
					select item.Group).Distinct().Count();
			}
		}

		private static void CheckRandomMarbleGroups(LevelInfo levelInfo, int levelNumber, int tierNumber, List<LevelWarningDescription> warnings, List<ItemKind> levelMarbles)
		{
			LogicBoard board = Match3GlobalEnvironment.Instance.BoardProvider.GetBoard<LogicBoard>(levelInfo, 1);
			// Each key is a marble kind to be replaced, and its list holds the allowed
			// replacements. An empty list means every replacement would complete a match.
			Dictionary<ItemKind, List<ItemKind>> randomMarbleGroups = board.GetRandomMarbleGroups(levelMarbles);
			HashSet<ItemKind> replacementMarbles = new HashSet<ItemKind>();
			bool hasEmptyGroup = false;
			foreach (KeyValuePair<ItemKind, List<ItemKind>> item in randomMarbleGroups)
			{
				if (item.Value.Count == 0)
				{
					warnings.Add(new LevelWarningDescription
					{
						NumberLevel = levelNumber,
						NumberTier = tierNumber,
						WarningMessage = $"Any replacement for {item.Key} will result in a match",
						IsCritical = true
					});
					hasEmptyGroup = true;
				}
				foreach (ItemKind marble in item.Value)
				{
					replacementMarbles.Add(marble);
				}
			}
			// Pigeonhole check: if three groups can only draw from the combined set {A, B}, then 3
			// > 2 and the warning is added. It is skipped when an empty group was already
			// reported.
			if (!hasEmptyGroup && randomMarbleGroups.Count > replacementMarbles.Count)
			{
				warnings.Add(new LevelWarningDescription
				{
					NumberLevel = levelNumber,
					NumberTier = tierNumber,
					WarningMessage = "Not enough allowed marbles to replace all random items",
					IsCritical = true
				});
			}
		}

		private static void CheckButter(LevelInfo levelInfo, int levelNumber, int tierNumber, List<LevelWarningDescription> warnings)
		{
			LogicBoard board = Match3GlobalEnvironment.Instance.BoardProvider.GetBoard<LogicBoard>(levelInfo, 1);
			// Boards without any butter skip the check entirely.
			if (!board.HaveButter())
			{
				return;
			}
			foreach (Cell item in board.EnumerateCells())
			{
				// Reports cells that lack butter but hold an infinity damager or infinity slices
				// blocker. Cells that have butter are never reported.
				if (!item.hasButter)
				{
					string message = $"({item.X}x{item.Y})";
					if (CellExtraFactory.Contains<InfinityMarbleDamagerExtra>(item.Extras) || CellExtraFactory.Contains<InfinitySlicesExtra>(item.Extras))
					{
						warnings.Add(new LevelWarningDescription
						{
							NumberLevel = levelNumber,
							NumberTier = tierNumber,
							WarningMessage = "No butter under unbreakable blocker at " + message,
							IsCritical = true
						});
					}
				}
			}
		}

		private static void CheckSyncLinkedBrickLinks(LevelInfo levelInfo, int levelNumber, int tierNumber, List<LevelWarningDescription> warnings)
		{
			LogicBoard board = Match3GlobalEnvironment.Instance.BoardProvider.GetBoard<LogicBoard>(levelInfo, 1);
			foreach (Cell item in board.EnumerateCells())
			{
				if (!CellExtraFactory.TryGet<SyncLinkedBrickExtra>(item.Extras, out SyncLinkedBrickExtra extra))
				{
					continue;
				}
				// Only right and down links are followed, so each adjacent pair is checked once,
				// from its left or upper cell. A link counts as outside its area only if the
				// neighbour exists, also holds a SyncLinkedBrickExtra, and no single longboard
				// area contains both cells.
				bool hasLinkOutsideRight = extra.HasLinkRight && board.TryGetCell(item.Coordinate + IntVector2.Right, out Cell cell) && CellExtraFactory.Contains<SyncLinkedBrickExtra>(cell.Extras) && !ArePositionsShareSameArea(new IntVector2[2] { item.Coordinate, cell.Coordinate });
				bool hasLinkOutsideDown = extra.HasLinkDown && board.TryGetCell(item.Coordinate + IntVector2.Down, out Cell cell2) && CellExtraFactory.Contains<SyncLinkedBrickExtra>(cell2.Extras) && !ArePositionsShareSameArea(new IntVector2[2] { item.Coordinate, cell2.Coordinate });
				if (hasLinkOutsideRight || hasLinkOutsideDown)
				{
					string text = $"({item.X}x{item.Y})";
					warnings.Add(new LevelWarningDescription
					{
						NumberLevel = levelNumber,
						NumberTier = tierNumber,
						WarningMessage = "SyncLinkedBrick at " + text + " has link outside of it's area",
						IsCritical = true
					});
				}
			}
			bool ArePositionsShareSameArea(IntVector2[] positions)
			{
				// A board with no longboard areas treats every pair as sharing an area, so this
				// check never warns on such boards.
				if (board.LongboardAreas.Count != 0)
				{
					return board.LongboardAreas.Any((LongboardArea area) => positions.All(area.Rect.Contains));
				}
				return true;
			}
		}
	}
}
