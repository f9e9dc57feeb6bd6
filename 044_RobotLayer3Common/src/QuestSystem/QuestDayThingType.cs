/*
 * Holds the Yuzu-loaded data for one kind of thing, listed in Tangerine by its Id.
 * ThingTypeComponent.FillState writes Name, Description, ViewScenePath, AdditionalDescription and
 * EmotionMarkerId as text into its referenced acceptors. It also runs StyleId as a marker through
 * its style animation helper.
 */
using System;
using Lime;
using Yuzu;

namespace Robot.Layer3.Common.QuestSystem
{
    [TangerineToStringUsingMethod(nameof(GetIdForTangerine))]
    public class QuestDayThingType
    {
        [YuzuMember]
        public string Id { get; [Obsolete("Yuzu Only")] set; }
        
        [YuzuMember]
        public string Name { get; [Obsolete("Yuzu Only")] set; }
        
        [YuzuMember]
        public string Description { get; [Obsolete("Yuzu Only")] set; }
        
        /// <summary>
        /// The shown code does not load this as a scene: ThingTypeComponent passes the path as
        /// plain text to its content acceptors.
        /// </summary>
        [YuzuMember]
        public string ViewScenePath { get; [Obsolete("Yuzu Only")] set; }
        
        [YuzuMember]
        public string AdditionalDescription { get; [Obsolete("Yuzu Only")] set; }

        /// <summary>
        /// <see cref="ThingTypeComponent.AnimationMarkerAcceptorReference"/>
        /// </summary>
        [YuzuMember]
        public string EmotionMarkerId { get; [Obsolete("Yuzu Only")] set; }
        
        /// <summary>
        /// <see cref="ThingTypeComponent.StyleAnimationId"/>
        /// </summary>
        [YuzuMember, TangerineTooltip("Идентификатор стиля этого предмета, обычно применяется в зависмости от контекста,\nно можно считать, что это идентификатор маркера, который запускается\nв рамках ThingTypeComponent\nThe style identifier for this item, usually used depending on the context,\nbut can be assumed to be the identifier of the token that is triggered\nwithin the ThingTypeComponent")]
        public string StyleId { get; [Obsolete("Yuzu Only")] set; }

        [Obsolete("Tangerine Only")]
        public static string GetIdForTangerine(QuestDayThingType source)
        {
            return source.Id;
        }
    }
}
