/*
 * Holds only an id and a level for the Obstacle mechanic. Its default id is "Brick", used by the
 * shorter constructors and restored after loading when the id is blank.
 */
using Yuzu;
using Lime;

namespace Match3.Game.Common.Extra
{
	[TangerineTooltip("Набор данных, используемый для создания механики Obstacle.\n\nA data set used to create a Obstacle mechanic.")]
	public class ObstacleExtra : MechanicExtra
	{
		public const string DefaultExtraId = "Brick";

		public ObstacleExtra() : this(1)
		{
		}

		public ObstacleExtra(int level)
			: this(DefaultExtraId, level)
		{
		}

		public ObstacleExtra(string extraId, int level)
			: base(extraId, level)
		{
		}

		protected override void OnValidate() =>
			ValidateBaseExtra(DefaultExtraId);
	}
}
