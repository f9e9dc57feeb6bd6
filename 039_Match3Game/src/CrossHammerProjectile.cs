/*
 * Builds and starts the cross hammer power-up projectile, with all of its timing and animation
 * names taken from the global cross hammer settings. GetDurations gives the phase times for the
 * projectile's length, and TryRun places the visual and starts two animations, one for its
 * direction and one for its length. Both methods look up the same optional board speed factor,
 * keyed by axis and pace. When a factor exists, the durations are divided by it and the visual is
 * sped up by it, so the timing and the playback stay in step.
 */
using Cyvinix.Core1.Common;
using Lime;
using Match3.Game.Common;
using Match3.Game.Common.Components.PowerUps.Settings;

namespace Match3.Game
{
	public class CrossHammerProjectile : Projectile
	{
		public CrossHammerProjectile(Widget visual, int length, Direction direction)
			: base(visual, length, direction)
		{
			Visual.Layer = BoardLayerResolver.Resolve(BoardLayer.LineBonusProjectiles);
		}

		public override float[] GetDurations(bool isFast)
		{
			// Phase times depend only on Length here; unlike the line projectile, Direction and
			// isFast do not pick a different table.
			float[] times = Match3GlobalEnvironment
				.Instance
				.PowerUpsConfig
				.PowerUpsSettings
				.CrossHammer
				.GetProjectileTime(Length);

			if (!TryGetSpeedFactor(isFast, out var speedFactor))
			{
				return times;
			}

			// Dividing speeds the projectile up, so with a factor of 2 the times {0.4, 0.2} become
			// {0.2, 0.1}; the array is changed in place and then returned.
			for (int i = 0; i < times.Length; i++)
			{
				times[i] /= speedFactor;
			}

			return times;
		}

		public override bool TryRun(Vector2 position, bool isFast, out Animation animation)
		{
			CrossHammerSettings settings = Match3GlobalEnvironment.Instance.PowerUpsConfig.PowerUpsSettings.CrossHammer;

			string animationGroup = settings.ProjectileAnimationDirectionId;
			// The direction animation's marker is the enum name, such as "Right", so the scene
			// must have a marker with that exact name.
			string animationId = Direction.ToString();

			// The speed factor is applied before any animation starts, so both the direction and
			// the mode animation play at the scaled rate.
			if (TryGetSpeedFactor(isFast, out var speedFactor))
				BoardSpeedFactors.ApplyToVisual(Visual, speedFactor);
			
			Visual.Position = position;

			if (!Visual.TryRunAnimation(animationId, animationGroup, 0))
			{
				Log.Instance.Error($"Animation with id {animationGroup} or marker {animationId} is missed");
				animation = null;
				return false;
			}

			string modeAnimationGroup = settings.ProjectileAnimationModeId;

			if (!Visual.Animations.TryFind(modeAnimationGroup, out var modeAnimation))
			{
				Log.Instance.Error($"Animation with id {modeAnimationGroup} is missed");
				animation = null;
				return false;
			}

			// The marker name is the configured prefix followed by the length, so Length 3 needs a
			// marker ending in "3".
			string modeAnimationId = settings.ProjectileStartMarkerId + Length;

			if (!modeAnimation.TryRun(modeAnimationId, 0))
			{
				Log.Instance.Error($"Marker with id {modeAnimationId} is missed");
				animation = null;
				return false;
			}

			// The caller gets the mode animation, not the direction one, so it follows the
			// length-dependent run.
			animation = modeAnimation;
			return true;
		}

		/// <summary>
		/// The lookup keys are the axis ("Horizontal" or "Vertical"), "CrossHammer" and "Fast" or
		/// "Normal"; false means no factor is set and the durations stay as configured.
		/// </summary>
		private bool TryGetSpeedFactor(bool isFast, out float factor)
		{
			return BoardSpeedFactors.TryGet
				( out factor
				, DirectionHelpers.IsHorizontal(Direction) ? "Horizontal" : "Vertical"
				, "CrossHammer"
				, isFast ? "Fast" : "Normal");
		}
	}
}
