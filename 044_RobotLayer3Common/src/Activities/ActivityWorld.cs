/*
 * Runs the world screen as an activity. Before start it either hands over to the match-3 loading
 * activity, when a match-3 game is past preview, or builds and adds the world's camera, item,
 * AI-script, bubble, menu, reward and cutscene fragments. After start, a fill-state helper reruns
 * FillStateInner when the cutscene input state, the fragment list, the play-streak event or a
 * watched widget changes, and on each Game.Root update. That pass reads the cutscene's input state
 * and waiting reason, calls Continue once the awaited condition is met, and takes or frees locks
 * on characters, bubbles, AI scripts, touches and world input. As a rewards provider it hands out
 * a cutscene presenter or a match-3 start fragment, which the fill pass and the match-3 state
 * handler then follow.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.Assets;
using Cyvinix.Core1.Common.Camera;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.GameSystem;
using Cyvinix.Core2.Common.RewardSystem;
using CyvaNex.Common.PlayStreakEvent;
using Lime;
using Robot.Layer3.Common.CutscenesSystem;
using Robot.Layer3.Common.Fragments;
using Robot.Layer3.Common.Fragments.Match3;
using Robot.Layer3.Common.Match3Game;
using Robot.Layer3.Common.Match3Meta;
using Robot.Layer3.Common.Tutorials;
using Robot.Layer3.Common.World.AiScripts;
using Robot.Layer3.Common.World.Bubbles;
using Robot.Layer3.Common.World.Characters;
using Robot.Layer3.Common.World.InteractionScenes;
using Robot.Layer3.Common.World.Items;
using Robot.Layer3.Common.World.SpeechSystem;
using Robot.Layer3.Common.World.UserInput;
using Robot.Layer3.Common.World;
using Robot.Layer3.Common.Player;
using Exception = System.Exception;
using BehaviourType = Cyvinix.Core2.Common.ActivitiesSystem.Fragment.BehaviourType;


namespace Robot.Layer3.Common.Activities {
	/// <summary>
	/// World activity. It also serves as the cutscene and interaction-scene environment, a rewards
	/// provider and a context seeker.
	/// </summary>
	public class ActivityWorld : Activity, IFragmentCutSceneEnvironment, IInteractionSceneEnvironment, IRewardsProvider, IContextSeeker {
		public static class Cheats {
			public static string DesiredCutScene;
		}
		/// <summary>
		/// Priority passed to RewardsManager.RegisterProvider in OnStarted.
		/// </summary>
		private const int ActivityWorldRewardsPriority = 30000;
		// The world lies on layer 10; the input and logic fragments lie above it, and the
		// screens they open lie with the other screens on 50.
		private const int WorldLogicFragmentsLayer = 20;
		private const int WorldScreensLayer = 50;
		private const string SelectSkinMarkerPrefix = "Skin";
		private const string SelectNameMarker = "Name";
		private const string PreloadFramePath = "Group_World/Master/PreloadWorldFrame";
		private const string FragmentContextPath = "Group_World/Group_GUI/Assets_Fragments/Scenes/FragmentWorldContext";

		/// <summary>
		/// Replica with empty text. Say uses it for characters the cutscene marks active, and
		/// QuietSafe uses it for those that leave the list.
		/// </summary>
		private static readonly ReplicaDescription ActiveCharacterReplica = new ReplicaDescription(string.Empty, null, true);
		/// <summary>
		/// Shared by all world instances. FillStateInner holds it while input is disabled, and
		/// OnStop frees it.
		/// </summary>
		public static readonly LockHelper WorldInputLock;
		public static readonly SubscriptionHelper WorldInputLockChanged;

		private readonly FillStateHelper fillStateHelper;
		private readonly List<string> activeCharacters = new List<string>();

		/// <summary>
		/// The click helper hooks Clicked on the widgets found for a "Click_" waiting reason. The
		/// other helper has no-op callbacks and is only used to count the nodes for a
		/// "WhileIndexed_" reason.
		/// </summary>
		private readonly NodeIndexationProcessHelper nodeIndexationClickProcessHelper;
		private readonly NodeIndexationProcessHelper nodeIndexationWhileIndexedProcessHelper;

		private FragmentWorldMenuRetainer fragmentWorldMenuRetainer;
		private FragmentAiScripts fragmentAiScripts;
		private FragmentWorldMenu fragmentWorldMenu;
		private FragmentCutScene fragmentCutScene;
		private FragmentInputName fragmentInputName;
		private FragmentUserInputCamera fragmentUserInputCamera;
		private Fragment fragmentWorld;
		private FragmentItemInput fragmentItemInput;
		/// <summary>
		/// Second item input, created only for a "Skin" waiting reason and dropped once that skin
		/// step ends.
		/// </summary>
		private FragmentItemInput byCutSceneFragmentItemInput;
		private FragmentBubbles fragmentBubbles;
		private FragmentMatch3Start fragmentMatch3Start;
		private RewardsConsumptionFragment fragmentRewardsConsumption;
		private Match3MetaManager.FragmentMatch3MetaDirtyConsumer fragmentMatch3MetaDirtyConsumer;
		private Fragment fragmentWorldContext;
		private BubblesManager.FadeLockContext fadedFadeLockBubbles;

		/// <summary>
		/// True from the SelectSkin call until the next pass where the cutscene's item input is not
		/// Working. That pass then continues the cutscene.
		/// </summary>
		private bool isCustomizationInProgress;

		/// <summary>
		/// -1 means unset. Otherwise it holds the frame at which a cutscene needing immediate
		/// launch first had to wait for other controllers. It is reset on Idle and when the
		/// cutscene is allowed.
		/// </summary>
		private int pendingSetAtFrameIndex;
		private string pendingStartControllersInfo;
		/// <summary>
		/// Set by the click callback. The next Pending pass with a "Click" reason consumes it.
		/// </summary>
		private bool isInputWidgetsClicked;

		#region Locks
		/// <summary>
		/// Each lock field is null while not held. Lock(ref) fills it, and Free followed by nulling
		/// releases it.
		/// </summary>
		private LockHelper.ILock hiddenLockCharacters;
		private LockHelper.ILock fadedLockCharacters;
		private LockHelper.ILock aiScriptDisableLock;
		private LockHelper.ILock cutSceneThroughTouchesSuppressLock;
		private LockHelper.ILock worldInputLocker;
		#endregion

		private ISubscription playStreakEventManagerSubscription;

		private CutscenePresenterFragment cutsceneRewardPresenterFragment;
		private bool isNextLevelByCutSceneStarted;

		/// <summary>
		/// The subscription is created first, because its Notify is passed to the lock for both of
		/// its callbacks. Taking or freeing the lock therefore notifies WorldInputLockChanged
		/// subscribers.
		/// </summary>
		static ActivityWorld() {
			WorldInputLockChanged = new BasicSubscriptionHelper("WorldInputLock@ActivityWorld");
			WorldInputLock = new LockHelper(WorldInputLockChanged.Notify, WorldInputLockChanged.Notify);
		}

		/// <summary>
		/// Clicks on the widgets a cutscene waits for, and the widgets it waits to disappear, both
		/// refill the state.
		/// </summary>
		public ActivityWorld() {
			// After Start, FillStateInner runs on each model change. CleanStateInner frees the
			// hide and fade locks.
			fillStateHelper = new FillStateHelper(false, true, false, FillStateInner, onCleanState: CleanStateInner);
			nodeIndexationClickProcessHelper = new NodeIndexationProcessHelper(OnFillIndexationClickProcessHelper, OnClearIndexationClickProcessHelper, OnEmptyIndexationClickProcessHelper, fillStateHelper.ModelChangedForSubscription);
			// Its fill and clear callbacks do nothing; only GetCount is read.
			nodeIndexationWhileIndexedProcessHelper = new NodeIndexationProcessHelper(_ => { }, _ => { }, null, fillStateHelper.ModelChangedForSubscription);
		}

		protected override void OnPreStarting(Activity previousActivity) {
			Match3Manager.State match3ManagerState = Match3Manager.Instance.CurrentState;
			// States compare by order. Any state after Preview means a level is loading or
			// running, so no fragments are created. OnStarted then sees fragmentCutScene as null
			// and returns early.
			if (match3ManagerState > Match3Manager.State.Preview) {
				ActivityManager.Instance.ShowActivity<ActivityMatch3Loading>();
				return;
			}

			fragmentItemInput = new FragmentItemInput(WorldScreensLayer, WorldLogicFragmentsLayer);
			fragmentUserInputCamera = new FragmentUserInputCamera(WorldManager.Instance.CameraSettings, WorldLogicFragmentsLayer);
			fragmentAiScripts = new FragmentAiScripts(this, WorldLogicFragmentsLayer);
			// The cutscene fragment comes from the asset cache. It is built by
			// CreateFragmentCutScene on the screens layer.
			fragmentCutScene = AssetsManager.Instance.Get<FragmentCutScene>(new AssetsManager.LoadingDescriptor("Group_Cutscenes/Assets_Fragments/Scenes/FragmentCutScene", AssetsManager.CachePolicy.Immutable, AssetsManager.PreloadAssetsType.OnlyInBackground, CreateFragmentCutScene), true).Value;
			fragmentWorldMenu = FragmentWorldMenu.Create();
			fragmentBubbles = new FragmentBubbles(WorldLogicFragmentsLayer);
			fragmentWorldMenuRetainer = new FragmentWorldMenuRetainer(WorldLogicFragmentsLayer);
			fragmentMatch3MetaDirtyConsumer = new Match3MetaManager.FragmentMatch3MetaDirtyConsumer();
			fragmentRewardsConsumption = new RewardsConsumptionFragment(WorldLogicFragmentsLayer);
			AddFragment(fragmentMatch3MetaDirtyConsumer, AddMode.Normal, BehaviourType.Tool);
			AddFragment(fragmentBubbles, AddMode.Normal, BehaviourType.Dependent);
			AddFragment(fragmentAiScripts, AddMode.Normal, BehaviourType.Tool);
			AddFragment(fragmentWorldMenu, AddMode.Normal, BehaviourType.Dependent);
			AddFragment(fragmentCutScene, AddMode.Normal, BehaviourType.Dependent);
			AddFragment(fragmentItemInput, AddMode.Normal, BehaviourType.Tool);
			AddFragment(fragmentUserInputCamera, AddMode.Normal, BehaviourType.Tool);
			AddFragment(fragmentRewardsConsumption, AddMode.Normal, BehaviourType.Tool);
		}

		/// <summary>
		/// Takes what OnStop releases. Without fragments (the world handed over to the loading
		/// activity) there is nothing to follow.
		/// </summary>
		protected override void OnStarted(Activity previousActivity) {
			if (fragmentCutScene == null) {
				return;
			}
			RewardsManager.Instance.RegisterProvider(this, ActivityWorldRewardsPriority);
			fragmentCutScene.SubscribeOnInputState(OnCutsceneStateChanged);
			Match3Manager.Instance.Subscribe(OnMatch3StateChanged);
			Game.Root.Updating += Updating;
			// A player setting an item through the AI scripts ends the cutscene's post-cutscene
			// display.
			fragmentAiScripts.ItemByPlayerSet += fragmentCutScene.FinishShowingPostCutscene;
			// If the manager is absent, no subscription is made and the field stays null. OnStop's
			// null check covers that case.
			PlayStreakEventManager.Instance?.Changed.Subscribe(ref playStreakEventManagerSubscription, null, fillStateHelper.ModelChangedForSubscription);
			// Started last, so the first fill runs with every subscription already in place.
			fillStateHelper.Start();
		}

		/// <summary>
		/// Undoes OnStarted. It also drops the presenter and the shared world input lock, so
		/// neither outlives the activity.
		/// </summary>
		protected override void OnStop(Activity nextActivity) {
			RewardsManager.Instance.UnregisterProvider(this);
			cutsceneRewardPresenterFragment?.RemoveFromActivityImmediately();
			cutsceneRewardPresenterFragment = null;
			fragmentCutScene.UnsubscribeOnInputState(OnCutsceneStateChanged);
			Match3Manager.Instance.Unsubscribe(OnMatch3StateChanged);
			Node node = Game.Root;
			node.Updating -= Updating;
			fragmentAiScripts.ItemByPlayerSet -= fragmentCutScene.FinishShowingPostCutscene;

			playStreakEventManagerSubscription?.Unsubscribe();
			playStreakEventManagerSubscription = null;
			
			worldInputLocker?.Free();
			worldInputLocker = null;
		}

		/// <summary>
		/// After the base step, it holds the AI scripts' disable lock and waits frame by frame. The
		/// wait lasts until that fragment reports Pending and no activity transition is running;
		/// then the lock is freed.
		/// </summary>
		protected override IEnumerator<object> OnWillBecomeStopped(Activity nextActivity) {
			yield return base.OnWillBecomeStopped(nextActivity);

			LockHelper.ILock disableLock = null;
			fragmentAiScripts.DisableLock.Lock(ref disableLock);
			while (fragmentAiScripts.InputState != InputFragmentState.Pending || ActivityManager.Instance.HasTransition()) {
				yield return null;
			}
			
			disableLock?.Free();
		}

		protected override void OnFragmentsChanged() {
			base.OnFragmentsChanged();
			fillStateHelper.ModelChanged();
		}

		protected override Frame GetPreloadFrame() {
			return AssetsManager.Instance.GetSimpleSync<Frame>(PreloadFramePath).Value;
		}

		private void OnCutsceneStateChanged() {
			fillStateHelper.ModelChanged();
		}

		private void CleanStateInner() {
			// Clean state
			FreeCharactersIfNeed();
			FreeFadeCharactersIfNeed();
			FreeFadeBubblesIfNeed();
		}

		/// <summary>
		/// Starts with input allowed and the menu retainer wanted. Each cutscene state may change
		/// those flags. The flags then decide the retainer, the world input lock, the fades, touch
		/// suppression and camera input.
		/// </summary>
		private void FillStateInner(bool animated) {
			// Snapshot of the controllers' states, used in the error log below.
			string BuildControllersInfo() {
				return
						$"{nameof(pendingSetAtFrameIndex)} = {pendingSetAtFrameIndex}\n" +
						$"{nameof(Game.Instance.FrameIndex)} = {Game.Instance.FrameIndex}\n" +

						$"{nameof(fragmentUserInputCamera)} {fragmentUserInputCamera.InputState} => " + fragmentUserInputCamera.GetInfo() + "\n" +
						$"{nameof(fragmentAiScripts)} {fragmentAiScripts.InputState} => " + fragmentAiScripts.GetInfo() + "\n" +
						$"{nameof(fragmentItemInput)} {fragmentItemInput.InputState} => " + fragmentItemInput.GetInfo() + "\n" +
						$"{nameof(fragmentBubbles)} {fragmentBubbles.HasActiveBubbles()} => " + fragmentBubbles.GetInfo();
			}

			bool isTutorialUserInputBlockRequired = TutorialsManager.Instance.IsInputBlockRequired;
			bool isInputDisabled = false;
			bool playstreakBlockInput = true;

			Match3MetaManager.Instance.ConsumeDeclineReasons();

			switch (fragmentCutScene.InputState) {
				// No cutscene running: characters are shown, pending tracking is reset, and AI
				// scripts and item input are enabled again.
				case InputFragmentState.Idle:
					FreeCharactersIfNeed();
					pendingSetAtFrameIndex = -1;
					aiScriptDisableLock?.Free();
					aiScriptDisableLock = null;
					fragmentItemInput.IsEnabledDesired = true;
					break;
				case InputFragmentState.Ready:
					// Acts only while a presenter exists, which ConsumeReward creates. The
					// cutscene is allowed once camera, AI scripts and item input are all Pending
					// and no bubble is active. Until then everything is held down and the state is
					// refilled.
					if (cutsceneRewardPresenterFragment != null) {
						if (
								fragmentUserInputCamera.InputState == InputFragmentState.Pending
								&& fragmentAiScripts.InputState == InputFragmentState.Pending
								&& fragmentItemInput.InputState == InputFragmentState.Pending
								&& !fragmentBubbles.HasActiveBubbles()
								) {
							pendingSetAtFrameIndex = -1;
							isTutorialUserInputBlockRequired = true;
							isInputDisabled = true;
							fragmentBubbles.FreeImmediateHide("ImmediateHideReason");
							fragmentCutScene.AllowShowCutScene();
							fillStateHelper.ModelChanged();
						} else {
							// Example: the first waiting pass at frame 120 stores 120 and a
							// snapshot. Any later pass at frame 120 or after, even within the same
							// frame, logs both snapshots as an error.
							if (fragmentCutScene.IsNextCutsceneRequiresImmediateLaunch()) {
								if (pendingSetAtFrameIndex < 0) {
									pendingSetAtFrameIndex = Game.Instance.FrameIndex;
									pendingStartControllersInfo = BuildControllersInfo();
								} else if (Game.Instance.FrameIndex >= pendingSetAtFrameIndex) {
									Cyvinix.Core1.Common.Log.Instance.Error(
											"Not immediate switch to cutscene.\n" +
										    "More info:\n" +
											BuildControllersInfo() + "\n" +
											"Was info:\n" +
											pendingStartControllersInfo);
								}
							}

							isTutorialUserInputBlockRequired = true;
							isInputDisabled = true;

							// With no lock held, it takes the disable lock. With one held, IsUsed
							// decides whether Lock is called again.
							if (aiScriptDisableLock?.IsUsed() ?? true) {
								fragmentAiScripts.DisableLock.Lock(ref aiScriptDisableLock);
							}

							fragmentItemInput.IsEnabledDesired = false;

							fragmentBubbles.LockImmediateHide("ImmediateHideReason");

							fillStateHelper.ModelChanged("PendingReason");
						}
					}
					break;
				// A running cutscene always hides characters. It disables input only while it
				// blocks user input.
				case InputFragmentState.Working:
					if (fragmentCutScene.IsUserInputBlocked()) {
						isTutorialUserInputBlockRequired = true;
						isInputDisabled = true;
						playstreakBlockInput = false;
					}

					LockCharactersIfNeed();
					break;
				// Waiting reasons are matched by prefix in separate checks. Each satisfied
				// condition calls Continue; otherwise the cutscene stays pending until a later
				// pass.
				case InputFragmentState.Pending:
					isTutorialUserInputBlockRequired = true;
					isInputDisabled = true;
					playstreakBlockInput = false;
					string waitingReason = fragmentCutScene.GetWaitingReason();

					// Waits until the cutscene fragment is frontmost and uncovered; the per-update
					// refill rechecks this.
					if (waitingReason.StartsWith("WhileCovered")
							&& fragmentCutScene.IsFrontmostUncovered()
							) {
						fragmentCutScene.Continue();
					}

					if (waitingReason.StartsWith("WhileIndexed_")) {
						// A split count of 2 keeps the rest intact: "WhileIndexed_a_b" gives the
						// key "a_b". Once no node matches the key, the helper stops and the
						// cutscene continues.
						string[] split = waitingReason.Split(new char[] {'_'}, 2);
						if (split.Length > 1 && !string.IsNullOrEmpty(split[1])) {
							nodeIndexationWhileIndexedProcessHelper.Start(split[1]);
							if (nodeIndexationWhileIndexedProcessHelper.GetCount() < 1) {
								nodeIndexationWhileIndexedProcessHelper.Stop();
								fragmentCutScene.Continue();
							}
						}
					}

					// The first pass hooks the matching widgets. A click, or finding no widgets
					// through the empty callback, sets the flag and refills. The next pass unhooks
					// the widgets, clears the flag and continues.
					if (waitingReason.StartsWith("Click")) {
						string[] split = waitingReason.Split(new char[] {'_'}, 2);
						if (split.Length > 1 && !string.IsNullOrEmpty(split[1])) {
							if (!isInputWidgetsClicked) {
								nodeIndexationClickProcessHelper.Start(split[1]);
							} else {
								nodeIndexationClickProcessHelper.Stop();
								isInputWidgetsClicked = false;
								fragmentCutScene.Continue();
							}
						}
					}

					// Example "Match3_12": the cutscene continues at once unless the next level
					// preview is level 12. If it is level 12 and no game runs, the checkpoint is
					// saved and the level started. A later pass with no game running clears the
					// flag and continues.
					if (waitingReason.StartsWith("Match3_")) {
						string[] split = waitingReason.Split(new char[] {'_'}, 2);

						IMatch3LevelPreview match3LevelPreview = Match3MetaManager.Instance.GetNextLevelPreview();
						if (split.Length > 1
								&& int.TryParse(split[1], out int levelNumberInMatch3Activities)
								&& match3LevelPreview != null
								&& match3LevelPreview.LevelNumber == levelNumberInMatch3Activities
								) {
							if (Match3Manager.Instance.CurrentState == Match3Manager.State.None) {
								if (!isNextLevelByCutSceneStarted) {
									isNextLevelByCutSceneStarted = true;
									fragmentCutScene.SaveCheckPointInput();
									Match3MetaManager.Instance.TryStartNextLevel(Match3Manager.DuplicationType.None);
								} else {
									isNextLevelByCutSceneStarted = false;
									fragmentCutScene.Continue();
								}
							}
						} else {
							fragmentCutScene.Continue();
						}
					}

					// Continues when the number does not parse, or when this reason is already the
					// saved checkpoint and no game runs. Otherwise, with no game running, it saves
					// the checkpoint and starts the cutscene level.
					if (waitingReason.StartsWith("Match3CutScenes_")) {
						string[] split = waitingReason.Split(new char[] {'_'}, 2);

						if (split.Length > 1
								&& int.TryParse(split[1], out int levelNumberInCutScenes)
								&& (!(CutScenesManager.Instance.GetCheckPointInputReason() == waitingReason)
									|| Match3Manager.Instance.CurrentState != Match3Manager.State.None)
								) {
								if (Match3Manager.Instance.CurrentState == Match3Manager.State.None) {
									fragmentCutScene.SaveCheckPointInput();
									// zero index in cutscene
									Match3MetaManager.Instance.TryStartLevel(Match3MetaManager.Instance.BuildLevelId("CutScenes", levelNumberInCutScenes - 1), Match3Manager.DuplicationType.None, false);
								}
						} else {
							fragmentCutScene.Continue();
						}
					}

					if (!string.IsNullOrEmpty(waitingReason)) {
						// Matched case-insensitively. The name input is created once and tied to
						// the cutscene fragment. When it becomes Detached, the field is cleared
						// and the cutscene continues.
						if (waitingReason.Equals(SelectNameMarker, StringComparison.OrdinalIgnoreCase)) {
							if (fragmentInputName == null) {
								fragmentInputName = FragmentInputName.Create();
								AddFragment(fragmentInputName, AddMode.Normal, BehaviourType.Independent, fragmentCutScene);
							} else if (fragmentInputName.InputState == InputFragmentState.Detached) {
								fragmentInputName = null;
								fragmentCutScene.Continue();
							}
						} else if (waitingReason.StartsWith(SelectSkinMarkerPrefix)) {
							if (byCutSceneFragmentItemInput == null) {
								byCutSceneFragmentItemInput = new FragmentItemInput(WorldScreensLayer, WorldLogicFragmentsLayer);
								AddFragment(byCutSceneFragmentItemInput, AddMode.Normal, BehaviourType.Tool, fragmentCutScene);
							}

							if (byCutSceneFragmentItemInput.InputState != InputFragmentState.Working) {
								string targetSkinPostfix = waitingReason.Substring(SelectSkinMarkerPrefix.Length);
								if (isCustomizationInProgress || PlayerInventory.Instance.AlreadyCustomized(targetSkinPostfix)) {
									byCutSceneFragmentItemInput.IsEnabledDesired = false;
									fragmentCutScene.Continue();
									isCustomizationInProgress = false;
									byCutSceneFragmentItemInput.Unlink();
									byCutSceneFragmentItemInput = null;
								} else {
									fragmentCutScene.SaveCheckPointInput();
									byCutSceneFragmentItemInput.IsEnabledDesired = true;
									byCutSceneFragmentItemInput.SelectSkin(targetSkinPostfix, false);
									isCustomizationInProgress = true;
								}
							}
						}
					}

					break;
			}

			// The menu retainer stays attached in Idle and Ready, and in Working unless user input
			// is blocked. It is removed while the cutscene is pending or blocks input.
			if (playstreakBlockInput) {
				if (!fragmentWorldMenuRetainer.IsAttached) {
					AddFragment(fragmentWorldMenuRetainer, AddMode.Normal, BehaviourType.Dependent);
				}
			} else {
				if (fragmentWorldMenuRetainer.IsAttached) {
					fragmentWorldMenuRetainer.RemoveFromActivityImmediately();
				}
			}

			// Once input is enabled again, the presenter has done its job and the world input lock
			// is released.
			if (!isInputDisabled) {
				// Remove itself(cutscene presenter)
				cutsceneRewardPresenterFragment?.RemoveFromActivityImmediately();
				cutsceneRewardPresenterFragment = null;
				worldInputLocker?.Free();
				worldInputLocker = null;
			} else {
				if (worldInputLocker == null) {
					WorldInputLock.Lock(ref worldInputLocker);
				}
			}

			// Characters and bubbles fade while an independent fragment is in front or either item
			// input is working.
			if (GetFrontFragment(null, BehaviourType.Independent) == null
					&& fragmentItemInput.InputState != InputFragmentState.Working
					&& !(byCutSceneFragmentItemInput?.InputState == InputFragmentState.Working)
					) {
				FreeFadeCharactersIfNeed();
				FreeFadeBubblesIfNeed();
			} else {
				LockFadeCharactersIfNeed();
				LockFadeBubblesIfNeed();
			}

			if (isInputDisabled) {
				if (cutSceneThroughTouchesSuppressLock == null) {
					fragmentCutScene.ThroughTouchesSuppressLock.Lock(ref cutSceneThroughTouchesSuppressLock);
				}
			} else {
				cutSceneThroughTouchesSuppressLock?.Free();
				cutSceneThroughTouchesSuppressLock = null;
			}

			// Camera input is off whenever the tutorial or the cutscene requires blocking.
			fragmentUserInputCamera.IsEnabledDesired = !isTutorialUserInputBlockRequired;
		}

		/// <summary>
		/// Reruns the fill on each update, so polled conditions such as frame index, coverage and
		/// fragment states get rechecked.
		/// </summary>
		private void Updating(float delta) {
			fillStateHelper.ForceModelChanges();
		}

		private string GetInfo() {
				return
						$"{nameof(pendingSetAtFrameIndex)} = {pendingSetAtFrameIndex}\n" +
						$"{nameof(Game.Instance.FrameIndex)} = {Game.Instance.FrameIndex}\n" +

						$"{nameof(fragmentUserInputCamera)} {fragmentUserInputCamera.InputState} => " + fragmentUserInputCamera.GetInfo() + "\n" +
						$"{nameof(fragmentAiScripts)} {fragmentAiScripts.InputState} => " + fragmentAiScripts.GetInfo() + "\n" +
						$"{nameof(fragmentItemInput)} {fragmentItemInput.InputState} => " + fragmentItemInput.GetInfo() + "\n" +
						$"{nameof(fragmentBubbles)} {fragmentBubbles.HasActiveBubbles()} => " + fragmentBubbles.GetInfo();
		}

		/// <summary>
		/// The null checks keep each lock from being taken twice.
		/// </summary>
		private void LockCharactersIfNeed() {
			if (hiddenLockCharacters == null) {
				CharacterManager.Instance.HideAllLocker.Lock(ref hiddenLockCharacters);
			}
		}

		private void LockFadeCharactersIfNeed() {
			if (fadedLockCharacters == null) {
				CharacterManager.Instance.FadeLocker.Lock(ref fadedLockCharacters);
			}
		}

		private void LockFadeBubblesIfNeed() {
			if (fadedFadeLockBubbles == null) {
				BubblesManager.Instance.AddFadedLock(ref fadedFadeLockBubbles);
			}
		}

		/// <summary>
		/// Free then null, so repeated calls are harmless.
		/// </summary>
		private void FreeCharactersIfNeed() {
			hiddenLockCharacters?.Free();
			hiddenLockCharacters = null;
		}

		private void FreeFadeCharactersIfNeed() {
			fadedLockCharacters?.Free();
			fadedLockCharacters = null;
		}

		private void FreeFadeBubblesIfNeed() {
			fadedFadeLockBubbles?.Free();
			fadedFadeLockBubbles = null;
		}

		/// <summary>
		/// With no game running, the start fragment is removed. In Preview, a start fragment is
		/// added only while a presenter exists and none is shown yet. Any later state switches to
		/// the loading activity.
		/// </summary>
		private void OnMatch3StateChanged() {
			switch (Match3Manager.Instance.CurrentState) { 
				case Match3Manager.State.None:
					if (fragmentMatch3Start != null) {
						fragmentMatch3Start.RemoveFromActivity();
						fragmentMatch3Start = null;
					}

					break;
				case Match3Manager.State.Preview:
					if (cutsceneRewardPresenterFragment != null && fragmentMatch3Start == null) {
						Match3GameProvider match3LevelId = Match3Manager.Instance.PeekLevel();
						fragmentMatch3Start = FragmentMatch3Start.Create(match3LevelId);
						AddFragment(fragmentMatch3Start, AddMode.Normal, BehaviourType.Independent, fragmentCutScene);			
					}
					
					break;
				default:
					ActivityManager.Instance.ShowActivity<ActivityMatch3Loading>();
					break;
			}
		}

		private void OnFillIndexationClickProcessHelper(Widget widget) {
			widget.Clicked += OnReasonOfPendingWidgetClicked;
		}

		private void OnClearIndexationClickProcessHelper(Widget widget) {
			widget.Clicked -= OnReasonOfPendingWidgetClicked;
		}

		/// <summary>
		/// Finding no widgets counts as a click, so the cutscene is not left waiting.
		/// </summary>
		private void OnEmptyIndexationClickProcessHelper() {
			OnReasonOfPendingWidgetClicked();
		}

		private void OnReasonOfPendingWidgetClicked() {
			isInputWidgetsClicked = true;
			fillStateHelper.ModelChanged();
		}

		/// <summary>
		/// The previous characters are quieted before the list is replaced. Duplicate names in the
		/// input are added and said twice.
		/// </summary>
		void IFragmentCutSceneEnvironment.SetActiveCharacters(List<string> characters) {
			foreach (string activeCharacter in activeCharacters) {
				CharacterManager.Instance.QuietSafe(activeCharacter, ActiveCharacterReplica);
			}

			activeCharacters.Clear();

			foreach (string activeCharacter in characters) {
				activeCharacters.Add(activeCharacter);
				CharacterManager.Instance.Say(activeCharacter, ActiveCharacterReplica);
			}
		}

		Camera IFragmentCutSceneEnvironment.GetCamera() {
			return WorldManager.Instance.Camera;
		}

		Camera IInteractionSceneEnvironment.GetCamera() { 
			return WorldManager.Instance.Camera;
		}

		/// <summary>
		/// A null type means any consumer. Other types outside the two match-3 ids get nothing.
		/// With a null type, a ready cutscene gets a presenter; asking again while one exists
		/// throws. Otherwise a game in Preview gets a start fragment, which OnMatch3StateChanged
		/// then does not duplicate.
		/// </summary>
		Reward IRewardsProvider.ConsumeReward(Type rewardConsumerIdType, IEnumerable<IRewardConsumerId> rewardConsumerIds, System.Type activityType) {
			if (rewardConsumerIdType != null && rewardConsumerIdType != typeof(Match3Manager.Match3ConsumerId) && rewardConsumerIdType != typeof(Match3GameRewardConsumers.Match3ManagerConsumerId)) {
				return null;
			}

			if (rewardConsumerIdType == null) {
				fragmentCutScene.ForceUpdate();
				if (fragmentCutScene.InputState == InputFragmentState.Ready) {
					if (cutsceneRewardPresenterFragment != null) {
						throw new Exception("Suspicious system state");
					}
					cutsceneRewardPresenterFragment = new CutscenePresenterFragment(this);
					return new PresentFragmentReward(cutsceneRewardPresenterFragment);
				}
			}

			if ((rewardConsumerIdType == null || rewardConsumerIdType == typeof(Match3GameRewardConsumers.Match3ManagerConsumerId))
					&& Match3Manager.Instance.CurrentState == Match3Manager.State.Preview) {
				Match3GameProvider match3LevelId = Match3Manager.Instance.PeekLevel();
				fragmentMatch3Start = FragmentMatch3Start.Create(match3LevelId);
					
				return new PresentFragmentReward(fragmentMatch3Start);
			}

			return null;
		}

		/// <summary>
		/// This provider never offers a concurrent reward.
		/// </summary>
		Reward IRewardsProvider.ConsumeConcurrentReward(Type rewardConsumerIdType, IEnumerable<IRewardConsumerId> rewardConsumerIds, Type activityType, Reward activeReward) {
			return null;
		}

		private static FragmentCutScene CreateFragmentCutScene() {
			return new FragmentCutScene(WorldScreensLayer);
		}

		/// <summary>
		/// Searches this activity with ContextSeeker and returns the default when nothing matches.
		/// </summary>
		C IContextSeeker.FindContext<C>(Func<C, bool> predicate, HashSet<object> analyzedObjects) {
			return ContextSeeker.AnalyzeObject(this, predicate, analyzedObjects, out C resultNode) ? resultNode : default(C);
		}

		/// <summary>
		/// Reward fragment carrying a tutorials consumer id. The presenter proxy resolves it to the
		/// cutscene fragment, and FillStateInner removes it once input is enabled.
		/// </summary>
		private class CutscenePresenterFragment : Fragment, IIsPutInPresenterProxy {
			private readonly ActivityWorld activityWorld;

			public CutscenePresenterFragment(ActivityWorld activityWorld) {
				this.activityWorld = activityWorld;
				BehaviourByTan = TanBehaviourType.CarefulHideRestore;
				Components.Add(new RewardConsumptionComponent { ConsumerId = new TutorialsManager.TutorialsConsumerId() });
				NotifyOnBuilt();
			}

			Fragment IIsPutInPresenterProxy.GetDestFragment() {
				return activityWorld.fragmentCutScene;
			}
		}
	}
}
