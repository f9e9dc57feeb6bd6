/*
 * Yuzu-loaded settings for the hammer power-up. They extend the shared power-up settings with
 * board and hit effect ids, the hit animation and its start and hit markers, and a falling-lock
 * time for the start cell. The setters are marked Obsolete, so any caller other than the
 * deserializer gets a compiler warning.
 */
using System;
using Yuzu;

namespace Match3.Game.Common.Components.PowerUps.Settings
{
	public class HammerSettings : PowerUpSettings
	{
		private string boardEffectId;
		private string hitEffectId;
		private string hitAnimationId;
		private string hitStartMarkerId;
		private string hitMarkerId;
		private float startCellLockFallingTime;

		[YuzuMember]
		public string BoardEffectId { get => boardEffectId; [Obsolete("Yuzu Only")] set => boardEffectId = value; }

		[YuzuMember]
		public string HitEffectId { get => hitEffectId; [Obsolete("Yuzu Only")] set => hitEffectId = value; }

		[YuzuMember]
		public string HitAnimationId { get => hitAnimationId; [Obsolete("Yuzu Only")] set => hitAnimationId = value; }

		[YuzuMember]
		public string HitStartMarkerId	{ get => hitStartMarkerId; [Obsolete("Yuzu Only")] set => hitStartMarkerId = value; }

		[YuzuMember]
		public string HitMarkerId { get => hitMarkerId; [Obsolete("Yuzu Only")] set => hitMarkerId = value; }

		[YuzuMember]
		public float StartCellLockFallingTime { get => startCellLockFallingTime; [Obsolete("Yuzu Only")] set => startCellLockFallingTime = value; }
	}
}
