/*
 * Collects the prelevel boosters chosen for a Match3 start and any extra boosters added
 * afterwards, optionally merging extra boosters that share a spawn group id.
 */
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.Utils;
using Match3.Game;
using Match3.Meta;

namespace Robot.Layer3.Common.Match3Game {
	public class Match3StartParameters {
		
		/// <summary>
		/// The caller's set is stored by reference, so later changes to it show through
		/// EnumerateActivatedBoosters.
		/// </summary>
		private readonly HashSet<Match3PrelevelBoosterType> ActivatedBoosters;
		private readonly HashSet<AdditionalBooster> AdditionalBoosters;
		
		public Match3StartParameters(HashSet<Match3PrelevelBoosterType> activatedBoosters) {
			ActivatedBoosters = activatedBoosters;
			AdditionalBoosters = new HashSet<AdditionalBooster>();
		}
		
		public void AddAdditionalBooster(AdditionalBooster booster, bool mergeByGroupId) {
			if (!mergeByGroupId) {
				AdditionalBoosters.Add(booster);
				return;
			}
			// Only the first booster with the same GroupId is merged into.
			var existedBooster = AdditionalBoosters.FirstOrDefault(additionalBooster =>
				additionalBooster.BoostersSpawnDescription.GroupId ==
				booster.BoostersSpawnDescription.GroupId);
			if (existedBooster == null) {
				AdditionalBoosters.Add(booster);
				return;
			}
			// On a merge the incoming booster is not added, so its SpawnPriority is dropped and
			// only its spawn description counts.
			existedBooster.BoostersSpawnDescription.MergeWith(booster.BoostersSpawnDescription);
		}
		
		public IEnumerable<Match3PrelevelBoosterType> EnumerateActivatedBoosters() {
			return ActivatedBoosters;
		}

		public IEnumerable<AdditionalBooster> EnumerateAdditionalBoosters(){
			return AdditionalBoosters;
		}

		public class AdditionalBooster {
			public readonly BoostersSpawnDescription BoostersSpawnDescription;
			public readonly int SpawnPriority;
			
			public AdditionalBooster(BoostersSpawnDescription boostersSpawnDescription, int spawnPriority) {
				BoostersSpawnDescription = boostersSpawnDescription;
				SpawnPriority = spawnPriority;
			}
		}
	}
}
