/*
 * Selection state for pre-level match-3 boosters, read and written per booster type.
 */
namespace Robot.Layer3.Common.Player
{
	public interface IMatch3PrelevelBoosterItemsContext
	{
		public bool IsSelected(Match3Game.Match3PrelevelBoosterType boosterType);

		public void SetSelected(Match3Game.Match3PrelevelBoosterType boosterType, bool selected);
	}
}
