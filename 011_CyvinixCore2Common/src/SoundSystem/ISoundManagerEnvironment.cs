/*
 * Supplies the on/off flags and volumes for music, voice and effects, with one callback
 * subscription for changes.
 */
using System;
using Yuzu;
using JetBrains.Annotations;

namespace Cyvinix.Core2.Common.SoundSystem
{
	[UsedImplicitly]
	public interface ISoundManagerEnvironment
	{
		bool MusicEnabled { get; }
		bool EffectsEnabled { get; }
		bool VoiceEnabled { get; }

		float MusicVolume { get; }
		float VoiceVolume { get; }
		float EffectsVolume { get; }

		void Subscribe(Action onChanged);
	}
}
