using System;
using Lime;

namespace Cyvinix.Core2.Common.GameSystem
{
	/// <summary>
	/// Keeps the root sized to the window: the preferred size (turned for portrait) is scaled to
	/// fit into the game's viewport, and the root takes the viewport's proportions.
	/// </summary>
	public class GameWindowAndRootCoordinator
	{
		private readonly GameWindow window;
		private readonly GameRoot root;
		private readonly Size preferredLandscapeRootSize;

		/// <summary>
		/// Root units per window unit.
		/// </summary>
		public float RootScale { get; private set; } = 1;

		public GameWindowAndRootCoordinator(GameWindow window, GameRoot root, Size preferredLandscapeRootSize)
		{
			this.window = window;
			this.root = root;
			this.preferredLandscapeRootSize = preferredLandscapeRootSize;
		}

		public void Activate()
		{
			window.PreferredLandscapeSize = preferredLandscapeRootSize;
			root.Updating += _ => Coordinate();
			Coordinate();
		}

		private void Coordinate()
		{
			window.CheckOrientation();
			var viewport = window.GetLetterboxingViewport();
			var viewportSize = viewport.HasValue
				? new Vector2(viewport.Value.Width, viewport.Value.Height) / window.DirectWindow.PixelScale
				: window.DirectWindow.ClientSize;
			if (viewportSize.X <= 0 || viewportSize.Y <= 0)
			{
				return;
			}

			var preferred = window.IsOrientationPortrait()
				? new Vector2(preferredLandscapeRootSize.Height, preferredLandscapeRootSize.Width)
				: new Vector2(preferredLandscapeRootSize.Width, preferredLandscapeRootSize.Height);
			// The whole preferred size stays visible: 1024x768 in a 2048x1152 window gives a root
			// of 1365x768 and a scale of 768 / 1152.
			float scale = Math.Max(preferred.X / viewportSize.X, preferred.Y / viewportSize.Y);
			RootScale = scale;
			root.Size = viewportSize * scale;
		}
	}
}
