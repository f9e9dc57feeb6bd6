using Lime;

namespace Match3.Game.Common.Support;

/// <summary>
/// Класс аргументов для события сбора вещи. Содержит информацию о типе вещи и о том, как ее собрали.
/// </summary>
public class ItemKindCollectedEventArg
{
	/// <summary>
	/// CellCoordinate is IntVector2.Zero when the short constructor is used.
	/// </summary>
	public readonly ItemKind ItemKind;
	public readonly CollectingActionType CollectingAction;
	public readonly IntVector2 CellCoordinate;
	
	public ItemKindCollectedEventArg(ItemKind item, CollectingActionType collectingAction) : this(item, collectingAction, IntVector2.Zero) { }
	
	public ItemKindCollectedEventArg(ItemKind item, CollectingActionType collectingAction, IntVector2 cellCoordinate)
	{
		ItemKind = item;
		CollectingAction = collectingAction;
		CellCoordinate = cellCoordinate;
	}
	
	public enum CollectingActionType
	{
		/// <summary>
		/// Событие возникло при создании ячейки <see cref="ItemKind"/>.
		/// </summary>
		Spawned,
	
		/// <summary>
		/// Событие возникло при смерти ячейки <see cref="ItemKind"/>.
		/// </summary>
		Died
	}
}
