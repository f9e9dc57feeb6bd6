/*
 * Condition that passes when the gap SessionsManager computes between the previous and current
 * sessions falls in a configured range of seconds. It is evaluated again whenever
 * SessionsManager.Changed notifies, which happens when the manager's stored session record
 * changes.
 */
using System;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core2.Common.SessionsManagement
{
  [TangerineMenuPath("Sessions/")]
  [TangerineTooltip("Условие проходит, когда время, прошедшее между текущей и\nпредыдущей игровыми сессиями, попадает в заданный диапазон\nThe condition passes when the time elapsed between the current and\nprevious game sessions falls within the specified range")]
  public class ConditionTimeBetweenSessions : AvailabilityConditionBase
  {
    /// <summary>
    /// Created once in the constructor and never replaced; the setter syncs incoming values into it
    /// with SyncSetWith.
    /// </summary>
    private readonly DoubleValueRangeHelper deltaTimeRangeHelper;

    [YuzuMember]
    [Obsolete("Yuzu Only")]
    [TangerineTooltip("Диапазон, в который должно попасть время, прошедшее между сессиями, в секундах\nThe range in which the time elapsed between sessions should fall, seconds")]
    public DoubleValueRangeHelper DeltaTimeRangeSec
    {
      get => this.deltaTimeRangeHelper;
      [Obsolete("Yuzu only")] set => this.deltaTimeRangeHelper.SyncSetWith(value);
    }

    public ConditionTimeBetweenSessions() => this.deltaTimeRangeHelper = new DoubleValueRangeHelper();

    public override void Subscribe(
      out IConditionSubscription subscription,
      Action onChanged,
      IContextSeeker contextSeeker = null)
    {
      new DelegatableNaiveConditionSubscription(out subscription, holder => SessionsManager.Instance.Changed.Subscribe(ref holder.Subscription, null, onChanged), delegate(out TimeSpan? time, out int? increment)
      {
        time = new TimeSpan?();
        increment = new int?();
        // Null until the manager has run its session-start step, and then the condition fails.
        TimeSpan? delta = SessionsManager.Instance.TimeDeltaBetweenSessions;
        // Example: sessions 90 seconds apart give 90.0, which passes a range of 60 to 120. The
        // first session has no previous date, so its delta is zero and it passes only if Check
        // accepts 0.
        return delta.HasValue && this.deltaTimeRangeHelper.Check(delta.GetValueOrDefault().TotalSeconds);
      }, holder => holder.Subscription.Unsubscribe()).Start();
    }
  }
}
