namespace Match3.Game
{
	/// <summary>
	/// Names the states a board cell moves through, from idle to falling, swapping, match testing
	/// and dying.
	/// </summary>
	public enum CellState
	{
		Idle,
		Falling,
		Landed,
		SwappingForward,
		SwappedForward,
		TestingForMatch,
		SwappingBackward,
		SwappedBackward,
		Dying,
		DyingSpecial,
		DyingSpiral,
		FlyingTo,
		LockedByPowerUp,
		LockedByFlash,
	}
}
