/*
 * Turns the current Unix time into a period index by dividing seconds by PeriodSec. Subscribe
 * starts a scheduled subscription on Game.Root that calls OnGetIndex, which returns the index and
 * the time left until the next period boundary.
 */
using System;
using Cyvinix.Core1.Common.Indexes;
using Cyvinix.Core1.Common.Time;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.GameSystem;
using Lime;
using Yuzu;

namespace Cyvinix.Core2.Common.Indexes
{
	[TangerineTooltip("Генерирует индекс равный количеству секунд с начала времен (01.01.0001, 00:00:00)\n" +
	                  "деленному на период.\n\n" +
	                  "Generates an index equal to the number of seconds since the beginning of time (01/01/0001, 00:00:00)\n" +
	                  "divided by the period.")]
	public class DateDependentIndexGenerator : IIndexGenerator
	{
		private int periodSec;

		void IIndexGenerator.Subscribe(out IIndexGeneratorSubscription subscription, Action onChanged, IContextSeeker contextSeeker)
		{
			new ScheduledIndexGeneratorSubscription(out subscription, Game.Root, onChanged, OnGetIndex).Start();
		}

		public long GetIndexFromTime(long unixTimeSeconds)
		{
			// Integer division, so every second within one period maps to the same index.
			return unixTimeSeconds / PeriodSec;
		}

		public long GetStartTimeForIndex(long index)
		{
			return index * PeriodSec;
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Период в секундах.\n\n" +
		                  "Pariod in seconds.")]
		public int PeriodSec
		{
			get
			{
				return periodSec;
			}
			[Obsolete("Yuzu Only")]
			set
			{
				periodSec = value;
			}
		}

		private long? OnGetIndex(out TimeSpan? time)
		{
			// A zero or negative period returns no index and no delay, and this check also
			// prevents division by zero.
			if (PeriodSec <= 0)
			{
				time = null;
				return null;
			}

			var t = TimeManager.Instance.Now.ToUnixTimeSeconds();
			var index = t / PeriodSec;

			// With PeriodSec 60 and t 125, index is 2 and the delay is 60*3-125 = 55 seconds.
			time = TimeSpan.FromSeconds(PeriodSec * (index + 1) - t);
			return index;
		}
	}
}
