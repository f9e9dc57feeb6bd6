/*
 * Availability condition whose check always returns false but reports Seconds as the time left, so
 * only notifications use it. Subscribe starts a scheduled subscription on Game.Root with
 * onChanged, this check and a delegate that returns Seconds.
 */
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common;
using Cyvinix.Core2.Common.GameSystem;
using Lime;
using System;
using Yuzu;

namespace Robot.Layer4.Common.Conditions
{
	[TangerineMenuPath("Notifications/")]
	[TangerineTooltip("Выполняется через количество секунд, указанным в настройках. По факту, никогда не выполнится, нужен только\nдля нотификаций.\n\nIt is executed after the number of seconds specified in the settings. In fact, it will never be executed,\nit is only needed for notifications.")]
	public class ConditionAfterSeconds : AvailabilityConditionBase
	{
		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			new ScheduledConditionSubscription(
				out subscription,
				Game.Root,
				onChanged,
				(out TimeSpan? leftTime, out int? increment) =>
				{
					increment = null;
					leftTime = TimeSpan.FromSeconds(Seconds);
					// The condition is never met. Only leftTime carries information, for example a
					// 30-second TimeSpan when Seconds is 30.
					return false;
				},
				null,
				() =>
				{
					return Seconds;
				}).Start();
		}

		private int seconds;

		[YuzuMember]
		[TangerineTooltip("Количество секунд, после которых начнет будет выполнено условие.\n\nSeconds after which the condition will start to work.")]
		public int Seconds
		{
			get => seconds;
			// The setter is marked obsolete so that only Yuzu deserialization assigns it, and any
			// other caller gets a warning.
			[Obsolete("Yuzu Only")]
			set => seconds = value;
		}
	}
}
