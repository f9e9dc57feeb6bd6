/*
 * Makes a quest availability condition that passes while QuestManager can find a next available
 * reward item. It is rechecked whenever QuestManager signals a change.
 */
using Cyvinix.Core1.Common.Conditions;
using Lime;

namespace Robot.Layer3.Common.QuestSystem
{
	[TangerineMenuPath("Quests/")]
	[TangerineTooltip("Нужен для проверки есть ли доступный Reward.\n\nNeeded to check if there is an available Reward.")]
	public class ConditionQuestsHaveNextAvailableRewardItem : AvailabilityConditionBase
	{
		public override void Subscribe(
			out IConditionSubscription subscription,
			System.Action onChanged,
			Cyvinix.Core1.Common.Utils.IContextSeeker contextSeeker = null)
		{
			new DelegatableNaiveConditionSubscription(
				out subscription,
				(_) => { QuestManager.Instance.Subscribe(onChanged); },
				delegate(out System.TimeSpan? leftTime, out int? increment)
				{
					increment = null;
					leftTime = null;

					// Only whether a reward exists matters. The item found is not kept, so each
					// check searches again.
					return QuestManager.Instance.FindNextAvailableRewardItem() != null;
				},
				(_) => { QuestManager.Instance.Unsubscribe(onChanged); }).Start();
		}
	}
}
