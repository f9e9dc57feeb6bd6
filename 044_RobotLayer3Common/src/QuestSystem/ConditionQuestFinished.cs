/*
 * Makes a quest availability condition that looks up the quest with QuestId in QuestManager and
 * passes only when that quest is in the Finished or FinishWatched state. It is re-evaluated on
 * each QuestManager change notification.
 */
using System;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Robot.Layer3.Common.QuestSystem
{
	[TangerineMenuPath("Quests/")]
	[TangerineTooltip("Нужен для проверки, закончен ли конкретный квест.\n\nUsed to check if a specific quest is finished.")]
	public class ConditionQuestFinished : AvailabilityConditionBase
	{
		public override void Subscribe(out IConditionSubscription subscription, Action onChanged,
			IContextSeeker contextSeeker = null)
		{
			new DelegatableNaiveConditionSubscription(out subscription, _ => { QuestManager.Instance.Subscribe(onChanged); },
				delegate(out TimeSpan? leftTime, out int? increment)
				{
					increment = null;
					// GetQuest can return null, for example when no quest matches the id. The null
					// check below turns that case into a failed condition instead of an exception.
					var quest = QuestManager.Instance.GetQuest(QuestId);
					leftTime = null;
					// Both Finished and FinishWatched count as finished, so the condition keeps
					// passing after the finish has been watched.
					return quest != null &&
					       (quest.State == QuestItem.QuestState.Finished ||
					        quest.State == QuestItem.QuestState.FinishWatched);
				}, _ => { QuestManager.Instance.Unsubscribe(onChanged); }).Start();
		}
		
		[YuzuMember]
		[TangerineStaticProperty]
		public string QuestId
		{
			get { return _questId; }
			[Obsolete("Yuzu Only")]
			set { _questId = value; }
		}

		private string _questId;
	}
}
