/*
 * Two wrappers forward change tracking, field setting and transactions to an inner
 * FillStateHelper. FillStateHelper<E> starts the inner helper only once every value of the enum E
 * has been started, and stops it when one is withdrawn. AsyncFillStateHelper<Context> registers
 * its own fill callback with the inner helper and splits each fill into three steps: a pre step on
 * the thread that triggers the run, a work step on the thread pool, and a post step passed to
 * InvokeOnMainThreadDeadlockFree. It starts no new fill while one is active and merges requests
 * that arrive meanwhile.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.Extensions;
using JetBrains.Annotations;

namespace Cyvinix.Core1.Common.Utils
{
	public class FillStateHelper<E>
		where E : Enum
	{

		[PublicAPI]
		public bool IsStarted => innerFillStateHelper.IsStarted;

		/// <summary>
		/// Does the actual work; every member here except Start, Stop and IsStartedBy forwards to
		/// it unchanged.
		/// </summary>
		private readonly FillStateHelper innerFillStateHelper;
		private readonly HashSet<E> startedEnums = new();
		/// <summary>
		/// Number of entries Enum.GetValues reports for E, the size startedEnums must reach before
		/// the inner helper starts.
		/// </summary>
		private readonly int requitedEnumsCount;

		/// <summary>
		/// Changes are consumed at once, as with the matching FillStateHelper constructor.
		/// </summary>
		public FillStateHelper(FillStateHelper.OnFillState onFillState, FillStateHelper.OnStartState onStartState = null, FillStateHelper.OnCleanState onCleanState = null)
			: this(true, false, onFillState, onStartState, onCleanState)
		{
		}
		
		public FillStateHelper(
#pragma warning disable EPS05
			bool isAutoConsumeChanges,
			bool fillStateOnStop,
			FillStateHelper.OnFillState onFillState
		): this(
			isAutoConsumeChanges,
			fillStateOnStop,
			onFillState,
			null,
			null,
			null
		)
#pragma warning restore EPS05
		{
		}
		
		[PublicAPI]
		public FillStateHelper(
#pragma warning disable EPS05
			bool isAutoConsumeChanges,
			bool fillStateOnStop,
			FillStateHelper.OnFillState onFillState,
			[CanBeNull] FillStateHelper.OnStartState onStartState = null,
			[CanBeNull] FillStateHelper.OnCleanState onCleanState = null,
			[CanBeNull] FillStateHelper.OnRestartState onRestartState = null,
			[CanBeNull] Func<int> batchProvider = null
#pragma warning restore EPS05
		)
		{
			// The leading false sits where AsyncFillStateHelper passes isAutoStart, and the helper
			// is started through Start(E) below.
			innerFillStateHelper = new FillStateHelper(
				false,
				isAutoConsumeChanges,
				fillStateOnStop,
				onFillState,
				onStartState,
				onCleanState,
				onRestartState,
				batchProvider
			);
			requitedEnumsCount = Enum.GetValues(typeof(E)).Length;
		}
		[PublicAPI]

		public void ForceModelChanges()
		{
			innerFillStateHelper.ForceModelChanges();
		}
		
		public void ModelChangedForSubscription()
		{
			innerFillStateHelper.ModelChangedForSubscription();
		}

		public void ModelChanged(object suppressDeepCallsReason = null, bool byYuzu = false)
		{
			innerFillStateHelper.ModelChanged(suppressDeepCallsReason, byYuzu);
		}

		public void ConsumeModelChangesIfNeeded()
		{
			innerFillStateHelper.ConsumeModelChangesIfNeeded();
		}

		public void Start(E value)
		{
			startedEnums.Add(value);
			// Re-adding a started value changes nothing, but the inner Start is called again on
			// every call while the set is full. Example: with three values, Start(A) and Start(B)
			// do nothing and Start(C) starts the helper.
			if (startedEnums.Count == requitedEnumsCount)
			{
				innerFillStateHelper.Start(null);
			}
		}

		public void Stop(E value)
		{
			startedEnums.Remove(value);
			// Stop is forwarded whenever the set is below the full count after removal, including
			// calls for values that were never started.
			if (startedEnums.Count != requitedEnumsCount)
			{
				innerFillStateHelper.Stop();
			}
		}

		[PublicAPI]
		public bool IsStartedBy(E value)
		{
			return startedEnums.Contains(value);
		}

		public void SetField<T>(ref T field, in T newValue, bool byYuzu = false)
		{
			innerFillStateHelper.SetField(ref field, in newValue, byYuzu);
		}

		public void SetField<T>(ref T? field, in T newValue, bool byYuzu = false)
			where T : struct
		{
			innerFillStateHelper.SetField(ref field, in newValue, byYuzu);
		}

		[PublicAPI]
		public IDisposable BeginTransaction()
		{
			return innerFillStateHelper.BeginTransaction();
		}
	}

	public class AsyncFillStateHelper<Context> : IFillStateHelper
		where Context : class
	{
		public delegate void OnPreAsyncFillState(bool animated, ref Context context);

		public delegate void OnAsyncFillState(bool animated, ref Context context);

		public delegate void OnPostAsyncFillState(bool animated, ref Context context);

		[PublicAPI]
		public bool IsStarted => innerFillStateHelper.IsStarted;

		private readonly OnPreAsyncFillState onPreAsyncFillState;
		private readonly OnAsyncFillState onAsyncFillState;
		private readonly OnPostAsyncFillState onPostAsyncFillState;
		private readonly FillStateHelper innerFillStateHelper;

		private Context context;
		
		/// <summary>
		/// True from the pre step until the post step has finished.
		/// </summary>
		private bool isFillStateActive;
		private bool activeFillStateAnimated;
		private bool isFillStateRequired;
		private bool requiredFillStateAnimated;
		
		[PublicAPI]
		public AsyncFillStateHelper(
			bool isAutoStart,
			bool isAutoConsumeChanges,
			bool fillStateOnStop,
			Context context,
			OnPreAsyncFillState onPreAsyncFillState,
			OnAsyncFillState onAsyncFillState,
			OnPostAsyncFillState onPostAsyncFillState
		)
		{
			this.context = context;
			this.onPreAsyncFillState = onPreAsyncFillState;
			this.onAsyncFillState = onAsyncFillState;
			this.onPostAsyncFillState = onPostAsyncFillState;
			innerFillStateHelper = new FillStateHelper(
				isAutoStart,
				isAutoConsumeChanges,
				fillStateOnStop,
				FillState
			);
		}
		
		[PublicAPI]
		public AsyncFillStateHelper(
			bool isAutoStart,
			bool isAutoConsumeChanges,
			bool fillStateOnStop,
			Context context,
			OnPreAsyncFillState onPreAsyncFillState,
			OnAsyncFillState onAsyncFillState,
			OnPostAsyncFillState onPostAsyncFillState,
			[CanBeNull] FillStateHelper.OnStartState onStartState,
			[CanBeNull] FillStateHelper.OnCleanState onCleanState,
			[CanBeNull] FillStateHelper.OnRestartState onRestartState = null,
			[CanBeNull] Func<int> batchProvider = null
		)
		{
			this.context = context;
			this.onPreAsyncFillState = onPreAsyncFillState;
			this.onAsyncFillState = onAsyncFillState;
			this.onPostAsyncFillState = onPostAsyncFillState;
			innerFillStateHelper = new FillStateHelper(
				isAutoStart,
				isAutoConsumeChanges,
				fillStateOnStop,
				FillState,
				onStartState,
				onCleanState,
				onRestartState,
				batchProvider
			);
		}

		[PublicAPI]
		public bool IsInFillState()
		{
			return innerFillStateHelper.IsInFillState();
		}

		public void ForceModelChanges()
		{
			innerFillStateHelper.ForceModelChanges();
		}
		
		public void ModelChangedForSubscription()
		{
			innerFillStateHelper.ModelChangedForSubscription();
		}

		bool IFillStateHelper.SetField<T>(ref T field, in T newValue, bool byYuzu)
		{
			return SetField(ref field, in newValue, byYuzu);
		}

		bool IFillStateHelper.SetField<T>(ref T? field, in T newValue, bool byYuzu)
		{
			return SetField(ref field, in newValue, byYuzu);
		}

		public void ModelChanged(object suppressDeepCallsReason, bool byYuzu)
		{
			innerFillStateHelper.ModelChanged(suppressDeepCallsReason, byYuzu);
		}

		public void ConsumeModelChangesIfNeeded()
		{
			innerFillStateHelper.ConsumeModelChangesIfNeeded();
		}

		public void Start(Func<int> newBatchProvider)
		{
			innerFillStateHelper.Start(null);
		}

		public void Stop()
		{
			innerFillStateHelper.Stop();
		}

		public bool SetField<T>(ref T field, in T newValue, bool byYuzu)
		{
			return innerFillStateHelper.SetField(ref field, in newValue, byYuzu);
		}

		public bool SetField<T>(ref T? field, in T newValue, bool byYuzu)
			where T : struct
		{
			return innerFillStateHelper.SetField(ref field, in newValue, byYuzu);
		}

		[PublicAPI]
		public IDisposable BeginTransaction()
		{
			return innerFillStateHelper.BeginTransaction();
		}

		private void FillState(bool animated)
		{
			// Requests arriving while one is pending are merged, and the merged request is
			// animated only if all of them were: true then false gives false.
			if (isFillStateRequired)
			{
				requiredFillStateAnimated = animated && requiredFillStateAnimated;
			}
			else
			{
				requiredFillStateAnimated = animated;
			}

			isFillStateRequired = true;

			TryProcessFillState();
		}

		private void TryProcessFillState()
		{
			// While a fill runs, a new request only stays pending, and LaterFillState picks it up
			// when that run ends.
			if (isFillStateActive || !isFillStateRequired)
			{
				return;
			}

			isFillStateActive = true;
			isFillStateRequired = false;

			// This flag changes only here, while no fill is active, so the pre, async and post
			// steps of one run all see the same value.
			activeFillStateAnimated = requiredFillStateAnimated;

			onPreAsyncFillState?.Invoke(activeFillStateAnimated, ref context);

			// Context is passed by ref to each step, so a step may replace it and later steps and
			// runs see the new object; the work step reads it on a pool thread.
			System.Threading.ThreadPool.QueueUserWorkItem(AsyncFillState);
		}

		private void AsyncFillState(object state)
		{
			onAsyncFillState?.Invoke(activeFillStateAnimated, ref context);

			ApplicationExtensions.InvokeOnMainThreadDeadlockFree(LaterFillState);
		}

		private void LaterFillState()
		{
			// Invoked without a null check, so a post callback must be supplied. The active flag
			// is cleared before the retry so that a pending request can start the next run.
			onPostAsyncFillState.Invoke(activeFillStateAnimated, ref context);
			isFillStateActive = false;

			TryProcessFillState();
		}
	}
}
