/*
 * Builds a slices blocker that refills itself instead of dying. A hit drops it one level but never
 * below 1, hands out the removed layer's parts as visible clones, then recharges to full. State
 * goes from Idle to Spawning while clones are handed out, to Charging at the 2to1 animation's
 * SetCharging marker, and back to Idle when RestoreState's animation ends. Hits that arrive while
 * Spawning are queued and replayed one per SetCharging. Deactivate lets a busy cycle finish as
 * Dying before the mechanic becomes Dead.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.Extensions;
using Lime;
using Match3.Game.Common.Components.Mechanics;
using Match3.Game.Common.Extra;

namespace Match3.Game.Mechanics
{
	public static partial class MechanicFactory
	{
		private class InfinitySlices : Blocker, IInfinitySlices
		{
			public static readonly object Id = new object();
			private const int RechargeLevel = 1;

			private readonly Queue<(ICellContent sender, CellMechanic.CellContentHit hit)> pendedHits;
			private readonly int maxLevel;
			private InfinitySlicesState state;

			public event Func<IInfinitySlices, int> RequestCurrentPossibleDamageCount;

			public override object KindId => Id;

			public override BoardLayer BoardLayer => BoardLayer.InfinitySlices;

			public bool IsAlive => state != InfinitySlicesState.Dying && state != InfinitySlicesState.Dead;

			public bool IsBusy => state != InfinitySlicesState.Idle && state != InfinitySlicesState.Dead;

			/// <summary>
			/// The spawn in progress counts as one item, so Spawning with two pended hits reports
			/// 3.
			/// </summary>
			public int SpawningQueueLength => state == InfinitySlicesState.Spawning ? pendedHits.Count + 1 : pendedHits.Count;

			public InfinitySlices(Node container, IMechanicType type, InfinitySlicesExtra extra) : base(container, type,
				extra.Level, true)
			{
				pendedHits = new Queue<(ICellContent sender, CellMechanic.CellContentHit hit)>();
				if (Visual.Animations.TryFind("2to1", out var animation)
					&& animation.Markers.TryFind("SetCharging", out var marker))
				{
					marker.CustomAction += SetCharging;
				}

				maxLevel = type.HitCount;
				state = InfinitySlicesState.Idle;
				var unitedStrategy = IsEachCellDamage ? null : type.HitStrategy.Clone();
				for (var row = 0; row < Size.Height; row++)
				{
					for (var column = 0; column < Size.Width; column++)
					{
						var hitStrategy = unitedStrategy ?? type.HitStrategy.Clone();
						var part = new CellContent(hitStrategy, IsSolid);
						RegisterPart(part, new IntVector2(column, row));
					}
				}
			}

			/// <summary>
			/// With no subscriber the count is 0.
			/// </summary>
			public override int GetCurrentPossibleDamageCount() => RequestCurrentPossibleDamageCount?.Invoke(this) ?? 0;

			public void Close()
			{
				TryRunVisualState(Level, 0 /*level*/, out var _);
				Level = 0;
			}

			protected override bool IsHitAllowed(ICellContent sender, CellMechanic.CellContentHit hit) =>
				IsAlive && base.IsHitAllowed(sender, hit);

			protected override bool OnPartHit(ICellContent sender, CellMechanic.CellContentHit hit)
			{
				if (!IsHitAllowed(sender, hit))
				{
					return false;
				}

				if (state == InfinitySlicesState.Spawning)
				{
					// The queued hit is wrapped in a new reason whose parent is the original, and
					// its sender replays it later.
					var repeatedHit = new DamageReason("RepeatAllowedDamage", hit.DamageReason);
					pendedHits.Enqueue((sender, new CellMechanic.CellContentHit(repeatedHit)));
					return true;
				}

				// While Charging, a hit starts from maxLevel, and the destination is clamped to
				// RechargeLevel. With maxLevel 3, an Idle hit at level 3 goes from 3 to 2. An Idle
				// hit at level 1 goes from 1 to 1 and removes no layer.
				var startLevel = state == InfinitySlicesState.Idle ? Level : maxLevel;
				var destination = startLevel - 1;
				var limitedDestination = destination >= RechargeLevel ? destination : RechargeLevel;
				HitParts(hit, startLevel, limitedDestination, out var _);
				return true;
			}

			protected override void HitParts(CellMechanic.CellContentHit hit, int startLevel, int destinationLevel,
				out Animation animation)
			{
				var animationId = Animations.GetAnimationId(startLevel, destinationLevel);
				if (Visual.Animations.TryFind(animationId, out var visualAnimation) && visualAnimation.IsRunning)
				{
					// If this animation is still running from an earlier hit, RestoreState is
					// removed from its AssuredStopped before the animation runs again.
					visualAnimation.AssuredStopped -= RestoreState;
				}

				TryRunVisualState(startLevel, destinationLevel, out animation);

				for (var hitLevel = startLevel - 1; hitLevel >= destinationLevel; hitLevel--)
				{
					Level = hitLevel;
					var hitData = new MechanicHitData();
					if (partsByLevel.TryGetValue(HitCount - hitLevel, out var layerParts))
					{
						state = InfinitySlicesState.Spawning;
						foreach (var layerPart in layerParts)
						{
							// Each part of the hit layer is cloned in place and handed out as a
							// new visible part, and the original is hidden. RestoreState later
							// shows again the parts stored under RechargeLevel.
							var clonedPart = layerPart.Visual.CloneInplace().AsWidget;
							var typeComponent = clonedPart.Components.Get<MechanicPartTypeComponent>();
							var partToActive = new MechanicPart(typeComponent)
							{
								Visual =
								{
									Visible = true
								}
							};
							layerPart.Visual.Visible = false;
							hitData.Parts.Add(partToActive);
						}
					}

					RaisePartHit(hitData);
					if (hitLevel == 0 && hitData.IsPartThrownIntoFly)
					{
						HideShadow();
					}
				}

				if (state == InfinitySlicesState.Spawning)
				{
					animation.SubscribeStopped(RestoreState);
				}

				hit.Consume();
			}

			protected override void PerformDispose()
			{
				RequestCurrentPossibleDamageCount = null;
				base.PerformDispose();
			}

			private void SetCharging()
			{
				if (IsAlive)
				{
					state = InfinitySlicesState.Charging;
					// Only one pended hit is replayed per charging marker. A mechanic that is
					// dying or dead drops the whole queue instead.
					if (pendedHits.TryDequeue(out var pended))
					{
						pended.sender.TryHit(pended.hit);
					}
				}
				else
				{
					pendedHits.Clear();
				}
			}

			private void RestoreState()
			{
				void OnChargingComplete()
				{
					state = state == InfinitySlicesState.Dying ? InfinitySlicesState.Dead : InfinitySlicesState.Idle;
				}

				if (!IsAlive)
				{
					OnChargingComplete();
					return;
				}

				// Level jumps to full at once while the animation plays up from RechargeLevel. On
				// completion, Dying becomes Dead and any other state becomes Idle.
				Level = maxLevel;
				if (TryRunVisualState(RechargeLevel, Level /*level*/, out var animation))
				{
					animation.SubscribeStopped(OnChargingComplete);
				}
				else
				{
					OnChargingComplete();
				}

				if (partsByLevel.TryGetValue(RechargeLevel, out var layerParts))
				{
					foreach (var layerPart in layerParts)
					{
						layerPart.Visual.Visible = true;
					}
				}
			}

			void IInfinitySlices.Deactivate()
			{
				// A busy mechanic is only marked Dying, so RestoreState can finish the running
				// cycle and then mark it Dead.
				state = IsBusy ? InfinitySlicesState.Dying : InfinitySlicesState.Dead;
			}

			private class CellContent : GenericCellContent<InfinitySlicesExtra>
			{
				public CellContent(IHitStrategy hitStrategy, bool isSolid) : base(Id, hitStrategy, isSolid)
				{ }
			}
		}
	}
}
