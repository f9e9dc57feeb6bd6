/*
 * An audio node that takes its full-volume and zero-volume screen factors from the
 * WorldAudioManager settings instead of its own stored values. OnBuilt overwrites both factors
 * after the base build, and IPropertyLocker reports exactly those two properties as locked.
 */
using Cyvinix.Core1.Common.Widgets;
using Lime;

namespace Robot.Layer3.Common.World.Audio
{
	[TangerineRegisterNode(CanBeRoot = true)]
	[TangerineMenuPath("Custom/Audio/")]
	public class WorldFadableAudio : FadableAudio, IPropertyLocker
	{
		protected override void OnBuilt()
		{
			base.OnBuilt();
			// This reads WorldAudioManager.Instance, so WorldAudioManager.Activate must have run
			// before any such node is built.
			this.FullVolumeScreenFactor = new Vector2(
				WorldAudioManager.Instance.Settings.GetValue<float>(WorldAudioManager.Setting.CommonAudioFullVolumeScreenFactorX),
				WorldAudioManager.Instance.Settings.GetValue<float>(WorldAudioManager.Setting.CommonAudioFullVolumeScreenFactorY));

			this.ZeroVolumeScreenFactor = new Vector2(
				WorldAudioManager.Instance.Settings.GetValue<float>(WorldAudioManager.Setting.CommonAudioZeroVolumeScreenFactorX),
				WorldAudioManager.Instance.Settings.GetValue<float>(WorldAudioManager.Setting.CommonAudioZeroVolumeScreenFactorY));
		}

		/// <summary>
		/// Only the two factors set in OnBuilt are locked; isExternal is not consulted.
		/// </summary>
		bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
		{
			switch (propertyName)
			{
				case nameof(this.FullVolumeScreenFactor):
				case nameof(this.ZeroVolumeScreenFactor):
					return true;
			}

			return false;
		}
	}
}
