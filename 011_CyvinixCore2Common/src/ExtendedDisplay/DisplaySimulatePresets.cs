/*
 * Cycles the window through a list of display presets so layouts can be checked at each size.
 * Activate builds the single instance and applies the first preset. SwitchToNextPreset and
 * ToggleOrientation change presetIndex or isPortrait, then call Apply, which resizes the client
 * area and loads the overlay for the current orientation. OnFrameRendered is called after each
 * rendered frame to draw that overlay on top.
 */
using System;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core2.Common.GameSystem;
using Lime;

namespace Cyvinix.Core2.Common.ExtendedDisplay
{
	public class DisplayPreset
	{
		public readonly string Name;
		public readonly Size Size;
		public readonly string LandscapeOverlayPath;
		public readonly string PortraitOverlayPath;
		public readonly Rectangle LandscapeSafeArea;
		public readonly Rectangle PortraitSafeArea;

		public DisplayPreset(
			string name,
			Size size,
			string landscapeOverlayPath = null,
			string portraitOverlayPath = null,
			Rectangle landscapeSafeArea = default,
			Rectangle portraitSafeArea = default)
		{
			Name = name;
			Size = size;
			LandscapeOverlayPath = landscapeOverlayPath;
			PortraitOverlayPath = portraitOverlayPath;
			LandscapeSafeArea = landscapeSafeArea;
			PortraitSafeArea = portraitSafeArea;
		}
	}

	/// <summary>
	/// A developer tool: gives the window the size of one display after another, in landscape or
	/// portrait.
	/// </summary>
	public class DisplaySimulatePresets
	{
		public static DisplaySimulatePresets Instance { get; private set; }

		public static bool IsActive => Instance != null;

		private readonly GameWindow window;
		private readonly DisplayPreset[] presets;
		private readonly RenderChain renderChain = new RenderChain();
		private Widget overlay;
		private int presetIndex;
		private bool isPortrait;

		private DisplaySimulatePresets(GameWindow window, DisplayPreset[] presets)
		{
			this.window = window;
			this.presets = presets;
		}

		public static void Activate(GameWindow window, Widget root, DisplayPreset[] presets)
		{
			// Only one instance may exist; a second Activate throws and keeps the first.
			if (Instance != null)
			{
				throw new InvalidOperationException("DisplaySimulatePresets already activated");
			}

			Instance = new DisplaySimulatePresets(window, presets);
			Instance.Apply();
		}

		public DisplayPreset CurrentPreset => presets[presetIndex];

		public void SwitchToNextPreset(bool backwards)
		{
			// Stepping back adds Length - 1, so the sum never goes negative: with four presets at
			// index 0, backwards gives (0 + 3) % 4 = 3.
			presetIndex = (presetIndex + (backwards ? presets.Length - 1 : 1)) % presets.Length;
			Apply();
		}

		public void ToggleOrientation()
		{
			isPortrait = !isPortrait;
			Apply();
		}

		/// <summary>
		/// Draws the outline of the simulated display over the rendered game.
		/// </summary>
		public void OnFrameRendered()
		{
			if (overlay == null)
			{
				return;
			}

			overlay.AddToRenderChain(renderChain);
			RendererWrapper.Current.DrawRenderChain(renderChain);
			// Cleared after each draw, so the next frame's chain again holds only the overlay.
			renderChain.Clear();
		}

		private void Apply()
		{
			var size = CurrentPreset.Size;
			// The preset's sides are reordered by orientation, so their listed order does not
			// matter: 1920x1080 and 1080x1920 both give 1080x1920 in portrait and 1920x1080 in
			// landscape.
			window.DirectWindow.ClientSize = isPortrait
				? new Vector2(Math.Min(size.Width, size.Height), Math.Max(size.Width, size.Height))
				: new Vector2(Math.Max(size.Width, size.Height), Math.Min(size.Width, size.Height));
			overlay = (isPortrait ? CurrentPreset.PortraitOverlayPath : CurrentPreset.LandscapeOverlayPath).LoadOrDefault<Widget>();
			// When no overlay is loaded, OnFrameRendered draws nothing.
			if (overlay != null)
			{
				overlay.Size = window.DirectWindow.ClientSize;
			}
		}
	}
}
