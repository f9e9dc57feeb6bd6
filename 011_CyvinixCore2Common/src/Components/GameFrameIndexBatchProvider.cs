/*
 * Reports the game's current frame index as the batch index, read anew on every access.
 */
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.GameSystem;
using Yuzu;

namespace Cyvinix.Core2.Common.Components
{
	public class GameFrameIndexBatchProvider : IBatchProvider
	{
		#region --Property--

		public int BatchIndex => Game.Instance.FrameIndex;
		
		#endregion
	}
}
