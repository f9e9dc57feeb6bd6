/*
 * Holds one quest day's setup as a scene node: its quests, its day rewards, and what earlier days
 * carried over, such as item progress and thing types. Yuzu fills the serialized lists.
 * OnDeserialized then builds the lookup tables and the first and last quests that the getters
 * read, so those getters are only valid after deserialization has finished. A day built with the
 * number constructor has empty lists and no tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyvaNex.Common.InGameCollectableCards;
using Lime;
using Yuzu;

namespace Robot.Layer3.Common.QuestSystem
{
	[TangerineRegisterNode(CanBeRoot = true)]
	[TangerineMenuPath("Custom/Setup/")]
	public class QuestDay : Frame
	{
		/// <summary>
		/// The parameterless Yuzu constructor never sets this, so a deserialized day keeps the
		/// default value of 0.
		/// </summary>
		public readonly int Number;

		private Dictionary<string, QuestType> questTypeById;
		private QuestType firstQuest;
		private QuestType lastQuest;
		private Dictionary<string, QuestDayThingType> thingTypeById;

		[Obsolete("For Yuzu only", true)]
		public QuestDay()
		{
		}

		public QuestDay(int number)
		{
			Number = number;
		}

		[YuzuAfterDeserialization]
		protected void OnDeserialized()
		{
			// QuestTypesList must have at least one entry: indexing an empty list throws here.
			// With a single quest, the first and last quests are the same object.
			firstQuest = QuestTypesList[0];
			lastQuest = QuestTypesList[QuestTypesList.Count - 1];
			// Quest ids must be unique, because ToDictionary throws on a duplicate key.
			questTypeById = QuestTypesList.ToDictionary(questType => questType.Id, questType => questType);

			var questsCount = GetQuestsCount(false);

			// Rewards are ordered by ascending passed-quest requirement, computed against the
			// total quest count with the last quest included. Example: with 5 quests, rewards
			// needing 3, 1 and 5 end up ordered 1, 3, 5.
			DayRewards.Sort((v1, v2) => v1.GetPassedQuestsRequirement(questsCount) - v2.GetPassedQuestsRequirement(questsCount));

			// Thing types from earlier days come first and this day's quest additions follow. An
			// id that appears twice, across days or across quests, makes ToDictionary throw.
			thingTypeById = EnumeratePreviousThingTypes().Concat(QuestTypesList.SelectMany(questType => questType.AddThingTypes))
				.ToDictionary(thingType => thingType.Id, thingType => thingType);
		}

		public IEnumerable<(string itemId, int count)> EnumeratePreviousItemsProgress()
		{
			return PreviousItemsProgress.Select(pair => (pair.Key, pair.Value));
		}

		public IEnumerable<QuestDayThingType> EnumeratePreviousThingTypes()
		{
			return PreviousDaysData.SelectMany(previousDayData => previousDayData.Value.ThingTypes);
		}

		public IEnumerable<QuestDayRewardType> EnumerateDayRewards()
		{
			return DayRewards;
		}

		public QuestType GetQuestType(string questId)
		{
			// A null id returns null here instead of reaching the dictionary, which would throw on
			// a null key.
			if (questId == null) return null;
			questTypeById.TryGetValue(questId, out var questType);
			return questType;
		}

		public QuestType GetFirstQuestType()
		{
			return firstQuest;
		}

		public QuestType GetLastQuestType()
		{
			return lastQuest;
		}

		public int GetQuestsCount(bool isLastQuestExcluded)
		{
			// Math.Max keeps the result at 0 or above. Example: with 5 quests excluding the last
			// gives 4, and with 0 quests excluding gives 0, not -1.
			return Math.Max(0, isLastQuestExcluded ? questTypeById.Count - 1 : questTypeById.Count);
		}

		public QuestDayThingType GetThingType(string thingId)
		{
			// Unlike GetQuestType, there is no null guard, so a null thingId makes TryGetValue
			// throw. An unknown id returns null.
			thingTypeById.TryGetValue(thingId, out var val);
			return val;
		}

		[Obsolete("For Yuzu only")]
		[YuzuMember]
		public List<QuestType> QuestTypesList { get; [Obsolete("Yuzu Only")] set; } = new List<QuestType>();

		[YuzuMember]
		public string IconScenePath { get; [Obsolete("Yuzu Only")] set; } = "Group_Quests/Assets_DayIcons/Scenes/00001";

		[Obsolete("For Yuzu only")]
		[YuzuMember]
		public Dictionary<string, int> PreviousItemsProgress { get; [Obsolete("Yuzu Only")] set; } = new Dictionary<string, int>();

		[Obsolete("For Yuzu only")]
		[YuzuMember]
		public List<QuestDayRewardType> DayRewards { get; [Obsolete("Yuzu Only")] set; } = new List<QuestDayRewardType>();

		[YuzuMember]
		public Dictionary<int, PreviousDayData> PreviousDaysData { get; [Obsolete("Yuzu Only")] set; } = new Dictionary<int, PreviousDayData>();

		public class PreviousDayData
		{
			[YuzuMember]
			public List<InGameCollectableCardType> MemoryTypes
			{
				get;
				[Obsolete("Yuzu only")]
				set;
			} = new List<InGameCollectableCardType>();

			[YuzuMember]
			public List<QuestDayThingType> ThingTypes
			{
				get;
				[Obsolete("Yuzu Only")]
				set;
			}= new List<QuestDayThingType>();
		}
	}
}
