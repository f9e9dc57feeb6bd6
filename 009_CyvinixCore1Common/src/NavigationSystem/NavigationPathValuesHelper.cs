/*
 * Derives facing angles and recommended frame counts over time from the "Position" animator of one
 * animation on a widget. EnsureWaySections builds the sections lazily on the first query and
 * caches them until Reset. Way sections (straight lines and turning arcs) give rotation, and they
 * exist only if the bool "enabled" animator is true at some key. Raw sections, one per pair of
 * consecutive keyframes, hold path length for frame estimates. Queries binary-search the sections
 * by time through WaySection.CompareTo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Lime;

namespace Cyvinix.Core1.Common.NavigationSystem
{
	public class NavigationPathValuesHelper
	{
		private readonly Widget target;
		private readonly string isEnabledAnimatorName, timeBeforeAnimatorName, timeAfterAnimatorName;
		
		private string animationId;
		private IList<WaySection> waySections;
		private IList<RawSection> rawSections;

		/// <summary>
		/// Rebuilt by Reset for the current animation id. It decides per time whether rotation is
		/// reported at all.
		/// </summary>
		private AnimatorPropertyGetter.IPropertyValueGetter<bool> isEnabledAnimator;

		public string AnimationId { get => animationId; }
		public bool IsActive
		{
			get
			{
				EnsureWaySections();
				// True only when rotation sections were built. That needs at least two Position
				// keys and at least one true enabled value.
				return waySections?.Count > 0;
			}
		}

		public NavigationPathValuesHelper(Widget widget, string animationId, string isEnabledPropertyName, string timeBeforePropertyName, string timeAfterPropertyName)
		{
			target = widget;
			isEnabledAnimatorName = isEnabledPropertyName;
			timeBeforeAnimatorName = timeBeforePropertyName;
			timeAfterAnimatorName = timeAfterPropertyName;

			Reset(animationId);
		}

		public bool TryGetSelfRotation(double time, out float angle)
		{
			// When rotation is disabled at this time, the method returns NaN and false without
			// building any sections.
			if (isEnabledAnimator.GetValue(time))
			{
				EnsureWaySections();
				var searchResult = waySections.BinarySearch(time);
				// The search gives -1 or an inexact hit when the time falls outside every section:
				// before the first key, inside a gap, or at or after the last end, since EndTime
				// is exclusive.
				var found = searchResult.Index != -1 && searchResult.IsExact;
				angle = found ? waySections[searchResult.Index].GetAngle(time) : float.NaN;
				return found;
			}
			else
			{
				angle = float.NaN;
				return false;
			}
		}

		public bool TryGetRecommendedPathFrames(double time, float moveSpeed, out int frames)
		{
			EnsureWaySections();
			// EnsureWaySections guarantees rawSections is not null, at worst an empty array.
			var searchResult = rawSections.BinarySearch(time);
			if (searchResult.Index == -1 || !searchResult.IsExact)
			{
				frames = 0;
				return false;
			}

			frames = rawSections[searchResult.Index].GetRecommendedPathFrames(moveSpeed);
			return true;
		}

		/// <summary>
		/// Clearing both lists makes the next query rebuild sections for the new animation.
		/// </summary>
		public void Reset(string newAnimationId)
		{
			animationId = newAnimationId;
			waySections = null;
			rawSections = null;
			isEnabledAnimator = AnimatorPropertyGetter.Create<bool>(target, isEnabledAnimatorName, animationId);
		}

		private static readonly WaySection[] NoWaySections = Array.Empty<WaySection>();
		private static readonly RawSection[] NoRawSections = Array.Empty<RawSection>();

		private void EnsureWaySections()
		{
			if (waySections != null)
				return;

			// Empty arrays are cached first, so a missing animator or fewer than two keys still
			// counts as built and is not rescanned on every call.
			waySections = NoWaySections;
			rawSections = NoRawSections;
			if (!target.Animators.TryFind<Vector2>("Position", out var animator, animationId))
				return;
			var anySection = isEnabledAnimator.Values.Contains(true);
			var keyframesList = animator.ReadonlyKeys;
			var keyframesCount = keyframesList.Count;
			if (keyframesCount < 2)
				return;

			// With two keys there is one straight line facing from the first position to the
			// second, plus one raw section.
			if (keyframesCount == 2)
			{
				var begin = keyframesList[0];
				var end = keyframesList[1];
				var beginTime = AnimationUtils.FramesToSeconds(begin.Frame);
				var endTime = AnimationUtils.FramesToSeconds(end.Frame);

				if (anySection)
				{
					float angle = begin.Value.GetRotationForDirection(end.Value, IsometricMath.DefaultScreenToWorldProjection);

					waySections = new[] { new LineSection(beginTime, endTime, angle) };
				}

				float distance = begin.Value.GetDistanceForDirection(end.Value, IsometricMath.DefaultScreenToWorldProjection);

				rawSections = new[] { new RawSection(distance, beginTime, endTime) };

				return;
			}

			if (anySection)
			{
				var beforeValue = AnimatorPropertyGetter.Create<float>(target, timeBeforeAnimatorName, animationId);
				var afterValue = AnimatorPropertyGetter.Create<float>(target, timeAfterAnimatorName, animationId);
				var waySectionsList = new List<WaySection>(2 * (keyframesCount - 1));
				var begin = keyframesList[0];
				Keyframe<Vector2> end = null;
				var timeBegin = AnimationUtils.FramesToSeconds(begin.Frame);
				var prevIntervalAngle = 0.0f;

				for (int i = 1; i < keyframesCount - 1; ++i)
				{
					var curr = keyframesList[i];
					end = keyframesList[i + 1];
					var timePivot = AnimationUtils.FramesToSeconds(curr.Frame);
					var timeEnd = AnimationUtils.FramesToSeconds(end.Frame);
					float angle;
					// Two keys at nearly the same position have no direction, so the previous
					// angle is reused. Before any angle is known, that value is 0.
					if (begin.Value.EqualsApproximate(curr.Value))
					{
						angle = prevIntervalAngle;
					}
					else
					{
						angle = begin.Value.GetRotationForDirection(curr.Value, IsometricMath.DefaultScreenToWorldProjection);
					}

					if (curr.Value.EqualsApproximate(end.Value))
					{
						prevIntervalAngle = angle;
					}
					else
					{
						prevIntervalAngle = curr.Value.GetRotationForDirection(end.Value, IsometricMath.DefaultScreenToWorldProjection);
					}

					var tempTimeBegin = timePivot - beforeValue.GetValue(timePivot);
					// If the before-window reaches back past the current start, no line is added
					// and the arc starts at timeBegin.
					if (tempTimeBegin > timeBegin)
					{
						waySectionsList.Add(new LineSection(timeBegin, tempTimeBegin, angle));
						timeBegin = tempTimeBegin;
					}

					var tempTimeEnd = Math.Min(timeEnd, timePivot + afterValue.GetValue(timePivot));
					// An arc of zero length is skipped.
					if (!timeBegin.EqualsApproximate(tempTimeEnd))
					{
						waySectionsList.Add(new ArcSection(timeBegin, tempTimeEnd, angle, prevIntervalAngle));
						timeBegin = tempTimeEnd;
					}

					begin = curr;
				}

				// With three or more keys the loop ran at least once, so end is the last keyframe.
				var timeEnd2 = AnimationUtils.FramesToSeconds(end.Frame);
				waySectionsList.Add(new LineSection(timeBegin, timeEnd2, prevIntervalAngle));
				waySectionsList.TrimExcess();
				waySections = waySectionsList;
			}

			// Built whether or not rotation is enabled. Each section runs from one key to the
			// next, so consecutive sections leave no gaps.
			rawSections = new List<RawSection>(2 * (keyframesCount - 1));
			var previousKeyframe = keyframesList[0];
			var prevTime = AnimationUtils.FramesToSeconds(previousKeyframe.Frame);
			for (int i = 1; i < keyframesCount; ++i)
			{
				var curr = keyframesList[i];
				var currTime = AnimationUtils.FramesToSeconds(curr.Frame);
				float distance = previousKeyframe.Value.GetDistanceForDirection(curr.Value, IsometricMath.DefaultScreenToWorldProjection);
				rawSections.Add(new RawSection(distance, prevTime, currTime));
				prevTime = currTime;
				previousKeyframe = curr;
			}
		}

		private abstract class WaySection : IComparable<double>
		{
			protected readonly double BeginTime, EndTime;

			public abstract float GetAngle(double time);
		
			protected WaySection(double beginTime, double endTime)
			{
				BeginTime = beginTime;
				EndTime = endTime;
			}

			/// <summary>
			/// Returns 1 when the time is before the section, -1 when it is at or after the end,
			/// and 0 inside [BeginTime, EndTime).
			/// </summary>
			public int CompareTo(double time) =>
				time < BeginTime
					? 1
					: time >= EndTime
						? -1
						: 0;
		}

		private class LineSection : WaySection
		{
			private readonly float angle;

			public LineSection(double beginTime, double endTime, float angle)
				: base(beginTime, endTime)
			{
				this.angle = angle;
			}

			public override float GetAngle(double time) => angle;
		}

		private class ArcSection : WaySection
		{
			private readonly float beginAngle, endAngle;

			public ArcSection(double beginTime, double endTime, float beginAngle, float endAngle)
				: base(beginTime, endTime)
			{
				this.beginAngle = beginAngle;
				this.endAngle = endAngle;
			}

			/// <summary>
			/// Wrap180 picks the shorter turn. From 170 to -170 the raw difference -340 wraps to
			/// 20, so halfway through the arc the angle is 180.
			/// </summary>
			public override float GetAngle(double time) => 
				beginAngle + (Mathf.Wrap180(endAngle - beginAngle) * (float)((time - BeginTime) / (EndTime - BeginTime)));
		}

		private class RawSection : WaySection
		{
			private readonly float pathLength;

			public RawSection(float pathLength, double beginTime, double endTime)
				: base(beginTime, endTime)
			{
				this.pathLength = pathLength;
			}

			/// <summary>
			/// Path length divided by speed gives seconds, which are then converted to frames. For
			/// example, length 100 at speed 50 gives 2 seconds.
			/// </summary>
			public int GetRecommendedPathFrames(float moveSpeed) => AnimationUtils.SecondsToFrames(pathLength / moveSpeed);

			/// <summary>
			/// Raw sections are used only for timing, so their angle is a fixed 0.
			/// </summary>
			public override float GetAngle(double time) => 0.0f;
		}
	}
}
