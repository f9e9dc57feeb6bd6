using System;
using Lime;

namespace Cyvinix.Core2.Common.SoundSystem
{
	/// <summary>
	/// Plays the music through one audio node under the root, following the player's sound
	/// settings from the environment.
	/// </summary>
	public class SoundManager
	{
		public static SoundManager Instance { get; private set; }

		private readonly ISoundManagerEnvironment environment;
		private readonly Audio music;
		private float musicVolume = 1;

		/// <summary>
		/// The music asked for last, even while music is off in the settings.
		/// </summary>
		public string ActiveMusicPath { get; private set; }

		private SoundManager(Widget root, ISoundManagerEnvironment environment, float fadeTime)
		{
			this.environment = environment;
			music = new Audio { Group = AudioChannelGroup.Music, FadeTime = fadeTime };
			root.AddNode(music);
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
		public void PlayMusic(string path, bool looped, float volume)
		{
			musicVolume = volume;
			if (path != ActiveMusicPath)
			{
				music.Stop();
				ActiveMusicPath = path;
				music.Sample = new SerializableSample { Path = path };
				music.Looping = looped;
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
		}
	}
}
