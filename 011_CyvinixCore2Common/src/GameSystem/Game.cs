/*
 * Runs the game as a single static instance that builds the window, root node, coordinator and
 * input, then drives every frame from the window's Updating and Rendering events. Activate creates
 * the instance. Initialize shows a splash frame and queues InitializeRoutine, which OnUpdateFrame
 * advances one step per frame until OnGameStart is called. Under uiSync, each update measures and
 * clamps elapsed time, merges all live FPS locks into one setting, runs queued fast-forward jobs,
 * and steps the root in bounded chunks. OnRenderFrame then applies the viewport that the last
 * update step computed, sets the render batch limits and draws. TriggerRenderRequired cuts an
 * update short so a frame is drawn before more simulation runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Lime;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.CyvinixLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;

namespace Cyvinix.Core2.Common.GameSystem
{
	public class Game
	{
		/// <summary>
		/// Upper bound in seconds for one simulation step; longer elapsed times are clamped to it
		/// or split into steps of this size.
		/// </summary>
		private const float MaxFrameDeltaTime = 0.0300003f;

		/// <summary>
		/// Keeps the update pass and back button handling from interleaving.
		/// </summary>
		private readonly object uiSync = new object();
		private readonly TaskList initializationTaskList = new TaskList();

		private readonly Stopwatch renderTimeStopwatch = new Stopwatch();
		private readonly Stopwatch updateTimeStopwatch = new Stopwatch();
		private readonly Stopwatch upsStopwatch = new Stopwatch();
		private readonly Random random = new Random();
		private readonly Stopwatch updateStopwatch = new Stopwatch();
		/// <summary>
		/// Weak references, so a lock nobody holds stops applying once collected; dead entries are
		/// pruned in DetectAndApplyFpsLock.
		/// </summary>
		private readonly List<WeakReference<FpsLock>> fpsLocks = new List<WeakReference<FpsLock>>();
		/// <summary>
		/// Each producer is invoked only when dequeued and returns the seconds to simulate plus a
		/// callback to run once all of them are consumed.
		/// </summary>
		private readonly List<Func<ValueTuple<float, Action>>> fastForwardQueue = new List<Func<ValueTuple<float, Action>>>();

		private IGameExtension gameExtension;
		private GameWindow window;
		private GameRoot root;
		private OnAnimatedBatchHelperFrame onAnimatedBatchHelperFrame;
		private GameWindowAndRootCoordinator coordinator;
		private GameInput gameInput;
		private bool fullyInitialized;
		private int accumulatedUpdateFrames;
		/// <summary>
		/// Scratch lock that is reset to -1 ("unset") on every value and then has every live lock
		/// reduced into it before each use.
		/// </summary>
		private readonly FpsLock cachedFpsLock;
		/// <summary>
		/// Remaining seconds and completion callback of a fast forward interrupted by a render
		/// request; (0, null) means none is pending.
		/// </summary>
		private ValueTuple<float, Action> pendingFastForward;
		/// <summary>
		/// Unused time from an interrupted normal update, added to the next frame's measured delta.
		/// </summary>
		private float pendingDeltaTime;
		private bool isRenderRequired;
		private WindowRect? updatedCustomViewport;
		private Vector2 updatedRootSize;
		/// <summary>
		/// Renderer's own batch limits, captured on the first render so later frames can fall back
		/// to them when no override applies.
		/// </summary>
		private ValueTuple<int, int>? defaultRenderBatchLimits;

		public readonly LockHelper<ValueTuple<int, int>> RenderBatchLimitsOverride;

		public static Game Instance { get; private set; }

		public static GameWindow Window => Instance.window;

		public static GameRoot Root => Instance.root;

		public static GameWindowAndRootCoordinator Coordinator => Instance.coordinator;

		public static GameInput Input => Instance.gameInput;

		public event FrameDelegate FrameUpdating;

		public event FrameDelegate FrameUpdated;

		public event Action RootRendered;

		public event Action FrameRenderFinished;

		/// <summary>
		/// Subscriptions go straight to the native environment's events; Game keeps no handler list
		/// of its own.
		/// </summary>
		public event Action GameSessionBegan
		{
			add => Cyvinix.Core1.Common.Native.NativeEnvironment.Instance.SessionBegan += value;

			remove => Cyvinix.Core1.Common.Native.NativeEnvironment.Instance.SessionBegan -= value;
		}

		public event Action GameSessionEnded
		{
			add => Cyvinix.Core1.Common.Native.NativeEnvironment.Instance.SessionEnded += value;

			remove => Cyvinix.Core1.Common.Native.NativeEnvironment.Instance.SessionEnded -= value;
		}

		public delegate void FrameDelegate(float frameDelta, float frameRealDelta);

		public string SessionId { get; private set; }

		public float LastUps { get; private set; }

		public TimeSpan LastFrameTime { get; private set; }

		public TimeSpan LastRenderTime { get; private set; }

		public TimeSpan LastUpdateFullTime { get; private set; }

		public TimeSpan LastUpdateSingleTime { get; private set; }

		public int FrameIndex { get; private set; }

		private Game()
		{
			this.cachedFpsLock = new FpsLock(this, -1, -1, -1, -1, -1, null);
			this.RenderBatchLimitsOverride = new LockHelper<ValueTuple<int, int>>(
				null, null);
		}

		/// <summary>
		/// Must run once before any static accessor is read; a second call throws.
		/// </summary>
		public static void Activate(IGameExtension gameExtension)
		{
			if (Instance != null) {
				throw new InvalidOperationException("Game already activated");
			}

			Instance = new Game();
			Instance.Initialize(gameExtension);
		}

		/// <summary>
		/// Only repeats the extension's start hook; initialization state and FrameIndex are left as
		/// they are.
		/// </summary>
		public void Restart()
		{
			Instance.gameExtension.OnGameStart();
		}

		public int GetFrameIndex()
		{
			return this.FrameIndex;
		}

		public void DelayOnAnimatedAction(Action action, bool unique)
		{
			this.onAnimatedBatchHelperFrame.DelayAction(action, unique);
		}

		/// <summary>
		/// Order matters: the environment is activated before the window reads ApplicationName, and
		/// the window exists before the root, coordinator and input that wrap it. Only the splash
		/// is shown here; the rest runs later as a task that OnUpdateFrame advances while
		/// fullyInitialized is false.
		/// </summary>
		private void Initialize(IGameExtension gameExtension)
		{
			this.gameExtension = gameExtension;
			GameEnvironment.Activate(this.gameExtension.OnGetGameEnvironment());

			var windowOptions = new WindowOptions {
				Title = GameEnvironment.ApplicationName,
				UseTimer = false,
				AsyncRendering = true
			};

			this.window = new GameWindow(new Window(windowOptions));
			this.gameExtension.OnEnvironmentSetup();
			this.root = new GameRoot(this.window.DirectWindow) { Layer = 99 };
			this.SessionId = Guid.NewGuid().ToString();

			this.window.Activate();

			this.coordinator = new GameWindowAndRootCoordinator(
				this.window, this.root, GameEnvironment.PreferredLandscapeRootSize);

			this.coordinator.Activate();

			this.gameInput = new GameInput(this.window, this.coordinator, this.gameExtension.OnGetInputExtension());

			this.window.DirectWindow.Updating += this.OnUpdateFrame;
			this.window.DirectWindow.Rendering += this.OnRenderFrame;

			this.gameExtension.OnInitializeLogging();
			this.gameExtension.OnInitializeStorages();
			this.gameExtension.OnInitializeAssetBundle();
			this.gameExtension.OnFirstFastInitializing();

			var splashFrameInfo = this.gameExtension.OnGetFirstSplashFrame();

			var splashFrame = Node.Load<Frame>(splashFrameInfo.Item1);
			this.root.AddNode(splashFrame);
			splashFrame.ExpandToContainer();
			splashFrame.TryRunAnimation(splashFrameInfo.Item3, splashFrameInfo.Item2);

			this.onAnimatedBatchHelperFrame = new OnAnimatedBatchHelperFrame();
			this.root.AddNode(this.onAnimatedBatchHelperFrame);

			this.initializationTaskList.Add(() => this.InitializeRoutine(splashFrame, splashFrameInfo), null);

			Log.Instance.Info("New Game splashed");
		}

		/// <summary>
		/// Each yield returns control for one frame, so the first yield lets the splash draw before
		/// any heavy work starts. Every MoveNext of an extension enumerator runs one step, and its
		/// duration is logged; the log line after each loop reports the final call that returned
		/// false. fullyInitialized, which enables the extension frame callbacks and events, is set
		/// only after the splash animation has ended.
		/// </summary>
		private IEnumerator<object> InitializeRoutine(
			Frame splashFrame,
			(string, string, string) splashFrameInfo)
		{
			yield return null;

			var stopwatch = new Stopwatch();

			var initializing = this.gameExtension.OnInalienableInitializing();

			stopwatch.Restart();
			{
				int step = 1;
				while (initializing.MoveNext()) {
					Log.Instance.Info($"Game inalienable initialization step {step} ({stopwatch.ElapsedMilliseconds} ms)");
					yield return null;
					stopwatch.Restart();
					step++;
				}
				Log.Instance.Info($"Game inalienable initialization step {step} ({stopwatch.ElapsedMilliseconds} ms)");
			}

			initializing = this.gameExtension.OnAdditionalInitializing();

			stopwatch.Restart();
			{
				int step = 1;
				while (initializing.MoveNext()) {
					Log.Instance.Info($"Game additional initialization step {step} ({stopwatch.ElapsedMilliseconds} ms)");
					yield return null;
					stopwatch.Restart();
					step++;
				}
				Log.Instance.Info($"Game additional initialization step {step} ({stopwatch.ElapsedMilliseconds} ms)");
			}
			stopwatch.Stop();

			this.gameExtension.OnLoadFonts();
			this.LoadDictionary();
			Log.Instance.Info("New Game Initialized");

			// Initialization can finish before the splash animation does; the splash stays until
			// that animation stops.
			while (splashFrame.IsAnimationRunning(splashFrameInfo.Item2)) {
				yield return null;
			}

			splashFrame.Unlink();
			this.fullyInitialized = true;
			Log.Instance.Info("New Game Starting");
			Instance.gameExtension.OnGameStart();
			Log.Instance.Info("New Game Started and Activated");
		}

		/// <summary>
		/// A local file wins when the native environment allows it and the file exists; otherwise
		/// the asset bundle copy is used. When neither exists, Clear is never reached and the
		/// current dictionary is kept.
		/// </summary>
		private void LoadDictionary()
		{
			string path = GameEnvironment.LocalizationDictionaryPath;
			if (Cyvinix.Core2.Common.Native.NativeEnvironment.Instance.IsLocalLocalizationDictionaryAllowed &&
			    File.Exists(path)) {
				Localization.Dictionary.Clear();
				using (var stream = new FileStream(path, FileMode.Open)) {
					Localization.Dictionary.ReadFromStream(
						new LocalizationDictionaryTextSerializer(), stream);
				}
			}
			else if (AssetBundle.Current.FileExists(path)) {
				Localization.Dictionary.Clear();
				using (var stream = AssetBundle.Current.OpenFile(path)) {
					Localization.Dictionary.ReadFromStream(
						new LocalizationDictionaryTextSerializer(), stream);
				}
			}
		}

		/// <summary>
		/// The parameter is ignored; elapsed time comes from updateStopwatch. The local functions
		/// share isFirstUpdateInner, so the input simulator is notified between steps only from the
		/// second step of this call onward.
		/// </summary>
		private void OnUpdateFrame(float uselessDelta)
		{
			bool isFirstUpdateInner = true;
			int updatedFrameIndex = this.FrameIndex;

			// Time between the starts of consecutive update calls; zero on the first call.
			this.LastFrameTime = this.updateTimeStopwatch.IsRunning ?
				this.updateTimeStopwatch.Elapsed :
				TimeSpan.Zero;

			this.updateTimeStopwatch.Restart();

			// Returns false when a fast-forward job could not finish because a render was
			// requested. Its leftover is then stored in pendingFastForward and resumed on the next
			// update. Pending work runs first, then the queue in FIFO order.
			bool ApplyPendingFastForward()
			{
				if (this.pendingFastForward.Item1 != 0 ||
				    this.pendingFastForward.Item2 != null) {
					(float delta, Action onFinished) = this.pendingFastForward;
					this.pendingFastForward = (0, null);
					// A multiplier of -1 makes UpdateInner pass a scaled delta of 0 to the
					// extension and events.
					ProcessFrame(delta, -1, out delta, out bool finished);
					if (finished) {
						onFinished?.Invoke();
					}
					else {
						this.pendingFastForward = (delta, onFinished);
						return false;
					}
				}

				while (this.fastForwardQueue.Count > 0 && !this.isRenderRequired) {
					var onExecute = this.fastForwardQueue[0];
					this.fastForwardQueue.RemoveAt(0);
					var (delta, onFinished) = onExecute();
					ProcessFrame(delta, -1, out delta, out bool finished);
					if (finished) {
						onFinished?.Invoke();
					}
					else {
						this.pendingFastForward = (delta, onFinished);
						return false;
					}
				}

				return true;
			}

			// Iterates backwards so RemoveAt does not skip entries. Each live lock's appliance
			// counter rises once per call, which fires its onApplied on the first one.
			void DetectAndApplyFpsLock()
			{
				this.cachedFpsLock.Reset(-1, -1, -1, -1, -1);
				for (int i = this.fpsLocks.Count - 1; i >= 0; i--) {
					var reference = this.fpsLocks[i];
					if (!reference.TryGetTarget(out var newFpsLock)) {
						this.fpsLocks.RemoveAt(i);
						continue;
					}

					this.cachedFpsLock.ReduceWith(newFpsLock);
					newFpsLock.IncAppliance();
				}
			}

			// With a quantum of 0 or more, capped at MaxFrameDeltaTime, it runs whole quanta and
			// drops any remainder below one quantum. Example: delta 0.05 with quantum 0.02 gives
			// two steps of 0.02, discards 0.01, and returns finished. A delta below the quantum
			// still gets one step, and a zero quantum runs exactly one zero step. Without a
			// quantum, it takes MaxFrameDeltaTime steps and then the remainder. A render request
			// stops the loop and returns the unused time.
			void ProcessFrame(float delta, float deltaMultiplier, out float leftDeltaTime, out bool finished)
			{
				// Maps frameDelta to a second delta: a multiplier of 0 or less gives 0, 1 gives
				// the same value, and anything else divides, so 0.02 with multiplier 2 gives 0.01.
				// The extension also receives the difference between the two. Before full
				// initialization only the task list and the root update; hooks and events are
				// skipped.
				void UpdateInner(float frameDelta, float usedMultiplier)
				{
					if (isFirstUpdateInner) {
						isFirstUpdateInner = false;
					}
					else {
						Lime.Application.Input.Simulator.OnBetweenFrames(frameDelta);
					}

					this.CalculateViewportAndProjectionMatrix();

					double delta;
					if (usedMultiplier <= 0) {
						delta = 0;
					}
					else if (usedMultiplier == 1) {
						delta = frameDelta;
					}
					else {
						delta = frameDelta / usedMultiplier;
					}

					this.accumulatedUpdateFrames++;
					this.FrameIndex++;
					if (!this.fullyInitialized) {
						this.initializationTaskList.Update(frameDelta);
					}

					if (this.fullyInitialized) {
						this.gameExtension.OnFrameUpdating(
							frameDelta, (float) delta,
							usedMultiplier <= 0 ? 0 : frameDelta - (float) delta);

						this.FrameUpdating?.Invoke(frameDelta, (float) delta);
					}

					this.root.Update(frameDelta);

					if (this.fullyInitialized) {
						this.gameExtension.OnFrameUpdated(
							frameDelta, (float) delta,
							usedMultiplier <= 0 ? 0 : frameDelta - (float) delta);

						this.FrameUpdated?.Invoke(frameDelta, (float) delta);
					}
				}

				if (this.cachedFpsLock.DeltaQuantum >= 0) {
					var deltaQuantum = Math.Min(this.cachedFpsLock.DeltaQuantum, MaxFrameDeltaTime);
					bool isAnyIterationPerformed = false;
					while (delta >= deltaQuantum &&
					       (deltaQuantum > 0 || !isAnyIterationPerformed)) {

						isAnyIterationPerformed = true;
						delta -= deltaQuantum;
						UpdateInner(deltaQuantum, deltaMultiplier);
						if (this.isRenderRequired) {
							leftDeltaTime = delta <= 0 ? 0 : delta;
							finished = delta <= 0;
							return;
						}
					}

					if (!isAnyIterationPerformed) {
						isAnyIterationPerformed = true;
						UpdateInner(deltaQuantum, deltaMultiplier);
					}

					finished = isAnyIterationPerformed;
					leftDeltaTime = 0;
					return;
				}

				while (delta > MaxFrameDeltaTime) {
					delta -= MaxFrameDeltaTime;
					UpdateInner(MaxFrameDeltaTime, deltaMultiplier);
					if (this.isRenderRequired) {
						leftDeltaTime = delta;
						finished = false;
						return;
					}
				}

				UpdateInner(delta, deltaMultiplier);
				leftDeltaTime = 0;
				finished = true;
			}

			// Updates per second are recomputed once at least a second has passed, as steps
			// counted in UpdateInner divided by elapsed seconds.
			lock (this.uiSync) {
				if (this.upsStopwatch.IsRunning) {
					double upsElapsedSeconds = this.upsStopwatch.Elapsed.TotalSeconds;
					if (upsElapsedSeconds >= 1) {
						this.LastUps = (float) (this.accumulatedUpdateFrames / upsElapsedSeconds);
						this.upsStopwatch.Restart();
						this.accumulatedUpdateFrames = 0;
					}
				}
				else {
					this.upsStopwatch.Start();
					this.accumulatedUpdateFrames = 0;
				}

				// A normal time step runs only when no fast forward is still in progress and no
				// render has been requested.
				bool operationFinished = ApplyPendingFastForward();
				if (operationFinished && !this.isRenderRequired) {

					DetectAndApplyFpsLock();

					float delta;
					// The very first update uses a zero delta and only starts the stopwatch.
					if (!this.updateStopwatch.IsRunning) {
						delta = 0;
						this.updateStopwatch.Start();
					}
					else {
						// Frame pacing: when both bounds are set, a target rate is drawn at random
						// and the thread yields until 1/rate seconds have passed since the last
						// update. A rate of 30, for example, waits about 0.033 s.
						if (this.cachedFpsLock.MinFps > 0 && this.cachedFpsLock.MaxFps > 0) {
							int deltaFps =
								Mathf.RandomInt(this.random, this.cachedFpsLock.MinFps, this.cachedFpsLock.MaxFps);
							double deltaSeconds = 1.0 / deltaFps;
							while (this.updateStopwatch.Elapsed.TotalSeconds < deltaSeconds) {
								Thread.Yield();
							}
						}

						delta = (float) this.updateStopwatch.Elapsed.TotalSeconds;
						this.updateStopwatch.Restart();
					}

					// Leftover time is added before clamping, so the sum is still capped: 0.02
					// plus a leftover of 0.025 becomes 0.0300003.
					delta += this.pendingDeltaTime;
					this.pendingDeltaTime = 0;
					delta = Mathf.Clamp(delta, 0, MaxFrameDeltaTime);
					float usedMultiplier;
					// Scaling happens after the clamp, so 0.03 with multiplier 2 becomes 0.06,
					// which ProcessFrame splits into two steps. A value of 1 or a negative value
					// means no scaling.
					if (this.cachedFpsLock.DeltaMultiplier >= 0 && this.cachedFpsLock.DeltaMultiplier != 1) {
						delta *= this.cachedFpsLock.DeltaMultiplier;
						usedMultiplier = this.cachedFpsLock.DeltaMultiplier;
					}
					else {
						usedMultiplier = 1;
					}

					if (delta < 0) {
						delta = 0;
					}

					// The first pass uses the measured delta, and only its leftover is kept for
					// the next update. Later passes happen only while some lock sets
					// InfinityRewindDeltaTime to 0 or more. They run extra steps of that size
					// within this same update until no lock asks, a render is requested, or a fast
					// forward stalls.
					bool goOn;
					do {
						var updateStepStartTime = this.updateTimeStopwatch.Elapsed;
						var deltaInner = delta >= 0 ? delta : this.cachedFpsLock.InfinityRewindDeltaTime;
						ProcessFrame(deltaInner, usedMultiplier, out float leftDeltaTime, out bool _);
						if (delta >= 0) {
							delta = -1;
							this.pendingDeltaTime = leftDeltaTime;
						}

						this.LastUpdateSingleTime = this.updateTimeStopwatch.Elapsed - updateStepStartTime;

						if (!this.isRenderRequired) {
							operationFinished = ApplyPendingFastForward();
						}

						DetectAndApplyFpsLock();

						goOn = this.cachedFpsLock.InfinityRewindDeltaTime >= 0 && !this.isRenderRequired;
					}
					while (goOn && operationFinished);
				}

				// Clearing the flag here means a render request only cuts the update it was raised
				// in.
				this.isRenderRequired = false;
				this.root.PrepareToRender();
			}

			// Includes any pacing wait and every rewind pass.
			this.LastUpdateFullTime = this.updateTimeStopwatch.Elapsed;
			if (this.LastUpdateFullTime.TotalMilliseconds > 300) {
				Log.Instance.Warning(
					$"Long frame ({updatedFrameIndex}; {this.FrameIndex}] update time ({this.LastUpdateFullTime.TotalMilliseconds} ms)");
			}
		}

		/// <summary>
		/// Only enqueues; the job runs at the start of later updates, ahead of the normal time
		/// step.
		/// </summary>
		public void FastForward(
			Func<ValueTuple<float, Action>> onExecute)
		{
			this.fastForwardQueue.Add(onExecute);
		}

		private void OnRenderFrame()
		{
			this.renderTimeStopwatch.Restart();

			// The defaults are captured on the first call and restored on every frame unless an
			// override replaces them.
			var expectedLimits =
				this.defaultRenderBatchLimits ?? (this.defaultRenderBatchLimits =
					(RenderBatchLimits.MaxVertices, RenderBatchLimits.MaxIndices)).Value;

			var limits = expectedLimits;

			// An override replaces the current pair when either value is smaller, and the whole
			// pair is taken. For example, (1000, 2000) followed by (800, 3000) yields (800, 3000),
			// so the result follows enumeration order.
			foreach (var localLimits in this.RenderBatchLimitsOverride.EnumerateKeys()) {
				if (localLimits.Item1 < limits.Item1 || localLimits.Item2 < limits.Item2) {
					limits = localLimits;
				}
			}

			RenderBatchLimits.MaxVertices = limits.Item1;
			RenderBatchLimits.MaxIndices = limits.Item2;

			RendererWrapper.Current.BeginFrame();

			this.ApplyViewportAndProjectionMatrix();
			this.root.RenderAll();

			// Read once so both callback groups in this render see the same state.
			bool fullyInitialized = this.fullyInitialized;
			if (fullyInitialized) {
				this.gameExtension.OnRootRendered();
				this.RootRendered?.Invoke();
			}

			RendererWrapper.Current.EndFrame();

			this.renderTimeStopwatch.Stop();

			this.LastRenderTime = this.renderTimeStopwatch.Elapsed;

			if (this.LastRenderTime.TotalMilliseconds > 300) {
				string message =
					$"Long frame ({this.FrameIndex}) render time ({this.LastRenderTime.TotalMilliseconds} ms)";
				// The warning is handed to the main thread instead of being logged from the render
				// path.
				ApplicationExtensions.InvokeOnMainThreadDeadlockFree(
					() => Log.Instance.Warning(message));
			}

			if (fullyInitialized) {
				this.gameExtension.OnRootAfterEndFrame();
				this.FrameRenderFinished?.Invoke();
			}
		}

		/// <summary>
		/// Converts the letterbox viewport from pixels to window units by dividing by PixelScale.
		/// Mouse input is then shifted by the viewport offset and scaled into root units; a root
		/// 1024 wide shown in a 512-wide viewport gives an x scale of 2. The results are stored for
		/// ApplyViewportAndProjectionMatrix.
		/// </summary>
		private void CalculateViewportAndProjectionMatrix()
		{
			WindowRect? customViewport = this.window.GetLetterboxingViewport();
			Vector2 viewportWindowSize;
			Vector2 viewportWindowPosition;
			if (!customViewport.HasValue) {
				viewportWindowSize = this.window.DirectWindow.ClientSize;
				viewportWindowPosition = new Vector2(0, 0);
			}
			else {
				float inverseScale = this.window.DirectWindow.PixelScale;
				viewportWindowSize = new Vector2(
					customViewport.Value.Width / inverseScale,
					customViewport.Value.Height / inverseScale);

				viewportWindowPosition = new Vector2(
					customViewport.Value.X / inverseScale,
					customViewport.Value.Y / inverseScale);
			}

			var projection = Matrix32.Scaling(
				this.root.Width / viewportWindowSize.X,
				this.root.Height / viewportWindowSize.Y);

			this.window.DirectWindow.Input.MousePositionTransform = Matrix32.Translation(-viewportWindowPosition) *
			                                                        projection;

			this.updatedCustomViewport = customViewport;
			this.updatedRootSize.X = this.root.Width;
			this.updatedRootSize.Y = this.root.Height;
		}

		/// <summary>
		/// Uses the values stored by the last update step, so drawing matches the most recently
		/// simulated layout.
		/// </summary>
		private void ApplyViewportAndProjectionMatrix()
		{
			RendererWrapper.Current.SetOrthogonalProjection(0, 0, this.updatedRootSize.X, this.updatedRootSize.Y);
			this.root.CustomViewport = this.updatedCustomViewport;
		}

		/// <summary>
		/// Ignored until initialization completes; the lock keeps it from interleaving with an
		/// update.
		/// </summary>
		public void OnBackButtonPressed(BackButtonEventArgs eventArgs)
		{
			lock (this.uiSync) {
				if (this.fullyInitialized) {
					this.gameExtension.OnBackButtonPressed(eventArgs);
				}
			}
		}

		/// <summary>
		/// Sets a flag that the update loops check after each step and at each fast-forward
		/// boundary.
		/// </summary>
		public void TriggerRenderRequired()
		{
			this.isRenderRequired = true;
		}

		/// <summary>
		/// ApplianceFrameIndex is -1 until the first update that includes the lock, then counts the
		/// later ones; IsApplied is true from that first update onward.
		/// </summary>
		public interface IFpsLock : IDisposable
		{
			int ApplianceFrameIndex { get; }

			bool IsApplied { get; }
		}

		/// <summary>
		/// Defaults mean "unset" (fps 0, other values negative). The lock starts applying at the
		/// next update's merge. Only a weak reference is stored, so the caller must keep the handle
		/// alive.
		/// </summary>
		public IFpsLock LockFps(
			int minFps = 0,
			int maxFps = 0,
			float deltaMultiplier = -1,
			float deltaQuantum = -1,
			float infinityRewindDeltaTime = -1,
			Action onApplied = null)
		{
			var fpsLock = new FpsLock(
				this,
				minFps, maxFps,
				deltaMultiplier,
				deltaQuantum,
				infinityRewindDeltaTime,
				onApplied);

			this.fpsLocks.Add(new WeakReference<FpsLock>(fpsLock));
			return fpsLock;
		}

		/// <summary>
		/// Removes entries that point to this lock; entries already collected are left for
		/// DetectAndApplyFpsLock to prune.
		/// </summary>
		private void UnlockFps(IFpsLock fpsLock)
		{
			for (int i = this.fpsLocks.Count - 1; i >= 0; i--) {
				var reference = this.fpsLocks[i];
				if (reference.TryGetTarget(out var target) && target == fpsLock) {
					this.fpsLocks.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Holds one request's settings; the cached instance also serves as the accumulator during
		/// merging.
		/// </summary>
		private class FpsLock : IFpsLock
		{
			public int MinFps { get; private set; }

			public int MaxFps { get; private set; }

			public float DeltaMultiplier { get; private set; }

			public float DeltaQuantum { get; private set; }

			public float InfinityRewindDeltaTime { get; private set; }

			int IFpsLock.ApplianceFrameIndex => this.applianceFrameIndex;

			bool IFpsLock.IsApplied => this.applianceFrameIndex >= 0;

			private readonly Game game;
			private readonly Action onApplied;
			private bool disposed;

			private int applianceFrameIndex = -1;

			public FpsLock(
				Game game, int minFps, int maxFps,
				float deltaMultiplier,
				float deltaQuantum,
				float infinityRewindDeltaTime,
				Action onApplied)
			{
				this.game = game;
				this.MinFps = minFps;
				this.MaxFps = maxFps;
				this.DeltaMultiplier = deltaMultiplier;
				this.DeltaQuantum = deltaQuantum;
				this.InfinityRewindDeltaTime = infinityRewindDeltaTime;
				this.onApplied = onApplied;
			}

			/// <summary>
			/// For fps bounds, quantum and rewind, the smallest set value wins. Multipliers below 1
			/// are ignored only if negative or exactly 1; otherwise slow-downs beat speed-ups. The
			/// smallest slow-down wins, and among speed-ups the largest wins. For example, 0.5 with
			/// 2 gives 0.5, and 2 with 3 gives 3.
			/// </summary>
			public void ReduceWith(FpsLock other)
			{
				if (other.MinFps > 0) {
					this.MinFps = this.MinFps <= 0 ?
						other.MinFps :
						Math.Min(this.MinFps, other.MinFps);
				}

				if (other.MaxFps > 0) {
					this.MaxFps = this.MaxFps <= 0 ?
						other.MaxFps :
						Math.Min(this.MaxFps, other.MaxFps);
				}

				if (other.DeltaMultiplier >= 0 && other.DeltaMultiplier != 1) {
					if (other.DeltaMultiplier < 1) {
						this.DeltaMultiplier = this.DeltaMultiplier < 0 ?
							other.DeltaMultiplier :
							Math.Min(this.DeltaMultiplier, other.DeltaMultiplier);
					}
					else if (other.DeltaMultiplier > 1) {
						this.DeltaMultiplier = this.DeltaMultiplier < 1 && this.DeltaMultiplier >= 0 ?
							Math.Min(this.DeltaMultiplier, other.DeltaMultiplier) :
							Math.Max(this.DeltaMultiplier, other.DeltaMultiplier);
					}
				}

				if (other.DeltaQuantum >= 0) {
					this.DeltaQuantum = this.DeltaQuantum < 0 ?
						other.DeltaQuantum :
						Math.Min(this.DeltaQuantum, other.DeltaQuantum);
				}

				if (other.InfinityRewindDeltaTime >= 0) {
					this.InfinityRewindDeltaTime = this.InfinityRewindDeltaTime < 0 ?
						other.InfinityRewindDeltaTime :
						Math.Min(this.InfinityRewindDeltaTime, other.InfinityRewindDeltaTime);
				}
			}

			public void Reset(
				int minFps, int maxFps,
				float deltaMultiplier,
				float deltaQuantum,
				float infinityRewindDeltaTime)
			{
				this.MinFps = minFps;
				this.MaxFps = maxFps;
				this.DeltaMultiplier = deltaMultiplier;
				this.DeltaQuantum = deltaQuantum;
				this.InfinityRewindDeltaTime = infinityRewindDeltaTime;
			}

			/// <summary>
			/// The first call moves the index from -1 to 0 and fires onApplied exactly once.
			/// </summary>
			public void IncAppliance()
			{
				this.applianceFrameIndex++;
				if (this.applianceFrameIndex == 0) {
					this.onApplied?.Invoke();
				}
			}

			/// <summary>
			/// Repeated calls do nothing after the first.
			/// </summary>
			void IDisposable.Dispose()
			{
				if (this.disposed) {
					return;
				}

				this.disposed = true;
				this.game.UnlockFps(this);
			}

			/// <summary>
			/// Removes the lock when an undisposed handle is collected.
			/// </summary>
			~FpsLock()
			{
				if (this.disposed) {
					return;
				}

				(this as IDisposable).Dispose();
			}
		}

		/// <summary>
		/// Collects actions and runs them during this node's OnAnimated pass, marking an animated
		/// property changed so that pass gets scheduled. With unique set, an action equal to one
		/// already queued is skipped.
		/// </summary>
		private class OnAnimatedBatchHelperFrame : CyvinixBaseFrame
		{
			private readonly List<Action> delayedActions = new List<Action>();
			private bool isInOnAnimated;

			public void DelayAction(Action action, bool unique)
			{
				if (unique && this.delayedActions.Contains(action)) {
					return;
				}

				this.delayedActions.Add(action);

				if (!this.isInOnAnimated) {
					this.NotifyAnimatedPropertyChanged();
				}
			}

			/// <summary>
			/// Runs in FIFO order. Actions queued during the loop are picked up by the same loop
			/// without scheduling another pass.
			/// </summary>
			protected override void OnAnimated()
			{
				base.OnAnimated();

				this.isInOnAnimated = true;

				while (this.delayedActions.Count > 0) {
					var action = this.delayedActions[0];
					this.delayedActions.RemoveAt(0);
					action();
				}

				this.isInOnAnimated = false;
			}
		}
	}
}
