/*
 * Runs a cutscene inside a fragment node through a state machine that goes Detached, Inactive,
 * CanShow, CameraGoesToPosition, Showing and Waiting. Lifecycle hooks and the public calls
 * (AllowShowCutScene, Continue, FinishShowingPostCutscene, ForceUpdate) all end in
 * stateHelper.ProcessState, which runs ProcessStateInner. The input state is derived from the
 * cutscene state through a subscription. The next cutscene source comes from CutScenesManager, and
 * its widget comes from AssetsManager and is added as a child node. Entering Detached or Inactive
 * tears that pair down again. The skip button plays a fade and then sets a fast-skip flag, which
 * continues waits whose reason starts with ClickPrefix.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.Assets;
using Cyvinix.Core1.Common.Camera;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using static Cyvinix.Core1.Common.Yuzu.PersistenceLibrary;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Lime;
using Yuzu;

namespace Robot.Layer3.Common.CutscenesSystem
{
	[TangerineRegisterNode(CanBeRoot = true)]
	[TangerineMenuPath("Custom/Fragments/")]
	public class FragmentCutScene : FragmentInput, ICloneable, IFastSkippableHost, IPropertyLocker
	{
		/// <summary>
		/// While fast skip is active, the Waiting case continues a wait by itself when its reason
		/// starts with this prefix.
		/// </summary>
		public const string ClickPrefix = "Click";

		/// <summary>
		/// The main state machine. Its flags are one-shot requests: AllowShowCutScene and Continue
		/// raise them, and ProcessStateInner consumes them.
		/// </summary>
		private StateHelper<CutSceneState, StateFlag> stateHelper;

		/// <summary>
		/// Input-facing state that ProcessInputStateInner recomputes from the main state through
		/// GetInputState.
		/// </summary>
		private StateHelper<InputFragmentState> inputStateHelper;

		private CutSceneWidget cutScene;

		/// <summary>
		/// Set by CutScenesManager.ConsumeNextCutScene in the CanShow case. It receives OnAppeared,
		/// OnStarted, OnFinished and OnDisappeared, and is cleared on entering Detached or
		/// Inactive.
		/// </summary>
		private ICutSceneSource cutSceneSource;

		/// <summary>
		/// Looked up on appear and cleared on disappear. While it is null, ProcessStateInner
		/// returns at once and the state does not move.
		/// </summary>
		private IFragmentCutSceneEnvironment cutSceneEnvironment;

		/// <summary>
		/// Created in CanShow only for a cutscene with a non-static camera and initial camera
		/// parameters. Once it exists, OnUpdating advances it every frame.
		/// </summary>
		private SmoothCameraHelper smoothCameraHelper;

		/// <summary>
		/// Makes sure the source gets OnFinished at most once per cutscene. Its value is passed to
		/// OnDisappeared and reset on teardown.
		/// </summary>
		private bool isOnFinishedRaised;

		/// <summary>
		/// Recomputed at the end of every ProcessStateInner run that has an environment.
		/// </summary>
		private bool isUserInputBlocked;

		private SubscriptionHelper fastSkipChanged;
		/// <summary>
		/// Set by SkipCutscene after the fade-in ends and exposed through IFastSkippableHost. Reset
		/// on entering Detached or Inactive.
		/// </summary>
		private bool isFastSkipActivated;


		public override InputFragmentState InputState => inputStateHelper.Value;

		SubscriptionHelper IFastSkippableHost.Changed => fastSkipChanged;

		bool IFastSkippableHost.IsFastSkipRequired => isFastSkipActivated;

		/// <summary>
		/// Calls the parameterless constructor first so the select-animation and reference helpers
		/// exist before Setup links them.
		/// </summary>
		public FragmentCutScene(int fragmentLayer) : this()
		{
			Setup(fragmentLayer);
		}

		protected sealed override void Setup(int fragmentLayer)
		{
			base.Setup(fragmentLayer);

			//Instances
			fastSkipChanged = new BasicSubscriptionHelper(nameof(fastSkipChanged) + "@" + nameof(FragmentCutScene));
			// Both helpers start in Detached. The subscription below makes stateHelper run
			// inputStateHelper.ProcessState whenever it notifies its subscribers, so the input
			// state follows the cutscene state.
			inputStateHelper = new StateHelper<InputFragmentState>(InputFragmentState.Detached, ProcessInputStateInner);
			stateHelper = new StateHelper<CutSceneState, StateFlag>(CutSceneState.Detached, ProcessStateInner, OnStateChangedInner);

			//Links
			stateHelper.Subscribe(inputStateHelper.ProcessState);

			// Hands over attach and detach callbacks so that SkipCutscene is hooked to whichever
			// widget the reference helper holds, and unhooked from it later.
			skipButtonReferenceHelper.Resetup(widget => { widget.Clicked += SkipCutscene; }, widget => { widget.Clicked -= SkipCutscene; });
		}

		public void AllowShowCutScene()
		{
			// Only the CanShow case consumes this flag, and it then takes the next cutscene from
			// the manager.
			stateHelper.RiseFlag(StateFlag.ShowAllowed);
		}


		public bool IsNextCutsceneRequiresImmediateLaunch()
		{
			return CutScenesManager.Instance.IsNextCutsceneRequiresImmediateLaunch();
		}


		protected override void OnAppeared()
		{
			base.OnAppeared();

			// Looked up before processing because ProcessStateInner does nothing while the
			// environment is null.
			if (cutSceneEnvironment == null)
			{
				cutSceneEnvironment = new DefaultNodesContextSeeker(this).FindContext<IFragmentCutSceneEnvironment>();
			}

			stateHelper.ProcessState();
			inputStateHelper.ProcessState();
		}

		protected override void OnDisappeared()
		{
			base.OnDisappeared();

			// Processing happens before the environment is cleared so the current state can still
			// react to the detach. After the null assignment, ProcessStateInner returns
			// immediately.
			stateHelper.ProcessState();
			inputStateHelper.ProcessState();

			cutSceneEnvironment = null;
		}

		public void Continue()
		{
			// The Waiting case consumes this flag, calls cutScene.Continue and goes back to
			// Showing.
			stateHelper.RiseFlag(StateFlag.ContinueTriggered);
		}

		public void ForceUpdate()
		{
			stateHelper.ProcessState();
		}

		protected override void OnUpdating(float delta)
		{
			// The camera helper is advanced before processing, so the CameraGoesToPosition case
			// sees IsComplete from this same frame.
			smoothCameraHelper?.Update(delta);
			stateHelper.ProcessState();

			base.OnUpdating(delta);
		}


		public string GetWaitingReason()
		{
			// Returns null unless a cutscene exists and the state is Waiting.
			if (cutScene == null || stateHelper.Value != CutSceneState.Waiting)
			{
				return null;
			}

			return cutScene.GetWaitingReason();
		}

		public void SubscribeOnInputState(Action onChanged)
		{
			inputStateHelper.Subscribe(onChanged);
		}

		public void UnsubscribeOnInputState(Action onChanged)
		{
			inputStateHelper.Unsubscribe(onChanged);
		}

		public void FinishShowingPostCutscene()
		{
			if (cutScene == null)
			{
				return;
			}

			// Processing right after the fast release lets the Showing case react within this call
			// instead of on the next update.
			cutScene.FastRelease();

			stateHelper.ProcessState();
		}


		public bool IsUserInputBlocked()
		{
			return isUserInputBlocked;
		}

		public void SaveCheckPointInput()
		{
			// Stores the current waiting reason, which is null outside Waiting. ActivateCutScene
			// later passes the stored reason to Activate, and a non-null reason also makes the
			// camera move use MinDistance.
			CutScenesManager.Instance.SaveCheckPointInput(GetWaitingReason());
		}

		#region Private methods

		/// <summary>
		/// On entering Detached or Inactive, the current cutscene is torn down. The widget is
		/// unlinked and the source is told whether OnFinished fired. Both references are then
		/// dropped so that CanShow can take a fresh pair.
		/// </summary>
		void OnStateChangedInner(CutSceneState newState, CutSceneState oldState)
		{
			switch (newState)
			{
				case CutSceneState.Detached:
				case CutSceneState.Inactive:
					isFastSkipActivated = false;
					cutScene?.Unlink();
					cutSceneSource?.OnDisappeared(isOnFinishedRaised);
					isOnFinishedRaised = false;
					cutSceneSource = null;
					cutScene = null;

					break;
			}
		}

		private void ProcessStateInner()
		{
			void ActivateCutScene()
			{
				cutScene.Activate(CutScenesManager.Instance.GetCheckPointInputReason());
				cutSceneSource.OnStarted();
			}

			void TryNotifyCutSceneSourceFinished()
			{
				if (isOnFinishedRaised)
				{
					return;
				}

				isOnFinishedRaised = true;
				// Clears the saved checkpoint reason before notifying, so later activations read
				// null from GetCheckPointInputReason.
				CutScenesManager.Instance.SaveCheckPointInput(null);
				cutSceneSource.OnFinished();
			}

			if (cutSceneEnvironment == null)
			{
				return;
			}

			// The camera is fetched on every run, but only the CanShow case uses it.
			var camera = cutSceneEnvironment.GetCamera();

			switch (stateHelper.Value)
			{
				case CutSceneState.Detached:
				{
					if (IsAttached)
					{
						stateHelper.Value = CutSceneState.Inactive;
					}

					break;
				}
				case CutSceneState.Inactive:
				{
					if (!IsAttached)
					{
						stateHelper.Value = CutSceneState.Detached;
					}
					else if (CutScenesManager.Instance.CanShowCutScene())
					{
						stateHelper.Value = CutSceneState.CanShow;
					}

					break;
				}
				case CutSceneState.CanShow:
				{
					if (!IsAttached)
					{
						stateHelper.Value = CutSceneState.Detached;
					}
					else if (stateHelper.ConsumeFlag(StateFlag.ShowAllowed) || stateHelper.WasValueInProcessStateChain(CutSceneState.Showing))
					{
						var loadingDescriptor = CutScenesManager.Instance.GetNextCutSceneLoadingDescriptor(true);

						// The descriptor is read before the source is consumed. If no source is
						// returned, the state falls back to Inactive and no widget is loaded.
						if ((cutSceneSource = CutScenesManager.Instance.ConsumeNextCutScene()) == null)
						{
							stateHelper.Value = CutSceneState.Inactive;
						}
						else
						{
							cutScene = AssetsManager.Instance.Get<CutSceneWidget>(loadingDescriptor, true).Value;

							cutScene.ExpandToContainerWithAnchors(this);
							cutScene.ProvideEnvironment(cutSceneEnvironment);

							AddNode(cutScene);
							cutSceneSource.OnAppeared();

							// The camera moves only when the widget does not use a static camera
							// and reports initial parameters. Otherwise the cutscene activates at
							// once.
							if (!cutScene.StaticCamera && cutScene.TryGetInitialCameraParameters(out var position, out var zoom))
							{
								const float MinDistance = 0f;

								// The last argument is MinDistance (0) for an immediate camera or
								// when a checkpoint reason is saved, and 0.6 otherwise.
								smoothCameraHelper = new SmoothCameraHelper(
									camera,
									camera.Position,
									position,
									camera.Zoom,
									zoom,
									cutScene.IsImmediateCamera || CutScenesManager.Instance.GetCheckPointInputReason() != null
										? MinDistance
										: 0.6f
								);

								stateHelper.Value = CutSceneState.CameraGoesToPosition;
								// The state is set before subscribing, so the callback, even if it
								// runs at once, sees CameraGoesToPosition and can move on to
								// Showing.
								smoothCameraHelper.SubscribeOrInvoke(stateHelper.ProcessState);
							}
							else
							{
								ActivateCutScene();
								stateHelper.Value = CutSceneState.Showing;
							}
						}
					}

					break;
				}
				case CutSceneState.CameraGoesToPosition:
				{
					if (!IsAttached)
					{
						stateHelper.Value = CutSceneState.Detached;
					}
					else if (smoothCameraHelper == null || smoothCameraHelper.IsComplete)
					{
						ActivateCutScene();
						stateHelper.Value = CutSceneState.Showing;
					}

					break;
				}
				case CutSceneState.Showing:
				{
					if (!IsAttached)
					{
						stateHelper.Value = CutSceneState.Detached;
					}
					else
					{
						// After either release, the source is told it finished. If the state
						// changed since the previous run and the manager can show another
						// cutscene, the widget is dismissed and processing runs again, ending this
						// run.
						if (cutScene.FastReleaseAchieved || cutScene.ReleaseAchieved)
						{
							TryNotifyCutSceneSourceFinished();

							if (!stateHelper.IsPreviousStateSame() && CutScenesManager.Instance.CanShowCutScene())
							{
								cutScene.Dismiss();
								stateHelper.ProcessState();

								break;
							}
						}

						// The finish counts only while a marker is running on the mode animation.
						// The source is then notified and the state goes to Inactive, which tears
						// the cutscene down.
						if (cutScene.GetAnimationCurrentRunningMarkerId(cutScene.ModeRuntimeAnimationId) != null && cutScene.IsCutSceneFinished())
						{
							TryNotifyCutSceneSourceFinished();
							stateHelper.Value = CutSceneState.Inactive;
						}
						else if (cutScene.IsWaiting())
						{
							stateHelper.Value = CutSceneState.Waiting;
						}
					}

					break;
				}
				case CutSceneState.Waiting:
				{
					if (!IsAttached)
					{
						stateHelper.Value = CutSceneState.Detached;
					}
					else if (stateHelper.ConsumeFlag(StateFlag.ContinueTriggered) || (isFastSkipActivated && GetWaitingReason().StartsWith(ClickPrefix)))
					{
						cutScene?.Continue();
						stateHelper.Value = CutSceneState.Showing;
					}

					break;
				}
				default:
				{
					throw new ArgumentOutOfRangeException();
				}
			}

			switch (stateHelper.Value)
			{
				case CutSceneState.CameraGoesToPosition:
				case CutSceneState.Showing:
				case CutSceneState.Waiting:
				case CutSceneState.CanShow:
					// Input stays blocked while a cutscene exists and either another one can be
					// shown or neither release has been reached. For example, a released cutscene
					// with no next one gives false, so input returns during the post-cutscene.
					isUserInputBlocked = cutScene != null && (CutScenesManager.Instance.CanShowCutScene() || (!cutScene.ReleaseAchieved && !cutScene.FastReleaseAchieved));

					break;
				default:
					isUserInputBlocked = false;

					break;
			}

			// The activation animation tracks the blocked flag: the Activate marker while blocked,
			// and Deactivate otherwise.
			activationSelectAnimationsHelper.TryRunAnimation(isUserInputBlocked ? ActivationMarkerType.Activate : ActivationMarkerType.Deactivate);
		}

		private void ProcessInputStateInner()
		{
			// A detached fragment always reports Detached, whatever the cutscene state.
			inputStateHelper.Value = IsAttached ? GetInputState(stateHelper.Value) : InputFragmentState.Detached;
		}

		private void SkipCutscene()
		{
			// Clicks during a running fade are ignored, so a skip cannot start twice.
			if (fadeSelectAnimationsHelper.IsRunning())
			{
				return;
			}

			fadeSelectAnimationsHelper.TryRunAnimation(FadeMarkerType.FadeIn);
			// Once the fade-in has stopped, fade out, mark fast skip, notify listeners and
			// process, so that a Click wait continues right away.
			fadeSelectAnimationsHelper.ScheduleAssuredStopped(() =>
			{
				fadeSelectAnimationsHelper.TryRunAnimation(FadeMarkerType.FadeOut);
				isFastSkipActivated = true;
				fastSkipChanged?.Notify();
				stateHelper.ProcessState();
			});
		}

		/// <summary>
		/// Maps the cutscene state to the input state. Detached and Inactive fall to Idle, but
		/// ProcessInputStateInner reports Detached when the fragment is not attached.
		/// </summary>
		private static InputFragmentState GetInputState(CutSceneState cutSceneState)
		{
			switch (cutSceneState)
			{
				case CutSceneState.CameraGoesToPosition:
				case CutSceneState.Showing:

					return InputFragmentState.Working;
				case CutSceneState.CanShow:

					return InputFragmentState.Ready;
				case CutSceneState.Waiting:

					return InputFragmentState.Pending;
				default:

					return InputFragmentState.Idle;
			}
		}

		object ICloneable.Clone()
		{
			var clone = ForCommon.Clone(this);
			// Setup gives the clone new state helpers and a new subscription, built for the layer
			// this instance reports.
			clone.Setup(OnGetLayer());
			clone.NotifyOnBuilt();
			return clone;
		}

		#endregion

		#region Yuzu
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor("TangerineListFadeAnimationIds")]
		[TangerineTooltip("Специальная анимация, вызывается при скипе катсцены.\nA special animation called when a cutscene is skipped.")]
		[Obsolete("Yuzu Only")]
		public string FadeAnimationId
		{
			get => fadeSelectAnimationsHelper.DisplayAnimationId;
			set => fadeSelectAnimationsHelper.DisplayAnimationId = value;
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor("TangerineListFadeMarkerIds")]
		[TangerineTooltip("Маркер будет вызван, когда начнется фаза скипа катсцены.\nThe marker will be called when the cutscene skip phase begins.")]
		[Obsolete("Yuzu Only")]
		public string FadeInMarkerId
		{
			get => fadeSelectAnimationsHelper.GetMarkerId(FadeMarkerType.FadeIn);
			set => fadeSelectAnimationsHelper.SetMarkerId(FadeMarkerType.FadeIn, value);
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor("TangerineListFadeMarkerIds")]
		[TangerineTooltip("Маркер будет вызван, когда кат сцена перематывается до фаза пост катсцены.\nThe marker will be called when the cutscene is rewound to the post cutscene phase.")]
		[Obsolete("Yuzu Only")]
		public string FadeOutMarkerId
		{
			get => fadeSelectAnimationsHelper.GetMarkerId(FadeMarkerType.FadeOut);
			set => fadeSelectAnimationsHelper.SetMarkerId(FadeMarkerType.FadeOut, value);
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor("TangerineListActivateAnimationIds")]
		[TangerineTooltip("Анимация которая вызывается при старте катсцены, при этом ActivateMarkerId вызывется при старте\nкатсцены, а вот DeactivateMarkerId вызовется при старте посткатсцене.\nAnimation that is called at the start of the cutscene, while ActivateMarkerId is called at the start\nof the cutscene, but DeactivateMarkerId will be called at the start of the post cutscene. ")]
		[Obsolete("Yuzu Only")]
		public string ActivationAnimationId
		{
			get => activationSelectAnimationsHelper.DisplayAnimationId;
			set => activationSelectAnimationsHelper.DisplayAnimationId = value;
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor("TangerineListActivateMarkerIds")]
		[TangerineTooltip("Маркер будет вызван, когда начнется катсцена.\nThe marker will be called when the cut scene starts.")]
		[Obsolete("Yuzu Only")]
		public string ActivationMarkerId
		{
			get => activationSelectAnimationsHelper.GetMarkerId(ActivationMarkerType.Activate);
			set => activationSelectAnimationsHelper.SetMarkerId(ActivationMarkerType.Activate, value);
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor("TangerineListActivateMarkerIds")]
		[TangerineTooltip("Маркер будет вызван, когда закончится катсцена или начинается пост кат сцена.\nThe marker will be called when the cutscene ends or the post cutscene starts.")]
		[Obsolete("Yuzu Only")]
		public string DeactivationMarkerId
		{
			get => activationSelectAnimationsHelper.GetMarkerId(ActivationMarkerType.Deactivate);
			set => activationSelectAnimationsHelper.SetMarkerId(ActivationMarkerType.Deactivate, value);
		}

		[YuzuMember]
		[TangerineTooltip("Ссылка на виджет, нажатие на которую произойдет скип катсцены, до этапа постакатсцены.\nLink to the widget, clicking on which will skip the cutscene, before the post-cutscene stage.")]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<Widget> SkipButtonReference
		{
			get => skipButtonReferenceHelper;
			set => skipButtonReferenceHelper.SyncSetWith(value);
		}
#pragma warning disable 618
		/// <summary>
		/// Created in the parameterless constructor, so they exist for Yuzu property setters before
		/// Setup runs.
		/// </summary>
		private readonly SelectAnimationsHelper<FadeMarkerType> fadeSelectAnimationsHelper;
		private readonly SelectAnimationsHelper<ActivationMarkerType> activationSelectAnimationsHelper;
		private readonly LimeReferenceHelper<Widget> skipButtonReferenceHelper;

#pragma warning restore 618


		[Obsolete("For Yuzu only")]
		public FragmentCutScene()
		{
			//Links
#pragma warning disable 618
			skipButtonReferenceHelper = new LimeReferenceHelper<Widget>(this, "SkipButton");
			fadeSelectAnimationsHelper = new SelectAnimationsHelper<FadeMarkerType>(this, "Fade", (FadeMarkerType.FadeIn, "FadeIn"), (FadeMarkerType.FadeOut, "FadeOut"));
			activationSelectAnimationsHelper = new SelectAnimationsHelper<ActivationMarkerType>(this, "Activate", (ActivationMarkerType.Activate, "Activation"), (ActivationMarkerType.Deactivate, "Deactivation"));
#pragma warning restore 618
		}

		public IEnumerable<(string /*название*/, object/*чем является данное значение*/)> TangerineListFadeAnimationIds() => fadeSelectAnimationsHelper.TangerineListAnimationIds();
		public IEnumerable<(string /*название*/, object/*чем является данное значение*/)> TangerineListFadeMarkerIds() => fadeSelectAnimationsHelper.TangerineListMarkerIds(includeEmptyMarker: false);
		public IEnumerable<(string /*название*/, object/*чем является данное значение*/)> TangerineListActivateAnimationIds() => activationSelectAnimationsHelper.TangerineListAnimationIds();
		public IEnumerable<(string /*название*/, object/*чем является данное значение*/)> TangerineListActivateMarkerIds() => activationSelectAnimationsHelper.TangerineListMarkerIds(includeEmptyMarker: false);


		/// <summary>
		/// Blocks external edits of the six fade and activation properties. SkipButtonReference
		/// stays editable.
		/// </summary>
		bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal) => isExternal && propertyName is nameof(FadeAnimationId) or nameof(FadeInMarkerId) or nameof(FadeOutMarkerId) or nameof(ActivationAnimationId) or nameof(ActivationMarkerId) or nameof(DeactivationMarkerId);
		#endregion

		internal enum ActivationMarkerType
		{
			Activate = 0,
			Deactivate = 1,
		}

		/// <summary>
		/// Members are listed in the usual order of one cutscene's run. Waiting and Showing
		/// alternate, and each state returns to Detached when the fragment is no longer attached.
		/// </summary>
		private enum CutSceneState
		{
			Detached = 0,
			Inactive = 1,
			CanShow = 2,
			CameraGoesToPosition = 3,
			Showing = 4,
			Waiting = 5,
		}

		internal enum FadeMarkerType
		{
			FadeIn = 0,
			FadeOut = 1,
		}

		/// <summary>
		/// One-shot requests kept by stateHelper until the matching case consumes them.
		/// </summary>
		private enum StateFlag
		{
			ShowAllowed = 0,
			ContinueTriggered = 1,
		}
	}
}
