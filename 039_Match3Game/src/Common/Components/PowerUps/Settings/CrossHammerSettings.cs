/*
 * Yuzu-loaded settings for the cross-hammer power-up. They hold effect, animation and marker ids,
 * falling-lock times, behaviour flags, and a table of projectile timers keyed by projectile size
 * in cells. The setters carry Obsolete, so any caller other than the deserializer gets a compiler
 * warning (an error for ProjectileSettings). GetProjectileTime always hands back an array with at
 * least the requested number of timers, logging when the table disagrees. GetProjectileBounds
 * reports the smallest and largest configured sizes.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common;
using Lime;
using Match3.Game.Extensions;
using Yuzu;

namespace Match3.Game.Common.Components.PowerUps.Settings
{
	public class CrossHammerSettings : PowerUpSettings
	{
		private string boardEffectId;
		private string hitEffectId;
		private string hitAnimationId;
		private string hitStartMarkerId;
		private string hitMarkerId;
		private float startCellLockFallingTime;
		private float damagedCellLockFallingTime;
		private string projectileEffectId;
		private string projectileAnimationModeId;
		private string projectileAnimationDirectionId;
		private string projectileStartMarkerId;
		private bool isProjectilePassThroughHardBrick;
		private bool isLongFlyMode;
		private bool cascadeFalling;

		[YuzuMember]
		public string BoardEffectId { get => boardEffectId; [Obsolete("Yuzu Only")] set => boardEffectId = value; }

		[YuzuMember]
		public string HitEffectId { get => hitEffectId; [Obsolete("Yuzu Only")] set => hitEffectId = value; }

		[YuzuMember]
		public string HitAnimationId { get => hitAnimationId; [Obsolete("Yuzu Only")] set => hitAnimationId = value; }

		[YuzuMember]
		public string HitStartMarkerId { get => hitStartMarkerId; [Obsolete("Yuzu Only")] set => hitStartMarkerId = value; }

		[YuzuMember]
		public string HitMarkerId { get => hitMarkerId; [Obsolete("Yuzu Only")] set => hitMarkerId = value; }

		[YuzuMember]
		public float StartCellLockFallingTime { get => startCellLockFallingTime; [Obsolete("Yuzu Only")] set => startCellLockFallingTime = value; }

		[YuzuMember]
		public float DamagedCellLockFallingTime { get => damagedCellLockFallingTime; [Obsolete("Yuzu Only")] set => damagedCellLockFallingTime = value; }

		[YuzuMember]
		public string ProjectileEffectId { get => projectileEffectId; [Obsolete("Yuzu Only")] set => projectileEffectId = value; }

		[YuzuMember]
		public string ProjectileAnimationModeId { get => projectileAnimationModeId; [Obsolete("Yuzu Only")] set => projectileAnimationModeId = value; }

		[YuzuMember]
		public string ProjectileAnimationDirectionId { get => projectileAnimationDirectionId; [Obsolete("Yuzu Only")] set => projectileAnimationDirectionId = value; }

		[YuzuMember]
		public string ProjectileStartMarkerId { get => projectileStartMarkerId; [Obsolete("Yuzu Only")] set => projectileStartMarkerId = value; }

		/// <summary>
		/// Maps a projectile size to its timer array; it starts empty, and its setter is Obsolete
		/// with error set, so code can only fill it through the dictionary.
		/// </summary>
		[YuzuMember]
		public Dictionary<int, float[]> ProjectileSettings { get; [Obsolete("Yuzu Only", true)] set; } = new Dictionary<int, float[]>();

		[YuzuMember]
		public bool IsProjectilePassThroughHardBrick
		{
			get => isProjectilePassThroughHardBrick; [Obsolete("Yuzu Only")] set => isProjectilePassThroughHardBrick = value;
		}

		[YuzuMember]
		public bool IsLongFlyMode { get => isLongFlyMode; [Obsolete("Yuzu Only")] set => isLongFlyMode = value; }

		[YuzuMember]
		public bool CascadeFalling { get => cascadeFalling; [Obsolete("Yuzu Only")] set => cascadeFalling = value; }

		/// <summary>
		/// Missing size: logs and returns zeros of length size. An entry at least size long is
		/// passed whole to Cloner.Clone, not cut down, so size 3 with [0.1, 0.2, 0.3, 0.4] keeps
		/// all four values.
		/// </summary>
		public float[] GetProjectileTime(int size)
		{
			if (!ProjectileSettings.TryGetValue(size, out var settings))
			{
				Log.Instance.Error($"Could not find timers for {size}-cell projectile size");
				return new float[size];
			}

			if (settings.Length >= size)
			{
				return Cloner.Clone(settings);
			}

			Log.Instance.Error("Timers array size does not corresponding to the projectile size");

			// A shorter entry is padded with zeros, e.g. size 4 with [0.1, 0.2] gives [0.1, 0.2,
			// 0, 0]; Math.Min here always equals settings.Length, because this branch is reached
			// only when Length < size.
			var result = new float[size];

			var copiedItems = Math.Min(size, settings.Length);
			Array.Copy(settings, result, copiedItems);

			return result;
		}

		public (int, int) GetProjectileBounds()
		{
			// The bounds come only from the keys, the sizes that have timers, not from the lengths
			// of the arrays.
			ProjectileSettings.Keys.MinMax(out var min, out var max);
			return (min, max);
		}
	}
}
