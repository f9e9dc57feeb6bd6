/*
 * Stores a UTC moment at minute precision and subscribes a check that never reports the condition
 * as met. The check only yields the time remaining until that moment.
 * ScheduledConditionSubscription receives the check and, as a further argument, a function giving
 * the seconds until Date.
 */
using System;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Time;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.GameSystem;
using Lime;
using Yuzu;

namespace Cyvinix.Core2.Common.Conditions
{
    public class ConditionInUnixTime : AvailabilityConditionBase
    {
        private DateInternal date;

        public ConditionInUnixTime()
        {
        }

        public ConditionInUnixTime(long unixTimeSeconds)
        {
            UpdateDate(unixTimeSeconds);
        }

        public void UpdateDate(long unixTimeSeconds)
        {
            // FromUnixTimeSeconds yields offset zero, so the fields are UTC components. Seconds
            // are dropped, so 12:34:56 is stored as 12:34.
            var time = DateTimeOffset.FromUnixTimeSeconds(unixTimeSeconds);
            
            Date = new DateInternal
            {
                Year = time.Year,
                Month = time.Month,
                Day = time.Day,
                Hour = time.Hour,
                Minute = time.Minute
            };
        }
        
        public class DateInternal
        {
            [YuzuMember]
            public int Year { get; set; }
        
            [YuzuMember]
            public int Month { get; set; }

            [YuzuMember]
            public int Day { get; set; }
        
            [YuzuMember]
            public int Hour { get; set; }
        
            [YuzuMember]
            public int Minute { get; set; }

            public DateTimeOffset GetDateTimeOffset()
            {
                // Rebuilds the moment with second 0 at UTC. Fields left at their defaults, such as
                // Year 0 or Month 0, are out of range for DateTimeOffset.
                return new DateTimeOffset(Year, Month, Day, Hour, Minute, 0, TimeSpan.Zero);
            }
        }

        public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
        {
            new ScheduledConditionSubscription(
                out subscription,
                Game.Root,
                onChanged,
                CheckAction,
                null,
                () => Date.GetDateTimeOffset().Subtract(TimeManager.Instance.Now).TotalSeconds).Start();
        }

        private bool CheckAction(out TimeSpan? leftTime, out int? increment)
        {
            increment = null;
            
            leftTime = Date.GetDateTimeOffset().Subtract(TimeManager.Instance.Now);
            
            // Always false. leftTime is not clamped, so it turns negative once Date has passed.
            return false;
        }

        [YuzuMember]
        public DateInternal Date
        {
            get => date;
            
            [Obsolete("Yuzu Only")]
            set => date = value;
        }
    }
}
