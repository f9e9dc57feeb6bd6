/*
 * Defines a pad mechanic whose hits lower its level one step at a time, reporting the parts tied
 * to each step and hiding the shadow when level zero is reached with a part thrown into flight. A
 * nested hit strategy rejects damage from bonus combo removal, bonus swipes, taps, and flashes
 * caused by bonus items.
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
		private partial class Pad : LayeredMechanic, IPad
		{
			public static readonly object Id = new object();

			protected override void PrepareForRender(ILayeredRenderer renderer, Vector2 cellPosition, Vector2 cellOffset, Vector2 cellSize, Vector2 scaleFactor, Color4 color)
			{
				// Vector2.Zero replaces the cell offset, so the pad is drawn without it.
				base.PrepareForRender(renderer, cellPosition, Vector2.Zero, cellSize, scaleFactor, color);
			}

			protected override void HitParts(CellContentHit hit, int startLevel, int destinationLevel, out Animation animation)
			{
				TryRunVisualState(startLevel, destinationLevel, out animation);

				for (var level = startLevel - 1; level >= destinationLevel; level--) {
					Level = level;
					var hitData = new MechanicHitData();
					// The key is HitCount - level; for example, with HitCount 3, level 2 looks up
					// key 1 and level 1 looks up key 2.
					if (partsByLevel.TryGetValue(HitCount - level, out var partsToHit)) {
						hitData.Parts.AddRange(partsToHit);
					}
					RaisePartHit(hitData);

					if (hitData.IsPartThrownIntoFly && level == 0) {
						HideShadow();
					}
				}

				hit.Consume();
			}

			private class PadHitStrategy : FilterHitStrategy
			{
				public PadHitStrategy(IHitStrategy underlying) : base(underlying)
				{
				}

				protected override bool IsApplicableDamage(DamageReason damageReason)
				{
					// Flash damage is rejected only when the flashing item is a bonus; other
					// flashes pass this filter.
					return !DamageReason.IsFromBonusComboRemoval(damageReason)
						&& !DamageReason.IsFromBonusSwipe(damageReason)
						&& !DamageReason.IsFromTap(damageReason)
						&& (!DamageReason.IsFromFlash(damageReason, out _, out var reasonItemKind) || !reasonItemKind.IsBonus());
				}
			}

			private class CellContent : GenericCellContent<PadExtra>
			{
				public CellContent(IHitStrategy hitStrategy, bool isSolid) : base(Id, hitStrategy, isSolid)
				{
				}
			}
		}
	}
}
