/*
 * Gathers developer debug readouts and shows them as an on-screen overlay of text lines and
 * rolling graphs. Activate creates the single instance, which registers a built-in DefaultInfo
 * provider; other code adds providers or fixed caption/value pairs through lock handles.
 * ToggleDebugInfoVisibility attaches or detaches a DebugInfoFrame under Game.Root and calls
 * OnActivated or OnDeactivated on the registered providers. While the frame is attached, its
 * Updating handlers pull EnumerateStrings and EnumerateValues on each update and reuse, add or
 * unlink widgets to match. Begin and end presenters on the frame measure its own draw calls and
 * render time, so DefaultInfo can subtract the overlay's cost from the game's figures.
 */
using Cyvinix.Core1.Common.Assets;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.GameSystem;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using static Cyvinix.Core1.Common.Utils.LockHelper;

namespace Cyvinix.Core2.Common.DevMode.Cheats
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public class DebugInfoManager
    {
        /// <summary>
        /// Set once by Activate and never cleared here, so a null value is how IsActivated and the
        /// static TryAddDebugInfo overloads tell that the manager is not running.
        /// </summary>
        public static DebugInfoManager Instance { get; private set; }

        /// <summary>
        /// Font name given to every RichText the overlay creates, for both the text lines and the
        /// graph captions.
        /// </summary>
        private readonly string menuFontName;

        /// <summary>
        /// Holds the caption/value pairs registered through AddDebugInfo; its delegates keep
        /// additionalDebugInfo in step with it.
        /// </summary>
        private readonly LockHelper<(string Key, string Value)> additionalDebugInfoLockHelper;
        /// <summary>
        /// Read directly by EnumerateStrings and appended after all provider output, so fixed pairs
        /// always appear below the provider lines.
        /// </summary>
        private readonly List<(string Key, string Value)> additionalDebugInfo;
        /// <summary>
        /// Registered providers; the delegates given in the constructor make a provider added or
        /// released while the overlay is visible start or stop at once.
        /// </summary>
        private readonly LockHelper<IDebugInfoProvider> debugInfoProviders;
        /// <summary>
        /// Consumers are read only when a DebugInfoFrame is built, so one registered while the
        /// overlay is shown is seen only after the frame is recreated.
        /// </summary>
        private readonly LockHelper<DebugInfoFrame.ILifeCycleConsumer> frameLifeCycleConsumersLock;
        /// <summary>
        /// While this lock is held, EnumerateValues strips the numbers from every graph sample, so
        /// graphs keep their widgets but receive no new data.
        /// </summary>
        private readonly LockHelper valuesEnumerationPausedLock;

        /// <summary>
        /// Layer the overlay frame is put on, fixed at activation.
        /// </summary>
        private readonly int renderLayer;

        /// <summary>
        /// Private so that the only way to obtain an instance is Activate, which also runs
        /// Initialize.
        /// </summary>
        private DebugInfoManager(int renderLayer, string menuFontName)
        {
            this.menuFontName = menuFontName;
            this.renderLayer = renderLayer;
            additionalDebugInfo = new List<(string Key, string Value)>();
            // The first delegate adds the pair to additionalDebugInfo and the second removes it;
            // duplicate caption/value pairs are separate entries in the list and Remove takes out
            // the first match.
            additionalDebugInfoLockHelper = new LockHelper<(string Key, string Value)>(
                key => additionalDebugInfo.Add(key),
                key => additionalDebugInfo.Remove(key)
                );
            // No add or remove actions are needed here, since these helpers only track which keys
            // are present.
            frameLifeCycleConsumersLock = new LockHelper<DebugInfoFrame.ILifeCycleConsumer>(null, null);
            valuesEnumerationPausedLock = new LockHelper(null, null);
            debugInfoProviders = new LockHelper<IDebugInfoProvider>(
                provider =>
                {
                    // When the overlay is hidden nothing runs; ToggleDebugInfoVisibility activates
                    // the providers once the frame appears.
                    if (infoFrame != null)
                        provider.OnActivated();
                },
                provider =>
                {
                    // Mirrors the add case: a provider released while the overlay is hidden is not
                    // deactivated, because it was never activated.
                    if (infoFrame != null)
                        provider.OnDeactivated();
                }
            );
        }

        /// <summary>
        /// Called by Activate right after construction, so that Instance is already set when
        /// DefaultInfo is registered.
        /// </summary>
        private void Initialize()
        {
            InitializeDefaults();
        }

        /// <summary>
        /// The pair stays listed for as long as infoPresenceLock holds it; the value text is fixed
        /// at the moment of this call.
        /// </summary>
        public void AddDebugInfo(string caption, string text, ref ILock infoPresenceLock)
        {
            additionalDebugInfoLockHelper.Lock((caption, text), ref infoPresenceLock);
        }

        /// <summary>
        /// The pair is produced by a lambda that calls valueBuilder, so the text comes from
        /// valueBuilder rather than from a stored string; the context is passed through to the lock
        /// helper together with that builder.
        /// </summary>
        public void AddDebugInfo<TContext>(string caption, Func<string> valueBuilder, TContext context, ref IContextualLock<(string, string), TContext> infoPresenceLock)
        {
            additionalDebugInfoLockHelper.TryRelockByContext(
                () => (caption, valueBuilder()),
                context,
                ref infoPresenceLock
                );
        }

        /// <summary>
        /// Registration goes through the constructor's delegate, so the provider is activated
        /// immediately if the overlay is already on screen.
        /// </summary>
        public void AddDebugInfoProvider(IDebugInfoProvider provider, ref ILock lockInstance)
        {
            debugInfoProviders.Lock(provider, ref lockInstance);
        }

        /// <summary>
        /// Provider lines come first, in registration enumeration order, followed by the fixed
        /// pairs from AddDebugInfo.
        /// </summary>
        private IEnumerable<(string Caption, string Value)> EnumerateStrings()
        {
            return debugInfoProviders.EnumerateKeys()
                .SelectMany(provider => provider.OnGetDebugInfos()).Concat(additionalDebugInfo);
        }

        /// <summary>
        /// Feeds OnUpdatingGraphs; each tuple is a caption and the sample and display settings for
        /// one graph.
        /// </summary>
        private IEnumerable<(string, DebugInfoValueData)> EnumerateValues()
        {
            return debugInfoProviders.EnumerateKeys().SelectMany(
                provider =>
                {
                    var result = provider.OnGetValueDebugInfos();
                    // Rebuilding the data with a null value keeps the caption, colouring, history
                    // size and range, so the graph and its label stay on screen while
                    // OnUpdatingGraphs skips ProvideData for it.
                    return valuesEnumerationPausedLock.IsLocked() ? result.Select(el => (el.Key, new DebugInfoValueData(null, el.Value.Colored, el.Value.HistorySize, el.Value.MinValue, el.Value.MaxValue))) : result;
                }
            );
        }

        /// <summary>
        /// Each call flips the overlay: the first call builds and attaches a frame, the next
        /// unlinks it and drops the reference, and so on.
        /// </summary>
        private void ToggleDebugInfoVisibility()
        {
            if (infoFrame == null)
            {
                // Lifecycle consumers are captured here as they are now; later additions are not
                // seen by this frame.
                infoFrame = new DebugInfoFrame(this, frameLifeCycleConsumersLock.EnumerateKeys());
                Game.Root.AddNode(infoFrame);
            }
            else
            {
                infoFrame.Unlink();
                infoFrame = null;
            }

            // The frame state has already changed at this point, so activate reflects the new
            // visibility rather than the old one.
            var activate = infoFrame != null;
            foreach (var provider in debugInfoProviders.EnumerateKeysSafe())
            {
                if (activate) provider.OnActivated();
                else provider.OnDeactivated();
            }
        }

        /// <summary>
        /// Returns false without touching infoPresenceLock when the manager has not been activated,
        /// so callers can skip debug work safely in builds without it.
        /// </summary>
        public static bool TryAddDebugInfo(string key, string value, ref ILock infoPresenceLock)
        {
            if (!IsActivated())
                return false;
            Instance.AddDebugInfo(key, value, ref infoPresenceLock);
            return true;
        }

        /// <summary>
        /// Same as the string overload, but for values rebuilt through valueBuilder; false means
        /// nothing was registered.
        /// </summary>
        public static bool TryAddDebugInfo<TContext>(string key, Func<string> valueBuilder, TContext context, ref IContextualLock<(string, string), TContext> infoPresenceLock)
        {
            if (!IsActivated())
                return false;
            Instance.AddDebugInfo(key, valueBuilder, context, ref infoPresenceLock);
            return true;
        }


        /// <summary>
        /// Throws if called a second time, since Instance is never reset; renderLayer and
        /// menuFontName stay fixed for the life of the manager.
        /// </summary>
        public static void Activate(int renderLayer, string menuFontName)
        {
            if (Instance != null)
            {
                throw new InvalidOperationException($"{nameof(DebugInfoManager)} already activated");
            }
            Instance = new DebugInfoManager(renderLayer, menuFontName);
            Instance.Initialize();
        }

        public static bool IsActivated()
        {
            return Instance != null;
        }

        #region DefaultInfo

        /// <summary>
        /// Groups of default readouts switched on and off as a whole; each is a separate bit, so
        /// XOR in the cheat actions toggles one group, e.g. Basics|Memory (3) ^ Memory (2) gives
        /// Basics (1).
        /// </summary>
        [Flags]
        private enum DefaultInfoMode
        {
            Basics = 1 << 0,
            Memory = 1 << 1,
            FrameTime = 1 << 2,
            RenderTime = 1 << 3,
            UpdateTime = 1 << 4,
            Resolution = 1 << 5,
            Input = 1 << 6
        }

        /// <summary>
        /// A set bit moves that readout from a text line into a graph; a clear bit keeps it as
        /// text, provided its DefaultInfoMode group is on.
        /// </summary>
        [Flags]
        private enum DefaultInfoType
        {
            FPS = 1 << 0,
            UPS = 1 << 1,
            DrawCalls = 1 << 2,
            Memory = 1 << 3,
            VirtualMemory = 1 << 4,
            FrameTime = 1 << 5,
            RenderTime = 1 << 6,
            UpdateTime = 1 << 7,
            GC = 1 << 8
        }

        /// <summary>
        /// Persisted overlay settings read through AsyncStorage2 and changed by the cheat actions.
        /// </summary>
        private class LocalStorage : IAsyncStorage2Member
        {
            [Yuzu.YuzuMember]
            public DefaultInfoMode DefaultInfoMode;

            [Yuzu.YuzuMember]
            public DefaultInfoType ExtendInfoTypes;

            void IAsyncStorage2Member.OnChanged()
            {
            }

            /// <summary>
            /// A memberwise copy is a full copy here because both fields are enums.
            /// </summary>
            IAsyncStorage2Member IAsyncStorage2Member.Clone()
            {
                return (LocalStorage)MemberwiseClone();
            }
        }

        /// <summary>
        /// Non-null exactly while the overlay frame is attached to Game.Root; also consulted by the
        /// provider delegates and by DefaultInfo to read the overlay's own cost.
        /// </summary>
        private DebugInfoFrame infoFrame;
        private DefaultInfo defaultInfo;
        /// <summary>
        /// Held for the life of the manager, so the default provider is never released in this
        /// code.
        /// </summary>
        private ILock defaultInfoLock;
        private ILock defaultActionsLock;

        /// <summary>
        /// Registration of the cheat actions is skipped when no CheatsManager exists, but the debug
        /// info provider is still added.
        /// </summary>
        private void InitializeDefaults()
        {
            defaultInfo = new DefaultInfo(this);
            defaultInfo.Initialize();
            AddDebugInfoProvider(defaultInfo, ref defaultInfoLock);
            CheatsManager.Instance?.AddCheatActionsProvider(defaultInfo, ref defaultActionsLock);
        }

        /// <summary>
        /// Measures the time between a full-GC approach notice and completion on a background
        /// thread, and reports the summed milliseconds as a graph.
        /// </summary>
        private class GCTimeInfo : IDebugInfoProvider
        {
            /// <summary>
            /// Filled only on the main thread through InvokeOnMainThreadDeadlockFree, and summed
            /// and cleared when values are read, so each graph sample is the GC time since the
            /// previous read.
            /// </summary>
            private readonly List<TimeSpan> gcTimes = new List<TimeSpan>();

            IEnumerable<(string Caption, string Value)> IDebugInfoProvider.OnGetDebugInfos()
            {
                // Contributes no text lines, only the graph value.
                yield break;
            }

            IEnumerable<(string Key, DebugInfoValueData Value)> IDebugInfoProvider.OnGetValueDebugInfos()
            {
                // If no full GC finished since the last read, the sum is 0, so the graph shows a
                // zero sample rather than skipping one.
                yield return ("GC (ms)", new DebugInfoValueData(
                    (float)gcTimes.Sum(time => time.TotalMilliseconds), historySize: 120, maxValue: 10f, colored: true));
                gcTimes.Clear();
            }

            void IDebugInfoProvider.OnActivated()
            {
                // A background thread is used because WaitForFullGCApproach and
                // WaitForFullGCComplete block; IsBackground keeps it from holding the process
                // open.
                new Thread(() =>
                {
                    // Both thresholds are 1, the lowest values the runtime accepts, so notices
                    // arrive as close to the collection as allowed.
                    GC.RegisterForFullGCNotification(1, 1);
                    var sw = new Stopwatch();
                    while (true)
                    {
                        // Waits at most 100 ms; Timeout loops back to wait again, Succeeded starts
                        // timing, and any other status such as Canceled ends the thread.
                        var approach = GC.WaitForFullGCApproach(100);
                        switch (approach)
                        {
                            case GCNotificationStatus.Succeeded:
                                sw.Restart();
                                break;
                            case GCNotificationStatus.Timeout:
                                continue;
                            default:
                                return;
                        }

                        var complete = GC.WaitForFullGCComplete();

                        sw.Stop();
                        // A failed or cancelled completion leaves the loop, ending the thread
                        // without recording a time.
                        if (complete != GCNotificationStatus.Succeeded) break;
                        var elapsedTime = sw.Elapsed;
                        // The sample is handed to the main thread so gcTimes is only touched
                        // there.
                        ApplicationExtensions.InvokeOnMainThreadDeadlockFree(() => gcTimes.Add(elapsedTime));
                    }
                })
                { IsBackground = true }.Start();
            }

            void IDebugInfoProvider.OnDeactivated()
            {
                // Cancelling the notification makes the pending wait return Canceled, which ends
                // the background thread.
                GC.CancelFullGCNotification();
            }
        }

        /// <summary>
        /// Built-in provider of frame rate, draw calls, timings, memory, window and input readouts,
        /// plus the cheat actions that choose which of them show and whether as text or graph.
        /// </summary>
        private class DefaultInfo : IDebugInfoProvider, ICheatActionsProvider
        {
            private readonly DebugInfoManager manager;

            /// <summary>
            /// Two independent starters for each profiling helper: DebugInfo is held while the
            /// overlay is visible and Exact is toggled from the cheat menu.
            /// </summary>
            private enum ProfilerKey
            {
                DebugInfo,
                Exact
            }

            /// <summary>
            /// The last two constructor delegates subscribe and unsubscribe OnAssetLoaded on
            /// AssetFromBundleLoaded.
            /// </summary>
            private readonly FillStateHelper<ProfilerKey> assetsProfilingFillStateHelper;
            /// <summary>
            /// Given empty actions, so this helper only records whether GC profiling is on for the
            /// IsStarted checks below.
            /// </summary>
            private readonly FillStateHelper<ProfilerKey> gcProfilingFillStateHelper;

            /// <summary>
            /// Per-asset load times grouped by the flag in the event data; each is summed and
            /// cleared on every graph read.
            /// </summary>
            private readonly List<TimeSpan> assetsBackgroundLoadingTimes = new List<TimeSpan>();
            private readonly List<TimeSpan> assetsMainLoadingTimes = new List<TimeSpan>();

            /// <summary>
            /// The last* fields feed text lines and keep their value until the next render; the
            /// consumable* fields feed graphs and are set to null after being read, so a graph gets
            /// each render sample only once.
            /// </summary>
            private int lastDrawCalls;
            private int? consumableDrawCalls;

            private int lastRealDrawCalls;
            private int? consumableRealDrawCalls;

            private TimeSpan lastRenderTime;
            private TimeSpan? consumableRenderTime;

            private TimeSpan lastRealRenderTime;
            private TimeSpan? consumableRealRenderTime;

            public DefaultInfo(DebugInfoManager manager)
            {
                this.manager = manager;
                // The subscribe delegate reads AssetsManager.Instance when it runs, not when this
                // constructor runs.
                assetsProfilingFillStateHelper = new FillStateHelper<ProfilerKey>(true, false, null, () => AssetsManager.Instance.AssetFromBundleLoaded += OnAssetLoaded, () => AssetsManager.Instance.AssetFromBundleLoaded -= OnAssetLoaded);
                gcProfilingFillStateHelper = new FillStateHelper<ProfilerKey>(true, false, null, () => { }, () => { });
            }

            public void Initialize()
            {
                // Runs after each rendered frame. Example: with Renderer.DrawCalls 150 and the
                // overlay's own delta 20, Draw Calls becomes 130 and the Real value 150; render
                // time is reduced by the overlay's own time in the same way.
                Game.Instance.FrameRenderFinished += () =>
                {
                    var frame = manager.infoFrame;
                    // Without a visible frame there is nothing to subtract, so the real and
                    // adjusted figures are equal.
                    var delta = frame?.GetDrawCallsDelta() ?? 0;
                    var span = frame?.GetOwnRenderTime() ?? TimeSpan.Zero;
                    lastRealDrawCalls = Lime.Renderer.DrawCalls;
                    consumableRealDrawCalls = Lime.Renderer.DrawCalls;
                    lastDrawCalls = Lime.Renderer.DrawCalls - delta;
                    consumableDrawCalls = Lime.Renderer.DrawCalls - delta;
                    lastRealRenderTime = Game.Instance.LastRenderTime;
                    consumableRealRenderTime = Game.Instance.LastRenderTime;
                    lastRenderTime = Game.Instance.LastRenderTime - span;
                    consumableRenderTime = Game.Instance.LastRenderTime - span;
                };
            }

            /// <summary>
            /// Item1 is the load time and Item2 selects the list: true goes to the background list,
            /// false to the main one.
            /// </summary>
            private void OnAssetLoaded((TimeSpan, bool) data)
            {
                if (data.Item2)
                    assetsBackgroundLoadingTimes.Add(data.Item1);
                else
                    assetsMainLoadingTimes.Add(data.Item1);
            }

            /// <summary>
            /// Each block emits a text line only when its DefaultInfoMode group is on and its
            /// ExtendInfoTypes bit is off; OnGetValueDebugInfos checks the opposite bit, so a
            /// readout appears either as text or as a graph, never both.
            /// </summary>
            IEnumerable<(string Caption, string Value)> IDebugInfoProvider.OnGetDebugInfos()
            {
                if ((AsyncStorage2<LocalUnsafeStorage>.Instance.Get<LocalStorage>().DefaultInfoMode.HasFlag(DefaultInfoMode.Basics)) &&
                    !AsyncStorage2<LocalUnsafeStorage>.Instance.Get<LocalStorage>().ExtendInfoTypes.HasFlag(DefaultInfoType.FPS))
                {
                    yield return ("FPS", $"{Game.Window.DirectWindow.FPS:F2}");
                }

                if ((AsyncStorage2<LocalUnsafeStorage>.Instance.Get<LocalStorage>().DefaultInfoMode.HasFlag(DefaultInfoMode.Basics)) &&
                    !AsyncStorage2<LocalUnsafeStorage>.Instance.Get<LocalStorage>().ExtendInfoTypes.HasFlag(DefaultInfoType.UPS))
                {
                    yield return ("UPS", $"{Game.Instance.LastUps:F2}");
                }

                if ((AsyncStorage2<LocalUnsafeStorage>.Instance.Get<LocalStorage>().DefaultInfoMode.HasFlag(DefaultInfoMode.Basics)) &&
                     !AsyncStorage2<LocalUnsafeStorage>.Instance.Get<LocalStorage>().ExtendInfoTypes.HasFlag(DefaultInfoType.DrawCalls))
                {
                    // Both lines use the same switch, so the adjusted and real counts are always
                    // shown together.
                    yield return ("Draw Calls", $"{lastDrawCalls}");
                    yield return ("Draw Calls Real (include Debug Info)", $"{lastRealDrawCalls}");
                }

                if ((AsyncStorage2<LocalUnsafeStorage>.Instance.Get<LocalStorage>().DefaultInfoMode.HasFlag(DefaultInfoMode.FrameTime)) &&
                    !AsyncStorage2<LocalUnsafeStorage>.Instance.Get<LocalStorage>().ExtendInfoTypes.HasFlag(DefaultInfoType.FrameTime))
                {
                    yield return ("Frame Time", $"{Game.Instance.LastFrameTime.TotalMilliseconds:F4}");
                }

                if ((AsyncStorage2<LocalUnsafeStorage>.Instance.Get<LocalStorage>().DefaultInfoMode.HasFlag(DefaultInfoMode.RenderTime)) &&
                    !AsyncStorage2<LocalUnsafeStorage>.Instance.Get<LocalStorage>().ExtendInfoTypes.HasFlag(DefaultInfoType.RenderTime))
                {
                    yield return ("Render Time", $"{lastRenderTime.TotalMilliseconds:F4}");
                    yield return ("Render Time Real (include Debug Info)", $"{lastRealRenderTime.TotalMilliseconds:F4}");
                }

                if ((AsyncStorage2<LocalUnsafeStorage>.Instance.Get<LocalStorage>().DefaultInfoMode.HasFlag(DefaultInfoMode.UpdateTime)) &&
                    !AsyncStorage2<LocalUnsafeStorage>.Instance.Get<LocalStorage>().ExtendInfoTypes.HasFlag(DefaultInfoType.UpdateTime))
                {
                    yield return ("Update Time Full", $"{Game.Instance.LastUpdateFullTime.TotalMilliseconds:F4}");
                    yield return ("Update Time Single", $"{Game.Instance.LastUpdateSingleTime.TotalMilliseconds:F4}");
                }

                // GC counts depend on GC profiling being started, by the visible overlay or by the
                // cheat action, rather than on a DefaultInfoMode group.
                if (gcProfilingFillStateHelper.IsStarted && !AsyncStorage2<LocalUnsafeStorage>.Instance.Get<LocalStorage>().ExtendInfoTypes.HasFlag(DefaultInfoType.GC))
                {
                    yield return ("GC 0Gen Count", $"{GC.CollectionCount(0)}");
                    yield return ("GC 1Gen Count", $"{GC.CollectionCount(1)}");
                    yield return ("GC 2Gen Count", $"{GC.CollectionCount(2)}");
                }

                if (AsyncStorage2<LocalUnsafeStorage>.Instance.Get<LocalStorage>().DefaultInfoMode.HasFlag(DefaultInfoMode.Memory))
                {
                    if (!AsyncStorage2<LocalUnsafeStorage>.Instance.Get<LocalStorage>().ExtendInfoTypes.HasFlag(DefaultInfoType.Memory))
                    {
                        // Whole megabytes by integer division, e.g. 52,428,800 bytes gives 50; the
                        // false argument reads the figure without forcing a collection.
                        yield return ("Memory", $"{GC.GetTotalMemory(false) / 1024 / 1024}");
                    }

                    if (!AsyncStorage2<LocalUnsafeStorage>.Instance.Get<LocalStorage>().ExtendInfoTypes.HasFlag(DefaultInfoType.VirtualMemory))
                    {
                        yield return ("Virtual memory", $"{Lime.CommonTexture.TotalMemoryUsedMb}");
                    }
                }

                // Resolution and Input groups have no ExtendInfoTypes bit, so they are only ever
                // shown as text.
                if (AsyncStorage2<LocalUnsafeStorage>.Instance.Get<LocalStorage>().DefaultInfoMode.HasFlag(DefaultInfoMode.Resolution))
                {
                    yield return ("Window Size", $"{Game.Window.DirectWindow.ClientSize}");
                    yield return ("Resolution", $"{Game.Window.GetResolution()}");
                    yield return ("Root Size", $"{Game.Root.Size}");
                }

                if (AsyncStorage2<LocalUnsafeStorage>.Instance.Get<LocalStorage>().DefaultInfoMode.HasFlag(DefaultInfoMode.Input))
                {
                    yield return ("Focused Widget", $"{Lime.Widget.Focused}");
                    yield return ("Node under mouse", $"{Lime.WidgetContext.Current?.NodeUnderMouse}");
                    yield return ("Node captured by mouse", $"{Lime.WidgetContext.Current?.NodeCapturedByMouse}");
                }

                // Lifecycle debug lines are appended whatever the settings, after all default
                // readouts.
                foreach (var debugInfo in CitronLifeCycle.GetDebugInfo())
                {
                    yield return debugInfo;
                }
            }

            /// <summary>
            /// Graph counterpart of OnGetDebugInfos; entries appear only when their ExtendInfoTypes
            /// bit is set, and the order here sets the order of new graphs in the overlay.
            /// </summary>
            IEnumerable<(string Key, DebugInfoValueData Value)> IDebugInfoProvider.OnGetValueDebugInfos()
            {
                if (AsyncStorage2<LocalUnsafeStorage>.Instance.Get<LocalStorage>().DefaultInfoMode.HasFlag(DefaultInfoMode.Basics) &&
                    AsyncStorage2<LocalUnsafeStorage>.Instance.Get<LocalStorage>().ExtendInfoTypes.HasFlag(DefaultInfoType.FPS))
                {
                    // minValue 30 sets the low end of the colour scale, so rates near 30 and below
                    // are coloured as the worst case.
                    yield return ("FPS",
                        new DebugInfoValueData((float)Game.Window.DirectWindow.FPS, historySize: 120, minValue: 30f,
                            colored: true));
                }

                if (AsyncStorage2<LocalUnsafeStorage>.Instance.Get<LocalStorage>().DefaultInfoMode.HasFlag(DefaultInfoMode.Basics) &&
                    AsyncStorage2<LocalUnsafeStorage>.Instance.Get<LocalStorage>().ExtendInfoTypes.HasFlag(DefaultInfoType.UPS))
                {
                    yield return ("UPS",
                        new DebugInfoValueData(Game.Instance.LastUps, historySize: 120, minValue: 30f, colored: true));
                }

                if (AsyncStorage2<LocalUnsafeStorage>.Instance.Get<LocalStorage>().DefaultInfoMode.HasFlag(DefaultInfoMode.Basics) &&
                     AsyncStorage2<LocalUnsafeStorage>.Instance.Get<LocalStorage>().ExtendInfoTypes.HasFlag(DefaultInfoType.DrawCalls))
                {
                    // A null value here, when no frame was rendered since the last read, makes
                    // OnUpdatingGraphs skip ProvideData for this graph.
                    yield return ("Draw Calls",
                        new DebugInfoValueData(consumableDrawCalls, historySize: 120, maxValue: 140f, colored: true));
                    // Cleared immediately after the yield so that the next read reports nothing
                    // until FrameRenderFinished supplies a new sample.
                    consumableDrawCalls = null;
                    yield return ("Draw Calls Real (include Debug Info)",
                        new DebugInfoValueData(consumableRealDrawCalls, historySize: 120, maxValue: 140f, colored: true));
                    consumableRealDrawCalls = null;
                }

                if ((AsyncStorage2<LocalUnsafeStorage>.Instance.Get<LocalStorage>().DefaultInfoMode.HasFlag(DefaultInfoMode.FrameTime)) &&
                    AsyncStorage2<LocalUnsafeStorage>.Instance.Get<LocalStorage>().ExtendInfoTypes.HasFlag(DefaultInfoType.FrameTime))
                {
                    yield return ("Frame Time",
                        new DebugInfoValueData((float)Game.Instance.LastFrameTime.TotalMilliseconds, historySize: 120,
                            maxValue: 32f, colored: true));
                }

                if (AsyncStorage2<LocalUnsafeStorage>.Instance.Get<LocalStorage>().DefaultInfoMode.HasFlag(DefaultInfoMode.RenderTime) &&
                    AsyncStorage2<LocalUnsafeStorage>.Instance.Get<LocalStorage>().ExtendInfoTypes.HasFlag(DefaultInfoType.RenderTime))
                {
                    // Same consume-once pattern as the draw calls, converted to milliseconds; a
                    // null TimeSpan stays a null float.
                    yield return ("Render Time",
                        new DebugInfoValueData((float?)consumableRenderTime?.TotalMilliseconds, historySize: 120,
                            maxValue: 140f, colored: true));
                    consumableRenderTime = null;
                    yield return ("Render Time Real (include Debug Info)",
                        new DebugInfoValueData((float?)consumableRealRenderTime?.TotalMilliseconds, historySize: 120,
                            maxValue: 140f, colored: true));
                    consumableRealRenderTime = null;
                }

                if (AsyncStorage2<LocalUnsafeStorage>.Instance.Get<LocalStorage>().DefaultInfoMode.HasFlag(DefaultInfoMode.UpdateTime) &&
                    AsyncStorage2<LocalUnsafeStorage>.Instance.Get<LocalStorage>().ExtendInfoTypes.HasFlag(DefaultInfoType.UpdateTime))
                {
                    yield return ("Update Time Full",
                        new DebugInfoValueData((float)Game.Instance.LastUpdateFullTime.TotalMilliseconds,
                            historySize: 120, maxValue: 16f, colored: true));
                    yield return ("Update Time Single",
                        new DebugInfoValueData((float)Game.Instance.LastUpdateSingleTime.TotalMilliseconds,
                            historySize: 120, maxValue: 16f, colored: true));
                }

                // Shown whenever asset profiling is started by either key, regardless of the
                // stored settings.
                if (assetsProfilingFillStateHelper.IsStarted)
                {
                    yield return ("Loading Assets Main (ms)", new DebugInfoValueData((float)assetsMainLoadingTimes.Sum(time => time.TotalMilliseconds), historySize: 120, maxValue: 10f, colored: true));
                    // Cleared right after the sum is yielded, so each sample covers only loads
                    // since the previous read.
                    assetsMainLoadingTimes.Clear();
                    yield return ("Loading Background (ms)", new DebugInfoValueData((float)assetsBackgroundLoadingTimes.Sum(time => time.TotalMilliseconds), historySize: 120, maxValue: 10f, colored: true));
                    assetsBackgroundLoadingTimes.Clear();
                }

                if (gcProfilingFillStateHelper.IsStarted &&
                    AsyncStorage2<LocalUnsafeStorage>.Instance.Get<LocalStorage>().ExtendInfoTypes.HasFlag(DefaultInfoType.GC))
                {
                    // Cumulative counts since process start, so this graph only rises; colouring
                    // is off, so its colour does not depend on the value.
                    yield return ("GC 0Gen Count", new DebugInfoValueData(GC.CollectionCount(0), historySize: 120, maxValue: 0f, colored: false));
                    yield return ("GC 1Gen Count", new DebugInfoValueData(GC.CollectionCount(1), historySize: 120, maxValue: 0f, colored: false));
                    yield return ("GC 2Gen Count", new DebugInfoValueData(GC.CollectionCount(2), historySize: 120, maxValue: 0f, colored: false));
                }

                if (AsyncStorage2<LocalUnsafeStorage>.Instance.Get<LocalStorage>().DefaultInfoMode.HasFlag(DefaultInfoMode.Memory))
                {
                    if (AsyncStorage2<LocalUnsafeStorage>.Instance.Get<LocalStorage>().ExtendInfoTypes.HasFlag(DefaultInfoType.Memory))
                    {
                        // Integer megabytes, the same integer division as the text line.
                        yield return ("Memory", new DebugInfoValueData(GC.GetTotalMemory(false) / 1024 / 1024, historySize: 120, maxValue: 0f, colored: false));
                    }

                    if (AsyncStorage2<LocalUnsafeStorage>.Instance.Get<LocalStorage>().ExtendInfoTypes.HasFlag(DefaultInfoType.VirtualMemory))
                    {
                        yield return ("Virtual memory", new DebugInfoValueData((float)Lime.CommonTexture.TotalMemoryUsedMb, historySize: 120, maxValue: 0f, colored: false));
                    }
                }
            }

            /// <summary>
            /// Holding the DebugInfo key while the overlay is visible does not disturb a separate
            /// Exact start from the cheat menu, and the reverse.
            /// </summary>
            void IDebugInfoProvider.OnActivated()
            {
                assetsProfilingFillStateHelper.Start(ProfilerKey.DebugInfo);
                gcProfilingFillStateHelper.Start(ProfilerKey.DebugInfo);
            }

            void IDebugInfoProvider.OnDeactivated()
            {
                // Releases only the DebugInfo key, so profiling started from the cheat menu keeps
                // running.
                assetsProfilingFillStateHelper.Stop(ProfilerKey.DebugInfo);
                gcProfilingFillStateHelper.Stop(ProfilerKey.DebugInfo);
            }

            /// <summary>
            /// The labels are built when actions are enumerated, so their Enable or Disable wording
            /// reflects the state at that moment.
            /// </summary>
            IEnumerable<CheatAction> ICheatActionsProvider.OnGetCheatActions()
            {
                yield return new CheatAction(
                    new[] { "Debug", "Debug Info" },
                    $"{(assetsProfilingFillStateHelper.IsStartedBy(ProfilerKey.Exact) ? "Disable" : "Enable")} Assets Profiling", () =>
                    {
                        // Checks only the Exact key, so the action toggles the menu's own start
                        // and leaves the overlay's start alone.
                        if (assetsProfilingFillStateHelper.IsStartedBy(ProfilerKey.Exact))
                            assetsProfilingFillStateHelper.Stop(ProfilerKey.Exact);
                        else
                            assetsProfilingFillStateHelper.Start(ProfilerKey.Exact);
                    }
                    );
                yield return new CheatAction(
                    new[] { "Debug", "Debug Info" },
                    $"{(gcProfilingFillStateHelper.IsStartedBy(ProfilerKey.Exact) ? "Disable" : "Enable")} GC Profiling", () =>
                    {
                        if (gcProfilingFillStateHelper.IsStartedBy(ProfilerKey.Exact))
                            gcProfilingFillStateHelper.Stop(ProfilerKey.Exact);
                        else
                            gcProfilingFillStateHelper.Start(ProfilerKey.Exact);
                    }
                    );

                // One action per DefaultInfoMode value; each XORs its bit into the stored mode,
                // turning that group on or off.
                foreach (DefaultInfoMode type in Enum.GetValues(typeof(DefaultInfoMode)))
                {
                    yield return new CheatAction(
                        new[] { "Debug", "Debug Info" },
                        $"Switch {type}", () =>
                        {
                            // The change goes through AsyncStorage2 so the updated setting is
                            // persisted and seen by the next enumeration.
                            AsyncStorage2<LocalUnsafeStorage>.Change<LocalStorage>((ref LocalStorage storage) => storage.DefaultInfoMode ^= type, true);
                        }
                    );
                }

                // One action per DefaultInfoType value; flipping a bit moves that readout between
                // text line and graph.
                foreach (DefaultInfoType type in Enum.GetValues(typeof(DefaultInfoType)))
                {
                    yield return new CheatAction(
                        new[] { "Debug", "Debug Info" },
                        $"Toggle view {type}", () =>
                        {
                            AsyncStorage2<LocalUnsafeStorage>.Change<LocalStorage>((ref LocalStorage storage) => storage.ExtendInfoTypes ^= type, true);
                        }
                    );
                }
            }

            void ICheatActionsProvider.OnHandleInput()
            {
            }
        }

        #endregion

        #region Widgets

        /// <summary>
        /// Overlay widget: graphs stacked above text lines, rebuilt on every update from the
        /// manager's enumerations, with presenters that bracket its own drawing to measure its
        /// cost.
        /// </summary>
        private class DebugInfoFrame : Lime.Frame
        {
            /// <summary>
            /// Implementations are notified when any graph in the overlay is clicked.
            /// </summary>
            public interface ILifeCycleConsumer
            {
                void OnGraphClicked();
            }

            /// <summary>
            /// Used both as the font size and as the height per text line, so multi-line values get
            /// matching height.
            /// </summary>
            private const float LineHeight = 20f;

            private static readonly Lime.Color4 MainColor = new Lime.Color4(200, 200, 200);
            private static readonly Lime.Color4 TitleColor = new Lime.Color4(255, 143, 68);


            /// <summary>
            /// Draws a half-transparent rectangle behind each RichText, sized to its measured text
            /// so the background hugs the words rather than the full widget width.
            /// </summary>
            private class TextBackgroundPresenter : Lime.IPresenter
            {
                private class RenderObject : Lime.WidgetRenderObject
                {
                    public Lime.Vector2 Position;
                    public Lime.Vector2 Size;
                    public Lime.Color4 Color;

                    public override void Render()
                    {
                        PrepareRenderState();
                        Lime.Renderer.DrawRect(Position, Size, Color);
                    }
                }

                private readonly Lime.Color4 color;

                public TextBackgroundPresenter(Lime.Color4 color)
                {
                    this.color = color;
                }

                public Lime.RenderObject GetRenderObject(Lime.Node node)
                {
                    var widget = (Lime.RichText)node;
                    var result = Lime.RenderObjectPool<RenderObject>.Acquire();
                    result.CaptureRenderState(widget);
                    // Multiplying by GlobalColor makes the background fade with the widget's
                    // inherited colour and alpha.
                    result.Color = color * widget.GlobalColor;
                    result.Position = widget.ContentPosition;
                    result.Size = widget.MeasureText().Size;
                    return result;
                }

                /// <summary>
                /// Returns false so the background never takes hits.
                /// </summary>
                public bool PartialHitTest(Lime.Node node, ref Lime.HitTestArgs args) => false;
            }

            /// <summary>
            /// Placed in CompoundPresenter so its render object runs before the frame's content and
            /// records the starting draw count and time.
            /// </summary>
            private class BeginDrawPresenter : Lime.IPresenter
            {
                private class RenderObject : Lime.RenderObject
                {
                    public DebugInfoFrame Frame;

                    public override void Render()
                    {
                        // Flushing first makes the draw count include batched work queued before
                        // the overlay, so none of it is charged to the overlay.
                        Lime.Renderer.Flush();
                        Frame.ownStartDrawCalls = Lime.Renderer.DrawCalls;
                        Frame.renderTimeStopWatch.Restart();
                    }

                    /// <summary>
                    /// Pooled objects are reused, so the frame reference is dropped on release to
                    /// avoid keeping a detached frame alive.
                    /// </summary>
                    protected override void OnRelease()
                    {
                        base.OnRelease();
                        Frame = null;
                    }
                }


                private readonly DebugInfoFrame frame;

                public BeginDrawPresenter(DebugInfoFrame frame)
                {
                    this.frame = frame;
                }

                public Lime.RenderObject GetRenderObject(Lime.Node node)
                {
                    var result = Lime.RenderObjectPool<RenderObject>.Acquire();
                    result.Frame = frame;
                    return result;
                }

                public bool PartialHitTest(Lime.Node node, ref Lime.HitTestArgs args) => false;
            }

            /// <summary>
            /// Placed in CompoundPostPresenter so it closes the measurement after the frame's
            /// content has been drawn.
            /// </summary>
            private class EndDrawPresenter : Lime.IPresenter
            {
                private class RenderObject : Lime.RenderObject
                {
                    public DebugInfoFrame Frame;

                    public override void Render()
                    {
                        // Flushing forces the overlay's queued draws out so they are counted
                        // before reading DrawCalls.
                        Lime.Renderer.Flush();
                        Frame.ownEndDrawCalls = Lime.Renderer.DrawCalls;
                        Frame.renderTimeStopWatch.Stop();
                        Frame.ownRenderTime = Frame.renderTimeStopWatch.Elapsed;
                    }

                    protected override void OnRelease()
                    {
                        base.OnRelease();
                        Frame = null;
                    }
                }


                private readonly DebugInfoFrame frame;

                public EndDrawPresenter(DebugInfoFrame frame)
                {
                    this.frame = frame;
                }

                public Lime.RenderObject GetRenderObject(Lime.Node node)
                {
                    var result = Lime.RenderObjectPool<RenderObject>.Acquire();
                    result.Frame = frame;
                    return result;
                }

                public bool PartialHitTest(Lime.Node node, ref Lime.HitTestArgs args) => false;
            }

            private readonly DebugInfoManager manager;
            private readonly List<ILifeCycleConsumer> lifeCycleConsumers;
            private readonly Lime.Frame graphsFrame;
            private readonly Lime.Frame textsFrame;
            private readonly Dictionary<string, (Lime.RichText RichText, DebugGraph Graph)> graphWidgetsMap;
            /// <summary>
            /// Written during rendering and read in the FrameRenderFinished handler; volatile keeps
            /// each read current.
            /// </summary>
            private volatile int ownStartDrawCalls;
            private volatile int ownEndDrawCalls;
            private readonly Stopwatch renderTimeStopWatch;
            private TimeSpan ownRenderTime;

            /// <summary>
            /// Consumers are copied into a list so later changes to the source enumeration do not
            /// affect this frame.
            /// </summary>
            public DebugInfoFrame(DebugInfoManager manager, IEnumerable<ILifeCycleConsumer> consumers)
            {
                lifeCycleConsumers = new List<ILifeCycleConsumer>();
                graphWidgetsMap = new Dictionary<string, (Lime.RichText, DebugGraph)>();
                renderTimeStopWatch = new Stopwatch();
                this.manager = manager;

                Layer = manager.renderLayer;
                Id = "DebugInfoFrame";

                Layout = new Lime.LinearLayout(Lime.LayoutDirection.TopToBottom) { Spacing = 2f };

                graphsFrame = new Lime.Frame { Id = "DebugInfoGraphs", Layout = new Lime.LinearLayout(Lime.LayoutDirection.TopToBottom) { Spacing = 2f } };
                graphsFrame.Updating += OnUpdatingGraphs;
                AddNode(graphsFrame);

                textsFrame = new Lime.Frame { Id = "DebugInfoTexts", Layout = new Lime.LinearLayout(Lime.LayoutDirection.TopToBottom) { Spacing = 2f } };
                textsFrame.Updating += OnUpdatingTexts;
                AddNode(textsFrame);

                // Begin and end presenters wrap the frame's own drawing; their figures come back
                // through GetDrawCallsDelta and GetOwnRenderTime.
                CompoundPresenter.Add(new BeginDrawPresenter(this));
                CompoundPostPresenter.Add(new EndDrawPresenter(this));

                if (consumers != null)
                    lifeCycleConsumers.AddRange(consumers);
            }

            /// <summary>
            /// Clamped at zero so a lower end count, such as after a counter reset between frames,
            /// never adds draw calls back. Example: start 100, end 120 gives 20; start 120, end 5
            /// gives 0.
            /// </summary>
            public int GetDrawCallsDelta()
            {
                return Math.Max(0, ownEndDrawCalls - ownStartDrawCalls);
            }

            public TimeSpan GetOwnRenderTime()
            {
                return ownRenderTime;
            }

            /// <summary>
            /// Graphs are matched by caption: existing ones are reused, new captions get a label
            /// and graph, and captions no longer reported are removed.
            /// </summary>
            private void OnUpdatingGraphs(float delta)
            {
                // Starts with every current caption; each one seen this update is removed, so what
                // remains at the end is stale.
                var currentStrings = new HashSet<string>(graphWidgetsMap.Keys);

                foreach (var value in manager.EnumerateValues())
                {
                    var caption = value.Item1;
                    var graphValue = value.Item2;

                    currentStrings.Remove(caption);
                    if (!graphWidgetsMap.TryGetValue(caption, out var pair))
                    {
                        // The graph is given no data provider, so its own Updating does nothing
                        // and data arrives only through ProvideData below; its history size and
                        // range are fixed when it is created.
                        pair = (CreateRichText(new Lime.SerializableFont(manager.menuFontName)), new DebugGraph(null, graphValue.Colored, graphValue.HistorySize, graphValue.MinValue, graphValue.MaxValue));
                        graphsFrame.AddNode(pair.RichText);
                        graphsFrame.AddNode(pair.Graph);
                        // Click handling is wired only if consumers existed when the frame was
                        // built, and only on newly created graphs.
                        if (lifeCycleConsumers.Count > 0)
                        {
                            pair.Graph.HitTestTarget = true;
                            pair.Graph.HitTestMethod = Lime.HitTestMethod.BoundingRect;
                            pair.Graph.Clicked += () =>
                            {
                                foreach (var consumer in lifeCycleConsumers)
                                    consumer.OnGraphClicked();
                            };
                        }

                        graphWidgetsMap[caption] = pair;
                    }

                    if (graphValue.Value.HasValue)
                    {
                        pair.Graph.ProvideData(graphValue.Value.Value);
                    }

                    // The label shows the lowest and highest values in the graph's history, e.g.
                    // "10 -> 42".
                    ApplyTextToRichText(caption, $"{pair.Graph.MinValue} -> {pair.Graph.MaxValue}", pair.RichText);
                }

                foreach (var toDelete in currentStrings)
                {
                    var pair = graphWidgetsMap[toDelete];
                    pair.RichText.Unlink();
                    pair.Graph.Unlink();
                    graphWidgetsMap.Remove(toDelete);
                }
            }

            /// <summary>
            /// Reuses text nodes by position. Example: 5 nodes and 3 strings update 3 nodes and
            /// unlink 2; 5 nodes and 7 strings update all 5 and add 2.
            /// </summary>
            private void OnUpdatingTexts(float delta)
            {
                // A single enumerator is shared by both loops, so the second loop continues from
                // where the first one stopped.
                using var enumerator = manager.EnumerateStrings().GetEnumerator();

                List<Lime.Node> toDelete = null;
                foreach (var node in textsFrame.Nodes)
                {
                    var richText = (Lime.RichText)node;
                    if (enumerator.MoveNext())
                    {
                        ApplyTextToRichText(enumerator.Current.Caption, enumerator.Current.Value, richText);
                    }
                    else
                    {
                        // Nodes are collected first and unlinked after the loop because unlinking
                        // while iterating textsFrame.Nodes would change the collection.
                        toDelete ??= new List<Lime.Node>();
                        toDelete.Add(node);
                    }
                }

                if (toDelete != null)
                {
                    foreach (var node in toDelete)
                    {
                        node.Unlink();
                    }
                }

                while (enumerator.MoveNext())
                {
                    var newRichText = CreateRichText(new Lime.SerializableFont(manager.menuFontName));
                    ApplyTextToRichText(enumerator.Current.Caption, enumerator.Current.Value, newRichText);
                    textsFrame.AddNode(newRichText);
                }
            }

            /// <summary>
            /// The caption goes in the C style and the value is escaped, so markup characters in
            /// values show literally; an empty or null value shows the caption alone.
            /// </summary>
            private void ApplyTextToRichText(string caption, string text, Lime.RichText richText)
            {
                var nodeText = string.IsNullOrEmpty(text)
                    ? $"<C>{caption}</C>"
                    : $"<C>{caption}</C>: {Lime.RichText.Escape(text)}";
                // Height grows with the number of newlines, e.g. "a\nb" has one, giving two lines
                // of 20 = 40.
                var linesCount = nodeText.Count(c => c == '\n');

                richText.MinMaxHeight = LineHeight * (linesCount + 1);
                richText.Text = nodeText;
            }

            /// <summary>
            /// The D and C styles share the font and size and differ only in colour;
            /// ApplyTextToRichText uses C for captions.
            /// </summary>
            private static Lime.RichText CreateRichText(Lime.SerializableFont font)
            {
                return new Lime.RichText
                {
                    Nodes =
                    {
                        new Lime.TextStyle
                        {
                            Font = font,
                            Id = "D",
                            TextColor = MainColor,
                            Size = LineHeight
                        },
                        new Lime.TextStyle
                        {
                            Font = font,
                            Id = "C",
                            TextColor = TitleColor,
                            Size = LineHeight
                        }
                    },
                    MinMaxHeight = LineHeight,
                    MinMaxWidth = 100000f,
                    LayoutCell = new Lime.LayoutCell
                    {
                        StretchY = 2f,
                        StretchX = 2f
                    },
                    CompoundPresenter =
                    {
                        new TextBackgroundPresenter(Lime.Color4.Black.Transparentify(0.5f))
                    }
                };
            }
        }

        /// <summary>
        /// Rolling bar graph of the last historySize samples on a log scale between the history's
        /// min and max, optionally coloured by how close each value is to paletteMax.
        /// </summary>
        private class DebugGraph : Lime.Widget
        {
            private const float LowestVisibleHeight = 2f;
            private const float WidgetHeight = 40f;
            private const float WidgetWidth = 200f;

            private const int LimeHue = 120;

            /// <summary>
            /// Single colour used when the graph is not coloured.
            /// </summary>
            private readonly ColorHSVA defaultColor = new ColorHSVA(LimeHue, 1f, 1f, 1f);

            /// <summary>
            /// Upper bound of the colour scale; paletteDist is its width from paletteMin.
            /// </summary>
            private readonly float paletteMax;
            private readonly float paletteDist;

            public float MinValue { get; private set; }
            public float MaxValue { get; private set; }

            private readonly float[] history;
            private readonly Lime.Color4[] palette;
            private readonly bool isColoredGraph;
            private readonly Func<float?> dataProvider;
            private readonly Lime.Vertex[] quadVertices = new Lime.Vertex[4];

            private int counter;

            public DebugGraph(Func<float?> dataProvider, bool isColoredGraph, int historySize, float paletteMin, float paletteMax)
            {
                this.dataProvider = dataProvider;
                this.isColoredGraph = isColoredGraph;
                this.paletteMax = paletteMax;

                history = new float[historySize];

                // Should at max or at min for initialization
                MinValue = float.MinValue;
                // These extremes are replaced by the first ProvideData call, which rescans the
                // whole history.
                MaxValue = float.MaxValue;

                paletteDist = paletteMax - paletteMin;

                if (isColoredGraph)
                {
                    // One colour per history slot; hue i / (historySize / 120), e.g. with
                    // historySize 120 slot i gets hue i, spanning 0 to 119.
                    palette = new Lime.Color4[historySize];
                    for (var i = 0; i < palette.Length; i++)
                    {
                        palette[i] = new ColorHSVA(i / (historySize / (float)LimeHue), 1f, 1f, 1f).ToRGBA();
                    }
                }
                else
                {
                    // A single-entry palette, so colorIndex stays 0 for uncoloured graphs.
                    palette = new[] { defaultColor.ToRGBA() };
                }

                MinMaxHeight = WidgetHeight;
                MinMaxWidth = WidgetWidth;

                // Drawn as a post presenter, after the widget's own content.
                PostPresenter = new Lime.DelegatePresenter<Lime.Widget>(Renderer);
                Updating += OnUpdating;
            }

            /// <summary>
            /// Writes into a ring buffer: with 120 slots, counter 125 goes to slot 5. Min and max
            /// are rescanned over every slot, including ones not yet written, which still hold 0.
            /// </summary>
            public void ProvideData(float value)
            {
                history[counter % history.Length] = value;

                MinValue = float.MaxValue;
                MaxValue = float.MinValue;
                for (var i = 0; i < history.Length; ++i)
                {
                    if (history[i] < MinValue)
                        MinValue = history[i];
                    if (history[i] > MaxValue)
                        MaxValue = history[i];
                }

                // Resets before incrementing so counter wraps to 1 instead of overflowing to a
                // negative value that would break the modulo.
                if (counter == int.MaxValue)
                {
                    counter = 0;
                }

                counter++;
            }

            private void Renderer(Lime.Widget widget)
            {
                Lime.RendererWrapper.Current.PrepareRendererState(widget);
                Lime.RendererWrapper.Current.DrawRect(Lime.Vector2.Zero, Size, Lime.Color4.Black.Transparentify(0.5f));

                var historyCount = history.Length;
                var max = MaxValue;
                // A zero minimum is replaced because 1 / min and Log(max / min) below would divide
                // by zero.
                var min = MinValue == 0 ? 0.0001f : MinValue;

                // A flat history has no log range, so only a thin bar of LowestVisibleHeight is
                // drawn along the bottom.
                if (max == min)
                {
                    Lime.RendererWrapper.Current.DrawRect(0, Height - LowestVisibleHeight, Width, Height, palette[0]);
                    return;
                }

                // Bar height is Log(value / min) / Log(max / min) of the usable height. Example:
                // min 10, max 100, height 40: value 10 gives 0 and value 100 gives 38.
                float imin = 1 / min;
                float inv = 1 / Lime.Mathf.Log(max / min);

                for (var i = 0; i < historyCount; ++i)
                {
                    // Converting counter into index
                    var index = (counter - 1 - i) % historyCount;

                    var currentValue = inv * Lime.Mathf.Log(history[i] * imin) * (Height - LowestVisibleHeight);

                    int colorIndex = 0;
                    if (isColoredGraph)
                    {
                        // Higher values give lower indices. Example: paletteMin 0, paletteMax 140,
                        // 120 colours: value 70 gives (140 - 70) / 140 * 120 = 60; value 140 gives
                        // 0; value 0 gives 120, clamped to 119.
                        var currentRatio = (paletteDist - Lime.Mathf.Clamp(history[i], 0, paletteMax)) / paletteDist *
                                           palette.Length;
                        colorIndex = Lime.Mathf.Clamp((int)currentRatio, 0, palette.Length - 1); // Index overflow fix
                    }

                    // Each sample gets an equal slice of the width, laid out from the right edge
                    // by index.
                    var quad = Width / historyCount;
                    DrawQuad(Width - index * quad, Height - LowestVisibleHeight - currentValue, Width - (index + 1) * quad, Height, palette[colorIndex]);
                }
            }

            /// <summary>
            /// Pulls a value only when a data provider was given; a null result adds no sample.
            /// </summary>
            private void OnUpdating(float delta)
            {
                var data = dataProvider?.Invoke();
                if (data == null)
                    return;
                ProvideData(data.Value);
            }

            /// <summary>
            /// Reuses one vertex array on every call to avoid allocating per quad; the four corners
            /// go clockwise from top-left with matching UVs.
            /// </summary>
            private void DrawQuad(float left, float top, float right, float bottom, Lime.Color4 color)
            {
                quadVertices[0] = new Lime.Vertex
                {
                    Pos = new Lime.Vector2(left, top),
                    Color = color,
                    UV1 = Lime.Vector2.Zero
                };
                quadVertices[1] = new Lime.Vertex
                {
                    Pos = new Lime.Vector2(right, top),
                    Color = color,
                    UV1 = Lime.Vector2.Right
                };
                quadVertices[2] = new Lime.Vertex
                {
                    Pos = new Lime.Vector2(right, bottom),
                    Color = color,
                    UV1 = Lime.Vector2.One
                };
                quadVertices[3] = new Lime.Vertex
                {
                    Pos = new Lime.Vector2(left, bottom),
                    Color = color,
                    UV1 = Lime.Vector2.Down
                };

                // Drawn as a four-vertex triangle fan with no texture or material.
                Lime.RendererWrapper.Current.DrawTriangleFan(null, null, quadVertices, quadVertices.Length);
            }
        }

        #endregion
    }
}
