/*
 * Room availability lookup by id, with per-room subscribe and unsubscribe for changes.
 */
using System;

namespace Robot.Layer3.Common.World.Rooms
{
	public interface IRoomDataProvider
	{
		RoomAvailability GetRoomAvailability(string roomId);

		void Subscribe(string roomId, Action<string> onRoomChanged);

		void Unsubscribe(string roomId, Action<string> onRoomChanged);
	}
}
