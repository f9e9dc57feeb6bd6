/*
 * Loads a catalog of tutorials from a settings asset, persists which tutorials are being shown and
 * which are passed, and drives on-screen tutorial widgets through a show and hide state machine.
 * Activate creates the singleton, which registers with RewardsManager and relays its change
 * notifications to subscribers through StateChanged. Each TutorialWidget, once in game, reads
 * tutorial ids from its tutorial animation's markers and subscribes to each tutorial's appearance
 * and completion conditions. Any change to those conditions, or to the manager, re-runs
 * ProcessStateInner. That method picks a tutorial, asks the manager to make it active, waits a
 * frame and an optional delay, shows it, and later hides it and passes it. Passing needs
 * ReadyToPass first, because Item.Pass only records an id already in ShowingTutorials.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lime;
using Yuzu;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.Assets;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.SettingsProvider;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Time;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Widgets;
using Cyvinix.Core1.Common.Yuzu;
using Cyvinix.Core2.Common;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.GameSystem;
using Cyvinix.Core2.Common.RewardSystem;
using AsyncStorage2 = Cyvinix.Core1.Common.Store.AsyncStorage2<Cyvinix.Core1.Common.Store.SharedStorage>;

namespace Robot.Layer3.Common.Tutorials
{
	public partial class TutorialsManager : IRewardsProvider
	{
		/// <summary>
		/// Called from Item.Pass just before the id moves into the passed list; Pass ignores ids
		/// already passed, so each tutorial reports once.
		/// </summary>
		public interface IEventsConsumer
		{
			void OnTutorialCompleted(string tutorialId);
		}

		/// <summary>
		/// Snapshot of persisted progress taken when an Item is built; it does not follow later
		/// storage changes.
		/// </summary>
		public enum ItemStat
		{
			None,
			Passed,
		}

		public enum SettingsKey
		{
			IsTutorialsActive,
		}

		private readonly IEventsConsumer eventsConsumer;
		private readonly int rewardSystemPriority;
		private readonly SettingsProvider<SettingsKey> settings;
		/// <summary>
		/// Built with ToDictionary, so duplicate ids in the settings asset make the constructor
		/// throw.
		/// </summary>
		private readonly Dictionary<string, TutorialType> tutorialTypeById;

		/// <summary>
		/// Cleared by ClearActiveTutorial only when that method receives this same instance.
		/// </summary>
		private TutorialType activeTutorial;
		private TutorialType suggestedForRewardTutorial;
		private Fragment activeRewardHolderPresenter;
		private ISubscription rewardsManagerSubscription;
		private ISubscription rewardsManagerUpdateAllowedSubscription;

		public static TutorialsManager Instance { get; private set; }
		/// <summary>
		/// True only while a hard tutorial is active; soft tutorials leave input open.
		/// </summary>
		public bool IsInputBlockRequired
		{
			get { return activeTutorial != null && activeTutorial.IsHard; }
		}
		public bool HasActiveTutorial
		{
			get { return activeTutorial != null; }
		}
		private event Action StateChanged;

		/// <summary>
		/// Throws unless AssetBundle is initialized, since the tutorial list is read from an asset.
		/// Each loaded tutorial gets ConditionTutorialNotPassed and ConditionTutorialsAllowed added
		/// to its default appearance conditions.
		/// </summary>
		private TutorialsManager(string tutorialSettingsPath, SettingsProvider<SettingsKey> settings, int rewardSystemPriority, IEventsConsumer eventsConsumer)
		{
			if (!AssetBundle.Initialized) {
				throw new InvalidOperationException("AssetBundle is not initialized");
			}
			this.settings = settings;
			this.rewardSystemPriority = rewardSystemPriority;
			this.eventsConsumer = eventsConsumer;
			var types = PersistenceLibrary.ForSettings.ReadAsset<List<TutorialType>>(tutorialSettingsPath, AssetsManager.CachePolicy.Immutable);
			tutorialTypeById = types.ToDictionary(type => type.Id, type => type);

			foreach (var type in types) {
				type.AppearanceConditions.AddConditionToDefaultList(new ConditionTutorialNotPassed(type.Id));
				type.AppearanceConditions.AddConditionToDefaultList(new ConditionTutorialsAllowed());
			}
		}

		/// <summary>
		/// A second call throws. Widgets use Instance without null checks, so this must run before
		/// any TutorialWidget enters the game.
		/// </summary>
		public static void Activate(string tutorialSettingsPath, SettingsProvider<SettingsKey> settings, int rewardSystemPriority, IEventsConsumer eventsConsumer)
		{
			if (Instance != null) {
				throw new InvalidOperationException("TutorialsManager already activated");
			}
			Instance = new TutorialsManager(tutorialSettingsPath, settings, rewardSystemPriority, eventsConsumer);
			Instance.Initialize();
		}

		private void Initialize()
		{
			RewardsManager.Instance.RegisterProvider(this, rewardSystemPriority);

			// Changes in the rewards manager, and in whether it allows updates, are re-raised as
			// StateChanged, so every subscribed widget re-evaluates its state.
			RewardsManager.Instance.Changed.Subscribe(ref rewardsManagerSubscription, null, () => StateChanged?.Invoke());
			RewardsManager.Instance.UpdateAllowed.Subscribe(ref rewardsManagerUpdateAllowedSubscription, null, () => StateChanged?.Invoke());
		}

		/// <summary>
		/// Invokes the handler once at once, so a new subscriber evaluates the current state
		/// without waiting for a change.
		/// </summary>
		public void Subscribe(Action onChanged)
		{
			StateChanged += onChanged;
			onChanged.Invoke();
		}

		public void Unsubscribe(Action onChanged)
		{
			StateChanged -= onChanged;
		}

		public bool IsTutorialsSystemAllowed()
		{
			return settings.GetValue<bool>(SettingsKey.IsTutorialsActive);
		}

		/// <summary>
		/// Returns null for an id absent from the loaded settings.
		/// </summary>
		private Item GetItem(string id)
		{
			tutorialTypeById.TryGetValue(id, out TutorialType type);
			return type != null ? GetItem(type) : null;
		}

		/// <summary>
		/// Builds a fresh Item on every call, with Stat taken from PassedTutorials at that moment.
		/// </summary>
		private Item GetItem(TutorialType type)
		{
			return new Item(this, type, AsyncStorage2.Instance.Get<Storage>().PassedTutorials.Contains(type.Id) ? ItemStat.Passed : ItemStat.None);
		}

		/// <summary>
		/// Only the tutorial currently active can clear itself. A call with another instance is
		/// ignored, and so is a call where both are null. On success, the presenter is removed at
		/// once and subscribers are notified.
		/// </summary>
		private void ClearActiveTutorial(TutorialType tutorial)
		{
			if (!ReferenceEquals(activeTutorial, tutorial) || (tutorial == null && activeTutorial == null)) {
				return;
			}
			activeRewardHolderPresenter?.RemoveFromActivityImmediately();
			activeTutorial = null;
			StateChanged?.Invoke();
		}

		#region IRewardProvider
		/// <summary>
		/// Tutorials give no concurrent reward; this returns null for every request.
		/// </summary>
		Reward IRewardsProvider.ConsumeConcurrentReward(Type rewardConsumerIdType, IEnumerable<IRewardConsumerId> rewardConsumerIds, Type activityType, Reward activeReward)
		{
			return null;
		}
		#endregion

		/// <summary>
		/// Every TutorialWidget adds one in its constructor, which identifies the widget to the
		/// reward system by TutorialsConsumerId.
		/// </summary>
		[NodeComponentDontSerialize]
		private class TutorialRewardsConsumptionComponent : RewardConsumptionComponent
		{
			public TutorialRewardsConsumptionComponent()
			{
				ConsumerId = new TutorialsConsumerId();
			}
		}
		/// <summary>
		/// View of one tutorial's persisted progress, with operations that write to shared async
		/// storage.
		/// </summary>
		public class Item
		{
			public readonly TutorialType Type;
			public readonly ItemStat Stat;

			private readonly TutorialsManager manager;

			public Item(TutorialsManager manager, TutorialType type, ItemStat stat)
			{
				this.manager = manager;
				Type = type;
				Stat = stat;
			}
			/// <summary>
			/// Adds the id to ShowingTutorials only if it is absent. Pass does nothing until this
			/// has run.
			/// </summary>
			public void ReadyToPass()
			{
				if (!AsyncStorage2.Instance.Get<Storage>().ShowingTutorials.Contains(Type.Id)) {
					AsyncStorage2.Change<Storage>((ref Storage storage) => storage.ShowingTutorials.Add(Type.Id));
				}
			}

			/// <summary>
			/// Records completion only when the id is in ShowingTutorials and not yet in
			/// PassedTutorials. The event consumer is notified before storage changes; the id then
			/// moves from the showing list to the passed list.
			/// </summary>
			public void Pass()
			{
				bool isReady = AsyncStorage2.Instance.Get<Storage>().ShowingTutorials.Contains(Type.Id);
				bool isPassed = AsyncStorage2.Instance.Get<Storage>().PassedTutorials.Contains(Type.Id);
				if (isReady && !isPassed) {
					manager.eventsConsumer?.OnTutorialCompleted(Type.Id);
					AsyncStorage2.Change<Storage>((ref Storage storage) => {
						storage.PassedTutorials.Add(Type.Id);
						storage.ShowingTutorials.Remove(Type.Id);
					});
				}
			}
		}

		internal class LocalStorage : IAsyncStorage2Member
		{
			void IAsyncStorage2Member.OnChanged() {}
			
			/// <summary>
			/// A shallow copy is enough here because the only field is a bool.
			/// </summary>
			IAsyncStorage2Member IAsyncStorage2Member.Clone()
			{
				LocalStorage clone = (LocalStorage) MemberwiseClone();
				return clone;
			}
			[YuzuMember]
			public bool IsTutorialsEnabled = true;
		}

		/// <summary>
		/// Reward whose presenter is the fragment given at construction; applying it does nothing.
		/// </summary>
		private class InnerReward : Reward
		{
			private readonly Fragment activeRewardHolderPresenter;

			public InnerReward(Fragment activeRewardHolderPresenter) : base(null)
			{
				this.activeRewardHolderPresenter = activeRewardHolderPresenter;
			}
			protected override void OnApplied() {}

			public override Fragment CreatePresenter()
			{
				return activeRewardHolderPresenter;
			}
		}

		/// <summary>
		/// Persisted progress: ids currently shown (ready to pass) and ids already passed.
		/// </summary>
		internal class Storage : IAsyncStorage2Member
		{
			[YuzuMember]
			public List<string> PassedTutorials = new List<string>();
			[YuzuMember]
			public List<string> ShowingTutorials = new List<string>();

			void IAsyncStorage2Member.OnChanged() {}
			
			/// <summary>
			/// Copies both lists, so editing a clone leaves this instance's lists unchanged.
			/// </summary>
			IAsyncStorage2Member IAsyncStorage2Member.Clone()
			{
				Storage clone = (Storage) MemberwiseClone();
				clone.PassedTutorials = new List<string>(PassedTutorials);
				clone.ShowingTutorials = new List<string>(ShowingTutorials);
				return clone;
			}
		}
			
		/// <summary>
		/// Scene node that shows the tutorials named by its animation markers one at a time,
		/// through an eight-state machine stepped by ProcessStateInner.
		/// </summary>
		[TangerineMenuPath("Custom/Tutorials/")]
		[TangerineRegisterNode(CanBeRoot = true)]
		public class TutorialWidget : CitronBaseFrame, OverrideableHitTestFrame.IProvider
		{
			/// <summary>
			/// Normal cycle: Detached, then Hidden once in game, WaitsForFrameShowing, optional
			/// WaitsForDelay, Showing, Shown, WaitsForFrameHiding, Hiding, then back to Hidden.
			/// Leaving the game returns to Detached from any state. WaitsForFrameHiding can fall
			/// back to Shown.
			/// </summary>
			private enum State
			{
				Detached,
				Hidden,
				WaitsForFrameShowing,
				WaitsForDelay,
				Showing,
				Shown,
				WaitsForFrameHiding,
				Hiding,
			}

			/// <summary>
			/// Raised by events and consumed in Shown: Finish from finish buttons, Skip from mouse
			/// release or blocker-frame clicks, and InteractionPartsChanged from node indexation
			/// changes.
			/// </summary>
			private enum TriggerFlag
			{
				Finish,
				InteractionPartsChanged,
				Skip,
			}

			/// <summary>
			/// The markers of this animation name the tutorials this widget handles, and running a
			/// tutorial's marker shows its content.
			/// </summary>
			[YuzuMember, TangerineStaticProperty]
			public string TutorialAnimationId { get; [Obsolete("Yuzu Only")] set; } = "Options";

			[YuzuMember, TangerineStaticProperty]
			public string ModeAnimationId { get; [Obsolete("Yuzu Only")] set; } = "Mode";

			[YuzuMember, TangerineStaticProperty]
			public string ModeShowMarkerId { get; [Obsolete("Yuzu Only")] set; } = "Show";

			[YuzuMember, TangerineStaticProperty]
			public string ModeHideMarkerId { get; [Obsolete("Yuzu Only")] set; } = "Hide";

			[YuzuMember, TangerineStaticProperty]
			public string TutorialHardnessAnimationId { get; [Obsolete("Yuzu Only")] set; } = "Hardness";

			[YuzuMember, TangerineStaticProperty]
			public string HardTutorialMarkerId { get; [Obsolete("Yuzu Only")] set; } = "Hard";

			[YuzuMember, TangerineStaticProperty]
			public string SoftTutorialMarkerId { get; [Obsolete("Yuzu Only")] set; } = "Soft";
			
			[YuzuMember, TangerineStaticProperty]
			public string InactiveTutorialMarkerId { get; [Obsolete("Yuzu Only")] set; } = "Inactive";

			[YuzuMember, TangerineStaticProperty]
			public string ClicksBlockerFrame { get; [Obsolete("Yuzu Only")] set; } = "ClicksBlockerFrame";

			private StateHelper<State, TriggerFlag> stateHelper;
			private List<Widget> clickAcceptors;
			private List<Widget> finishButtons;
			private Widget restrictedWidget;
			/// <summary>
			/// Set when Hidden selects a tutorial and reset on entering Hidden or Detached, or when
			/// the delay is abandoned.
			/// </summary>
			private SignedTutorial activeTutorial;
			/// <summary>
			/// Frame at which a wait state began; the wait ends once FrameIndex exceeds it.
			/// </summary>
			private int previousFrameIndex;
			/// <summary>
			/// These two carry the reason for hiding from Shown into WaitsForFrameHiding, because
			/// the flags are consumed in Shown.
			/// </summary>
			private bool wasTriggerFlagFinishEnabled;
			private bool wasTriggerFlagSkipEnabled;
			private DateTimeOffset delayTimeEnd;
			private ISubscription indexationSubscription;
			private Dictionary<TutorialType, SignedTutorial> signedTutorials;
			private OverrideableHitTestFrame overrideableHitTestFrame;
			private LockHelper.ILock backButtonLock;

			public TutorialWidget()
			{
				HitTestTarget = true;
				CtorPartial();
			}

			private void CtorPartial()
			{
				Components.Add(new TutorialRewardsConsumptionComponent());
				clickAcceptors = new List<Widget>();
				finishButtons = new List<Widget>();
				signedTutorials = new Dictionary<TutorialType, SignedTutorial>();
				stateHelper = new StateHelper<State, TriggerFlag>(
					State.Detached,
					onProcessState: ProcessStateInner,
					onStateChanged: OnStateChangedInner
				);
			}
			/// <summary>
			/// Entering or leaving the game is what moves the machine between Detached and Hidden.
			/// </summary>
			protected override void OnInGameChanged()
			{
				base.OnInGameChanged();
				stateHelper.ProcessState();
			}

			/// <summary>
			/// Any mouse release while a tutorial is active raises Skip; Shown consumes it only for
			/// skippable tutorials.
			/// </summary>
			protected override void OnUpdated(float delta)
			{
				base.OnUpdated(delta);
				if (activeTutorial != null && Game.Input.DirectInput.WasMouseReleased()) {
					stateHelper.RiseFlag(TriggerFlag.Skip);
				}
			}

			/// <summary>
			/// Runs exit actions keyed on the old state first, then entry actions keyed on the new
			/// state.
			/// </summary>
			private void OnStateChangedInner(State newState, State oldState)
			{
				switch (oldState) {
					// Leaving Detached registers every marker whose id the manager knows and
					// subscribes to that tutorial's conditions with ProcessState as the callback.
					// Unknown or duplicate ids are logged and skipped.
					case State.Detached: {
							var animation = Animations.Find(TutorialAnimationId);
							if (animation == null) {
								Log.Instance.Write(Log.Level.Error, $"Can't find animation named {TutorialAnimationId}");
							} else {
								foreach (var marker in Animations.Find(TutorialAnimationId).Markers) {
									var item = TutorialsManager.Instance.GetItem(marker.Id);
									if (item == null) {
										Log.Instance.Write(Log.Level.Error, $"Tutorial with Id: {marker} does not exist in Tutorial Manager");
										continue;
									} else if (signedTutorials.ContainsKey(item.Type)) {
										Log.Instance.Write(Log.Level.Error, $"Tutorial with Id: {marker} is already registered");
										continue;
									}
									var signedTutorial = new SignedTutorial(item.Type);
									signedTutorials[item.Type] = signedTutorial;
									item.Type.CompletionConditions?.Subscribe(out signedTutorial.CompletionConditionsSubscription, stateHelper.ProcessState, new DefaultNodesContextSeeker(this));
									item.Type.AppearanceConditions?.Subscribe(out signedTutorial.AppearanceConditionsSubscription, stateHelper.ProcessState, new DefaultNodesContextSeeker(this));
								}
								// Subscribing also processes state once right away.
								TutorialsManager.Instance.Subscribe(stateHelper.ProcessState);
								// The optional blocker frame asks this widget which widgets stay
								// clickable, and its own clicks count as Skip.
								overrideableHitTestFrame = TryFind<OverrideableHitTestFrame>(ClicksBlockerFrame);
								if (overrideableHitTestFrame != null) {
									overrideableHitTestFrame.SetProvider(this);
									overrideableHitTestFrame.Clicked += OnHitTestFrameClicked;
								}
							}
							break;
						}
					// When leaving Hidden with a hard tutorial selected, the back button of the
					// enclosing fragment is locked.
					case State.Hidden:
						if (activeTutorial?.TutorialType.IsHard ?? false) {
							Fragment.FindClosestFragmentFor(this)?.BackButtonSuppressLock.Lock(ref backButtonLock);
						}
						break;
				}

				switch (newState) {
					// The task re-runs ProcessState once the frame counter advances.
					case State.WaitsForFrameShowing:
						Game.Root.Tasks.Add(WaitForNextFrameTask);
						break;
					case State.WaitsForDelay:
						Game.Root.Tasks.Add(WaitForDelayTask(delayTimeEnd));
						break;
					// Marks the tutorial ready so a later Pass can record it. When the show
					// animation stops, ProcessState runs again and moves on to Shown.
					case State.Showing:
						TutorialsManager.Instance.GetItem(activeTutorial.TutorialType.Id).ReadyToPass();
						if (TryRunAnimation(ModeShowMarkerId, ModeAnimationId)) {
							Animations.Find(ModeAnimationId).ScheduleAssuredStopped(stateHelper.ProcessState);
						}
						TryRunAnimation(activeTutorial.TutorialType.Id, TutorialAnimationId);
						TryRunAnimation(activeTutorial.TutorialType.IsHard ? HardTutorialMarkerId : SoftTutorialMarkerId, TutorialHardnessAnimationId);
						// Node indexation is watched so that widgets appearing after the tutorial
						// opens can update the click acceptors and finish buttons.
						NodeIndexationRegistry.Changed.Subscribe(ref indexationSubscription, null, OnNodeIndexationStoreComponentChanged);
						break;
					case State.Shown:
						ClearInteractionParts();
						FillInteractionParts();
						break;
					case State.WaitsForFrameHiding:
						Game.Root.Tasks.Add(WaitForNextFrameTask);
						break;

					// Entering Hidden or Detached tears down all setup for the active tutorial. It
					// is passed unless it is flagged IsAppereanceFailDeclinesPassing and its
					// appearance conditions now fail. Pass still needs ReadyToPass, so a tutorial
					// detached in WaitsForFrameShowing is released but not recorded.
					case State.Detached:
					case State.Hidden:
						backButtonLock?.Free();
						backButtonLock = null;
						indexationSubscription?.Unsubscribe();
						ClearInteractionParts();
						TryRunAnimation(InactiveTutorialMarkerId, TutorialHardnessAnimationId);
						if (activeTutorial != null) {
							if (!activeTutorial.TutorialType.IsAppereanceFailDeclinesPassing || activeTutorial.IsAllowed()) {
								TutorialsManager.Instance.GetItem(activeTutorial.TutorialType.Id)?.Pass();
							}
							TutorialsManager.Instance.ClearActiveTutorial(activeTutorial.TutorialType);
							activeTutorial = null;
						}
						// Only full detachment drops the condition and manager subscriptions, so a
						// Hidden widget keeps reacting to changes.
						if (newState == State.Detached) {
							TutorialsManager.Instance.Unsubscribe(stateHelper.ProcessState);
							if (overrideableHitTestFrame != null) {
								overrideableHitTestFrame.Clicked -= OnHitTestFrameClicked;
							}
							foreach (var signedTutorial in signedTutorials.Values) {
								signedTutorial.CompletionConditionsSubscription?.Unsubscribe();
								signedTutorial.AppearanceConditionsSubscription?.Unsubscribe();
							}
							signedTutorials.Clear();
						}
						break;
				}
			}

			/// <summary>
			/// Called back from conditions, the manager, animations and tasks. Each case checks the
			/// current state and sets at most one new state before returning.
			/// </summary>
			private void ProcessStateInner()
			{
				bool isInGame = this.IsInGame();
				// Detached is left only once in game, and every other state drops to Detached when
				// the widget leaves the game.
				if (stateHelper.Value == State.Detached) {
					if (isInGame) {
						stateHelper.Value = State.Hidden;
					}
					return;
				}
				if (!isInGame) {
					stateHelper.Value = State.Detached;
					return;
				}

				switch (stateHelper.Value) {
					// Scans signedTutorials in enumeration order and picks the first one whose
					// appearance conditions hold but whose completion conditions do not. Tutorials
					// already complete are skipped, and those flagged
					// IsImmediateCompletingAcceptsPassing are readied and passed on the spot. For
					// example, with A complete and immediate-passing and B allowed but incomplete,
					// A is passed and B is suggested.
					case State.Hidden:
						SignedTutorial suggestedTutorial = null;
						foreach (var tutorial in signedTutorials.Values) {
							if (!tutorial.IsAllowed()) {
								continue;
							}
							if (tutorial.IsAllowedToComplete()) {
								if (tutorial.TutorialType.IsImmediateCompletingAcceptsPassing) {
									var item = TutorialsManager.Instance.GetItem(tutorial.TutorialType.Id);
									item.ReadyToPass();
									item.Pass();
								}
								continue;
							}
							suggestedTutorial = tutorial;
							break;
						}
						// If the manager refuses, the widget stays Hidden and re-evaluates on the
						// next notification.
						if (suggestedTutorial != null && TutorialsManager.Instance.SetActiveTutorial(suggestedTutorial.TutorialType)) {
							activeTutorial = suggestedTutorial;
							previousFrameIndex = Game.Instance.FrameIndex;
							stateHelper.Value = State.WaitsForFrameShowing;
							return;
						}
						break;
					// Waits at least one frame before showing, and a non-positive
					// AppearanceDelaySeconds skips the delay. With 1.5, delayTimeEnd is the
					// current time plus 1.5 s.
					case State.WaitsForFrameShowing:
						if (Game.Instance.FrameIndex > previousFrameIndex) {
							if (activeTutorial.TutorialType.AppearanceDelaySeconds <= 0f) {
								stateHelper.Value = State.Showing;
								return;
							}
							delayTimeEnd = TimeManager.Instance.Now.AddSeconds(activeTutorial.TutorialType.AppearanceDelaySeconds);
							stateHelper.Value = State.WaitsForDelay;
							return;
						}
						break;
					// Appearance is rechecked during the delay; if it fails, the tutorial is
					// released without being shown.
					case State.WaitsForDelay:
						if (!activeTutorial.IsAllowed()) {
							TutorialsManager.Instance.ClearActiveTutorial(activeTutorial.TutorialType);
							activeTutorial = null;
							stateHelper.Value = State.Hidden;
							return;
						}
						if (TimeManager.Instance.Now >= delayTimeEnd) {
							stateHelper.Value = State.Showing;
							return;
						}
						break;
					// Showing ends when the mode animation is missing or has stopped.
					case State.Showing:
						if (!Animations.TryFind(ModeAnimationId, out Animation animation) || !animation.IsRunning) {
							stateHelper.Value = State.Shown;
							return;
						}
						break;
					// Hide causes are a Finish flag, failed appearance conditions or met
					// completion conditions. Skip is consumed and honoured only for skippable
					// tutorials.
					case State.Shown:
						if (stateHelper.ConsumeFlag(TriggerFlag.InteractionPartsChanged)) {
							ClearInteractionParts();
							FillInteractionParts();
						}
						wasTriggerFlagFinishEnabled = stateHelper.ConsumeFlag(TriggerFlag.Finish);
						wasTriggerFlagSkipEnabled = false;
						if (wasTriggerFlagFinishEnabled || !activeTutorial.IsAllowed() || activeTutorial.IsAllowedToComplete()) {
							previousFrameIndex = Game.Instance.FrameIndex;
							stateHelper.Value = State.WaitsForFrameHiding;
							return;
						}
						if (activeTutorial.TutorialType.IsSkippable) {
							wasTriggerFlagSkipEnabled = stateHelper.ConsumeFlag(TriggerFlag.Skip);
							if (wasTriggerFlagSkipEnabled) {
								previousFrameIndex = Game.Instance.FrameIndex;
								stateHelper.Value = State.WaitsForFrameHiding;
								return;
							}
						}
						break;
					// After one frame, the recorded reasons and the live conditions are checked
					// again; if none holds, the widget returns to Shown without hiding. A skip
					// also readies and passes every id in TutorialsToSkip.
					case State.WaitsForFrameHiding:
						if (Game.Instance.FrameIndex > previousFrameIndex) {
							if (wasTriggerFlagFinishEnabled || !activeTutorial.IsAllowed() || activeTutorial.IsAllowedToComplete() || wasTriggerFlagSkipEnabled) {
								if (TryRunAnimation(ModeHideMarkerId, ModeAnimationId)) {
									Animations.Find(ModeAnimationId).ScheduleAssuredStopped(stateHelper.ProcessState);
								}
								if (wasTriggerFlagSkipEnabled && activeTutorial.TutorialType.TutorialsToSkip != null) {
									foreach (var skippablTutorial in activeTutorial.TutorialType.TutorialsToSkip) {
										var item = TutorialsManager.Instance.GetItem(skippablTutorial);
										item.ReadyToPass();
										item.Pass();
									}
								}
								wasTriggerFlagFinishEnabled = false;
								wasTriggerFlagSkipEnabled = false;
								stateHelper.Value = State.Hiding;
								return;
							}
							stateHelper.Value = State.Shown;
							return;
						}
						break;
					// Hiding ends when the mode animation stops; entering Hidden then passes and
					// releases the tutorial.
					case State.Hiding:
						if (!Animations.TryFind(ModeAnimationId, out animation) || !animation.IsRunning) {
							backButtonLock?.Free();
							stateHelper.Value = State.Hidden;
						}
						break;
				}
			}

			/// <summary>
			/// Undoes FillInteractionParts: removes the finish handlers, lifts the input scope
			/// restriction and empties both lists. With nothing bound, it has no effect.
			/// </summary>
			private void ClearInteractionParts()
			{
				foreach (var button in finishButtons) {
					if (button != null) {
						button.Clicked -= FinishActiveTutorial;
					}
				}
				restrictedWidget?.Input.DerestrictScope();
				restrictedWidget = null;
				clickAcceptors.Clear();
				finishButtons.Clear();
			}

			/// <summary>
			/// Looks widgets up by id. Click acceptors become the blocker frame's partial hit-test
			/// targets, finish buttons raise Finish when clicked, and the first widget found for
			/// RestrictScopeWidget restricts input scope.
			/// </summary>
			private void FillInteractionParts()
			{
				foreach (var id in activeTutorial.TutorialType.AvailableForClickWidgetIds) {
					var widgets = NodeIndexationRegistry.GetNodesById<Widget>(id);
					if (widgets != null) {
						foreach (var widget in widgets) {
							clickAcceptors.Add(widget);
						}
					}
				}
				foreach (var id in activeTutorial.TutorialType.FinishTutorialButtonIds) {
					var widgets = NodeIndexationRegistry.GetNodesById<Widget>(id);
					if (widgets != null) {
						foreach (var widget in widgets) {
							widget.Clicked += FinishActiveTutorial;
							finishButtons.Add(widget);
						}
					}
				}
				string widgetId = activeTutorial.TutorialType.RestrictScopeWidget;
				if (!string.IsNullOrEmpty(widgetId)) {
					restrictedWidget = NodeIndexationRegistry.GetNodesById<Widget>(widgetId).FirstOrDefault();
					restrictedWidget?.Input.RestrictScope();
				}
			}

			private void FinishActiveTutorial()
			{
				stateHelper.RiseFlag(TriggerFlag.Finish);
			}

			private void OnHitTestFrameClicked()
			{
				stateHelper.RiseFlag(TriggerFlag.Skip);
			}

			/// <summary>
			/// A null id list, or no active tutorial, counts as a change to everything. Otherwise
			/// only ids used by the active tutorial's clickable or finish widgets raise
			/// InteractionPartsChanged.
			/// </summary>
			private void OnNodeIndexationStoreComponentChanged(IEnumerable<string> changedWidgetIds)
			{
				if (changedWidgetIds == null || activeTutorial == null || changedWidgetIds.Any(id => activeTutorial.TutorialType.AvailableForClickWidgetIds.Contains(id) || activeTutorial.TutorialType.FinishTutorialButtonIds.Contains(id))) {
					stateHelper.RiseFlag(TriggerFlag.InteractionPartsChanged);
				}
			}

			/// <summary>
			/// Yields once per frame until FrameIndex passes previousFrameIndex, then processes
			/// state.
			/// </summary>
			private IEnumerator<object> WaitForNextFrameTask()
			{
				while (Game.Instance.FrameIndex <= previousFrameIndex) {
					yield return null;
				}
				stateHelper.ProcessState();
			}

			/// <summary>
			/// Yields the seconds still remaining, for example 0.8 when 0.8 s are left, and
			/// processes state once the end time is reached.
			/// </summary>
			private IEnumerator<object> WaitForDelayTask(DateTimeOffset desiredTime)
			{
				double remainedTime;
				while ((remainedTime = (desiredTime - TimeManager.Instance.Now).TotalSeconds) > 0) {
					yield return remainedTime;
				}
				stateHelper.ProcessState();
			}
			
			/// <summary>
			/// Gives the blocker frame the current click acceptors.
			/// </summary>
			IEnumerable<Widget> OverrideableHitTestFrame.IProvider.EnumerateWidgetsForPartialHitTest() => clickAcceptors;

			/// <summary>
			/// Pairs a tutorial type with this widget's subscriptions to its conditions.
			/// </summary>
			private class SignedTutorial
			{
				public readonly TutorialType TutorialType;

				public IConditionsSubscription CompletionConditionsSubscription;
				public IConditionsSubscription AppearanceConditionsSubscription;

				public SignedTutorial(TutorialType tutorialType)
				{
					TutorialType = tutorialType;
				}

				/// <summary>
				/// Relies on the appearance subscription having been created at registration.
				/// </summary>
				public bool IsAllowed()
				{
					return AppearanceConditionsSubscription.Check();
				}

				/// <summary>
				/// With no completion subscription, completion counts as unmet.
				/// </summary>
				public bool IsAllowedToComplete()
				{
					return CompletionConditionsSubscription != null && CompletionConditionsSubscription.Check();
				}
			}
		}
	}
}
