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
	}
}
