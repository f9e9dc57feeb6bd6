namespace Cyvinix.Core1.Common.EntitiesLists;

/// <summary>
/// Интерфейс компонента сущности списка <br />
/// Entity component list interface.
/// </summary>
public interface IListEntityComponent
{
	/// <summary>
	/// Действия определённых обновлений сущности <br />
	/// Actions of entity definite updates.
	/// </summary>
	public enum EntityAction
	{
		Update,
		Appear,
		AppearInsteadSmooth,
		AppearInsteadImmediate,
		Remove,
		RemoveBefore,
		RemoveInsteadSmooth,
		RemoveInsteadImmediate,
		RemoveByMove,
		Move
	}

	/// <summary>
	/// entity and anotherEntity may be null; anotherEntity is the counterpart for Instead, Before
	/// and Move actions.
	/// </summary>
	void ProvideEntity(IListEntity? entity, bool animated, EntityAction action, IListEntity? anotherEntity = null);
}
