/*
 * Approximates a least-recently-used cache with two generations of dictionaries. New keys go into
 * gen1. When gen1 holds more than limit entries, the next new key turns gen1 into gen2, and the
 * old gen2 is dropped whole. A read hit in gen2 moves the entry back into gen1, so keys read or
 * written recently survive the next rotation.
 */
namespace Cyvinix.Core1.Common.Utils;

using System.Collections.Generic;

public class LruCache<K, V>
{
	private readonly int limit;
	private Dictionary<K, V> gen1Dictionary = new();
	private Dictionary<K, V> gen2Dictionary = new();

	public LruCache(int limit)
	{
		this.limit = limit;
	}

	public bool TryGetValue(K key, out V value)
	{
		if (this.gen1Dictionary.TryGetValue(key, out value))
		{
			return true;
		}
		else if (this.gen2Dictionary.TryGetValue(key, out value))
		{
			this.gen2Dictionary.Remove(key);

			this.gen1Dictionary[key] = value;
			return true;
		}

		return false;
	}

	public void Add(K key, V value)
	{
		if (this.gen2Dictionary.ContainsKey(key))
		{
			this.gen2Dictionary.Remove(key);
		}

		if (this.gen1Dictionary.ContainsKey(key))
		{
			// An existing gen1 key is updated in place, without a size check.
			this.gen1Dictionary[key] = value;
			return;
		}

		// Example with limit 2: after adding a, b and c, gen1 holds 3 entries. Adding d moves
		// {a,b,c} to gen2 and starts a new gen1 with d. Promotions in TryGetValue skip this check,
		// so gen1 can grow past limit+1.
		if (this.gen1Dictionary.Count > this.limit)
		{
			this.gen2Dictionary = this.gen1Dictionary;
			this.gen1Dictionary = new();
		}

		this.gen1Dictionary[key] = value;
	}

	public V this[K key]
	{
		get
		{
			if (!TryGetValue(key, out var value))
			{
				throw new KeyNotFoundException();
			}

			return value;
		}
		set
		{
			Add(key, value);
		}
	}
}
