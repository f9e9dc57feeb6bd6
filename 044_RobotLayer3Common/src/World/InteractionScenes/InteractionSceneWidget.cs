/*
 * A scene frame that hosts CharacterWidget children and plays one runtime animation whose Start,
 * Replay, Exit and FastExit markers are resolved through a SelectAnimationsHelper keyed by
 * MarkerType. The Tangerine properties for the animation and markers all read and write that same
 * helper, so the ids set in the editor are the ones RunDefaultAnimation and IsStartMarkerRunning
 * use. Each update pushes RotationCharacterWidget into every direct CharacterWidget child before
 * the base update runs.
 */
namespace Robot.Layer3.Common.World.InteractionScenes {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Cyvinix.Core1.Common.CitronLifeCycle;
	using Cyvinix.Core1.Common.IsometricSorting;
	using Cyvinix.Core1.Common.Utils;
	using Lime;
	using Yuzu;
	using Robot.Layer3.Common.World.Characters;
	using Robot.Layer3.Common.World.SpeechSystem;
	using Exception = Lime.Exception;

	[TangerineRegisterNode(CanBeRoot = true)]
	[TangerineMenuPath("Custom/Robot/")]
	public class InteractionSceneWidget: CitronBaseFrame {
		public enum MarkerType {
			Start,
			Replay,
			Exit,
			FastExit,
		}

		private readonly SelectAnimationsHelper<MarkerType> selectAnimationsHelper;


		/// <summary>
		/// UniversalScene = объектов лобби для которых используется данный персонаж как универсальный.
		/// UniversalScene = lobby items for which this character is used as universal.
		/// </summary>
		private bool universalScene;

		public float RotationCharacterWidget {
			get;
			set;
		}

		/// <summary>
		/// Searches only direct children and stops at the first CharacterWidget whose Id equals id.
		/// It returns true even when that child has no ModelRotation animator in its default
		/// runtime animation; rotation then keeps the caller's value, which is why it is passed by
		/// ref.
		/// </summary>
		public bool TryGetStartCharacterRotation(string id, ref float rotation) {
			foreach (var child in Nodes) {
				if (child is CharacterWidget characterWidget && characterWidget.Id.Equals(id)) {
					characterWidget.Animators.TryFind(
						"ModelRotation",
						out Animator<float> animator, characterWidget.DefaultRuntimeAnimationId);

					if (animator != null) {
						// The first key's value is taken as the character's starting rotation.
						rotation = animator.ReadonlyKeys.First().Value;
					}
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// The method will work correctly if both markers, ‘Start’ and ‘Replay’, exist in the animation.
        /// </summary>
		public bool IsStartMarkerRunning(Animation preparedAnimation = null) {
			// Without an explicit animation, this falls back to the widget's default runtime
			// animation, and returns false if that is not found either.
			if (preparedAnimation == null) {
				Animations.TryFind(DefaultRuntimeAnimationId, out preparedAnimation);
			}
			if (preparedAnimation == null) {
				return false;
			}
			if (!preparedAnimation.IsRunning) {
				return false;
			}
			if (preparedAnimation.RunningMarkerId != this.selectAnimationsHelper.GetMarkerId(MarkerType.Start)) {
				return false;
			}
			// Frame of the Replay marker, or null when there is none. With Start at frame 0 and
			// Replay at 40, frame 25 gives true and frame 40 gives false. Without a Replay marker,
			// any frame of a running Start counts.
			var replayMarker = preparedAnimation.Markers.FirstOrDefault(marker => marker.Id == this.selectAnimationsHelper.GetMarkerId(MarkerType.Replay))?.Frame;
			if (replayMarker != null && preparedAnimation.Frame >= replayMarker) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Applied on every update, so a changed RotationCharacterWidget reaches all direct
		/// CharacterWidget children, including ones added later.
		/// </summary>
		protected override void OnUpdating(float delta) {
			foreach (var child in Nodes) {
				if (child is CharacterWidget characterWidget) {
					characterWidget.ModelRotationCorrection = RotationCharacterWidget;
				}
			}

			base.OnUpdating(delta);
		}

		public string DefaultRuntimeAnimationId => selectAnimationsHelper.AnimationId;

		#region Properties in Tangerine
		[YuzuMember]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListAnimationIds))]
		[TangerineStaticProperty]
		[Obsolete("Yuzu Only")]
		public string AnimationId {
			get => selectAnimationsHelper.DisplayAnimationId;
			set => selectAnimationsHelper.DisplayAnimationId = value;
		}

		/// <summary>
		/// Each marker property delegates to the helper, so deserialized values go straight into
		/// the helper's marker map.
		/// </summary>
		[YuzuMember]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListMarkerIds))]
		[TangerineStaticProperty]
		[Obsolete("Yuzu Only")]
		public string StartMarkerId {
			get => selectAnimationsHelper.GetMarkerId(MarkerType.Start);
			set => selectAnimationsHelper.SetMarkerId(MarkerType.Start, value);
		}

		[YuzuMember]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListMarkerIds))]
		[TangerineStaticProperty]
		[Obsolete("Yuzu Only")]
		public string ReplayMarkerId {
			get => selectAnimationsHelper.GetMarkerId(MarkerType.Replay);
			set => selectAnimationsHelper.SetMarkerId(MarkerType.Replay, value);
		}

		[YuzuMember]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListMarkerIds))]
		[TangerineStaticProperty]
		[Obsolete("Yuzu Only")]
		public string ExitMarkerId {
			get => selectAnimationsHelper.GetMarkerId(MarkerType.Exit);
			set => selectAnimationsHelper.SetMarkerId(MarkerType.Exit, value);
		}

		[YuzuMember]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListMarkerIds))]
		[TangerineStaticProperty]
		[Obsolete("Yuzu Only")]
		public string FastExit {
			get => selectAnimationsHelper.GetMarkerId(MarkerType.FastExit);
			set => selectAnimationsHelper.SetMarkerId(MarkerType.FastExit, value);
		}

		[YuzuMember]
		public bool UniversalScene {
			get => universalScene;
			[Obsolete("Yuzu Only")]
			set => universalScene = value;
		}
		#endregion

		/// <summary>
		/// The helper starts on the "Default" animation, with each MarkerType mapped to a marker of
		/// the same name.
		/// </summary>
		public InteractionSceneWidget() {
			RenderChainBuilder = new IsometricHostRenderChainBuilder(this);
			this.selectAnimationsHelper = new SelectAnimationsHelper<MarkerType>(this, "Default",
				(MarkerType.Exit, "Exit"),
				(MarkerType.Replay, "Replay"),
				(MarkerType.Start, "Start"),
				(MarkerType.FastExit, "FastExit")
			);
		}

		/// <summary>
		/// Returns the helper's result for the marker mapped to markerType.
		/// </summary>
		public bool RunDefaultAnimation(MarkerType markerType) {
			return selectAnimationsHelper.TryRunAnimation(markerType);
		}


		public IEnumerable<(string DisplayText, object Value)> TangerineListAnimationIds() {
			return this.selectAnimationsHelper.TangerineListAnimationIds();
		}
		/// <summary>
		/// The empty marker is left out, so the editor dropdown offers only real markers.
		/// </summary>
		public IEnumerable<(string DisplayText, object Value)> TangerineListMarkerIds() {
			return this.selectAnimationsHelper.TangerineListMarkerIds(includeEmptyMarker: false);
		}
	}
}
