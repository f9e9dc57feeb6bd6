/*
 * Defines a pad pack blocker that registers one cell content per cell of its area and stamps every
 * part it releases with the spawn area ids from its extra data. When the mechanic type does not
 * damage each cell separately, all cells share one cloned hit strategy; otherwise each cell gets
 * its own clone.
 */
using System.Collections.Generic;
using Lime;
using Match3.Game.Common;
using Match3.Game.Common.Components.Mechanics;
using Match3.Game.Common.Extra;
using Match3.Game.Mechanics.CellMechanic;

namespace Match3.Game.Mechanics
{
	public static partial class MechanicFactory
	{
		private class PadPack : Blocker, IPadPack
		{
			private readonly List<int> spawnAreasIds;
			public static readonly object Id = new object();

			public override object KindId => Id;

			public override BoardLayer BoardLayer => BoardLayer.PadPack;

			public PadPack(Node container, IMechanicType type, PadPackExtra extra) : base(container, type, extra.Level, true)
			{
				// Copies the ids, so later changes to the extra's list do not reach this pack.
				spawnAreasIds = new List<int>(extra.SpawnAreasIds);
				var strategy = IsEachCellDamage ? null : type.HitStrategy.Clone();
				for (var y = 0; y < Size.Height; y++) {
					for (var x = 0; x < Size.Width; x++) {
						var cellStrategy = strategy ?? type.HitStrategy.Clone();
						RegisterPart(new CellContent(cellStrategy, IsSolid), new IntVector2(x, y));
					}
				}
			}

			protected override bool RaisePartHit(MechanicHitData hitData)
			{
				foreach (var part in hitData.Parts) {
					part.SpawnAreasIds.AddRange(spawnAreasIds);
				}
				return base.RaisePartHit(hitData);
			}

			private class CellContent : GenericCellContent<PadPackExtra>
			{
				public CellContent(IHitStrategy strategy, bool isSolid) : base(Id, strategy, isSolid)
				{
				}
			}
		}
	}
}
