/*
 * Builds a colour damager that never breaks. Marker callbacks tie colour selection and spawning to
 * the 2to1 and 1to0 animations. Each part applies the damage that the mechanic itself creates, and
 * StopSpawning animates Level back up to the type's HitCount.
 */
using Cyvinix.Core1.Common.Extensions;
using Lime;
using Match3.Game.Common.Components.Mechanics;
using Match3.Game.Common.Extra;

namespace Match3.Game.Mechanics
{
	public static partial class MechanicFactory
	{
		private class InfinityMarbleDamager : ColorDamager
		{
			public static readonly object Id = new object();
			private readonly int maxLevel;

			public override object KindId => Id;

			public override BoardLayer BoardLayer => BoardLayer.MarbleDamager;

			public InfinityMarbleDamager(Node container, IMechanicType type, InfinityMarbleDamagerExtra extra) : base(container, type, extra, extra.Level)
			{
				if (Visual.Animations.TryFind("2to1", out var animation)
					&& animation.Markers.TryFind("SelectColor", out var marker))
				{
					marker.CustomAction += SelectColor;
				}

				if (Visual.Animations.TryFind("1to0", out animation)
					&& animation.Markers.TryFind("StartSpawn", out marker))
				{
					marker.CustomAction += StartSpawnColor;
				}

				maxLevel = type.HitCount;
				var unitedStrategy = IsEachCellDamage ? null : type.HitStrategy.Clone();
				for (var row = 0; row < Size.Height; row++)
				{
					for (var column = 0; column < Size.Width; column++)
					{
						var hitStrategy = unitedStrategy ?? type.HitStrategy.Clone();
						var part = new CellContent(hitStrategy, IsSolid);
						// Each part is subscribed so that every damage reason raised through
						// DamageCreated is passed to that part's ApplyDamage.
						DamageCreated += part.ExcludeDamage;
						RegisterPart(part, new IntVector2(column, row));
					}
				}
			}

			/// <summary>
			/// Overridden as empty, so reaching the final level runs no break logic here.
			/// </summary>
			protected override void BreakMechanic(int fromLevel, Animation animation) { }

			protected override void StopSpawning()
			{
				void RestoreState()
				{
					Level = maxLevel;
					TryRunVisualState(Level);
					Animations.TryRunOrDefault(Visual, "Color", "Default");
				}

				// If the climb back to maxLevel has an animation, level and colour are restored
				// when it stops; otherwise they are restored at once. For example, Level 0 with
				// HitCount 2 first animates 0 to 2.
				if (TryRunVisualState(Level, maxLevel, out var animation))
				{
					animation.SubscribeStopped(RestoreState);
				}
				else
				{
					RestoreState();
				}
			}

			protected override DamageReason GetDamageReason() => DamageReason.FromMarbleDamager(null); // constant!

			private class CellContent : GenericCellContent<InfinityMarbleDamagerExtra>
			{
				public CellContent(IHitStrategy hitStrategy, bool isSolid) : base(Id, hitStrategy, isSolid)
				{ }

				public void ExcludeDamage(DamageReason damage) => ApplyDamage(damage);
			}
		}
	}
}
