/*
 * Describes which mystery bag contents can spawn and with what weights. FromContext fills a set
 * from the global Match3 config and the per-spawn weights, Equals and GetHashString compare or
 * fingerprint two sets, and the extension methods classify a spawn kind and fetch its weight.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Lime;

namespace Match3.Game
{
	public class MysteryBagSpawnSet
	{
		public float BlockerSpawnWeight;
		public float BonusSpawnWeight;
		public List<Tuple<MysteryBagSpawn, float>> Spawns = new List<Tuple<MysteryBagSpawn, float>>();

		/// <summary>
		/// Takes both weights from the global config, then keeps each enum value that is unlocked
		/// for the context and has a positive default weight, so a new set holds no zero-weight
		/// entries.
		/// </summary>
		public static MysteryBagSpawnSet FromContext(object context)
		{
			var result = new MysteryBagSpawnSet() {
				BlockerSpawnWeight = Match3GlobalEnvironment.Instance.Config.MysteryBagBlockerSpawnWeight,
				BonusSpawnWeight = Match3GlobalEnvironment.Instance.Config.MysteryBagBonusSpawnWeight,
			};
			foreach (MysteryBagSpawn spawn in Toolbox.GetEnumValues<MysteryBagSpawn>()) {
				if (Match3GlobalEnvironment.Instance.IsMysteryBagSpawnUnlocked(spawn, context)) {
					float weight = spawn.GetDefaultWeight();
					if (weight > 0) {
						result.Spawns.Add(Tuple.Create(spawn, weight));
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Weights are compared with exact float equality. The spawn check runs in both directions,
		/// so order is ignored but an extra entry on either side fails. A null other throws.
		/// </summary>
		public bool Equals(MysteryBagSpawnSet other)
		{
			return
				BlockerSpawnWeight == other.BlockerSpawnWeight &&
				BonusSpawnWeight == other.BonusSpawnWeight &&
				HasSameSpawns(other) && other.HasSameSpawns(this);
		}

		private bool HasSameSpawns (MysteryBagSpawnSet other)
		{
			// Entries with a weight of zero or less are skipped, so they never make two sets
			// unequal.
			foreach (var s1 in Spawns) {
				if (s1.Item2 > 0) {
					var s2 = other.Spawns.Find(s => s.Item1 == s1.Item1);
					if (s2 == null || s2.Item2 != s1.Item2) {
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Concatenates both weights, then each spawn name and weight in list order, with no
		/// separators.
		/// </summary>
		public string GetHashString()
		{
			var sb = new StringBuilder();
			sb.Append(BlockerSpawnWeight);
			sb.Append(BonusSpawnWeight);
			foreach (var s in Spawns) {
				sb.Append(s.Item1);
				sb.Append(s.Item2);
			}
			return sb.ToString();
		}
	}

	public static class MysteryBagHelpers
	{
		public static bool IsBonus(this MysteryBagSpawn spawn)
		{
			switch (spawn) {
				case MysteryBagSpawn.VerLineBonus:
				case MysteryBagSpawn.HorLineBonus:
				case MysteryBagSpawn.AreaBomb:
				case MysteryBagSpawn.Kite:
				case MysteryBagSpawn.Lightning:
					return true;
				default:
					return false;
			}
		}

		public static float GetDefaultWeight(this MysteryBagSpawn spawn)
		{
			return Match3GlobalEnvironment.Instance.GetMysteryBagSpawnWeight(spawn);
		}
	}
}
