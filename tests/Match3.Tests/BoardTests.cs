using System.Collections.Generic;
using System.IO;
using Lime;
using Match3.Game;
using Xunit;

namespace Match3.Tests
{
	public class BoardTests
	{
		private static LogicBoard LoadSmallLevel()
		{
			TestEnvironment.Install();
			var board = new LogicBoard(1);
			board.LoadFromString(File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "Data", "SmallLevel.txt")));
			return board;
		}

		private static List<(IntVector2, IntVector2)> FindMatches(LogicBoard board)
		{
			var matches = new List<(IntVector2, IntVector2)>();
			new MatchProcessor(board).FindMatches((lt, rb) => matches.Add((lt, rb)));
			return matches;
		}

		[Fact]
		public void SmallLevelLoadsWithItsMarblesAndHoles()
		{
			var board = LoadSmallLevel();

			// A level smaller than the game's 9x9 board stands in its top left corner.
			Assert.Equal(9, board.Width);
			Assert.Equal(9, board.Height);
			Assert.Equal(ItemKind.ItemMarble1, board.GetCell(0, 0).Item.kind);
			Assert.Equal(ItemKind.ItemMarble2, board.GetCell(3, 0).Item.kind);
			Assert.Equal(ItemKind.ItemMarble4, board.GetCell(2, 1).Item.kind);
			Assert.Equal(16, board.NumCells());
		}

		[Fact]
		public void ThreeInARowIsTheOnlyMatchUntilItIsBroken()
		{
			var board = LoadSmallLevel();

			Assert.Equal(new[] { (new IntVector2(0, 0), new IntVector2(2, 0)) }, FindMatches(board));

			// A swap of the row's end with the marble below breaks the row and makes no new line.
			Board.SwapItems(board.GetCell(2, 0), board.GetCell(2, 1));
			Assert.Empty(FindMatches(board));

			// Three of a kind in a column match too, as do four in a 2x2 square.
			board.GetCell(0, 1).Item.kind = ItemKind.ItemMarble1;
			board.GetCell(0, 2).Item.kind = ItemKind.ItemMarble1;
			board.GetCell(1, 1).Item.kind = ItemKind.ItemMarble1;
			var matches = FindMatches(board);
			Assert.Contains((new IntVector2(0, 0), new IntVector2(0, 2)), matches);
			Assert.Contains((new IntVector2(0, 0), new IntVector2(1, 1)), matches);
		}
	}
}
