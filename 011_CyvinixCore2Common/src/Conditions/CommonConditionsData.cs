/*
 * Holds the editor-authored set of named condition templates in two dictionaries keyed by
 * condition id. CommonConditionsManager loads one instance from its data path, or uses an empty
 * one if loading yields null. It looks up Conditions for contextual lookups and
 * ContextlessConditions for shared, cached subscriptions, and lists the keys of both.
 */
using System;
using Cyvinix.Core1.Common.Conditions;
using Lime;
using Yuzu;

namespace Cyvinix.Core2.Common.Conditions
{
    [TangerineRegisterNode(CanBeRoot = true)]
    [TangerineMenuPath("Custom/Setup/")]
    public class CommonConditionsData : Frame
    {
        /// <summary>
        /// Starts empty so lookups still work on a node with nothing serialized. ConditionCommon
        /// consults this map before the contextless one, so an id present in both resolves here.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, AvailabilityConditions> conditions = new System.Collections.Generic.Dictionary<string, AvailabilityConditions>();
        /// <summary>
        /// Each id here gets a single shared underlying subscription in the manager, whose cached
        /// result is fanned out to every subscriber.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, AvailabilityConditions> contextlessConditions = new System.Collections.Generic.Dictionary<string, AvailabilityConditions>();

        [YuzuMember]
        [TangerineTooltip(
            "Условия, которые нельзя оптимизировать, потому что они зависят\n" +
            "от контекста их применения, таких не очень много.\n" +
            "\n" +
            "There are not very many conditions that cannot be optimized because\n" +
            "they depend on the context of their application."
        )]
        public System.Collections.Generic.Dictionary<string, AvailabilityConditions> Conditions
        {
            get => conditions;

            [Obsolete("Yuzu Only")]
            set => conditions = value;
        }
        
        [YuzuMember]
        [TangerineTooltip(
            "Условия, которые можно оптимизировать, потому что они НЕ зависят\n" +
            "от контекста их применения, таких довольно много.\n" +
            "\n" +
            "There are quite a few conditions that can be optimized because they\n" +
            "do NOT depend on the context of their application."
        )]
        public System.Collections.Generic.Dictionary<string, AvailabilityConditions> ContextlessConditions
        {
            get => contextlessConditions;

            [Obsolete("Yuzu Only")]
            set => contextlessConditions = value;
        }
    }
}
