using System;
using System.Linq;
using Lime;

#pragma warning disable CA1717 // Only FlagsAttribute enums should have plural names

namespace Cyvinix.Core1.Common.Extensions
{
	/// <summary>
	/// Helpers that drive Lime animations by marker id. A null RunningMarkerId means that nothing
	/// is running or remembered, and most of the checks below depend on that.
	/// </summary>
	public static class AnimationExtensions
	{
		public enum BlendingType
		{
			/// <summary>
			/// Default way of animations blending.
			/// </summary>
			None = 0,
			/// <summary>
			/// Manual blending of animations.
			/// </summary>
			Manual = 1,
		}

		public enum StartMode
		{
			/// <summary>
			/// Always restart the animation from the beginning.
			/// So whenever you call this function, the animation will always
			/// start from the beginning.
			/// </summary>
			Always,

			/// <summary>
			/// Do not start if an animation is currently running on the same marker.
			/// So if the marker with the specified identifier is already running (whether it is
			/// the current animation or just remembered for the next use), the function
			/// will not restart the animation and will return `false`. If the specified
			/// animation is currently running for a different marker (or is not running at all),
			/// this function will behave like marker will be the one.
			/// </summary>
			IgnoreSameMarker,

			/// <summary>
			/// Do not start if an animation is currently running on the same marker (if it's
			/// the current running animation).
			/// So if the marker with the specified identifier is already running, the function
			/// will not restart the animation and will return `false`. If the specified
			/// animation is currently remembered for a different marker (or is not current),
			/// this function will behave like marker will be the one.
			/// </summary>
			IgnoreSameRunnedMarker,

			/// <summary>
			/// Do not start if an animation is currently running.
			/// So if any animation on that node is currently running, the function
			/// will not start the new animation and will return `false`.
			/// </summary>
			IgnoreAnyRunned,

			/// <summary>
			/// Do not start if an animation is currently started.
			/// So if any animation on that node is currently run at least once
			/// (either currently or remembered), the function
			/// will not start the new animation and will return `false`.
			/// </summary>
			IgnoreAnyMarker,
		}

		public enum SetMode
		{
			/// <summary>
			/// Sets the time for the specified animation anyway.
			/// So function will work in the same way - just the selected animation
			/// will have the given play time.
			///
			/// WARNING: The effect can be weird when the specified animation
			/// is not the one that is running [now]/[ever].
			/// In that case, the animation will be remembered for the given marker
			/// but the played animation will be the previously runned one!
			///
			/// NOTE: the state will be changed before animation will be rewinded.
			/// So if the `SetTime` is called from the `event` inside, the state will be correct.
			/// </summary>
			Always,

			/// <summary>
			/// Sets the time for the specified animation only when it is
			/// the animation that is current on that node.
			///
			/// If the previous animation was stopped or is going to be stopped,
			/// this call will restore the state anyway!
			/// And animation will be rewinded despite that.
			/// If you are calling it from the `event`'s invocation, that will not
			/// cause the stop.
			///
			/// If the animation with the given identifier has never run,
			/// call will be ignored.
			/// </summary>
			OnlySameMarker,
		}

		public enum SearchType
		{
			/// <summary>
			/// Search only at your node.
			/// Don't search in the ancestors.
			/// </summary>
			Direct,

			/// <summary>
			/// Search in the ancestors not at your node.
			/// </summary>
			Ancestors,
		}

		/// <summary>
		/// Defines behaviour of invoking triggers while setting the time manually.
		/// </summary>
		public enum TriggersInvocationMode
		{
			/// <summary>
			/// Invokes the triggers from the previous time to the new one
			/// when the animation is legacy.
			/// Ignores the events otherwise.
			///
			/// If the animation is legacy, audios will be muted during
			/// reaching the new time.
			/// If the animation is not legacy, only regular events
			/// will be called ([Trigger] events are never executed).
			/// </summary>
			InvokeOnlyLegacy,

			/// <summary>
			/// Ignores triggers and events while reaching the new time
			/// for both, legacy and non-legacy animations.
			///
			/// Nodes will be set to the exactly (at least due to approximate calculations)
			/// same state as if they automatically played the animation to the new time.
			/// But the events will not be invoked! It can be good enough for quick "teleport".
			/// Transition time will be O(1) in all cases.
			///
			/// For legacy animations, it is recommended to use much bigger frame rate.
			/// </summary>
			Ignore,

			/// <summary>
			/// Invokes all triggers and markers from the previous time to the new one.
			/// All animations will be processed.
			/// All events of animations that are going to be stopped on that time
			/// will be also invoked.
			///
			/// Audio is muted while the new time is being reached.
			///
			/// Use this mode if you want animation events to work correctly.
			///
			/// WARNING: This mode is slow, because animation is advanced in small steps
			/// to reach the new time.
			/// </summary>
			InvokeAlways,
		}

		/// <summary>
		/// This overload exists so a caller can pass a search type without giving progress. It runs
		/// from the marker start and invokes all triggers.
		/// </summary>
		public static bool TryRunAnimation(
			this Node node,
			string markerId,
			string animationId,
			StartMode startMode,
			SearchType searchType)
		{
			return TryRunAnimation(
				node, markerId, animationId, startMode, 0.0f, TriggersInvocationMode.InvokeAlways, searchType, 0.0);
		}

		/// <inheritdoc cref="TryRunAnimation(Node, string, string, StartMode, float, TriggersInvocationMode, SearchType, double)" />
		/// <param name="declineReason">To determine why the animation decline happened.</param>
		/// <param name="timeCorrection">Time correction passed to the animation run.</param>
		public static bool TryRunAnimation(
			this Node node,
			string markerId,
			string animationId,
			StartMode startMode,
			float progress,
			TriggersInvocationMode invocationMode,
			SearchType searchType,
			double timeCorrection,
			out DeclineReason declineReason)
		{
			// A failed lookup reports MissingContent. TryRun reports AlreadyActive only when the
			// start mode refuses to start.
			if (!TryFindAnimation(node, animationId, searchType, out var animation))
			{
				declineReason = DeclineReason.MissingContent;
				return false;
			}
			return TryRun(animation, markerId, startMode, progress, invocationMode, timeCorrection, out declineReason);
		}

		/// <summary>
		/// Starts the animation if an animation with given marker identifier is not
		/// running already.
		/// </summary>
		/// <returns><c>true</c>, if animation was run, <c>false</c> otherwise.</returns>
		/// <param name="node">The node.</param>
		/// <param name="markerId">Animation marker identifier.</param>
		/// <param name="animationId">Animation identifier. Different to markerId if an animation has associated with the marker it.</param>
		/// <param name="startMode">Defines when to actually run the animation.</param>
		/// <param name="progress">Progress from 0 to 1.</param>
		/// <param name="invocationMode">Defines when to invoke animation triggers.</param>
		/// <param name="searchType">Defines search behaviour: to look at the node or to look at the ancestors.</param>
		/// <param name="timeCorrection">Time correction passed to the animation run.</param>
		/// <exception cref="T:System.ArgumentOutOfRangeException">Thrown if the `startMode` is not a known `StartMode`.</exception>
		public static bool TryRunAnimation(
			this Node node,
			string markerId,
			string animationId,
			StartMode startMode,
			float progress = 0.0f,
			TriggersInvocationMode invocationMode = TriggersInvocationMode.InvokeAlways,
			SearchType searchType = SearchType.Direct,
			double timeCorrection = 0.0)
		{
			return TryRunAnimation(
				node, markerId, animationId, startMode, progress, invocationMode, searchType, timeCorrection, out _);
		}

		/// <summary>
		/// Runs the animation without invoking its Stopped and AssuredStopped
		/// events while it is being restarted.
		/// </summary>
		/// <see cref="TryRunAnimation(Node, string, string, StartMode, float, TriggersInvocationMode, SearchType, double)"/>
		public static bool TryRunContinuousAnimation(
			this Node node,
			string markerId,
			string animationId,
			StartMode startMode,
			float progress = 0.0f,
			TriggersInvocationMode invocationMode = TriggersInvocationMode.InvokeAlways,
			SearchType searchType = SearchType.Direct,
			double timeCorrection = 0.0)
		{
			if (!TryFindAnimation(node, animationId, searchType, out var animation))
			{
				return false;
			}
			// Save and recover stopped events.
			var savedStopped = animation.Stopped;
			// The Stopped handlers are cleared before the run, so restarting does not fire them
			// for the animation being replaced. They are put back afterwards even if they were
			// null.
			animation.Stopped = null;
			var savedAssuredStopped = animation.AssuredStopped;
			animation.AssuredStopped = null;
			// Run the animation and save the result.
			var result = TryRun(animation, markerId, startMode, progress, invocationMode, timeCorrection);
			// Recover events skipped in the middle.
			animation.Stopped = savedStopped;
			// If TryRun throws, the saved handlers are not restored, because there is no
			// try/finally here.
			animation.AssuredStopped = savedAssuredStopped;
			return result;
		}

		/// <inheritdoc cref="TryRunAnimation(Node, string, string, StartMode, float, TriggersInvocationMode, SearchType, double)"/>
		public static bool TryRun(
			this Animation animation,
			string markerId,
			StartMode startMode,
			float progress = 0.0f,
			TriggersInvocationMode invocationMode = TriggersInvocationMode.InvokeAlways,
			double timeCorrection = 0.0)
		{
			return TryRun(animation, markerId, startMode, progress, invocationMode, timeCorrection, out _);
		}

		public static bool TryRun(
			this Animation animation,
			string markerId,
			StartMode startMode,
			float progress,
			TriggersInvocationMode invocationMode,
			double timeCorrection,
			out DeclineReason declineReason)
		{
			// Rewind is called only after a successful start and only for a positive progress,
			// because a progress of 0 already matches the marker position.
			bool Run()
			{
				if (animation.TryRun(markerId, timeCorrection))
				{
					if (progress > 0) Rewind(animation, progress, invocationMode);
					return true;
				}

				return false;
			}

			// The reason is preset to MissingContent so that a failed Run() reports it. Refusals
			// by the start mode break out of the switch and overwrite it with AlreadyActive.
			declineReason = DeclineReason.MissingContent;
			switch (startMode)
			{
				case StartMode.Always:
					return Run();

				case StartMode.IgnoreSameMarker:
					// A stopped animation still counts here while its marker id is remembered.
					// This is the difference from IgnoreSameRunnedMarker.
					if (animation.RunningMarkerId != markerId)
					{
						return Run();
					}

					break;

				case StartMode.IgnoreSameRunnedMarker:
					if (!animation.IsRunning || animation.RunningMarkerId != markerId)
					{
						return Run();
					}

					break;

				case StartMode.IgnoreAnyRunned:
					if (!animation.IsRunning)
					{
						return Run();
					}

					break;

				case StartMode.IgnoreAnyMarker:
					// Any remembered marker blocks the start, even when the animation is stopped.
					if (animation.RunningMarkerId == null)
					{
						return Run();
					}

					break;

				default:
					throw new ArgumentOutOfRangeException(nameof(startMode), startMode, null);
			}

			declineReason = DeclineReason.AlreadyActive;
			return false;
		}

		/// <inheritdoc cref="RewindAnimation(Node, string, float, TriggersInvocationMode, SearchType)" />
		public static bool RewindAnimation(
			this Node node,
			string animationId,
			float progress,
			SearchType searchType)
		{
			return RewindAnimation(node, animationId, progress, TriggersInvocationMode.InvokeAlways, searchType);
		}

		/// <summary>
		/// Changes the time of the selected animation to the time of the marker
		/// interpolated by the given progress. When progress is 1,
		/// `RewindAnimation` will set the animation's time to the time of the next marker
		/// (so it can stop if it is the `Stop` marker). If the progress is 0,
		/// the animation's time will be set to the place of the current marker.
		///
		/// If the current marker is `Stop`, the time is not changed; a running
		/// animation is only advanced slightly when progress is 1.
		/// </summary>
		/// <returns><c>true</c> is the animation was found by its identifier and rewinded. Otherwise, <c>false</c> will be returned.</returns>
		public static bool RewindAnimation(
			this Node node,
			string animationId,
			float progress = 0.0f,
			TriggersInvocationMode invocationMode = TriggersInvocationMode.InvokeAlways,
			SearchType searchType = SearchType.Direct)
		{
			if (!TryFindAnimation(node, animationId, searchType, out var animation))
			{
				return false;
			}
			return Rewind(animation, progress, invocationMode);
		}

		/// <inheritdoc cref="RewindAnimation(Node, string, float, TriggersInvocationMode, SearchType)" />
		/// <returns><c>false</c> if there are no animation markers to work with. Otherwise, the method returns <c>true</c>.</returns>
		public static bool Rewind(
			this Animation animation,
			float progress = 0.0f,
			TriggersInvocationMode invocationMode = TriggersInvocationMode.InvokeAlways)
		{
			void AdvancePropagated(float delta)
			{
				animation.OwnerNode.AdvanceAnimationsRecursive(delta);
			}

			{
				// There is no current marker to interpolate from, so there is nothing to rewind.
				if (animation.RunningMarkerId == null)
				{
					return false;
				}
				var currentMarkerIndex = animation.GetCurrentMarkerIndex();
				if (currentMarkerIndex < 0)
				{
					return false;
				}
				// The animation stops right away only when it is running, progress has reached 1,
				// and the target is a Stop marker. The third condition is checked after the next
				// marker is found.
				var animationWillStopImmediately = animation.IsRunning && progress >= 1;
				if (animation.Markers[currentMarkerIndex].Action == MarkerAction.Stop)
				{
					if (animationWillStopImmediately)
					{
						// Stop the animation immediately. Tiny 1ms should be enough.
						AdvancePropagated(0.001f);
					}
					return true;
				}
				// Only Stop or Jump markers end a segment. Other markers between them are passed
				// over, so progress spans to the next Stop or Jump marker.
				var marker = TryFindNextMarker(currentMarkerIndex, animation, MarkerAction.Stop, MarkerAction.Jump);
				if (marker == null)
				{
					return false;
				}
				// When the next marker is a Jump, reaching it loops rather than stops, so it is
				// treated as an ordinary rewind.
				if (animationWillStopImmediately && marker.Action != MarkerAction.Stop)
				{
					animationWillStopImmediately = false;
				}
				// Special processing time depending on animation's progress required.
				var currentMarkerTime = animation.Markers[currentMarkerIndex].Time;
				var nextMarkerTime = marker.Time;
				// Linear interpolation between the two markers. For example, markers at 1.0 s and
				// 2.0 s with a progress of 0.25 give 1.25 s.
				var myPosition = currentMarkerTime +
					(nextMarkerTime - currentMarkerTime) * progress;
				// The fast path is taken for Ignore, and for InvokeOnlyLegacy on a non-legacy
				// animation. Legacy animations under InvokeOnlyLegacy use the stepped path so that
				// their triggers fire.
				if (
					invocationMode != TriggersInvocationMode.InvokeAlways && (invocationMode != TriggersInvocationMode.InvokeOnlyLegacy
						|| !animation.IsLegacy)
				)
				{
					// Assigning Time may reset RunningMarkerId, so it is saved and restored after
					// the jump.
					var runningMarkerId = animation.RunningMarkerId;
					// Jump to the right time by setting its time (and rewind if worth to).
					if (animationWillStopImmediately)
					{
						// Stop the animation just before the final marker.
						if ((nextMarkerTime - currentMarkerTime) * progress >= 0.001 &&
							(nextMarkerTime - currentMarkerTime) * (1 - progress) <= 0.001)
						{
							animation.Time = myPosition - 0.001;
						}
						AdvancePropagated(0.0015f);
					}
					else
					{
						animation.Time = myPosition;
					}
					if (runningMarkerId != null)
					{
						animation.RunningMarkerId = runningMarkerId;
					}
					return true;
				}
				// Use slower but more accurate method that invokes the triggers.
				var audioEnable = Audio.GloballyEnable;
				try
				{
					// Global audio is restored in the finally block even if an advance throws.
					Audio.GloballyEnable = false; // save some CPU time.
					// The stepped path can only move forward. A target earlier than the current
					// time first resets the time to the marker start, and the marker id is
					// restored because assigning Time may clear it.
					if (myPosition < animation.Time)
					{
						// Rewind back to the current marker.
						var runningMarkerId = animation.RunningMarkerId;
						animation.Time = currentMarkerTime;
						animation.RunningMarkerId = runningMarkerId;
					}
					// Rewind the animation to reach the next marker at the same way that nodes were animated automatically,
					// advancing it in small steps.
					var timeWindow = 0.032333333f;
					var distance = Math.Max(0.0f, (float)(myPosition - animation.Time));
					// The loop runs once more after distance reaches 0. For example, 0.05 s
					// advances 0.032, then 0.018, then ends. At exactly 0 it advances by 0.
					while (distance >= 0.0f)
					{
						// Once a stopping animation has halted, no further advances are made, so
						// the other animations under the owner node do not drift past the stop.
						if (!animationWillStopImmediately || animation.IsRunning)
						{
							// `timeWindow` is the length of each animation step.
							AdvancePropagated(Math.Min(distance, timeWindow));
						}

						distance -= timeWindow;
					}
					// A final 1 ms advance pushes the animation over the Stop marker if rounding
					// left it just short.
					if (animationWillStopImmediately && animation.IsRunning)
					{
						AdvancePropagated(0.001f);
					}
				}
				finally
				{
					Audio.GloballyEnable = audioEnable;
				}
				return true;
			}
		}

		/// <summary>
		/// Advances the animation by a relative amount of time in seconds. Negative amounts are
		/// clamped to 0, because rewinding backwards is not supported.
		/// </summary>
		public static void RewindAmount(
			this Animation animation,
			double time,
			TriggersInvocationMode invocationMode = TriggersInvocationMode.InvokeAlways)
		{
			void AdvancePropagated(float delta)
			{
				animation.OwnerNode.AdvanceAnimationsRecursive(delta);
			}

			{
				if (time < 0)
				{
					time = 0.0;
				}
				if (
					invocationMode != TriggersInvocationMode.InvokeAlways && (invocationMode != TriggersInvocationMode.InvokeOnlyLegacy
						|| !animation.IsLegacy)
				)
				{
					var runningMarkerId = animation.RunningMarkerId;
					// Jump to the right time by setting its time (and rewind if worth to).
					if (time <= 0.001f)
					{
						AdvancePropagated((float)time);
					}
					else
					{
						animation.Time += time - 0.0015f;
						AdvancePropagated(0.0015f);
					}
					if (runningMarkerId != null)
					{
						animation.RunningMarkerId = runningMarkerId;
					}
					return;
				}
				// Use slower but more accurate method that invokes the triggers.
				var audioEnable = Audio.GloballyEnable;
				try
				{
					// Save some CPU time.
					Audio.GloballyEnable = false;
					// Advance the animation in small steps at the same way that nodes were animated automatically.
					var endTime = animation.Time + time;
					var timeWindow = 0.032333333f;
					var distance = Math.Max(0.0f, (float)time);
					while (distance >= 0.0f)
					{
						// `timeWindow` is the length of each animation step.
						AdvancePropagated(Math.Min(distance, timeWindow));
						distance -= timeWindow;
					}
					// Stepping may stop on a marker time before the target, so the remaining time
					// is advanced in a single step.
					if (animation.Time < endTime)
					{
						// Finish the animation if its time was rounded to the marker time.
						AdvancePropagated((float)(endTime - animation.Time));
					}
				}
				finally
				{
					Audio.GloballyEnable = audioEnable;
				}
			}
		}

		/// <summary>
		/// Sets the play time of the animation.
		/// Returns `true` if the instruction was accepted.
		/// Look to the `setMode' for more information about what is "accepted".
		/// If `false` is returned, the instruction was skipped
		/// due to `setMode` rules.
		/// </summary>
		public static bool TrySetTime(
			this Animation animation,
			string markerId,
			SetMode setMode,
			float progress,
			TriggersInvocationMode invocationMode = TriggersInvocationMode.Ignore)
		{
			bool Set()
			{
				// The marker id is assigned before rewinding, because Rewind interpolates from the
				// marker named by RunningMarkerId.
				animation.RunningMarkerId = markerId;
				animation.Rewind(progress, invocationMode);
				return true;
			}
			switch (setMode)
			{
				case SetMode.Always:
					return Set();

				// A null markerId matches a stopped animation with no remembered marker. Rewind
				// then returns false, but this method still returns true.
				case SetMode.OnlySameMarker:
					if (animation.RunningMarkerId == markerId)
					{
						return Set();
					}

					break;

				default:
					throw new ArgumentOutOfRangeException(nameof(setMode), setMode, null);
			}
			return false;
		}

		/// <summary>
		/// Gets the current marker.
		/// The current time of the animation should be between the time of this marker
		/// and the time of the next marker.
		/// </summary>
		public static Marker GetCurrentMarker(this Animation animation)
		{
			var currentMarkerIndex = animation.GetCurrentMarkerIndex();
			return currentMarkerIndex < 0 ? null : animation.Markers[currentMarkerIndex];
		}

		/// <summary>
		/// Makes a snapshot of the animation's state that can
		/// be restored later.
		/// This feature can be useful when you need to stop the animation
		/// for a while, do something else and then return it
		/// back.
		///
		/// If the animation had no running marker when the snapshot was made,
		/// restoring the snapshot stops the animation.
		/// </summary>
		/// <returns>`null` if the animation was not found by the provided `animationId`.</returns>
		public static AnimationSnapshot MakeSnapshot(this Node node, string animationId, SearchType searchType)
		{
			if (!TryFindAnimation(node, animationId, searchType, out var animation))
			{
				return null;
			}
			return new AnimationSnapshot(animation);
		}

		/// <inheritdoc cref="MakeSnapshot(Node, string, SearchType)" />
		public static AnimationSnapshot MakeSnapshot(this Animation animation)
		{
			return new AnimationSnapshot(animation);
		}

		/// <summary>
		/// Look at <see cref="MakeSnapshot(Animation)"/>.
		/// </summary>
		public class AnimationSnapshot
		{
			private readonly Animation animation;
			private readonly string markerId;
			private readonly double amount;
			private readonly bool isRunning;

			/// <summary>
			/// The elapsed time is stored relative to the marker, so Restore can rerun the marker
			/// and advance by that amount. It is -1 when there is no current marker.
			/// </summary>
			internal AnimationSnapshot(Lime.Animation animation)
			{
				this.animation = animation;
				markerId = animation.RunningMarkerId;
				isRunning = animation.IsRunning;
				amount = animation.GetElapsedTime();
			}

			/// <summary>
			/// Restores the animation state from the moment of snapshoting.
			/// </summary>
			public void Restore()
			{
				if (markerId == null)
				{
					// If the animation was not run, it should stay completely
					// stopped; but assigning RunningMarkerId to null does not
					// stop it completely.
					animation.IsRunning = false;
					animation.RunningMarkerId = null;
					return;
				}
				// Restore uses RewindAmount's default InvokeAlways mode, so triggers between the
				// marker and the saved time fire again while the time is being restored.
				animation.TryRun(markerId);
				animation.RewindAmount(amount);
				// An animation that was paused when the snapshot was taken is paused again after
				// its time is restored.
				if (!isRunning)
				{
					animation.IsRunning = false;
				}
			}
		}

		/// <returns>If animation marker is `null', function returns `-1`, otherwise, marker number is returned.</returns>
		public static int GetCurrentMarkerIndex(this Animation animation)
		{
			if (animation.RunningMarkerId == null)
			{
				return -1;
			}
			// This is a linear scan that returns the first marker with a matching id, so duplicate
			// ids resolve to the earliest one.
			for (var index = 0; index < animation.Markers.Count; index++)
			{
				var marker = animation.Markers[index];
				if (marker.Id == animation.RunningMarkerId)
				{
					return index;
				}
			}
			return -1;
		}

		/// <param name="previousMarkerIndex">If the search have to be performed from the beginning of markers, you may set the value `-1`.</param>
		public static Marker TryFindNextMarker(
			int previousMarkerIndex,
			Animation animation,
			params MarkerAction[] acceptableActions)
		{
			var index = TryFindNextMarkerIndex(previousMarkerIndex, animation, acceptableActions);
			return index < 0 ? null : animation.Markers[index];
		}

		/// <returns>If there are no markers left, function returns `-1`, otherwise, marker number is returned.</returns>
		/// <param name="previousMarkerIndex">If the search have to be performed from the beginning of markers, you may set the value `-1`.</param>
		public static int TryFindNextMarkerIndex(
			int previousMarkerIndex,
			Animation animation,
			params MarkerAction[] acceptableActions)
		{
			// The search starts after previousMarkerIndex, so -1 searches all markers. An empty
			// acceptableActions array never matches.
			for (var index = previousMarkerIndex + 1; index < animation.Markers.Count; index++)
			{
				var marker = animation.Markers[index];
				if (acceptableActions.Contains(marker.Action))
				{
					return index;
				}
			}
			return -1;
		}

		/// <returns>Returns the amount of time in seconds since the last marker has passed. If `CurrentMarker` is not selected, returns `-1`</returns>
		public static double GetElapsedTime(this Animation animation)
		{
			var currentMarker = animation.GetCurrentMarker();
			return currentMarker == null ? -1 : animation.Time - currentMarker.Time;
		}

		/// <summary>
		/// Checks if at least one frame was reached on the marker.
		/// </summary>
		/// <returns>
		/// Returns `false` if the marker was not passed yet.
		///
		/// Returns `true` if the animation has runned successfully
		/// over the selected marker once or more.
		///
		/// Returns null if animation or the marker was not found.
		/// </returns>
		/// <param name="isSoftCheck">
		/// Soft check means that the marker will be considered
		/// only when more than 0.0300003 seconds have passed since it.
		/// </param>
		public static bool? IsMarkerAdvanced(
			this Animation animation,
			string expectedMarkerId,
			bool isSoftCheck = false)
		{
			if (animation.RunningMarkerId != expectedMarkerId)
			{
				return null;
			}
			return animation.IsCurrentMarkerAdvanced(isSoftCheck);
		}

		public static bool? IsCurrentMarkerAdvanced(this Animation animation, bool isSoftCheck = false)
		{
			var marker = animation.GetCurrentMarker();
			if (marker == null)
			{
				return null;
			}
			// A Stop marker is always considered as advanced.
			return marker.Action == MarkerAction.Stop || animation.GetElapsedTime() > (isSoftCheck ? 0.0300003f : 0.0f);
		}

		public static void StopAnimation(this Node node, string animationId, SearchType searchType = SearchType.Direct)
		{
			if (!TryFindAnimation(node, animationId, searchType, out var animation))
			{
				return;
			}
			animation.Stop();
		}

		/// <summary>
		/// Stops if an animation is currently running on the given node.
		/// </summary>
		public static void Stop(this Animation animation)
		{
			// Clearing the marker alone leaves IsRunning true, so both values are reset.
			animation.RunningMarkerId = null;
			animation.IsRunning = false;
		}

		/// <summary>
		/// Resets the running marker if it is the expected one.
		/// </summary>
		/// <returns>The return value is `true' when the given marker is considered when stopping the animation (because it is running). </returns>
		public static bool TryStop(this Animation animation, string expectedMarkerId)
		{
			if (expectedMarkerId == animation.RunningMarkerId)
			{
				// Only the marker id is cleared, and IsRunning is left unchanged, unlike Stop.
				animation.RunningMarkerId = null;
				return true;
			}
			return false;
		}

		public static bool TryFindAnimation(
			this Node node,
			string animationId,
			SearchType searchType,
			out Animation animation)
		{
			if (!node.Animations.TryFind(animationId, out animation))
			{
				switch (searchType)
				{
					case SearchType.Direct:
						return false;

					case SearchType.Ancestors:
						// The empty-bodied loop walks up the parents until one has the animation.
						// Animation keeps the last result of TryFind, which is not guaranteed to
						// be null when nothing is found, so the null check afterwards depends on
						// that.
						for (var parent = node.Parent;
							parent != null &&
								!parent.Animations.TryFind(animationId, out animation);
							parent = parent.Parent
						) { }
						// Legacy animations found on an ancestor are rejected. Only the node's own
						// legacy animations are returned.
						if (animation == null || animation.IsLegacy)
						{
							return false;
						}

						break;

					default:
						throw new ArgumentOutOfRangeException(nameof(searchType), searchType, null);
				}
			}
			return true;
		}

		/// <returns>True only when the animation is running right now.</returns>
		public static bool IsAnimationRunning(
			this Node node,
			string animationId,
			SearchType searchType = SearchType.Direct)
		{
			if (!TryFindAnimation(node, animationId, searchType, out var animation))
			{
				return false;
			}
			return animation.IsRunning;
		}

		/// <see cref="IsMarkerAdvanced(Animation, string, bool)" />
		public static bool? IsMarkerAdvanced(
			this Node node,
			string animationId,
			string markerId,
			SearchType searchType = SearchType.Direct)
		{
			if (!TryFindAnimation(node, animationId, searchType, out var animation))
			{
				return null;
			}
			return IsMarkerAdvanced(animation, markerId);
		}

		/// <see cref="IsCurrentMarkerAdvanced(Animation, bool)" />
		public static bool? IsCurrentMarkerAdvanced(
			this Node node,
			string animationId,
			SearchType searchType = SearchType.Direct)
		{
			if (!TryFindAnimation(node, animationId, searchType, out var animation))
			{
				return null;
			}
			return IsCurrentMarkerAdvanced(animation);
		}

		/// <summary>
		/// Gets the identifier of the marker the animation is running on.
		///
		/// `null' is returned if the node has no animations
		/// or the animation was not found by its identifier (`animationId').
		/// </summary>
		public static string GetAnimationCurrentRunningMarkerId(
			this Node node,
			string animationId,
			SearchType searchType = SearchType.Direct)
		{
			if (!TryFindAnimation(node, animationId, searchType, out var animation))
			{
				return null;
			}
			return animation.RunningMarkerId;
		}

		/// <see cref="Animation.ScheduleAssuredStopped(Action, bool)"/>
		public static void SubscribeStopped(this Animation animation, Action onStopped)
		{
			animation.ScheduleAssuredStopped(onStopped, true);
		}

		/// <see cref="Animation.ScheduleAssuredStopped(Action, bool)"/>
		public static void SubscribeAnimationStopped(
			this Node node,
			string animationId,
			Action onStopped,
			SearchType searchType = SearchType.Direct)
		{
			if (!TryFindAnimation(node, animationId, searchType, out var animation))
			{
				// A missing animation counts as already stopped, so the callback runs immediately.
				onStopped?.Invoke();
				return;
			}
			animation.SubscribeStopped(onStopped);
		}

		/// <summary>
		/// This function is to update initial animations.
		/// </summary>
		public static void SetupInitialViewOnBuilt(
			this Node node,
			params (string animationId, string markerId)[] initialAnimations)
		{
			foreach (var animation in node.Animations)
			{
				if (animation.IsRunning)
				{
					continue;
				}
				// A remembered but stopped marker is restarted and jumped to its end. Listed
				// initial animations are applied only to animations that have no marker.
				if (animation.RunningMarkerId != null)
				{
					animation.TryRun(animation.RunningMarkerId);
					animation.Rewind(1, AnimationExtensions.TriggersInvocationMode.InvokeAlways);
					continue;
				}

				foreach (var (animationId, markerId) in initialAnimations)
				{
					if (animationId != animation.Id)
					{
						continue;
					}
					animation.TryRun(markerId);
					animation.Rewind(1, AnimationExtensions.TriggersInvocationMode.InvokeAlways);
					break;
				}
			}
		}

		public enum DeclineReason
		{
			MissingContent,
			AlreadyActive,
		}
	}
}
