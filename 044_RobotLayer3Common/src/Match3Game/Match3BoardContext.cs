/*
 * Carries the game provider for a match-3 board; Default holds a null provider.
 */
using System.Runtime.CompilerServices;

namespace Robot.Layer3.Common.Match3Game
{
	public class Match3BoardContext
	{
		public readonly Match3GameProvider GameProvider;

		public static readonly Match3BoardContext Default = new Match3BoardContext(null);

		public Match3BoardContext(Match3GameProvider gameProvider)
		{
			GameProvider = gameProvider;
		}
	}
}
