using System;
using System.Collections.Generic;

namespace Cyvinix.Core1.Common.Utils
{
	public static class FillStateHelperPredefinedEnums
	{
		/// <summary>
		/// A component that fills once it is built and in game.
		/// </summary>
		public enum HierarchyDependentComponent
		{
			OnBuilt,
			OnInGame,
		}

		/// <summary>
		/// A component that fills once it is built and has an owner.
		/// </summary>
		public enum HierarchyIndependentComponent
		{
			OnBuilt,
			OnOwnerChanged,
		}

		/// <summary>
		/// A component that fills once it is in game and has had its first update.
		/// </summary>
		public enum ComponentWithUpdate
		{
			Component,
			Update,
		}
	}

	public enum ReferenceTargetPathTypeEnum
	{
		Relative,
		Disabled,
		Owner,
		Descendants,
		Indexed,
		IndexedLocal,
		IndexedFirstInContext,
	}

	/// <summary>
	/// A component that a reference can find by its Id.
	/// </summary>
	public interface IReferencableComponent
	{
		string Id { get; }
	}

	/// <summary>
	/// A component that gives out several referenced instances by id.
	/// </summary>
	public interface IMultiReferencableComponent<T>
	{
		IEnumerable<T> FindById(string componentId);
	}

	public interface IFillStateHelper
	{
		bool SetField<T>(ref T field, in T newValue, bool byYuzu);
		bool SetField<T>(ref T? field, in T newValue, bool byYuzu) where T : struct;
	}

	/// <summary>
	/// Keeps a view in step with its model: while started, every model change leads to a fill,
	/// either at once (auto consume) or at the next ConsumeModelChangesIfNeeded. The first fill
	/// after a start is not animated, later ones are. Changes made during a fill or a transaction
	/// lead to one more fill after it.
	/// </summary>
	public class FillStateHelper : IFillStateHelper
	{
		public delegate void OnFillState(bool animated);

		public delegate void OnStartState();

		public delegate void OnCleanState();

		public delegate void OnRestartState();

		private readonly bool isAutoConsumeChanges;
		private readonly bool fillStateOnStop;
		private readonly OnFillState onFillState;
		private readonly OnStartState onStartState;
		private readonly OnCleanState onCleanState;
		private readonly OnRestartState onRestartState;
		private Func<int> batchProvider;
		private int startBatchIndex;
		private bool hasChanges;
		private bool isFirstFill;
		private bool isInFillState;
		private int transactions;

		public bool IsStarted { get; private set; }

		public FillStateHelper(OnFillState onFillState, OnStartState onStartState = null, OnCleanState onCleanState = null)
			: this(false, true, false, onFillState, onStartState, onCleanState)
		{
		}

		public FillStateHelper(bool isAutoStart, bool isAutoConsumeChanges = false, OnFillState onFillState = null)
			: this(isAutoStart, isAutoConsumeChanges, false, onFillState)
		{
		}

		public FillStateHelper(
			bool isAutoStart,
			bool isAutoConsumeChanges,
			bool fillStateOnStop,
			OnFillState onFillState,
			OnStartState onStartState = null,
			OnCleanState onCleanState = null,
			OnRestartState onRestartState = null,
			Func<int> batchProvider = null)
		{
			this.isAutoConsumeChanges = isAutoConsumeChanges;
			this.fillStateOnStop = fillStateOnStop;
			this.onFillState = onFillState;
			this.onStartState = onStartState;
			this.onCleanState = onCleanState;
			this.onRestartState = onRestartState;
			this.batchProvider = batchProvider;
			if (isAutoStart)
			{
				Start(null);
			}
		}

		public bool IsInFillState() => isInFillState;

		/// <summary>
		/// A start while started restarts the state and fills it again from scratch.
		/// </summary>
		public void Start(Func<int> newBatchProvider = null)
		{
			if (newBatchProvider != null)
			{
				batchProvider = newBatchProvider;
			}
			if (IsStarted)
			{
				onRestartState?.Invoke();
			}
			else
			{
				IsStarted = true;
				onStartState?.Invoke();
			}
			startBatchIndex = batchProvider?.Invoke() ?? 0;
			isFirstFill = true;
			hasChanges = true;
			TryFill(true);
		}

		public void Stop()
		{
			if (!IsStarted)
			{
				return;
			}
			IsStarted = false;
			if (fillStateOnStop)
			{
				Fill();
			}
			hasChanges = false;
			onCleanState?.Invoke();
		}

		public void ModelChanged(object suppressDeepCallsReason = null, bool byYuzu = false)
		{
			hasChanges = true;
			if (isAutoConsumeChanges)
			{
				TryFill(false);
			}
		}

		public void ModelChangedForSubscription() => ModelChanged();

		/// <summary>
		/// Fills now if started, whether or not changes are consumed automatically.
		/// </summary>
		public void ForceModelChanges()
		{
			hasChanges = true;
			TryFill(true);
		}

		public void ConsumeModelChangesIfNeeded()
		{
			TryFill(true);
		}

		public bool SetField<T>(ref T field, in T newValue, bool byYuzu = false)
		{
			if (EqualityComparer<T>.Default.Equals(field, newValue))
			{
				return false;
			}
			field = newValue;
			ModelChanged(null, byYuzu);
			return true;
		}

		public bool SetField<T>(ref T? field, in T newValue, bool byYuzu = false)
			where T : struct
		{
			if (field.HasValue && EqualityComparer<T>.Default.Equals(field.Value, newValue))
			{
				return false;
			}
			field = newValue;
			ModelChanged(null, byYuzu);
			return true;
		}

		/// <summary>
		/// Holds fills back until the returned object is disposed; then pending changes are filled
		/// once.
		/// </summary>
		public IDisposable BeginTransaction()
		{
			transactions++;
			return new Transaction(this);
		}

		private void TryFill(bool force)
		{
			if (!IsStarted || !hasChanges || transactions > 0 || isInFillState)
			{
				return;
			}
			if (!force && !isAutoConsumeChanges)
			{
				return;
			}
			// Changes made by the fill itself lead to one more pass.
			while (IsStarted && hasChanges)
			{
				Fill();
			}
		}

		private void Fill()
		{
			hasChanges = false;
			var animated = !isFirstFill && (batchProvider == null || batchProvider() != startBatchIndex);
			isFirstFill = false;
			isInFillState = true;
			try
			{
				onFillState?.Invoke(animated);
			}
			finally
			{
				isInFillState = false;
			}
		}

		private class Transaction : IDisposable
		{
			private FillStateHelper owner;

			public Transaction(FillStateHelper owner) => this.owner = owner;

			public void Dispose()
			{
				if (owner == null)
				{
					return;
				}
				owner.transactions--;
				owner.TryFill(false);
				owner = null;
			}
		}
	}

	/// <summary>
	/// A small state machine: ProcessState runs the processing callback until the value stops
	/// changing; each change is reported as it happens and the overall change once at the end. A
	/// call made while processing runs one more pass instead of nesting.
	/// </summary>
	public class StateHelper<T> where T : struct, Enum
	{
		public delegate void OnStateChangedDelegate(T newValue, T oldValue);

		private readonly Action onProcessState;
		private readonly OnStateChangedDelegate onStateChanged;
		private readonly OnStateChangedDelegate onFinalStateChanged;
		private readonly (IBatchProvider provider, T[] states)? batching;
		private T value;
		private bool isProcessing;
		private bool isProcessRequired;
		private bool isChanged;
		private int lastBatchIndex = int.MinValue;
		private T previousPassValue;
		private T currentPassValue;
		private readonly HashSet<T> chainValues = new HashSet<T>();
		private Action changed;

		public StateHelper(T value, Action onProcessState, OnStateChangedDelegate onStateChanged = null, OnStateChangedDelegate onFinalStateChanged = null,
			(IBatchProvider provider, T[] states)? batching = null)
		{
			this.value = value;
			this.onProcessState = onProcessState;
			this.onStateChanged = onStateChanged;
			this.onFinalStateChanged = onFinalStateChanged;
			this.batching = batching;
		}

		public T Value
		{
			get => value;
			set
			{
				if (EqualityComparer<T>.Default.Equals(this.value, value))
				{
					return;
				}
				var oldValue = this.value;
				this.value = value;
				isChanged = true;
				chainValues.Add(value);
				onStateChanged?.Invoke(value, oldValue);
			}
		}

		public void ProcessState()
		{
			if (isProcessing)
			{
				isProcessRequired = true;
				return;
			}
			isProcessing = true;
			var initialValue = value;
			chainValues.Clear();
			chainValues.Add(value);
			try
			{
				do
				{
					isProcessRequired = false;
					isChanged = false;
					previousPassValue = currentPassValue;
					currentPassValue = value;
					onProcessState?.Invoke();
					// A batched state is entered at most once per batch: reaching it again in the
					// same batch stops the loop until the next ProcessState.
					if (isChanged && batching is { } b && Array.IndexOf(b.states, value) >= 0)
					{
						var batchIndex = b.provider.BatchIndex;
						if (batchIndex == lastBatchIndex)
						{
							break;
						}
						lastBatchIndex = batchIndex;
					}
				}
				while (isChanged || isProcessRequired);
			}
			finally
			{
				isProcessing = false;
			}
			if (!EqualityComparer<T>.Default.Equals(initialValue, value))
			{
				onFinalStateChanged?.Invoke(value, initialValue);
				changed?.Invoke();
			}
			OnProcessStateFinished();
		}

		/// <summary>
		/// Whether the current pass of ProcessState started in the same state as the pass before it.
		/// </summary>
		public bool IsPreviousStateSame() => EqualityComparer<T>.Default.Equals(previousPassValue, currentPassValue);

		/// <summary>
		/// Whether the state has been the given one at any point of the current (or last)
		/// ProcessState call.
		/// </summary>
		public bool WasValueInProcessStateChain(T state) => chainValues.Contains(state);

		/// <summary>
		/// onChanged is called after each ProcessState that ends in another state than it began.
		/// </summary>
		public void Subscribe(Action onChanged) => changed += onChanged;

		public void Unsubscribe(Action onChanged) => changed -= onChanged;

		protected virtual void OnProcessStateFinished()
		{
		}
	}
}
