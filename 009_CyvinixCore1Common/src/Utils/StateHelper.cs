/*
 * Extends StateHelper with a set of one-shot flags. Raising a new flag triggers state processing,
 * the processing code reads or consumes the flags, and all flags are cleared once processing
 * finishes.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.Extensions;

namespace Cyvinix.Core1.Common.Utils
{
	public class StateHelper<T, F> : StateHelper<T> where T : struct, Enum
		where F : Enum
	{
		private readonly HashSet<F> risenFlags = new();

		public StateHelper(T value, Action onProcessState, OnStateChangedDelegate onStateChanged = null, OnStateChangedDelegate onFinalStateChanged = null,
			(IBatchProvider provider, T[] states)? batching = null)
			: base(value, onProcessState, onStateChanged, onFinalStateChanged, batching)
		{}
		
		public void RiseFlag(params F[] flags)
		{
			var updated = false;
			foreach (var flag in flags)
			{
				// A flag that is already raised adds nothing, so raising it again does not process
				// the state again.
				if (!risenFlags.Add(flag))
					continue;
					
				updated = true;
			}
				
			if (updated)
				ProcessState();
		}

		/// <summary>
		/// With reset, the flag is removed and the result tells whether it was raised; without
		/// reset it is only checked, and it is still cleared after processing.
		/// </summary>
		public bool ConsumeFlag(F flag, bool isResetRequired = true) => isResetRequired ? risenFlags.Remove(flag) : risenFlags.Contains(flag);

		protected override void OnProcessStateFinished()
		{
			base.OnProcessStateFinished();
			risenFlags.Clear();
		}
		
		/// <summary>
		/// Copies only the current value; raised flags and the batching option are not carried
		/// over.
		/// </summary>
		public StateHelper<T, F> Clone(Action onProcessState, OnStateChangedDelegate onStateChanged = null, OnStateChangedDelegate onFinalStateChanged = null)
		{
			return new StateHelper<T, F>(Value, onProcessState, onStateChanged, onFinalStateChanged);
		}
	}
}
