using Lime;
using System.Collections.Generic;
using Yuzu;
using Cyvinix.Core2.Common.RewardSystem;

namespace CyvaNex.Common.CommonRewards
{
    /// <summary>
    /// Данные с типовыми наградми, которые можно настривать централизованно,
    /// а потом использовать в игре только их идентификаторы
    /// Data with typical awards that can be configured centrally,
    /// and then only their identifiers can be used in the game
    /// </summary>
    [TangerineRegisterNode(CanBeRoot = true)]
    [TangerineMenuPath("Custom/Setup/")]
    [TangerineTooltip("Данные с типовыми наградми, которые можно настривать централизованно,\nа потом использовать в игре только их идентификаторы\nData with typical awards that can be configured centrally,\nand then only their identifiers can be used in the game")]
    public class CommonRewardsDescription : Frame
    {
        /// <summary>
        /// Keys are the reward ids that FindReward looks up.
        /// </summary>
        private Dictionary<string, RewardType> rewards = new Dictionary<string, RewardType>();

        /// <summary>
        /// Список наград.
        /// List of awards.
        /// </summary>
        [YuzuMember]
        [TangerineStaticProperty]
        [TangerineTooltip("Список наград.\nList of awards.")]
        public Dictionary<string, RewardType> Rewards
        {
            get => rewards;
            [System.Obsolete("Yuzu Only")] set => rewards = value;
        }
    }
}
