/*
 * Builds a blocker whose cells sit under one hood that has to be knocked off before the layers
 * below take damage. A single HoodHitStrategy is shared by every part. Each part's
 * HoodedHitStrategy asks the hood first and falls through to a clone of the type's strategy once
 * the hood is used. All parts share one hooded strategy unless damage counts per cell; then each
 * part gets its own, but the hood stays common.
 */
using Lime;
using Match3.Game.Common.Components.Mechanics;
using Match3.Game.Common.Extra;

namespace Match3.Game.Mechanics
{
	public static partial class MechanicFactory
	{
		private class HoodedQuadSlices : Blocker, IHoodedQuadSlices
		{
			public static readonly object Id = new object();
			private readonly string hoodedQuadSlicesId;

			public override object KindId => Id;

			public override BoardLayer BoardLayer => BoardLayer.MatchArounds;

			string IHoodedQuadSlices.Id => hoodedQuadSlicesId;

			public HoodedQuadSlices(Node container, IMechanicType type, HoodedQuadSlicesExtra extra) : base(container, type, extra.Level, true)
			{
				hoodedQuadSlicesId = "HoodedQuadSlices";
				var hoodStrategy = new HoodHitStrategy();
				var hoodedStrategy = IsEachCellDamage
					? null
					: new HoodedHitStrategy(hoodStrategy, type.HitStrategy.Clone());
				for (var row = 0; row < Size.Height; row++)
				{
					for (var column = 0; column < Size.Width; column++)
					{
						var shiningStrategy = hoodedStrategy ?? new HoodedHitStrategy(hoodStrategy, type.HitStrategy.Clone());
						var part = new CellContent(shiningStrategy, IsSolid);
						RegisterPart(part, new IntVector2(column, row));
					}
				}
			}

			private class HoodHitStrategy : IHitStrategy
			{
				private DamageReason consumedReason;
				private bool isUsed;

				public bool CanTakeDamage(DamageReason damageReason)
				{
					// Once the hood is used, only the same primary reason is still routed to it,
					// where TryHit refuses it. So one bomb covering several cells removes the hood
					// once and damages nothing below.
					return !isUsed || GetPrimaryDamageReason(damageReason) == consumedReason;
				}

				public bool CanHit(DamageReason damageReason)
				{
					return !isUsed;
				}

				public bool TryHit(DamageReason damageReason)
				{
					if (isUsed)
					{
						return false;
					}

					consumedReason = GetPrimaryDamageReason(damageReason);
					isUsed = true;
					return true;
				}

				public void Reset()
				{
					// Clears the recorded reason but leaves isUsed set. Later hits then no longer
					// match and pass on to the underlying strategy.
					if (isUsed && consumedReason != null)
					{
						consumedReason = null;
					}
				}

				private static DamageReason GetPrimaryDamageReason(DamageReason damageReason)
				{
					// A bomb spawned by a flash and a bonus spawned by a kite are treated as their
					// parent, so one flash counts as a single source.
					if (DamageReason.IsFromBomb(damageReason) && DamageReason.IsFromFlash(damageReason.Parent))
					{
						return damageReason.Parent;
					}

					if (DamageReason.IsFromBonus(damageReason) && DamageReason.IsFromKite(damageReason.Parent))
					{
						return damageReason.Parent;
					}

					return damageReason;
				}
			}

			private class HoodedHitStrategy : FilterHitStrategy
			{
				private readonly HoodHitStrategy hoodHitStrategy;

				public HoodedHitStrategy(HoodHitStrategy hoodHitStrategy, IHitStrategy underlying) : base(underlying)
				{
					this.hoodHitStrategy = hoodHitStrategy;
				}

				public override bool CanHit(DamageReason damageReason)
				{
					return !hoodHitStrategy.CanTakeDamage(damageReason)
						? base.CanHit(damageReason)
						: hoodHitStrategy.CanHit(damageReason);
				}

				public override bool TryHit(DamageReason damageReason)
				{
					return !hoodHitStrategy.CanTakeDamage(damageReason)
						? base.TryHit(damageReason)
						: hoodHitStrategy.TryHit(damageReason);
				}

				public override void Reset()
				{
					hoodHitStrategy.Reset();
					base.Reset();
				}

				/// <summary>
				/// Whatever the hood lets through goes on to the underlying strategy without
				/// filtering.
				/// </summary>
				protected override bool IsApplicableDamage(DamageReason damageReason)
				{
					return true;
				}
			}

			private class CellContent : GenericCellContent<HoodedQuadSlicesExtra>
			{
				public CellContent(IHitStrategy hitStrategy, bool isSolid) : base(Id, hitStrategy, isSolid)
				{ }
			}
		}
	}
}
