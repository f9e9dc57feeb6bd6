/*
 * Walker status: idle, moving or waiting, with Idle as the default zero value.
 */
namespace Match3.Game.Mechanics
{
	public enum WalkerState
	{
		Idle,
		Moving,
		Waiting
	}
}
