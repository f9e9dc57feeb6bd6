/*
 * Audio source whose volume multiplier fades according to how far its parent widget's pivot lies
 * from the root widget's center, measured in fractions of the root size. The multiplier is
 * computed when Play is called, and playback is skipped if it is zero. While the sound plays, the
 * multiplier is recomputed on every early update. The two screen-factor properties report as
 * locked only for external edits.
 */
using Lime;
using Yuzu;
using static Cyvinix.Core1.Common.CitronLifeCycle.CitronBehaviorComponentLibrary;

namespace Cyvinix.Core1.Common.Widgets
{
	[TangerineRegisterNode(CanBeRoot = true)]
	[TangerineMenuPath("Custom/Audio/")]
	public class FadableAudio : AudioSource, IPropertyLocker
	{
		bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
		{
			if (!isExternal) {
				return false;
			}
			switch (propertyName) {
				case nameof(FullVolumeScreenFactor):
				case nameof(ZeroVolumeScreenFactor):
					return true;
				default:
					return false;
			}
		}

		bool isFadeActivated = true;
		Vector2 fullVolumeScreenFactor = new Vector2(1, 1);
		Vector2 zeroVolumeScreenFactor = new Vector2(1.15f, 1.15f);
		public FadableAudio()
		{
			// The early-update component drives the per-frame volume recalculation.
			Components.Add(new EarlyUpdate<FadableAudio>(Update));
		}

		public override void Play()
		{
			VolumeMulRuntime = CalculateVolumeFactor();
			if (VolumeMulRuntime <= 0)
				return;
			base.Play();
		}

		private void Update(float delta)
		{
			if (IsPlaying()) {
				VolumeMulRuntime = CalculateVolumeFactor();
			}
		}

		private float CalculateVolumeFactor()
		{
			// With fading off, the multiplier is always 1.
			if (!IsFadeActivated)  return 1;
			var volume = 1f;
			var prev = Parent?.AsWidget;

			if (prev != null) {
				// A hidden parent silences the sound completely.
				if (!prev.GloballyVisible) {
					return 0;
				}
				var root = GetRoot();
				if (root.AsWidget is {} current) {
					// The parent's pivot in world space, taken as an absolute per-axis distance
					// from the root's center.
					Vector2 localCenter = prev.LocalToWorldTransform * (prev.Size * prev.Pivot);
					Vector2 centerPos = localCenter - current.Size / 2;
					centerPos.X = System.Math.Abs(centerPos.X);
					centerPos.Y = System.Math.Abs(centerPos.Y);
					var fullVolumeBounds = FullVolumeScreenFactor * current.Size / 2;
					var zeroVolumeBounds = ZeroVolumeScreenFactor * current.Size / 2;
					// Example: root width 1000 with factors 1 and 1.15 gives bounds 500 and 575. A
					// distance of 537.5 then gives 1 - 37.5/75 = 0.5; at 500 or less the value
					// clamps to 1, and beyond 575 it clamps to 0. The quieter axis wins.
					var position = Vector2.One - (centerPos - fullVolumeBounds) / (zeroVolumeBounds - fullVolumeBounds);
					position.X = Mathf.Clamp(position.X, 0, 1);
					position.Y = Mathf.Clamp(position.Y, 0, 1);
					volume = Mathf.Min(position.X, position.Y);
				}
			}
			return volume;
		}

		[YuzuMember]
		[TangerineKeyframeColor(26)]
		[TangerineTooltip("The size of the area in the screens in which the sound has full volume")]
		public bool IsFadeActivated
		{
			get => isFadeActivated;
			[System.Obsolete("Yuzu Only")]
			set => isFadeActivated = value;
		}


		[YuzuMember]
		[TangerineKeyframeColor(27)]
		[TangerineTooltip("The size of the area in the screens in which the sound has full volume")]
		public Vector2 FullVolumeScreenFactor {
			get => fullVolumeScreenFactor;
			[System.Obsolete("Yuzu Only")]
			set => fullVolumeScreenFactor = value;
		}

		[YuzuMember]
		[TangerineKeyframeColor(28)]
		[TangerineTooltip("The size of the area in the screens after which the sound has zero volume")]
		public Vector2 ZeroVolumeScreenFactor {
			get => zeroVolumeScreenFactor;
			[System.Obsolete("Yuzu Only")]
			set => zeroVolumeScreenFactor = value;
		}
	}
}
