/*
 * Drives a 2D camera by scaling and moving a target widget supplied by a delegate. Update first
 * raises the zoom so the view never shows more than the target, then clamps the position so the
 * view stays inside the target, then writes scale and position onto the widget and copies its
 * size, position, scale and pivot to locked surrogate widgets. SmoothCameraHelper eases position
 * and zoom between two values over a fixed time and signals when it finishes.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Exception = System.Exception;

namespace Cyvinix.Core1.Common.Camera
{
	public class Camera
	{
		private readonly IViewportProvider viewportProvider;
		private readonly Func<Widget> targetWidgetProvider;
		private readonly Widget dummyTargetWidget;

		public Vector2 ViewportSize => viewportProvider.ViewportSize;

		/// <summary>
		/// Visible area in target units, e.g. an 800x600 viewport at zoom 2 shows 400x300.
		/// </summary>
		public Vector2 FrustumSize => viewportProvider.ViewportSize / Zoom;

		public Vector2 Position { get; set; }

		public float Zoom { get; set; }

		public LockHelper<Widget> SurrogateWidgetLocker { get; }

		private readonly HashSet<Widget> surrogates = new HashSet<Widget>();

		public Camera(Func<Widget> targetWidgetProvider, IViewportProvider viewportProvider)
		{
			this.viewportProvider = viewportProvider;
			this.targetWidgetProvider = targetWidgetProvider;

			Zoom = 1f;
			// Locking a widget registers it as a surrogate and syncs it at once; unlocking only
			// stops further syncing.
			SurrogateWidgetLocker = new LockHelper<Widget>(OnSurrogateWidgetsLocked, OnSurrogateWidgetUnlocked);

			dummyTargetWidget = new Widget { Size = Vector2.One };
		}

		private void OnSurrogateWidgetsLocked(Widget surrogate)
		{
			surrogates.Add(surrogate);
			SynchronizeSurrogates();
		}

		private void OnSurrogateWidgetUnlocked(Widget surrogate)
		{
			surrogates.Remove(surrogate);
		}

		public Vector2 CalcGlobalCenter()
		{
			var widget = GetTargetWidget();

			// Position is measured from the target's pivot point, so pivot times size turns it
			// into a local point before the world transform.
			return (Position + widget.Pivot * widget.Size) * widget.LocalToWorldTransform;
		}

		public Matrix32 CalcGlobalToLocalTransform()
		{
			var widget = GetTargetWidget();

			// Reverses the world transform, then shifts so the camera point becomes the origin.
			return widget.LocalToWorldTransform.CalcInversed() * Matrix32.Translation(-(Position + widget.Pivot * widget.Size));
		}

		public Matrix32 CalcTargetToLocalTransform()
		{
			var widget = GetTargetWidget();

			return Matrix32.Translation(-(Position + widget.Pivot * widget.Size));
		}

		public Matrix32 CalcLocalToTargetTransform()
		{
			var widget = GetTargetWidget();

			return Matrix32.Translation(Position + widget.Pivot * widget.Size);
		}

		public void Update()
		{
			var targetWidget = GetTargetWidget();

			if (targetWidget == dummyTargetWidget)
			{
				return;
			}

			var targetSize = targetWidget.Size;
			// Bounds are relative to the pivot: pivot (0.5, 0.5) and size 1000x800 give (-500,
			// -400) to (500, 400).
			var targetTopLeft = -targetWidget.Pivot * targetSize;
			var targetBounds = new Rectangle(targetTopLeft, targetTopLeft + targetSize);

			// Zoom is corrected first because FrustumSize is read again afterwards and shrinks
			// with the corrected zoom.
			CorrectZoom(targetBounds, FrustumSize);
			CorrectPosition(targetBounds, FrustumSize);

			targetWidget.Scale = new Vector2(Zoom);
			// Places the camera point at the viewport centre in the scaled widget.
			targetWidget.Position = ViewportSize / 2 - Position * Zoom;

			SynchronizeSurrogates();
		}

		private void CorrectPosition(Rectangle targetBounds, Vector2 frustumSize)
		{
			var halfFrustumSize = frustumSize * 0.5f;
			var correctedPosition = Position;

			// A frustum at least as wide as the target centres on it; otherwise an edge past the
			// bounds is pulled back by half the frustum, e.g. bounds from -500 to 500, frustum 400
			// and X at -400 move X to -300.
			if (frustumSize.X >= targetBounds.Width)
			{
				correctedPosition.X = targetBounds.Center.X;
			}
			else
			{
				if (Position.X - halfFrustumSize.X < targetBounds.Left)
				{
					correctedPosition.X = targetBounds.Left + halfFrustumSize.X;
				}
				else if (Position.X + halfFrustumSize.X > targetBounds.Right)
				{
					correctedPosition.X = targetBounds.Right - halfFrustumSize.X;
				}
			}

			if (frustumSize.Y >= targetBounds.Height)
			{
				correctedPosition.Y = targetBounds.Center.Y;
			}
			else
			{
				if (Position.Y - halfFrustumSize.Y < targetBounds.Top)
				{
					correctedPosition.Y = targetBounds.Top + halfFrustumSize.Y;
				}
				else if (Position.Y + halfFrustumSize.Y > targetBounds.Bottom)
				{
					correctedPosition.Y = targetBounds.Bottom - halfFrustumSize.Y;
				}
			}

			Position = correctedPosition;
		}

		private void CorrectZoom(Rectangle targetBounds, Vector2 frustumSize)
		{
			// Zooms in only if the frustum exceeds the target on both axes, dividing by the larger
			// ratio: target 1000x800 and frustum 2000x1000 give ratios 0.5 and 0.8, so zoom grows
			// 1.25 times and the frustum becomes 1600x800, fitting the height.
			var zoomCorrectionX = targetBounds.Width / frustumSize.X;
			var zoomCorrectionY = targetBounds.Height / frustumSize.Y;

			if (zoomCorrectionX < 1 && zoomCorrectionY < 1)
			{
				Zoom /= Math.Max(zoomCorrectionX, zoomCorrectionY);
			}
		}

		private void SynchronizeSurrogates()
		{
			if (surrogates == null)
			{
				return;
			}

			var targetWidget = GetTargetWidget();
			// Copies the target's layout so each surrogate overlays it exactly.
			foreach (var surrogate in surrogates)
			{
				surrogate.Size = targetWidget.Size;
				surrogate.Position = targetWidget.Position;
				surrogate.Scale = targetWidget.Scale;
				surrogate.Pivot = targetWidget.Pivot;
			}
		}

		private Widget GetTargetWidget()
		{
			var widget = targetWidgetProvider?.Invoke();

			return widget ?? dummyTargetWidget;
		}
	}

	/// <summary>
	/// Interpolates the camera from start to finish values over time seconds; the camera's own
	/// Update may still clamp what it writes.
	/// </summary>
	public class SmoothCameraHelper
	{
		private readonly Camera camera;

		public bool IsComplete { get; private set; }

		private readonly float time;

		private readonly Vector2 startPosition;
		private readonly Vector2 finishPosition;

		private readonly float startZoom;
		private readonly float finishZoom;

		private readonly Vector2 deltaPosition;
		private readonly float deltaZoom;

		private float accumulatedTime;

		private event Action Finished;

		public SmoothCameraHelper(Camera camera, Vector2 startPosition, Vector2 finishPosition, float startZoom, float finishZoom, float time)
		{
			this.camera = camera;
			this.time = time;

			this.startPosition = startPosition;
			this.finishPosition = finishPosition;
			this.startZoom = startZoom;
			this.finishZoom = finishZoom;

			deltaPosition = this.finishPosition - this.startPosition;
			deltaZoom = this.finishZoom - this.startZoom;

			// Applies the first step at once; if time is at most 0.001 this already completes, so
			// later listeners are served by SubscribeOrInvoke.
			Update(0.001f);
		}

		public void Update(float deltaTime)
		{
			if (IsComplete)
			{
				return;
			}

			accumulatedTime += deltaTime;

			// Snaps exactly to the finish values, fires Finished once and clears it, and ignores
			// all later updates.
			if (accumulatedTime >= time)
			{
				camera.Position = finishPosition;
				camera.Zoom = finishZoom;
				IsComplete = true;

				if (Finished != null)
				{
					Finished();
					Finished = null;
				}

				return;
			}

			// Fraction of elapsed time, always below 1 here because completion is handled above.
			var normalizedTime = accumulatedTime / time;
			var easingX = EaseInOutCubic(normalizedTime);

			camera.Zoom = startZoom + deltaZoom * easingX;
			camera.Position = startPosition + deltaPosition * easingX;
		}

		/// <summary>
		/// Runs the callback immediately if already complete, otherwise queues it for completion.
		/// </summary>
		public void SubscribeOrInvoke(Action onChanged)
		{
			if (IsComplete)
			{
				onChanged();
				return;
			}

			Finished += onChanged;
		}

		public void Unsubscribe(Action onChanged)
		{
			Finished -= onChanged;
		}

		private static float EaseInOutCubic(float t)
		{
			// Cubic ease-in-out: 0.25 maps to 0.0625, 0.5 to 0.5 and 0.75 to 0.9375.
			return t < 0.5f ? 4f * t * t * t : (t - 1f) * (2f * t - 2f) * (2f * t - 2f) + 1f;
		}
	}
}
