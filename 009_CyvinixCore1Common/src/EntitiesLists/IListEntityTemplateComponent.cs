namespace Cyvinix.Core1.Common.EntitiesLists;

/// <summary>
/// Интерфейс компонента сущности с возможностью типового использования в контроллере списка
/// (<see cref="EntitiesListTemplateComponent"/>). <br />
/// The entity component interface with the ability to general use in the list controller
/// (<see cref="EntitiesListTemplateComponent"/>).
/// </summary>
public interface IListEntityTemplateComponent : IListEntityComponent
{
	/// <summary>
	/// Template items report placeholder and move readiness so the list controller can schedule
	/// moves.
	/// </summary>
	public bool IsInPlaceholderLikeState { get; }

	public bool IsReadyForMoving { get; }

	public IListEntity CurrentEntity { get; }

	/// <summary>
	/// Binds the item to the controlling list template component.
	/// </summary>
	void Setup(EntitiesListTemplateComponent listTemplateComponent);
}
