/*
 * Defines an inert single-cell mechanic at level 1 on the Void layer: hits are never allowed,
 * hitting yields no animation and breaking does nothing. Its only cell content sits at (0, 0) with
 * its own cloned hit strategy.
 */
using System;
using Lime;
using Match3.Game.Common;
using Match3.Game.Common.Components.Mechanics;
using Match3.Game.Common.Extra;
using Match3.Game.Mechanics.CellMechanic;

namespace Match3.Game.Mechanics
{
	public static partial class MechanicFactory
	{
		private class Void : LayeredMechanic
		{
			public static readonly object Id = new object();

			public override object KindId => Id;
			public override BoardLayer BoardLayer => BoardLayer.Void;

			public Void(Node container, IMechanicType type, VoidExtra extra) : base(container, type, 1)
			{
				RegisterPart(new CellContent(type.HitStrategy.Clone(), IsSolid), new IntVector2(0, 0));
			}

			protected override bool IsHitAllowed(ICellContent sender, CellContentHit hit) => false;

			/// <summary>
			/// Always reports no animation and changes no level.
			/// </summary>
			protected override void HitParts(CellContentHit hit, int startLevel, int destinationLevel, out Animation animation) => animation = null;
			
			protected override void BreakMechanic(int fromLevel, Animation animation)
			{
			}

			private class CellContent : GenericCellContent<ChainExtra>
			{
				public CellContent(IHitStrategy strategy, bool isSolid) : base(Id, strategy, isSolid)
				{
				}
			}
		}
	}
}
