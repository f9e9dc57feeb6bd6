/*
 * Gives each object instance a unique, increasing long id for the whole process. The ids are
 * stored in a ConditionalWeakTable, which matches objects by reference and does not keep them
 * alive.
 */
using System.Runtime.CompilerServices;

namespace Cyvinix.Core1.Common.Utils
{
	public class UniqueObjectIdsHelper
	{
		public static readonly UniqueObjectIdsHelper Instance = new UniqueObjectIdsHelper();

		readonly ConditionalWeakTable<object, LongWrapper> map;
		long lastId;

		private UniqueObjectIdsHelper()
		{
			map = new ConditionalWeakTable<object, LongWrapper>();
		}

		public long GetIdFor(object forObject)
		{
			LongWrapper id;
			lock (map) { // потокобезопасность
				if (!map.TryGetValue(forObject, out id))
				{
					// Ids start at 1: the first new object gets 1 and the next gets 2. A repeated
					// call for the same object returns its stored id.
					id = new LongWrapper(++lastId);
					map.Add(forObject, id);
				}
			}
			return id.Value;
		}

		class LongWrapper
		{
			public readonly long Value;

			public LongWrapper(long value)
			{
				this.Value = value;
			}
		}
	}
}
