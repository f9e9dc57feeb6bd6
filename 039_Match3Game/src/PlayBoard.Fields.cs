using Lime;

namespace Match3.Game
{
	public partial class PlayBoard
	{
		/// <summary>
		/// Drawing bounds of the current longboard area; equal values mark them as stale.
		/// </summary>
		private IntVector2 minValidActiveAreaCellForLongBoard;
		private IntVector2 maxValidActiveAreaCellForLongBoard;
		/// <summary>
		/// Turns made when the flash bombs were last recoloured.
		/// </summary>
		private int prevTurnCount;
		public bool DoubleKiteBoosterActive;
		private ShakeEffect ShakeEffectForWaffles;
	}
}
