/*
 * Maps an enum of logical states to marker ids on one animation of an owner node, which is held
 * through a weak reference so the helper does not keep it alive. Each call resolves the owner and
 * the selected animation, then forwards run, stop and query requests to the node's animation
 * extensions with a direct search. The Tangerine list methods produce label/value pairs of the
 * owner's animation ids and of the selected animation's marker ids.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.Extensions;
using Lime;

namespace Cyvinix.Core1.Common.Utils
{
	public class SelectAnimationsHelper<E> where E : Enum
	{
		/// <summary>
		/// Display name for the animation whose Id is null; AnimationId maps it back to null.
		/// </summary>
		private const string LegacyAnimationId = "Primary";

		private WeakReference<Node> owner;
		private string displayAnimationId;
		private readonly Dictionary<E, string> markersId;
		private readonly bool legacyIgnored;
		/// <summary>
		/// Extra marker ids that TangerineListMarkerIds offers ahead of the animation's own
		/// markers; may be null.
		/// </summary>
		private readonly string[] extMarkerIds;

		public string DisplayAnimationId { get => displayAnimationId; set => displayAnimationId = value; }
		/// <summary>
		/// Maps the display id to the id used for lookup: null or "Primary" become null, which
		/// stands for the animation without an Id; any other string, including the empty one,
		/// passes through.
		/// </summary>
		public string AnimationId => displayAnimationId is not null && displayAnimationId != LegacyAnimationId ? displayAnimationId : null;

		/// <summary>
		/// Uses an empty animation id, so HasAnimation is false until DisplayAnimationId is
		/// changed; the unnamed animation stays listed.
		/// </summary>
		public SelectAnimationsHelper(Node owner, params (E type, string markerId)[] markers)
			: this(owner, false, "", markers)
		{

		}

		/// <summary>
		/// This and the next constructor pass legacyIgnored true, so the animation with a null Id
		/// is left out of TangerineListAnimationIds.
		/// </summary>
		public SelectAnimationsHelper(Node owner, string animationId, params (E type, string markerId)[] markers)
			: this(owner, true, animationId, markers)
		{

		}
		public SelectAnimationsHelper(Node owner, string animationId, string[] addMarkerIds, params (E type, string markerId)[] markers)
			: this(owner, true, animationId, addMarkerIds, markers)
		{

		}

		public SelectAnimationsHelper(Node owner, bool legacyIgnored, string animationId, params (E type, string markerId)[] markers)
			: this(owner, legacyIgnored, animationId, null, markers)
		{
		}

		public SelectAnimationsHelper(Node owner, bool legacyIgnored, string animationId, string[] extMarkerIds, params (E type, string markerId)[] markers)
		{
			this.legacyIgnored = legacyIgnored;
			this.extMarkerIds = extMarkerIds;
			// A null id is stored as "Primary", which selects the animation without an Id.
			displayAnimationId = animationId ?? LegacyAnimationId;
			markersId = new Dictionary<E, string>();
			if (markers is not null)
			{
				foreach (var tuple in markers)
				{
					var (type, markerId) = tuple;
					// A later tuple with the same enum value overwrites the earlier one.
					markersId[type] = markerId;
				}
			}
			this.OnOwnerChanged(owner);
		}

		/// <summary>
		/// Replaces the weak reference, so the helper can be pointed at another node.
		/// </summary>
		public void OnOwnerChanged(Node owner) => this.owner = owner is null ? null : new WeakReference<Node>(owner);

		public string GetMarkerId(E type)
		{
			markersId.TryGetValue(type, out var markerId);
			return markerId;
		}

		public void SetMarkerId(E type, string markerId) => markersId[type] = markerId;

		public bool TryChangeDisplayAnimationId(string displayAnimationId)
		{
			if (this.displayAnimationId == displayAnimationId)
				return false;

			this.displayAnimationId = displayAnimationId;
			return true;
		}

		public bool TryChangeMarkerId(E type, string markerId)
		{
			if (markersId.TryGetValue(type, out var oldValue) && oldValue == markerId)
				return false;

			markersId[type] = markerId;
			return true;
		}

		public IEnumerable<(string label, object value)> TangerineListAnimationIds()
		{
			// The first entry is always an empty choice, even when there is no owner or it has
			// been collected.
			yield return ("", "");

			if (owner is not null)
			{
				if (!owner.TryGetTarget(out var node))
					yield break;

				foreach (var anim in node.Animations)
				{
					// The unnamed animation appears as "Primary" unless legacyIgnored is set; ids
					// that are empty or whitespace are skipped.
					if (anim.Id is null && !legacyIgnored)
						yield return (LegacyAnimationId, LegacyAnimationId);
					else if (!string.IsNullOrWhiteSpace(anim.Id))
						yield return (anim.Id, anim.Id);
				}
			}
		}

		public IEnumerable<(string label, object value)> TangerineListMarkerIds(bool includeEmptyMarker = false)
		{
			if (includeEmptyMarker)
				yield return ("", "");
			
			if (owner is not null && owner.TryGetTarget(out var node))
			{
				// If the selected animation is not found, only the optional empty entry is
				// produced, not even the extra ids.
				if (!node.Animations.TryFind(AnimationId, out var animation))
					yield break;

				if (extMarkerIds is not null)
					foreach (var additionalMarkerId in extMarkerIds)
						yield return (additionalMarkerId, additionalMarkerId);
				
				foreach (var marker in animation.Markers)
				{
					if (!string.IsNullOrEmpty(marker.Id))
						yield return (marker.Id, marker.Id);
				}
			}
		}

		/// <summary>
		/// Returns false when there is no selected animation, the owner node has been collected, or
		/// the animation is not found; otherwise it passes the callback to the animation and
		/// returns true.
		/// </summary>
		public bool ScheduleAssuredStopped(Action onStopped, bool immediatelyInvokeIfStopped = true)
		{
			if (!HasAnimation())
				return false;
			
			owner.TryGetTarget(out var node);
			if (node is null)
				return false;
			
			if (!node.Animations.TryFind(AnimationId, out var animation))
				return false;
			
			animation.ScheduleAssuredStopped(onStopped, immediatelyInvokeIfStopped);
			return true;
		}

		public bool TryRunAnimation(
			E type,
			AnimationExtensions.StartMode startMode = AnimationExtensions.StartMode.Always,
			float progress = 0,
			AnimationExtensions.TriggersInvocationMode invocationMode = AnimationExtensions.TriggersInvocationMode.InvokeAlways,
			double timeCorrection = 0d)
		{
			// An enum value with no marker, or with an empty one, runs nothing and returns false.
			var markerId = GetMarkerId(type);
			if (string.IsNullOrEmpty(markerId))
				return false;

			return TryRunAnimation(markerId, startMode, progress, invocationMode, timeCorrection);
		}

		public bool TryRunAnimation(
			string customMarkerId,
			AnimationExtensions.StartMode startMode = AnimationExtensions.StartMode.Always,
			float progress = 0,
			AnimationExtensions.TriggersInvocationMode invocationMode = AnimationExtensions.TriggersInvocationMode.InvokeAlways,
			double timeCorrection = 0d)
		{
			// Checks go from the selected animation to the live owner to the marker; any failure
			// returns false without touching the node.
			if (!HasAnimation())
				return false;
			
			owner.TryGetTarget(out var node);
			if (node is null)
				return false;
			
			if (customMarkerId is null)
				return false;

			return node.TryRunAnimation(customMarkerId, AnimationId, startMode, progress, invocationMode, AnimationExtensions.SearchType.Direct, timeCorrection);
		}
		
		public bool TryRunContinuousAnimation(
			E type,
			AnimationExtensions.StartMode startMode = AnimationExtensions.StartMode.Always,
			float progress = 0,
			AnimationExtensions.TriggersInvocationMode invocationMode = AnimationExtensions.TriggersInvocationMode.InvokeAlways,
			double timeCorrection = 0d)
		{
			var markerId = GetMarkerId(type);
			if (string.IsNullOrEmpty(markerId))
				return false;

			return TryRunContinuousAnimation(markerId, startMode, progress, invocationMode, timeCorrection);
		}

		public bool TryRunContinuousAnimation(
			string customMarkerId,
			AnimationExtensions.StartMode startMode = AnimationExtensions.StartMode.Always,
			float progress = 0,
			AnimationExtensions.TriggersInvocationMode invocationMode = AnimationExtensions.TriggersInvocationMode.InvokeAlways,
			double timeCorrection = 0d)
		{
			if (!HasAnimation())
				return false;
			
			owner.TryGetTarget(out var node);
			if (node is null)
				return false;
			
			if (customMarkerId is null)
				return false;

			return node.TryRunContinuousAnimation(customMarkerId, AnimationId, startMode, progress, invocationMode, AnimationExtensions.SearchType.Direct, timeCorrection);
		}

		/// <summary>
		/// True for any id except the empty string, including null; for example, a helper built
		/// with the first constructor has AnimationId "" and every run method returns false.
		/// </summary>
		public bool HasAnimation() => AnimationId != "";

		public bool IsRunning()
		{
			if (!HasAnimation())
				return false;
			
			owner.TryGetTarget(out var node);
			if (node is null)
				return false;
			
			return node.IsAnimationRunning(AnimationId, AnimationExtensions.SearchType.Direct);
		}

		public void Stop()
		{
			if (!HasAnimation())
				return;
			
			owner.TryGetTarget(out var node);
			node?.StopAnimation(AnimationId, AnimationExtensions.SearchType.Direct);
		}

		/// <summary>
		/// Null means there was nothing to ask: either no animation is selected or the owner was
		/// collected.
		/// </summary>
		public bool? IsMarkerAdvanced(E marker)
		{
			if (!HasAnimation())
				return null;
			
			owner.TryGetTarget(out var node);
			if (node is null)
				return null;
			
			return node.IsMarkerAdvanced(AnimationId, GetMarkerId(marker), AnimationExtensions.SearchType.Direct);
		}
	}
}
