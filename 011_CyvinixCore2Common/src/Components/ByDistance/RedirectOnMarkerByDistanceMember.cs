/*
 * Redirects an owner's animation when a checkpoint marker fires. On fill it subscribes to every
 * marker in the selected animation whose id equals CheckPointMarkerId, and on a hit it runs the
 * marker chosen from the widget's size. Subscribed markers are tracked so that cleanup can detach
 * them, and each fill cleans up first so handlers are not added twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lime;
using Yuzu;
using Cyvinix.Core1.Common.Extensions;

namespace Cyvinix.Core2.Common.Components.ByDistance
{
	public class RedirectOnMarkerByDistanceMember : BaseByDistanceMultiComponentMember
	{
		private string checkPointMarkerId;

		private readonly List<Marker> subscribedMarkers = new List<Marker>();

		protected override void OnFillState(bool animated)
		{
			OnCleanState();

			// Nothing is subscribed when there is no checkpoint id or the selected animation isn't
			// found on the owner.
			if (string.IsNullOrEmpty(CheckPointMarkerId) ||
			    !GetNodeOwner().Animations.TryFind(selectAnimationsHelper.AnimationId, out Animation targetAnimation))
			{
				return;
			}
			foreach (var marker in targetAnimation.Markers.Where(marker => marker.Id == CheckPointMarkerId))
			{
				marker.CustomAction += OnCheckpoint;
				subscribedMarkers.Add(marker);
			}
		}

		protected override void OnCleanState()
		{
			foreach (var marker in subscribedMarkers)
			{
				if (marker.CustomAction != null)
				{
					marker.CustomAction -= OnCheckpoint;
				}
			}
			subscribedMarkers.Clear();
		}

		private void OnCheckpoint()
		{
			// An empty result means there is no usable size or numeric marker, so playback
			// continues unchanged.
			var appropriateMarker = FindAppropriateMarker(out var size);
			if (string.IsNullOrEmpty(appropriateMarker))
			{
				return;
			}

			GetNodeOwner().TryRunAnimation(appropriateMarker, selectAnimationsHelper.AnimationId);
		}

		[YuzuMember]
		[TangerineDropDownListPropertyEditor("TangerineListMarkerIds")]
		[TangerineTooltip("Маркер, после которого запускаем нужный нам маркер.\n\nThe marker after which we start the marker we need.")]
		public string CheckPointMarkerId
		{
			get => checkPointMarkerId;
			[Obsolete("Yuzu Only")]
			set
			{
				// Assigning the same id does not trigger a refill.
				if (checkPointMarkerId != value)
				{
					checkPointMarkerId = value;
					OnModelChanged();
				}
			}
		}

		public IEnumerable<(string id, object ivar)> TangerineListMarkerIds() => selectAnimationsHelper.TangerineListMarkerIds(false);
	}
}
