/*
 * Editor-only list of free-text comments on a node; RemoveOnAssetCook marks it for removal from
 * cooked assets.
 */
using System.Collections.Generic;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.Components
{
    [RemoveOnAssetCook]
    public class CommentComponent : NodeComponent
    {
        private List<string> comments;

        [YuzuMember]
        public List<string> Comments
        {
            get => comments;
            [System.Obsolete("Yuzu only")]
            set => comments = value;
        }
    }
}
