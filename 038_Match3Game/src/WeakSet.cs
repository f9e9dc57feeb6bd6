/*
 * Holds weak references to objects, so members can be collected while still listed. Add and Remove
 * compare by reference and prune dead entries as they scan. Contains and enumeration skip dead
 * entries without removing them. The struct enumerator walks the set's own backing list rather
 * than a snapshot.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Match3.Game;

public class WeakSet<T> : IEnumerable<T>, IEnumerable where T : class
{
	public struct Enumerator : IEnumerator<T>, IEnumerator, IDisposable
	{
		private readonly List<WeakReference<T>> list;

		private int index;

		private T currentValue;

		public T Current => currentValue;

		object IEnumerator.Current => currentValue;

		public Enumerator(List<WeakReference<T>> list)
		{
			this.list = list;
			index = -1;
			currentValue = null;
		}

		public bool MoveNext()
		{
			if (list == null)
			{
				return false;
			}
			currentValue = null;
			// Skips entries whose targets were collected; once past the end, Current is null.
			while (++index < list.Count)
			{
				if (list[index].TryGetTarget(out currentValue))
				{
					return true;
				}
			}
			return false;
		}

		public void Reset()
		{
			index = -1;
			currentValue = null;
		}

		public void Dispose()
		{
		}
	}

	private List<WeakReference<T>> items = new List<WeakReference<T>>();

	public bool Add(T item)
	{
		bool found = false;
		// Scans backward so RemoveAt does not shift unvisited indices, and keeps going after a
		// match so every dead entry is pruned.
		for (int i = items.Count - 1; i >= 0; i--)
		{
			if (!items[i].TryGetTarget(out var target))
			{
				items.RemoveAt(i);
			}
			else if (target == item)
			{
				found = true;
			}
		}
		if (!found)
		{
			items.Add(new WeakReference<T>(item));
			return true;
		}
		return false;
	}

	public bool Remove(T item)
	{
		bool result = false;
		for (int i = items.Count - 1; i >= 0; i--)
		{
			if (!items[i].TryGetTarget(out var target))
			{
				items.RemoveAt(i);
			}
			else if (target == item)
			{
				// Removes every live match, though Add stores at most one.
				items.RemoveAt(i);
				result = true;
			}
		}
		return result;
	}

	public void Clear()
	{
		items.Clear();
	}

	public void TrimExcess()
	{
		// Drops collected entries before shrinking capacity.
		items.RemoveAll((WeakReference<T> item) => !item.TryGetTarget(out var _));
		items.TrimExcess();
	}

	public bool Contains(T item)
	{
		foreach (WeakReference<T> reference in items)
		{
			if (reference.TryGetTarget(out var target) && target == item)
			{
				return true;
			}
		}
		return false;
	}

	public Enumerator GetEnumerator()
	{
		return new Enumerator(items);
	}

	IEnumerator<T> IEnumerable<T>.GetEnumerator()
	{
		return new Enumerator(items);
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return new Enumerator(items);
	}
}
