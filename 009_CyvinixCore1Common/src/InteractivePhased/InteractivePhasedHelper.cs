/*
 * Drives a target's animation one Play marker at a time: each Play marker starts a phase, and when
 * the phase stops the helper waits for a continue button, the skip widget or an auto-continue
 * before running the next Play marker. Start checks the current animation and runs its first
 * phase. Next selects the following animation name, and IsCurrentSequenceDone turns true when the
 * last phase ends or the animation cannot be used. Clicks and auto-continue do nothing until
 * OnBuilt has run. OnTask reports phase progress to the ProgressChanged handlers, while lockers
 * and a fast-skip host can hold progression back or force it forward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Lime;

namespace Cyvinix.Core1.Common.InteractivePhased
{
	public class InteractivePhasedHelper<T> : IEqualityComparer<Marker>
	where T : IInteractivePhasedTarget
	{
		private event Action DoneChanged;

		public void Subscribe(Action onDoneChanged)
		{
			DoneChanged += onDoneChanged;
			// The callback runs once at once, so a new subscriber sees the current done state
			// without waiting for a change.
			onDoneChanged?.Invoke();
		}

		public void Unsubscribe(Action onDoneChanged)
		{
			DoneChanged -= onDoneChanged;
		}

		public event Func<string, float, IEnumerator<object>> ProgressChangedFloat;
		public event Func<string, int, IEnumerator<object>> ProgressChangedInt;

		private bool isCurrentSequenceDone;
		public bool IsCurrentSequenceDone
		{
			get { return isCurrentSequenceDone; }
			private set
			{
				// DoneChanged fires only on a real change, so setting the same value twice raises
				// nothing.
				if (isCurrentSequenceDone != value)
				{
					isCurrentSequenceDone = value;
					DoneChanged?.Invoke();
				}
			}
		}

		/// <summary>
		/// Index -1 is the main animation and 0..Count-1 are the additional names. With three
		/// additional names, only index 2 with the current sequence done counts as all done; with
		/// none, Count is 0, so index -1 is the last sequence.
		/// </summary>
		public bool IsAllSequencesDone => IsCurrentSequenceDone && currentSequenceIndex == (target.AdditionalAnimationNames?.Count ?? 0) - 1;

		private readonly List<Button> signedButtons = new List<Button>();

		private bool isBuilt;
		/// <summary>
		/// Read by CalculateCurrentAnimationName: -1 selects target.AnimationName, and any other
		/// value indexes AdditionalAnimationNames.
		/// </summary>
		private int currentSequenceIndex = -1;

		/// <summary>
		/// The holder is put into the map before Subscribe writes the subscription into its Value
		/// by ref, so the removal callback can always find it and unsubscribe it.
		/// </summary>
		private readonly Dictionary<IInteractivePhasedLocker, ValueHolderClass<ISubscription>> lockerToSubscriptionMap
			= new Dictionary<IInteractivePhasedLocker, ValueHolderClass<ISubscription>>();

		// Use it to prevent skipping of progress reporting for fast skipped animations
		private string previousProgressReportMarkerName;
		/// <summary>
		/// A baseline of -1 means nothing has been reported yet for the current marker, so the next
		/// float report always counts as a change and the int loop starts at 0.
		/// </summary>
		private float previousProgressReportProgressFloat;
		private int previousProgressReportProgressInt;

		private IFastSkippableHost currentFastSkippableHost;
		private ISubscription fastSkippableHostSubscription;
		/// <summary>
		/// Set only here and checked before the jump, so the fast-skip jump runs at most once for
		/// each helper.
		/// </summary>
		private bool fastSkipPerformed;

		private readonly T target;

		public InteractivePhasedHelper(T interactivePhasedTarget)
		{
			target = interactivePhasedTarget;

			CtorPartial();
		}

		private void CtorPartial()
		{
			// Each added locker re-tries auto-continue whenever it changes. A removed locker has
			// its subscription dropped and auto-continue re-tried at once, because it may have
			// been the only thing blocking.
			target.LockersReference.Resetup(
				locker =>
				{
					var subscription = new ValueHolderClass<ISubscription>(null);
					lockerToSubscriptionMap[locker] = subscription;

					locker.Changed.Subscribe(
						ref subscription.Value,
						() => TryAutoContinue(resignAllowed: false));
				},
				locker =>
				{
					var subscription = lockerToSubscriptionMap[locker];
					subscription.Value.Unsubscribe();
					lockerToSubscriptionMap.Remove(locker);
					TryAutoContinue(resignAllowed: false);
				},
				null);

			target.SkipWidgetReference.Resetup(
				widget => widget.Clicked += OnSkipActivePhaseClicked,
				widget => widget.Clicked -= OnSkipActivePhaseClicked,
				null);
		}

		public void OnInGameOwnerChanged()
		{
			// Outside the game the fast-skip host is forgotten and its subscription dropped.
			if (target.GetOwner() is {} && CitronLifeCycle.IsInGamePattern.IsInGame(target.GetOwner()))
			{
				var localSeeker = new DefaultNodesContextSeeker(target.GetOwner());
				currentFastSkippableHost = localSeeker.FindContext<IFastSkippableHost>();

				currentFastSkippableHost?.Changed.Subscribe(
					ref fastSkippableHostSubscription,
					() =>
					{
						if (!currentFastSkippableHost.IsFastSkipRequired)
						{
							return;
						}

						if (fastSkipPerformed)
						{
							return;
						}

						fastSkipPerformed = true;

						var owner = target.GetOwner();
						if (owner is null)
						{
							return;
						}

						var animationName = CalculateCurrentAnimationName();
						if (!owner.Animations.TryFind(animationName, out var targetAnimation))
						{
							return;
						}

						Marker lastMarker = null;
						// The scan goes backwards and stops at the first Play marker it meets. If
						// no marker is Play, lastMarker ends as the marker at index 0, so it stays
						// null only when the animation has no markers at all.
						for (var i = targetAnimation.Markers.Count - 1; i >= 0; --i)
						{
							lastMarker = targetAnimation.Markers[i];
							if (lastMarker.Action == MarkerAction.Play)
							{
								break;
							}
						}

						if (lastMarker is null)
						{
							Log.Instance.Warning(
							"Last marker of Interactive phases animation is missing" +
							$" '{animationName}' in '{owner}'");
							return;
						}

						if (string.IsNullOrEmpty(lastMarker.Id))
						{
							Log.Instance.Warning(
							"Last marker of Interactive phases animation is unnamed" +
							$" '{animationName}' in '{owner}'");
							return;
						}

						owner.TryRunAnimation(
							lastMarker.Id,
							animationName,
							AnimationExtensions.StartMode.IgnoreSameMarker,
							1f,
							AnimationExtensions.TriggersInvocationMode.InvokeAlways);

						// When the jumped-to run stops, OnStopped re-tries auto-continue and is
						// allowed to wait again.
						targetAnimation.ScheduleAssuredStopped(OnStopped);
					});
			}
			else
			{
				currentFastSkippableHost = null;
				fastSkippableHostSubscription?.Unsubscribe();
			}
		}

		public void OnBuilt()
		{
			isBuilt = true;

			// Buttons hooked by an earlier build are unhooked first, so a rebuild does not attach
			// OnContinueClicked twice.
			foreach (var button in signedButtons)
			{
				button.Clicked -= OnContinueClicked;
			}

			signedButtons.Clear();

			// && binds tighter than ||, so a button matches on ContinueButtonsId, or on membership
			// in AdditionalContinueButtonIds when that list is set.
			foreach (var button in target
				.GetOwner().Descendants
				.OfType<Button>()
				.Where(button =>
					button.Id == target.ContinueButtonsId
					|| target.AdditionalContinueButtonIds != null
					&& target.AdditionalContinueButtonIds.Contains(button.Id)))
			{
				button.Clicked += OnContinueClicked;
				signedButtons.Add(item: button);
			}

			if (signedButtons.Count == 0)
			{
				Log.Instance.Warning(
					"InteractivePhasedComponent " + target.GetOwner().Id
					+ " no continue buttons "
					+ target.AnimationName
					+ " found");
			}
		}

		public void Start()
		{
			// Does nothing once the sequence is done; Next has to clear the flag before another
			// sequence can start.
			if (IsCurrentSequenceDone)
			{
				return;
			}

			var animationName = CalculateCurrentAnimationName();

			if (!target.GetOwner().Animations.TryFind(animationName, out var targetAnimation))
			{
				Log.Instance.Warning(
					"InteractivePhasedComponent "
					+ target.GetOwner().Id
					+ " animation "
					+ animationName
					+ " is not found");

				IsCurrentSequenceDone = true;
				return;
			}

			// Distinct enumerates the whole Select, so markersCount ends as the total of Play
			// markers. A smaller distinct count means Play markers share an Id. For example, Play
			// markers A, B, A give 3 against 2, and the sequence is marked done.
			var markersCount = 0;
			if (targetAnimation.Markers
					.Where(marker => marker.Action == MarkerAction.Play)
					.Select(marker =>
					{
						++markersCount;
						return marker;
					})
					.Distinct(comparer: this)
					.Count() != markersCount)
			{
				Log.Instance.Warning(
					"InteractivePhasedComponent "
					+ target.GetOwner().Id
					+ " not unique markers found");

				IsCurrentSequenceDone = true;
				return;
			}

			// Passing -1 starts the search at index 0, so the first Play marker is run.
			if (!TryFindAndRunNextMarker(previousMarkerIndex: -1, targetAnimation))
			{
				Log.Instance.Warning(
					"InteractivePhasedComponent "
					+ target.GetOwner().Id
					+ " no markers found");

				IsCurrentSequenceDone = true;
			}
		}

		public void Next(bool loopAllowed)
		{
			if (!IsCurrentSequenceDone)
			{
				return;
			}

			// With two additional names and index 1, ++ gives 2, which is out of range. Without
			// looping the index returns to 1 and the done flag stays set; with looping it wraps to
			// -1, the main animation.
			++currentSequenceIndex;

			if (target.AdditionalAnimationNames is null
				|| currentSequenceIndex >= target.AdditionalAnimationNames.Count)
			{
				if (!loopAllowed)
				{
					--currentSequenceIndex;
					return;
				}

				currentSequenceIndex = -1;
			}

			// Clearing the flag raises DoneChanged and lets Start run the newly selected
			// animation.
			IsCurrentSequenceDone = false;
		}

		public IEnumerator<object> OnTask()
		{
			if (ProgressChangedInt == null && ProgressChangedFloat == null)
			{
				yield break;
			}

			var animationName = CalculateCurrentAnimationName();

			if (!target.GetOwner().Animations.TryFind(animationName, out var targetAnimation))
			{
				yield return Void(floatValue: 1f, intValue: 100);
				yield break;
			}

			var currentMarkerIndex = GetCurrentMarkerIndex(targetAnimation);
			// -2 means no marker is running, reported as 0; -1 means the running marker id was not
			// found, reported as complete.
			if (currentMarkerIndex == -2)
			{
				yield return Void(floatValue: 0f, intValue: 0);
				yield break;
			}

			if (currentMarkerIndex == -1)
			{
				yield return Void(floatValue: 1f, intValue: 100);
				yield break;
			}

			if (previousProgressReportMarkerName != targetAnimation.Markers[currentMarkerIndex].Id)
			{
				// Complete progress change of previous marker if preempted to prevent glitches
				yield return Void(floatValue: 1f, intValue: 100);

				// A new marker resets both baselines, so its own reports start again from 0.
				previousProgressReportMarkerName = targetAnimation.Markers[currentMarkerIndex].Id;
				previousProgressReportProgressFloat = -1f;
				previousProgressReportProgressInt = -1;

				yield return Void(floatValue: 0f, intValue: 0);
			}

			var nextMarker = TryFindNextMarker(currentMarkerIndex, targetAnimation);
			if (nextMarker is null)
			{
				yield return Void(floatValue: 1f, intValue: 100);
				yield break;
			}

			var currentMarker = targetAnimation.Markers[currentMarkerIndex];
			var currentMarkerTimeSpan = nextMarker.Time - currentMarker.Time;
			if (currentMarkerTimeSpan <= 0)
			{
				yield return Void(floatValue: 1f, intValue: 100);
				yield break;
			}

			// Example: current marker at 2, next Play marker at 6 and animation time 3 give 1/4 =
			// 0.25 and intValue 25. A time before the current marker is clamped to 0.
			var floatValue = (float)(
				Math.Max(0, targetAnimation.Time - currentMarker.Time)
				/ currentMarkerTimeSpan);

			var intValue = (int)Math.Floor(floatValue * 100f);

			// Snaps near-1 values to exactly 1 and 100, so a floor such as 99.99 → 99 cannot stop
			// the int count short of 100.
			if (floatValue.EqualsApproximate(1f))
			{
				floatValue = 1f;
				intValue = 100;
			}

			yield return Void(floatValue, intValue);

			// Yields the handlers' enumerators. The float handler runs only when the value moved.
			// The int handler runs once for each whole percent after the last reported one, so
			// going from 20 to 25 yields 21 through 25 and no step is skipped. The owner's
			// AnimationSpeed is 0 while the handlers are yielded and is restored afterwards.
			IEnumerator<object> Void(float floatValue, int intValue)
			{
				// Before any marker name is recorded, nothing is reported and only the baselines
				// are updated.
				if (previousProgressReportMarkerName != null)
				{
					var progressChangedOwner = target.GetOwner();
					var animationCache = progressChangedOwner.AnimationSpeed;
					progressChangedOwner.AnimationSpeed = 0f;

					if (ProgressChangedFloat != null
						&& !previousProgressReportProgressFloat.EqualsApproximate(floatValue))
					{
						yield return ProgressChangedFloat(
							previousProgressReportMarkerName,
							floatValue);
					}

					if (ProgressChangedInt != null)
					{
						for (
							var i = previousProgressReportProgressInt + 1;
							i <= intValue;
							++i)
						{
							yield return ProgressChangedInt(previousProgressReportMarkerName, i);
						}
					}

					progressChangedOwner.AnimationSpeed = animationCache;
				}

				if (!previousProgressReportProgressFloat.EqualsApproximate(floatValue))
				{
					previousProgressReportProgressFloat = floatValue;
				}

				// The int baseline is always overwritten, so a lower value after a reset starts
				// the counting again.
				previousProgressReportProgressInt = intValue;
			}
		}

		private void OnStopped()
		{
			TryAutoContinue(resignAllowed: true);
		}

		/// <summary>
		/// Runs when a locker changes or an animation stops. If the animation is still running, it
		/// only waits for the next stop when resignAllowed is set, which is the path from
		/// OnStopped; otherwise a later locker change has to trigger it again.
		/// </summary>
		private void TryAutoContinue(bool resignAllowed)
		{
			if (IsCurrentSequenceDone || !isBuilt)
			{
				return;
			}

			var animationName = CalculateCurrentAnimationName();

			if (!target.GetOwner().Animations.TryFind(animationName, out var targetAnimation))
			{
				return;
			}

			if (targetAnimation.IsRunning)
			{
				if (resignAllowed)
				{
					targetAnimation.ScheduleAssuredStopped(OnStopped);
				}

				return;
			}

			var currentMarkerIndex = GetCurrentMarkerIndex(targetAnimation);
			if (currentMarkerIndex == -2)
			{
				return;
			}

			// A running id that matches no marker, or no Play marker after the current one, ends
			// the sequence instead of continuing.
			if (currentMarkerIndex == -1
				|| TryFindNextMarker(currentMarkerIndex, targetAnimation) is null)
			{
				IsCurrentSequenceDone = true;
				return;
			}

			void ProcessAutoContinue()
			{
				// Any enabled locker blocks auto-continue.
				if (!target.LockersReference.IsEmpty()
					&& target.LockersReference
						.EnumerateReferencedInstances()
						.Any(locker => locker.Enabled))
				{
					return;
				}

				// Continues when no button is both visible and enabled, and also skips the phase
				// if every button is disabled. With no buttons both checks are true, so the helper
				// continues and skips.
				if (signedButtons
					.All(button => !button.GloballyVisible || !button.GloballyEnabled))
				{
					OnContinueClicked(skipPhase: signedButtons.All(button => !button.GloballyEnabled));
				}
			}

			ProcessAutoContinue();
		}

		private void OnContinueClicked()
		{
			OnContinueClicked(skipPhase: false);
		}

		private void OnContinueClicked(bool skipPhase)
		{
			if (IsCurrentSequenceDone || !isBuilt)
			{
				return;
			}

			var animationName = CalculateCurrentAnimationName();

			if (!target.GetOwner().Animations.TryFind(animationName, out var targetAnimation))
			{
				return;
			}

			// Clicks are ignored while the current phase is still playing.
			if (targetAnimation.IsRunning)
			{
				return;
			}

			var currentMarkerIndex = GetCurrentMarkerIndex(targetAnimation);
			if (currentMarkerIndex == -2)
			{
				return;
			}

			if (currentMarkerIndex == -1
				|| !TryFindAndRunNextMarker(currentMarkerIndex, targetAnimation))
			{
				IsCurrentSequenceDone = true;
			}

			// After the next phase starts, skipping jumps to the Stop marker that ends it. If the
			// first Stop marker ahead is unnamed or there is none, Rewind is used instead.
			if (skipPhase)
			{
				var stopMarker = TryFindNextNamedStopMarker(targetAnimation);
				if (stopMarker != null)
				{
					targetAnimation.TryRun(stopMarker.Id);
				}
				else
				{
					targetAnimation.Rewind(1f);
				}
			}
		}

		/// <summary>
		/// Acts even while a phase is playing. A stopped animation is started on its next Play
		/// marker; then, if the animation is running, the active phase jumps to its named Stop
		/// marker or is rewound, so one click finishes it.
		/// </summary>
		private void OnSkipActivePhaseClicked()
		{
			if (IsCurrentSequenceDone || !isBuilt)
			{
				return;
			}

			var animationName = CalculateCurrentAnimationName();

			if (!target.GetOwner().Animations.TryFind(animationName, out var targetAnimation))
			{
				return;
			}

			var currentMarkerIndex = GetCurrentMarkerIndex(targetAnimation);
			if (currentMarkerIndex == -2)
			{
				return;
			}

			if (currentMarkerIndex == -1
				|| !TryFindAndRunNextMarker(currentMarkerIndex, targetAnimation))
			{
				IsCurrentSequenceDone = true;
				return;
			}

			if (targetAnimation.IsRunning)
			{
				var stopMarker = TryFindNextNamedStopMarker(targetAnimation);
				if (stopMarker != null)
				{
					targetAnimation.TryRun(stopMarker.Id);
				}
				else
				{
					targetAnimation.Rewind(1f);
				}
			}
		}

		private string CalculateCurrentAnimationName()
		{
			return currentSequenceIndex != -1 ? target.AdditionalAnimationNames[currentSequenceIndex] : target.AnimationName;
		}

		/// <summary>
		/// Returns -2 when no marker is running, -1 when the running id matches no marker, and
		/// otherwise the index of the first marker with that Id.
		/// </summary>
		private static int GetCurrentMarkerIndex(Animation animation)
		{
			if (animation.RunningMarkerId == null)
			{
				return -2;
			}

			for (var index = 0; index < animation.Markers.Count; ++index)
			{
				var marker = animation.Markers[index];
				if (marker.Id == animation.RunningMarkerId)
				{
					return index;
				}
			}

			return -1;
		}

		private bool TryFindAndRunNextMarker(int previousMarkerIndex, Animation animation)
		{
			var nextMarker = TryFindNextMarker(previousMarkerIndex, animation);
			if (nextMarker is null)
			{
				return false;
			}

			// The marker is started only when the animation is idle and not already on it.
			// OnStopped is scheduled in either case, so auto-continue is tried when the phase
			// ends.
			if (!animation.IsRunning && animation.RunningMarkerId != nextMarker.Id)
			{
				animation.TryRun(nextMarker.Id);
			}

			animation.ScheduleAssuredStopped(OnStopped);

			return true;
		}

		private Marker TryFindNextMarker(int previousMarkerIndex, Animation animation)
		{
			for (var i = previousMarkerIndex + 1; i < animation.Markers.Count; ++i)
			{
				var nextMarker = animation.Markers[i];

				if (nextMarker.Action == MarkerAction.Play)
				{
					return nextMarker;
				}
			}

			return null;
		}

		private Marker TryFindNextNamedStopMarker(Animation animation)
		{
			var currentMarkerIndex = GetCurrentMarkerIndex(animation);
			if (currentMarkerIndex < 0)
			{
				return null;
			}

			for (int i = currentMarkerIndex + 1; i < animation.Markers.Count; i++)
			{
				var marker = animation.Markers[i];

				// Only the first Stop marker after the running one is considered; if it is unnamed
				// the search ends with null.
				if (marker.Action == MarkerAction.Stop)
				{
					if (!string.IsNullOrEmpty(marker.Id))
					{
						return marker;
					}
					
					break;
				}
			}

			return null;
		}

		/// <summary>
		/// Markers are compared by Id for the uniqueness check in Start. Two markers with null Ids
		/// count as equal and both hash to 0.
		/// </summary>
		public bool Equals(Marker x, Marker y)
		{
			if (x == y)
			{
				return true;
			}

			if (x is null || y is null)
			{
				return false;
			}

			return x.Id == y.Id;
		}

		public int GetHashCode(Marker obj)
		{
			return obj.Id?.GetHashCode() ?? 0;
		}
	}
}
