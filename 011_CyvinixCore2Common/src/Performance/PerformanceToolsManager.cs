/*
 * Activate creates one process-wide instance, and a second call throws. While RealMemoryChanged
 * has subscribers, it samples process memory on a background thread through
 * NativeEnvironment.Instance, which must be initialized by then. It also compacts the large object
 * heap when the LocalUnsafeStorage setting, or the default passed to Activate, allows it. It logs
 * how long texture creation takes on the main thread and during the rendering phase.
 */
namespace Cyvinix.Core2.Common.Performance
{
	using System;
	using System.Diagnostics;
	using System.Runtime;
	using System.Threading;

	using Lime;

	using Yuzu;

	using Cyvinix.Core1.Common;
	using Cyvinix.Core1.Common.Native;
	using Cyvinix.Core1.Common.Store;
	using Cyvinix.Core2.Common.GameSystem;

	public class PerformanceToolsManager
	{
		public readonly Cyvinix.Core1.Common.Utils.SubscriptionHelper RealMemoryChanged;

		readonly bool defaultLargeObjectHeapCompactionRequired;

		public static PerformanceToolsManager Instance { get; private set; }

		/// <summary>
		/// Written by the sampling thread with Interlocked.Exchange; RealMemoryBytes returns the
		/// last stored value, which stays 0 until the first sample.
		/// </summary>
		long cachedRealMemory;
		public long RealMemoryBytes => cachedRealMemory;

		PerformanceToolsManager(bool defaultLargeObjectHeapCompactionRequired)
		{
			// Token shared by the closures below. Each subscription start stores a fresh object,
			// and the thread it starts loops only while the token still equals its own. Ending the
			// subscription, or starting a new one, therefore stops the old thread after its
			// current iteration.
			object realMemoryContext = null;
			this.defaultLargeObjectHeapCompactionRequired = defaultLargeObjectHeapCompactionRequired;

			RealMemoryChanged = new Cyvinix.Core1.Common.Utils.BasicSubscriptionHelper(
				nameof(RealMemoryChanged) + "@" + nameof(PerformanceToolsManager),
				50,
				onSubscriptionStarted: () =>
				{
					object savedContext = new object();
					realMemoryContext = savedContext;
					new Thread(() =>
					{
						Stopwatch updateTimeMeasurer = new Stopwatch();
						while (savedContext == realMemoryContext)
						{
							updateTimeMeasurer.Restart();
							long newRealMemory = NativeEnvironment.Instance.GetProcessSystemMemoryUsageBytes();
							updateTimeMeasurer.Stop();
							Interlocked.Exchange(ref cachedRealMemory, newRealMemory);

							// Aims at one sample every 200 ms: a query taking 30 ms leads to a 170
							// ms sleep, while one taking 200 ms or more only yields before the
							// next sample.
							int timeToWaitMS = (int)(200 - updateTimeMeasurer.Elapsed.TotalMilliseconds);
							if (timeToWaitMS > 0)
							{
								Thread.Sleep(timeToWaitMS);
							}
							else
							{
								Thread.Yield();
							}
						}
					})
					{
						IsBackground = true,
					}.Start();
				},
				onSubscriptionEnded: () =>
				{
					realMemoryContext = null;
				});
		}

		class LocalStorage : IAsyncStorage2Member
		{
			[YuzuMember]
			public bool? LargeObjectHeapCompactionRequired;

			void IAsyncStorage2Member.OnChanged()
			{
			}

			IAsyncStorage2Member IAsyncStorage2Member.Clone()
			{
				return (LocalStorage)this.MemberwiseClone();
			}
		}

		public void TryCompactLargeObjectHeap()
		{
			if (!IsLargeObjectHeapCompactionationEnabled())
				return;

			// CompactOnce applies to the next blocking full collection, which GC.Collect forces at
			// once; the runtime then resets the mode to default.
			GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
			GC.Collect();
			Log.Instance.Info("Large Object Heap compactinated");
		}

		bool IsLargeObjectHeapCompactionationEnabled()
		{
			// A value stored in the local store overrides the constructor default; null means no
			// override.
			var asyncLocalStorage = AsyncStorage2<LocalUnsafeStorage>.Instance.Get<LocalStorage>();
			return asyncLocalStorage.LargeObjectHeapCompactionRequired ?? defaultLargeObjectHeapCompactionRequired;
		}

		void Initialize()
		{
			Stopwatch textureCreationOnMainThreadStopwatch = new Stopwatch();
			Stopwatch textureCreationOnRenderThreadStopwatch = new Stopwatch();

			// Each stopwatch is shared by all textures, so a creation that starts before another
			// finishes restarts the same timer.
			TexturePool.Instance.TextureCreating += (path) =>
			{
				if (Application.IsMain(Application.CurrentThread))
				{
					textureCreationOnMainThreadStopwatch.Restart();
				}
				if (Window.Current?.IsRenderingPhase ?? false)
				{
					textureCreationOnRenderThreadStopwatch.Restart();
				}
			};

			TexturePool.Instance.TextureCreated += (path, texture) =>
			{
				if (Application.IsMain(Application.CurrentThread) && textureCreationOnMainThreadStopwatch.IsRunning)
				{
					textureCreationOnMainThreadStopwatch.Stop();
					if (textureCreationOnMainThreadStopwatch.ElapsedMilliseconds > -1)
					{
						Log.Instance.Info(
							"Texture loading in Main Thread"
							+ $" (frame {Game.Instance?.FrameIndex})"
							+ $" ({textureCreationOnMainThreadStopwatch.ElapsedMilliseconds} ms)"
							+ $" '{path}'"
						);
					}
				}

				if ((Window.Current?.IsRenderingPhase ?? false) && textureCreationOnRenderThreadStopwatch.IsRunning)
				{
					textureCreationOnRenderThreadStopwatch.Stop();
					if (textureCreationOnRenderThreadStopwatch.ElapsedMilliseconds > -1)
					{
						Log.Instance.Info(
							"Texture loading in Render Thread"
							+ $" (frame {Game.Instance?.FrameIndex})"
							+ $" ({textureCreationOnRenderThreadStopwatch.ElapsedMilliseconds} ms)"
							+ $" '{path}'"
						);
					}
				}
			};
		}

		public static void Activate(bool defaultLargeObjectHeapCompactionRequired)
		{
			if (Instance != null)
			{
				throw new InvalidOperationException("PerformanceToolsManager already activated");
			}

			Instance = new PerformanceToolsManager(defaultLargeObjectHeapCompactionRequired);
			Instance.Initialize();
		}
	}
}
