/*
 * Makes a quest availability condition that passes while the player's quest currency in
 * QuestManager is at least Value, and rechecks it whenever QuestManager signals a change.
 */
using System;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Robot.Layer3.Common.QuestSystem
{
	[TangerineMenuPath("Quests/")]
	public class ConditionQuestCurrency : AvailabilityConditionBase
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

					// The comparison includes equality: with Value 10, a currency of exactly 10
					// passes. With the default Value of 0, any non-negative balance passes.
					return QuestManager.Instance.QuestCurrency >= Value;
				}, _ => { QuestManager.Instance.Unsubscribe(onChanged); }).Start();
		}

		[YuzuMember]
		public int Value
		{
			get { return _value; }
			[Obsolete("Yuzu Only")] set { _value = value; }
		}

		private int _value;
	}
}
