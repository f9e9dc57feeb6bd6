/*
 * Level pack config with Yuzu-serialized TierToUnlockKB and KeyTier, where -1 means no key tier.
 */
using Yuzu;
using Match3.Game;

namespace Match3.Meta
{
    public class LevelTierPackConfig: TierPackConfig
    {
        [YuzuMember]
        public int TierToUnlockKB;
        [YuzuMember]
        public int KeyTier = -1;

        public bool HaveKeyTier => KeyTier != -1;
    }
}
