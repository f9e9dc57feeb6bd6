/*
 * Measures how long a loading process takes in session real time, minus paused time, and how long
 * patching took, then reports both as a "Loading.Info" analytics event. Three callbacks handed to
 * a FillStateHelper share the timing fields. The first opens or closes pause and patch intervals
 * to match the Paused and Patching flags. The second resets the totals and moves any open
 * interval's start to the new start time. The third folds open intervals into the totals and sends
 * the event. The helper is started when the owner is in game and stopped otherwise, and the flag
 * setters notify it through ModelChanged.
 */
namespace Cyvinix.Solvelix.Common.Analytics
{
    using Core1.Common.CitronLifeCycle;
    using Core1.Common.Time;
    using Core1.Common.Utils;
    using Quarenia.Analytics;
    using Lime;
    using System;
    using Yuzu;


    [TangerineRegisterComponent]
    [TangerineMenuPath("Solvelix/")]
    [TangerineTooltip("Отправка события в аналитику о времени и завершении процесса загрузки\nSending an event to the analytics about the time and completion of the loading process")]
    public class SolvelixAnalyticsLoadingInfoComponent : CitronComponent<SolvelixAnalyticsLoadingInfoComponent>
    {
        private readonly FillStateHelper fillStateHelper;
        private double startTime;
        /// <summary>
        /// A non-null start marks an open interval; when it closes, its length is added into the
        /// matching delta.
        /// </summary>
        private double? pauseStartDate;
        private double pausedDelta;
        private double? patchingStartDate;
        private double patchingDelta;
        private bool paused;
        private bool patching;

        public SolvelixAnalyticsLoadingInfoComponent()
        {
            fillStateHelper = new FillStateHelper(false, true, false, _ =>
                    {
                        if (Paused)
                        {
                            // ??= keeps the existing start if the flag is still set on a later
                            // notification, so an open interval is not restarted.
                            pauseStartDate ??= TimeManager.Instance.SessionRealTime;
                        }
                        else if(pauseStartDate.HasValue)
                        {
                            pausedDelta += TimeManager.Instance.SessionRealTime - pauseStartDate.Value;
                            pauseStartDate = null;
                        }
                        if (Patching)
                        {
                            patchingStartDate ??= TimeManager.Instance.SessionRealTime;
                        }
                        else if(patchingStartDate.HasValue)
                        {
                            patchingDelta += TimeManager.Instance.SessionRealTime - patchingStartDate.Value;
                            patchingStartDate = null;
                        }
                    },
                    () =>
                    {
                        startTime = TimeManager.Instance.SessionRealTime;
                        pausedDelta = 0;
                        patchingDelta = 0;
                        if (pauseStartDate.HasValue)
                        {
                            // An interval open at reset is counted only from the new start time.
                            pauseStartDate = startTime;
                        }
                        if (patchingStartDate.HasValue)
                        {
                            patchingStartDate = startTime;
                        }
                    },
                    () =>
                    {
                        if (pauseStartDate.HasValue)
                        {
                            pausedDelta += TimeManager.Instance.SessionRealTime - pauseStartDate.Value;
                            // Restarting the open interval at the current time lets a later close
                            // add only the time after this report, not count it twice.
                            pauseStartDate = TimeManager.Instance.SessionRealTime;
                        }
                        if (patchingStartDate.HasValue)
                        {
                            patchingDelta += TimeManager.Instance.SessionRealTime - patchingStartDate.Value;
                            patchingStartDate = TimeManager.Instance.SessionRealTime;
                        }
                        // loadTime subtracts pauses but not patching: for example, start 10, now
                        // 40 and paused 5 gives 25, while patchTime is reported as a separate
                        // total.
                        AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent($"Loading.Info",
                            default(PrivacyRegulationsSeverity),
                            new ValueTuple<string, object>("loadTime", TimeManager.Instance.SessionRealTime - startTime - pausedDelta),
                            new ValueTuple<string, object>("patchTime", patchingDelta)
                            ), SolvelixAnalytics.AnalyticsCommonTag
                        );
                    }
                );
        }

        protected override void OnInGameOwnerChanged()
        {
            base.OnInGameOwnerChanged();

            // A null owner counts as not in game, so the helper is stopped.
            if (Owner?.IsInGame() ?? false)
            {
                fillStateHelper.Start();
            }
            else
            {
                fillStateHelper.Stop();
            }
        }

        [YuzuMember]
        public bool Paused
        {
            get => paused;
            [Obsolete("Yuzu only")]
            set
            {
                paused = value;
                OnPropertiesChangedPartial();
            }
        }

        [YuzuMember]
        public bool Patching
        {
            get => patching;
            [Obsolete("Yuzu only")]
            set
            {
                patching = value;
                OnPropertiesChangedPartial();
            }
        }

        private void OnPropertiesChangedPartial()
        {
            fillStateHelper.ModelChanged();
        }
    }
}
