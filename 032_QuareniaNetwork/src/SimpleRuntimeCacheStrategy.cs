/*
 * In-memory cache keyed only by universal id: the context id is ignored, so data stored under one
 * context is returned for any other. Entries live as long as the instance and are never evicted.
 */
using System.Collections.Generic;

namespace Quarenia.Network
{
	public class SimpleRuntimeCacheStrategy : ICachingStrategy
	{
		private Dictionary<string, byte[]> cache = new Dictionary<string, byte[]>();

		#region ICachingStrategy implementation

		public byte[] FindData(string contextId, string universalId)
		{
			return cache.TryGetValue(universalId, out var bytes) ? bytes : null;
		}

		public void PutData(string contextId, string universalId, byte[] data)
		{
			cache[universalId] = data;
		}

		public bool DropCacheFor(string contextId, string universalId)
		{
			return cache.Remove(universalId);
		}

		#endregion
	}
}
