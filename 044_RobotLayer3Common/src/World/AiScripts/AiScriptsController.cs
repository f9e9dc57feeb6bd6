/*
 * Drives one character through a state machine that walks it to items and plays interaction scenes
 * there. The states run Detached, then Idle, then Moving to a chosen item, then AfterMoving, then
 * optionally ShowingInteractionScene and ExitingFromInteractionScene, with Disabled as the parked
 * state. Each update stores the frame delta and calls stateHelper.ProcessState. ProcessStateInner
 * decides transitions from the attachment, the enabled request, the environment id and the
 * character's enabled state. OnStateChangedInner does the enter and exit side effects, and
 * OnFinalStateChanged switches animations. An item is reserved while desired, reserved again once
 * a path to it exists, and blocked on arrival when a scene will play. Speech bubbles are throttled
 * across every controller in the shared collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.Assets;
using Cyvinix.Core1.Common.Camera;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.NavigationSystem;
using Cyvinix.Core1.Common.Time;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Robot.Layer3.Common.World.Characters;
using Robot.Layer3.Common.World.InteractionScenes;
using Robot.Layer3.Common.World.Items;
using Robot.Layer3.Common.World.SpeechSystem;
using NavigationGraph = Cyvinix.Core1.Common.NavigationSystem.NavigationGraph;
using NavigationFollower = Cyvinix.Core1.Common.NavigationSystem.NavigationFollower;

namespace Robot.Layer3.Common.World.AiScripts
{
	public class AiScriptsController : CitronBaseFrame
	{
		private const float MissingTargetProtectionTimeInterval = 4f;

		private readonly IInteractionSceneEnvironment interactionSceneEnvironment;

		/// <summary>
		/// Child frame created in the constructor. Interaction scene widgets are added to it when a
		/// scene starts, and it is locked to the camera's surrogate widget locker while the
		/// controller is in game.
		/// </summary>
		private readonly Frame emptyWorld;

		private readonly ICharacter character;

		private readonly StateHelper<StateType> stateHelper;

		/// <summary>
		/// Names starting with "Idle" (case-insensitive), appended lazily by
		/// GetAnimationsAtCharacter.
		/// </summary>
		private readonly List<string> idleAnimations;

		private readonly IAiScriptControllerCollection aiScriptControllerCollection;

		/// <summary>
		/// The bubble currently shown, with its remaining time, or null when quiet. AfterMoving
		/// waits for this to become null.
		/// </summary>
		private SpeechDescription currentSpeech;

		private bool isEnabledDesired;

		private NavigationFollower navigationFollower;

		private InteractionSceneWidget interactionSceneWidget;

		/// <summary>
		/// True when the controller picked the item itself rather than the player. This decides
		/// whether the idle countdown must end first, whether the replica is forced and when it is
		/// said.
		/// </summary>
		private bool desiredItemBySelf;

		private List<string> characterAnimations;

		private string moveAnimation;

		/// <summary>
		/// Holds the current frame's delta only for the ProcessState call in OnUpdating.
		/// ProcessState calls made from setters or callbacks at other times therefore see zero
		/// elapsed time.
		/// </summary>
		private float accumulatedDeltaTime;

		/// <summary>
		/// Countdown in seconds. In Idle it delays the next target the controller chooses for
		/// itself; in AfterMoving it is the pause before the scene starts.
		/// </summary>
		private float idleAnimationTime;

		private bool isAttached;

		private IStaticItem blockedItem;

		/// <summary>
		/// The item the last accepted interaction was for. ShowingInteractionScene compares a newly
		/// picked target with it to replay the scene instead of walking.
		/// </summary>
		private IStaticItem oldInteractionItem;

		private IStaticItem desiredItem;

		private StaticItemsRegistry.BlockContext blockedItemBlockContext;

		private StaticItemsRegistry.BlockContext desiredItemBlockContext;

		/// <summary>
		/// Interaction whose replica is held until the walk ends. This is used only for a
		/// self-chosen item that has no scene.
		/// </summary>
		private IInteractionData interactionData;

		/// <summary>
		/// Starts at double.MinValue so the first bubble is never throttled. Other controllers read
		/// this field, and may overwrite it, in CharacterSay.
		/// </summary>
		private double lastSuccessfulShowBubbleTime;

		/// <summary>
		/// Seconds to fast-forward on the next update. It is set when leaving Detached for a
		/// rewindable character and consumed once.
		/// </summary>
		private float rewindTime;

		private bool isRewindActivated;

		/// <summary>
		/// Environment adopted on each Idle pass. The other states compare it with the manager's
		/// current id to notice an environment switch.
		/// </summary>
		private int appliedEnvironmentId;

		private LockHelper.ILock emptyWorldCameraLock;

		private ISubscription environmentIdSubscription;

		public StateType State => stateHelper.Value;

		/// <summary>
		/// Setting a changed value runs ProcessState at once, so attaching or detaching takes
		/// effect without waiting for an update.
		/// </summary>
		public bool IsAttached
		{
			get
			{
				return isAttached;
			}
			set
			{
				if (isAttached != value)
				{
					isAttached = value;
					stateHelper.ProcessState();
				}
			}
		}

		public bool IsEnabledDesired
		{
			set
			{
				if (isEnabledDesired != value)
				{
					isEnabledDesired = value;
					stateHelper.ProcessState();
				}
			}
		}

		private string MoveAnimation
		{
			// Loads the animations lazily and can still return "" when the character has no
			// animation starting with "Walk".
			get
			{
				if (moveAnimation.Equals(""))
				{
					GetAnimationsAtCharacter();
				}
				return moveAnimation;
			}
			set
			{
				moveAnimation = value;
			}
		}

		public AiScriptsController(ICharacter character, IInteractionSceneEnvironment interactionSceneEnvironment, IAiScriptControllerCollection aiScriptControllerCollection)
		{
			this.aiScriptControllerCollection = aiScriptControllerCollection;
			idleAnimations = new List<string>();
			moveAnimation = "";
			isEnabledDesired = true;
			this.character = character;
			this.interactionSceneEnvironment = interactionSceneEnvironment;
			// The machine starts in Detached. The helper is handed the inner processing step and
			// the two change handlers.
			stateHelper = new StateHelper<StateType>(StateType.Detached, ProcessStateInner, OnStateChangedInner, OnFinalStateChanged);
			currentSpeech = null;
			emptyWorld = new Frame();
			AddNode(emptyWorld);
			// The minimum value puts the last bubble infinitely far in the past for the
			// single-countdown check.
			lastSuccessfulShowBubbleTime = double.MinValue;
		}

		/// <summary>
		/// Reacts only when this character is moved within the environment it last adopted.
		/// Dropping the follower makes Moving end as arrived on the next pass, and it also keeps
		/// ConsumeDesiredItem from continuing the old path.
		/// </summary>
		public void OnCharacterMoved(string characterId, int environmentId)
		{
			if (character.IsAcceptsCharacterId(characterId) && appliedEnvironmentId == environmentId)
			{
				navigationFollower = null;
				stateHelper.ProcessState();
			}
		}

		/// <summary>
		/// Only the protagonist accepts player taps. The item is marked as not chosen by the
		/// controller itself.
		/// </summary>
		public bool OnSetItemByPlayer(IStaticItem itemWidget)
		{
			if (!character.IsProtagonist)
			{
				return false;
			}
			return SetItem(itemWidget, false);
		}

		/// <summary>
		/// Returns true once the item is stored and reserved. The path search happens later, in
		/// ConsumeDesiredItem. Requests are refused while nailed, and in Detached or AfterMoving.
		/// </summary>
		public bool SetItem(IStaticItem itemWidget, bool isItemTappedBySelf)
		{
			if (AiScriptsManager.Instance.IsNailed(character))
			{
				return false;
			}
			StateType state = stateHelper.Value;
			// An item accepted in Disabled is cleared again when that state is left, because
			// OnStateChangedInner resets items on leaving Disabled.
			if (state != StateType.Idle && state != StateType.Moving && state != StateType.ShowingInteractionScene && state != StateType.ExitingFromInteractionScene && state != StateType.Disabled)
			{
				return false;
			}
			desiredItemBySelf = isItemTappedBySelf;
			SetDesiredItem(itemWidget);
			ReserveDesiredItem();
			stateHelper.ProcessState();
			return true;
		}

		/// <summary>
		/// Builds a multi-line debug string. Time and Frame stay 0 when there is no scene widget or
		/// no default runtime animation.
		/// </summary>
		public string GetInfo()
		{
			double time = 0.0;
			int frame = 0;
			if (interactionSceneWidget != null && interactionSceneWidget.Animations.TryFind(interactionSceneWidget.DefaultRuntimeAnimationId, out var animation))
			{
				time = animation.Time;
				frame = animation.Frame;
			}
			return $"{"AiScriptsController"} \"{character?.Id}\" {stateHelper.Value}" + ((blockedItem == null) ? "" : $"\n\t{"blockedItem"} = {blockedItem}") + ((desiredItem == null) ? "" : $"\n\t{"desiredItem"} = {desiredItem}") + ((interactionData?.GetScene() == null) ? "" : ("\n\tinteractionData.Scene = " + interactionData?.GetScene())) + ((interactionSceneWidget == null) ? "" : ($"\n\t{"interactionSceneWidget"} = {interactionSceneWidget}" + $" Time = {time}" + $" Frame = {frame}"));
		}

		protected override void OnInGameChanged()
		{
			base.OnInGameChanged();
			// In game, an environment change re-runs ProcessState and the camera lock is taken.
			// Out of game, both are released and their references nulled so the next entry
			// acquires fresh ones.
			if (this.IsInGame())
			{
				AiScriptsManager.Instance.EnvironmentIdChanged.Subscribe(ref environmentIdSubscription, null, stateHelper.ProcessState);
				Camera camera = interactionSceneEnvironment.GetCamera();
				camera.SurrogateWidgetLocker.Lock(emptyWorld, ref emptyWorldCameraLock);
			}
			else
			{
				environmentIdSubscription?.Unsubscribe();
				environmentIdSubscription = null;
				emptyWorldCameraLock?.Free();
				emptyWorldCameraLock = null;
			}
		}

		protected override void OnUpdating(float delta)
		{
			// rewindTime is zeroed before FastForward runs, so the rewind happens once. The two
			// callbacks mark the span during which CharacterSay stays silent.
			if (rewindTime > 0f)
			{
				float pendingRewindTime = rewindTime;
				rewindTime = 0f;
				aiScriptControllerCollection.FastForward(pendingRewindTime, this, delegate
				{
					isRewindActivated = true;
				}, delegate
				{
					isRewindActivated = false;
				});
			}
			// The delta is cleared right after processing so later ProcessState calls in the same
			// frame do not count it twice.
			accumulatedDeltaTime += delta;
			stateHelper.ProcessState();
			accumulatedDeltaTime = 0f;
			base.OnUpdating(delta);
		}

		/// <summary>
		/// The first switch cleans up what the old state held, and the second prepares the new
		/// state.
		/// </summary>
		private void OnStateChangedInner(StateType newStateType, StateType oldStateType)
		{
			switch (oldStateType)
			{
			case StateType.ExitingFromInteractionScene:
				ClearInteractionScene();
				SetBlockedItem(null);
				break;
			case StateType.Detached:
				if (character.IsRewindable)
				{
					// Leaving Detached schedules a fast-forward of the configured length, so a
					// rewindable character catches up on attach.
					rewindTime = AiScriptsManager.Instance.Settings.GetValue<float>(AiScriptsManager.Setting.AiScriptRewindTime);
				}
				break;
			// Any item requested or held while disabled is dropped on re-enable.
			case StateType.Disabled:
				SetDesiredItem(null);
				SetBlockedItem(null);
				oldInteractionItem = null;
				break;
			}
			switch (newStateType)
			{
			case StateType.Detached:
			{
				// When a path was under way, the character is moved to the next waypoint so it
				// does not freeze mid-segment on detach. This only happens when the follower is
				// Moving and still belongs to the current environment.
				Vector2? nextPoint = navigationFollower?.GetNextPointPosition();
				// Navigation works in ground coordinates, so the next waypoint is converted to
				// screen space before the character is moved there.
				Matrix32 matrix = WorldManager.Instance.CalcGroundToScreenTransform();
				Vector2? nextScreenPoint = ((!nextPoint.HasValue) ? null : new Vector2?(nextPoint.GetValueOrDefault() * matrix));
				if (nextScreenPoint.HasValue && navigationFollower.State == NavigationFollower.StateType.Moving && appliedEnvironmentId == AiScriptsManager.Instance.EnvironmentId)
				{
					character.Move(new CharacterTransform(nextScreenPoint.Value, navigationFollower.Rotation), AiScriptsManager.Reason);
				}
				CharacterQuiet();
				SetDesiredItem(null);
				SetBlockedItem(null);
				navigationFollower = null;
				oldInteractionItem = null;
				ClearInteractionScene();
				// Removes this controller node from its parent.
				Unlink();
				break;
			}
			case StateType.Disabled:
				SetDesiredItem(null);
				SetBlockedItem(null);
				oldInteractionItem = null;
				CharacterQuiet();
				break;
			case StateType.Idle:
				// A fresh random idle countdown starts, and a parallel animation runs only when
				// the manager supplies one for this character.
				idleAnimationTime = GetRandomIdleTime();
				ClearInteractionScene();
				{
					string parallelAnimation = AiScriptsManager.Instance.GetParallelAnimation(character);
					if (parallelAnimation != null)
					{
						character.StartParallelAnimation(parallelAnimation);
					}
					break;
				}
			case StateType.AfterMoving:
				// With a scene pending, the reserved item becomes blocked. The bubble is cut to
				// 0.6 s so it ends soon, because AfterMoving waits for currentSpeech to clear.
				idleAnimationTime = character.BeforeInteractionIdleTime;
				if (interactionSceneWidget != null)
				{
					BlockBlockedItem();
					currentSpeech?.Reset(0.6f, currentSpeech.Replica);
				}
				break;
			case StateType.ExitingFromInteractionScene:
				// An enabled exit plays the Exit marker. A disabling exit prefers FastExit, falls
				// back to Exit, then rewinds the default animation.
				if (isEnabledDesired)
				{
					interactionSceneWidget.RunDefaultAnimation(InteractionSceneWidget.MarkerType.Exit);
				}
				else
				{
					if (!interactionSceneWidget.RunDefaultAnimation(InteractionSceneWidget.MarkerType.FastExit))
					{
						interactionSceneWidget.RunDefaultAnimation(InteractionSceneWidget.MarkerType.Exit);
					}
					interactionSceneWidget.RewindAnimation(interactionSceneWidget.DefaultRuntimeAnimationId, 1f, AnimationExtensions.TriggersInvocationMode.InvokeAlways);
				}
				// ProcessState is called when the animation stops, so the switch to Idle does not
				// wait for the next update.
				interactionSceneWidget.SubscribeAnimationStopped(interactionSceneWidget.DefaultRuntimeAnimationId, stateHelper.ProcessState);
				break;
			}
		}

		/// <summary>
		/// Idle starts a random idle animation only when no item is already waiting. Moving starts
		/// the walk, and leaving Moving always returns to an idle animation.
		/// </summary>
		private void OnFinalStateChanged(StateType newStateType, StateType oldStateType)
		{
			if (newStateType == StateType.Idle)
			{
				if (desiredItem == null)
				{
					StartAnimation(GetRandomIdleAnimation());
				}
			}
			else if (newStateType == StateType.Moving)
			{
				StartAnimation(MoveAnimation);
			}
			if (oldStateType == StateType.Moving)
			{
				StartAnimation(GetRandomIdleAnimation());
			}
		}

		/// <summary>
		/// Runs one step for the current state. Every state except Detached first checks attachment
		/// and goes to Detached when detached.
		/// </summary>
		private void ProcessStateInner()
		{
			void ProcessCharacterSpeech(float delta)
			{
				if (currentSpeech != null)
				{
					currentSpeech.Update(delta);
					if (!currentSpeech.IsActive)
					{
						CharacterQuiet();
					}
				}
			}
			// Shared by both ways out of Moving. It also says a replica that was held back until
			// arrival.
			void ExitMoveState()
			{
				idleAnimationTime = GetRandomIdleTime();
				StartAnimation(GetRandomIdleAnimation());
				if (interactionData != null)
				{
					CharacterSay(interactionData.GetReplicaDescription(), !desiredItemBySelf);
					interactionData = null;
				}
			}
			switch (stateHelper.Value)
			{
			case StateType.Detached:
				if (isAttached)
				{
					stateHelper.Value = StateType.Idle;
				}
				break;
			case StateType.Idle:
				// Idle is the only state that adopts the manager's environment id.
				appliedEnvironmentId = AiScriptsManager.Instance.EnvironmentId;
				if (!ProcessStateForDetachment())
				{
					if (!isEnabledDesired || appliedEnvironmentId != AiScriptsManager.Instance.EnvironmentId || !character.IsEnabled())
					{
						stateHelper.Value = StateType.Disabled;
					}
					else
					{
						ProcessCharacterSpeech(accumulatedDeltaTime);
						// A player's item is taken at once. A self-chosen item waits for the idle
						// countdown. For example, with 3 s of idle left, a tapped item starts the
						// walk immediately, while a random one waits those 3 s.
						if ((idleAnimationTime <= 0f || !desiredItemBySelf) && ConsumeDesiredItem())
						{
							stateHelper.Value = StateType.Moving;
						}
						else if (idleAnimationTime > 0f)
						{
							idleAnimationTime -= accumulatedDeltaTime;
							accumulatedDeltaTime = 0f;
						}
						else if (desiredItem == null && !GenerateRandomTargetForCharacter())
						{
							idleAnimationTime = GetRandomIdleTime() + 4f;
						}
					}
				}
				break;
			case StateType.Moving:
				if (!ProcessStateForDetachment())
				{
					if (!isEnabledDesired || appliedEnvironmentId != AiScriptsManager.Instance.EnvironmentId || !character.IsEnabled())
					{
						ExitMoveState();
						stateHelper.Value = StateType.Disabled;
					}
					else
					{
						// The follower advances in ground space, and its position is converted to
						// screen space before it is applied to the character.
						navigationFollower?.Update(accumulatedDeltaTime);
						ProcessCharacterSpeech(accumulatedDeltaTime);
						accumulatedDeltaTime = 0f;
						if (navigationFollower != null)
						{
							character.Move(new CharacterTransform(navigationFollower.Position * WorldManager.Instance.CalcGroundToScreenTransform(), navigationFollower.Rotation), AiScriptsManager.Reason);
						}
						// A Finished follower state ends the walk the same way as reaching the
						// target. Re-calling ConsumeDesiredItem while walking lets a newly set
						// item redirect the path mid-walk.
						if (navigationFollower == null || navigationFollower.State == NavigationFollower.StateType.Finished)
						{
							ExitMoveState();
							stateHelper.Value = StateType.AfterMoving;
						}
						else
						{
							ConsumeDesiredItem();
						}
					}
				}
				break;
			case StateType.AfterMoving:
				if (!ProcessStateForDetachment())
				{
					if (appliedEnvironmentId != AiScriptsManager.Instance.EnvironmentId || !isEnabledDesired)
					{
						stateHelper.Value = StateType.Disabled;
					}
					else
					{
						if (idleAnimationTime > 0f)
						{
							// Clamped at zero so the check below sees the pause as finished.
							idleAnimationTime = Mathf.Max(idleAnimationTime - accumulatedDeltaTime, 0f);
						}
						ProcessCharacterSpeech(accumulatedDeltaTime);
						accumulatedDeltaTime = 0f;
						// The scene starts only after the pause and the bubble have both ended.
						// The widget is placed at the path's end point and added under emptyWorld;
						// without a scene the character returns to Idle.
						if (idleAnimationTime <= 0f && currentSpeech == null)
						{
							if (interactionSceneWidget != null)
							{
								interactionSceneWidget.RunDefaultAnimation(InteractionSceneWidget.MarkerType.Start);
								interactionSceneWidget.SubscribeAnimationStopped(interactionSceneWidget.DefaultRuntimeAnimationId, stateHelper.ProcessState);
								if (navigationFollower != null)
								{
									interactionSceneWidget.Position = navigationFollower.Position * WorldManager.Instance.CalcGroundToScreenTransform();
								}
								emptyWorld.AddNode(interactionSceneWidget);
								stateHelper.Value = StateType.ShowingInteractionScene;
							}
							else
							{
								stateHelper.Value = StateType.Idle;
							}
						}
					}
				}
				break;
			case StateType.ShowingInteractionScene:
				if (!ProcessStateForDetachment())
				{
					if (appliedEnvironmentId != AiScriptsManager.Instance.EnvironmentId || !isEnabledDesired)
					{
						stateHelper.Value = StateType.ExitingFromInteractionScene;
					}
					else if (!interactionSceneWidget.Animations.TryFind(interactionSceneWidget.DefaultRuntimeAnimationId, out var animation))
					{
						stateHelper.Value = StateType.ExitingFromInteractionScene;
					}
					else if (desiredItem != null)
					{
						if (!interactionSceneWidget.IsStartMarkerRunning())
						{
							stateHelper.Value = StateType.ExitingFromInteractionScene;
						}
					}
					else if (!animation.IsRunning)
					{
						GenerateRandomTargetForCharacter();
						if (desiredItem != null && oldInteractionItem == desiredItem)
						{
							SetDesiredItem(null);
							if (!interactionSceneWidget.RunDefaultAnimation(InteractionSceneWidget.MarkerType.Replay))
							{
								stateHelper.Value = StateType.ExitingFromInteractionScene;
							}
						}
					}
				}
				break;
			case StateType.ExitingFromInteractionScene:
				if (!ProcessStateForDetachment())
				{
					if (!isEnabledDesired || appliedEnvironmentId != AiScriptsManager.Instance.EnvironmentId)
					{
						// Disabling or an environment switch forces the exit animation to its end
						// instead of letting it play out.
						interactionSceneWidget.RewindAnimation(interactionSceneWidget.DefaultRuntimeAnimationId, 1f, AnimationExtensions.TriggersInvocationMode.InvokeAlways);
					}
					if (!interactionSceneWidget.IsAnimationRunning())
					{
						stateHelper.Value = StateType.Idle;
					}
				}
				break;
			case StateType.Disabled:
				// Re-enabling returns to Idle without checking the environment; Idle adopts the
				// current one.
				if (!ProcessStateForDetachment() && isEnabledDesired && character.IsEnabled())
				{
					stateHelper.Value = StateType.Idle;
				}
				break;
			}
		}

		/// <summary>
		/// Returns true only when a path was found and the item was adopted. desiredItem is cleared
		/// before path-finding, so any failure drops the request instead of retrying it every pass.
		/// </summary>
		private bool ConsumeDesiredItem()
		{
			if (desiredItem == null)
			{
				return false;
			}
			CharacterTransform? transform = character.GetTransform(appliedEnvironmentId);
			if (!transform.HasValue)
			{
				return false;
			}
			NavigationGraph navigationGraph = WorldManager.Instance.GetNavigationGraph();
			IStaticItem staticItem = desiredItem;
			SetDesiredItem(null);
			// An unfinished follower is passed to FindPath, so a redirect during a walk continues
			// from the current motion.
			bool fallbackOldNavigationFollower = this.navigationFollower != null && this.navigationFollower.State != NavigationFollower.StateType.Finished;
			Vector2? itemPosition = WorldManager.Instance.GroundConversationHost.CalculatePositionFor(staticItem);
			if (!itemPosition.HasValue)
			{
				return false;
			}
			IInteractionData randomInteraction = staticItem.GetRandomInteraction(character.Id, desiredItemBySelf);
			if (randomInteraction == null)
			{
				// An item with no interaction for this character gets a not-interested replica
				// that is not forced.
				CharacterSay(character.GetNotInterestedReplica(), isForcefullySay: false);
				return false;
			}
			string scene = randomInteraction.GetScene();
			float startCharacterRotation = 0f;
			float? calculateExitRotation = null;
			InteractionSceneWidget interactionSceneWidget = null;
			if (!string.IsNullOrEmpty(scene))
			{
				interactionSceneWidget = AssetsManager.Instance.Get<InteractionSceneWidget>(new AssetsManager.LoadingDescriptor(scene, AssetsManager.CachePolicy.Singleton, AssetsManager.PreloadAssetsType.None), true).Value;
				// A non-universal scene fixes the exit rotation from its start rotation for this
				// character. A universal scene instead takes its rotation from the path's exit
				// below.
				if (interactionSceneWidget != null && !interactionSceneWidget.UniversalScene && interactionSceneWidget.TryGetStartCharacterRotation(character.Id, ref startCharacterRotation))
				{
					calculateExitRotation = startCharacterRotation;
				}
			}
			NavigationFollower navigationFollower = NavigationFollower.FindPath(navigationGraph, transform.Value.Rotation, WorldManager.Instance.CalcScreenToGroundTransform() * transform.Value.Position, itemPosition.Value, new NavigationFollowerSettings(character.RotationSpeed, character.MoveSpeed, character.RotationalSpeedWhenMoving), fallbackOldNavigationFollower ? this.navigationFollower : null, AiScriptsManager.Instance.GetDisablePoints(character), AiScriptsManager.Instance.GetDisabledGroups(character), AiScriptsManager.Instance.Settings.GetValue<float>(AiScriptsManager.Setting.NavigationMeshWidgetRandomFactorFindPath), AiScriptsManager.Instance.GetBusyPoints(), AiScriptsManager.Instance.Settings.GetValue<float>(AiScriptsManager.Setting.NavigationBusyPointWeight), calculateExitRotation, AiScriptsManager.Instance.Settings.GetValue<float>(AiScriptsManager.Setting.NavigationFollowerPreRotationFactor));
			if (navigationFollower == null)
			{
				return false;
			}
			if (interactionSceneWidget != null && interactionSceneWidget.UniversalScene)
			{
				interactionSceneWidget.RotationCharacterWidget = navigationFollower.GetExitRotation();
			}
			// A self-chosen item without a scene keeps its replica until arrival. Every other case
			// speaks now, forced when the player chose the item.
			if (desiredItemBySelf && interactionSceneWidget == null)
			{
				interactionData = randomInteraction;
			}
			else
			{
				CharacterSay(randomInteraction.GetReplicaDescription(), !desiredItemBySelf);
			}
			ClearInteractionScene();
			// The item moves from the desired slot to the blocked slot and is reserved again under
			// the blocked context.
			SetBlockedItem(staticItem);
			ReserveBlockedItem();
			this.navigationFollower = navigationFollower;
			this.interactionSceneWidget = interactionSceneWidget;
			oldInteractionItem = blockedItem;
			return true;
		}

		/// <summary>
		/// Returns true after switching to Detached, which tells the caller to skip the rest of its
		/// state step.
		/// </summary>
		private bool ProcessStateForDetachment()
		{
			if (isAttached)
			{
				return false;
			}
			stateHelper.Value = StateType.Detached;
			return true;
		}

		private void ClearInteractionScene()
		{
			if (interactionSceneWidget != null)
			{
				// Stopping handlers are raised on the whole widget tree before it is unlinked.
				OnStoppingPattern.RaiseStoppingRecursive(interactionSceneWidget);
				interactionSceneWidget.Unlink();
				// ProcessState is taken off the unlinked widget's stopped callbacks: cached widgets
				// (CachePolicy.Singleton) may be reused later by another controller.
				if (interactionSceneWidget.Animations.TryFind(interactionSceneWidget.DefaultRuntimeAnimationId, out var animation))
				{
					animation.AssuredStopped -= stateHelper.ProcessState;
				}
			}
			interactionSceneWidget = null;
		}

		private void CharacterSay(ReplicaDescription replica, bool isForcefullySay)
		{
			// Nothing is said for an empty replica, during a fast-forward, or when the character
			// is not attended.
			if (replica.IsEmpty() || isRewindActivated || !character.IsCharacterAttended())
			{
				return;
			}
			float singleCountdownSec = AiScriptsManager.Instance.Settings.GetValue<float>(AiScriptsManager.Setting.AiScriptConcurrentBubblesSingleCountdownSec);
			float sequenceCountdownSec = AiScriptsManager.Instance.Settings.GetValue<float>(AiScriptsManager.Setting.AiScriptConcurrentBubblesSequenceCountdownSec);
			// The sequence window must not exceed the single countdown, so a misconfigured pair
			// throws.
			if (sequenceCountdownSec > singleCountdownSec)
			{
				throw new InvalidOperationException("AiScriptConcurrentBubblesSequenceCountdownSec > AiScriptConcurrentBubblesSingleCountdownSec");
			}
			// Per-character throttle: unforced speech is skipped until singleCountdownSec has
			// passed since this character's last bubble.
			if (TimeManager.Instance.SessionInGameTime - lastSuccessfulShowBubbleTime < (double)singleCountdownSec && !isForcefullySay)
			{
				return;
			}
			// Counts controllers, this one included, that showed a bubble within the sequence
			// window.
			int recentSpeakerCount = 0;
			foreach (AiScriptsController aiScriptsController in aiScriptControllerCollection.GetAiScriptControllers())
			{
				if (TimeManager.Instance.SessionInGameTime - aiScriptsController.lastSuccessfulShowBubbleTime < (double)sequenceCountdownSec)
				{
					recentSpeakerCount++;
				}
			}
			// When the limit is reached, every controller's time is stamped with now, which
			// restarts the single countdown for all of them. For example, with a maximum of 3 and
			// three bubbles in the last 2 s, all go quiet and only forced speech still goes
			// through.
			if (recentSpeakerCount >= AiScriptsManager.Instance.Settings.GetValue<int>(AiScriptsManager.Setting.AiScriptConcurrentBubblesSequenceMaxCount))
			{
				foreach (AiScriptsController aiScriptsController in aiScriptControllerCollection.GetAiScriptControllers())
				{
					aiScriptsController.lastSuccessfulShowBubbleTime = TimeManager.Instance.SessionInGameTime;
				}
				if (!isForcefullySay)
				{
					return;
				}
			}
			lastSuccessfulShowBubbleTime = TimeManager.Instance.SessionInGameTime;
			character.Say(replica);
			// The description is reused when present, and its duration restarts from the
			// configured bubble time.
			currentSpeech = currentSpeech ?? new SpeechDescription();
			currentSpeech.Reset(AiScriptsManager.Instance.Settings.GetValue<float>(AiScriptsManager.Setting.AiScriptCharacterBubbleDurationSec), replica);
		}

		private void CharacterQuiet()
		{
			if (currentSpeech != null)
			{
				// The shown replica is passed along, so only that bubble is quieted.
				character.QuietSafe(currentSpeech.Replica);
				currentSpeech = null;
			}
		}

		/// <summary>
		/// Only the first animation starting with "Walk" becomes the move animation. A null list
		/// leaves both idle and move animations unchanged.
		/// </summary>
		private void GetAnimationsAtCharacter()
		{
			characterAnimations = character.GetAnimations(appliedEnvironmentId);
			if (characterAnimations == null)
			{
				return;
			}
			foreach (string characterAnimation in characterAnimations)
			{
				if (characterAnimation.StartsWith("Idle", StringComparison.OrdinalIgnoreCase))
				{
					idleAnimations.Add(characterAnimation);
				}
				if (moveAnimation.Equals("") && characterAnimation.StartsWith("Walk", StringComparison.OrdinalIgnoreCase))
				{
					MoveAnimation = characterAnimation;
				}
			}
		}

		private string GetRandomIdleAnimation()
		{
			// Returns "" when the character has no idle animations.
			if (idleAnimations == null || idleAnimations.Count <= 0)
			{
				GetAnimationsAtCharacter();
			}
			if (idleAnimations != null && idleAnimations.Count > 0)
			{
				return Mathf.RandomItem(idleAnimations);
			}
			return "";
		}

		private void StartAnimation(string animationName)
		{
			character.Animate(new CharacterAnimation(animationName, 0.0, AiScriptsManager.Reason), AiScriptsManager.Reason);
		}

		private float GetRandomIdleTime()
		{
			// A negative bound turns off idle waiting. The bounds can come in either order: an
			// IdleTime of (5, 2) gives a random value between 2 and 5.
			if (character.IdleTime.X < 0f || character.IdleTime.Y < 0f)
			{
				return 0f;
			}
			return Mathf.RandomFloat(Mathf.Min(character.IdleTime.X, character.IdleTime.Y), Mathf.Max(character.IdleTime.X, character.IdleTime.Y));
		}

		private bool GenerateRandomTargetForCharacter()
		{
			// Excludes the items already blocked or desired. The target goes through SetItem, so
			// the same state gate applies, and it is marked as chosen by the controller itself.
			IStaticItem randomTarget = AiScriptsManager.Instance.GetRandomTarget(character, GetBlockedItems());
			if (randomTarget == null)
			{
				return false;
			}
			return SetItem(randomTarget, isItemTappedBySelf: true);
			IEnumerable<IStaticItem> GetBlockedItems()
			{
				return new IStaticItem[2] { blockedItem, desiredItem }.Where((IStaticItem el) => el != null);
			}
		}

		/// <summary>
		/// Each of these helpers first frees the context already held, so an item never keeps a
		/// stale reservation or block.
		/// </summary>
		private void BlockBlockedItem()
		{
			blockedItemBlockContext?.Free();
			blockedItemBlockContext = null;
			blockedItem?.Block(ref blockedItemBlockContext);
		}

		private void ReserveBlockedItem()
		{
			blockedItemBlockContext?.Free();
			blockedItemBlockContext = null;
			blockedItem?.Reserve(ref blockedItemBlockContext);
		}

		/// <summary>
		/// Changing the item releases any reservation or block held on the previous one.
		/// </summary>
		private void SetBlockedItem(IStaticItem item)
		{
			blockedItemBlockContext?.Free();
			blockedItemBlockContext = null;
			blockedItem = item;
		}

		private void ReserveDesiredItem()
		{
			desiredItemBlockContext?.Free();
			desiredItemBlockContext = null;
			desiredItem?.Reserve(ref desiredItemBlockContext);
		}

		/// <summary>
		/// Releases the previous item's reservation. ReserveDesiredItem must follow when the new
		/// item should be reserved.
		/// </summary>
		private void SetDesiredItem(IStaticItem item)
		{
			desiredItemBlockContext?.Free();
			desiredItemBlockContext = null;
			desiredItem = item;
		}

		/// <summary>
		/// Countdown for the bubble on screen. IsActive becomes false once Update has subtracted at
		/// least the whole duration.
		/// </summary>
		private class SpeechDescription
		{
			private float duration;

			public ReplicaDescription Replica { get; private set; }

			public bool IsActive => duration > 0f;

			public void Reset(float duration, ReplicaDescription replica)
			{
				this.duration = duration;
				Replica = replica;
			}

			public void Update(float delta)
			{
				duration -= delta;
			}
		}

		/// <summary>
		/// Shared set of controllers, used for bubble throttling across them and to fast-forward
		/// one node.
		/// </summary>
		public interface IAiScriptControllerCollection
		{
			IEnumerable<AiScriptsController> GetAiScriptControllers();

			void FastForward(float delta, Node node, Action onPrepare = null, Action onDone = null);
		}

		public enum StateType
		{
			Detached,
			Idle,
			Moving,
			AfterMoving,
			ShowingInteractionScene,
			ExitingFromInteractionScene,
			Disabled
		}
	}
}
