/*
 * Keeps the owner node's "HealthMode" animation on the marker that matches the player's health
 * mode. While the owner is in game, changes from PlayerHealth and from the two transitional-number
 * ids each recompute the mode. The mode is stored through a fill-state helper, which calls
 * FillState to run the matching marker. When the owner leaves the game, the subscriptions are
 * dropped and the helper is stopped.
 */
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.TransitionalView;
using Lime;
using System;
using Yuzu;

namespace Robot.Layer3.Common.Player
{
	[TangerineRegisterComponent]
	[TangerineMenuPath("Player/")]
	[TangerineTooltip("Нужен для запуска маркера в HealthMode анимации в зависимости от состояния жизний.\n\nIt is needed to trigger the marker in HealthMode animation depending on the state of lives.")]
	public class PlayerHealthStateComponent : CitronComponent<PlayerHealthStateComponent>
	{
		[YuzuMember]
		[TangerineStaticProperty]
		public string HealthTransitionId { get => healthTransitionId; [Obsolete("Yuzu Only")] set => healthTransitionId = value; }
		[YuzuMember]
		[TangerineStaticProperty]
		public string InfinityHealthTimerTransitionId { get => infinityHealthTimerTransitionId; [Obsolete("Yuzu Only")] set => infinityHealthTimerTransitionId = value; }

		/// <summary>
		/// Written only through fillStateHelper.SetField, so the helper can react when the value
		/// changes.
		/// </summary>
		PlayerHealth.ModeType mode;
		string healthTransitionId = "Health";
		string infinityHealthTimerTransitionId = "InfinityHealthTime";
		FillStateHelper fillStateHelper;
		TransitionalNumberManager.ISubscription onInfinitySubscription;
		TransitionalNumberManager.ISubscription onHealthSubscription;

		public PlayerHealthStateComponent()
		{
			fillStateHelper = new FillStateHelper(
				false,
				true,
				false,
				onFillState: FillState
			);
		}

		protected override void OnInGameOwnerChanged()
		{
			base.OnInGameOwnerChanged();

			if (Owner.IsInGame())
			{
				PlayerHealth.Instance.Subscribe(OnPlayerChanged);
				// The ids are read once, here, so changing either property later does not move
				// these subscriptions.
				onInfinitySubscription = TransitionalNumberManager.Instance.Subscribe(InfinityHealthTimerTransitionId, OnPlayerChanged);
				onHealthSubscription = TransitionalNumberManager.Instance.Subscribe(HealthTransitionId, OnPlayerChanged);
				fillStateHelper.Start();
			}
			else
			{
				PlayerHealth.Instance.Unsubscribe(OnPlayerChanged);
				// Null-conditional because these subscriptions are null until the owner has first
				// been in game.
				onInfinitySubscription?.Dispose();
				onHealthSubscription?.Dispose();
				fillStateHelper.Stop();
			}
		}

		void OnPlayerChanged()
		{
			fillStateHelper.SetField(ref mode, PlayerHealth.Instance.CalculateMode(true, InfinityHealthTimerTransitionId, HealthTransitionId));
		}

		void FillState(bool animated)
		{
			// A mode outside these four cases runs no marker, but the rewind below still applies.
			switch (mode)
			{
				case PlayerHealth.ModeType.Empty: Owner.TryRunAnimation("Empty", "HealthMode"); break;
				case PlayerHealth.ModeType.NotFull: Owner.TryRunAnimation("NotFull", "HealthMode"); break;
				case PlayerHealth.ModeType.Full: Owner.TryRunAnimation("Full", "HealthMode"); break;
				case PlayerHealth.ModeType.Infinity: Owner.TryRunAnimation("Infinity", "HealthMode"); break;
			}

			// On a non-animated fill, the animation is rewound with triggers always invoked
			// instead of being left to play.
			if (!animated &&
				Owner.Animations.TryFind("HealthMode", out Animation contentAnimation))
			{
				contentAnimation.Rewind(1.0f, AnimationExtensions.TriggersInvocationMode.InvokeAlways);
			}
		}
	}
}
