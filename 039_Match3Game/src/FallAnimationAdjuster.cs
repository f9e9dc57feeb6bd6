/*
 * Keeps a falling item's widget turned toward its fall direction while a shared fall animation
 * plays. Update runs on the widget's Updating event and eases an angle and a horizontal blend
 * factor toward the current fall direction. Transform runs on Updated, after the animation has
 * written the frame. It captures the animated position and scale and, during marked frame ranges,
 * rewrites them rotated and with axes swapped by the blend factor. BlendInto later passes the last
 * captured values on, and Dispose unhooks both handlers.
 */
using System;
using Lime;

namespace Match3.Game
{
	// Used to smoothly interpolate position and rotation of a marble while it is falling
	// (because we have two/three knockbacks animations defined for the Down,Left,Right directions)
	internal class FallAnimationAdjuster : Disposable
	{
		readonly int softDroppedFrame;
		readonly int matchFallingFrameStart;
		readonly int matchFallingFrameEnd;

		Item item;
		Widget widget;

		Direction direction;
		float rotation;
		float horizontalFactor;

		Vector2? cachedPosition, cachedScale;

		public FallAnimationAdjuster(Item adjustingItem, Widget adjustingWidget)
		{
			widget = adjustingWidget;
			widget.Updating += Update;
			widget.Updated += Transform;

			// Frames come from markers on the parent's default animation. The rewrite window is
			// everything up to SoftDropped, plus MatchFalling through MatchFallingEnd.
			var markerList = widget.Parent.DefaultAnimation.Markers;
			softDroppedFrame = markerList.Find("SoftDropped").Frame;
			matchFallingFrameStart = markerList.Find("MatchFalling").Frame;
			matchFallingFrameEnd = markerList.Find("MatchFallingEnd").Frame;

			item = adjustingItem;

			// The starting direction is Down with no cell, the inverse of the fall source while
			// falling, and otherwise the cell's fall direction.
			if (item.cell == null) {
				direction = Direction.Down;
			} else if (item.cell.state == CellState.Falling) {
				direction = item.cell.currentFallSource.Inverse();
			} else {
				direction = item.cell.FallDirection;
			}

			rotation = direction.ToAngleDeg();
			horizontalFactor = direction.IsHorizontal() ? 1f : 0f;
		}

		public void BlendInto(string animation)
		{
			Board.BlendInto(widget, animation, cachedPosition, cachedScale);
		}

		protected override void PerformDispose()
		{
			widget.Updating -= Update;
			widget.Updated -= Transform;
			widget = null;
			item = null;
		}

		private void Update(float delta)
		{
			if (item.cell?.state == CellState.Falling) {
				direction = item.cell.currentFallSource.Inverse();
			}

			// Turns at 700 degrees per second. The horizontal factor below moves 6 per second, so
			// a full switch between vertical and horizontal takes about a sixth of a second.
			rotation = Toolbox.MoveAngleTo(rotation, direction.ToAngleDeg(), delta * 700);

			float targetFactor = direction.IsHorizontal() ? 1 : 0;

			if (horizontalFactor < targetFactor) {
				horizontalFactor = Math.Min(horizontalFactor + delta * 6, targetFactor);
			} else if (horizontalFactor > targetFactor) {
				horizontalFactor = Math.Max(horizontalFactor - delta * 6, targetFactor);
			}
		}

		private void Transform(float delta)
		{
			// Position and scale are sampled only while the animation runs, so once it stops the
			// last sampled values are the ones reapplied.
			if (widget.Parent.DefaultAnimation.IsRunning) {
				cachedPosition = widget.Position;
				cachedScale = widget.Scale;
			}

			int frame = AnimationUtils.SecondsToFrames(widget.Parent.DefaultAnimation.Time);
			bool shouldChangeAnimation = frame <= softDroppedFrame || (frame >= matchFallingFrameStart && frame <= matchFallingFrameEnd);

			// Nothing is rewritten until a first sample exists.
			if (shouldChangeAnimation && cachedScale != null) {
				SetPositionHelper(cachedPosition.Value);
				SetScaleHelper(cachedScale.Value);
			}
		}

		private void SetPositionHelper(Vector2 value)
		{
			// clear rotation applied by animation
			var rotMatrix = Matrix32.Transformation(new Vector2(46.5f), Vector2.One, (rotation - 90) * Mathf.DegreesToRadians, Vector2.Zero);
			widget.Position = rotMatrix.TransformVector(value);
		}

		private void SetScaleHelper(Vector2 value)
		{
			float horizontalFactorInv = 1 - horizontalFactor;
			// Blends the animated scale with its swapped axes: factor 0 keeps (X, Y) and 1 gives
			// (Y, X). With value (1, 0.8) and factor 0.5, both axes become 0.9.
			widget.Scale = new Vector2(horizontalFactor, horizontalFactorInv) * value.Y + new Vector2(horizontalFactorInv, horizontalFactor) * value.X;
		}
	}
}
