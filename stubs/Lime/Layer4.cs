// Stand-in for the Lime engine: the members Robot.Layer4 and the game's start (048) call that the other stand-in files lack; no device, window or renderer stands behind them.
using System;

namespace Lime
{
	[Flags]
	public enum DeviceOrientation
	{
		LandscapeLeft = 1,
		LandscapeRight = 2,
	}

	public partial class ApplicationOptions
	{
		public bool DecodeAudioInSeparateThread { get; set; }
		public RenderingBackend RenderingBackend { get; set; }
	}

	public static partial class Application
	{
		/// <summary>No window, audio or renderer stands behind the application, so nothing is set up.</summary>
		public static void Initialize(ApplicationOptions options)
		{
		}

		/// <summary>The orientations the game allows; kept for the host, nothing rotates here.</summary>
		public static DeviceOrientation SupportedDeviceOrientations { get; set; }

		/// <summary>The language the game runs in, the one the asset bundles localize to.</summary>
		public static string CurrentLanguage
		{
			get => AssetBundle.CurrentLanguage;
			set => AssetBundle.CurrentLanguage = value;
		}
	}
}
