/*
 * Creates weighted tags for cell race locks: content attachment gets weight 2, while damage and
 * spawn underlay get weight 1. Comparing tags ranks a content lock above the other two, and those
 * two compare equal.
 */
using System;

namespace Match3.Game.Common
{
    public static class CellRaceLockTag
    {
        //При присоединении контента к фишке
        public static ICellRaceLockTag CreateForContent()
        {
            return new LockTag(2);
        }

        //При уроне по фишке
        public static ICellRaceLockTag CreateForDamage()
        {
            return new LockTag(1);
        }

        //При подложке фишке
        public static ICellRaceLockTag CreateForSpawnUnderlay()
        {
            return new LockTag(1);
        }

        private class LockTag : ICellRaceLockTag, IComparable<ICellRaceLockTag>
        {
            public int Weight { get; }

            public LockTag(int weight)
            {
                Weight = weight;
            }

            public int CompareTo(ICellRaceLockTag other)
            {
                // Ordering depends on Weight alone; a null other throws, because its Weight is
                // read directly.
                return Weight.CompareTo(other.Weight);
            }
        }
    }
}
