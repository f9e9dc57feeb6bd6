/*
 * Carries one chip together with its board position, its legacy ItemKind and extra cell data; the
 * fields are public and mutable, and Deconstruct returns them in constructor order so callers can
 * write var (pos, chip, kind, extra) = description.
 */
using Lime;
using Yuzu;
using Match3.Game.Mechanics;
using Match3.Game.Common.Extra;

namespace Match3.Game.Mechanics
{
	public class ChipDescription
	{
        public IntVector2 Position;
        public IChip Chip;
        public ItemKind LegacyKind;
        public ICellExtraData ExtraData;

        public ChipDescription(IntVector2 position, IChip chip, ItemKind legacyKind, ICellExtraData extraData)
        {
            Position = position;
            Chip = chip;
            LegacyKind = legacyKind;
            ExtraData = extraData;
        }

        public void Deconstruct(out IntVector2 position, out IChip chip, out ItemKind legacyKind, out ICellExtraData extraData)
        {
            position = Position;
            chip = Chip;
            legacyKind = LegacyKind;
            extraData = ExtraData;
        }
	}
}
