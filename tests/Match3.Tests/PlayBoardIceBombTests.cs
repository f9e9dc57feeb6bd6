using Lime;
using Match3.Game;
using Xunit;

namespace Match3.Tests
{
	public partial class PlayBoardTests
	{
		[Fact(Timeout = 30000)]
		public async System.Threading.Tasks.Task AnIceBombWhoseTurnsRunOutFreezesTheCellsAroundItAndTheTurnEnds()
		{
			// The board runs off the test's own thread, so a board that never settles fails the
			// test by its timeout.
			await System.Threading.Tasks.Task.Yield();
			var level = new Level("IceBombLevel.txt");
			level.Frames();
			var bomb = level.Board.GetCell(1, 1).Item;
			Assert.True(bomb.iceBomb);

			// The swap that lines up the bottom row is the ice bomb's last turn: its column falls two
			// cells, and once the board is still the bomb freezes the cells around it.
			level.Swipe(new IntVector2(2, 3), new IntVector2(3, 3));
			level.Frames();

			Assert.Same(bomb, level.Board.GetCell(1, 3).Item);
			var around = new[] { new IntVector2(0, 2), new IntVector2(1, 2), new IntVector2(2, 2), new IntVector2(0, 3), new IntVector2(2, 3) };
			Assert.All(around, c => Assert.Equal(CellBlocker.IceCube3, level.Board.GetCell(c).blocked));
			Assert.Equal(1, level.Board.TurnsMade);
		}
	}
}
