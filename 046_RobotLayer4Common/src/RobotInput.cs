/*
 * Supplies inch distances for each input threshold kind and, on each frame update, notifies
 * threshold subscribers when the game root's size differs from the last size seen.
 */
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.GameSystem;
using static Cyvinix.Core2.Common.GameSystem.GameInput;
using Lime;

namespace Robot.Layer4.Common
{
	public class RobotInput : IExtension
	{
		private Vector2? lastRootSize;
		
		SubscriptionHelper IExtension.ThresholdChanged { get; } = new BasicSubscriptionHelper();
		
		public void OnUpdateFrame()
		{
			// The first frame only records a baseline, so no notification fires then.
			if (!lastRootSize.HasValue) {
				lastRootSize = Game.Root.Size;
			}
			
			if (lastRootSize != Game.Root.Size) {
				lastRootSize = Game.Root.Size;
				((IExtension) this).ThresholdChanged.Notify();
			}
		}
		
		float IExtension.GetInchesThresholdValue(ThresholdType thresholdType)
		{
			switch (thresholdType) {
				case ThresholdType.Normal: return 0.2f;
				case ThresholdType.Big: return 0.4f;
				case ThresholdType.Huge: return 0.6f;
				// Kinds other than the three listed give 0.
				default: return 0;
			}
		}
	}
}
