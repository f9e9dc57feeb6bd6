/*
 * Applies deferred bundle updates from the scene: while the owning node is in game, every change
 * reported by the bundle manager raises this component's animated-property notification, and
 * whenever an animation pass reaches OnAnimated with Enabled set, all pending updates are applied.
 * The subscription lives only while the owner is in game and is dropped as soon as it leaves.
 */
using System.Collections.Generic;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.BundleManager
{
	[TangerineRegisterComponent]
	[TangerineMenuPath("Asset Bundle/")]
	[TangerineTooltip(
		"Компонент необходим для применение отложенных скаченных обновлений. Не все обвновления применяются сразу,\n" +
		"некоторые применяются только когда игрок этого не заметит, например, при переходах между активити." +
		"\n\n" +
		"The component is required to apply deferred downloaded updates. Not all updates are applied immediately,\nsome are applied only when the player does not notice it, for example, during transitions between activities.")]
	public class AssetBundleApplyPendingComponent : CitronComponent<AssetBundleApplyPendingComponent>
	{
		/// <summary>
		/// Holds the bundle-change subscription taken while the owner is in game; null otherwise.
		/// </summary>
		private ISubscription bundlesSubscription;
		private bool enabled;

		[YuzuMember]
		public bool Enabled
		{
			get => enabled;
			[System.Obsolete("Yuzu Only")]
			set => SetAnimatedField(ref enabled, value);
		}

		/// <summary>
		/// Runs on every in-game change of the owner, so it must both take and release the
		/// subscription; the early return keeps an in-game owner from unsubscribing right after
		/// subscribing.
		/// </summary>
		protected override void OnInGameOwnerChanged()
		{
			base.OnInGameOwnerChanged();

			if (Owner?.IsInGame() is true)
			{
				AssetBundleManager.Instance?.BundleChanged.Subscribe(ref bundlesSubscription, null, delegate (IEnumerable<string> _)
				{
					NotifyAnimatedPropertyChanged();
				});
				return;
			}

			// Clearing the field after unsubscribing lets a later re-entry into the game subscribe
			// afresh.
			bundlesSubscription?.Unsubscribe();
			bundlesSubscription = null;
		}

		protected override void OnAnimated()
		{
			base.OnAnimated();

			// Enabled is only written through the animated setter, so applying happens on
			// animation passes rather than every frame.
			if (Enabled)
			{
				AssetBundleManager.Instance.ApplyPending();
			}
		}
	}
}
