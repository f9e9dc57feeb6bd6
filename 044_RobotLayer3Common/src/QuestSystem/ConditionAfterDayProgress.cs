/*
 * Availability condition that passes once the quest manager's day progress reaches the configured
 * Progress threshold. It is re-evaluated whenever the quest manager invokes the callback
 * registered at subscribe.
 */
namespace Robot.Layer3.Common.QuestSystem
{
    using System;

    using Cyvinix.Core1.Common.Conditions;

    using Lime;

    using Yuzu;

    [TangerineMenuPath("Quests/")]
    [TangerineTooltip("Нужен для сравнения прогресса дня.\n" + "\n" + "Used to compare the progress of the day.")]
    public class ConditionAfterDayProgress : AvailabilityConditionBase
    {
		public override void Subscribe(
			out IConditionSubscription subscription,
			Action onChanged,
			Cyvinix.Core1.Common.Utils.IContextSeeker contextSeeker = null)
		{
			new DelegatableNaiveConditionSubscription(
				out subscription,
				_ => { QuestManager.Instance.Subscribe(onChanged); },
				(out TimeSpan? leftTime, out int? increment) =>
				{
					increment = null;
					leftTime = null;
					// The comparison is inclusive: with Progress 0.5, a day progress of exactly
					// 0.5 already passes.
					return QuestManager.Instance.GetDayProgress() >= this.Progress;
				},
				_ => { QuestManager.Instance.Unsubscribe(onChanged); }).Start();
		}

		/// <summary>
		/// Getter/Setter: Progress.
		/// </summary>
		[YuzuMember, TangerineStaticProperty]
		public float Progress
		{
			get;

			[Obsolete("Yuzu Only")]
			set;
		}
	}
}
