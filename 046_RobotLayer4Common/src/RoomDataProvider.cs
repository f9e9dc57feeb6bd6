using System;
using Cyvinix.Core1.Common.Utils;
using Robot.Layer3.Common.QuestSystem;
using Robot.Layer3.Common.World.Rooms;
using RoomAvailability = Robot.Layer3.Common.World.Rooms.RoomAvailability;

namespace Robot.Layer4.Common
{
	public class RoomDataProvider : IRoomDataProvider
	{
		private readonly SubscriptionHelper<string> roomChanged;
		private readonly LegacySubscriptionHelperAdapter<string> roomLegacySubscriptionHelperAdapter;
		private bool isAllAvailable;

		public bool IsAllAvailable {
			get => isAllAvailable;
			set {
				// Setting the same value again sends no notification.
				if (isAllAvailable == value) {
					return;
				}

				isAllAvailable = value;
				// Notifies every room subscriber, because the override changes availability for
				// all rooms at once.
				roomChanged.NotifyAll();
			}
		}

		public RoomDataProvider()
		{
			// Please increase maxPendingCount if one worlds contains many parts (ex. Orchard)
			roomChanged = new BasicSubscriptionHelper<string>(nameof(RoomDataProvider) + nameof(roomChanged));
			roomLegacySubscriptionHelperAdapter = new LegacySubscriptionHelperAdapter<string>(roomChanged);
		}

		/// <summary>
		/// Rooms open with quest progress, so every quest change is passed on to all room
		/// subscribers; the quest manager must be active.
		/// </summary>
		public void Activate()
		{
			QuestManager.Instance.Subscribe(roomChanged.NotifyAll);
		}

		public RoomAvailability GetRoomAvailability(string roomId)
		{
			// IsAllAvailable overrides quest progress; otherwise a room is open only when the
			// quest manager says so.
			if (!IsAllAvailable && !QuestManager.Instance.IsRoomAvailable(roomId)) {
				return RoomAvailability.Unavailable;
			}
				
			return RoomAvailability.Available;
		}

		public void Subscribe(string roomId, Action<string> onRoomChanged)
		{
			// Callbacks are keyed by room id, so Unsubscribe must pass the same id and delegate.
			roomLegacySubscriptionHelperAdapter.Subscribe(roomId, onRoomChanged);
		}

		public void Unsubscribe(string roomId, Action<string> onRoomChanged)
		{
			roomLegacySubscriptionHelperAdapter.Unsubscribe(roomId, onRoomChanged);
		}
	}
}
