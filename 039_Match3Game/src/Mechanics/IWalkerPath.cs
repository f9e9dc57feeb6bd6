/*
 * Path cell with entry and exit directions and an order, notified as a walker enters or leaves.
 */
namespace Match3.Game.Mechanics
{
	public interface IWalkerPath : IMechanic
	{
		Direction From { get; }
		Direction To { get; }
		int Order { get; }

		void WalkerEnter();
		void WalkerLeave();
	}
}
