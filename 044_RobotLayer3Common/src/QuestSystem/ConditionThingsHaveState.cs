/*
 * Makes a quest availability condition over the player's owned things in QuestManager. It passes
 * when at least one of them is in the state chosen in TriggerState. Subscribe ties rechecks to
 * QuestManager's change notifications and releases them again through the unsubscribe delegate.
 */
using System;
using System.Linq;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Robot.Layer3.Common.QuestSystem
{
	[TangerineMenuPath("Things/")]
	[TangerineTooltip(
		"Нужен для проверки всех предметов игрока, чтоб узнать если хоть у одного предмета состояние\n" +
		"совпадающее с заданным.\n" +
		"\n" +
		"It is needed to check all the player's items in order to find out if at least one item has/na state that matches the specified one.")]
	public class ConditionThingsHaveState : AvailabilityConditionBase
	{
		public override void Subscribe(
			out IConditionSubscription subscription,
			Action onChanged,
			IContextSeeker contextSeeker = null)
		{
			new DelegatableNaiveConditionSubscription(out subscription, _ => { QuestManager.Instance.Subscribe(onChanged); },
				delegate(out TimeSpan? leftTime, out int? increment)
				{
					increment = null;
					leftTime = null;

					// The check runs over every owned thing each time. It gives false when nothing
					// is owned, and the first thing whose State equals TriggerState ends the
					// search with true.
					return QuestManager.Instance.EnumerateOwnedThings().Any(t => t.State == TriggerState);
				}, (_) => { QuestManager.Instance.Unsubscribe(onChanged); }).Start();
		}

		[YuzuMember]
		[TangerineStaticProperty]
		public QuestManager.ThingItem.ThingState TriggerState
		{
			get { return _triggerState; }
			[Obsolete("Yuzu Only")]
			set { _triggerState = value; }
		}

		/// <summary>
		/// Until it is set, this holds the enum's default value, so the condition then looks for
		/// that state.
		/// </summary>
		private QuestManager.ThingItem.ThingState _triggerState;
	}
}
