/*
 * Runs the match-3 game screen as an activity. On start it captures the current level from
 * Match3Manager, builds the board, menu, prompter, world-menu, background and optional context
 * fragments, and locks the in-game and shop purchase reward consumers. It also starts a helper
 * whose fill callback hands the board's external state to Match3Manager, and forces that helper on
 * each Updating and Updated tick of Game.Root. Manager state changes then drive the flow: they
 * drop the out-of-moves dialog, stop syncing, switch to exiting or loading activities, or add
 * start, out-of-moves and win fragments. The activity is also the environment for these fragments
 * and passes exit requests, fail confirmation and final-blast permission back to the board.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.Assets;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using static Cyvinix.Core1.Common.Utils.LockHelper;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.Extensions;
using Cyvinix.Core2.Common.Fragments;
using Cyvinix.Core2.Common.GameSystem;
using Cyvinix.Core2.Common.RewardSystem;
using CyvaNex.Common.InGamePurchaseSystem;
using CyvaNex.Common.SafeEventSystem;
using CyvaNex.Common.ShopSystem;
using Lime;
using Match3.Game;
using Match3.Meta;
using Robot.Layer3.Common.Fragments.Match3;
using Robot.Layer3.Common.Match3Game;
using Robot.Layer3.Common.Match3Meta;
using Robot.Layer3.Common.Player;
using Robot.Layer3.Common.Purchase;

namespace Robot.Layer3.Common.Activities
{
	/// <summary>
	/// Each fragment environment is implemented explicitly, so a fragment reaches only the members
	/// of its own interface.
	/// </summary>
	public class ActivityMatch3 : Activity, FragmentMatch3Board.IEnvironment, FragmentMatch3OutOfMoves.IEnvironment, FragmentMatch3Win.IEnvironment, FragmentMatch3Exit.IEnvironment, 
		FragmentMatch3Menu.IEnvironment, FragmentMatch3Prompter.IEnvironment, IContextSeeker
	{
		/// <summary>
		/// Fallback path, used when the level's Match3CustomMeta is absent or gives no win-rewards
		/// path.
		/// </summary>
		private const string FragmentMatch3WinRewards = "Group_Match3/Assets_Fragments/Scenes/FragmentMatch3WinRewards";
		private const string PreloadFramePath = "Group_Match3/Master/PreloadMatch3Frame";
		private const string FragmentGreetingsPath = "Group_Match3/Assets_Fragments/Scenes/FragmentMatch3Greetings";
		/// <summary>
		/// Loaded with LoadOrDefault, so a missing asset just means no context fragment is added.
		/// </summary>
		private const string FragmentContextPath = "Group_Match3/Assets_Fragments/Scenes/FragmentMatch3Context";
		
		private Fragment fragmentMatch3Context;
		private FragmentMatch3Background fragmentMatch3Background;
		private FragmentMatch3Board fragmentMatch3Board;
		private FragmentMatch3Menu fragmentMatch3Menu;
		private FragmentMatch3Prompter fragmentMatch3Prompter;
		private Fragments.FragmentWorldMenu fragmentWorldMenu;
		private FragmentMatch3OutOfMoves fragmentMatch3OutOfMoves;
		private FragmentMatch3Win fragmentMatch3WinRewards;
		private Fragment fragmentMatch3Greetings;
		
		/// <summary>
		/// Created once here, started in OnStarted, and stopped in OnStopping or as soon as the
		/// manager state falls to Ready or below.
		/// </summary>
		private readonly FillStateHelper boardSynchronizationHelper;
		/// <summary>
		/// Latched flags: they are only ever set to true, and the board reads them through its
		/// environment after BoardEnvironmentChanged fires.
		/// </summary>
		private bool isFinalBlastAllowed;
		private bool isFailConfirmed;
		/// <summary>
		/// Filled by ConsumersRegistry.Lock in OnStarted and freed in OnStop; the null-conditional
		/// Free covers a stop that happens before they were taken.
		/// </summary>
		private ILock inGamePurchaseConsumerLock;
		private ILock shopPurchaseConsumerLock;

		/// <summary>
		/// Private event that the board joins through IEnvironment.Subscribe; raised whenever
		/// either latched flag is set.
		/// </summary>
		private event Action BoardEnvironmentChanged;

		/// <summary>
		/// Stays unset when OnPreStarting redirects to the exiting activity.
		/// </summary>
		public Match3GameProvider StartedForGameProvider { get; private set; }
		Match3GameProvider FragmentMatch3Win.IEnvironment.Match3GameProvider => StartedForGameProvider;
		SubscriptionHelper FragmentMatch3Win.IEnvironment.RewardValuesChanged => StartedForGameProvider.RewardValuesChanged;

		public ActivityMatch3()
		{
			boardSynchronizationHelper = new FillStateHelper(false, true, false, FillStateInner);
		}
		
		protected override void OnPreStarting(Activity previousActivity)
		{
			// At Preview or any state ordered before it, the activity redirects to
			// ActivityMatch3Exiting instead of capturing the level.
			if (Match3Manager.Instance.CurrentState <= Match3Manager.State.Preview)
			{
				ActivityManager.Instance.ShowActivity<ActivityMatch3Exiting>();
				return;
			}
			
			StartedForGameProvider = Match3Manager.Instance.CurrentLevel;
		}

		protected override void OnStarted(Activity previousActivity)
		{
			var meta = StartedForGameProvider.MetadataProvider.FindMetaOrDefault<Match3CustomMeta>();
			fragmentMatch3Board = new FragmentMatch3Board(
				this, 
				StartedForGameProvider, 
				new FragmentMatch3Board.Parameters(Match3Manager.Instance.CurrentStartParameters), 
				20
				);
			fragmentMatch3Menu = FragmentMatch3Menu.Create(this, meta?.FragmentMatch3MenuPath);
			fragmentMatch3Prompter = FragmentMatch3Prompter.Create(this);
			fragmentWorldMenu = Robot.Layer3.Common.Fragments.FragmentWorldMenu.Create();
			fragmentMatch3Background = FragmentMatch3Background.Create();
			// The context fragment is added as a Tool, and IsFrontFragment skips Tool fragments,
			// so it never counts as covering the board.
			fragmentMatch3Context = FragmentContextPath.LoadOrDefault<Fragment>(null);
			if (fragmentMatch3Context != null)
			{
				AddFragment(fragmentMatch3Context, AddMode.Normal, Fragment.BehaviourType.Tool);
			}
			AddFragment(fragmentMatch3Background, AddMode.Normal, Fragment.BehaviourType.Dependent);
			AddFragment(fragmentMatch3Board, AddMode.Normal, Fragment.BehaviourType.Dependent);
			AddFragment(fragmentMatch3Menu, AddMode.Normal, Fragment.BehaviourType.Dependent);
			AddFragment(fragmentWorldMenu, AddMode.Normal, Fragment.BehaviourType.Dependent);
			AddFragment(fragmentMatch3Prompter, AddMode.Normal, Fragment.BehaviourType.Dependent);

			// Passing the field by ref lets the registry store the lock it creates there.
			RewardsManager.Instance.ConsumersRegistry.Lock(
				new BasicRewardConsumer(new InGamePurchaseManager.InGamePurchaseConsumerId(), null), 
				ref inGamePurchaseConsumerLock
				);
			RewardsManager.Instance.ConsumersRegistry.Lock(
				new BasicRewardConsumer(new ShopManager.ShopPurchaseConsumerId(), null), 
				ref shopPurchaseConsumerLock
				);
			
			// Started only after the board exists, because FillStateInner reads
			// fragmentMatch3Board.ExternalState.
			boardSynchronizationHelper.Start();
			
			Match3Manager.Instance.Subscribe(OnMatch3ManagerStateChanged);
			Game.Root.Updating += Updating;
			Game.Root.Updated += Updated;

			SafeEventManager.Instance.ConsumeHandledEarnScores();
		}

		protected override IEnumerator<object> OnWillBecomeStopped(Activity nextActivity)
		{
			((Fragment)fragmentMatch3WinRewards)?.SetDefaultLayer(71);
			yield return base.OnWillBecomeStopped(nextActivity);
		}

		protected override void OnStop(Activity nextActivity)
		{
			fragmentMatch3Background?.SetDefaultLayer(69);
			inGamePurchaseConsumerLock?.Free();
			shopPurchaseConsumerLock?.Free();
			Match3Manager.Instance.Unsubscribe(OnMatch3ManagerStateChanged);
			Game.Root.Updating -= Updating;
			Game.Root.Updated -= Updated;
		}
		
		protected override void OnStopping(Activity nextActivity)
		{
			base.OnStopping(nextActivity);
			boardSynchronizationHelper.Stop();
			
			// The background and win fragments are handed to ActivityManager for the transition to
			// the next activity.
			if (fragmentMatch3Background != null)
			{
				ActivityManager.Instance.StoreFragmentForTransition(fragmentMatch3Background);
			}

			if (fragmentMatch3WinRewards != null)
			{
				ActivityManager.Instance.StoreFragmentForTransition(fragmentMatch3WinRewards);
			}
		}

		protected override Frame GetPreloadFrame()
		{
			return AssetsManager.Instance.GetSimpleSync<Frame>(PreloadFramePath).Value;
		}
		
		private void Updating(float deltaTime)
		{
			// Forced both before and after the root update, so the manager sees board changes made
			// in either half of the frame.
			boardSynchronizationHelper.ForceModelChanges();
		}
		
		private void Updated(float deltaTime)
		{
			boardSynchronizationHelper.ForceModelChanges();
		}
		
		private void FillStateInner(bool animated)
		{
			Match3Manager.Instance.ProvideBoardState(fragmentMatch3Board.ExternalState);
		}
		
		private void OnMatch3ManagerStateChanged()
		{
			// Any state other than NoMoves removes a leftover out-of-moves dialog, for example
			// after moves were added.
			if (Match3Manager.Instance.CurrentState != Match3Manager.State.NoMoves)
			{
				fragmentMatch3OutOfMoves?.RemoveFromActivity();
				fragmentMatch3OutOfMoves = null;
			}
			
			// Syncing stops before the switch below redirects, so the board state is no longer
			// pushed once the level falls back to Ready or below.
			if (Match3Manager.Instance.CurrentState <= Match3Manager.State.Ready)
			{
				boardSynchronizationHelper.Stop();
			}
			
			switch (Match3Manager.Instance.CurrentState)
			{
				case Match3Manager.State.None:
					ActivityManager.Instance.ShowActivity<ActivityMatch3Exiting>();
					break;
				case Match3Manager.State.Preview:
					// Preview with no win fragment shows the start dialog for the peeked level;
					// once a win was shown, Preview means leaving instead.
					if (fragmentMatch3WinRewards == null)
					{
						AddFragment(
							FragmentMatch3Start.Create(Match3Manager.Instance.PeekLevel(), true),
							AddMode.Normal,
							Fragment.BehaviourType.Independent
						);
					}
					else
					{
						ActivityManager.Instance.ShowActivity<ActivityMatch3Exiting>();
					}
					break;
				case Match3Manager.State.Ready:
					ActivityManager.Instance.ShowActivity<ActivityMatch3Loading>();
					break;
				case Match3Manager.State.NoMoves:
					fragmentMatch3OutOfMoves = FragmentMatch3OutOfMoves.Create(this);
					AddFragment(fragmentMatch3OutOfMoves, AddMode.Normal, Fragment.BehaviourType.Independent);
					break;
				case Match3Manager.State.Win:
					// This reads CurrentLevel, not StartedForGameProvider, so the win screen
					// follows whatever level the manager holds now.
					var meta = Match3Manager.Instance.CurrentLevel.MetadataProvider.FindMetaOrDefault<Match3CustomMeta>();
					(meta?.FragmentMatch3WinRewardsPath ?? FragmentMatch3WinRewards).LoadInGameAssetAsync<FragmentMatch3Win>(resultFragment => 
					{
						// Assigned only when the async load completes; until then the field is
						// null and a Preview state would still take the start-dialog branch.
						fragmentMatch3WinRewards = resultFragment;
						AddFragment(fragmentMatch3WinRewards, AddMode.Normal, Fragment.BehaviourType.Dependent);
					}, true, false, null, 0.8);
					break;
			}
		}
		
		private void PerformSafeExit()
		{
			// A missing level counts as forbidden through the ?? true fallback.
			if (Match3Manager.Instance.CurrentLevel?.IsExitForbidden ?? true)
			{
				return;
			}
			
			switch (Match3Manager.Instance.CurrentState)
			{
				// In PrePlay the board is flagged to exit at once; in Play a confirmation dialog
				// comes first, and its OnExitPerformed flags the board. In any other state nothing
				// happens.
				case Match3Manager.State.PrePlay:
					fragmentMatch3Board.SetExitRequired();
					break;
				case Match3Manager.State.Play:
					AddFragment(FragmentMatch3Exit.Create(this), AddMode.Normal, Fragment.BehaviourType.Independent);
					break;
			}
		}
		
		void FragmentMatch3Menu.IEnvironment.OnExitPerformed()
		{
			PerformSafeExit();
		}

		bool FragmentMatch3Menu.IEnvironment.IsMenuAllowed()
		{
			return Match3Manager.Instance.CurrentState == Match3Manager.State.Play || Match3Manager.Instance.CurrentState == Match3Manager.State.PrePlay;
		}

		Match3GoalItemProgressCollection FragmentMatch3Exit.IEnvironment.GetGoalsProgress()
		{
			return fragmentMatch3Board.GetGoalsProgress();
		}

		Match3GoalItemProgressCollection FragmentMatch3OutOfMoves.IEnvironment.GetGoalsProgress()
		{
			return fragmentMatch3Board.GetGoalsProgress();
		}

		/// <summary>
		/// Forwards subscription straight to the manager's MovesIncreased, so the board's handler
		/// is attached to the manager, not to this activity.
		/// </summary>
		event Action<int> FragmentMatch3Board.IEnvironment.MovesAdded
		{
			add => Match3Manager.Instance.MovesIncreased += value;
			remove => Match3Manager.Instance.MovesIncreased -= value;
		}
		
		void FragmentMatch3OutOfMoves.IEnvironment.OnClosePerformed()
		{
			fragmentMatch3Board.SetExitRequired();
			// The flag is set before the event fires, so subscribers reading IsFailConfirmed in
			// their handler already see true.
			isFailConfirmed = true;
			BoardEnvironmentChanged?.Invoke();
		}

		void FragmentMatch3Win.IEnvironment.OnFinalBlastAllowed()
		{
			isFinalBlastAllowed = true;
			BoardEnvironmentChanged?.Invoke();
		}

		void FragmentMatch3Win.IEnvironment.OnFirstDone()
		{
			fragmentMatch3Board.SetExitRequired();
		}

		RewardType FragmentMatch3Win.IEnvironment.GetRewardType(Match3GameProvider.RewardSelectType selectType)
		{
			return Match3Manager.Instance.CurrentLevel?.GetRewardType(selectType);
		}
		
		void FragmentMatch3Exit.IEnvironment.OnExitPerformed()
		{
			fragmentMatch3Board.SetExitRequired();
		}
		
		bool FragmentMatch3Board.IEnvironment.IsFailConfirmed => isFailConfirmed;
		bool FragmentMatch3Board.IEnvironment.IsFinalBlastAllowed => isFinalBlastAllowed;
		bool FragmentMatch3Board.IEnvironment.IsPauseRequired => fragmentMatch3Menu.IsSettingsShown();
				
		void FragmentMatch3Board.IEnvironment.Subscribe(Action onChanged)
		{
			BoardEnvironmentChanged += onChanged;
			// Calls the handler once at once, so a new subscriber starts from the current flag
			// values.
			onChanged();
		}

		void FragmentMatch3Board.IEnvironment.Unsubscribe(Action onChanged)
		{
			BoardEnvironmentChanged -= onChanged;
		}
		
		void FragmentMatch3Board.IEnvironment.OnExitPerformed()
		{
			PerformSafeExit();
		}

		DateTime FragmentMatch3Board.IEnvironment.GetStableTime()
		{
			return Match3Manager.Instance.GetStableTime().UtcDateTime;
		}
		
		bool FragmentMatch3Board.IEnvironment.IsFrontFragment()
		{
			// The board is front only when the topmost fragment, ignoring the menus, prompter, win
			// fragment, legacy tutorial and Tool fragments, is the board itself; a purchase, exit
			// or out-of-moves dialog makes this false.
			return GetFrontFragment(fragment => fragment != fragmentMatch3Prompter && fragment != fragmentMatch3Menu && fragment != fragmentWorldMenu
				&& fragment != fragmentMatch3WinRewards && !(fragment is FragmentMatch3TutorialLegacy) && !fragment.IsBehaviour(Fragment.BehaviourType.Tool)) == fragmentMatch3Board;
		}
		
		void FragmentMatch3Board.IEnvironment.OnPowerUpShowPurchaseDialog(PowerUpType powerUpType, Action onSuccess)
		{
			var match3PowerUpType = Match3PowerUpTypesManager.Instance.GetPowerUpTypeByLegacy(powerUpType);
			// Snapshot of the item taken before the dialog opens, to compare with afterwards.
			var savedPowerUpItem = PlayerInventory.Instance.GetPowerUpItem(match3PowerUpType);
			var purchaseFragment = FragmentUniversalPurchase.Create(savedPowerUpItem.Type);
			
			AddFragment(purchaseFragment, AddMode.Normal, Fragment.BehaviourType.Independent, powerUpType);
			
			Game.Root.Tasks.Add(WaitForViewClose);

			// Polls once per frame until the dialog detaches, then calls onSuccess only if the
			// count grew: a count of 2 before and 3 after invokes it, while 2 and 2 does not.
			IEnumerator<object> WaitForViewClose()
			{
				while (purchaseFragment.IsAttached)
				{
					yield return null;
				}

				var currentPowerUpItem = PlayerInventory.Instance.GetPowerUpItem(match3PowerUpType);
				
				if (currentPowerUpItem.Count > savedPowerUpItem.Count)
				{
					onSuccess?.Invoke();
				}
			}
		}
		
		IEnumerator<object> FragmentMatch3Board.IEnvironment.ShowGreetingsFragment()
		{
			// LoadOrDefault may yield null; the loop guard then ends the coroutine at once instead
			// of waiting.
			var meta = Match3Manager.Instance.CurrentLevel.MetadataProvider.FindMetaOrDefault<Match3CustomMeta>();
			// The greetings play their phases and leave by themselves, as a phased fragment does.
			fragmentMatch3Greetings = (meta?.FragmentMatch3GreetingsPath ?? FragmentGreetingsPath).LoadOrDefault<InteractivePhasedFragment>(null);
			AddFragment(fragmentMatch3Greetings, AddMode.Normal, Fragment.BehaviourType.Dependent);
			while (fragmentMatch3Greetings != null && fragmentMatch3Greetings.IsAttached)
			{
				yield return null;
			}
		}
		
		/// <summary>
		/// Yields null when the manager has no current level.
		/// </summary>
		bool? FragmentMatch3Prompter.IEnvironment.IsSpendsAcquired() => Match3Manager.Instance.CurrentLevel?.IsSpendsAcquired();
		
		C IContextSeeker.FindContext<C>(Func<C, bool> predicate, HashSet<object> analyzedObjects)
		{
			// Only the board is searched, so contexts held by other fragments are not found
			// through this activity.
			if (ContextSeeker.AnalyzeObject<C>(fragmentMatch3Board, predicate, analyzedObjects, out var result))
			{
				return result;
			}
			
			return default(C);
		}
	}
}
