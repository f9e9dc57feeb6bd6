using System.Linq;

namespace Quarenia.Analytics
{
    public partial class AnalyticsManager
    {
        /// <summary>
        /// Stashes the event until activation. Once active, each consumer that shares a tag with
        /// the event, or where either side has no tags, gets its own copy of the event.
        /// </summary>
        public void TrackEvent(AnalyticsEvent @event, params string[] tags)
        {
            if (!activated)
            {
                eventStash.Enqueue((@event, tags));
                return;
            }

            foreach (var (consumer, consumerTags) in consumers)
            {
                if (tags == null || tags.Length == 0 || consumerTags == null || consumerTags.Length == 0 || tags.Intersect(consumerTags).Any())
                {
                    consumer.TrackEvent(@event.Clone());
                }
            }
        }
    }
}
