/*
 * Defines a walker blocker that moves step by step, spending one charge per completed move, and
 * can die by playing its break from the current level down to zero. Move and Die first raise
 * Moving, whose handler can cancel the step. State is Moving during a step, Waiting after it, and
 * Idle once charge runs out. Damage it causes is tagged with its direction and order, and a
 * subscriber can override its possible damage count.
 */
using System;
using Cyvinix.Core1.Common.Extensions;
using Lime;
using Match3.Game.Common;
using Match3.Game.Common.Components.Mechanics;
using Match3.Game.Mechanics.CellMechanic;

namespace Match3.Game.Mechanics
{
	public static partial class MechanicFactory
	{
		private partial class Walker : Blocker, IWalker
		{
			private readonly Widget content;
			private readonly int order;
			private int charge;
			private Direction moveDirection;
			public event WalkerMovingHandler Moving;
			public event WalkerMovedHandler Moved;
			public event Func<IWalker, int> RequestCurrentPossibleDamageCount;
			protected event Action<DamageReason> DamageCreated;

			public override object KindId => Id;

			public override BoardLayer BoardLayer => BoardLayer.Walker;

			public WalkerState State { get; private set; }

			public virtual int Charge
			{
				get => charge;
				// Every set is clamped to 0..WalkerMaxCharge, so decrementing at 0 keeps it at 0.
				protected set => charge = value.Clamp(0, Match3GlobalEnvironment.Instance.Config.WalkerMaxCharge);
			}

			public DamageReason CreateDamage(Direction direction)
			{
				var damageReason = DamageReason.FromWalker(direction, order);
				DamageCreated?.Invoke(damageReason);
				return damageReason;
			}

			public void Move(Direction direction)
			{
				RaiseMoving(direction, out var args);
				if (args.Cancel) {
					State = WalkerState.Waiting;
					return;
				}

				State = WalkerState.Moving;
				moveDirection = direction;
				TryRunMovementState(direction, out var animation, OnCompleted);

				void OnCompleted()
				{
					// Charge drops only when the movement finishes, not when it starts.
					--Charge;
					State = WalkerState.Waiting;
					moveDirection = Direction.Undefined;
					RaiseMoved(direction);
					TryRunMovementState(Direction.Undefined, out _);
					if (Charge == 0) {
						State = WalkerState.Idle;
						TryRunChargeState(false);
					}
				}
			}

			public void Die(Direction direction)
			{
				RaiseMoving(direction, out var args);
				State = WalkerState.Waiting;
				if (args.Cancel) {
					return;
				}

				State = WalkerState.Moving;
				moveDirection = direction;
				TryRunChargeState(false);
				if (TryRunVisualState(Level, 0, out var animation)) {
					RaiseBreak(animation, Level);
					animation.SubscribeStopped(OnCompleted);
				} else {
					RaiseBreak(null, Level);
					OnCompleted();
				}

				void OnCompleted()
				{
				}
			}
			
			/// <summary>
			/// When a handler is subscribed its result wins; otherwise the base count is used.
			/// </summary>
			public override int GetCurrentPossibleDamageCount() => RequestCurrentPossibleDamageCount?.Invoke(this) ?? base.GetCurrentPossibleDamageCount();

			protected override void PrepareForRender(ILayeredRenderer renderer, Vector2 cellPosition, Vector2 cellOffset, Vector2 cellSize, Vector2 scaleFactor, Color4 color)
			{
				base.PrepareForRender(renderer, cellPosition, cellOffset, cellSize, scaleFactor, color);
				// Moves the extra scale from the whole visual onto the content widget: with
				// AdditionalScale 2, the visual's scale is halved and the content's scale is set
				// to 2.
				Visual.Scale /= AdditionalScale;
				content.Scale = AdditionalScale;
			}
		}
	}
}
