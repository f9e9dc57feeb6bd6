/*
 * Contract AnalyticsManager calls: Prepare at registration, then Activate, Deactivate and
 * TrackEvent.
 */
using System;

namespace Quarenia.Analytics
{
    public interface IAnalyticsConsumer
    {
        void Prepare(Action<Action> invokeOnNextFrameAction);
        void Activate();
        void Deactivate();
        void TrackEvent(AnalyticsEvent @event);
    }
}
