using System;
using System.IO;
using Lime;

namespace Cyvinix.Core2.Common.GameSystem
{
	public class GameEnvironmentConfig
	{
		public readonly string Title;
		public readonly int LastVersion;
		public readonly string StringsContext;
		public readonly string LocalizationTextPath;
		public readonly Size VirtualSize;

		public GameEnvironmentConfig(string title, int lastVersion, string stringsContext, string localizationTextPath, Size virtualSize)
		{
			Title = title;
			LastVersion = lastVersion;
			StringsContext = stringsContext;
			LocalizationTextPath = localizationTextPath;
			VirtualSize = virtualSize;
		}
	}

	/// <summary>
	/// The settings of the game, given once by Game at its activation.
	/// </summary>
	public static class GameEnvironment
	{
		private static GameEnvironmentConfig config;

		public static string ApplicationName => config.Title;

		public static int ApplicationVersion => config.LastVersion;

		public static string LocalizationDictionaryPath => config.LocalizationTextPath;

		/// <summary>
		/// The size of the root in landscape orientation.
		/// </summary>
		public static Size PreferredLandscapeRootSize => config.VirtualSize;

		public static void Activate(GameEnvironmentConfig environmentConfig)
		{
			if (config != null)
			{
				throw new InvalidOperationException("GameEnvironment already activated");
			}

			config = environmentConfig;
		}

		/// <summary>
		/// A path in the game's own data folder; the folder is made if it is missing.
		/// </summary>
		public static string GetDataCustomFilePath(string fileName)
		{
			string directory = Path.Combine(
				System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData,
					System.Environment.SpecialFolderOption.Create),
				config?.Title ?? "Game");
			Directory.CreateDirectory(directory);
			return Path.Combine(directory, fileName);
		}
	}
}
