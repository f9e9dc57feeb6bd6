/*
 * State enum running from idle through spawning and charging to dead, and a blocker reporting
 * alive, busy and spawning queue length.
 */
using System;

namespace Match3.Game.Mechanics
{
	public enum InfinitySlicesState
	{
		Idle,
		Spawning,
		Charging,
		Dying,
		Dead
	}

	public interface IInfinitySlices : IBlocker
	{
		event Func<IInfinitySlices, int> RequestCurrentPossibleDamageCount;

		bool IsAlive { get; }
		bool IsBusy { get; }
		int SpawningQueueLength { get; }

		void Deactivate();
		void Close();
	}
}
