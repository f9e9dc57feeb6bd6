/*
 * Finds, counts, collects and removes entries of a given runtime type in a cell's list of extra
 * data, matching with an `is T` test. The read-only queries leave the collection unchanged. The
 * pop and remove helpers change the collection they are given.
 */
#region Using Directives

using System.Collections.Generic;
using System.Linq;

#endregion


namespace Match3.Game.Common.Extra
{
	public static class CellExtraFactory
	{
		/// <summary>
		/// Delegates to TryGet, so the scan stops at the first match.
		/// </summary>
		public static bool Contains<T>(this List<ICellExtraData> extras) where T : ICellExtraData
		{
			return TryGet(extras, out T _);
		}

		public static int CountOf<T>(List<ICellExtraData> extras) where T : ICellExtraData
		{
			var count = 0;

			foreach (var extra in extras)
			{
				if (extra is T)
				{
					count++;
				}
			}

			return count;
		}

		/// <summary>
		/// Returns the first match in list order. With no match, extra is default(T), which is null
		/// for reference types.
		/// </summary>
		public static bool TryGet<T>(this List<ICellExtraData> extras, out T extra) where T : ICellExtraData
		{
			foreach (var item in extras)
			{
				if (item is T tCasted)
				{
					extra = tCasted;
					return true;
				}
			}

			extra = default(T);
			return false;
		}

		public static bool TryGetAll<T>(
			ICollection<ICellExtraData> extras,
			out List<T> listExtra
		) where T : ICellExtraData
		{
			// Capacity starts at the source count and is trimmed after the scan. The output list
			// is never null, even when the method returns false.
			listExtra = new List<T>(extras.Count);

			foreach (var item in extras)
			{
				if (item is T tCasted)
				{
					listExtra.Add(tCasted);
				}
			}

			listExtra.TrimExcess();
			return listExtra.Count > 0;
		}

		public static bool TryPop<T>(
			ICollection<ICellExtraData> extras,
			out T extra
		) where T : ICellExtraData
		{
			foreach (var item in extras)
			{
				if (item is T tCasted)
				{
					extra = tCasted;
					// Only the first match is removed. The method returns right after Remove, so
					// the foreach never continues over the changed collection, and the result is
					// whatever Remove reports.
					return extras.Remove(item);
				}
			}

			extra = default(T);
			return false;
		}

		public static bool TryPopAll<T>(
			ICollection<ICellExtraData> extras,
			out List<T> listExtra
		) where T : ICellExtraData
		{
			listExtra = new List<T>(extras.Count);

			// Iterates over a snapshot so that Remove can run inside the loop without breaking the
			// enumerator.
			foreach (var item in extras.ToArray())
			{
				if (item is T tCasted)
				{
					listExtra.Add(tCasted);
					extras.Remove(item);
				}
			}

			listExtra.TrimExcess();
			return listExtra.Count > 0;
		}

		public static int RemoveAll<T>(this ICollection<ICellExtraData> extras) where T : ICellExtraData
		{
			var count = 0;

			// Iterates over a snapshot for the same reason; the count includes only removals that
			// actually succeeded.
			foreach (var item in extras.ToArray())
			{
				if (item is T && extras.Remove(item))
				{
					count++;
				}
			}
			return count;
		}
	}
}
