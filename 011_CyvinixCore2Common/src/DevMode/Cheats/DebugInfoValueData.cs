/*
 * Immutable bundle for one debug readout: an optional value, a coloured flag, a history length,
 * and a minimum and maximum that both default to zero.
 */
namespace Cyvinix.Core2.Common.DevMode.Cheats
{
    public readonly struct DebugInfoValueData
    {
        public readonly float? Value;
        public readonly bool Colored;
        public readonly int HistorySize;
        public readonly float MinValue;
        public readonly float MaxValue;
        
        public DebugInfoValueData(float? value, bool colored, int historySize, float minValue = 0, float maxValue = 0)
        {
            Value = value;
            Colored = colored;
            HistorySize = historySize;
            MinValue = minValue;
            MaxValue = maxValue;
        }
    }
}
