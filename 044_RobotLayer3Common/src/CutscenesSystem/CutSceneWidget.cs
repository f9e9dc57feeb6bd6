using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Robot.Layer3.Common.CutscenesSystem.Dialog;
using Yuzu;

namespace Robot.Layer3.Common.CutscenesSystem
{
	/// <summary>
	/// Root of one cutscene scene. Its Mode animation runs from the Start marker (or from the
	/// checkpoint marker it was left at) to the Finish stop marker. Any other stop marker is a
	/// waiting point, whose id is the waiting reason until Continue. Passing the Release marker
	/// frees the world below; FastRelease jumps to the FastRelease marker. A visible dialog holds
	/// the animation until it hides.
	/// </summary>
	[TangerineRegisterNode(CanBeRoot = true)]
	[TangerineMenuPath("Custom/Cut Scenes/")]
	public class CutSceneWidget : CitronBaseFrame
	{
		private const string StartMarkerId = "Start";
		private const string FinishMarkerId = "Finish";
		private const string ReleaseMarkerId = "Release";
		private const string FastReleaseMarkerId = "FastRelease";
		private const string CameraPositionPointId = "CameraStartPositionPoint";

		private readonly SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers> selectModeAnimationsHelper;
		private readonly List<string> activeCharacters = new List<string>();
		private readonly List<string> providedCharacters = new List<string>();

		private IFragmentCutSceneEnvironment environment;
		private string waitingReason;
		private bool isHeldByDialog;
		private bool isDismissed;

		public CutSceneWidget()
		{
			selectModeAnimationsHelper = new SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers>(this, "Mode", Array.Empty<(SelectAnimationsHelper.VoidMarkers, string)>());
		}

		[YuzuMember, TangerineDropDownListPropertyEditor(nameof(TangerineListModeAnimationIds)), TangerineStaticProperty]
		[Obsolete("Yuzu Only")]
		public string ModeAnimationId
		{
			get => selectModeAnimationsHelper.DisplayAnimationId;
			set => selectModeAnimationsHelper.DisplayAnimationId = value;
		}

		public IEnumerable<(string, object)> TangerineListModeAnimationIds() => selectModeAnimationsHelper.TangerineListAnimationIds();

		/// <summary>
		/// The camera stays where the world left it.
		/// </summary>
		[YuzuMember]
		public bool StaticCamera { get; set; }

		/// <summary>
		/// The camera snaps to the start position instead of gliding there.
		/// </summary>
		[YuzuMember]
		public bool IsImmediateCamera { get; set; }

		[YuzuMember]
		public float InitialCameraZoom { get; set; } = 1f;

		public string ModeRuntimeAnimationId => selectModeAnimationsHelper.AnimationId;

		public bool ReleaseAchieved { get; private set; }

		public bool FastReleaseAchieved { get; private set; }

		public void ProvideEnvironment(IFragmentCutSceneEnvironment environment)
		{
			this.environment = environment;
		}

		/// <summary>
		/// The position is read from the CameraStartPositionPoint widget, in world coordinates;
		/// without it the scene gives no camera parameters.
		/// </summary>
		public bool TryGetInitialCameraParameters(out Vector2 position, out float zoom)
		{
			var point = TryFind<Widget>(CameraPositionPointId);
			position = point?.Position ?? Vector2.Zero;
			zoom = InitialCameraZoom;
			return point != null;
		}

		/// <summary>
		/// Starts the Mode animation at the checkpoint marker when the scene has one by that id,
		/// otherwise at Start. Dialogs are tied to the scene's cadre for their effects.
		/// </summary>
		public void Activate(string checkPointReason)
		{
			isDismissed = false;
			ReleaseAchieved = false;
			FastReleaseAchieved = false;
			waitingReason = null;
			isHeldByDialog = false;
			var cadre = Descendants.OfType<CutSceneCadreWidget>().FirstOrDefault();
			foreach (var dialog in Descendants.OfType<DialogWidget>()) {
				dialog.SetCutSceneCadreWidget(cadre);
			}

			if (checkPointReason == null || !this.TryRunAnimation(checkPointReason, ModeRuntimeAnimationId)) {
				this.TryRunAnimation(StartMarkerId, ModeRuntimeAnimationId);
			}
			UpdateProgress();
		}

		public bool IsWaiting() => waitingReason != null;

		public string GetWaitingReason() => waitingReason;

		/// <summary>
		/// Resumes past the waiting marker; the animation keeps its running marker.
		/// </summary>
		public void Continue()
		{
			if (waitingReason == null || !Animations.TryFind(ModeRuntimeAnimationId, out var animation)) {
				return;
			}
			waitingReason = null;
			animation.IsRunning = true;
		}

		public bool IsCutSceneFinished() => isDismissed || waitingReason == FinishMarkerId;

		/// <summary>
		/// Skips the rest of the scene: dialogs finish at once and the animation jumps to the
		/// FastRelease marker, if the scene has one.
		/// </summary>
		public void FastRelease()
		{
			foreach (var dialog in Descendants.OfType<DialogWidget>()) {
				dialog.ActivateFastSkip();
			}
			this.TryRunAnimation(FastReleaseMarkerId, ModeRuntimeAnimationId);
			FastReleaseAchieved = true;
			UpdateProgress();
		}

		/// <summary>
		/// Takes the scene away before it finished, so that the next one can start.
		/// </summary>
		public void Dismiss()
		{
			isDismissed = true;
			Unlink();
		}

		protected override void OnUpdated(float delta)
		{
			base.OnUpdated(delta);
			UpdateProgress();
		}

		private void UpdateProgress()
		{
			if (!Animations.TryFind(ModeRuntimeAnimationId, out var animation)) {
				return;
			}

			// A dialog between showing and hiding pauses the scene, which goes on once it hides.
			var isDialogLocked = Descendants.OfType<DialogWidget>().Any(dialog => dialog.IsLockedForCutscene());
			if (isDialogLocked && animation.IsRunning) {
				animation.IsRunning = false;
				isHeldByDialog = true;
			} else if (!isDialogLocked && isHeldByDialog) {
				isHeldByDialog = false;
				animation.IsRunning = true;
			}

			if (!animation.IsRunning && !isHeldByDialog && waitingReason == null) {
				var marker = animation.Markers.GetByFrame(animation.Frame);
				if (marker != null && marker.Action == MarkerAction.Stop) {
					waitingReason = marker.Id;
				}
			}

			if (animation.Markers.TryFind(ReleaseMarkerId, out var releaseMarker) && animation.Frame >= releaseMarker.Frame) {
				ReleaseAchieved = true;
			}

			activeCharacters.Clear();
			foreach (var dialog in Descendants.OfType<DialogWidget>()) {
				dialog.GetActiveCharacters(activeCharacters);
			}
			if (environment != null && !activeCharacters.SequenceEqual(providedCharacters)) {
				providedCharacters.Clear();
				providedCharacters.AddRange(activeCharacters);
				environment.SetActiveCharacters(new List<string>(activeCharacters));
			}
		}
	}
}
