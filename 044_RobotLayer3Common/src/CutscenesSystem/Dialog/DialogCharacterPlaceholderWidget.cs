/*
 * Placeholder for one dialog character. It loads a DialogCharacterWidget asset into a
 * "DialogCharacterContainer" child and runs a state machine that plays show, activate, deactivate
 * and hide markers on the "Mode" animation. FillState, MoveIn, MoveOut and MoveOutByDialog change
 * data or flags and then run one step of ProcessStateInner. Another step runs when a marker
 * animation stops, through the subscription made in Animate. StateStabilized is raised on Shown,
 * Activated and Deactivated, and again when a hidden placeholder unlinks itself, after which it
 * sits in Detached, which no case handles.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Cyvinix.Core1.Common.Assets;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Robot.Layer3.Common.CutscenesSystem.Dialog
{
	public class DialogCharacterPlaceholderWidget : CitronBaseFrame
	{
		private enum State
		{
			None,
			Start,
			Shown,
			Showing,
			Hiding,
			Hidden,
			Deactivating,
			Deactivated,
			Activating,
			Activated,
			Detached
		}

		private Frame dialogCharacter;
		public event Action StateStabilized;

		[YuzuMember] 
		public string CharacterWidgetTanPath
		{
			get => characterWidgetTanPath;
			[Obsolete("Yuzu Only")] 
			set => characterWidgetTanPath = value;
		}
		
		/// <summary>
		/// Built with ProcessStateInner as the step run by ProcessState and OnStateChangedInner as
		/// the change callback.
		/// </summary>
		private readonly StateHelper<State> stateHelper;
		/// <summary>
		/// When false, Animate jumps each marker to its end and the waiting states advance without
		/// waiting for the animation.
		/// </summary>
		private bool isAnimated = true;
		
		/// <summary>
		/// Блок Character animations
		/// </summary>
		
		private readonly SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers> selectModeAnimationsHelper;
		[YuzuMember][TangerineDropDownListPropertyEditor((nameof(TangerineListModeAnimationIds)))][TangerineStaticProperty]
		public string ModeAnimationId
		{
			get => selectModeAnimationsHelper.DisplayAnimationId;
			[Obsolete("Yuzu Only")]
			set => selectModeAnimationsHelper.DisplayAnimationId = value;
		}
			
		private DialogCharacter character;

		// Тут данные
		public DialogCharacter Character 
		{
			get => character;
			private set => character = value;
		}

		private LoadOnceAssetNode<DialogCharacterWidget> dialogCharacterWidget;

		/// <summary>
		/// MoveIn sets both flags, MoveOut clears the first and MoveOutByDialog clears the second.
		/// Start shows the character if either flag is set, while the settled states begin hiding
		/// if either is cleared.
		/// </summary>
		private bool requiredVisible;
		private bool requiredVisibleByDialog;
		
		/// <summary>
		/// Finds the container on first use and caches it; Initialize refreshes the cached value.
		/// </summary>
		private Frame DialogCharacterContainer => 
			dialogCharacter ?? (dialogCharacter = TryFind<Frame>("DialogCharacterContainer"));

		public DialogCharacterPlaceholderWidget() : base()
		{
			selectModeAnimationsHelper = new SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers>(this, "Mode");
			stateHelper = new StateHelper<State>(State.None, ProcessStateInner, OnStateChangedInner);
		}

		public void Initialize(DialogCharacter character, bool inDialog = false)
		{
			dialogCharacter = TryFind<Frame>("DialogCharacterContainer");
			FillState(character);
		}

		//При необходимости можно перегрузить данными character
		public void FillState(DialogCharacter character)
		{
			Character = character;

			// The widget asset is created once, on the first call whose character has a non-empty
			// TanPath; later calls reuse it.
			if (dialogCharacterWidget == null && CharacterWidgetTanPath != null &&
			    !string.IsNullOrEmpty(character.TanPath))
			{
				dialogCharacterWidget = new LoadOnceAssetNode<DialogCharacterWidget>(CharacterWidgetTanPath,
					AssetsManager.PreloadAssetsType.Always);
				if (dialogCharacterWidget.Value != null)
				{
					DialogCharacterContainer?.AddNode(dialogCharacterWidget.Value);
				}
			}

			// Runs on every call, so a new Animation value changes the shown emotion even when the
			// widget already exists.
			dialogCharacterWidget?.Value?.FillState(character.TanPath, character.Animation);

			// This step lets a placeholder still in None move to Start once both the widget and
			// the container exist.
			OnModelChangedPartial();
		}

		public void MoveIn()
		{
			requiredVisible = true;
			requiredVisibleByDialog = true;
			OnModelChangedPartial();
		}

		public void MoveOut()
		{
			requiredVisible = false;
			OnModelChangedPartial();
		}

		public void MoveOutByDialog()
		{
			requiredVisibleByDialog = false;
			OnModelChangedPartial();
		}

		/// <summary>
		/// Only Hiding counts; after Hidden and Detached this returns false again.
		/// </summary>
		public bool IsMoveOut()
		{
			return stateHelper.Value == State.Hiding;
		}

		private void OnStateChangedInner(State newState, State oldState)
		{
			if (newState == State.Shown || newState == State.Deactivated || newState == State.Activated)
			{
				StateStabilized?.Invoke();
			}
		}

		private void ProcessStateInner()
		{
			void CheckRequiredVisibility()
			{
				// The hide marker is picked by whether the character is currently active.
				if (!requiredVisible || !requiredVisibleByDialog)
				{
					Animate(
						character.IsActive
							? "HidingActiveCharacter"
							: "HidingDeactivateCharacter",
						State.Hiding
					);
				}
			}

			switch (stateHelper.Value)
			{
				case State.None:
					// Stays in None until both the widget and the container exist, so FillState
					// with an empty TanPath never leaves None.
					if (dialogCharacterWidget != null && DialogCharacterContainer != null)
					{
						stateHelper.Value = State.Start;
					}

					break;
				case State.Start:
					// Waits here until a visibility flag is set, unless animation is turned off.
					if (requiredVisible || requiredVisibleByDialog || isAnimated == false)
					{
						Animate(
							character.IsActive
								? "ShowingActiveCharacter"
								: "ShowingDeactivateCharacter",
							State.Showing
						);
					}

					break;
				case State.Showing:
					// Advances once the Mode animation has stopped; the stopped subscription from
					// Animate runs ProcessState so this check is made again.
					if (!IsAnimationRunning(selectModeAnimationsHelper.AnimationId) || isAnimated == false)
					{
						stateHelper.Value = State.Shown;
					}

					break;
				case State.Shown:
					// An inactive character is first deactivated, and hiding is checked only once
					// it settles. For example, MoveOut on a shown inactive character goes Shown,
					// Deactivating, Deactivated, Hiding.
					if (!character.IsActive)
					{
						Animate("DeactivatingDeactivateCharacter", State.Deactivating);
					}
					else
					{
						CheckRequiredVisibility();
					}

					break;
				case State.Activated:
					if (!character.IsActive)
					{
						Animate("DeactivatingActivateCharacter", State.Deactivating);
					}
					else
					{
						CheckRequiredVisibility();
					}

					break;
				case State.Deactivated:
					if (character.IsActive)
					{
						Animate("Activating", State.Activating);
					}
					else
					{
						CheckRequiredVisibility();
					}

					break;
				case State.Hiding:
					if (!IsAnimationRunning(selectModeAnimationsHelper.AnimationId) || isAnimated == false)
					{
						stateHelper.Value = State.Hidden;
					}

					break;
				case State.Hidden:
					// The event is raised here directly because OnStateChangedInner does not
					// report Hidden. Moving to Detached keeps any later step from unlinking again.
					Unlink();
					StateStabilized?.Invoke();
					stateHelper.Value = State.Detached;
					break;
				case State.Activating:
					if (!IsAnimationRunning(selectModeAnimationsHelper.AnimationId) || isAnimated == false)
					{
						stateHelper.Value = State.Activated;
					}

					break;
				case State.Deactivating:
					if (!IsAnimationRunning(selectModeAnimationsHelper.AnimationId) || isAnimated == false)
					{
						stateHelper.Value = State.Deactivated;
					}

					break;
			}
		}

		public bool IsShown()
		{
			// True only in a settled visible state, so characters that are showing, switching or
			// hiding all return false.
			return (stateHelper.Value == State.Activated ||
			        stateHelper.Value == State.Deactivated ||
			        stateHelper.Value == State.Shown) && !IsMoveOut();
		}

		public string GetCharacterId()
		{
			// Returns null while no widget has been created.
			return dialogCharacterWidget?.Value.GetCharacterId();
		}

		public string GetCharacterName()
		{
			return dialogCharacterWidget?.Value.NameCharacter;
		}

		private string characterWidgetTanPath = "Group_Cutscenes/Assets_GUI/Scenes/DialogCharacter";
	
		public IEnumerable<(string, object)> TangerineListModeAnimationIds()
		{
			return selectModeAnimationsHelper.TangerineListAnimationIds();
		}

		private void OnModelChangedPartial()
		{
			stateHelper.ProcessState();
		}

		/// <summary>
		/// The new state is set last, after subscribing. When the stop callback runs ProcessState,
		/// the switch therefore sees nextState and finishes the move.
		/// </summary>
		private void Animate(string animation, State nextState)
		{
			TryRunAnimation(animation, selectModeAnimationsHelper.AnimationId);
			if (!isAnimated)
			{
				this.RewindAnimation(selectModeAnimationsHelper.AnimationId, 1.0f);
			}
			this.SubscribeAnimationStopped(selectModeAnimationsHelper.AnimationId, stateHelper.ProcessState);
			stateHelper.Value = nextState;
		}
	}
}
