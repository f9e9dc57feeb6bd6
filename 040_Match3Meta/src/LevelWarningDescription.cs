/*
 * Holds one warning: level number, optional tier, message text, criticality flag.
 */
using Lime;
using Match3.Meta;
using Yuzu.Json;

namespace Match3.Meta
{
    public struct LevelWarningDescription
    {
        public int NumberLevel;
        public int? NumberTier;
        public string WarningMessage;
        public bool IsCritical;
    }
}
