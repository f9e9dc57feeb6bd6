using System;
using System.Collections.Generic;
using Lime;

namespace Cyvinix.Core2.Common.SoundSystem
{
	/// <summary>
	/// Plays the music and the ambient sound through one audio node each under the root, and
	/// effects and jingles as single sounds, following the player's sound settings from the
	/// environment.
	/// </summary>
	public class SoundManager
	{
		public static SoundManager Instance { get; private set; }

		private readonly ISoundManagerEnvironment environment;
		private readonly Audio music;
		private readonly Audio ambient;
		private float musicVolume = 1;
		private Sound musicSound;
		private readonly Dictionary<string, DateTime> polyphonicGroupStarts = new Dictionary<string, DateTime>();

		/// <summary>
		/// The music asked for last, even while music is off in the settings.
		/// </summary>
		public string ActiveMusicPath { get; private set; }

		/// <summary>
		/// The ambient sound asked for last, even while effects are off in the settings.
		/// </summary>
		public string ActiveAmbientPath { get; private set; }

		private SoundManager(Widget root, ISoundManagerEnvironment environment, float fadeTime)
		{
			this.environment = environment;
			music = new Audio { Group = AudioChannelGroup.Music, FadeTime = fadeTime };
			ambient = new Audio { Group = AudioChannelGroup.Effects, FadeTime = fadeTime, Looping = true };
			root.AddNode(music);
			root.AddNode(ambient);
			environment.Subscribe(ApplySettings);
		}

		public static void Activate(Widget root, ISoundManagerEnvironment environment, float fadeTime)
		{
			if (Instance != null)
			{
				throw new InvalidOperationException("SoundManager already activated");
			}

			Instance = new SoundManager(root, environment, fadeTime);
		}

		/// <summary>
		/// The same music that is already playing goes on and only takes the new volume.
		/// </summary>
		public Sound PlayMusic(string path, bool looped, float volume)
		{
			musicVolume = volume;
			if (path != ActiveMusicPath)
			{
				music.Stop();
				ActiveMusicPath = path;
				musicSound = path == null ? null : new Sound();
				music.Sample = new SerializableSample { Path = path };
				music.Looping = looped;
			}

			ApplySettings();
			return musicSound;
		}

		/// <summary>
		/// Stops the music and gives what was playing, for ResumeMusic.
		/// </summary>
		public (string name, Sound sound) StopMusic(float fadeoutTime)
		{
			var stopped = (ActiveMusicPath, musicSound);
			float fadeTime = music.FadeTime;
			music.FadeTime = fadeoutTime;
			PlayMusic(null, music.Looping, musicVolume);
			music.FadeTime = fadeTime;
			return stopped;
		}

		public void ResumeMusic((string musicName, Sound sound) savedMusic)
		{
			PlayMusic(savedMusic.musicName, music.Looping, musicVolume);
			musicSound = savedMusic.sound;
		}

		/// <summary>
		/// A sound of a polyphonic group does not start again within polyphonicMinInterval
		/// milliseconds of the group's last start; null when it does not play.
		/// </summary>
		public Sound PlayEffect(string path, string polyphonicGroup, float pan, int polyphonicMinInterval, float pitch,
			float priority, float volume, bool looped, Func<bool> pauseChecker, Func<bool> stopChecker)
		{
			if (path == null || !environment.EffectsEnabled)
			{
				return null;
			}

			var now = DateTime.UtcNow;
			if (polyphonicGroup != null)
			{
				if (polyphonicGroupStarts.TryGetValue(polyphonicGroup, out var start) &&
				    (now - start).TotalMilliseconds < polyphonicMinInterval)
				{
					return null;
				}

				polyphonicGroupStarts[polyphonicGroup] = now;
			}

			return AudioSystem.Play(new SerializableSample(path), AudioChannelGroup.Effects, looped, priority,
				volume: volume * environment.EffectsVolume, pan: pan, pitch: pitch);
		}

		/// <summary>
		/// A short piece of music played once over the music; null while music is off.
		/// </summary>
		public Sound PlayJingle(string path)
		{
			if (path == null || !environment.MusicEnabled)
			{
				return null;
			}

			return AudioSystem.Play(new SerializableSample(path), AudioChannelGroup.Music, volume: environment.MusicVolume);
		}

		/// <summary>
		/// The same ambient sound that is already playing goes on; null stops it.
		/// </summary>
		public void PlayAmbient(string path)
		{
			if (path != ActiveAmbientPath)
			{
				ambient.Stop();
				ActiveAmbientPath = path;
				ambient.Sample = new SerializableSample { Path = path };
			}

			ApplySettings();
		}

		private void ApplySettings()
		{
			music.Volume = musicVolume * environment.MusicVolume;
			if (environment.MusicEnabled && ActiveMusicPath != null)
			{
				if (!music.IsPlaying())
				{
					music.Play();
				}
			}
			else
			{
				music.Stop();
			}

			ambient.Volume = environment.EffectsVolume;
			if (environment.EffectsEnabled && ActiveAmbientPath != null)
			{
				if (!ambient.IsPlaying())
				{
					ambient.Play();
				}
			}
			else
			{
				ambient.Stop();
			}
		}
	}
}
