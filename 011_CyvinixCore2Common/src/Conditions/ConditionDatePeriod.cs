/*
 * Is satisfied during a window of LifeTimeSec seconds that opens at each occurrence of the crontab
 * expression in StartScheduler. Subscribe parses the expression once with NCrontab. The check
 * lambda, run by ScheduledConditionSubscription on Game.Root, locates the relevant occurrence and
 * reports how long remains until the window closes or the next one opens.
 */
using System;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Time;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.GameSystem;
using Lime;
using NCrontab;
using Yuzu;

namespace Cyvinix.Core2.Common.Conditions
{
	[TangerineMenuPath("Common/")]
	public class ConditionDatePeriod : AvailabilityConditionBase
	{
		/// <summary>
		/// Defaults to midnight on the first day of every month.
		/// </summary>
		private string crontabString = "0 0 1 * *";
		private double lifetime;

		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			// An empty expression leaves schedule null, and the check then always returns false
			// with no time left.
			var schedule = String.IsNullOrEmpty(StartScheduler) ? null : CrontabSchedule.Parse(StartScheduler);

			new ScheduledConditionSubscription(
				out subscription,
				Game.Root,
				onChanged,
				(out TimeSpan? leftTime, out int? increment) =>
				{
					increment = null;
					leftTime = null;
					if (String.IsNullOrEmpty(StartScheduler) || schedule == null) return false;

					var now = TimeManager.Instance.Now;
					// Searching from now minus the lifetime finds the earliest occurrence whose
					// window can still contain now. With a midnight-on-the-1st schedule, 86400 s
					// and now at 06:00 on the 1st, the search starts on the previous day at 06:00.
					// It returns the 1st at 00:00, the window ends at 00:00 on the 2nd, and the
					// check yields true with 18 h left.
					var occurrence = schedule.GetNextOccurrence(now.DateTime.AddSeconds(-LifeTimeSec));
					var end = occurrence.AddSeconds(LifeTimeSec);

					if (now >= occurrence)
					{
						leftTime = end - now;

						// Clamped so the reported remaining time is never negative.
						if (leftTime.Value.TotalSeconds < 0)
						{
							leftTime = TimeSpan.Zero;
						}

						return true;
					}

					// Before the window opens, the remaining time counts down to its start
					// instead.
					leftTime = occurrence - now;
					return false;
				}).Start();
		}
        
		public ConditionDatePeriod()
		{
            
		}
        
		[YuzuMember]
		[TangerineTooltip(
			"Нужен для проверки условия срабатывания временного события.\n" +
			"\n" +
			"It is needed to check the condition of triggering a temporary event.\n" +
			"Crontab expression format:\n" +
			"\n" +
			"* * * * *\n" +
			"- - - - -\n" +
			"|  |  |  |  |\n" +
			"|  |  |  |  +----- day of week (0 - 6) (Sunday=0)\n" +
			"|  |  |  +------- month (1 - 12)\n" +
			"|  |  +--------- day of month (1 - 31)\n" +
			"|  +----------- hour (0 - 23)\n" +
			" +------------- min (0 - 59)\n" +
			"\n" +
			"Star (*) in the value field above means all legal values as in\n" +
			"braces for that column. The value column can have a * or a list\n" +
			"of elements separated by commas. An element is either a number in\n" +
			"the ranges shown above or two numbers in the range separated by a\n" +
			"hyphen (meaning an inclusive range).\n" +
			"\n" +
			"Six-part expression format:\n" +
			"\n" +
			"* * * * * *\n" +
			"- - - - - -\n" +
			"|  |  |  |  |  |\n" +
			"|  |  |  |  |  +--- day of week (0 - 6) (Sunday=0)\n" +
			"|  |  |  |  +----- month (1 - 12)\n" +
			"|  |  |  +------- day of month (1 - 31)\n" +
			"|  |  +--------- hour (0 - 23)\n" +
			"|  +----------- min (0 - 59)\n" +
			" +------------- sec (0 - 59)\n" +
			"\n" +
			"The six-part expression behaves similarly to the traditional\n" +
			"crontab format except that it can denotate more precise schedules\n" +
			"that use a seconds component.")]
		public string StartScheduler
		{
			get => crontabString;

			[Obsolete("Yuzu Only")]
			set => crontabString = value;
		}
        
		/// <summary>
		/// Length of each window in seconds. It also sets how far back the occurrence search
		/// starts.
		/// </summary>
		[YuzuMember]
		public double LifeTimeSec
		{
			get => lifetime;

			[Obsolete("Yuzu Only")] 
			set => lifetime = value;
		}
	}
}
