/*
 * Finds the spawn kinds that a set of weighted surprise-box buckets guarantees, whichever bucket
 * is picked. Each distinct kind is yielded as many times as its smallest summed MinCount across
 * buckets that have nonzero weight and at least one entry.
 */
using System.Collections.Generic;
using System.Linq;
using Match3.Game.Common.Extra;
using EntriesDescription = Match3.Game.Common.Extra.EntriesDescription;

namespace Match3.Game.Mechanics
{
	public static class SurpriseBoxLibrary
	{
		public static IEnumerable<EntriesDescription.SpawnKind> GetAssuredSpawns(List<SurpriseBoxBucket> buckets)
		{
			foreach (var spawnKind in buckets.SelectMany(bucket => bucket.Entries).Select(entry => entry.SpawnKind).Distinct()) {
				var spawnCount = GetMinSpawnCountGuaranteedBy(spawnKind, buckets);

				for (var i = 0; i < spawnCount; i++) {
					yield return spawnKind;
				}
			}
		}

		private static int GetMinSpawnCountGuaranteedBy(EntriesDescription.SpawnKind spawnKind, List<SurpriseBoxBucket> buckets)
		{
			int? minCount = null;

			foreach (var bucket in buckets) {
				if (bucket.Weight == 0 || bucket.Entries.Count == 0) {
					continue;
				}

				int? totalMinCount = null;

				foreach (var entry in bucket.Entries) {
					if (!entry.SpawnKind.Equals(spawnKind)) {
						continue;
					}

					totalMinCount = (totalMinCount ?? 0) + entry.MinCount;
				}

				// While minCount is still null, the lifted comparison is false, so the first
				// usable bucket always reaches the checks below.
				if (totalMinCount >= minCount) {
					continue;
				}

				// A usable bucket that lacks this kind, or whose entries for it sum to zero,
				// guarantees nothing. Example: sums 3 and 2 give 2; sums 3 and none give 0.
				if (totalMinCount == null || totalMinCount == 0) {
					return 0;
				}

				minCount = totalMinCount;
			}

			return minCount ?? 0;
		}
	}
}
