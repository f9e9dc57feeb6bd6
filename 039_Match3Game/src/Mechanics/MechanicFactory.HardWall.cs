/*
 * Builds a wall that sits on one edge of a cell and breaks only from the special damage sources
 * its filter accepts. The constructor rejects an undefined anchor, registers one cell-content part
 * behind a filtered clone of the type's hit strategy, and shifts rendering toward the anchored
 * edge. It also starts an endless idle loop. Hits pass through that part, and HitParts steps Level
 * down one layer at a time, raising a part-hit event for each layer before it consumes the hit.
 */
using System;
using System.Collections.Generic;
using Lime;
using Match3.Game.Common;
using Match3.Game.Common.Components.Mechanics;
using Match3.Game.Common.Extra;

namespace Match3.Game.Mechanics
{
	public static partial class MechanicFactory
	{
		private partial class HardWall : Intercellular, IWall
		{
			public static readonly object Id = new object();

			public HardWall(Node container, IMechanicType type, HardWallExtra extra) : base(container, type, extra.Anchor, GetLevelSafe(extra))
			{
				if (Anchor == Direction.Undefined)
				{
					throw new ArgumentException("Invalid \"Anchor\" in \"HardWall\"", nameof(Anchor));
				}

				var hitStrategy = new HardWallHitStrategy(type.HitStrategy.Clone());
				part = new CellContent(hitStrategy, IsSolid);
				RegisterPart(part);
				// This is half the anchor's direction vector. If Right maps to (1,0), the wall is
				// drawn at (0.5,0), on the shared edge between the two cells.
				renderOffset = Anchor.ToVector() / 2f;
				Animations.TryRunOrDefault(Visual, "Orientation", Anchor.IsHorizontal() ? "Vertical" : "Horizontal");
				Visual.LateTasks.Add(IdleRoutine);
			}

			public override bool TryHit(CellMechanic.CellContentHit hit) => part.TryHit(hit);

			public override void ResetDamage() => part.ResetDamage();

			public override bool TryRemoveExtraData(ICollection<ICellExtraData> extras, out ICellExtraData removedExtra)
			{
				var removed = CellExtraFactory.TryPop(extras, out HardWallExtra removedTyped);
				removedExtra = removedTyped;
				return removed;
			}

			protected override void HitParts(CellMechanic.CellContentHit hit, int startLevel, int destinationLevel,
				out Animation animation)
			{
				TryRunVisualState(startLevel, destinationLevel, out animation);

				// Visits each level from startLevel-1 down to destinationLevel. Parts are keyed by
				// hits taken, so with HitCount 3 a hit from 3 to 1 raises the parts under key 1
				// and then key 2.
				for (var hitLevel = startLevel - 1; hitLevel >= destinationLevel; hitLevel--)
				{
					Level = hitLevel;
					var hitData = new MechanicHitData();
					if (partsByLevel.TryGetValue(HitCount - hitLevel, out var layerParts))
					{
						hitData.Parts.AddRange(layerParts);
					}

					RaisePartHit(hitData);
					// The shadow is hidden only when the last layer goes and a part actually flew
					// off.
					if (hitLevel == 0 && hitData.IsPartThrownIntoFly)
					{
						HideShadow();
					}
				}

				hit.Consume();
			}

			protected override void PrepareForRender(ILayeredRenderer renderer, Vector2 cellPosition, Vector2 cellOffset,
				Vector2 cellSize, Vector2 scaleFactor, Color4 color)
			{
				// The incoming cellOffset is replaced by the anchor-based renderOffset.
				base.PrepareForRender(renderer, cellPosition, renderOffset, cellSize, scaleFactor, color);
			}

			private IEnumerator<object> IdleRoutine()
			{
				if (!Visual.Animations.TryFind("Idle", out var idleAnimation))
				{
					yield break;
				}

				while (true)
				{
					// Waits a random number of seconds between the configured minimum and maximum
					// before each run. The loop stops if there is no Idle animation or its Start
					// marker can't be run.
					yield return Mathf.RandomFloat(Match3GlobalEnvironment.Instance.Config.HardWallIdleDelayMinSec,
						Match3GlobalEnvironment.Instance.Config.HardWallIdleDelayMaxSec);
					if (!idleAnimation.TryRun("Start"))
					{
						yield break;
					}

					yield return idleAnimation;
				}
			}

			/// <summary>
			/// Every extra yields a starting level of 1, which the base constructor's clamp keeps
			/// within 1..HitCount.
			/// </summary>
			private static int GetLevelSafe(HardWallExtra hardWallExtra)
			{
				return 1;
			}

			private class HardWallHitStrategy : FilterHitStrategy
			{
				public HardWallHitStrategy(IHitStrategy underlying) : base(underlying)
				{ }

				protected override bool IsApplicableDamage(DamageReason damageReason)
				{
					return DamageReason.IsFromLongBoardCleanUp(damageReason)
						|| DamageReason.IsFromBonus(damageReason)
						|| DamageReason.IsFromPowerUp(damageReason)
						|| DamageReason.IsFromWalker(damageReason)
						|| DamageReason.IsFromCheat(damageReason);
				}
			}

			private class CellContent : GenericCellContent<HardWallExtra>
			{
				public CellContent(IHitStrategy hitStrategy, bool isSolid) : base(Id, hitStrategy, isSolid)
				{ }
			}
		}
	}
}
