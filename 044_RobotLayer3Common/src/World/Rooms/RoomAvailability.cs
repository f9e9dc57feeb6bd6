/*
 * Whether a room can be used: unavailable or available.
 */
namespace Robot.Layer3.Common.World.Rooms
{
	public enum RoomAvailability
	{
		Unavailable,
		Available,
	}
}
