/*
 * A serializable entry that pairs a support tag id and value with availability conditions.
 * SupportDescription keeps lists of these entries for custom tags, fields and breadcrumbs, and the
 * editor labels each entry by its TagId.
 */
using System;
using Cyvinix.Core1.Common.Conditions;
using Lime;
using Yuzu;

namespace CyvaNex.Common.SupportManager
{
    [TangerineToStringUsingMethod(nameof(GetIdForTangerine))]
    public class SupportCustomTagDescription
    {
        private string tagId;
        private string value;
        /// <summary>
        /// Starts as an empty instance, so a new entry has conditions even before any are authored.
        /// </summary>
        private AvailabilityConditions availabilityConditions = new AvailabilityConditions();

        [YuzuMember]
        public string TagId
        {
            get { return tagId; }
            [Obsolete("Yuzu Only")]
            set { tagId = value; }
        }

        [YuzuMember]
        public string Value
        {
            get { return value; }
            [Obsolete("Yuzu Only")]
            set { this.value = value; }
        }

        [TangerineStaticProperty, YuzuMember]
        public AvailabilityConditions AvailabilityConditions
        {
            get { return availabilityConditions; }
            [Obsolete("Yuzu Only")]
            set { availabilityConditions = value; }
        }
        
        /// <summary>
        /// The editor uses this method to display an entry's label.
        /// </summary>
        [Obsolete("Tangerine Only")]
        public static string GetIdForTangerine(SupportCustomTagDescription source) => source.TagId;
    }
}
