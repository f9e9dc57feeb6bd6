/*
 * Defines a surprise box blocker that, as its level drops, releases either its own goal parts or
 * new parts drawn from a randomly chosen weighted bucket. Each step of HitParts collects the parts
 * for that level, replaces goal-less ones with spawned parts, reports them, and hides the shadow
 * at level zero when a part flew off. GetAssuredSpawns uses the same filtered buckets.
 */
using System.Collections.Generic;
using System.Linq;
using Lime;
using Match3.Game.Common;
using Match3.Game.Common.Components.Mechanics;
using Match3.Game.Common.Extra;
using Match3.Game.Mechanics.CellMechanic;

namespace Match3.Game.Mechanics
{
	public static partial class MechanicFactory
	{
		private class SurpriseBox : Blocker, ISpawnerMechanic
		{
			private readonly List<SurpriseBoxBucket> buckets;
			public static readonly object Id = new object();

			public override object KindId => Id;
			public override BoardLayer BoardLayer => BoardLayer.SurpriseBox;

			public SurpriseBox(Node container, IMechanicType type, SurpriseBoxExtra extra) : base(container, type, extra.Level, true)
			{
				// Buckets with zero or negative weight or with no entries are dropped, so any
				// chosen bucket has at least one entry.
				buckets = extra.Buckets.Where(b => b.Weight > 0 && b.Entries.Count > 0).ToList();
				var strategy = IsEachCellDamage ? null : type.HitStrategy.Clone();
				for (var y = 0; y < Size.Height; y++) {
					for (var x = 0; x < Size.Width; x++) {
						var cellStrategy = strategy ?? type.HitStrategy.Clone();
						RegisterPart(new CellContent(cellStrategy, IsSolid), new IntVector2(x, y));
					}
				}
			}

			protected override void HitParts(CellContentHit hit, int startLevel, int destinationLevel, out Animation animation)
			{
				TryRunVisualState(startLevel, destinationLevel, out animation);

				for (var level = startLevel - 1; level >= destinationLevel; level--) {
					Level = level;
					var hitData = new MechanicHitData();
					if (partsByLevel.TryGetValue(HitCount - level, out var partsToHit)) {
						foreach (var part in partsToHit) {
							if (part.GoalType.HasValue) {
								// A part with a goal type is released as it is, with its spawn
								// kind cleared.
								part.SpawnKind = null;
								hitData.Parts.Add(part);
							} else if (TryGetBucket(out var bucket)) {
								foreach (var entry in bucket.Entries) {
									var count = Mathf.RandomInt(entry.MinCount, entry.MaxCount);
									// The spawn kind is cloned once per entry, so all parts made
									// for one entry share that clone.
									var spawnKind = Cloner.Clone(entry.SpawnKind);
									for (var i = 0; i < count; ++i) {
										// Each new part's component comes from a clone of the
										// original part's visual, and the new visual is added
										// under the box's visual.
										var mechanicPartTypeComponent = part.Visual.Clone<Widget>().Components.Get<MechanicPartTypeComponent>();
										var newPart = new MechanicPart(mechanicPartTypeComponent) {GoalType = spawnKind.GetGoalType(), SpawnKind = spawnKind};
										Visual.AddNode(newPart.Visual);
										newPart.SpawnAreasIds.Add(entry.SpawnAreaId);
										hitData.Parts.Add(newPart);
									}
								}
							}
						}
					}
					RaisePartHit(hitData);

					if (level == 0 && hitData.IsPartThrownIntoFly) {
						HideShadow();
					}
				}
				
				hit.Consume();
			}

			public IEnumerable<Match3.Game.Common.Extra.EntriesDescription.SpawnKind> GetAssuredSpawns() => SurpriseBoxLibrary.GetAssuredSpawns(buckets);

			private bool TryGetBucket(out SurpriseBoxBucket surpriseBoxBucket)
			{
				if (buckets.Count == 0) {
					surpriseBoxBucket = null;
					return false;
				}
				surpriseBoxBucket = buckets.RandomWeightedOrDefault(bucket => bucket.Weight);
				return surpriseBoxBucket != null;
			}
			
			private class CellContent : GenericCellContent<SurpriseBoxExtra>
			{
				public CellContent(IHitStrategy strategy, bool isSolid) : base(Id, strategy, isSolid)
				{
				}
			}
		}
	}
}
