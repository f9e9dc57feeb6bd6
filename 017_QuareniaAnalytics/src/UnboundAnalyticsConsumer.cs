/*
 * Writes each event to the console: a line with the current UTC time and the event type, then one
 * "key: value" line per feature of a special or custom event.
 */
using System;

namespace Quarenia.Analytics
{
    /// <summary>
    /// Methods are explicit interface implementations, reachable only through IAnalyticsConsumer,
    /// and tracking works without any activation, unlike BaseAnalyticsConsumer.
    /// </summary>
    public sealed class UnboundAnalyticsConsumer : IAnalyticsConsumer
    {
        void IAnalyticsConsumer.Prepare(Action<Action> invokeOnNextFrameAction)
        {
        }

        void IAnalyticsConsumer.Activate()
        {
        }

        void IAnalyticsConsumer.Deactivate()
        {
        }

        void IAnalyticsConsumer.TrackEvent(AnalyticsEvent @event)
        {
            Console.WriteLine($"[{DateTimeOffset.UtcNow}][{@event.Type}]");
            if (@event is SpecialAnalyticsEvent specialEvent)
            {
                foreach (var pair in specialEvent.Features)
                {
                    Console.WriteLine($"{pair.Key}: {pair.Value}");
                }
            }
            else if (@event is CustomAnalyticsEvent customEvent)
            {
                foreach (var pair in customEvent.Features)
                {
                    Console.WriteLine($"{pair.Key}: {pair.Value}");
                }
            }
        }
    }
}
