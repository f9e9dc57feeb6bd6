/*
 * Defines a trash pack blocker that fills its area with one cell content per cell. Whenever parts
 * are reported as hit, it appends its configured spawn area ids to each of them before handing
 * them to the base. Cells share one cloned hit strategy unless the type damages each cell on its
 * own.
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
		private class TrashPack : Blocker, ITrashPack
		{
			private readonly List<int> spawnAreasIds;
			public static readonly object Id = new object();

			public override object KindId => Id;

			public override BoardLayer BoardLayer => BoardLayer.TrashPack;

			public TrashPack(Node container, IMechanicType type, TrashPackExtra extra) : base(container, type, extra.Level, true)
			{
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
					// The ids are appended, so a part keeps any spawn areas it already had.
					part.SpawnAreasIds.AddRange(spawnAreasIds);
				}
				return base.RaisePartHit(hitData);
			}

			private class CellContent : GenericCellContent<TrashPackExtra>
			{
				public CellContent(IHitStrategy strategy, bool isSolid) : base(Id, strategy, isSolid)
				{
				}
			}
		}
	}
}
