using Match3.Game.Mechanics.CellMechanic;

namespace Match3.Game
{
	/// <summary>
	/// Represents a cell content hit handler.
	/// </summary>
	/// <param name="sender">Sender.</param>
	/// <param name="hit">Hit.</param>
	/// <returns>True if content accepts the hit, false one otherwise.</returns>
	public delegate bool CellContentHitHandler(
		ICellContent sender, CellContentHit hit);
}
