/*
 * Yuzu-loaded settings for the swapper power-up. They hold ids for the board effect, the highlight
 * effect with its start and stop markers, and the projectile effect with its animation and start
 * marker. They also name the path and container inside that projectile effect. Swapper reads all
 * of them while highlighting the first chosen cell and flying the two items.
 */
using System;
using Yuzu;

namespace Match3.Game.Common.Components.PowerUps.Settings
{
	public class SwapperSettings : PowerUpSettings
	{
		private string boardEffectId;
		private string highlightEffectId;
		private string highlightStartMarkerId;
		private string highlightStopMarkerId;
		private string projectileEffectId;
		private string projectileAnimationModeId;
		private string projectileStartMarkerId;
		private string pathId;
		private string containerId;

		[YuzuMember]
		public string BoardEffectId { get => boardEffectId; [Obsolete("Yuzu Only")] set => boardEffectId = value; }

		[YuzuMember]
		public string HighlightEffectId { get => highlightEffectId; [Obsolete("Yuzu Only")] set => highlightEffectId = value; }

		[YuzuMember]
		public string HighlightStartMarkerId { get => highlightStartMarkerId; [Obsolete("Yuzu Only")] set => highlightStartMarkerId = value; }

		[YuzuMember]
		public string HighlightStopMarkerId { get => highlightStopMarkerId; [Obsolete("Yuzu Only")] set => highlightStopMarkerId = value; }

		[YuzuMember]
		public string ProjectileEffectId { get => projectileEffectId; [Obsolete("Yuzu Only")] set => projectileEffectId = value; }

		[YuzuMember]
		public string ProjectileAnimationModeId {
			get => projectileAnimationModeId; [Obsolete("Yuzu Only")] set => projectileAnimationModeId = value; }

		[YuzuMember]
		public string ProjectileStartMarkerId { get => projectileStartMarkerId; [Obsolete("Yuzu Only")] set => projectileStartMarkerId = value; }

		/// <summary>
		/// PathId names the reference in the projectile effect that receives the flight path
		/// between the two cells; ContainerId names the widget that holds the flying item clone,
		/// and without it no projectile is made.
		/// </summary>
		[YuzuMember]
		public string PathId { get => pathId; [Obsolete("Yuzu Only")] set => pathId = value; }
		[YuzuMember]
		public string ContainerId { get => containerId; [Obsolete("Yuzu Only")] set => containerId = value; }
	}
}
