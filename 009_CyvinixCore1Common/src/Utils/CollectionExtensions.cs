/*
 * Binary search over a list sorted in ascending order, with the comparison given either as a
 * delegate or through IComparable.
 */
using System.Collections.Generic;
using System;

namespace Cyvinix.Core1.Common.Utils
{
    public static class CollectionExtensions
    {
        public static (int Index, bool IsExact) BinarySearch<TElement, TSearch>(
            this IList<TElement> list,
            in TSearch search)
            where TElement : IComparable<TSearch>
        {
            // A lambda can't capture an in parameter, so it captures a copy instead.
            var searchCopy = search;
            return BinarySearch(list, checkValue => checkValue.CompareTo(searchCopy));
        }

        /// <summary>
        /// compareWithRequiredValue returns a negative value when the element lies before the
        /// target. On a miss, the result is the index of the first larger element, clamped to the
        /// last index: in [1, 3, 5], searching 4 gives (2, false), and searching 9 also gives (2,
        /// false).
        /// </summary>
        public static (int Index, bool IsExact) BinarySearch<TElement>(
            this IList<TElement> list,
            Func<TElement, int> compareWithRequiredValue)
        {
            if (list == null)
            {
                throw new ArgumentNullException(nameof(list));
            }

            if (list.Count == 0)
            {
                return (-1, true);
            }

            int firstIndex = 0;
            int lastIndex = list.Count - 1;

            while (firstIndex <= lastIndex)
            {
                int middleIndex = (int)Math.Floor((firstIndex + lastIndex) / 2.0);
                var middleValue = list[middleIndex];
                switch (Math.Sign(compareWithRequiredValue(middleValue)))
                {
                    case -1:
                        firstIndex = middleIndex + 1;
                        continue;
                    case 1:
                        lastIndex = middleIndex - 1;
                        continue;
                    default:
                        return (middleIndex, true);
                }
            }

            return (Math.Min(firstIndex, list.Count - 1), false);
        }
    }
}
