/*
 * Tracks in-game and real elapsed time by running a self-rescheduling per-update loop. Each tick
 * measures the frame time from the in-game stopwatch, refreshes the current timestamps and totals,
 * then raises TimeTicked. The in-game stopwatch pauses between the native session-ended and
 * session-began events, while the real stopwatch keeps running. When shared storage holds a
 * Storage member, totals persist across runs; otherwise they come from the stopwatches alone.
 * OnAttached must run before the stopwatch-based properties are read.
 */
using Lime;
using System;
using System.Diagnostics;
using Cyvinix.Core1.Common.Native;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using Yuzu;

namespace Cyvinix.Core1.Common.Time
{
	public class BasicTimeManager : ITimeManager
	{
		SubscriptionHelper ITimeManager.VerificationChanged { get; }
		bool ITimeManager.IsVerified => true;

		private double totalInGameTime;
		private double totalRealTime;
		double ITimeManager.TotalInGameTime => totalInGameTime;
		double ITimeManager.TotalRealTime => totalRealTime;

		/// <summary>
		/// Returns real seconds since the stored mark and advances the mark; the first call only
		/// sets the mark and returns 0. If the clock went backwards (stored 120, now 100), it
		/// returns 0 and keeps 120, so deltas resume only once time passes 120.
		/// </summary>
		double ITimeManager.CalcAndStoreAntiCheatPositiveDeltaTime(ref double? stored)
		{
			if (!stored.HasValue) {
				stored = totalRealTime;
				return 0;
			}

			var result = totalRealTime - stored.Value;
			if (result < 0) {
				return 0;
			}

			stored = totalRealTime;
			return result;
		}

		/// <summary>
		/// Unlike the positive variant, the mark moves even on a negative delta, so a backward jump
		/// rebases it (stored 120, now 100: returns 0, stored becomes 100).
		/// </summary>
		double ITimeManager.CalcAndStoreAntiCheatNegativeDeltaTime(ref double? stored)
		{
			if (!stored.HasValue) {
				stored = totalRealTime;
				return 0;
			}

			var result = totalRealTime - stored.Value;
			stored = totalRealTime;
			if (result < 0) {
				return 0;
			}

			return result;
		}

		/// <summary>
		/// Reports how far the stored mark lies ahead of real time (stored 120, now 100 gives 20),
		/// or 0 if it is not ahead or is unset; the mark is left unchanged.
		/// </summary>
		double ITimeManager.GetAntiCheatPositiveOverheadTime(double? stored)
		{
			if (!stored.HasValue) {
				return 0;
			}

			var result = totalRealTime - stored.Value;
			return result < 0 ? -result : 0;
		}

		double ITimeManager.GetAntiCheatNegativeOverheadTime(double? stored) => 0;

		private bool isActive;

		private double frameTime;
		double ITimeManager.FrameTime => frameTime;

		private double lastTimestampForDeltaTime;
		private DateTimeOffset now;
		DateTimeOffset ITimeManager.Now => now;

		private DateTimeOffset systemNow;
		DateTimeOffset ITimeManager.SystemNow => systemNow;
		DateTimeOffset ITimeManager.VerifiedNow => systemNow;

		event Action ITimeManager.TimeTicked {
			add => TimeTicked += value;
			remove => TimeTicked -= value;
		}
		private event Action TimeTicked;

		private Stopwatch inGameDeltaStopwatch;
		double ITimeManager.SessionInGameTime => inGameDeltaStopwatch.Elapsed.TotalSeconds;

		private Stopwatch realDeltaStopwatch;
		double ITimeManager.SessionRealTime => realDeltaStopwatch.Elapsed.TotalSeconds;

		void ITimeManager.OnAttached()
		{
			isActive = true;
			frameTime = 0;

			inGameDeltaStopwatch = Stopwatch.StartNew();
			realDeltaStopwatch = Stopwatch.StartNew();
			SubscribeSessionBeganPartial(OnSessionBegan);
			SubscribeSessionEndedPartial(OnSessionEnded);

			// Runs the first tick immediately; later ticks are scheduled by the tick itself.
			OnNextUpdate();
		}

		void ITimeManager.OnDetached()
		{
			isActive = false;
			UnsubscribeSessionBeganPartial(OnSessionBegan);
			UnsubscribeSessionEndedPartial(OnSessionEnded);

			inGameDeltaStopwatch.Stop();
			realDeltaStopwatch.Stop();
		}

		/// <summary>
		/// The order matters: frameTime and now are set before OnNextUpdatePartial reads them, and
		/// the totals are updated before TimeTicked subscribers run.
		/// </summary>
		private void OnNextUpdate()
		{
			double currentTimestamp = inGameDeltaStopwatch.Elapsed.TotalSeconds;
			frameTime = currentTimestamp - lastTimestampForDeltaTime;
			lastTimestampForDeltaTime = currentTimestamp;

			now = DateTimeOffset.Now;
			systemNow = now;

			OnNextUpdatePartial();

			TimeTicked?.Invoke();

			// Once OnDetached clears the flag, this tick runs but schedules no further ones.
			if (isActive) {
				Application.InvokeOnNextUpdate(OnNextUpdate);
			}
		}

		private void OnSessionEnded() => inGameDeltaStopwatch.Stop();

		private void OnSessionBegan() => inGameDeltaStopwatch.Start();

#region Storage

		private void OnNextUpdatePartial()
		{
			// Without a stored record, the totals cover only the current attach and start from
			// zero each run.
			Storage storage = AsyncStorage2<SharedStorage>.Instance?.Get<Storage>();
			if (storage == null) {
				totalInGameTime = inGameDeltaStopwatch.Elapsed.TotalSeconds;
				totalRealTime = realDeltaStopwatch.Elapsed.TotalSeconds;

				return;
			}

			AsyncStorage2<SharedStorage>.Change<Storage>(UpdateVariables, false);

			void UpdateVariables(ref BasicTimeManager.Storage storage)
			{
				// The first persisted tick stamps the creation time, so the real total counts from
				// then across runs, not from process start.
				if (storage.CreationTime == DateTimeOffset.MinValue) {
					storage.CreationTime = now;
				}

				// In-game time grows only by measured frame times, so time while the session is
				// paused adds nothing.
				storage.TotalInGameTime += frameTime;

				totalInGameTime = storage.TotalInGameTime;
				totalRealTime = (now - storage.CreationTime).TotalSeconds;
			}
		}

		/// <summary>
		/// Persisted time record; Clone's shallow copy covers its value-type fields.
		/// </summary>
		private class Storage : IAsyncStorage2Member
		{
			[YuzuMember]
			public double TotalInGameTime;

			[YuzuMember]
			public DateTimeOffset CreationTime = DateTimeOffset.MinValue;

			void IAsyncStorage2Member.OnChanged()
			{
			}

			IAsyncStorage2Member IAsyncStorage2Member.Clone() => (Storage)MemberwiseClone();
		}

#endregion

#region NativeEnvironment

		void SubscribeSessionBeganPartial(Action action) =>
			NativeEnvironment.Instance.SessionBegan += action;

		void UnsubscribeSessionBeganPartial(Action action) =>
			NativeEnvironment.Instance.SessionBegan -= action;

		void SubscribeSessionEndedPartial(Action action) =>
			NativeEnvironment.Instance.SessionEnded += action;

		void UnsubscribeSessionEndedPartial(Action action) =>
			NativeEnvironment.Instance.SessionEnded -= action;

#endregion
	}
}
