/*
 * Describes a cell's custom spawner as a list of SpawnerData and turns it into a stream of
 * SpawnKind values. GetEnumerator builds one spawn entry for each setting with positive weight,
 * tying it to a group obtained from the ISpawnResolver. Each MoveNext advances every group's
 * iteration count, drops finished entries, then makes a weighted random pick among the entries
 * able to spawn, preferring those that must. A shared static Default, refilled by SetDefault, and
 * a comparer that ignores id case and entry order let callers tell whether a spawner differs from
 * the default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.Extensions;
using Lime;
using Match3.Game.Common.Extra.EntriesDescription;
using Match3.Game.Extensions;
using Yuzu;

namespace Match3.Game.Common.Extra
{
	[TangerineTooltip(
		"Набор данных, используемый для инициализации пользовательского порождения элементов.\n\n" +
		"A data set used to initialize a custom spawner."
	)]
	public class SpawnerExtra : ICellExtraData
	{
		public const string DefaultExtraId = "CustomSpawner";

		private string extraId;
		private List<SpawnerData> entities;
		private string decoratorKind;

		public static readonly IEqualityComparer<SpawnerExtra> ComparerWithNoIdCase = new Comparer(StringComparison.InvariantCultureIgnoreCase);
		public static readonly SpawnerExtra Default = new SpawnerExtra();
		
		public static bool IsDefault(SpawnerExtra spawnerExtra) => ComparerWithNoIdCase.Equals(spawnerExtra, Default);

		/// <summary>
		/// Changes the shared Default in place, so every later IsDefault call compares against the
		/// new list. Each kind becomes a plain SpawnerData with that constructor's defaults.
		/// </summary>
		public static void SetDefault(IEnumerable<ItemKind> kinds)
		{
			Default.Entries.Clear();
			Default.Entries.AddRange(kinds.Select(item => new SpawnerData(item.ToString())));
		}

		public SpawnerExtra()
			: this(Enumerable.Empty<SpawnerData>()) { }

		public SpawnerExtra(IEnumerable<SpawnerData> spawnerDatas)
		{
			ExtraId = DefaultExtraId;
			Entries = new List<SpawnerData>(spawnerDatas);
		}

		void ICellExtraData.OnValidateAfterDeserialization()
		{
			if (string.IsNullOrEmpty(ExtraId))
			{
				ExtraId = DefaultExtraId;
			}
		}

		/// <summary>
		/// Only the entries are copied, deeply. The copy gets DefaultExtraId and no DecoratorKind,
		/// whatever this instance holds.
		/// </summary>
		public SpawnerExtra Clone()
		{
			return new SpawnerExtra(Entries.DeepCopy());
		}

		public IEnumerator<SpawnKind> GetEnumerator(ISpawnResolver spawnResolver)
		{
			return new Enumerator(spawnResolver, Entries);
		}

		#region Yuzu Only

#pragma warning disable 0809

		public string ExtraId
		{
			get { return extraId; }
			[Obsolete("Yuzu only"), YuzuOnly]
			set { extraId = value; }
		}

		[YuzuRequired]
		[TangerineTooltip(
			"Набор данных, используемый для порождения элементов.\n\n" +
			"Data set is used to spawn new elements."
		)]
		public List<SpawnerData> Entries
		{
			get { return entities; }
			[Obsolete("Yuzu only"), YuzuOnly]
			set { entities = value; }
		}

		[YuzuMember]
		[TangerineIgnore]
		[Obsolete("Use \"SpawnerDecoratorExtra\" instead")]
		public string DecoratorKind
		{
			get { return decoratorKind; }
			[Obsolete("Yuzu only"), YuzuOnly]
			set { decoratorKind = value; }
		}

#pragma warning restore 0809

		#endregion

		private class Comparer : IEqualityComparer<SpawnerExtra>
		{
			private readonly StringComparison stringComparison;

			public Comparer(StringComparison idComparison)
			{
				stringComparison = idComparison;
			}

			public bool Equals(SpawnerExtra lhs, SpawnerExtra rhs)
			{
				// Sort key for the order-independent comparison. OrderBy is stable, so entries
				// that share a key keep their list order before SequenceEqual compares them with
				// SpawnerData.Equals.
				int FastKey(SpawnerData spawner)
				{
					unchecked
					{
						return spawner.Group ^ spawner.SpawnKind.GetHashCode();
					}
				}

				// A null on either side, including both, counts as unequal.
				if (lhs == null || rhs == null)
				{
					return false;
				}

				return ReferenceEquals(lhs, rhs) ||
						(string.Equals(lhs.ExtraId, rhs.ExtraId, stringComparison) && lhs.Entries.OrderBy(FastKey).SequenceEqual(rhs.Entries.OrderBy(FastKey)));
			}

			public int GetHashCode(SpawnerExtra source) => source.GetHashCode();
		}

		private class Enumerator : Disposable, IEnumerator<SpawnKind>
		{
			private readonly Dictionary<SpawnEntries.SpawnEntry, SpawnEntries.SpawnerGroup> spawns;
			private readonly List<SpawnEntries.SpawnEntry> activeSpawns;
			private readonly List<SpawnEntries.SpawnEntry> prioritySpawns;

			private SpawnKind current;

			public SpawnKind Current
			{
				get
				{
					ThrowIfDisposed(nameof(Enumerator));
					// Null before the first MoveNext and after a MoveNext that returned false;
					// reading it then throws.
					return current ?? throw new InvalidOperationException();
				}
			}

			object System.Collections.IEnumerator.Current => Current;

			/// <summary>
			/// Settings with Weight zero or below are skipped. An advanced setting becomes a
			/// OnceSpawn whenever IsOnce is set, whatever IsFull says; otherwise IsFull chooses
			/// FullLoopSpawn over FastLoopSpawn. Several entries may map to the same group object.
			/// </summary>
			public Enumerator(ISpawnResolver spawnResolver, IReadOnlyCollection<SpawnerData> spawnerSettings)
			{
				var spawnerSettingsCount = spawnerSettings.Count;

				spawns = new Dictionary<SpawnEntries.SpawnEntry, SpawnEntries.SpawnerGroup>(spawnerSettingsCount);
				activeSpawns = new List<SpawnEntries.SpawnEntry>(spawnerSettingsCount);
				prioritySpawns = new List<SpawnEntries.SpawnEntry>(spawnerSettingsCount);

				foreach (var spawnerSetting in spawnerSettings)
				{
					if (spawnerSetting.Weight <= 0)
					{
						continue;
					}

					var spawnerGroup = spawnResolver.GetSpawnGroup(spawnerSetting.Group);
					if (!spawnerSetting.IsAdvanced)
					{
						spawns.Add(new SpawnEntries.SimpleSpawn(spawnResolver, spawnerGroup, spawnerSetting), spawnerGroup);
						continue;
					}

					if (spawnerSetting.IsOnce)
					{
						spawns.Add(new SpawnEntries.OnceSpawn(spawnResolver, spawnerGroup, spawnerSetting), spawnerGroup);
						continue;
					}

					if (spawnerSetting.IsFull)
					{
						spawns.Add(new SpawnEntries.FullLoopSpawn(spawnResolver, spawnerGroup, spawnerSetting), spawnerGroup);
					}
					else
					{
						spawns.Add(new SpawnEntries.FastLoopSpawn(spawnResolver, spawnerGroup, spawnerSetting), spawnerGroup);
					}
				}
			}

			/// <summary>
			/// Returns false when no entries remain or when the weighted pick finds nothing.
			/// Returns true with a None kind when entries exist but none can spawn yet, so callers
			/// keep iterating while those entries wait.
			/// </summary>
			public bool MoveNext()
			{
				ThrowIfDisposed(nameof(Enumerator));

				// Distinct makes a group shared by several entries advance once per call, not once
				// per entry.
				foreach (var spawnerGroup in spawns.Values.Distinct())
				{
					spawnerGroup.CurrentSpawnIteration++;
				}

				CleanupSpawns();

				if (spawns.Count == 0)
				{
					Log.Instance.Warning("Spawner is empty.");
					current = null;

					return false;
				}

				RebuildActiveSpawns();

				if (activeSpawns.Count == 0)
				{
					Log.Instance.Warning("Spawner is pending.");
					current = new SpawnKind(ItemKind.None, new SpecificLevel());
					return true;
				}

				// Entries that must spawn win over those that only can; MustSpawn entries sit in
				// both lists.
				var candidates = prioritySpawns.Count > 0 ? prioritySpawns : activeSpawns;
				var entry = GetRandomByWeight(candidates);

				if (entry != null)
				{
					current = entry.Spawn();
					return true;
				}

				Log.Instance.Error("Spawner is corrupted.");

				current = null;
				return false;
			}

			public void Reset()
			{
				throw new NotSupportedException($"Reset method is not supported for {nameof(Enumerator)} of {nameof(SpawnerExtra)}");
			}

			protected override void PerformDispose()
			{
				spawns.DisposeKeysAndClear();
				activeSpawns.Clear();
				prioritySpawns.Clear();
				current = null;
			}

			private void CleanupSpawns()
			{
				// Works on a snapshot of the keys because the dictionary changes inside the loop.
				// After each removal the scan restarts from the last remaining key, so all keys
				// are checked again.
				var spawnsKeys = spawns.Keys.ToList();

				for (var i = spawnsKeys.Count - 1; i >= 0; i--)
				{
					var spawn = spawnsKeys[i];
					if (spawn.State != SpawnEntries.SpawnState.Done)
					{
						continue;
					}

					spawns.Remove(spawn);
					spawnsKeys.RemoveAt(i);
					spawn.Dispose();

					// start over
					i = spawnsKeys.Count;
				}
			}

			private void RebuildActiveSpawns()
			{
				activeSpawns.Clear();
				prioritySpawns.Clear();
				foreach (var e in spawns.Keys)
				{
					switch (e.State)
					{
						case SpawnEntries.SpawnState.CanSpawn:
							activeSpawns.Add(e);
							break;
						case SpawnEntries.SpawnState.MustSpawn:
							activeSpawns.Add(e);
							prioritySpawns.Add(e);
							break;
					}
				}
			}

			/// <summary>
			/// Draws a float between 0 and the total weight, then walks the candidates, subtracting
			/// each weight. Example: with weights 100 and 50 and a draw of 120, the first fails
			/// (120 is not below 100) and leaves 20, which is below 50, so the second wins. Returns
			/// null if the draw passes every weight.
			/// </summary>
			private static SpawnEntries.SpawnEntry GetRandomByWeight(IReadOnlyCollection<SpawnEntries.SpawnEntry> candidates)
			{
				var rnd = Mathf.RandomFloat(0, candidates.Sum(spawn => spawn.Weight));
				foreach (var candidate in candidates)
				{
					if (rnd < candidate.Weight)
					{
						return candidate;
					}

					rnd -= candidate.Weight;
				}
				return null;
			}
		}
	}
}
