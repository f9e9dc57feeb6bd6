using System;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.GameSystem;
using Lime;

namespace Cyvinix.Core2.Common.Gestures
{
	/// <summary>
	/// DragGesture с выходом за DragThreshold в зависимости от меняющегося GameSystem.GameInput.Threshold.
	/// </summary>
	public class AdaptiveDragGesture : DragGesture
	{
		private ISubscription thresholdChangedSubscription;

		public AdaptiveDragGesture(
			int buttonIndex = 0,
			DragDirection direction = DragDirection.Any,
			bool exclusive = false,
			float dragThreshold = 5f,
			IMotionStrategy motionStrategy = null)
			: base(buttonIndex, direction, exclusive, dragThreshold, motionStrategy)
		{
			// Unsubscribe when the drag ends, so that no handler outlives the gesture.
			Ended += ResetThresholdSubscription;
			Began += ThresholdSubscription;
		}

		public AdaptiveDragGesture(IMotionStrategy motionStrategy) : this(buttonIndex: 0, motionStrategy: motionStrategy)
		{
		}

		private void ResetThresholdSubscription()
		{
			thresholdChangedSubscription?.Unsubscribe();
			thresholdChangedSubscription = null;
		}

		private void ThresholdSubscription()
		{
			// Drop any earlier subscription first, so that a repeated Began never leaves two
			// handlers attached.
			ResetThresholdSubscription();
			
			// The threshold is read when the drag begins and follows sensitivity changes
			// that arrive while a drag is active.
			UpdateDragThreshold();
			Game.Input.ThresholdChanged.Subscribe(ref thresholdChangedSubscription, null, () =>
			{
				DragThreshold = Game.Input.GetThresholdValue(GameInput.ThresholdType.Normal);
			});
		}

		private void UpdateDragThreshold()
		{
			DragThreshold = Game.Input.GetThresholdValue(GameInput.ThresholdType.Normal);
		}
	}
}
