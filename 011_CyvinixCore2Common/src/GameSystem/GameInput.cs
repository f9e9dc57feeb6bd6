/*
 * Converts input thresholds from inches, supplied through an injected extension, into root-space
 * units using screen DPI and the root scale.
 */
using System;
using Lime;

namespace Cyvinix.Core2.Common.GameSystem
{
	public class GameInput
	{
		public interface IExtension
		{
			Cyvinix.Core1.Common.Utils.SubscriptionHelper ThresholdChanged { get; }
			float GetInchesThresholdValue(ThresholdType thresholdType);
		}

		public enum ThresholdType
		{
			Zero,
			Normal,
			Big,
			Huge,
		}

		private readonly GameWindow gameWindow;
		private readonly GameWindowAndRootCoordinator gameCoordinator;
		private readonly IExtension extension;

		public WindowInput DirectInput => gameWindow.DirectWindow.Input;
		public Cyvinix.Core1.Common.Utils.SubscriptionHelper ThresholdChanged => extension.ThresholdChanged;

		public GameInput(GameWindow gameWindow, GameWindowAndRootCoordinator gameCoordinator, IExtension extension)
		{
			this.gameWindow = gameWindow;
			this.extension = extension;
			this.gameCoordinator = gameCoordinator;
		}

		public float GetThresholdValue(ThresholdType thresholdType)
		{
			// Uses the larger DPI axis. For example, 0.1 in at 160×150 DPI with root scale 2 gives
			// 0.1 × 160 × 2 = 32.
			return extension.GetInchesThresholdValue(thresholdType) * Math.Max(Application.ScreenDPI.X, Application.ScreenDPI.Y) * gameCoordinator.RootScale;
		}
	}
}
