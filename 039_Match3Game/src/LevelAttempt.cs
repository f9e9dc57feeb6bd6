/*
 * Serializable record of one level attempt, holding the attempt number and greed flags; Clone
 * returns a shallow copy.
 */
using Yuzu;

namespace Match3.Game
{
    public class LevelAttempt
    {
        [YuzuMember]
        public bool IsPunishedForGreediness;
        [YuzuMember]
        public bool IsPlayerGreedy;
        [YuzuMember]
        public int Attempt;

        public LevelAttempt Clone()
        {
            return (LevelAttempt)MemberwiseClone();
        }
    }
}
