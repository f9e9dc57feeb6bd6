/*
 * Generic base that runs a named owner animation from a chosen marker when a subclass calls
 * RunSelectedAnimation. ListAnimationIds and ListMarkerIds feed the editor drop-downs. Legacy
 * animations are listed under the name "Primary", and FixLegacyAnimationId turns that name back
 * into null for lookup.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.CitronLifeCycle;
using JetBrains.Annotations;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.Components
{
	/// <summary>
	/// Компонент запускает воспроизведение анимации с маркера markerId.
	/// </summary>
	public class RunAnimationComponent<C> : CitronComponent<C>
		where C: RunAnimationComponent<C>
	{
		[YuzuMember]
		public bool IsEnabled
		{
			get { return isEnabled; }
			[Obsolete("Yuzu Only")]
			set
			{
				isEnabled = value;
			}
		}
		private bool isEnabled;

		[YuzuMember]
		public RunAnimationOption IfAnimationRunning
		{
			get { return ifAnimationRunning; }
			[Obsolete("Yuzu Only")]
			set
			{
				ifAnimationRunning = value;
			}
		}
		private RunAnimationOption ifAnimationRunning;

		[YuzuMember]
		[TangerineDropDownListPropertyEditor(nameof(ListAnimationIds))]
		[TangerineOnPropertySet(nameof(OnAnimationIdChanged))]
		public string AnimationId
		{
			get { return animationId; }
			[Obsolete("Yuzu Only")]
			set
			{
				animationId = value;
			}
		}
		private string animationId;

		[YuzuMember]
		[TangerineDropDownListPropertyEditor(nameof(ListMarkerIds))]
		public string MarkerId
		{
			get { return markerId; }
			[Obsolete("Yuzu Only")]
			set
			{
				markerId = value;
			}
		}
		private string markerId;

		public RunAnimationComponent() : base()
		{
			// Defaults: enabled, and no restart of an animation that is already running.
			IsEnabled = true;
			IfAnimationRunning = RunAnimationOption.DoNotRun;
		}

		public IEnumerable<(string, object)> ListAnimationIds()
		{
			if (Owner == null) yield break;

			foreach (var animation in Owner.Animations)
			{
				if (animation.IsLegacy)
				{
					// Legacy animations are listed under the fixed name "Primary" in place of
					// their own Id.
					yield return (LegacyAnimationId, LegacyAnimationId);
				}
				else if (!string.IsNullOrWhiteSpace(animation.Id))
				{
					yield return (animation.Id, animation.Id);
				}
			}
		}

		public IEnumerable<(string, object)> ListMarkerIds()
		{
			if (Owner == null) yield break;
			if (AnimationId == null) yield break;
			// Returns nothing when the selected animation cannot be found. Markers with blank Ids
			// are skipped.
			if (!Owner.Animations.TryFind(FixLegacyAnimationId(AnimationId), out Animation animation))
				yield break;

			foreach (var marker in animation.Markers)
			{
				if (!string.IsNullOrWhiteSpace(marker.Id))
				{
					yield return (marker.Id, marker.Id);
				}
			}
		}

		protected virtual void RunSelectedAnimation()
		{
			if (!IsEnabled)
				return;
			if (Owner == null)
				return;
			if (AnimationId == null)
				return;
			if (MarkerId == null)
				return;
			if (!Owner.Animations.TryFind(FixLegacyAnimationId(AnimationId), out Animation animation))
				return;

			// Runs when the option is Restart, or when the animation is not running. Under
			// DoNotRun a running animation is left alone.
			if (IfAnimationRunning != RunAnimationOption.DoNotRun || !animation.IsRunning)
			{
				animation.Run(MarkerId);
			}
		}

		protected void OnAnimationIdChanged()
		{
		}

		private const string LegacyAnimationId = "Primary";
		/// <summary>
		/// Maps "Primary" to null so that TryFind receives null for the legacy entry. Callers check
		/// AnimationId for null first, because Equals would throw on a null receiver.
		/// </summary>
		private static string FixLegacyAnimationId(string animationId) =>
			animationId.Equals(LegacyAnimationId) ? null : animationId;

		public enum RunAnimationOption
		{
			DoNotRun = 0,
			Restart = 1,
		}
	}
}
