/*
 * Plays a music file through SoundManager while the component is enabled. It is driven by a
 * FillStateHelper that is started while the owner is in game and stopped otherwise. Animated
 * property changes mark the helper's model as changed, and pending changes are consumed in the
 * post-post-late update. FillState is the helper's callback; when Enabled is set it asks
 * SoundManager to play SoundFile with Looped and Volume.
 */
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.CyvinixLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core2.Common.SoundSystem
{
	[TangerineRegisterComponent]
	[TangerineMenuPath("Audio/")]
	[TangerineTooltip(
@"Нужен для запуска музыки.

Needed to start music.")]
	public class MusicComponent : CyvinixComponent<MusicComponent>
	{
		private readonly FillStateHelper fillStateHelper;

		private string soundFile;
		private bool looped;
		private float volume;
		private bool enabled;

		protected override void OnAnimated()
		{
			base.OnAnimated();

			// Any animated change flags the model, so ConsumeModelChangesIfNeeded in the late
			// update can act on the new values.
			fillStateHelper.ModelChanged();
		}

		protected override void OnInGameOwnerChanged()
		{
			base.OnInGameOwnerChanged();

			// With a null Owner, ?. yields null, which is not equal to true, so a detached
			// component takes the Stop branch.
			if (Owner?.IsInGame() == true)
			{
				fillStateHelper.Start();
			}
			else
			{
				fillStateHelper.Stop();
			}
		}

		protected override void OnPostPostLateUpdate(float delta)
		{
			base.OnPostPostLateUpdate(delta);
			fillStateHelper.ConsumeModelChangesIfNeeded();
		}

		[YuzuMember]
		[TangerineFileProperty(new[] { "ogg", "sound" })]
		[TangerineTooltip(
@"Путь к файлу.

The path to the file.")]
		public string SoundFile
		{
			get => soundFile;
			[System.Obsolete("Yuzu only")]
			set => SetAnimatedField(ref soundFile, value);
		}

		[YuzuMember]
		[TangerineTooltip(
@"Зациклить ли музыку.

Whether to loop the music.")]
		public bool Looped
		{
			get => looped;
			[System.Obsolete("Yuzu only")]
			set => SetAnimatedField(ref looped, value);
		}

		[YuzuMember]
		[TangerineValidRange(0, 1, WarningLevel = ValidationResult.Warning)]
		[TangerineTooltip(
@"Громкость воспроизведения.

Playback volume.")]
		public float Volume
		{
			get => volume;
			[System.Obsolete("Yuzu only")]
			set => SetAnimatedField(ref volume, value);
		}

		[YuzuMember]
		[TangerineTooltip(
@"Включен ли компонент.

Is the component included.")]
		public bool Enabled
		{
			get => enabled;
			[System.Obsolete("Yuzu only")]
			set => SetAnimatedField(ref enabled, value);
		}

		public MusicComponent()
		{
			// The helper is built once with FillState as its callback, and OnInGameOwnerChanged
			// switches it on and off.
			fillStateHelper = new FillStateHelper(false, false, false, FillState);
		}

		private void FillState(bool animated)
		{
			FillStatePartial();
		}

		private void FillStatePartial()
		{
			// A disabled component makes no SoundManager call at all.
			if (Enabled)
			{
				SoundManager.Instance.PlayMusic(SoundFile, Looped, Volume);
				Log.Instance.Info($"MusicComponent FillStatePartial {this} in {Owner} play {SoundFile}");
			}
		}
	}
}
