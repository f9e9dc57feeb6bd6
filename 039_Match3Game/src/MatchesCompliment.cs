/*
 * Chooses a compliment animation for a combo count. Initialize reads a widget's animations whose
 * ids are a prefix plus an integer and keys them by that integer. The lookup initializes on first
 * use and takes the entry with the largest key not above the counter. Show and ShowRoutine pass
 * that id and the start marker to the base class, or do nothing.
 */
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.Assets;
using Lime;

namespace Match3.Game
{
    public class MatchesCompliment : Match3Compliment
    {
        private const string MatchAnimationPrefix = "Matches_";

        private const string StartMarkerId = "Start";

        /// <summary>
        /// Kept in ascending key order, which the early break in the lookup depends on.
        /// </summary>
        private readonly SortedList<int, string> compliments;

        private bool isInitialized;

        public MatchesCompliment(PlayBoard playBoard, string complimentWidgetPath)
            : base(playBoard, complimentWidgetPath)
        {
            compliments = new SortedList<int, string>();
        }

        public void Initialize()
        {
            var worldCake = AssetsManager.Instance.GetSimpleSync<Widget>(complimentWidgetPath).Value;

            if (worldCake != null)
            {
                compliments.Clear();

                foreach (var animation in worldCake.Animations)
                {
                    if (animation.Id?.StartsWith(MatchAnimationPrefix) != true)
                    {
                        continue;
                    }

                    var animationId = animation.Id;
                    // For example, "Matches_5" yields the postfix "5" and key 5; a postfix that is
                    // not an integer is skipped.
                    var postfix = animationId.Substring(MatchAnimationPrefix.Length, animationId.Length - MatchAnimationPrefix.Length);

                    if (int.TryParse(postfix, out var matchCount))
                    {
                        // The indexer overwrites, so a duplicate count keeps the later animation
                        // rather than throwing.
                        compliments[matchCount] = animation.Id;
                    }
                }
            }

            // Set even when the widget is null, so a failed load is not retried on later lookups.
            isInitialized = true;
        }

        public IEnumerator<object> ShowRoutine(int comboCounter)
        {
            if (TryGetComplimentAnimationId(comboCounter, out var animationId))
            {
                return ShowRoutine(animationId, StartMarkerId);
            }

            // Returns an empty enumerator, so callers can iterate it like a real routine when no
            // compliment applies.
            return Enumerable.Empty<object>().GetEnumerator();
        }

        public void Show(int comboCounter)
        {
            if (TryGetComplimentAnimationId(comboCounter, out var animationId))
            {
                Show(animationId, StartMarkerId);
            }
        }

        private bool TryGetComplimentAnimationId(int comboCounter, out string animationId)
        {
            if (!isInitialized)
            {
                Initialize();
            }

            animationId = null;

            // With keys 3, 5 and 8, counter 6 picks the id for 5; counter 2 leaves null and
            // returns false.
            foreach (var (matchCount, complimentAnimationId) in compliments)
            {
                if (comboCounter < matchCount)
                {
                    break;
                }

                animationId = complimentAnimationId;
            }

            return animationId != null;
        }
    }
}
