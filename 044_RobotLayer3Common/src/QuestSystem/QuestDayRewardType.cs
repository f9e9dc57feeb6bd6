/*
 * Describes a quest-day reward read by Yuzu: a reward type plus a count of passed quests that it
 * requires. Tangerine shows each entry by that requirement.
 */
using System;
using Cyvinix.Core2.Common.RewardSystem;
using Lime;
using Yuzu;

namespace Robot.Layer3.Common.QuestSystem
{
    [TangerineToStringUsingMethod(nameof(GetIdForTangerine))]
    public class QuestDayRewardType
    {
        [YuzuMember]
        [Obsolete]
        public int PassedQuestsRequirement { get; [Obsolete("Yuzu Only")] set; }
        
        [YuzuMember]
        public RewardType RewardType { get; [Obsolete("Yuzu Only")] set; }

        /// <summary>
        /// A negative stored requirement counts back from the real quest count. For example, -2
        /// with 10 quests gives 8, while zero or a positive value is returned unchanged.
        /// </summary>
        public int GetPassedQuestsRequirement(int trueQuestsCount)
        {
            if (PassedQuestsRequirement < 0)
            {
                return trueQuestsCount + PassedQuestsRequirement;
            }

            return PassedQuestsRequirement;
        }

        [Obsolete("Tangerine Only")]
        public static string GetIdForTangerine(QuestDayRewardType source)
        {
            return $"{source.PassedQuestsRequirement} Quests Passed";
        }
    }
}
