/*
 * Keeps persistent win and lose counts for each string id in AsyncStorage2 shared storage and
 * turns them into a loss ratio. Each id has a current window and the one before it. A window rolls
 * over when a result arrives more than 30 days after the current window began. GetLoseFactor reads
 * both windows together, so the ratio covers at most two windows of results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Time;
using Yuzu;

namespace CyvaNex.Common.Statistics
{
    public class WinLoseStatistics
    {
        /// <summary>
        /// Created lazily by the Instance getter on first access.
        /// </summary>
        private static WinLoseStatistics instance;

        public static WinLoseStatistics Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new WinLoseStatistics();
                    instance.Activate();
                }
                return instance;
            }
        }

        public void TrackWinLose(string id, bool isWin)
        {
            AsyncStorage2<SharedStorage>.Change<Storage>(delegate(ref Storage storage)
            {
                // The first result for an unknown id creates an empty element and stores it in the
                // map.
                if (!storage.WinLoseByIdMap.TryGetValue(id, out var value))
                {
                    value = new Storage.WinLooseElement();
                    storage.WinLoseByIdMap[id] = value;
                }
                var winLooseElement = value;
                // The first tracked result starts the window at the current time, so the rollover
                // check below cannot fire on that call.
                if (!winLooseElement.CurRangeStartDate.HasValue)
                {
                    winLooseElement.CurRangeStartDate = TimeManager.Instance.Now;
                }
                // On rollover, the current counts replace the previous ones and the older previous
                // counts are discarded. For example, a window started on day 0 and a result on day
                // 31 make the window's counts the previous ones; the current window restarts at
                // zero from now and this result is the first one counted in it.
                if ((TimeManager.Instance.Now - value.CurRangeStartDate.Value).TotalDays > 30.0)
                {
                    value.PrevRangeLoseCount = value.CurRangeLoseCount;
                    value.PrevRangeWinCount = value.CurRangeWinCount;
                    value.CurRangeLoseCount = 0;
                    value.CurRangeWinCount = 0;
                    value.CurRangeStartDate = TimeManager.Instance.Now;
                }
                if (isWin)
                {
                    value.CurRangeWinCount++;
                }
                else
                {
                    value.CurRangeLoseCount++;
                }
            }, true);
        }

        /// <summary>
        /// Returns losses divided by all results across both windows. If the current window has 2
        /// losses and 1 win and the previous one has 1 loss and 4 wins, the result is 3 / 8 =
        /// 0.375. An unknown id, or an id with no results, gives 0. Reading never rolls windows
        /// over; that happens only in TrackWinLose.
        /// </summary>
        public float GetLoseFactor(string id)
        {
            Storage.WinLooseElement value;
            bool found;
            
            found = AsyncStorage2<SharedStorage>.Instance.Get<Storage>().WinLoseByIdMap.TryGetValue(id, out value);
            
            if (!found)
            {
                return 0f;
            }
            int loseCount = value.CurRangeLoseCount + value.PrevRangeLoseCount;
            int winCount = value.CurRangeWinCount + value.PrevRangeWinCount;
            if (winCount + loseCount == 0)
            {
                return 0f;
            }
            return (float)loseCount / (float)(winCount + loseCount);
        }

        private void Activate()
        {
        }

        private class Storage : IAsyncStorage2Member
        {
            void IAsyncStorage2Member.OnChanged()
            {
            }

            /// <summary>
            /// The map and each element are copied, so changing the clone's counters leaves the
            /// source untouched. MemberwiseClone alone would leave both sharing one dictionary.
            /// </summary>
            IAsyncStorage2Member IAsyncStorage2Member.Clone()
            {
                Storage clone = (Storage)MemberwiseClone();
                clone.WinLoseByIdMap = WinLoseByIdMap.ToDictionary((KeyValuePair<string, WinLooseElement> pair) => pair.Key, (KeyValuePair<string, WinLooseElement> pair) => pair.Value.Clone());
                return clone;
            }

            [YuzuMember]
            public Dictionary<string, WinLooseElement> WinLoseByIdMap = new Dictionary<string, WinLooseElement>();

            public class WinLooseElement
            {
                [YuzuMember]
                public int PrevRangeLoseCount;

                [YuzuMember]
                public int PrevRangeWinCount;

                [YuzuMember]
                public int CurRangeLoseCount;

                [YuzuMember]
                public int CurRangeWinCount;

                [YuzuMember]
                public DateTimeOffset? CurRangeStartDate;

                public WinLooseElement Clone()
                {
                    return MemberwiseClone() as WinLooseElement;
                }
            }
        }
    }
}
