/*
 * Saves and restores the layout of one waffle on a LogicBoard as a short text string. EncodeWaffle
 * finds the waffle's bounding box and maps each cell in it to a Codes value for its original and
 * current layers. It then sorts the codes by frequency and writes a header plus one
 * variable-length id per cell through BitStream. DecodeWaffle reads the same fields in the same
 * order and builds a new Waffle on the cells. Both sides must have the same null cells, because
 * null cells are skipped without writing or reading bits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Lime;

namespace Match3.Game
{
	static class WaffleHelper
	{
		public static string EncodeWaffle(Waffle waffle, LogicBoard board)
		{
			// Bounding box of the waffle's cells. It starts inverted, so the first matching cell
			// sets both corners; X holds the first array index and Y the second.
			var mn = new IntVector2(int.MaxValue);
			var mx = new IntVector2(int.MinValue);
			for (int y = 0; y < board.Width; y++) {
				for (int x = 0; x < board.Height; x++) {
					Cell cell = board.Cells[y, x];
					if (cell != null && cell.waffle == waffle) {
						if (!cell.IsWaffle) {
							throw new Lime.Exception("Waffle incostistency");
						}
						var pos = new IntVector2(y, x);
						mn = IntVector2.Min(mn, pos);
						mx = IntVector2.Max(mx, pos);
					}
				}
			}
			if (mn.X > mx.X || mn.Y > mx.Y) {
				throw new Lime.Exception("No cells for waffle");
			}
			int width = mx.X - mn.X + 1;
			int height = mx.Y - mn.Y + 1;

			// builds up histogram
			var counts = new int[(int)Codes.Max];
			for (int y = 0; y < width; y++) {
				for (int x = 0; x < height; x++) {
					Cell cell = board.Cells[mn.X + y, mn.Y + x];
					if (cell != null) {
						// Non-waffle cells inside the box are counted too, as Codes.None, because
						// they also get an id in the stream.
						counts[(int)CellToCode(cell, waffle)]++;
					}
				}
			}

			// build up codes table sorted by frequency
			var order = new List<Tuple<int, int>>();
			for (int i = 0; i < counts.Length; i++) {
				if (counts[i] > 0) {
					order.Add(Tuple.Create(i, counts[i]));
				}
			}
			// The most frequent code comes first and gets id 0, the cheapest WriteFlexible
			// encoding. For example, with three codes id 0 costs one bit and ids 1 and 2 cost two
			// bits each.
			order.Sort((a, b) => b.Item2.CompareTo(a.Item2));
			if (order.Count == 0) {
				throw new Lime.Exception("EncodeWaffle internal error");
			}

			// writes variable length codes to the stream
			int maxId1 = order.Count - 1;
			var idByCode = new int[(int)Codes.Max];
			var os = new BitStream(16);
			os.WriteDimension(mn.X);
			os.WriteDimension(mn.Y);
			os.WriteDimension(width - 1);
			os.WriteDimension(height - 1);
			os.WriteDimension(maxId1);
			for (int i = 0; i < order.Count; i++) {
				int code = order[i].Item1;
				// Four bits per code are enough while Codes values stay below 16.
				os.WriteInt(code, 4);
				idByCode[code] = i;
			}
			for (int y = 0; y < width; y++) {
				for (int x = 0; x < height; x++) {
					Cell cell = board.Cells[mn.X + y, mn.Y + x];
					if (cell != null) {
						os.WriteFlexible(idByCode[(int)CellToCode(cell, waffle)], maxId1);
					}
				}
			}
			return os.GetBytes().ToBase64Sensible();
		}

		/// <summary>
		/// Header fields are read in exactly the order EncodeWaffle wrote them. The decoded Waffle
		/// is not returned; it is reachable only through the cells that CodeToCell attaches it to.
		/// </summary>
		public static void DecodeWaffle(string data, LogicBoard board)
		{
			var bs = new BitStream(Toolbox.FromBase64Sensible(data));
			int mnx = bs.ReadDimension();
			int mny = bs.ReadDimension();
			int width = bs.ReadDimension() + 1;
			int height = bs.ReadDimension() + 1;
			int maxId1 = bs.ReadDimension();
			var codeById = new int[maxId1 + 1];
			for (int i = 0; i < codeById.Length; i++) {
				codeById[i] = bs.ReadInt(4);
			}
			var waffle = new Waffle();
			for (int y = 0; y < width; y++) {
				for (int x = 0; x < height; x++) {
					Cell cell = board.GetCell(mnx + y, mny + x);
					if (cell != null) {
						CodeToCell(codeById[bs.ReadFlexible(maxId1)], cell, waffle);
					}
				}
			}
		}

		/// <summary>
		/// Maps a cell's original and current waffle layers to one code; for example, originally
		/// Waffle3 with Waffle1 left gives ThreeOriginallyOne. Cells of another waffle give None. A
		/// current layer above the original, or a non-waffle blocker on a waffle cell, throws.
		/// </summary>
		private static Codes CellToCode(Cell cell, Waffle waffle)
		{
			if (cell.waffle != waffle) {
				return Codes.None;
			}
			if (cell.originallyBlocked == CellBlocker.WaffleEmpty && cell.blocked == CellBlocker.WaffleEmpty) {
				return Codes.Empty0;
			}
			if (cell.originallyBlocked == CellBlocker.Waffle1 && cell.blocked == CellBlocker.WaffleEmpty) {
				return Codes.OneOriginallyEmpty;
			}
			if (cell.originallyBlocked == CellBlocker.Waffle1 && cell.blocked == CellBlocker.Waffle1) {
				return Codes.OneOriginallyFilled;
			}
			if (cell.originallyBlocked == CellBlocker.Waffle2 && cell.blocked == CellBlocker.WaffleEmpty) {
				return Codes.TwoOriginallyEmpty;
			}
			if (cell.originallyBlocked == CellBlocker.Waffle2 && cell.blocked == CellBlocker.Waffle1) {
				return Codes.TwoOriginallyOne;
			}
			if (cell.originallyBlocked == CellBlocker.Waffle2 && cell.blocked == CellBlocker.Waffle2) {
				return Codes.TwoOriginallyFilled;
			}
			if (cell.originallyBlocked == CellBlocker.Waffle3 && cell.blocked == CellBlocker.WaffleEmpty) {
				return Codes.ThreeOriginallyEmpty;
			}
			if (cell.originallyBlocked == CellBlocker.Waffle3 && cell.blocked == CellBlocker.Waffle1) {
				return Codes.ThreeOriginallyOne;
			}
			if (cell.originallyBlocked == CellBlocker.Waffle3 && cell.blocked == CellBlocker.Waffle2) {
				return Codes.ThreeOriginallyTwo;
			}
			if (cell.originallyBlocked == CellBlocker.Waffle3 && cell.blocked == CellBlocker.Waffle3) {
				return Codes.ThreeOriginallyFilled;
			}
			throw new Lime.Exception("Invalid waffle blocked/originallyBlocked settings");
		}

		private static void CodeToCell(int code, Cell cell, Waffle waffle)
		{
			switch ((Codes)code) {
				case Codes.None:
					return;
				case Codes.Empty0:
					cell.originallyBlocked = CellBlocker.WaffleEmpty;
					cell.blocked = CellBlocker.WaffleEmpty;
					break;
				case Codes.OneOriginallyEmpty:
					cell.originallyBlocked = CellBlocker.Waffle1;
					cell.blocked = CellBlocker.WaffleEmpty;
					break;
				case Codes.OneOriginallyFilled:
					cell.originallyBlocked = CellBlocker.Waffle1;
					cell.blocked = CellBlocker.Waffle1;
					break;
				case Codes.TwoOriginallyEmpty:
					cell.originallyBlocked = CellBlocker.Waffle2;
					cell.blocked = CellBlocker.WaffleEmpty;
					break;
				case Codes.TwoOriginallyOne:
					cell.originallyBlocked = CellBlocker.Waffle2;
					cell.blocked = CellBlocker.Waffle1;
					break;
				case Codes.TwoOriginallyFilled:
					cell.originallyBlocked = CellBlocker.Waffle2;
					cell.blocked = CellBlocker.Waffle2;
					break;
				case Codes.ThreeOriginallyEmpty:
					cell.originallyBlocked = CellBlocker.Waffle3;
					cell.blocked = CellBlocker.WaffleEmpty;
					break;
				case Codes.ThreeOriginallyOne:
					cell.originallyBlocked = CellBlocker.Waffle3;
					cell.blocked = CellBlocker.Waffle1;
					break;
				case Codes.ThreeOriginallyTwo:
					cell.originallyBlocked = CellBlocker.Waffle3;
					cell.blocked = CellBlocker.Waffle2;
					break;
				case Codes.ThreeOriginallyFilled:
					cell.originallyBlocked = CellBlocker.Waffle3;
					cell.blocked = CellBlocker.Waffle3;
					break;
				default:
					throw new Lime.Exception("Invalid waffle code: {0}", code);
			}
			// Every decoded cell joins the waffle and counts toward NumTotalCells. NumFilledCells
			// grows only when the cell reports IsWaffleFull after its layers are set.
			cell.waffle = waffle;
			waffle.NumTotalCells++;
			if (cell.IsWaffleFull) {
				waffle.NumFilledCells++;
			}
		}

		/// <summary>
		/// Order matters here: the numeric values are what the 4-bit table stores. Max only sizes
		/// the histogram and lookup arrays and is not a valid code.
		/// </summary>
		enum Codes
		{
			None,
			Empty0,
			OneOriginallyEmpty,
			OneOriginallyFilled,
			TwoOriginallyEmpty,
			TwoOriginallyOne,
			TwoOriginallyFilled,
			ThreeOriginallyEmpty,
			ThreeOriginallyOne,
			ThreeOriginallyTwo,
			ThreeOriginallyFilled,
			Max
		}
	}

	/// <summary>
	/// A growable bit buffer with one position shared by reading and writing. Integers are stored
	/// least significant bit first.
	/// </summary>
	public class BitStream
	{
		BitArray bits;
		int offset;

		public BitStream(int initialCapacity)
		{
			bits = new BitArray(initialCapacity);
		}

		public BitStream(byte[] bytes)
		{
			bits = new BitArray(bytes);
		}

		public byte[] GetBytes()
		{
			// Trims the buffer to the bits written so far and packs them into ceil(offset / 8)
			// bytes; for example, 13 bits become 2 bytes.
			bits.Length = offset;
			var result = new byte[(bits.Length + 7) / 8];
			bits.CopyTo(result, 0);
			return result;
		}

		public bool ReadBool()
		{
			return bits[offset++];
		}

		public void WriteBool(bool value)
		{
			if (offset >= bits.Length) {
				// Grows to twice the needed length; for example, writing bit 16 of a 16-bit buffer
				// resizes it to 34.
				bits.Length = (offset + 1) * 2;
			}
			bits[offset++] = value;
		}

		public int ReadInt(int numBits)
		{
			int result = 0;
			for (int i = 0; i < numBits; i++) {
				if (ReadBool()) {
					result |= 1 << i;
				}
			}
			return result;
		}

		public void WriteInt(int value, int numBits)
		{
			for (int i = 0; i < numBits; i++) {
				WriteBool((value & (1 << i)) != 0);
			}
		}

		/// <summary>
		/// Variable-length size: 0 or 1 take 2 bits, 2 to 8 take 4 bits storing value - 2, and 9 or
		/// more take 12 bits storing value - 9 in 8 bits, so only values up to 264 round-trip. For
		/// example, 5 is written as a 1 bit and then 3 in three bits.
		/// </summary>
		public void WriteDimension(int value)
		{
			if (value == 0 || value == 1) {
				WriteBool(false);
				WriteBool(value == 1);
			} else {
				WriteBool(true);
				if (value < 9) {
					WriteInt(value - 2, 3);
				} else {
					WriteInt(7, 3);
					WriteInt(value - 9, 8);
				}
			}
		}

		public int ReadDimension()
		{
			if (!ReadBool()) {
				return ReadBool() ? 1 : 0;
			}
			int value = ReadInt(3);
			return value < 7 ? value + 2 : ReadInt(8) + 9;
		}

		public void Write012(int value)
		{
			if (value == 0) {
				WriteBool(false);
			} else {
				WriteBool(true);
				WriteBool(value == 2);
			}
		}

		public int Read012()
		{
			return ReadBool() ? (ReadBool() ? 2 : 1) : 0;
		}

		/// <summary>
		/// Writes an id in 0..max as 2-bit groups, where a group of 3 means add 3 and continue. It
		/// ends with a 1-bit or 0/10/11 tail once max drops to 1 or 2. For example, value 5 with
		/// max 7 writes 3, then 2 with max 4, four bits in all; max 0 writes nothing.
		/// </summary>
		public void WriteFlexible(int value, int max)
		{
			while (max > 0) {
				if (max == 1) {
					WriteBool(value == 1);
					return;
				}
				if (max == 2) {
					Write012(value);
					return;
				}
				if (max == 3 || value < 3) {
					WriteInt(value, 2);
					return;
				}
				WriteInt(3, 2);
				value -= 3;
				max -= 3;
			}
		}

		public int ReadFlexible(int max)
		{
			// This local running base shadows the field; the stream position still advances
			// through ReadBool.
			int offset = 0;
			while (max > 0) {
				if (max == 1) {
					return ReadBool()? offset + 1 : offset;
				}
				if (max == 2) {
					return offset + Read012();
				}
				int value = ReadInt(2);
				if (max == 3 || value < 3) {
					return offset + value;
				}
				offset += 3;
				max -= 3;
			}
			return offset;
		}
	}
}
