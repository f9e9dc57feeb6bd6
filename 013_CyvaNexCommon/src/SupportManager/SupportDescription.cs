/*
 * The root editor node that SupportManager loads from its description path and hands to the
 * support service's Initialize. It groups the authored entries into three lists: custom tags,
 * custom fields and breadcrumbs.
 */
using System.Collections.Generic;
using Lime;
using Yuzu;

namespace CyvaNex.Common.SupportManager
{
    [TangerineRegisterNode(CanBeRoot = true), TangerineMenuPath("Custom/Support/")]
    public class SupportDescription : Frame
    {
        /// <summary>
        /// Every list starts empty, so an asset that leaves out a section still gives the service
        /// an empty list to read.
        /// </summary>
        private List<SupportCustomTagDescription> customTags = new List<SupportCustomTagDescription>();
        private List<SupportCustomTagDescription> customFields = new List<SupportCustomTagDescription>();
        private List<SupportCustomTagDescription> customBreadcrumbs = new List<SupportCustomTagDescription>();

        [YuzuMember]
        public List<SupportCustomTagDescription> CustomTags
        {
            get { return customTags; }
            // These setters exist for Yuzu deserialization only.
            [System.Obsolete("Yuzu Only")]
            set { customTags = value; }
        }

        [YuzuMember]
        public List<SupportCustomTagDescription> CustomFields
        {
            get { return customFields; }
            [System.Obsolete("Yuzu Only")]
            set { customFields = value; }
        }

        [YuzuMember]
        public List<SupportCustomTagDescription> CustomBreadcrumbs
        {
            get { return customBreadcrumbs; }
            [System.Obsolete("Yuzu Only")]
            set { customBreadcrumbs = value; }
        }
    }
}
