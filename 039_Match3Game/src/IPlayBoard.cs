/*
 * Minimal board view exposing only whether play is paused.
 */
namespace Match3.Game
{
	public interface IPlayBoard
	{
		bool IsPaused { get; }
	}
}
