using System;
using System.IO;
using System.Linq;
using System.Threading;
using Lime;
using Match3.Game;
using Match3.Game.Common.Components.PowerUps;
using Xunit;

namespace Match3.Tests
{
	/// <summary>
	/// The board rules of a played level: the level's board is made as the level's host makes it and
	/// driven by frames, the player's touches passed through the window's input.
	/// </summary>
	public partial class PlayBoardTests
	{
		private class Level
		{
			public readonly PlayBoard Board;
			private readonly Window window = new Window();

			public Level(string file)
			{
				Application.MainThread = Thread.CurrentThread;
				TestEnvironment.Install();
				var info = new LevelInfo();
				using (var reader = new StreamReader(Path.Combine(AppContext.BaseDirectory, "Data", file))) {
					info.LoadLevel(reader);
				}
				info.OnLoad();
				Board = Match3GlobalEnvironment.Instance.BoardProvider.GetBoard<PlayBoard>(info, 1, b => {
					b.EnableTestMode();
					b.SetAllowedItems(info.items);
				}, true);
				Board.MaxSwappingPairs = info.turnLimit;
				var frame = new Frame();
				Board.Attach(frame);
				Window.Current = window;
				window.Updating += frame.Update;
			}

			public void Frames(int count = 120)
			{
				for (var i = 0; i < count; i++)
					window.ProcessFrame(1 / 60f);
			}

			private Vector2 At(IntVector2 cell) => Board.Frame.LocalToWorldTransform.TransformVector(Board.CellCenter(cell));

			/// <summary>A finger down on one cell, moved to another, lifted.</summary>
			public void Swipe(IntVector2 from, IntVector2 to)
			{
				window.Input.MousePosition = At(from);
				window.Input.SetMousePressed(true);
				Frames(1);
				window.Input.MousePosition = At(to);
				Frames(1);
				window.Input.SetMousePressed(false);
				Frames();
			}

			public void Tap(IntVector2 cell) => Swipe(cell, cell);

			public Item[,] Items()
			{
				var items = new Item[Board.Width, Board.Height];
				for (var x = 0; x < Board.Width; x++)
					for (var y = 0; y < Board.Height; y++)
						items[x, y] = Board.GetCell(x, y)?.Item;
				return items;
			}
		}

		private static readonly IntVector2[] AllCells =
			Enumerable.Range(0, 16).Select(i => new IntVector2(i % 4, i / 4)).ToArray();

		/// <summary>Every cell of the 4x4 level holds a settled item.</summary>
		private static void AssertSettledAndFull(PlayBoard board)
		{
			Assert.All(AllCells, c => {
				Assert.NotNull(board.GetCell(c).Item);
				Assert.Equal(CellState.Idle, board.GetCell(c).state);
			});
		}

		[Fact]
		public void SwapThatMatchesClearsTheLineThenItemsFallAndRefillAndAFallThatMatchesClearsToo()
		{
			var level = new Level("SwapLevel.txt");
			level.Frames();
			var before = level.Items();

			// The bottom row's third marble to the right: three of marble 1 in a row. Once they go,
			// the three columns fall by one and bring three of marble 3 into the bottom row.
			level.Swipe(new IntVector2(2, 3), new IntVector2(3, 3));

			var after = level.Items();
			var cleared = new[] { before[0, 3], before[1, 3], before[3, 3], before[1, 2], before[2, 2], before[2, 3] };
			Assert.All(cleared, item => Assert.DoesNotContain(item, after.Cast<Item>()));
			// The first column fell one cell, the second two: once for each match.
			Assert.Same(before[0, 2], after[0, 3]);
			Assert.Same(before[1, 0], after[1, 2]);
			AssertSettledAndFull(level.Board);
			Assert.Equal(1, level.Board.TurnsMade);
		}

		[Fact]
		public void FourInARowLeaveALineBonusAtTheSwappedCellThatFiresWhenSwappedAndClearsTheColumnItComesInto()
		{
			var level = new Level("LineLevel.txt");
			level.Frames();

			level.Swipe(new IntVector2(2, 2), new IntVector2(2, 3));

			Assert.Equal(ItemKind.VerticalBomb, level.Board.GetCell(2, 3).Item.kind);
			Assert.Equal(1, level.Board.TurnsMade);
			AssertSettledAndFull(level.Board);
			var before = level.Items();

			// The line bonus swapped to its left fires there, a move: the column it came into clears,
			// the bonus with it, and the marble it swapped with stays in its place.
			level.Swipe(new IntVector2(2, 3), new IntVector2(1, 3));

			var after = level.Items();
			Assert.All(new[] { before[1, 0], before[1, 1], before[1, 2], before[2, 3] }, item => Assert.DoesNotContain(item, after.Cast<Item>()));
			Assert.Same(before[1, 3], after[2, 3]);
			Assert.Equal(2, level.Board.TurnsMade);
			AssertSettledAndFull(level.Board);
		}

		[Fact]
		public void AnAreaBombSwappedWithANeighbourFiresAndClearsTheCellsAroundIt()
		{
			var level = new Level("BombLevel.txt");
			level.Frames();
			var before = level.Items();
			Assert.Equal(ItemKind.AreaBomb, before[1, 1].kind);

			// The bomb swapped to its right explodes there, a move: that cell and its neighbours clear.
			level.Swipe(new IntVector2(1, 1), new IntVector2(2, 1));
			level.Frames();

			var after = level.Items();
			var cleared = new[] { before[1, 1], before[2, 0], before[2, 1], before[2, 2], before[3, 1] };
			Assert.All(cleared, item => Assert.DoesNotContain(item, after.Cast<Item>()));
			Assert.Equal(1, level.Board.TurnsMade);
			AssertSettledAndFull(level.Board);
		}

		[Fact]
		public void SwapThatMakesNoMatchGoesBackAndSpendsNoMove()
		{
			var level = new Level("SwapLevel.txt");
			level.Frames();
			var before = level.Items();

			level.Swipe(new IntVector2(0, 0), new IntVector2(1, 0));

			Assert.Equal(before, level.Items());
			Assert.Equal(0, level.Board.TurnsMade);
			AssertSettledAndFull(level.Board);
		}

		[Fact]
		public void CellsThatAreNotNeighboursAreNotSwapped()
		{
			var level = new Level("SwapLevel.txt");
			level.Frames();
			var before = level.Items();

			// A swipe from the bottom row's third marble to its diagonal neighbour, and a tap on it
			// and then on the first: a swap of it with its right neighbour or with the first would
			// make a line of marble 1.
			level.Swipe(new IntVector2(2, 3), new IntVector2(3, 2));
			level.Tap(new IntVector2(2, 3));
			level.Tap(new IntVector2(0, 3));

			Assert.Equal(before, level.Items());
			Assert.Equal(0, level.Board.TurnsMade);
		}

		[Fact]
		public void HammerClearsTheCellItIsUsedOn()
		{
			var level = new Level("SwapLevel.txt");
			level.Frames();
			var before = level.Items();
			var hammer = new Hammer(Match3GlobalEnvironment.Instance.PowerUpsConfig.PowerUpsSettings.Hammer, level.Board);

			Assert.True(level.Board.TogglePowerUpMode(hammer));
			level.Tap(new IntVector2(3, 3));

			var after = level.Items();
			Assert.DoesNotContain(before[3, 3], after.Cast<Item>());
			// The column above fell into the cell and a new item came in at the top.
			Assert.Same(before[3, 2], after[3, 3]);
			Assert.Same(before[3, 0], after[3, 1]);
			AssertSettledAndFull(level.Board);
		}
	}
}
