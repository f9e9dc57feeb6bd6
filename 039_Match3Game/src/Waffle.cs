/*
 * Plain counters for a waffle's total and filled cells, plus a format flag.
 */
using Lime;

namespace Match3.Game
{
	public class Waffle
	{
		public int NumTotalCells;
		public int NumFilledCells;
		public bool UsesOldFormat;
	}
}
