// ReSharper disable LoopCanBeConvertedToQuery
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using JetBrains.Annotations;
using Lime;

namespace Cyvinix.Core1.Common.ExtAnimation
{
    /// <summary>
    /// Animation engine that layers per-animation start modes, manual marker blending, batch-scoped
    /// restore and request queues over the base engine. Settings and mutable state come from an
    /// ExtAnimationEngineComponent on the animation's owner node. When that component is absent or
    /// has no settings for the animation, start mode falls back to IgnoreSameMarker and blending to
    /// the default enum value.
    /// </summary>
    public class ExtAnimationEngine : CitronLifeCycle.CitronLifeCycle.DefaultAnimationEngine
    {
        /// <summary>
        /// Shared instance; the engine keeps no fields of its own, so all per-animation state lives
        /// in the component's AnimationRuntimeState.
        /// </summary>
        public static readonly ExtAnimationEngine Instance = new ExtAnimationEngine();

        /// <summary>
        /// Caller-initiated runs pass byQueue false, so the start-mode gate and queue policy both
        /// apply to them.
        /// </summary>
        public override bool TryRunAnimation(Animation animation, string markerId, double animationTimeCorrection = 0)
        {
            return TryRunAnimationInner(animation, markerId, animationTimeCorrection, false);
        }

        /// <summary>
        /// Resolves settings and state, derives the marker that is logically playing, and applies
        /// the start-mode gate. SimpleCheck then runs the restore, queue and blending stages before
        /// the base engine starts anything. Returns false when the request is ignored, only queued,
        /// or names no existing marker.
        /// </summary>
        private bool TryRunAnimationInner(Animation animation, string markerId, double animationTimeCorrection, bool byQueue)
        {
            AnimationRuntimeState runtimeState;
            AnimationSettings? settings;
            // Runtime state is looked up only when settings exist, so an animation without
            // settings never gets queueing, restore or batch blending.
            if (animation.OwnerNode.Components.TryGet<ExtAnimationEngineComponent>(out var component) &&
                component.TryGetAnimationSettingsFor(animation, out var foundSettings))
            {
                runtimeState = component.EnsureRuntimeStateFor(animation);
                settings = foundSettings;
            }
            else
            {
                runtimeState = null;
                settings = null;
            }
            
            var startMode = settings?.StartMode ?? AnimationExtensions.StartMode.IgnoreSameMarker;
            // Finds the marker the animation is logically playing. For a blended marker it takes
            // the text after the first separator: with separator "To", "IdleToWalk" gives "Walk",
            // and "AToBToC" gives "BToC". A marker without the separator is returned whole.
            string GetCorrectRunningMarkerId()
            {
                switch (settings?.BlendingType ?? default)
                {
                    case AnimationExtensions.BlendingType.None:
                        return animation.RunningMarkerId;
                    case AnimationExtensions.BlendingType.Manual:
                    default:
                    {
                        // Within one blending batch, later calls reuse the marker recorded at the
                        // batch's first run. Transitions are then built from what was playing
                        // before the batch, not from a blend an earlier call in the same batch
                        // just started.
                        if (settings?.BlendingBatchProvider != null)
                        {
                            // The placeholder -2 is always overwritten by GetBatchIndex; a
                            // negative provider index counts as no batch.
                            var batchIndex = -2;
                            GetBatchIndex(settings!.Value.BlendingBatchProvider, ref batchIndex);

                            if (batchIndex >= 0 && runtimeState != null && runtimeState.BlendingLastRunBatchIndex >= 0
                                && runtimeState.BlendingLastRunBatchIndex == batchIndex)
                            {
                                return runtimeState.BlendingOnLastRunCorrectMarkerId;
                            }
                        }

                        if (animation.RunningMarkerId == null)
                            return null;

                        // A null separator in the settings falls back to "To", the same default
                        // the blending stage uses, so both stages split and build names alike.
                        var manualBlendingSeparator = settings?.ManualBlendingSeparator ?? "To";
                        var fromIndex = animation.RunningMarkerId.IndexOf(
                            manualBlendingSeparator, StringComparison.Ordinal);
                        return fromIndex < 0
                            ? animation.RunningMarkerId
                            : animation.RunningMarkerId.Substring(fromIndex + manualBlendingSeparator.Length);
                    }
                }
            }
            var correctRunningMarkerId = GetCorrectRunningMarkerId();

            // Three stages run in order: batch restore, which may start and return early; queue
            // policy, which may defer and return false; then blending and the base run.
            bool SimpleCheck()
            {
                // The first call in a new restore batch snapshots the correct and real running
                // marker, elapsed time and running flag, then continues as a normal run.
                if (settings?.RestoreBatchProvider != null)
                {
                    var batchIndex = -2;
                    GetBatchIndex(settings.Value.RestoreBatchProvider, ref batchIndex);

                    if (batchIndex >= 0 && runtimeState != null)
                    {
                        if (runtimeState.RestoreLastRunBatchIndex != batchIndex)
                        {
                            runtimeState.CommitRestore(batchIndex, correctRunningMarkerId,
                                animation.RunningMarkerId, animation.GetElapsedTime(), animation.IsRunning);
                        }
                        else if (runtimeState.RestoreOnLastRunCorrectMarkerId == markerId
                                 && runtimeState.RestoreOnLastRunRealMarkerId != animation.RunningMarkerId)
                        {
                            // Cleaning first returns all pending items' and the running marker's
                            // stop handlers to the animation before the marker is restarted.
                            runtimeState.TryCleanQueue(animation);
                            var executeResult = base.TryRunAnimation(
                                animation, runtimeState.RestoreOnLastRunRealMarkerId, 0);
                            animation.RewindAmount(
                                runtimeState.RestoreOnLastRunTimeAmount, settings!.Value.RestoreInvocationMode);
                            // The restored marker is stopped again if it was not running when the
                            // snapshot was taken.
                            if (!runtimeState.RestoreOnLastRunIsRunning)
                                animation.IsRunning = false;

                            return executeResult;
                        }
                    }
                }


                // Runs started from RaiseStopped pass byQueue true and skip this stage; otherwise
                // a dequeued marker would be queued again instead of started.
                if (runtimeState != null && settings != null && !byQueue)
                {
                    switch (settings.Value.QueueType)
                    {
                        case QueueType.None:
                            break;

                        // Keeps at most one pending marker while something plays or is pending.
                        // Each branch returns false, because the request is deferred or dropped,
                        // not started.
                        case QueueType.OnlyLastWithTruncation:
                            if ((animation.IsRunning && animation.RunningMarkerId != null)
                                || runtimeState.Queue.Count > 0)
                            {
                                if (runtimeState.Queue.Count == 0)
                                {
                                    // With nothing pending, asking for the marker already
                                    // logically playing does nothing.
                                    if (correctRunningMarkerId != markerId)
                                        runtimeState.TryAddToEmptyQueue(animation, markerId);
                                    // else do nothing
                                }
                                else
                                {
                                    // Asking for the playing marker cancels the pending one; any
                                    // other marker replaces it.
                                    if (correctRunningMarkerId == markerId)
                                    {
                                        runtimeState.TryCleanQueue(animation);
                                    }
                                    else
                                    {
                                        runtimeState.TryCleanQueueWithAdd(animation, markerId);
                                    }
                                }

                                return false;
                            }
                            break;
                        
                        // Always replaces any pending marker with the newest request, even when it
                        // equals the playing marker.
                        case QueueType.OnlyLastNoTruncation:
                            if ((animation.IsRunning && animation.RunningMarkerId != null)
                                || runtimeState.Queue.Count > 0)
                            {
                                if (runtimeState.Queue.Count == 0)
                                {
                                    runtimeState.TryAddToEmptyQueue(animation, markerId);
                                }
                                else
                                {
                                    runtimeState.TryCleanQueueWithAdd(animation, markerId);
                                }

                                return false;
                            }
                            break;
                        
                        // Appends requests but collapses loops. Asking for the playing marker
                        // clears the queue. Asking for a queued one keeps the queue up to its last
                        // occurrence: with queue [A, B, C], a request for B leaves [A, B].
                        case QueueType.AllWithTruncation:
                            if ((animation.IsRunning && animation.RunningMarkerId != null)
                                || runtimeState.Queue.Count > 0)
                            {
                                if (correctRunningMarkerId == markerId)
                                {
                                    runtimeState.TryCleanQueue(animation);
                                }
                                else if (runtimeState.Queue.FindLastIndex(
                                        item => item.MarkerId == markerId) is var existing && existing >= 0)
                                {
                                    runtimeState.TryTruncateQueue(animation, existing);
                                }
                                else if (runtimeState.Queue.Count == 0)
                                {
                                    runtimeState.TryAddToEmptyQueue(animation, markerId);
                                }
                                else
                                {
                                    runtimeState.TryAddToNotEmptyQueue(animation, markerId);
                                }

                                return false;
                            }
                            break;
                        
                        // Appends every request, duplicates included, while anything plays or is
                        // pending.
                        case QueueType.AllNoTruncation:
                            if ((animation.IsRunning && animation.RunningMarkerId != null)
                                || runtimeState.Queue.Count > 0)
                            {
                                if (runtimeState.Queue.Count == 0)
                                {
                                    runtimeState.TryAddToEmptyQueue(animation, markerId);
                                }
                                else
                                {
                                    runtimeState.TryAddToNotEmptyQueue(animation, markerId);
                                }

                                return false;
                            }
                            break;
                    }
                }


                // None starts the requested marker as is. Manual and any other value first look
                // for a transition marker. With correct marker "Idle" and request "Walk" that is
                // "IdleToWalk", then plain "Walk". When neither exists nothing starts and the
                // result is false. A null correct marker gives "ToWalk" for the first lookup.
                switch (settings?.BlendingType ?? default)
                {
                    case AnimationExtensions.BlendingType.None:
                        return base.TryRunAnimation(animation, markerId, animationTimeCorrection);

                    case AnimationExtensions.BlendingType.Manual:
                    default:
                        string markerIdWithBlending;
                        {
                            var manualBlendingSeparator = settings?.ManualBlendingSeparator ?? "To";
                            markerIdWithBlending = 
                                $"{correctRunningMarkerId}{manualBlendingSeparator}{markerId}";
                            if (animation.Markers.TryFind(markerIdWithBlending) == null)
                            {
                                markerIdWithBlending = markerId;
                                if (animation.Markers.TryFind(markerIdWithBlending) == null)
                                {
                                    markerIdWithBlending = null;
                                }
                            }
                        }
                        if (markerIdWithBlending == null)
                            return false;

                        // The blending snapshot is committed once per non-negative batch index. It
                        // records the correct marker from before this run, which
                        // GetCorrectRunningMarkerId reuses for the rest of the batch.
                        if (settings?.BlendingBatchProvider != null)
                        {
                            var batchIndex = -2;
                            GetBatchIndex(settings.Value.BlendingBatchProvider, ref batchIndex);

                            if (batchIndex >= 0 && runtimeState != null && runtimeState.BlendingLastRunBatchIndex != batchIndex)
                            {
                                runtimeState.CommitBlending(batchIndex, correctRunningMarkerId);
                            }
                        }

                        return base.TryRunAnimation(
                            animation, markerIdWithBlending, animationTimeCorrection);
                }
            }

            // Start-mode gate run before SimpleCheck; any case that breaks out ends in a false
            // return without touching the animation.
            switch (startMode)
            {
                case AnimationExtensions.StartMode.Always:
                    return SimpleCheck();

                case AnimationExtensions.StartMode.IgnoreSameMarker:
                {
                    // Compares against the next pending marker when the queue is non-empty, so a
                    // request equal to what will play next is ignored. Queued runs skip the
                    // comparison entirely.
                    var currentRunningMarkerId = runtimeState != null && runtimeState.Queue.Count > 0
                        ? runtimeState.Queue[0].MarkerId
                        : correctRunningMarkerId;
                    if (byQueue || currentRunningMarkerId != markerId)
                        return SimpleCheck();

                    break;
                }

                // Ignores the request only while the same logical marker is actually running.
                case AnimationExtensions.StartMode.IgnoreSameRunnedMarker:
                    if (animation.IsRunning && animation.RunningMarkerId != null
                        && correctRunningMarkerId == markerId)
                        break;

                    return SimpleCheck();

                // Ignores every request while any marker is running.
                case AnimationExtensions.StartMode.IgnoreAnyRunned:
                    if (animation.IsRunning && animation.RunningMarkerId != null)
                        break;

                    return SimpleCheck();

                // Starts only when no marker is set at all, running or not.
                case AnimationExtensions.StartMode.IgnoreAnyMarker:
                    if (correctRunningMarkerId == null)
                        return SimpleCheck();

                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(startMode), startMode, null);
            }

            return false;
        }

        /// <summary>
        /// Hands stop handlers between queued requests and starts the next queued marker after the
        /// base engine raises the stop.
        /// </summary>
        public override void RaiseStopped(Animation animation)
        {
            AnimationRuntimeState runtimeState;
            if (animation.OwnerNode.Components.TryGet<ExtAnimationEngineComponent>(out var component))
            {
                runtimeState = component.EnsureRuntimeStateFor(animation);
            }
            else
            {
                runtimeState = null;
            }
            
            // With a queue, the animation's current handlers were attached after the last request
            // was queued, so they move to the last item. The running marker's saved handlers are
            // put back for base.RaiseStopped to fire.
            if (runtimeState?.Queue.Count > 0)
            {
                if (animation.Stopped != null)
                    runtimeState.Queue[runtimeState.Queue.Count - 1].StoppedAction += animation.Stopped;
                if (animation.AssuredStopped != null)
                    runtimeState.Queue[runtimeState.Queue.Count - 1].AssuredStoppedAction += animation.AssuredStopped;

                animation.Stopped = runtimeState.RunningMarkerStoppedAction;
                animation.AssuredStopped = runtimeState.RunningMarkerAssuredStoppedAction;
                runtimeState.RunningMarkerStoppedAction = null;
                runtimeState.RunningMarkerAssuredStoppedAction = null;
            }
            else if (runtimeState != null)
            {
                // With an empty queue, saved running-marker handlers, for example those left by
                // TryCleanQueueWithAdd, join the animation's own so they fire now.
                if (runtimeState.RunningMarkerStoppedAction != null)
                    animation.Stopped += runtimeState.RunningMarkerStoppedAction;
                if (runtimeState.RunningMarkerAssuredStoppedAction != null)
                    animation.AssuredStopped += runtimeState.RunningMarkerAssuredStoppedAction;

                runtimeState.RunningMarkerStoppedAction = null;
                runtimeState.RunningMarkerAssuredStoppedAction = null;
            }

            // Fires the handlers just arranged above; the queue is only advanced afterwards.
            base.RaiseStopped(animation);

            if (runtimeState?.Queue.Count > 0)
            {
                // The head is removed before it is started, so the queue passed on holds only the
                // markers still waiting.
                var item = runtimeState.Queue[0];
                runtimeState.Queue.RemoveAt(0);

                if (runtimeState.Queue.Count > 0)
                {
                    // While more items wait, the head's handlers are held as running-marker
                    // handlers until its own stop, and byQueue true skips queue policy and the
                    // same-marker check.
                    runtimeState.RunningMarkerStoppedAction = item.StoppedAction;
                    runtimeState.RunningMarkerAssuredStoppedAction = item.AssuredStoppedAction;
                    TryRunAnimationInner(animation, item.MarkerId, 0, true);
                }
                else
                {
                    // For the last item its handlers go straight onto the animation after it
                    // starts. Assured handlers go through ScheduleAssuredStopped with true instead
                    // of a plain subscription.
                    TryRunAnimationInner(animation, item.MarkerId, 0, true);

                    if (item.StoppedAction != null)
                        animation.Stopped += item.StoppedAction;
                    if (item.AssuredStoppedAction != null)
                        animation.ScheduleAssuredStopped(item.AssuredStoppedAction, true);
                }
            }
        }

        /// <summary>
        /// Reads the provider's BatchIndex into the caller's variable; every caller checks the
        /// provider for null first.
        /// </summary>
        private void GetBatchIndex([CanBeNull] IBatchProvider batchProvider, ref int batchIndex)
        {
            batchIndex = batchProvider!.BatchIndex;
        }

        /// <summary>
        /// Queue policy applied in SimpleCheck while a marker is running or requests are pending;
        /// None disables queueing.
        /// </summary>
        public enum QueueType
        {
            None = 0,
            OnlyLastWithTruncation = 1,
            OnlyLastNoTruncation = 2,
            AllWithTruncation = 3,
            AllNoTruncation = 4,
        }

        /// <summary>
        /// Immutable per-animation configuration. A null blending or restore provider turns off
        /// that batch feature, and a null separator means "To".
        /// </summary>
        public readonly struct AnimationSettings
        {
            public readonly AnimationExtensions.StartMode StartMode;
            public readonly AnimationExtensions.BlendingType BlendingType;
            [CanBeNull] public readonly IBatchProvider BlendingBatchProvider;
            [CanBeNull] public readonly string ManualBlendingSeparator;

            [CanBeNull] public readonly IBatchProvider RestoreBatchProvider;
            public readonly AnimationExtensions.TriggersInvocationMode RestoreInvocationMode;

            public readonly QueueType QueueType;

            public AnimationSettings(
                AnimationExtensions.StartMode startMode,
                AnimationExtensions.BlendingType blendingType, [CanBeNull] IBatchProvider blendingBatchProvider,
                [CanBeNull] string manualBlendingSeparator,
                [CanBeNull] IBatchProvider restoreBatchProvider,
                AnimationExtensions.TriggersInvocationMode restoreInvocationMode,
                QueueType queueType)
            {
                StartMode = startMode;
                BlendingType = blendingType;
                BlendingBatchProvider = blendingBatchProvider;
                ManualBlendingSeparator = manualBlendingSeparator;
                RestoreBatchProvider = restoreBatchProvider;
                RestoreInvocationMode = restoreInvocationMode;
                QueueType = queueType;
            }
        }

        /// <summary>
        /// Mutable per-animation state: the blending and restore snapshots, the pending queue, and
        /// the stop handlers detached from the running marker while requests wait.
        /// </summary>
        public class AnimationRuntimeState
        {
            /// <summary>
            /// -1 marks no committed batch; only non-negative indexes are committed, so the first
            /// real batch always differs.
            /// </summary>
            public int BlendingLastRunBatchIndex { get; private set; } = -1;
            
            public int RestoreLastRunBatchIndex { get; private set; } = -1;
            [CanBeNull] public string BlendingOnLastRunCorrectMarkerId { get; private set; }
            [CanBeNull] public string RestoreOnLastRunCorrectMarkerId { get; private set; }
            [CanBeNull] public string RestoreOnLastRunRealMarkerId { get; private set; }
            public double RestoreOnLastRunTimeAmount { get; private set; }
            public bool RestoreOnLastRunIsRunning { get; private set; }

            /// <summary>
            /// Queue[0] is the next marker to start. Each item's handlers belong to that item's
            /// request and fire when that marker stops.
            /// </summary>
            public List<QueueItem> Queue { get; } = new List<QueueItem>();

            /// <summary>
            /// Handlers of the currently playing marker, kept off the animation while requests are
            /// pending so that handlers added for a later request are not mixed in.
            /// </summary>
            public Action RunningMarkerStoppedAction;
            public Action RunningMarkerAssuredStoppedAction;

            public class QueueItem
            {
                public string MarkerId;
                public Action StoppedAction;
                public Action AssuredStoppedAction;

                public QueueItem(string markerId, Action stoppedAction, Action assuredStoppedAction)
                {
                    MarkerId = markerId;
                    StoppedAction = stoppedAction;
                    AssuredStoppedAction = assuredStoppedAction;
                }
            }

            public void CommitBlending(int batchIndex, [CanBeNull] string correctRunningMarkerId)
            {
                BlendingLastRunBatchIndex = batchIndex;
                BlendingOnLastRunCorrectMarkerId = correctRunningMarkerId;
            }

            public void CommitRestore(int batchIndex, [CanBeNull] string correctRunningMarkerId,
                [CanBeNull] string realRunningMarkerId, double runningTimeAmount, bool isRunning)
            {
                RestoreLastRunBatchIndex = batchIndex;
                RestoreOnLastRunCorrectMarkerId = correctRunningMarkerId;
                RestoreOnLastRunRealMarkerId = realRunningMarkerId;
                RestoreOnLastRunTimeAmount = runningTimeAmount;
                RestoreOnLastRunIsRunning = isRunning;
            }

            /// <summary>
            /// Only valid for an empty queue. It detaches the running marker's handlers and clears
            /// the animation's, so handlers a caller adds next belong to the new item.
            /// </summary>
            public void TryAddToEmptyQueue([NotNull] Animation animation, [NotNull] string markerId)
            {
                if (Queue.Count != 0)
                    return;

                RunningMarkerStoppedAction = animation.Stopped;
                RunningMarkerAssuredStoppedAction = animation.AssuredStopped;
                animation.Stopped = null;
                animation.AssuredStopped = null;

                Queue.Add(new QueueItem(markerId, null, null));
            }

            /// <summary>
            /// Only valid for a non-empty queue. Handlers now on the animation were added after the
            /// previous last item was queued, so they move to that item.
            /// </summary>
            public void TryAddToNotEmptyQueue([NotNull] Animation animation, [NotNull] string markerId)
            {
                if (Queue.Count == 0)
                    return;

                if (animation.Stopped != null)
                    Queue[Queue.Count - 1].StoppedAction += animation.Stopped;
                if (animation.AssuredStopped != null)
                    Queue[Queue.Count - 1].AssuredStoppedAction += animation.AssuredStopped;

                animation.Stopped = null;
                animation.AssuredStopped = null;

                Queue.Add(new QueueItem(markerId, null, null));
            }

            /// <summary>
            /// Drops items after keepFromIndex, which must be a valid index. With [A, B, C] and
            /// index 1, C's handlers are collected and C removed. Dropped and kept handlers go onto
            /// the animation, and RaiseStopped later moves them to the kept last item.
            /// </summary>
            public void TryTruncateQueue([NotNull] Animation animation, int keepFromIndex)
            {
                if (Queue.Count <= 0)
                    return;

                Action oldStoppedAction = null;
                Action oldAssuredStoppedAction = null;
                
                for (var i = keepFromIndex + 1; i < Queue.Count; i++)
                {
                    var item = Queue[i];
                    oldStoppedAction += item.StoppedAction;
                    oldAssuredStoppedAction += item.AssuredStoppedAction;
                }

                Queue.RemoveRange(keepFromIndex + 1, Queue.Count - (keepFromIndex + 1));

                if (oldStoppedAction != null)
                    animation.Stopped += oldStoppedAction;
                if (oldAssuredStoppedAction != null)
                    animation.AssuredStopped += oldAssuredStoppedAction;

                if (Queue[keepFromIndex].StoppedAction != null)
                    animation.Stopped += Queue[keepFromIndex].StoppedAction;
                if (Queue[keepFromIndex].AssuredStoppedAction != null)
                    animation.AssuredStopped += Queue[keepFromIndex].AssuredStoppedAction;

                Queue[keepFromIndex].StoppedAction = null;
                Queue[keepFromIndex].AssuredStoppedAction = null;
            }

            /// <summary>
            /// Empties the queue and returns every pending and running-marker handler to the
            /// animation, so all of them fire at the current marker's next stop.
            /// </summary>
            public void TryCleanQueue([NotNull] Animation animation)
            {
                if (Queue.Count <= 0)
                    return;

                Action oldStoppedAction = null;
                Action oldAssuredStoppedAction = null;

                foreach (var item in Queue)
                {
                    oldStoppedAction += item.StoppedAction;
                    oldAssuredStoppedAction += item.AssuredStoppedAction;
                }

                Queue.Clear();

                if (oldStoppedAction != null)
                    animation.Stopped += oldStoppedAction;
                if (oldAssuredStoppedAction != null)
                    animation.AssuredStopped += oldAssuredStoppedAction;

                if (RunningMarkerStoppedAction != null)
                    animation.Stopped += RunningMarkerStoppedAction;
                if (RunningMarkerAssuredStoppedAction != null)
                    animation.AssuredStopped += RunningMarkerAssuredStoppedAction;
            
                RunningMarkerStoppedAction = null;
                RunningMarkerAssuredStoppedAction = null;
            }

            /// <summary>
            /// Replaces the whole queue with one new item. Old items' handlers and the animation's
            /// current ones are folded into the running marker's, so they fire when the current
            /// marker stops. The new item starts with none.
            /// </summary>
            public void TryCleanQueueWithAdd([NotNull] Animation animation, [NotNull] string markerId)
            {
                if(Queue.Count <= 0)
                    return;

                Action oldStoppedAction = null;
                Action oldAssuredStoppedAction = null;

                foreach (var item in Queue)
                {
                    oldStoppedAction += item.StoppedAction;
                    oldAssuredStoppedAction += item.AssuredStoppedAction;
                }

                Queue.Clear();

                if (oldStoppedAction != null)
                    RunningMarkerStoppedAction += oldStoppedAction;
                if (oldAssuredStoppedAction != null)
                    RunningMarkerAssuredStoppedAction += oldAssuredStoppedAction;

                if (animation.Stopped != null)
                    RunningMarkerStoppedAction += animation.Stopped;
                if (animation.AssuredStopped != null)
                    RunningMarkerAssuredStoppedAction += animation.AssuredStopped;

                animation.Stopped = null;
                animation.AssuredStopped = null;

                Queue.Add(new QueueItem(markerId, null, null));
            }
        }
    }
}
