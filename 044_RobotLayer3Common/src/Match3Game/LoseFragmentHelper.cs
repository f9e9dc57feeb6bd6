/*
 * Shows the match-3 goal widgets on a lose screen and runs a guarded exit sequence for a host
 * fragment. Init must be called first, because every other method uses the fragment and the exit
 * callback it stores. OnAppeared fills the goal and resource containers and picks a mode
 * animation, and OnDisappeared empties those containers again. PerformCommonExit starts a
 * coroutine on the fragment that walks the confirmation conditions and then calls the exit
 * callback. A second call while that coroutine runs acknowledges the current confirmation, and
 * OnWillDisappear cancels the whole sequence.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core2.Common.Extensions;
using Lime;
using Yuzu;

namespace Robot.Layer3.Common.Match3Game
{
	public class LoseFragmentHelper
	{
		/// <summary>
		/// Bit flags collected while goal items are placed; GoalsResources equals Goals |
		/// Resources, so a level with both kinds ends up there.
		/// </summary>
		[Flags]
		private enum Mode
		{
			None = 0,
			Goals = 1,
			Resources = 2,
			GoalsResources = 3
		}

		/// <summary>
		/// One step of the exit sequence. When its availability conditions pass, the exit first
		/// waits for the confirmation fragment to close and then for the confirmation animation to
		/// be acknowledged, in that order if both are set.
		/// </summary>
		public class ConfirmationCondition
		{
			[YuzuMember]
			[TangerineStaticProperty]
			[TangerineTooltip("Если условие проходит, то для выход сразу не произойдет,\nа надо будет подтвердить повторным кликом, либо закрыв фрагмент\nподтверждения\nIf the condition passes, then the exit will not happen immediately,\nbut it will be necessary to confirm by clicking again,\nor by closing the confirmation fragment")]
			public Cyvinix.Core1.Common.Conditions.AvailabilityConditions AvailabilityConditions
			{
				get;
				[Obsolete("Yuzu Only")]
				set;
			}

			[YuzuMember]
			[TangerineStaticProperty]
			[TangerineTooltip("Если задано, то будет показан этот фрагмент для подтверждения выхода,\nудачным подтверждением считается его закрытие\nIf set, this fragment will be shown to confirm the exit,\nits closing is considered a successful confirmation.")]
			[TangerineFileProperty(new string[]
			{
				"tan",
				"scene"
			}, null, null)]
			public string ConfirmationFragmentPath
			{
				get;
				[Obsolete("Yuzu Only")]
				set;
			}

			[YuzuMember]
			[TangerineStaticProperty]
			[TangerineTooltip("Идентификатор анимации у рута, если она задана, то вместо фрагмента будет запущена анимация,\nкоторая должна отражать необходимость подтверждения выхода\nThe animation identifier for the root, if it is set, then instead of a fragment,\nan animation will be launched, which should reflect the need to confirm the exit")]
			public string ConfirmationAnimationId
			{
				get;
				[Obsolete("Yuzu Only")]
				set;
			}

			[YuzuMember]
			[TangerineStaticProperty]
			public string ConfirmationShowMarkerId
			{
				get;
				[Obsolete("Yuzu Only")]
				set;
			}

			/// <summary>
			/// Played on ConfirmationAnimationId to retract this condition's animation, but only
			/// once a later condition in the list passes.
			/// </summary>
			[YuzuMember]
			[TangerineStaticProperty]
			public string ConfirmationHideMarkerId
			{
				get;
				[Obsolete("Yuzu Only")]
				set;
			}
		}

		private readonly List<Lime.Node> goalContainers = new List<Lime.Node>();

		private readonly List<Lime.Node> resourceContainers = new List<Lime.Node>();

		[YuzuMember]
		public string GoalContainersId
		{
			get;
			[Obsolete("Yuzu Only")]
			set;
		} = "GoalContainers";

		[YuzuMember]
		public string ResourceContainersId
		{
			get;
			[Obsolete("Yuzu Only")]
			set;
		} = "ResourceContainers";

		[YuzuMember]
		public string ModeAnimationId
		{
			get;
			[Obsolete("Yuzu Only")]
			set;
		} = "Mode";

		[YuzuMember]
		public string ModeGoalsMarkerId
		{
			get;
			[Obsolete("Yuzu Only")]
			set;
		} = "Goals";

		[YuzuMember]
		public string ModeResourcesMarkerId
		{
			get;
			[Obsolete("Yuzu Only")]
			set;
		} = "Resources";

		[YuzuMember]
		public string ModeGoalsResourcesMarkerId
		{
			get;
			[Obsolete("Yuzu Only")]
			set;
		} = "GoalsResources";

		/// <summary>
		/// Checked in list order by the exit task; with an empty list the exit callback runs
		/// without any confirmation step.
		/// </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		public List<ConfirmationCondition> ConfirmationConditions
		{
			get;
			[Obsolete("Yuzu Only")]
			set;
		} = new List<ConfirmationCondition>();

		private Cyvinix.Core2.Common.ActivitiesSystem.Fragment fragment;

		private Action performExitAction;

		/// <summary>
		/// Non-null exactly while the exit coroutine runs; PerformCommonExit uses it to tell a
		/// first exit request from a confirming one.
		/// </summary>
		private Lime.Task activeCommonExitTask;

		private Cyvinix.Core2.Common.ActivitiesSystem.Fragment activeConfirmationFragment;

		/// <summary>
		/// True while the task waits on a confirmation animation; clearing it from
		/// PerformCommonExit or CleanConfirmation lets the task go on.
		/// </summary>
		private bool confirmationByAnimationPresent;

		public void Init(Cyvinix.Core2.Common.ActivitiesSystem.Fragment fragment, Action performExitAction)
		{
			this.fragment = fragment;
			this.performExitAction = performExitAction;
		}

		/// <summary>
		/// While the sequence runs, a call counts as confirmation: it ends the animation wait and
		/// removes any open confirmation fragment. Otherwise leftover state is cleared and a new
		/// exit task is added to the fragment's tasks.
		/// </summary>
		public void PerformCommonExit()
		{
			if (activeCommonExitTask != null)
			{
				confirmationByAnimationPresent = false;
				activeConfirmationFragment?.RemoveFromActivity();
			}
			else
			{
				CleanConfirmation();
				activeCommonExitTask = fragment.Tasks.Add(CommonExitTask);
			}
		}

		private IEnumerator<object> CommonExitTask()
		{
			ConfirmationCondition currentHiddenConfirmationCondition = null;
			foreach (ConfirmationCondition confirmationCondition in ConfirmationConditions)
			{
				// Conditions that fail at this moment are skipped and don't hold up the exit.
				if (!confirmationCondition.AvailabilityConditions.CheckImmediately(new Cyvinix.Core1.Common.Utils.DefaultNodesContextSeeker(fragment)))
				{
					continue;
				}
				// The previous animation-confirmed condition is hidden only when another condition
				// passes, and before the new confirmation starts.
				if (currentHiddenConfirmationCondition != null)
				{
					fragment.TryRunAnimation(currentHiddenConfirmationCondition.ConfirmationHideMarkerId, currentHiddenConfirmationCondition.ConfirmationAnimationId, Cyvinix.Core1.Common.Extensions.AnimationExtensions.StartMode.Always, 0f, Cyvinix.Core1.Common.Extensions.AnimationExtensions.TriggersInvocationMode.Ignore);
					currentHiddenConfirmationCondition = null;
				}
				if (!string.IsNullOrEmpty(confirmationCondition.ConfirmationFragmentPath))
				{
					bool loaded = false;
					Cyvinix.Core2.Common.ActivitiesSystem.Fragment confirmationFragment = null;
					fragment.LoadInGameAssetAsync(confirmationCondition.ConfirmationFragmentPath, delegate (Cyvinix.Core2.Common.ActivitiesSystem.Fragment resultFragment)
					{
						confirmationFragment = resultFragment;
						loaded = true;
					});
					// The asset load reports through a callback, so the coroutine polls the flag
					// each frame until the fragment has arrived.
					while (!loaded)
					{
						yield return null;
					}
					activeConfirmationFragment = confirmationFragment;
					Cyvinix.Core2.Common.ActivitiesSystem.ActivityManager.Instance.GetActivity().AddFragment(confirmationFragment, Cyvinix.Core2.Common.ActivitiesSystem.Activity.AddMode.Normal, Cyvinix.Core2.Common.ActivitiesSystem.Fragment.BehaviourType.Independent, fragment);
					// Waits until the confirmation fragment is no longer active, whether the
					// player closed it or a repeated PerformCommonExit removed it.
					while (confirmationFragment.IsActive)
					{
						yield return null;
					}
					activeConfirmationFragment = null;
				}
				if (!string.IsNullOrEmpty(confirmationCondition.ConfirmationAnimationId))
				{
					fragment.TryRunAnimation(confirmationCondition.ConfirmationShowMarkerId, confirmationCondition.ConfirmationAnimationId, Cyvinix.Core1.Common.Extensions.AnimationExtensions.StartMode.Always, 0f, Cyvinix.Core1.Common.Extensions.AnimationExtensions.TriggersInvocationMode.Ignore);
					confirmationByAnimationPresent = true;
					while (confirmationByAnimationPresent)
					{
						yield return null;
					}
					currentHiddenConfirmationCondition = confirmationCondition;
				}
			}
			// Cleared before the callback runs, so a PerformCommonExit made from inside the
			// callback starts a new sequence instead of counting as confirmation.
			activeCommonExitTask = null;
			Action action = performExitAction;
			if (action != null)
			{
				action();
			}
		}

		/// <summary>
		/// Example: one resource item and two goal items give Resources | Goals = GoalsResources,
		/// so that marker plays. With no items the mode stays None and falls back to the Goals
		/// marker.
		/// </summary>
		public void OnAppeared(ReadOnlyCollection<Robot.Layer3.Common.Match3Game.Match3GoalItemProgress> match3GoalItems, bool withNumbers)
		{
			Mode mode = Mode.None;
			ClearAllContainers();
			// Every descendant with the configured Id is appended, so several containers can show
			// the same goal set; a single widget per item is handed to each of them.
			goalContainers.AddRange(fragment.Descendants.Where((Lime.Node w) => w.Id == GoalContainersId));
			resourceContainers.AddRange(fragment.Descendants.Where((Lime.Node w) => w.Id == ResourceContainersId));
			foreach (Robot.Layer3.Common.Match3Game.Match3GoalItemProgress match3GoalItem in match3GoalItems)
			{
				Match3GoalItemWidget match3GoalItemWidget = Match3GoalItemWidget.Create();
				if (match3GoalItem.GoalItem.GoalType.IsResource)
				{
					mode |= Mode.Resources;
					foreach (Lime.Node resourceContainer in resourceContainers)
					{
						resourceContainer.AddNode(match3GoalItemWidget);
					}
				}
				else
				{
					mode |= Mode.Goals;
					foreach (Lime.Node goalContainer in goalContainers)
					{
						goalContainer.AddNode(match3GoalItemWidget);
					}
				}
				match3GoalItemWidget.SetGoalItemProgress(match3GoalItem, withNumbers);
			}
			switch (mode)
			{
			case Mode.Goals:
			case Mode.None:
				fragment.TryRunAnimation(ModeGoalsMarkerId, ModeAnimationId, Cyvinix.Core1.Common.Extensions.AnimationExtensions.StartMode.IgnoreSameMarker, 0f, Cyvinix.Core1.Common.Extensions.AnimationExtensions.TriggersInvocationMode.Ignore);
				break;
			case Mode.Resources:
				fragment.TryRunAnimation(ModeResourcesMarkerId, ModeAnimationId, Cyvinix.Core1.Common.Extensions.AnimationExtensions.StartMode.IgnoreSameMarker, 0f, Cyvinix.Core1.Common.Extensions.AnimationExtensions.TriggersInvocationMode.Ignore);
				break;
			case Mode.GoalsResources:
				fragment.TryRunAnimation(ModeGoalsResourcesMarkerId, ModeAnimationId, Cyvinix.Core1.Common.Extensions.AnimationExtensions.StartMode.IgnoreSameMarker, 0f, Cyvinix.Core1.Common.Extensions.AnimationExtensions.TriggersInvocationMode.Ignore);
				break;
			}
		}

		public void OnWillDisappear()
		{
			CleanConfirmation();
		}

		/// <summary>
		/// Stops the exit coroutine and removes its confirmation fragment without calling the exit
		/// callback.
		/// </summary>
		private void CleanConfirmation()
		{
			activeCommonExitTask?.Dispose();
			activeCommonExitTask = null;
			activeConfirmationFragment?.RemoveFromActivity();
			activeConfirmationFragment = null;
			confirmationByAnimationPresent = false;
		}

		public void OnDisappeared()
		{
			ClearAllContainers();
		}

		private void ClearAllContainers()
		{
			ClearContainers(goalContainers);
			ClearContainers(resourceContainers);
		}

		private static void ClearContainers(List<Lime.Node> containers)
		{
			foreach (Lime.Node container in containers)
			{
				// Removes every child of the container, not only the widgets OnAppeared added.
				container.Nodes.Clear();
			}
		}
	}
}
