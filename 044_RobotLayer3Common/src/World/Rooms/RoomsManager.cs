/*
 * Single global registry of RoomWidgets keyed by room id. Instance stays null until Activate
 * installs it with the room data provider, and a second Activate throws. Each widget's
 * availability is taken from two lock sets, the unavailable one winning, and otherwise from the
 * provider. Subscriptions are forwarded to the same provider.
 */
using Cyvinix.Core1.Common.Registrator;
using Cyvinix.Core1.Common.Utils;
using System;

namespace Robot.Layer3.Common.World.Rooms
{
    public class RoomsManager : SubscribableGroupRegistrator<string, RoomWidget>
    {
        public static RoomsManager Instance { get; private set; }

        public readonly LockHelper<string> RoomsAvailableLocks;
        public readonly LockHelper<string> RoomsUnavailableLocks;
        private IRoomDataProvider dataProvider;

        private RoomsManager()
        {
            // Both delegates handed to each LockHelper do the same thing: re-run OnFillValue for
            // every widget registered under that room id, so any lock change refreshes the room.
            RoomsAvailableLocks = new LockHelper<string>(
                room => ProcessValue(room, widget => OnFillValue(room, widget)),
                room => ProcessValue(room, widget => OnFillValue(room, widget))
            );
            RoomsUnavailableLocks = new LockHelper<string>(
                room => ProcessValue(room, widget => OnFillValue(room, widget)),
                room => ProcessValue(room, widget => OnFillValue(room, widget))
            );
        }

        protected override void OnSubscribe(string roomId, Action<string> actionToSubscribe)
        {
            dataProvider.Subscribe(roomId, actionToSubscribe);
        }

        protected override void OnUnsubscribe(string roomId, Action<string> actionToUnsubscribe)
        {
            dataProvider.Unsubscribe(roomId, actionToUnsubscribe);
        }

        protected override void OnFillValue(string roomId, RoomWidget room)
        {
            RoomAvailability roomAvailability;
            // Unavailable is checked first, so a room locked both ways ends up Unavailable.
            if (RoomsUnavailableLocks.IsLocked(roomId))
            {
                roomAvailability = RoomAvailability.Unavailable;
            }
            else if (RoomsAvailableLocks.IsLocked(roomId))
            {
                roomAvailability = RoomAvailability.Available;
            }
            else
            {
                // The provider decides only when neither lock set holds this room.
                roomAvailability = dataProvider.GetRoomAvailability(roomId);
            }

            room.FillState(roomAvailability);
        }

        public static void Activate(IRoomDataProvider roomDataProvider)
        {
            if (Instance != null)
            {
                throw new InvalidOperationException("RoomsManager already activated");
            }
            // The data provider is set in the initializer, before Instance is published.
            Instance = new RoomsManager { dataProvider = roomDataProvider };
        }
    }
}
