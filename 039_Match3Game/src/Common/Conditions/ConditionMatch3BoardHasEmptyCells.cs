/*
 * Checks whether the board cells at the configured coordinates are empty, with Any or All
 * semantics chosen by ChoiceType. Unlike the snapshot conditions, it re-evaluates on every check.
 * It also hooks onChanged to the board's OnEndTurn event so listeners re-check after each turn,
 * and onUnsubscribe removes that same handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Match3.Game.Common.Conditions
{
	[TangerineTooltip("Проверяет пустые ли ячейки на доске.\nChecks if the cells on the board are empty.")]
	public class ConditionMatch3BoardHasEmptyCells : AvailabilityConditionBase
	{
		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			PlayBoard match3Board = contextSeeker?.FindContext<PlayBoard>();

			new DelegatableNaiveConditionSubscription(out subscription,
				onSubscribe: untilSubscribed =>
				{
					if (match3Board != null)
					{
						// The handler is attached only when a board exists. The same onChanged
						// delegate is removed in onUnsubscribe; without that, the board would keep
						// invoking it after unsubscription.
						match3Board.OnEndTurn += onChanged;
					}
				},
				onCheck: (out TimeSpan? time, out int? increment) =>
				{
					increment = null;
					time = null;

					// This guard is needed because LINQ All returns true on an empty sequence.
					// Without it, an empty Coordinates list with All would report empty cells.
					if (match3Board == null || Coordinates.Count == 0)
					{
						return false;
					}

					// A coordinate where GetCellSafe returns null counts as empty. For example,
					// with (0,0) empty and (1,0) holding an item, Any gives true and All gives
					// false.
					return (ChoiceType == Type.All && Coordinates.All(coordinate => match3Board.GetCellSafe(coordinate)?.Item == null)) ||
						   (ChoiceType == Type.Any && Coordinates.Any(coordinate => match3Board.GetCellSafe(coordinate)?.Item == null));
				},
				onUnsubscribe: untilUnsubscribed =>
				{
					if (match3Board != null)
					{
						match3Board.OnEndTurn -= onChanged;
					}
				}).Start();
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Список координат ячеек на доске. Записывается в виде двумерной сетки, где задаются координаты по X и по Y.\n\nThe list of cell coordinates on the board. Writes as two-dimensional grid, where X and Y coordinates are set.")]		
		public List<IntVector2> Coordinates { get; [Obsolete("Yuzu Only")] set; } = new List<IntVector2>();

		/// <summary>
		/// Defaults to All, and Coordinates defaults to an empty list, so a fresh instance reports
		/// false.
		/// </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Тип выбора, т.е. если выбрать Any, то если бы хотя бы одна ячейка из списка пуста, то кондишен сработает, а если выбрать All то все ячейки должны быть пустыми, чтобы кондишен сработал\n\nSelection type, i.e. if you select Any, then if at least one cell from the list is empty, thenthe condition will work, and if you select All then all the cells must be empty for the condition to work.")]		
		public Type ChoiceType { get; [Obsolete("Yuzu Only")] set; } = Type.All;

		/// <summary>
		/// This nested name hides System.Type inside this class.
		/// </summary>
		public enum Type
		{
			Any,
			All,
		}
	}
}
