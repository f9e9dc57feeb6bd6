using System;
using System.Collections.Generic;
using Lime;

namespace Cyvinix.Core2.Common.GameSystem
{
	/// <summary>
	/// The game's window. With letterboxing on, the game is drawn in the largest centred
	/// rectangle of the window that keeps the proportions of the preferred root size.
	/// </summary>
	public class GameWindow
	{
		private bool isLetterboxing;
		private bool? wasPortrait;
		private readonly List<Action> orientationChanged = new List<Action>();

		public Window DirectWindow { get; }

		public bool FixedSize { get; set; } = true;

		internal Size PreferredLandscapeSize { get; set; }

		public GameWindow(Window window)
		{
			DirectWindow = window;
		}

		public void Activate()
		{
			Application.MainWindow = DirectWindow;
			Window.Current = DirectWindow;
		}

		public void SetIsLetterboxing(bool value) => isLetterboxing = value;

		public bool IsOrientationPortrait() => DirectWindow.ClientSize.Y > DirectWindow.ClientSize.X;

		/// <summary>
		/// The action is called each time the window's orientation changes.
		/// </summary>
		public void Subscribe(Action onOrientationChanged) => orientationChanged.Add(onOrientationChanged);

		public void Unsubscribe(Action onOrientationChanged) => orientationChanged.Remove(onOrientationChanged);

		/// <summary>
		/// Called once a frame.
		/// </summary>
		internal void CheckOrientation()
		{
			bool portrait = IsOrientationPortrait();
			bool changed = wasPortrait.HasValue && wasPortrait != portrait;
			wasPortrait = portrait;
			if (changed)
			{
				foreach (var action in orientationChanged.ToArray())
				{
					action();
				}
			}
		}

		/// <summary>
		/// The window's size in pixels.
		/// </summary>
		public IntVector2 GetResolution() => new IntVector2(
			(int)(DirectWindow.ClientSize.X * DirectWindow.PixelScale),
			(int)(DirectWindow.ClientSize.Y * DirectWindow.PixelScale));

		/// <summary>
		/// The window has no cut-outs here, so no side is inset.
		/// </summary>
		public Rectangle GetSafeAreaInsets() => new Rectangle();

		/// <summary>
		/// The rectangle in pixels, or null when the whole window is used.
		/// </summary>
		public WindowRect? GetLetterboxingViewport()
		{
			if (!isLetterboxing || PreferredLandscapeSize.Width <= 0 || PreferredLandscapeSize.Height <= 0)
			{
				return null;
			}

			var resolution = GetResolution();
			float aspect = IsOrientationPortrait()
				? (float)PreferredLandscapeSize.Height / PreferredLandscapeSize.Width
				: (float)PreferredLandscapeSize.Width / PreferredLandscapeSize.Height;
			int width = resolution.X;
			int height = (int)(width / aspect);
			if (height > resolution.Y)
			{
				height = resolution.Y;
				width = (int)(height * aspect);
			}

			return new WindowRect {
				X = (resolution.X - width) / 2,
				Y = (resolution.Y - height) / 2,
				Width = width,
				Height = height
			};
		}
	}
}
