/*
 * Holds, as a single shared instance, the settings that world audio nodes read their screen-based
 * volume factors from. Activate must run once before anything reads Instance, because Instance
 * stays null until then.
 */
using System;
using Cyvinix.Core1.Common.SettingsProvider;

namespace Robot.Layer3.Common.World.Audio
{
	public class WorldAudioManager
	{
		public enum Setting
		{
			CommonAudioFullVolumeScreenFactorX,
			CommonAudioFullVolumeScreenFactorY,
			CommonAudioZeroVolumeScreenFactorX,
			CommonAudioZeroVolumeScreenFactorY
		}

		public static WorldAudioManager Instance { get; private set; }

		public readonly SettingsProvider<Setting> Settings;

		public WorldAudioManager(SettingsProvider<Setting> settings)
		{
			this.Settings = settings;
		}

		public static void Activate(SettingsProvider<Setting> settings)
		{
			// A second call throws instead of replacing the settings already in use.
			if (Instance != null)
			{
				throw new InvalidOperationException("WorldAudioManager already activated");
			}

			Instance = new WorldAudioManager(settings);
		}
	}
}
