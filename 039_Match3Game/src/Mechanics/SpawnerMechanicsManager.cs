/*
 * Keeps a cached list of assured spawn kinds for each registered spawner mechanic and counts the
 * cached entries that match a selector, optionally only for spawners the resolver places in the
 * local area. Registering the first spawner subscribes to the global MechanicFactory hit and break
 * events. A hit on a registered spawner refreshes its cached list, and a break of a registered
 * surprise box removes it, unsubscribing once none remain. Dispose unsubscribes and clears the
 * cache.
 */
using System.Collections.Generic;
using System.Linq;
using Match3.Game.Common.Extra;
using EntriesDescription = Match3.Game.Common.Extra.EntriesDescription;

namespace Match3.Game.Mechanics
{
	public class SpawnerMechanicsManager : Disposable
	{
		public SpawnerMechanicsManager(ISpawnerResolver spawnerResolver)
		{
			cachedAssuredSpawns = new Dictionary<ISpawnerMechanic, List<EntriesDescription.SpawnKind>>();
			resolver = spawnerResolver;
		}

		public void Register(ISpawnerMechanic spawner)
		{
			ThrowIfDisposed();

			// Null spawners and spawners already registered are ignored, so each spawner is cached
			// once. ToList stores a snapshot that changes only when the spawner is hit.
			if (spawner == null || cachedAssuredSpawns.ContainsKey(spawner)) {
				return;
			}

			if (cachedAssuredSpawns.Count == 0) {
				StartTrackingGlobalEvents();
			}

			cachedAssuredSpawns.Add(spawner, spawner.GetAssuredSpawns().ToList());
		}

		public int GetAssuredSpawnCount(System.Func<EntriesDescription.SpawnKind, bool> selector, bool localArea = false)
		{
			ThrowIfDisposed();

			if (selector == null) {
				return 0;
			}

			var totalSpawnCount = 0;

			foreach (var (spawner, assuredSpawns) in cachedAssuredSpawns) {
				if (localArea && !resolver.IsSpawnerMechanicInLocalArea(spawner)) {
					continue;
				}

				// Example: cached lists [A, A, B] and [A] with a selector matching A give 2 + 1 =
				// 3. With localArea set, only spawners the resolver reports as local are counted.
				totalSpawnCount += assuredSpawns.Count(selector);
			}

			return totalSpawnCount;
		}

		protected override void PerformDispose()
		{
			StopTrackingGlobalEvents();

			resolver = null;
			cachedAssuredSpawns.Clear();
		}

		private void StartTrackingGlobalEvents()
		{
			MechanicFactory.MechanicHit += OnMechanicHit;
			MechanicFactory.MechanicBreak += OnMechanicBreak;
		}

		private void StopTrackingGlobalEvents()
		{
			MechanicFactory.MechanicHit -= OnMechanicHit;
			MechanicFactory.MechanicBreak -= OnMechanicBreak;
		}

		private void OnMechanicHit(IMechanic mechanic, MechanicHitData hitData)
		{
			foreach (var (spawner, spawns) in cachedAssuredSpawns) {
				if (!spawner.Equals(mechanic)) {
					continue;
				}

				// The list is refilled in place, so its dictionary entry stays the same object.
				spawns.Clear();
				spawns.AddRange(spawner.GetAssuredSpawns());

				break;
			}
		}

		private void OnMechanicBreak(IMechanic mechanic, MechanicBreakData breakData)
		{
			if (!MechanicFactory.IsSurpriseBox(mechanic)) {
				return;
			}

			foreach (var (spawner, _) in cachedAssuredSpawns) {
				if (!spawner.Equals(mechanic)) {
					continue;
				}

				// Removing during the foreach is safe only because the loop breaks right after,
				// before the enumerator moves on.
				cachedAssuredSpawns.Remove(spawner);

				if (cachedAssuredSpawns.Count == 0) {
					StopTrackingGlobalEvents();
				}

				break;
			}
		}

		private readonly Dictionary<ISpawnerMechanic, List<EntriesDescription.SpawnKind>> cachedAssuredSpawns;

		private ISpawnerResolver resolver;
	}
}
