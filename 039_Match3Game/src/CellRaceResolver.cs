/*
 * Arbitrates which lock tag may claim a board position, and for how long. Each position keeps a
 * list of entries, each holding a tag and an absolute free time, measured against a clock that the
 * given node's Updating event advances. nextFreeTime caches the latest free time found by
 * TryGetBusyTime. Reserving or freeing sets that cache to null, so the next query rescans and
 * purges expired entries. Disposing unsubscribes from the node.
 */
namespace Match3.Game
{
	using System.Collections.Generic;
	using Lime;
	using Cyvinix.Core1.Common;
	using Common;

	public class CellRaceResolver : Disposable, ICellRaceResolver
	{
		private readonly Dictionary<IntVector2, List<Entry>> reserved;
		private readonly Dictionary<IntVector2, float?> nextFreeTime;
		private Node updater;
		private float time;

		public CellRaceResolver(Node timeUpdater)
		{
			reserved = new Dictionary<IntVector2, List<Entry>>();
			nextFreeTime = new Dictionary<IntVector2, float?>();
			updater = timeUpdater;
			updater.Updating += OnTimeUpdating;
		}

		public bool IsReserved(IntVector2 position)
		{
			return IsReservedFor(position, 0);
		}

		/// <summary>
		/// Matches tags with == and ignores FreeTime, so an expired entry that has not yet been
		/// purged still counts.
		/// </summary>
		public bool IsReservedBy(IntVector2 position, Common.ICellRaceLockTag lockTag)
		{
			ThrowIfDisposed();
			if (!reserved.TryGetValue(position, out var lockTags))
			{
				return false;
			}
			foreach (var tag in lockTags)
			{
				if (tag.LockTag == lockTag)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The check is strictly greater, so a reservation ending exactly now reports busy time 0
		/// and does not count as reserved for 0.
		/// </summary>
		public bool IsReservedFor(IntVector2 position, float leastTime)
		{
			return TryGetBusyTime(position, out var busyTime) && busyTime > leastTime;
		}

		/// <summary>
		/// Probes by reserving with infinite time and then freeing the same tag, which removes
		/// every entry of that tag at the position; the cache is left as it was.
		/// </summary>
		public bool CanReserve(IntVector2 position, Common.ICellRaceLockTag lockTag)
		{
			ThrowIfDisposed();
			if (!TryReservePosition(position, float.PositiveInfinity, lockTag))
			{
				return false;
			}
			if (!TryFreePosition(position, lockTag))
			{
				var message = $"Can't free position {position} when '" +
					"CanReserve' was called. Inconsistent state possible.";
				Log.Instance.Write(Log.Level.Warning, message);
			}
			return true;
		}

		public bool TryGetBusyTime(IntVector2 position, out float busyTime)
		{
			ThrowIfDisposed();
			// A null cache entry fails this nullable comparison and falls through to the scan.
			if (nextFreeTime.TryGetValue(position, out var free) && free > time)
			{
				busyTime = free.Value - time;
				return true;
			}
			if (!reserved.TryGetValue(position, out var lockTags))
			{
				busyTime = 0;
				return false;
			}
			free = null;
			// Scans backwards so RemoveAt does not shift entries not yet visited; expired entries
			// are dropped and the latest remaining free time is kept. Example: at time 10, with
			// entries freeing at 8 and 15, the first is removed and the busy time is 5.
			for (var i = lockTags.Count - 1; i >= 0; i--)
			{
				var timeFree = lockTags[i].FreeTime;
				if (timeFree < time)
				{
					lockTags.RemoveAt(i);
				}
				else if (!free.HasValue || free.Value < timeFree)
				{
					free = timeFree;
				}
			}
			if (free.HasValue)
			{
				busyTime = free.Value - time;
				nextFreeTime[position] = free;
				return true;
			}
			busyTime = 0;
			return false;
		}

		public bool TryReserve(IntVector2 position, Common.ICellRaceLockTag lockTag)
		{
			return TryReserve(position, float.PositiveInfinity, lockTag);
		}

		public bool TryReserve(IntVector2 position, float busyTime, Common.ICellRaceLockTag lockTag)
		{
			ThrowIfDisposed();
			if (!TryReservePosition(position, busyTime, lockTag))
			{
				return false;
			}
			// Clears the cache because the new entry may end later than the cached time.
			nextFreeTime[position] = null;
			return true;
		}

		public void Free(IntVector2 position, Common.ICellRaceLockTag lockTag)
		{
			ThrowIfDisposed();
			if (TryFreePosition(position, lockTag))
			{
				nextFreeTime[position] = null;
			}
		}

		public void Reset()
		{
			ThrowIfDisposed();
			reserved.Clear();
			nextFreeTime.Clear();
		}

		protected override void PerformDispose()
		{
			updater.Updating -= OnTimeUpdating;
			updater = null;
		}

		private bool TryReservePosition(IntVector2 position, float busyTime, Common.ICellRaceLockTag lockTag)
		{
			// A null tag or a non-positive duration never reserves.
			if (lockTag == null || busyTime <= 0)
			{
				return false;
			}
			var entry = new Entry
			{
				LockTag = lockTag,
				FreeTime = time + busyTime
			};
			if (!reserved.TryGetValue(position, out var lockTags))
			{
				reserved.Add(position, new List<Entry> { entry });
				return true;
			}
			if (lockTags.Count == 0)
			{
				lockTags.Add(entry);
				return true;
			}
			foreach (var tag in lockTags)
			{
				// Refused while any live entry holds the same tag or a tag that this one compares
				// below. A tag that compares equal or higher, but is not Equal, is added
				// alongside. Expired entries are skipped here, not removed.
				if (tag.FreeTime >= time && (Equals(lockTag, tag.LockTag) || lockTag.CompareTo(tag.LockTag) < 0))
				{
					return false;
				}
			}
			lockTags.Add(entry);
			return true;
		}

		private bool TryFreePosition(IntVector2 position, Common.ICellRaceLockTag lockTag)
		{
			if (lockTag == null || !reserved.TryGetValue(position, out var lockTags))
			{
				return false;
			}
			var length = lockTags.Count;
			for (var i = length - 1; i >= 0; i--)
			{
				if (Equals(lockTag, lockTags[i].LockTag))
				{
					lockTags.RemoveAt(i);
				}
			}
			// True only if at least one entry was removed.
			return lockTags.Count != length;
		}

		private void OnTimeUpdating(float delta)
		{
			// The clock moves only while the node updates, and Reset does not rewind it.
			time += delta;
		}

		private class Entry
		{
			public Common.ICellRaceLockTag LockTag;
			public float FreeTime;
		}
	}
}
