/*
 * Tracks sync-linked bricks by position, registering each one with the MechanicsLinker as well,
 * and damages a whole linked group once every tracked brick in it is collected. When a tracked
 * brick is hit, the positions linked with it are checked. If every tracked one reports
 * IsCollected, those positions are marked pending and handed to the resolver's ExecuteDamage. A
 * broken brick is unregistered. Global event subscriptions start with the first registration and
 * stop when the last position is removed or on dispose.
 */
using System.Collections.Generic;
using System.Linq;
using Lime;
using Match3.Game.Common;

namespace Match3.Game.Mechanics
{
	public class SyncLinkedBrickManager : Disposable
	{
		public SyncLinkedBrickManager(MechanicsLinker mechanicsLinker, ISyncLinkedBrickResolver resolver)
		{
			this.resolver = resolver;
			this.mechanicsLinker = mechanicsLinker;

			syncLinkedBricks = new Dictionary<IntVector2, ISyncLinkedBrick>();
			pendingRemoving = new HashSet<IntVector2>();
		}

		public void Register(IntVector2 position, ISyncLinkedBrick mechanic)
		{
			// A position that is already occupied keeps its first brick; later registrations there
			// are ignored.
			if (mechanic == null || syncLinkedBricks.ContainsKey(position)) {
				return;
			}

			if (syncLinkedBricks.Count == 0) {
				StartTrackingGlobalEvents();
			}

			syncLinkedBricks.Add(position, mechanic);
			mechanicsLinker.Register(position, mechanic);
		}

		public void Unregister(IntVector2 position)
		{
			if (!syncLinkedBricks.TryGetValue(position, out var syncLinkedBrick)) {
				return;
			}

			syncLinkedBricks.Remove(position);
			mechanicsLinker.Unregister(position, syncLinkedBrick);
			// Clearing the pending mark keeps a later brick registered at the same position from
			// being silently ignored.
			pendingRemoving.Remove(position);

			if (syncLinkedBricks.Count == 0) {
				StopTrackingGlobalEvents();
			}
		}

		private void OnMechanicHit(IMechanic mechanic, MechanicHitData hitData)
		{
			if (!MechanicFactory.IsSyncLinkedBrick(mechanic)) {
				return;
			}

			foreach (var (position, storedMechanic) in syncLinkedBricks) {
				if (!mechanic.Equals(storedMechanic)) {
					continue;
				}

				// Once a group has been sent to ExecuteDamage, further hits on it do nothing until
				// its positions are unregistered.
				if (pendingRemoving.Contains(position)) {
					return;
				}

				var syncLinkedPositions = mechanicsLinker.GetPositionsLinkedWith(storedMechanic);

				foreach (var syncLinkedPosition in syncLinkedPositions) {
					// Linked positions not tracked here do not block the group, but a single
					// uncollected tracked brick stops the whole check.
					if (!syncLinkedBricks.TryGetValue(syncLinkedPosition, out var syncLinkedBrick)) {
						continue;
					}

					if (!syncLinkedBrick.IsCollected) {
						return;
					}
				}

				foreach (var syncLinkedPosition in syncLinkedPositions) {
					pendingRemoving.Add(syncLinkedPosition);
				}

				resolver.ExecuteDamage(syncLinkedPositions);

				break;
			}
		}

		private void OnMechanicBroken(IMechanic mechanic)
		{
			if (!MechanicFactory.IsSyncLinkedBrick(mechanic)) {
				return;
			}

			foreach (var (position, storedMechanic) in syncLinkedBricks) {
				if (!mechanic.Equals(storedMechanic)) {
					continue;
				}

				// Unregister changes syncLinkedBricks, so the loop must break right after it.
				Unregister(position);

				break;
			}
		}

		private void StartTrackingGlobalEvents()
		{
			MechanicFactory.MechanicHit += OnMechanicHit;
			MechanicFactory.MechanicBroken += OnMechanicBroken;
		}

		private void StopTrackingGlobalEvents()
		{
			MechanicFactory.MechanicHit -= OnMechanicHit;
			MechanicFactory.MechanicBroken -= OnMechanicBroken;
		}

		protected override void PerformDispose()
		{
			StopTrackingGlobalEvents();

			syncLinkedBricks.Clear();
			pendingRemoving.Clear();

			resolver = null;
			mechanicsLinker = null;
		}

		private readonly Dictionary<IntVector2, ISyncLinkedBrick> syncLinkedBricks;
		private readonly HashSet<IntVector2> pendingRemoving;

		private ISyncLinkedBrickResolver resolver;
		private MechanicsLinker mechanicsLinker;
	}
}
