/*
 * Holds only an id and a level for the HardTrash mechanic. The shorter constructors default to
 * level 1 and id "HardTrash", which validation also restores when a loaded id is blank.
 */
using Yuzu;
using Lime;

namespace Match3.Game.Common.Extra
{
	[TangerineTooltip("Набор данных, используемый для создания механики HardTrash.\n\nA data set used to create a HardTrash mechanic.")]
	public class HardTrashExtra : MechanicExtra
	{
		public const string DefaultExtraId = "HardTrash";

		public HardTrashExtra() : this(1)
		{
		}

		public HardTrashExtra(int level)
			: this(DefaultExtraId, level)
		{
		}

		public HardTrashExtra(string extraId, int level)
			: base(extraId, level)
		{
		}

		protected override void OnValidate() =>
			ValidateBaseExtra(DefaultExtraId);
	}
}
