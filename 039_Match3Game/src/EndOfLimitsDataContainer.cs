/*
 * Holds a mutable count of purchases in BoughtTimes.
 */
using Lime;

namespace Match3.Game
{
	public class EndOfLimitsDataContainer
	{
		public int BoughtTimes { get; set; }
	}
}
