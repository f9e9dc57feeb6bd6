/*
 * Gives linked mechanics the board size through a single query.
 */
using Lime;

namespace Match3.Game.Common
{
	public interface ILinkerResolver
	{
		Size GetBoardSize();
	}
}
