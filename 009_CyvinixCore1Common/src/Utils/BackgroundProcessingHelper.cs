/*
 * Gathers items handed in from any thread and passes them in batches to the processor on a
 * thread-pool thread, with at most one worker running at a time.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Cyvinix.Core1.Common.Utils
{
	public class BackgroundProcessingHelper<TData>
	{
		private readonly Action<IEnumerable<TData>> processor;
		private List<TData> accumulatedData = new List<TData>();
		private volatile bool isBackgroundThreadActive;

		public BackgroundProcessingHelper(Action<IEnumerable<TData>> processor)
		{
			this.processor = processor;
		}

		public void ProcessData(TData value)
		{
			lock (this)
			{
				accumulatedData.Add(value);
				if (isBackgroundThreadActive)
				{
					return;
				}
				isBackgroundThreadActive = true;
			}

			ThreadPool.QueueUserWorkItem(
				_ =>
				{
					while (true)
					{
						List<TData> dataHolder;
						lock (this)
						{
							if (accumulatedData.Count == 0)
							{
								isBackgroundThreadActive = false;
								break;
							}
							// Swapping the list lets the processor run outside the lock while new
							// items gather for the next pass. Because the flag is cleared under
							// the same lock, an item added meanwhile is never missed.
							dataHolder = accumulatedData;
							accumulatedData = new List<TData>();
						}

						processor(dataHolder);
					}
				});
		}
	}
}
