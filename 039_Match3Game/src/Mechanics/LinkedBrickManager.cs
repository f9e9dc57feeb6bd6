/*
 * Keeps linked bricks by grid position and, when one breaks, releases the links around it and asks
 * the resolver to damage the linked neighbours. It listens to the static
 * MechanicFactory.MechanicBreak event only while at least one brick is registered: the first
 * Register subscribes, and the last Unregister or Dispose unsubscribes.
 */
using System.Collections.Generic;
using Lime;

namespace Match3.Game.Mechanics
{
	public class LinkedBrickManager : Disposable
	{
		private ILinkedBrickResolver resolver;

		private readonly Dictionary<IntVector2, ILinkedBrick> linkedBricks;

		public LinkedBrickManager(ILinkedBrickResolver linkedBrickResolver)
		{
			resolver = linkedBrickResolver;
			linkedBricks = new Dictionary<IntVector2, ILinkedBrick>();
		}

		public void Register(IntVector2 position, ILinkedBrick mechanic)
		{
			// Duplicate positions are ignored, so the first brick registered at a position stays.
			if (mechanic == null || linkedBricks.ContainsKey(position))
				return;

			if (linkedBricks.Count == 0)
				StartTrackingGlobalEvents();

			linkedBricks.Add(position, mechanic);
		}

		protected override void PerformDispose()
		{
			StopTrackingGlobalEvents();
			linkedBricks.Clear();
			resolver = null;
		}

		public void Unregister(IntVector2 position)
		{
			if (!linkedBricks.Remove(position))
				return;

			if (linkedBricks.Count == 0)
				StopTrackingGlobalEvents();
		}

		private void OnMechanicBreak(IMechanic mechanic, MechanicBreakData breakData)
		{
			if (!MechanicFactory.IsLinkedBrick(mechanic))
				return;

			foreach (var (position, linkedBrick) in linkedBricks)
			{
				if (!mechanic.Equals(linkedBrick))
					continue;

				var neighborsWithDamage = new List<IntVector2>(DirectionHelpers.AllDirections.Length);

				// Only the left and up neighbours are checked for links pointing here; right and
				// down links are stored on this brick itself, so each link belongs to its left or
				// upper brick.
				var leftPosition = position + IntVector2.Left;
				var upPosition = position + IntVector2.Up;
				var rightPosition = position + IntVector2.Right;
				var downPosition = position + IntVector2.Down;

				if (linkedBricks.TryGetValue(leftPosition, out var leftBrick) && leftBrick.HasLinkRight)
				{
					leftBrick.PullLinkRight();
					neighborsWithDamage.Add(leftPosition);
				}

				if (linkedBricks.TryGetValue(upPosition, out var upBrick) && upBrick.HasLinkDown)
				{
					upBrick.PullLinkDown();
					neighborsWithDamage.Add(upPosition);
				}

				if (linkedBrick.HasLinkRight)
				{
					linkedBrick.ReleaseLinkRight();
					neighborsWithDamage.Add(rightPosition);
				}

				if (linkedBrick.HasLinkDown)
				{
					linkedBrick.ReleaseLinkDown();
					neighborsWithDamage.Add(downPosition);
				}

				if (neighborsWithDamage.Count > 0)
					resolver.ScheduleDamage(neighborsWithDamage);

				// Removing the broken brick may also unsubscribe from the global event if it was
				// the last one; the loop exits right away because the dictionary has just been
				// modified.
				Unregister(position);

				break;
			}
		}

		private void StartTrackingGlobalEvents()
		{
			MechanicFactory.MechanicBreak += OnMechanicBreak;
		}

		private void StopTrackingGlobalEvents()
		{
			MechanicFactory.MechanicBreak -= OnMechanicBreak;
		}
	}
}
