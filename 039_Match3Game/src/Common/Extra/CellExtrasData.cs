/*
 * Pairs one board position with the list of extras placed on that cell. The parameterless
 * constructor gives position zero and an empty list.
 */
using System.Collections.Generic;
using Lime;
using Yuzu;

namespace Match3.Game.Common.Extra
{
	public class CellExtrasData
	{
		public CellExtrasData() : this(IntVector2.Zero, new List<ICellExtraData>(0))
		{
		}

		public CellExtrasData(IntVector2 position, List<ICellExtraData> extras)
		{
			Position = position;
			Extras = extras;
		}

		[YuzuRequired]
		public IntVector2 Position { get; [System.Obsolete("Yuzu only")]set; }

		[YuzuRequired]
		public List<ICellExtraData> Extras { get; [System.Obsolete("Yuzu only")]set; }
	}
}
