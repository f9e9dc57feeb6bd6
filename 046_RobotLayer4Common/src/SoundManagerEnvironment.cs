/*
 * Exposes the player's sound settings to the sound manager by reading each flag and volume from
 * the stored sound settings record, and passes that record's change notifications on to
 * subscribers.
 */
using System;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.SoundSystem;
using AsyncStorage = Cyvinix.Core1.Common.Store.AsyncStorage2<Cyvinix.Core1.Common.Store.LocalUnsafeStorage>;

namespace Robot.Layer4.Common
{
	public class SoundManagerEnvironment : ISoundManagerEnvironment
	{
		private readonly LegacySubscriptionHelperAdapter settingsChangedAdapter;

		/// <summary>
		/// Nothing is cached: each property reads the stored record again, so a saved change is
		/// seen on the next read.
		/// </summary>
		public bool MusicEnabled => AsyncStorage.Instance.Get<SoundSettingsStorage>().MusicEnabled;

		public bool EffectsEnabled => AsyncStorage.Instance.Get<SoundSettingsStorage>().EffectsEnabled;

		public bool VoiceEnabled => AsyncStorage.Instance.Get<SoundSettingsStorage>().VoiceEnabled;

		public float MusicVolume => AsyncStorage.Instance.Get<SoundSettingsStorage>().MusicVolume;

		public float VoiceVolume => AsyncStorage.Instance.Get<SoundSettingsStorage>().VoiceVolume;

		public float EffectsVolume => AsyncStorage.Instance.Get<SoundSettingsStorage>().EffectsVolume;

		public SoundManagerEnvironment()
		{
			// The change helper is created once per instance for the sound settings type, and
			// Subscribe relies on it.
			settingsChangedAdapter = new LegacySubscriptionHelperAdapter(AsyncStorage.Instance.CreateSubscriptionHelperForType<SoundSettingsStorage>("SoundManagerEnvironment"));
		}

		public void Subscribe(Action onChanged) => settingsChangedAdapter.Subscribe(onChanged);
	}
}
