/*
 * Builds and starts the line bonus projectile, with its timing and animation names taken from the
 * global line bonus settings. GetDurations reads phase times for the length, direction and pace.
 * It divides them by the optional board speed factor for the "Line" key. TryRun applies that same
 * factor to the visual, places it, runs the direction animation and then starts a mode animation
 * at a marker built from the length. The mode animation is chosen by pace.
 */
using Cyvinix.Core1.Common;
using Lime;
using Match3.Game.Common;

namespace Match3.Game
{
	public class LineProjectile : Projectile
	{
		public LineProjectile(Widget visual, int length, Direction direction)
			: base(visual, length, direction)
		{
			Visual.Layer = BoardLayerResolver.Resolve(BoardLayer.LineBonusProjectiles);
		}

		public override float[] GetDurations(bool isFast)
		{
			// Unlike the cross hammer, the line table is keyed by Direction and isFast as well as
			// Length.
			float[] times = Match3GlobalEnvironment
				.Instance
				.BonusConfig
				.LineSettings
				.GetTime(Length, Direction, isFast);

			if (!TryGetSpeedFactor(isFast, out var speedFactor))
			{
				return times;
			}

			// With a factor of 1.5, a time of 0.3 becomes 0.2; the array is changed in place and
			// returned.
			for (int i = 0; i < times.Length; i++)
			{
				times[i] /= speedFactor;
			}

			return times;
		}

		public override bool TryRun(Vector2 position, bool isFast, out Animation animation)
		{
			LineBonusSettings settings = Match3GlobalEnvironment.Instance.BonusConfig.LineSettings;

			string animationGroup = settings.ProjectileAnimationDirectionId;
			string animationId = Direction.ToString();

			// The factor is set on the visual before any animation runs, so the playback matches
			// the times that GetDurations returned.
			if (TryGetSpeedFactor(isFast, out var speedFactor))
				BoardSpeedFactors.ApplyToVisual(Visual, speedFactor);
			
			Visual.Position = position;

			if (!Visual.TryRunAnimation(animationId, animationGroup, 0))
			{
				Log.Instance.Error($"Animation with id {animationGroup} or marker {animationId} is missed");
				animation = null;
				return false;
			}

			// Fast runs use a separate mode animation group, so fast and normal projectiles can
			// have different clips as well as different speeds.
			string modeAnimationGroup = isFast
				? settings.ProjectileAnimationFastModeId
				: settings.ProjectileAnimationModeId;

			if (!Visual.Animations.TryFind(modeAnimationGroup, out var modeAnimation))
			{
				Log.Instance.Error($"Animation with id {modeAnimationGroup} is missed");
				animation = null;
				return false;
			}

			// The marker name is the start prefix followed by the length, so Length 5 needs a
			// marker ending in "5".
			string modeAnimationId = settings.ProjectileStartMarkerId + Length;

			if (!modeAnimation.TryRun(modeAnimationId, 0))
			{
				Log.Instance.Error($"Marker with id {modeAnimationId} is missed");
				animation = null;
				return false;
			}

			// The caller gets the mode animation, since that is the one whose run depends on
			// length and pace.
			animation = modeAnimation;
			return true;
		}

		private bool TryGetSpeedFactor(bool isFast, out float factor)
		{
			return BoardSpeedFactors.TryGet
				( out factor
				, DirectionHelpers.IsHorizontal(Direction) ? "Horizontal" : "Vertical"
				, "Line"
				, isFast ? "Fast" : "Normal");
		}
	}
}
