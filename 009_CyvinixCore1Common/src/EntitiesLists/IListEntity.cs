namespace Cyvinix.Core1.Common.EntitiesLists;

/// <summary>
/// Интерфейс сущности в списке <br />
/// Interface of the entity in the list
/// </summary>
public interface IListEntity
{
	/// <summary>
	/// Идентификатор сущности в списке <br />
	/// The entity ID in the list.
	/// </summary>
	string? EntityId { get; }

	/// <summary>
	/// Определяем выше ли сущность по иерархии по предпочтению обновления или нет<br/>
	/// Determination higher is the entity on the hierarchy by preference of update or not
	/// </summary>
	/// <param name="anotherEntity">Сущность для сравнения<br/>Comparison entity</param>
	/// <returns>Результат вычисления<br/>Calculation result</returns>
	AfterType IsAfterOf(IListEntity anotherEntity, bool updatePreferred);

	public enum AfterType
	{
		None,
		/// <summary>
		/// Simple means plain ordering; the Instead values replace the other entity, smoothly or at
		/// once.
		/// </summary>
		Simple,
		InsteadSmooth,
		InsteadImmediate
	}
}
