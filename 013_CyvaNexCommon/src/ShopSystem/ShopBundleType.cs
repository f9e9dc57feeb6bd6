/*
 * Describes one shop bundle as serialized data: its game id, store id, a value weight,
 * availability conditions, a reward, the ids of the lists it belongs to, and a random group id.
 * Every property has a getter and a setter reserved for Yuzu. Each collection or object field
 * starts non-null, so a bundle missing those members deserializes with empty defaults. Tangerine
 * labels each bundle by its Id through GetIdForTangerine.
 */
using System.Collections.Generic;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core2.Common.RewardSystem;
using Lime;
using Yuzu;

namespace CyvaNex.Common.ShopSystem
{
    [TangerineTooltip(
@"Храним данные о бандле в магазине.

Store data about the bundle in the store.")]
    [TangerineToStringUsingMethod("GetIdForTangerine")]
    public class ShopBundleType
    {
        string id;
        string storeId;
        int valueness;

        [YuzuMember]
        [TangerineTooltip(
@"Идентификатор бандля в игре.

Bundle identifier in the game.")]
        public string Id
        {
            get => id;
            [System.Obsolete("Yuzu Only")]
            set
            {
                id = value;
            }
        }
        [YuzuMember]
        [TangerineTooltip(
@"Идентификатор бандля в сторе.

Bundle identifier in the store.")]
        public string StoreId
        {
            get => storeId;
            [System.Obsolete("Yuzu Only")]
            set
            {
                storeId = value;
            }
        }
        [YuzuMember]
        [TangerineTooltip(
@"Ценность покупки.

Purchase value.")]
        public int Valueness
        {
            get => valueness;
            [System.Obsolete("Yuzu Only")]
            set
            {
                valueness = value;
            }
        }
        AvailabilityConditions availabilityConditions = new AvailabilityConditions();
        [YuzuMember]
        [TangerineTooltip(
@"Условие доступности покупки.

Purchase availability condition.")]
        public AvailabilityConditions AvailabilityConditions
        {
            get => availabilityConditions;
            [System.Obsolete("Yuzu Only")]
            set
            {
                availabilityConditions = value;
            }
        }
        RewardType reward = new RewardType();
        [YuzuMember]
        [TangerineTooltip(
@"Награды за покупку.

Purchase rewards.")]
        public RewardType Reward
        {
            get => reward;
            [System.Obsolete("Yuzu Only")]
            set
            {
                reward = value;
            }
        }
        /// <summary>
        /// One bundle can be in several lists because it keeps a list of ids rather than a single
        /// one.
        /// </summary>
        List<string> listIds = new List<string>();
        [YuzuMember]
        [TangerineTooltip(
@"Идентификаторы списков, которым принадлежит комплект.

Ids of lists to which the bundle belongs.")]
        public List<string> ListIds
        {
            get => listIds;
            [System.Obsolete("Yuzu Only")]
            set
            {
                listIds = value;
            }
        }
        /// <summary>
        /// The empty string is the default group id.
        /// </summary>
        string randomGroupId = "";
        [YuzuMember]
        [TangerineTooltip(
@"Идентификатор группы для случайного выбора из нее одного бандла.

Group identifier for random selection of one bundle from it.")]
        public string RandomGroupId
        {
            get => randomGroupId;
            [System.Obsolete("Yuzu Only")]
            set
            {
                randomGroupId = value;
            }
        }

        /// <summary>
        /// The class attribute names this method, so the editor shows each bundle as its Id.
        /// </summary>
        [System.Obsolete("Tangerine Only")]
        public static string GetIdForTangerine(ShopBundleType source) => source.Id;
    }
}
