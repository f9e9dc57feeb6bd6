namespace Match3.Game
{
	using System;
	using System.Linq;

	/// <summary>
	/// Board loader class, this class is designed for quickly starting the
	/// match3 in a modular test environment, please use the new format as soon
	/// as possible.
	/// </summary>
	public static class BoardLoader
	{
		/// <summary>
		/// Generate a Cell entity based on the input character.
		/// </summary>
		/// <param name="c">Character as palettes.</param>
		/// <param name="x">X index of board.</param>
		/// <param name="y">y index of board.</param>
		/// <returns>
		/// Return the Cell entity containing the item and suit spawning. The
		/// Cell position also filled with the x and y index.
		/// </returns>
		public static Cell CellFromCharacter(char c, int x, int y)
		{
			// A dot means no cell; CharacterFromCell turns null back into a dot.
			if (c == '.') {
				return null;
			}

			var cell = new Cell(x, y);
			// Despite the names, the first dimension is iterated as rows and the second as
			// columns, and every palette string is searched. The first match wins.
			var width = palettes.GetLength(0);
			var height = palettes.GetLength(1);
			for (var row = 0; row < width; row++) {
				for (var column = 0; column < height; column++) {
					var index = palettes[row, column].IndexOf(c);
					if (index >= 0) {
						// Position in a palette string encodes the content. Positions 1 to 11 map
						// directly to item kinds 1 to 11; 12, 19 and 20 map to special items; 21
						// and 22 map to waffle states. Other positions give a cell with no item.
						if (index > 0 && index < 12) {
							cell.Item = new Item()
							{
								kind = (ItemKind)(1 + index - 1),
								predefined = true,
							};
						}
						else if (index == 12) {
							cell.Item = new Item()
							{
								kind = ItemKind.ItemCornerstoneKind,
								predefined = true,
							};
						}
						else if (index == 19) {
							cell.Item = new Item()
							{
								kind = ItemKind.ItemFlashBombKind,
								predefined = true,
							};
						}
						else if (index == 20) {
							cell.Item = new Item()
							{
								kind = ItemKind.ItemRandom,
								predefined = true,
							};
						}
						else if (index == 21) {
							cell.blocked = CellBlocker.WaffleEmpty;
							cell.originallyBlocked = CellBlocker.Waffle1;
						}
						else if (index == 22) {
							cell.blocked = CellBlocker.Waffle1;
							cell.originallyBlocked = CellBlocker.Waffle1;
						}
						// A known character without item or waffle meaning, such as position 0,
						// still yields an empty cell.
						return cell;
					}
				}
			}
			return cell;
		}

		/// <summary>
		/// Generate the corresponding character from the Cell entity.
		/// </summary>
		/// <param name="cell">Cell entity.</param>
		/// <returns>Character of palettes from Cell entity.</returns>
		public static char CharacterFromCell(Cell cell)
		{
			if (cell == null) {
				return '.';
			}
			// Only palette [0,0] is used to write cells back, so this round-trips with
			// CellFromCharacter for that palette only.
			var row = 0;
			var column = 0;
			var index = 0;

			if (cell.Item == null) {
				if ((cell.waffle == null || cell.waffle.UsesOldFormat) &&
					cell.originallyBlocked == CellBlocker.Waffle1 &&
					cell.blocked == CellBlocker.WaffleEmpty)
				{
					index = 21;
				} else if ((cell.waffle == null || cell.waffle.UsesOldFormat) &&
					cell.originallyBlocked == CellBlocker.Waffle1 &&
					cell.blocked == CellBlocker.Waffle1)
				{
					index = 22;
				}
			}
			else if (cell.Item.kind == ItemKind.ItemCornerstoneKind) {
				index = 12;
			}
			else if (cell.Item.kind == ItemKind.ItemFlashBombKind) {
				index = 19;
			}
			else if (cell.Item.kind == ItemKind.ItemRandom) {
				index = 20;
			}
			else if (cell.Item.kind == ItemKind.ItemBlockerBombKind) {
				// A blocker bomb is written as its basis kind, so loading it back gives a plain
				// marble or random item, not the bomb.
				index = (cell.Item.blockerBombBasisItemKind == ItemKind.ItemRandom)
					? 20 : (int)cell.Item.blockerBombBasisItemKind - 1 + 1;
			}
			else if (cell.Item.IsMarble) {
				index = (int)cell.Item.kind - 1 + 1;
			}

			// Out-of-range positions fall back to position 0.
			if (index < 0 || index >= palettes[row, column].Length) {
				index = 0;
			}
			return palettes[row, column][index];
		}

		/// <summary>
		/// Result direction from Cell entity.
		/// </summary>
		/// <param name="cell">Cell entity.</param>
		/// <returns>Direction character.</returns>
		public static char FallDirectionFromCell(Cell cell)
		{
			// Null gives a blank; any other direction gives 'V'.
			switch (cell?.FallDirection) {
				case Direction.Down:
					return 'V';
				case Direction.Up:
					return '^';
				case Direction.Left:
					return '<';
				case Direction.Right:
					return '>';
				case null:
					break;
				default:
					return 'V';
			}
			return ' ';
		}

		/// <summary>
		/// Apply direction character to Cell entity.
		/// </summary>
		/// <param name="cell">Cell entity.</param>
		/// <param name="c">Direction character.</param>
		public static void ApplyExtraLayerToCell(Cell cell, char c)
		{
			if (cell == null) {
				return;
			}

			// Unknown characters leave the fall direction unchanged.
			switch (c) {
				case '<':
					cell.FallDirection = Direction.Left;
					break;
				case '>':
					cell.FallDirection = Direction.Right;
					break;
				case 'V':
					cell.FallDirection = Direction.Down;
					break;
				case '^':
					cell.FallDirection = Direction.Up;
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Rows must stay the same length and keep the positions CellFromCharacter reads, because a
		/// character's meaning is its position in a string.
		/// </summary>
		private static readonly string[,] palettes = new string[,]
		{
			{ "Ozxcvbnmlàáâ+{åæ127p¼©¢", "?ZXCVBNMLÀÁÂ #ÅÆ   P½  " },
			{ "@asdfghjkèéê=}ìí348[¾§¤", "!ASDFGHJKÈÉÊ ^ÌÍ   ]¿  " },
			{ "%qwertyuiùúû-)îï569&»¥£", "$QWERTYUIÙÚÛ (ÎÏ   *º  " },
		};
	}
}
