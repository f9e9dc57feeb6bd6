/*
 * Holds only an id and a level for the MovingHardTrash mechanic. The shorter constructors default
 * to level 1 and id "MovingHardTrash", which validation restores when a loaded id is blank.
 */
using Yuzu;
using Lime;

namespace Match3.Game.Common.Extra
{
	[TangerineTooltip("Набор данных, используемый для создания механики MovingHardTrash.\n\nA data set used to create a MovingHardTrash mechanic.")]
	public class MovingHardTrashExtra : MechanicExtra
	{
		public const string DefaultExtraId = "MovingHardTrash";

		public MovingHardTrashExtra() : this(1)
		{
		}

		public MovingHardTrashExtra(int level)
			: this(DefaultExtraId, level)
		{
		}

		public MovingHardTrashExtra(string extraId, int level)
			: base(extraId, level)
		{
		}

		protected override void OnValidate() =>
			ValidateBaseExtra(DefaultExtraId);
	}
}
