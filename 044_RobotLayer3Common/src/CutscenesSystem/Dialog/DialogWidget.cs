/*
 * Runs a cutscene dialog as a state machine over editor-animated properties: dialog text, answers,
 * visibility and up to six characters, each with a scene path, emotion animation, side and active
 * flag. On every animation tick the characters are sorted into the left and right containers and
 * the state is advanced. The normal path is Invisible, Showing, Shown, WaitingForContainer,
 * Visible, then either ToInvisible, Hiding and back to Invisible, or Yield until the cutscene
 * advances the dialog again. The "Show" and "Hide" markers play on the Mode animation. The state
 * is re-processed on each animation tick, when the form is shown, when a container stabilizes,
 * when the Mode animation stops, and from the timeout and yield tasks. OnBuilt must run before
 * clicks can raise the continue and trigger flags.
 */
namespace Robot.Layer3.Common.CutscenesSystem.Dialog
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Cyvinix.Core1.Common.Assets;
	using Cyvinix.Core1.Common.CitronLifeCycle;
	using Cyvinix.Core1.Common.Extensions;
	using Cyvinix.Core1.Common.Time;
	using Cyvinix.Core1.Common.Utils;
	using Cyvinix.Core2.Common.GameSystem;
	using Lime;
	using Yuzu;
	using Button = Lime.Button;

	/// <summary>
	/// Editor-registered node that owns the dialog form and both character containers and drives
	/// them from its own animated properties.
	/// </summary>
	[TangerineRegisterNode]
	[TangerineMenuPath("Custom/Cut Scenes/")]
	public sealed class DialogWidget : CitronBaseFrame, IPropertyLocker
	{
		/// <summary>
		/// Values follow the normal show and hide path. Finished is terminal: its branch does
		/// nothing.
		/// </summary>
		private enum State
		{
			Invisible,
			Showing,
			Shown,
			WaitingForContainer,
			Visible,
			ToInvisible,
			Hiding,
			Yield,
			Finishing,
			Finished,
		}
		
		/// <summary>
		/// Flags raised by button clicks and consumed by the Visible and WaitingForContainer
		/// branches.
		/// </summary>
		public enum StateFlag
		{
			ContinueButtonClicked,
			TriggerButtonClicked,
		}

		/// <summary>
		/// Fixes the length of dialogCharacters; the six Char* property groups map to indices 0 to
		/// 5.
		/// </summary>
		private const int CharactersCount = 6;

		/// <summary>
		/// This class only writes this value, taking it from the clicked answer's MarkerId when the
		/// Visible branch consumes a trigger click. It is never cleared here.
		/// </summary>
		public string TriggeredMarker;

		/// <summary>
		/// Child nodes are found by id; any of them may be absent, so every use is null-checked.
		/// </summary>
		private readonly NodeReference<DialogFormWidget> dialogFormRef = new NodeReference<DialogFormWidget>("DialogForm");
		private readonly NodeReference<DialogContainerCharactersPlaceholderWidget> leftCharactersContainerRef = new NodeReference<DialogContainerCharactersPlaceholderWidget>("LeftCharactersContainer");
		private readonly NodeReference<DialogContainerCharactersPlaceholderWidget> rightCharactersContainerRef = new NodeReference<DialogContainerCharactersPlaceholderWidget>("RightCharactersContainer");

		/// <summary>
		/// Selects the Mode animation. Its AnimationId is where the "Show" and "Hide" markers run
		/// and whose stop re-processes the state.
		/// </summary>
		private readonly SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers> selectModeAnimationsHelper;

		/// <summary>
		/// Remembers the click handler attached to each answer button, so a rebuild can detach it
		/// before attaching a new one.
		/// </summary>
		private readonly Dictionary<Widget, Action> subscribedButtonClickActions = new Dictionary<Widget, Action>();

		/// <summary>
		/// Both flags must be true for Invisible to start showing. AdvancedByCutscene is cleared on
		/// entering ToInvisible and before Yield. Setting it true again during Yield sends the
		/// dialog back to Shown.
		/// </summary>
		public bool CutsceneRunning = true;
		public bool AdvancedByCutscene = true;
		private string dialogText = "";

		private bool isDialogVisible;

		/// <summary>
		/// Serialized auto-continue setting. It takes effect only when OnBuilt merges it into
		/// isAutoContinue.
		/// </summary>
		private bool isAutoContinueEnabled;

		private readonly StateHelper<State, StateFlag> stateHelper;

		/// <summary>
		/// Nothing in this class changes it from true. When false, animations are rewound and most
		/// waiting conditions are skipped.
		/// </summary>
		private bool isAnimated = true;

		/// <summary>
		/// When false, EffectedCutSceneCadreWidget yields null, so no presentation lock is taken on
		/// show.
		/// </summary>
		private bool isEffectsCadreWidget = true;

		private readonly AnimableList<Answer> dialogAnswers = new AnimableList<Answer>();

		/// <summary>
		/// Sets fast skip before forcing the finish, so the rewind and no-wait branches apply to
		/// the processing that follows.
		/// </summary>
		public void ActivateFastSkip()
		{
			isFastSkipActive = true;
			ForceFinish();
		}

		/// <summary>
		/// Per-character animated data, indexed 0 to 5 by the Char* properties.
		/// </summary>
		private readonly DialogCharacter[] dialogCharacters = new DialogCharacter[CharactersCount];
		private float autoContinueTimeout;
		private DialogCharacter activeCharacter;
		/// <summary>
		/// Set only by ForceFinish and never reset here. It empties the containers in FillState,
		/// sends Invisible straight to Finished, and ends Visible.
		/// </summary>
		private bool forceFinish;

		private bool isFastSkipActive;
		/// <summary>
		/// Starts true and is cleared in OnBuilt when any Continue or answer button exists.
		/// IsAutoContinue can turn it back on.
		/// </summary>
		private bool isAutoContinue = true;
		private CutSceneCadreWidget cutSceneCadreWidget;

		/// <summary>
		/// Game time at which Visible was entered; the auto-continue timeout is measured from it.
		/// </summary>
		private double visibleSinceTime;
		/// <summary>
		/// Held from the start of Show until ToInvisible frees it and sets it to null.
		/// </summary>
		private LockHelper.ILock cadreWidgetPresentationLock;
		/// <summary>
		/// Frame index stamped when Visible moves to Yield; Yield and OnYield wait until more than
		/// two frames have passed it.
		/// </summary>
		private int becomeYieldFrameIndex;
		/// <summary>
		/// Holds the clicked answer's marker only for the duration of the RiseFlag call; it is null
		/// at all other times.
		/// </summary>
		private string triggerButtonClickedMarkerId;

		public event Action OnShowing;
		public event Action OnShown;
		public event Action OnHiding;
		public event Action OnFinishing;
		/// <summary>
		/// Raised on any transition out of Yield.
		/// </summary>
		public event Action OnPhaseFinishing;

		/// <summary>
		/// One answer choice: its text, the id of the button that selects it, and the marker id
		/// reported through TriggeredMarker.
		/// </summary>
		public class Answer : IAnimable
		{
			[YuzuMember]
			public string Text
			{
				get => text;
				[Obsolete("Yuzu Only")]
				set => text = value;
			}

			[YuzuMember]
			public string ButtonId
			{
				get => buttonId;
				[Obsolete("Yuzu Only")]
				set => buttonId = value;
			}

			[YuzuMember]
			public string MarkerId
			{
				get => markerId;
				[Obsolete("Yuzu Only")]
				set => markerId = value;
			}

			private IAnimable owner;
			private string text;
			private string buttonId;
			private string markerId;

			/// <summary>
			/// The setter unbinds animators on both the previous and the new owner.
			/// </summary>
			IAnimable IAnimable.Owner
			{
				get => owner;
				set
				{
					owner?.UnbindAnimators();
					owner = value;
					owner?.UnbindAnimators();
				}
			}

			/// <summary>
			/// Starts with empty strings rather than nulls, so comparisons such as button.Id ==
			/// ButtonId see an empty value when a field is not serialized.
			/// </summary>
			public Answer()
			{
				Text = "";
				ButtonId = "";
				MarkerId = "";
			}

			public Answer(string text, string buttonId, string markerId)
			{
				Text = text;
				ButtonId = buttonId;
				MarkerId = markerId;
			}
		}

		/// <summary>
		/// Null when IsEffectsCadreWidget is off, so the null-conditional lock call in Invisible
		/// does nothing.
		/// </summary>
		private CutSceneCadreWidget EffectedCutSceneCadreWidget => isEffectsCadreWidget ? cutSceneCadreWidget : null;

		private DialogContainerCharactersPlaceholderWidget LeftCharactersContainer => leftCharactersContainerRef?.GetNode(this);

		private DialogContainerCharactersPlaceholderWidget RightCharactersContainer => rightCharactersContainerRef?.GetNode(this);

		private DialogFormWidget DialogForm => dialogFormRef?.GetNode(this);

		/// <summary>
		/// The state helper starts in Invisible. It is given ProcessStateInner to advance the state
		/// and OnStateChanged to react to transitions.
		/// </summary>
		public DialogWidget()
		{
			selectModeAnimationsHelper = new SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers>(this, "Mode");

			this.stateHelper =
				new StateHelper<State, StateFlag>(State.Invisible, ProcessStateInner, OnStateChanged);
		}

		public void SetCutSceneCadreWidget(CutSceneCadreWidget cutSceneCadreWidget)
		{
			this.cutSceneCadreWidget = cutSceneCadreWidget;
		}

		/// <summary>
		/// Force hide during processing text.
		/// </summary>
		private void ForceFinish()
		{
			// FillState runs with the flag already set, so both containers receive empty lists
			// before the state is processed. From Invisible this goes straight to Finished.
			forceFinish = true;
			FillState();
			stateHelper.ProcessState();
		}

		[YuzuMember]
		[TangerineIgnore]
		[Obsolete("For Migration Only")]
		public string DialogAnswerText
		{
			// Write-only migration property. Its value is turned into a single "Continue" answer,
			// and only if no answers exist yet.
			get => null;
			set
			{
				if (DialogAnswers.Count > 0)
				{
					return;
				}

				var answer = new Answer(value, "Continue", "");
				DialogAnswers.Add(answer);
			}
		}
		
		[YuzuAfterDeserialization]
		void AfterDeserialization()
		{
			// Moves keyframes from an old DialogAnswerText animator onto a new animator targeting
			// the first answer's Text, then drops the old animator.
			IAnimator dialogAnimator = Animators.FirstOrDefault(animator => animator.TargetPropertyPath == nameof(DialogAnswerText));
			if (dialogAnimator == null)
			{
				return;
			}

			var textAnimator = new Animator<string>
			{
				TargetPropertyPath = "DialogAnswers.Item[0].Text",
			};
			foreach (var keyframe in dialogAnimator.ReadonlyKeys)
			{
				textAnimator.ReadonlyKeys.Add(keyframe as Keyframe<string>);
			}

			// The new animator is added before the old one is removed, so the keyframes are never
			// left without an animator.
			Animators.Add(textAnimator);
			Animators.Remove(dialogAnimator);
		}

		/// <summary>
		/// Appends left container ids first, then right container ids, to the caller's list. A
		/// missing container contributes nothing.
		/// </summary>
		public void GetActiveCharacters(List<string> activeCharacters)
		{
			LeftCharactersContainer?.GetActiveCharactersId(activeCharacters);
			RightCharactersContainer?.GetActiveCharactersId(activeCharacters);
		}

		public bool IsLockedForCutscene()
		{
			// The dialog counts as locked in every state except Yield, Invisible and Finished.
			return stateHelper.Value != State.Yield && stateHelper.Value != State.Invisible &&
			       stateHelper.Value != State.Finished;
		}

		public IEnumerable<(string, object)> TangerineListModeAnimationIds() => selectModeAnimationsHelper.TangerineListAnimationIds();

		[YuzuMember]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListModeAnimationIds))]
		[TangerineStaticProperty]
		[Obsolete("Yuzu Only")]
		public string ModeAnimationId
		{
			get => selectModeAnimationsHelper.DisplayAnimationId;
			set => selectModeAnimationsHelper.DisplayAnimationId = value;
		}

		public string ModeRuntimeAnimationId => selectModeAnimationsHelper.AnimationId;

		/// <summary>
		/// Animated through SetAnimatedField; Shown copies it into the form.
		/// </summary>
		[YuzuMember]
		[TangerineKeyframeColor(26)]
		public string DialogText
		{
			get => dialogText;
			[Obsolete("Yuzu Only")]
			set => SetAnimatedField(ref dialogText, value);
		}

		[YuzuMember]
		public AnimableList<Answer> DialogAnswers
		{
			get => dialogAnswers;
			// The list created with the field is the only instance ever used; assigning a new one
			// throws.
			private set => throw new InvalidOperationException();
		}

		/// <summary>
		/// Each Char1 to Char6 property reads and writes the matching dialogCharacters element, 0
		/// to 5.
		/// </summary>
		[YuzuMember]
		[TangerineKeyframeColor(22)]
		[TangerineDropDownListPropertyEditor(nameof(ListAvailableAnimationForFirstCharacter))]
		public string Char1Animation
		{
			get => dialogCharacters[0].Animation;
			[Obsolete("Yuzu Only")]
			set => SetAnimatedField(ref dialogCharacters[0].Animation, value);
		}

		[YuzuMember]
		[TangerineKeyframeColor(22)]
		[TangerineDropDownListPropertyEditor(nameof(ListAvailableAnimationForSecondCharacter))]
		public string Char2Animation
		{
			get => dialogCharacters[1].Animation;
			[Obsolete("Yuzu Only")]
			set => SetAnimatedField(ref dialogCharacters[1].Animation, value);
		}

		[YuzuMember]
		[TangerineKeyframeColor(22)]
		[TangerineDropDownListPropertyEditor(nameof(ListAvailableAnimationForThirdCharacter))]
		public string Char3Animation
		{
			get => dialogCharacters[2].Animation;
			[Obsolete("Yuzu Only")]
			set => SetAnimatedField(ref dialogCharacters[2].Animation, value);
		}

		[YuzuMember]
		[TangerineKeyframeColor(22)]
		[TangerineDropDownListPropertyEditor(nameof(ListAvailableAnimationForFourthCharacter))]
		public string Char4Animation
		{
			get => dialogCharacters[3].Animation;
			[Obsolete("Yuzu Only")]
			set => SetAnimatedField(ref dialogCharacters[3].Animation, value);
		}

		[YuzuMember]
		[TangerineKeyframeColor(22)]
		[TangerineDropDownListPropertyEditor(nameof(ListAvailableAnimationForFifthCharacter))]
		public string Char5Animation
		{
			get => dialogCharacters[4].Animation;
			[Obsolete("Yuzu Only")]
			set => SetAnimatedField(ref dialogCharacters[4].Animation, value);
		}

		[YuzuMember]
		[TangerineKeyframeColor(22)]
		[TangerineDropDownListPropertyEditor(nameof(ListAvailableAnimationForSixthCharacter))]
		public string Char6Animation
		{
			get => dialogCharacters[5].Animation;
			[Obsolete("Yuzu Only")]
			set => SetAnimatedField(ref dialogCharacters[5].Animation, value);
		}

		[YuzuMember]
		[TangerineKeyframeColor(23)]
		public bool IsChar1Active
		{
			get => dialogCharacters[0].IsActive;
			[Obsolete("Yuzu Only")]
			set => SetAnimatedField(ref dialogCharacters[0].IsActive, value);
		}

		[YuzuMember]
		[TangerineKeyframeColor(23)]
		public bool IsChar2Active
		{
			get => dialogCharacters[1].IsActive;
			[Obsolete("Yuzu Only")]
			set => SetAnimatedField(ref dialogCharacters[1].IsActive, value);
		}

		[YuzuMember]
		[TangerineKeyframeColor(23)]
		public bool IsChar3Active
		{
			get => dialogCharacters[2].IsActive;
			[Obsolete("Yuzu Only")]
			set => SetAnimatedField(ref dialogCharacters[2].IsActive, value);
		}

		[YuzuMember]
		[TangerineKeyframeColor(23)]
		public bool IsChar4Active
		{
			get => dialogCharacters[3].IsActive;
			[Obsolete("Yuzu Only")]
			set => SetAnimatedField(ref dialogCharacters[3].IsActive, value);
		}

		[YuzuMember]
		[TangerineKeyframeColor(23)]
		public bool IsChar5Active
		{
			get => dialogCharacters[4].IsActive;
			[Obsolete("Yuzu Only")]
			set => SetAnimatedField(ref dialogCharacters[4].IsActive, value);
		}

		[YuzuMember]
		[TangerineKeyframeColor(23)]
		public bool IsChar6Active
		{
			get => dialogCharacters[5].IsActive;
			[Obsolete("Yuzu Only")]
			set => SetAnimatedField(ref dialogCharacters[5].IsActive, value);
		}

		[YuzuMember]
		[TangerineKeyframeColor(24)]
		public bool IsChar1Left
		{
			get => dialogCharacters[0].IsLeft;
			[Obsolete("Yuzu Only")]
			set => SetAnimatedField(ref dialogCharacters[0].IsLeft, value);
		}

		[YuzuMember]
		[TangerineKeyframeColor(24)]
		public bool IsChar2Left
		{
			get => dialogCharacters[1].IsLeft;
			[Obsolete("Yuzu Only")]
			set => SetAnimatedField(ref dialogCharacters[1].IsLeft, value);
		}

		[YuzuMember]
		[TangerineKeyframeColor(24)]
		public bool IsChar3Left
		{
			get => dialogCharacters[2].IsLeft;
			[Obsolete("Yuzu Only")]
			set => SetAnimatedField(ref dialogCharacters[2].IsLeft, value);
		}

		[YuzuMember]
		[TangerineKeyframeColor(24)]
		public bool IsChar4Left
		{
			get => dialogCharacters[3].IsLeft;
			[Obsolete("Yuzu Only")]
			set => SetAnimatedField(ref dialogCharacters[3].IsLeft, value);
		}

		[YuzuMember]
		[TangerineKeyframeColor(24)]
		public bool IsChar5Left
		{
			get => dialogCharacters[4].IsLeft;
			[Obsolete("Yuzu Only")]
			set => SetAnimatedField(ref dialogCharacters[4].IsLeft, value);
		}

		[YuzuMember]
		[TangerineKeyframeColor(24)]
		public bool IsChar6Left
		{
			get => dialogCharacters[5].IsLeft;
			[Obsolete("Yuzu Only")]
			set => SetAnimatedField(ref dialogCharacters[5].IsLeft, value);
		}

		[YuzuMember]
		[TangerineKeyframeColor(19)]
		public bool IsDialogVisible
		{
			get => isDialogVisible;
			[Obsolete("Yuzu Only")]
			set => SetAnimatedField(ref isDialogVisible, value);
		}

		/// <summary>
		/// Setting a scene path also stamps Order with the 1-based slot, here 1, and 2 to 6 for the
		/// following paths.
		/// </summary>
		[YuzuMember]
		[TangerineKeyframeColor(25)]
		[TangerineFileProperty(new[] { "tan", "scene" })]
		public string Char1TanPath
		{
			get => dialogCharacters[0].TanPath;
			[Obsolete("Yuzu Only")]
			set
			{
				SetAnimatedField(ref dialogCharacters[0].TanPath, value);
				SetAnimatedField(ref dialogCharacters[0].Order, 1);
			}
		}

		[YuzuMember]
		[TangerineKeyframeColor(25)]
		[TangerineFileProperty(new[] { "tan", "scene" })]
		public string Char2TanPath
		{
			get => dialogCharacters[1].TanPath;
			[Obsolete("Yuzu Only")]
			set
			{
				SetAnimatedField(ref dialogCharacters[1].TanPath, value);
				SetAnimatedField(ref dialogCharacters[1].Order, 2);
			}
		}

		[YuzuMember]
		[TangerineKeyframeColor(25)]
		[TangerineFileProperty(new[] { "tan", "scene" })]
		public string Char3TanPath
		{
			get => dialogCharacters[2].TanPath;
			[Obsolete("Yuzu Only")]
			set
			{
				SetAnimatedField(ref dialogCharacters[2].TanPath, value);
				SetAnimatedField(ref dialogCharacters[2].Order, 3);
			}
		}

		[YuzuMember]
		[TangerineKeyframeColor(25)]
		[TangerineFileProperty(new[] { "tan", "scene" })]
		public string Char4TanPath
		{
			get => dialogCharacters[3].TanPath;
			[Obsolete("Yuzu Only")]
			set
			{
				SetAnimatedField(ref dialogCharacters[3].TanPath, value);
				SetAnimatedField(ref dialogCharacters[3].Order, 4);
			}
		}

		[YuzuMember]
		[TangerineKeyframeColor(25)]
		[TangerineFileProperty(new[] { "tan", "scene" })]
		public string Char5TanPath
		{
			get => dialogCharacters[4].TanPath;
			[Obsolete("Yuzu Only")]
			set
			{
				SetAnimatedField(ref dialogCharacters[4].TanPath, value);
				SetAnimatedField(ref dialogCharacters[4].Order, 5);
			}
		}

		[YuzuMember]
		[TangerineKeyframeColor(25)]
		[TangerineFileProperty(new[] { "tan", "scene" })]
		public string Char6TanPath
		{
			get => dialogCharacters[5].TanPath;
			[Obsolete("Yuzu Only")]
			set
			{
				SetAnimatedField(ref dialogCharacters[5].TanPath, value);
				SetAnimatedField(ref dialogCharacters[5].Order, 6);
			}
		}

		[YuzuMember]
		[TangerineKeyframeColor(29)]
		public bool IsEffectsCadreWidget
		{
			get => isEffectsCadreWidget;
			[Obsolete("Yuzu Only")]
			set => SetAnimatedField(ref isEffectsCadreWidget, value);
		}

		/// <summary>
		/// Static, not keyframed. It only matters when OnBuilt merges it into isAutoContinue.
		/// </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		public bool IsAutoContinue
		{
			get => isAutoContinueEnabled;
			[Obsolete("Yuzu Only")]
			set => isAutoContinueEnabled = value;
		}

		/// <summary>
		/// Seconds of game time that Visible waits before auto-continuing. The timer is scheduled
		/// only when the value is greater than 0.
		/// </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		public float AutoContinueTimeout
		{
			get => autoContinueTimeout;
			[Obsolete("Yuzu Only")]
			set => autoContinueTimeout = value;
		}

		/// <summary>
		/// Loads the character's emotion scene synchronously and lists its Play markers whose id
		/// does not contain "hide", with each id used as both label and value. An empty path or a
		/// failed load yields nothing.
		/// </summary>
		private IEnumerable<(string, object)> ListAvailableAnimationForFirstCharacter(int characterIndex)
		{
			if (string.IsNullOrEmpty(dialogCharacters[characterIndex].TanPath))
			{
				yield break;
			}

			DialogCharacterEmotionWidget emotionWidget =
				AssetsManager.Instance.GetSimpleSync<DialogCharacterEmotionWidget>(
					dialogCharacters[characterIndex].TanPath, AssetsManager.PreloadAssetsType.Always).Value;
			if (emotionWidget == null)
			{
				yield break;
			}

			foreach (Marker marker in emotionWidget.GetAnimationMarkers())
			{
				if (marker.Action == MarkerAction.Play && !marker.Id.Contains("hide"))
				{
					yield return (marker.Id, marker.Id);
				}
			}
		}

		/// <summary>
		/// This and the following five wrappers give the editor a parameterless list for slots 0 to
		/// 5.
		/// </summary>
		public IEnumerable<(string, object)> ListAvailableAnimationForFirstCharacter() =>
			ListAvailableAnimationForFirstCharacter(0);

		public IEnumerable<(string, object)> ListAvailableAnimationForSecondCharacter() =>
			ListAvailableAnimationForFirstCharacter(1);

		public IEnumerable<(string, object)> ListAvailableAnimationForThirdCharacter() =>
			ListAvailableAnimationForFirstCharacter(2);

		public IEnumerable<(string, object)> ListAvailableAnimationForFourthCharacter() =>
			ListAvailableAnimationForFirstCharacter(3);

		public IEnumerable<(string, object)> ListAvailableAnimationForFifthCharacter() =>
			ListAvailableAnimationForFirstCharacter(4);

		public IEnumerable<(string, object)> ListAvailableAnimationForSixthCharacter() =>
			ListAvailableAnimationForFirstCharacter(5);

		protected override void OnAnimated()
		{
			// Each animation tick re-collects the characters and advances the state.
			OnAnimatedPartial();
		}

		private void ClickContinueButton()
		{
			// The flag is consumed in WaitingForContainer, where it skips typing, or in Visible,
			// where it ends the line.
			stateHelper.RiseFlag(StateFlag.ContinueButtonClicked);
		}

		private void ClickTriggerButton(string trigger)
		{
			// The marker is visible only while RiseFlag runs and is reset right after.
			triggerButtonClickedMarkerId = trigger;
			stateHelper.RiseFlag(StateFlag.TriggerButtonClicked);
			triggerButtonClickedMarkerId = null;
		}

		bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
		{
			// Editor edits coming from outside lock the mode, transform and cadre-effect
			// properties. Internal edits are never locked.
			if (isExternal)
			{
				switch (propertyName)
				{
					case nameof(ModeAnimationId):
					case nameof(Position):
					case nameof(Scale):
					case nameof(Pivot):
					case nameof(IsEffectsCadreWidget):
						return true;
				}
			}

			return false;
		}

		protected override void OnBuilt()
		{
			// The base build runs first, so the descendants queried in OnBuiltPartial already
			// exist.
			base.OnBuilt();
			OnBuiltPartial();
		}

		void OnStateChanged(State newState, State oldState)
		{
			switch (newState)
			{
				case State.WaitingForContainer:
					// Showing and shown events are suppressed when the dialog is forced to finish
					// or not animated.
					if (!forceFinish && isAnimated)
					{
						OnShowing?.Invoke();
					}

					break;
				case State.Visible:
					if (!forceFinish && isAnimated)
					{
						OnShown?.Invoke();
					}

					break;
				case State.Hiding:
					OnHiding?.Invoke();
					break;
				case State.Finishing:
					OnFinishing?.Invoke();
					break;
				case State.ToInvisible:
					// The cleanup runs once per entry into ToInvisible: it hides the children,
					// clears AdvancedByCutscene, disables hit testing and frees the cadre lock.
					if (oldState != State.ToInvisible)
					{
						HideElements();
						AdvancedByCutscene = false;
						HitTestTarget = false;
						if (cadreWidgetPresentationLock != null)
						{
							cadreWidgetPresentationLock.Free();
							cadreWidgetPresentationLock = null;
						}
					}

					break;
			}

			// Any transition out of Yield ends a phase, whatever the new state is.
			if (oldState == State.Yield)
			{
				OnPhaseFinishing?.Invoke();
			}

			OnStateChangedPartial(newState, oldState);
		}

		/// <summary>
		/// Advances at most one step per call. Each branch either waits for a later ProcessState
		/// call or assigns the next state.
		/// </summary>
		private void ProcessStateInner()
		{
			// Starts the marker on the Mode animation. When not animated or fast-skipping, the
			// animation is rewound at once. It then subscribes so that the animation stopping
			// re-processes the state.
			void ProcessCommonState(string animationName, State nextState)
			{
				TryRunAnimation(animationName, selectModeAnimationsHelper.AnimationId, 0);
				if (!isAnimated || isFastSkipActive)
				{
					this.RewindAnimation(selectModeAnimationsHelper.AnimationId);
				}

				this.SubscribeAnimationStopped(selectModeAnimationsHelper.AnimationId, stateHelper.ProcessState);
				stateHelper.Value = nextState;
			}

			var form = DialogForm;
			var leftContainer = LeftCharactersContainer;
			var rightContainer = RightCharactersContainer;
			switch (stateHelper.Value)
			{
				case State.Invisible:
					// A forced finish never shows the dialog.
					if (forceFinish)
					{
						stateHelper.Value = State.Finished;

						break;
					}

					// Showing starts only when the keyframed visibility and both cutscene flags
					// are all set. Hit testing is enabled only after Show starts.
					if (IsDialogVisible && CutsceneRunning && AdvancedByCutscene)
					{
						EffectedCutSceneCadreWidget?.PresentationLocker.Lock(ref cadreWidgetPresentationLock);
						ProcessCommonState("Show", State.Showing);
						HitTestTarget = true;
					}

					break;
				case State.Showing:
					// Waits for Show to stop unless it is not animated or fast-skipping. The
					// animation is then stopped explicitly.
					if (this.IsAnimationRunning(selectModeAnimationsHelper.AnimationId) && isAnimated && !isFastSkipActive)
					{
						break;
					}

					this.StopAnimation(selectModeAnimationsHelper.AnimationId);
					stateHelper.Value = State.Shown;

					break;
				// Containers move in, and the form gets the text, the answers, the active
				// character, and the first name shown on the active character's side, or ("", 1)
				// when that side is empty.
				case State.Shown:
					leftContainer?.MoveIn();
					rightContainer?.MoveIn();
					if (form != null)
					{
						var displayedCharacters = new List<(string, int)>();
						if (activeCharacter.IsLeft)
						{
							leftContainer?.GetActiveCharactersName(displayedCharacters);
						}
						else
						{
							rightContainer?.GetActiveCharactersName(displayedCharacters);
						}

						form.FillState(DialogText, DialogAnswers, activeCharacter,
							displayedCharacters.Count > 0 ? displayedCharacters[0] : ("", 1), IsDialogVisible);
					}

					stateHelper.Value = State.WaitingForContainer;

					break;
				case State.WaitingForContainer:
					// && binds tighter than ||. The state becomes Visible when both containers
					// exist and are unlocked, or when either is missing, and the form is shown and
					// typed, or in any case when not animated or fast-skipping.
					if ((leftContainer == null || rightContainer == null ||
					     !rightContainer.IsLockedForDialog() && !leftContainer.IsLockedForDialog()) &&
					    form != null && form.IsShown() && form.IsTyped() || !isAnimated ||
					    isFastSkipActive)
					{
						stateHelper.Value = State.Visible;
					}

					// A continue click or a forced finish while waiting skips the form's text
					// animation.
					if (stateHelper.ConsumeFlag(StateFlag.ContinueButtonClicked, true) || forceFinish)
					{
						form?.TrySkipTextAnimation();
					}

					break;
				case State.Visible:
					var dialogTime = 0.0;
					GetCurrentTimePartial(ref dialogTime);
					// Stays Visible unless there is a click, a forced finish, a hidden dialog, or
					// an elapsed auto-continue. Example: timeout 3, visible since 10.0, now 12.5
					// gives 2.5 < 3, so it waits; at 13.0 it proceeds. When not animated, it waits
					// for a click.
					if (!stateHelper.ConsumeFlag(StateFlag.ContinueButtonClicked, false) &&
					    !stateHelper.ConsumeFlag(StateFlag.TriggerButtonClicked, false) && !forceFinish &&
					    IsDialogVisible && (!isAutoContinue || dialogTime - visibleSinceTime < AutoContinueTimeout
					      || !isAnimated))
					{
						break;
					}

					if (stateHelper.ConsumeFlag(StateFlag.TriggerButtonClicked, false))
					{
						TriggeredMarker = triggerButtonClickedMarkerId;
					}

					// It leaves via ToInvisible when hidden, forced, or while the cutscene runs.
					// Otherwise the dialog stays visible but stops, yielding until the cutscene
					// advances it.
					if (!IsDialogVisible || forceFinish || IsDialogVisible && CutsceneRunning)
					{
						stateHelper.Value = State.ToInvisible;
						break;
					}

					GetCurrentFrameIndexPartial(ref becomeYieldFrameIndex);
					AdvancedByCutscene = false;

					stateHelper.Value = State.Yield;

					break;
				case State.Yield:
					var index = 0;
					GetCurrentFrameIndexPartial(ref index);

					// After more than two frames with no advance, and with auto-continue off or
					// not animated, it hides. Example: yield at frame 100 gives frame 103, 3 > 2,
					// so it hides. It hides immediately once visibility turns off.
					if ((!AdvancedByCutscene && index - becomeYieldFrameIndex > 2 && (!isAutoContinue || !isAnimated))
					    || !IsDialogVisible)
					{
						stateHelper.Value = State.ToInvisible;
						break;
					}

					if (!AdvancedByCutscene)
					{
						break;
					}

					// The cutscene set AdvancedByCutscene again, so the next line is shown without
					// replaying Show.
					stateHelper.Value = State.Shown;

					break;
				case State.ToInvisible:
					// Plays "Hide". The ToInvisible cleanup has already run in OnStateChanged.
					ProcessCommonState("Hide", State.Hiding);

					break;
				case State.Hiding:
					// Mirrors Showing: it waits for Hide to stop, then returns to Invisible, ready
					// for the next Show.
					if (this.IsAnimationRunning(selectModeAnimationsHelper.AnimationId) && isAnimated && !isFastSkipActive)
					{
						break;
					}

					this.StopAnimation(selectModeAnimationsHelper.AnimationId);
					stateHelper.Value = State.Invisible;

					break;
				case State.Finishing:
					// Completes as soon as the Mode animation has stopped, or immediately when not
					// animated or fast-skipping.
					if (!this.IsAnimationRunning(selectModeAnimationsHelper.AnimationId) || !isAnimated || isFastSkipActive)
					{
						this.StopAnimation(selectModeAnimationsHelper.AnimationId);
						stateHelper.Value = State.Finished;
					}

					break;
				case State.Finished:
					break;
			}
		}

		private void HideElements()
		{
			LeftCharactersContainer?.Hide();
			RightCharactersContainer?.Hide();
			DialogForm?.Hide();
		}

		private void FillState()
		{
			// Without animation, containers are emptied first, so characters are replaced instead
			// of transitioning.
			if (!isAnimated || isFastSkipActive)
			{
				LeftCharactersContainer?.ClearCharacters();
				RightCharactersContainer?.ClearCharacters();
			}

			List<DialogCharacter> leftCharacters = new List<DialogCharacter>();
			List<DialogCharacter> rightCharacters = new List<DialogCharacter>();
			// Only characters with a scene path are placed, by their IsLeft flag. If several are
			// active, the last one in slot order becomes activeCharacter.
			if (IsDialogVisible && !forceFinish)
			{
				for (int i = 0; i < CharactersCount; i++)
				{
					if (!string.IsNullOrEmpty(dialogCharacters[i].TanPath))
					{
						if (dialogCharacters[i].IsLeft)
						{
							leftCharacters.Add(dialogCharacters[i]);
						}
						else
						{
							rightCharacters.Add(dialogCharacters[i]);
						}

						if (dialogCharacters[i].IsActive)
						{
							activeCharacter = dialogCharacters[i];
						}
					}
				}
			}

			// Always called, so a hidden or forced dialog sends empty lists to both sides.
			LeftCharactersContainer?.FillState(leftCharacters);
			RightCharactersContainer?.FillState(rightCharacters);
		}

		private void OnBuiltPartial()
		{
			var dialogForm = DialogForm;
			if (dialogForm != null)
			{
				// The skip handler is attached only while the button has no Clicked handler, which
				// keeps rebuilds from stacking it.
				if (dialogForm.SkipButton != null && dialogForm.SkipButton.Clicked == null)
				{
					dialogForm.SkipButton.Clicked += ForceFinish;
				}

				// Removing before adding keeps one subscription across repeated builds. The same
				// pattern is used for buttons and containers below.
				dialogForm.Shown -= stateHelper.ProcessState;
				dialogForm.Shown += stateHelper.ProcessState;
			}

			// Any "Continue" button makes continuing click-driven, which disables auto-continue
			// unless IsAutoContinue is set.
			foreach (var continueWidget in Descendants.OfType<Button>().Where(n => n.Id == "Continue"))
			{
				continueWidget.Clicked -= ClickContinueButton;
				continueWidget.Clicked += ClickContinueButton;
				isAutoContinue = false;
			}

			foreach (var button in Descendants.OfType<Button>())
			{
				foreach (var answer in dialogAnswers)
				{
					// Each non-Continue button whose id matches an answer gets a handler that
					// reports that answer's marker. Its previous handler is detached first.
					if (button.Id == answer.ButtonId && button.Id != "Continue")
					{
						if (subscribedButtonClickActions.TryGetValue(button, out Action action))
						{
							button.Clicked -= action;
							subscribedButtonClickActions.Remove(button);
						}

						action = () => { ClickTriggerButton(answer.MarkerId); };
						subscribedButtonClickActions.Add(button, action);
						button.Clicked += action;
						isAutoContinue = false;
					}
				}
			}

			// Auto-continue stays on when no buttons were found, or when the serialized setting
			// forces it.
			isAutoContinue = isAutoContinue || IsAutoContinue;

			// These lines subscribe to each side container that exists.
			var rightContainer = RightCharactersContainer;
			if (rightContainer != null)
			{
				rightContainer.CharacterStateStabilized -= stateHelper.ProcessState;
				rightContainer.CharacterStateStabilized += stateHelper.ProcessState;
			}

			var leftContainer = LeftCharactersContainer;
			if (leftContainer != null)
			{
				leftContainer.CharacterStateStabilized -= stateHelper.ProcessState;
				leftContainer.CharacterStateStabilized += stateHelper.ProcessState;
			}
		}

		private void OnStateChangedPartial(State newState, State oldState)
		{
			switch (newState)
			{
				case State.Visible:
					// The time stamp is taken before scheduling, so the timeout task and the
					// Visible check share one start point.
					visibleSinceTime = TimeManager.Instance.SessionInGameTime;

					if (isAutoContinue && AutoContinueTimeout > 0)
					{
						Tasks.Add(Timeout(AutoContinueTimeout));
					}

					break;
				case State.Yield:
					// OnYield re-processes the state once the two-frame wait has passed, even if
					// nothing else triggers it.
					Tasks.Add(OnYield);
					break;
			}
		}

		/// <summary>
		/// Yields the remaining seconds until timeout has elapsed since the task started, then
		/// re-processes the state. Example: timeout 3 started at 10.0 yields 3, then 1.5 at 11.5,
		/// and stops at 13.0.
		/// </summary>
		private IEnumerator<object> Timeout(float timeout)
		{
			var time = TimeManager.Instance.SessionInGameTime;
			for (var remain = timeout - (TimeManager.Instance.SessionInGameTime - time); remain > 0; remain = timeout - (TimeManager.Instance.SessionInGameTime - time))
			{
				yield return remain;
			}

			stateHelper.ProcessState();
		}

		private IEnumerator<object> OnYield()
		{
			// Waits a frame at a time until more than two frames have passed since
			// becomeYieldFrameIndex.
			var index = 0;
			while (true)
			{
				yield return null;
				GetCurrentFrameIndexPartial(ref index);
				if (index - becomeYieldFrameIndex > 2)
				{
					break;
				}
			}

			stateHelper.ProcessState();
		}

		private void OnAnimatedPartial()
		{
			// Characters are filled before the state is processed, so activeCharacter is current
			// when Shown reads it.
			FillState();
			stateHelper.ProcessState();
		}

		private void GetCurrentFrameIndexPartial(ref int index)
		{
			// Frame index from the game singleton, used only for the yield frame counting.
			index = Game.Instance.FrameIndex;
		}

		private void GetCurrentTimePartial(ref double time)
		{
			// Session game time, the same clock the timeout task and visibleSinceTime use.
			time = TimeManager.Instance.SessionInGameTime;
		}
	}
}
