using System;
using System.Collections.Generic;

namespace Cyvinix.Core1.Common.Utils
{
	/// <summary>
	/// Объединение нескольких значимых объектов в один.
	/// </summary>
	public static class EntitiesMerging
	{
		/// <summary>
		/// Объединить все сущности с данной
		/// </summary>
		/// <param name="target">Сущность, в которую необходимо сохранить результат слияния</param>
		/// <param name="entities">Сущности, которые необходимо объединить</param>
		public static T MergeEntities<T>(T target, params IMergeableEntity[] entities)
			where T : IMergeableEntity
		{
			// Merges into target itself, in array order. With no entities, target is returned
			// untouched.
			foreach (var entity in entities)
			{
				target.MergeWith(entity);
			}

			return target;
		}

		/// <summary>
		/// Adds clones of the entities of the collections, in order, to target. A mergeable entity
		/// whose type target already holds is merged into that one instead, so later collections
		/// refine earlier ones; the given entities themselves are never changed.
		/// </summary>
		public static List<T> MergeEntitiesCollections<T>(this List<T> target, Func<T, T> clone, params IEnumerable<T>[] collections)
			where T : class
		{
			foreach (var collection in collections)
			{
				if (collection == null)
				{
					continue;
				}

				foreach (var entity in collection)
				{
					var existing = entity is IMergeableEntity ? target.Find(e => e?.GetType() == entity.GetType()) : null;
					if (existing is IMergeableEntity mergeable)
					{
						mergeable.MergeWith((IMergeableEntity)clone(entity));
					}
					else
					{
						target.Add(clone(entity));
					}
				}
			}

			return target;
		}
	}
}
