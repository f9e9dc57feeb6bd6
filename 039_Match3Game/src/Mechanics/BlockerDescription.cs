/*
 * Bundles a blocker at a board position with its legacy CellBlocker value and extra cell data, so
 * all four travel as one object and can be unpacked by tuple deconstruction.
 */
using Lime;
using Yuzu;
using Match3.Game.Common.Extra;

namespace Match3.Game.Mechanics
{
	public class BlockerDescription
	{
		public IntVector2 Position;
		public IBlocker Blocker;
		public CellBlocker LegacyBlocker;
		public ICellExtraData ExtraData;

		public BlockerDescription(IntVector2 position, IBlocker blocker, CellBlocker legacyBlocker, ICellExtraData extraData)
		{
			Position = position;
			Blocker = blocker;
			LegacyBlocker = legacyBlocker;
			ExtraData = extraData;
		}

		public void Deconstruct(out IntVector2 position, out IBlocker blocker, out CellBlocker legacy, out ICellExtraData extraData)
		{
			position = Position;
			blocker = Blocker;
			legacy = LegacyBlocker;
			extraData = ExtraData;
		}
	}
}
