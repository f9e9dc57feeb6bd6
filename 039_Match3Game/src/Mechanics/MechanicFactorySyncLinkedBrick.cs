/*
 * Defines a linked brick that counts as collected at level 1 and whose cells refuse ordinary
 * damage at that point. Each cell content keeps a reference to its brick to read the brick's
 * level, and clears that reference on dispose.
 */
using Lime;
using Match3.Game.Common;
using Match3.Game.Common.Components.Mechanics;
using Match3.Game.Common.Extra;
using Match3.Game.Mechanics.CellMechanic;

namespace Match3.Game.Mechanics
{
	public static partial class MechanicFactory
	{
		private class SyncLinkedBrick : LinkedBlocker, ISyncLinkedBrick
		{
			public static readonly object Id = new object();

			public bool IsCollected => Level == 1;

			public override object LinkedMechanicId => KindId;
			public override object KindId => Id;

			public override BoardLayer BoardLayer => BoardLayer.SyncLinkedBrick;

			public SyncLinkedBrick(Node container, IMechanicType type, SyncLinkedBrickExtra extra) : base(container, type, extra, true)
			{
				// Reads IsEachCellDamage from the type itself; a null strategy makes each cell
				// clone its own.
				var strategy = type.IsEachCellDamage ? null : type.HitStrategy.Clone();
				for (var y = 0; y < Size.Height; y++) {
					for (var x = 0; x < Size.Width; x++) {
						var cellStrategy = strategy ?? type.HitStrategy.Clone();
						RegisterPart(new CellContent(this, cellStrategy, IsSolid), new IntVector2(x, y));
					}
				}
			}

			private class CellContent : GenericCellContent<SyncLinkedBrickExtra>
			{
				private ISyncLinkedBrick owner;

				public CellContent(ISyncLinkedBrick owner, IHitStrategy hitStrategy, bool isSolid) : base(Id, hitStrategy, isSolid)
				{
					this.owner = owner;
				}
				
				public override bool TryHit(Match3.Game.Mechanics.CellMechanic.CellContentHit hit)
				{
					ThrowIfDisposed();
					if (CanHit(hit.DamageReason)) {
						return base.TryHit(hit);
					} else {
						// Refused hits are consumed here instead of going on to the base TryHit.
						hit.Consume();
						return false;
					}
				}

				public override bool CanHit(DamageReason reason)
				{
					ThrowIfDisposed();
					// Above level 1 any reason passes this filter; at level 1 or below only damage
					// from a sync linked brick break does. In both cases the base CanHit must also
					// agree.
					var anyDamageFilter = owner.Level > 1 || DamageReason.IsFromSyncLinkedBrickBreak(reason);
					return base.CanHit(reason) && anyDamageFilter;
				}

				protected override void PerformDispose()
				{
					owner = null;
					base.PerformDispose();
				}
			}
		}
	}
}
