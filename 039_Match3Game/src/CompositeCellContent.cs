/*
 * Stacks several cell contents on integer interaction layers and presents them as one
 * ICellContent. Layers are kept in a SortedList ordered from the highest layer number to the
 * lowest. Most queries and events are forwarded to a single front content: the topmost solid
 * layer, else the topmost non-solid one, else a shared empty content. The front choice is cached
 * and dropped whenever layers are added, removed or disposed. Hits are the exception: TryHit walks
 * every layer, solid ones first, until the hit is absorbed.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common;
using Lime;
using Match3.Game.Common;
using Match3.Game.Common.Extra;
using Match3.Game.Extensions;
using Match3.Game.Mechanics;
using CellMechanic = Match3.Game.Mechanics.CellMechanic;

namespace Match3.Game
{
	public sealed class CompositeCellContent : Disposable, ICellContent
	{
		/// <summary>
		/// Shared fallback used as the front content when no layer exists, so forwarded calls never
		/// meet null.
		/// </summary>
		private static readonly ICellContent EmptyContent =
			MechanicFactory.CreateEmptyCellContent();

		private readonly SortedList<int, ICellContent> contents;
		/// <summary>
		/// Negating CompareTo reverses the order, so foreach over contents runs from the highest
		/// layer number down to the lowest.
		/// </summary>
		private static readonly IComparer<int> descendingComparer = Comparer<int>.Create((lhs, rhs) => -lhs.CompareTo(rhs));
		private ICellContent cachedFrontContent;

		/// <summary>
		/// Handlers attach to whichever content is front at subscription time; a later compose or
		/// decompose does not move them to a new front.
		/// </summary>
		public event CellContentHitHandler Hit {
			add => FrontContent.Hit += value;
			remove => FrontContent.Hit -= value;
		}

		public object KindId => FrontContent.KindId;

		public bool IsSolid => FrontContent.IsSolid;

		private ICellContent FrontContent => cachedFrontContent ?? (cachedFrontContent = GetFrontContent(contents));

		public CompositeCellContent()
		{
			contents = new SortedList<int, ICellContent>(descendingComparer);
		}

		/// <summary>
		/// A layer number that is already taken is rejected with a warning and false, and the
		/// existing content stays. On success the cached front is cleared so the new layer is
		/// considered.
		/// </summary>
		public bool TryCompose(int interactionLayer, ICellContent content)
		{
			if (!contents.TryAdd(interactionLayer, content)) {
				Log.Instance.Warning($"Content with layer {interactionLayer} already added");
				return false;
			}
			cachedFrontContent = null;
			return true;
		}

		public bool TryDecompose(int interactionLayer, out ICellContent decomposedContent)
		{
			if (contents.Remove(interactionLayer, out decomposedContent)) {
				cachedFrontContent = null;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Hands every layer to the caller as a copied dictionary and empties the composite without
		/// disposing anything. An empty composite yields null and false.
		/// </summary>
		public bool TryDecompose(out IReadOnlyDictionary<int, ICellContent> decomposedContents)
		{
			if (contents.Count == 0) {
				decomposedContents = null;
				return false;
			}
			decomposedContents = new Dictionary<int, ICellContent>(contents);
			cachedFrontContent = null;
			contents.Clear();
			return true;
		}

		public bool CanHit(DamageReason reason)
		{
			return FrontContent.CanHit(reason);
		}

		/// <summary>
		/// Solid layers are hit first, top down, and non-solid ones are re-queued behind them.
		/// Example with layers 3 (non-solid), 2 and 1 (solid): the order is 2, 1, then 3, and if
		/// layer 2 absorbs the hit neither 1 nor 3 is reached.
		/// </summary>
		public bool TryHit(CellMechanic.CellContentHit hit)
		{
			var contentsQueue = new Queue<(bool, ICellContent)>(contents.Count);
			foreach (var (_, content) in contents) {
				contentsQueue.Enqueue((true, content));
			}

			var handled = false;
			while (contentsQueue.TryDequeue(out var currentContentData)) {
				var content = currentContentData.Item2;
				var isFirstCondition = currentContentData.Item1;

				// A non-solid layer seen for the second time means every solid layer has been
				// tried. A declined hit then returns false, even if an earlier layer handled it.
				if (!content.IsSolid) {
					if (isFirstCondition) {
						// в первой итерации пропускаеи не твердые (например, бомбы ключи), кладем их в обратно
						currentContentData.Item1 = false;
						contentsQueue.Enqueue(currentContentData);
						continue;
					}

					// если нет более ни одного твердого, досрочно завершаем итячение
					if (hit.IsDeclined) {
						return false;
					}
				}

				// если очень твердый (поглощает хит) завершаем цикл
				if (content.TryHit(hit)) {
					handled = true;
				}
				// Checked after every content, including one whose TryHit returned false.
				if (hit.IsAbsorbed) {
					break;
				}
			}

			return handled;
		}

		public void ResetDamage()
		{
			FrontContent.ResetDamage();
		}

		public bool TryRemoveExtraData(ICollection<ICellExtraData> extras, out ICellExtraData removedExtra)
		{
			return FrontContent.TryRemoveExtraData(extras, out removedExtra);
		}

		public bool Equals(ICellContent other)
		{
			return FrontContent.Equals(other);
		}

		protected override void PerformDispose()
		{
			cachedFrontContent = null;
			contents.DisposeValuesAndClear();
		}

		/// <summary>
		/// Returns at the first solid layer in descending order. Otherwise it keeps the first
		/// non-solid layer met, which is the highest one.
		/// </summary>
		private static ICellContent GetFrontContent(SortedList<int, ICellContent> orderedContents)
		{
			ICellContent softenContent = null;
			foreach (var (_, content) in orderedContents) {
				if (content.IsSolid) {
					return content;
				}
				if (softenContent == null) {
					softenContent = content;
				}
			}
			return softenContent ?? EmptyContent;
		}
	}
}
