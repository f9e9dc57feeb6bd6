/*
 * Serializable settings for the SurpriseBox mechanic. It is a spawner extra that holds a list of
 * buckets and reports the spawns guaranteed by those buckets as its nested spawns. SpawnAmount and
 * Weights remain serializable but are hidden from the editor and marked obsolete in favor of
 * buckets.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using Lime;
using Match3.Game.Common.Extra.EntriesDescription;
using Match3.Game.Mechanics;

using YuzuMemberAttribute = Match3.Game.Common.Yuzu.YuzuMemberAttribute;

#endregion


namespace Match3.Game.Common.Extra
{
	[TangerineTooltip(
		"Набор данных, используемый для создания механики SurpriseBox.\n\n" +
		"A data set used to create a SurpriseBox mechanic."
	)]
	public class SurpriseBoxExtra : SpawnerMechanicExtra
	{
		public new const string DefaultExtraId = "SurpriseBox";

		private int spawnAmount = 0;
		private Dictionary<MysteryBagSpawn, int> weights = null;
		private List<SurpriseBoxBucket> buckets = null;

		/// <summary>
		/// The defaults are level 1, no buckets and no spawn areas.
		/// </summary>
		public SurpriseBoxExtra()
			: this(1) { }

		public SurpriseBoxExtra(int level)
			: this(DefaultExtraId, level, new List<SurpriseBoxBucket>(0), new List<int>(0)) { }

		public SurpriseBoxExtra(int level, List<SurpriseBoxBucket> buckets, List<int> spawnAreas)
			: this(DefaultExtraId, level, buckets, spawnAreas) { }

		public SurpriseBoxExtra(string extraId, int level, List<SurpriseBoxBucket> buckets, List<int> spawnAreas)
			: base(extraId, level, spawnAreas)
		{
			// A null bucket list is replaced, so Buckets is non-null after construction.
			Buckets = buckets ?? new List<SurpriseBoxBucket>(0);
		}

		protected override void OnValidate()
		{
			ValidateBaseExtra(DefaultExtraId);
		}

		public override IEnumerable<SpawnKind> GetNestedSpawns()
		{
			// The guaranteed spawns are derived from the buckets by SurpriseBoxLibrary.
			return SurpriseBoxLibrary.GetAssuredSpawns(Buckets);
		}

		[Obsolete("Use \"SurpriseBoxBucket\" instead", false)]
		[YuzuMember, TangerineIgnore]
		public int SpawnAmount
		{
			get => spawnAmount;
			[Obsolete("Yuzu only")] set => spawnAmount = value;
		}

		[Obsolete("Use \"SurpriseBoxBucket\" instead", false)]
		[YuzuMember, TangerineIgnore]
		public Dictionary<MysteryBagSpawn, int> Weights
		{
			get => weights;
			[Obsolete("Yuzu only")] set => weights = value;
		}

		[YuzuMember, TangerineTooltip(
			"Набор данных, используемый для порождения элементов.\n\n" +
			"Data set is used to spawn new elements."
		)]
		public List<SurpriseBoxBucket> Buckets
		{
			get => buckets;
			[Obsolete("Yuzu Only")] set => buckets = value;
		}
	}
}
