/*
 * Plans a kite's flight as spline keys on the kite widget's position animator, and optionally its
 * rotation animator. RebuildSpline runs a step-by-step force simulation from the start toward the
 * target inside the given bounds and keeps every fourth state as a keyframe. It writes keys two
 * frames apart and spreads a correction so the last key lands exactly on the target. A later call
 * retargets mid-flight: keys after the current animation frame are dropped, the simulation
 * continues from the last kept state, and new keys are appended. The End marker follows the last
 * key, and IsAlmostLanded tests the frame just before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.Extensions;
using Lime;
using Match3.Game.Extensions;

namespace Match3.Game.Common
{
	internal class KiteFlyData
	{
		/// <summary>
		/// One simulated state; memberwise cloning copies every field because all of them are value
		/// types.
		/// </summary>
		class KeyframeData : ICloneable
		{
			public Vector2 Position;
			public Vector2 Velocity;
			public float Angle;
			public float TargetAttractionForce;
			public float SelfAccelerationForce;
			public float StartSideOffsetForce;
			
			public KeyframeData(Vector2 position, Vector2 velocity, float startSideOffsetForce)
			{
				Position = position;
				Velocity = velocity;
				Angle = velocity.Atan2Deg;
				// Starts at full strength and loses dt on each step until it reaches zero.
				SelfAccelerationForce = 1;
				StartSideOffsetForce = startSideOffsetForce;
			}

			public KeyframeData Clone() => (KeyframeData) MemberwiseClone();
			
			object ICloneable.Clone() => Clone();
		}
		
		const string PositionPropertyPath = nameof(Widget.Position);
		const string RotationPropertyPath = nameof(Widget.Rotation);

		static KiteBonusSettings KiteSettings => Match3GlobalEnvironment.Instance.BonusConfig.KiteSettings;

		/// <summary>
		/// Stored simulation samples. Index i matches position key i, and TrimRemainingPoint relies
		/// on that match when it removes entries from both lists.
		/// </summary>
		readonly List<KeyframeData> keyframes;
		readonly KiteBonusSettings.TakeoffSettings takeoff;
		/// <summary>
		/// Per-key offsets added to the simulated positions so the path ends at the exact target.
		/// </summary>
		readonly List<Vector2> positionOffsets;
		readonly Widget flyWidget;
		readonly Widget kiteContainerGroup;
		readonly Widget shadowContainer;
		readonly Animator<Vector2> positionAnimator;
		readonly Animator<float> rotationAnimator;
		readonly Marker mainStartMarker;
		/// <summary>
		/// Frame of the last written key, copied into the End marker.
		/// </summary>
		int stopMarkerFrame;
		
		public bool IsAlmostLanded => flyWidget.DefaultAnimation.Frame == stopMarkerFrame - 1;

		public IntVector2 Source { get; }
		public IntVector2 Target { get; private set; }
		
		public ItemKind WithBonus { get; }
		public bool WithButter { get; }
		public DamageReason HitReason { get; }
		public bool CanRetarget { get; set; }
		public bool FlyToMechanicCenter => WithBonus.IsBonus()
			? KiteSettings.FlyToMechanicCenterWhenWithBonus
			: KiteSettings.FlyToMechanicCenterWhenSingle;

		/// <summary>
		/// Clears any keys already on the container's animators so only simulated keys remain. The
		/// rotation animator is fetched only when LookTowardMoveDirection is set; otherwise it
		/// stays null, and every rotation use is null-conditional.
		/// </summary>
		public KiteFlyData(IntVector2 source, Widget kiteFlyWidget, ItemKind withBonus,
			bool withButter, DamageReason hitReason, KiteBonusSettings.TakeoffSettings takeoffSettings)
		{
			keyframes = new List<KeyframeData>();
			takeoff = takeoffSettings;
			positionOffsets = new List<Vector2>();
			
			flyWidget = kiteFlyWidget;
			kiteContainerGroup = flyWidget["KiteContainerGroup"];
			shadowContainer = flyWidget["ShadowContainer"];
			
			positionAnimator = GetAnimator<Vector2>(kiteContainerGroup, PositionPropertyPath);
			positionAnimator?.Keys.Clear();
			if (KiteSettings.LookTowardMoveDirection) {
				rotationAnimator = GetAnimator<float>(kiteContainerGroup, RotationPropertyPath);
				rotationAnimator?.Keys.Clear();
			}
			mainStartMarker = flyWidget.DefaultAnimation.Markers["Start1"];
			
			Source = source;
			WithBonus = withBonus;
			WithButter = withButter;
			HitReason = hitReason;
			CanRetarget = true;
		}

		public void RebuildSpline(Frame frame, Rectangle bounds, IntVector2 targetCoordinate,
			Vector2 startPosition, Vector2 targetPosition)
		{
			int startFrame;
			int startIndex = 0;

			int keyCount = keyframes.Count;
			// On the first build, simulate with the takeoff leaning and start numbering after the
			// Start1 marker plus the take-off time.
			if (keyCount == 0) {
				SimulateKiteMovement(bounds, startPosition, targetPosition, takeoff.Leaning);
				float takeOffSeconds = KiteSettings.TakeOffTime;
				startFrame = mainStartMarker.Frame + AnimationUtils.SecondsToFrames(takeOffSeconds);
			} else {
				// On a retarget, drop keys past the playhead, simulate with no leaning, and
				// continue from the last kept key's frame.
				TrimRemainingPoint();
				SimulateKiteMovement(bounds, startPosition, targetPosition, 0);
				startIndex = positionAnimator.Keys.Count;
				startFrame = positionAnimator.Keys[^1].Frame;
			}
			
			int endIndex = keyframes.Count;
			// With fewer than two samples nothing is written, and Target, End and the shadow are
			// left unchanged.
			if (endIndex < 2) {
				return;
			}
			
			// The simulation stops within the arrival radius rather than on the target, so this is
			// the remaining gap to blend in.
			Vector2 offset = targetPosition - keyframes[^1].Position;
			RebuildOffsets(positionOffsets, startIndex, endIndex, offset);

			var transitionToKite = frame.CalcTransitionToSpaceOf(kiteContainerGroup.ParentWidget);
			for (int i = startIndex; i < endIndex; i++) {
				// Keys are placed two frames apart, for example 40, 42, 44 after a start frame of
				// 38.
				startFrame += 2;
				Vector2 position = transitionToKite.TransformVector(
					keyframes[i].Position + positionOffsets[i]);
				positionAnimator.Keys.Add(startFrame, position, KeyFunction.Spline);
				rotationAnimator?.Keys.Add(startFrame, keyframes[i].Angle, KeyFunction.Spline);
			}
			// The key lists were edited directly, so the animators' cached values are reset.
			positionAnimator.ResetCache();
			rotationAnimator?.ResetCache();

			Marker endMarker = flyWidget.DefaultAnimation.Markers["End"];
			// Shadow setup happens only on the first successful build. The Updated handler copies
			// the kite's position and rotation each update. The speed divides the authored End
			// frame by the last key frame, read before End is moved: an End of 60 with a last key
			// at 120 gives 0.5.
			if (keyCount == 0) {
				Widget shadowWidget = shadowContainer["Shadow"];
				shadowWidget.RunAnimation(ShadowMarkerId(WithBonus));
				shadowContainer.Updated += _ => {
					shadowContainer.Position = kiteContainerGroup.Position;
					shadowWidget.Rotation = kiteContainerGroup.Rotation;
				};
				shadowContainer.AnimationSpeed = (float)endMarker.Frame / startFrame;
			}
			
			stopMarkerFrame = startFrame;
			endMarker.Frame = stopMarkerFrame;
			Target = targetCoordinate;

			// Resizes the list to totalCount, then blends linearly from the offset already stored
			// at the start index to offsetTo. A start index beyond the old length falls back to
			// the last existing entry. Example: start 0 and total 5 give t = 0, 0.25, 0.5, 0.75,
			// 1. With fewer than three entries in range, only the last offset is set.
			void RebuildOffsets(List<Vector2> offsets, int startFromIndex, int totalCount, Vector2 offsetTo)
			{
				int currentLength = offsets.Count;
				if (totalCount > currentLength) {
					offsets.AddCount(totalCount - currentLength);
				} else {
					offsets.Reduce(totalCount);
				}
				
				if (currentLength > 0 && startFromIndex >= currentLength) {
					startFromIndex = currentLength - 1;
				}

				int range = totalCount - startFromIndex;
				if (range < 3) {
					offsets[^1] = offsetTo;
					return;
				}

				Vector2 offsetFrom = offsets[startFromIndex];
				for (int i = startFromIndex; i < totalCount; i++) {
					float t = (i - startFromIndex) / (range - 1f);
					offsets[i] = offsetTo * t + offsetFrom * (1 - t);
				}
			}
			
			string ShadowMarkerId(ItemKind itemKind)
			{
				return itemKind switch {
					ItemKind.HorizontalBomb => "HorizontalLine",
					ItemKind.VerticalBomb => "VerticalLine",
					ItemKind.AreaBomb => "Bomb",
					_ => "Normal"
				};
			}
		}

		/// <summary>
		/// Maps the keys back from the kite parent space into frame space with the inverse
		/// transform, then draws a 15x15 sprite at each key and a 2.5-wide line to the next one.
		/// </summary>
		public void RenderFlyPoints(Frame frame, ITexture pointTexture)
		{
			var pointSize = new Vector2(15, 15);
			var color = Color4.White;
			var transform = frame.CalcTransitionToSpaceOf(kiteContainerGroup.ParentWidget).CalcInversed();
			List<Vector2> points = positionAnimator.Keys.Select(key => transform.TransformVector(key.Value)).ToList();
			int count = points.Count;
			for (int i = 0; i < count; i++) {
				Vector2 point = points[i];
				if (i + 1 < count) {
					RendererWrapper.Current.DrawLine(point, points[i + 1], color, 2.5f);
				}
				RendererWrapper.Current.DrawSprite(pointTexture, color, point - pointSize / 2, pointSize, Vector2.Zero, Vector2.One);
			}
		}

		/// <summary>
		/// Keeps the first key at or after the current animation frame and everything before it.
		/// Example: keys at 20, 22, 24, 26 with the frame at 23 keep index 2 (frame 24) and remove
		/// frame 26. If no key qualifies, nothing is removed.
		/// </summary>
		void TrimRemainingPoint()
		{
			int trimAfterFrame = flyWidget.DefaultAnimation.Frame;
			int lastRelevantKeyIndex = positionAnimator.Keys.FindIndex(keyframe => keyframe.Frame >= trimAfterFrame);
			if (lastRelevantKeyIndex < 0) {
				return;
			}

			for (int i = keyframes.Count - 1; i > lastRelevantKeyIndex; i--) {
				keyframes.RemoveAt(i);
				positionAnimator.Keys.RemoveAt(i);
				rotationAnimator?.Keys.RemoveAt(i);
			}
		}

		void SimulateKiteMovement(Rectangle bounds, Vector2 startPos, Vector2 endPos, float leaning)
		{
			// Example: a FlyTimeFactor of 1 gives dt = 1/60, so self-acceleration fades out after
			// 60 steps.
			float dt = KiteSettings.FlyTimeFactor / 60f;
			float minVelocitySq = KiteSettings.FlyMinVelocity * KiteSettings.FlyMinVelocity;
			float maxVelocitySq = KiteSettings.FlyMaxVelocity * KiteSettings.FlyMaxVelocity;
			
			// The first call seeds the start state, with a sideways force of twice the leaning.
			if (keyframes.Count == 0) {
				Vector2 startVelocity = Vector2.RotateDeg(Vector2.Right * KiteSettings.FlyStartVelocity, -90);
				keyframes.Add(new KeyframeData(startPos, startVelocity, 2 * leaning));
			}

			// The loop advances a clone so stored keyframes stay snapshots. previousKeyCount lets
			// the arrival check count how many samples this call added.
			var data = keyframes[^1].Clone();
			int stepCounter = 0;
			int previousKeyCount = keyframes.Count;
			Vector2 force;
			while (true) {
				// The pull toward the target only starts growing once the sideways force has
				// dropped below 1.
				if (data.StartSideOffsetForce < 1) {
					data.TargetAttractionForce += dt * KiteSettings.AttractionToTarget;
				}

				data.SelfAccelerationForce = Math.Max(data.SelfAccelerationForce - dt, 0);
				force = 20f * data.SelfAccelerationForce * data.Velocity.Normalized;
				data.Velocity += force;

				// While positive, the force pushes at 90 degrees to the velocity and decays by
				// 1.8*dt per step.
				data.StartSideOffsetForce -= dt * 1.8f;
				if (data.StartSideOffsetForce > 0) {
					Vector2 startSideVector = Vector2.RotateDeg(data.Velocity.Normalized, 90);
					force = 40 * data.StartSideOffsetForce * startSideVector;
					data.Velocity += force;
				}
				
				force = endPos - data.Position;

				// t is the distance divided by 150, clamped to 0..1, and it blends the limit
				// between 160 and 80 degrees.
				float angleLimit = ((force.Length / 150f).Clamp(0, 1)).Lerp(160f, 80f);
				float angleBetween = Vector2.AngleDeg(data.Velocity, force);
				// Rotates the pull so it lies at most angleLimit degrees from the velocity, so the
				// kite turns instead of reversing.
				if (angleBetween < -angleLimit) {
					force = Vector2.RotateDeg(force, -angleLimit - angleBetween);
				} else if (angleBetween > angleLimit) {
					force = Vector2.RotateDeg(force, angleLimit - angleBetween);
				}
				// The pull's length is 300 plus half the distance, times the squared attraction
				// capped at 1. An attraction of 0.5 gives a factor of 0.25, and 0 gives no pull.
				force = force.Normalized * (300 + force.Length * 0.5f) * data.TargetAttractionForce.Min(1).Sqr();
				data.Velocity += force;
				
				// Within 20 degrees of the target, adds a sideways push weighted by the angle's
				// sign; for example, 10 degrees gives 0.5 * 50 = 25.
				if (angleBetween.Abs() < 20) {
					Vector2 eliminateAngleVector = Vector2.RotateDeg(data.Velocity.Normalized, 90);
					force = Mathf.Sign(angleBetween) * (1 - angleBetween.Abs() / 20) * 50 * eliminateAngleVector;
					data.Velocity += force;
				}
				
				// Outside the bounds, pushes back in proportion to the overshoot, plus a constant
				// 10 toward the inside.
				if (data.Position.X < bounds.Left) {
					data.Velocity.X += (bounds.Left - data.Position.X) * KiteSettings.EscapeBorder + 10;
				}
				if (data.Position.X > bounds.Right) {
					data.Velocity.X += (bounds.Right - data.Position.X) * KiteSettings.EscapeBorder - 10;
				}
				if (data.Position.Y < bounds.Top) {
					data.Velocity.Y += (bounds.Top - data.Position.Y) * KiteSettings.EscapeBorder + 10;
				}
				if (data.Position.Y > bounds.Bottom) {
					data.Velocity.Y += (bounds.Bottom - data.Position.Y) * KiteSettings.EscapeBorder - 10;
				}

				force = KiteSettings.AttractionToCenter * (bounds.Center - data.Position);
				data.Velocity += force;
				
				float sqrLength = data.Velocity.SqrLength;
				if (sqrLength < minVelocitySq) {
					data.Velocity = data.Velocity.Normalized * KiteSettings.FlyMinVelocity;
				} else if (sqrLength > maxVelocitySq) {
					data.Velocity = data.Velocity.Normalized * KiteSettings.FlyMaxVelocity;
				}
				
				data.Position += data.Velocity * dt;
				
				// Stores every fourth step. The angle is then shifted by 360 until it lies within
				// 180 of the previous one, so the rotation spline never spins the long way: after
				// 170, a raw -170 becomes 190.
				if ((++stepCounter & 3) == 0) {
					keyframes.Add(data.Clone());
					float angle = data.Velocity.Atan2Deg;
					while ((angle - data.Angle).Abs() > 180) {
						if (angle > data.Angle) {
							angle -= 360;
						} else {
							angle += 360;
						}
					}
					data.Angle = angle;
				}
				
				// Outside the arrival radius, the simulation keeps stepping.
				float distanceToTarget = (data.Position - endPos).Length;
				if (distanceToTarget > LogicBoard.fCellSize * KiteSettings.AttractionToTarget) {
					continue;
				}
				
				// Arrival only ends the loop if the attraction has reached 0.4 and at least three
				// samples were added. Otherwise the pull resets to 0 and the kite flies on.
				if (data.TargetAttractionForce < 0.4f || keyframes.Count - previousKeyCount < 3) {
					data.TargetAttractionForce = 0;
				} else {
					break;
				}
			}
		}

		/// <summary>
		/// The 'as' cast yields null when the stored animator has a different value type.
		/// </summary>
		internal static Animator<T> GetAnimator<T>(IAnimationHost host, string propertyPath)
		{
			return host.Animators[propertyPath, null] as Animator<T>;
		}
	}
}
