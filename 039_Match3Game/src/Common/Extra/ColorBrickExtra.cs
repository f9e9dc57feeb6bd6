/*
 * Stores a ColorBrick mechanic's id, level and Kind, an integer color index. The parameterless
 * constructor yields level 1 and kind 1. Validation only restores a blank id to "ColorBrick", and
 * Kind is not range-checked here.
 */
using Yuzu;
using Lime;

namespace Match3.Game.Common.Extra
{
	[TangerineTooltip("Набор данных, используемый для создания механики ColorBrick.\n\nA data set used to create a ColorBrick mechanic.")]
	public class ColorBrickExtra : MechanicExtra
	{
		public const string DefaultExtraId = "ColorBrick";

		public ColorBrickExtra() : this(1,1)
		{
		}

		public ColorBrickExtra(int level, int kind)
			: this(DefaultExtraId, level, kind)
		{
		}

		public ColorBrickExtra(string extraId, int level, int kind)
			: base(extraId, level)
		{
			Kind = kind;
		}

		protected override void OnValidate() =>
			ValidateBaseExtra(DefaultExtraId);

		[YuzuMember]
		[TangerineTooltip("Цвет механики.\n\nMechanic's color.")]
		public int Kind { get; [System.Obsolete("Yuzu only")]set; }
	}
}
