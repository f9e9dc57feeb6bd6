/*
 * Coordinates color damagers so that each color has at most one damager spawning at a time. A
 * registered damager raises SpawnColor, and the manager either activates it through the resolver
 * or parks it in that color's pending list, while StopSpawn frees the color's active slot.
 * TryAdvancePendingQueue is polled to promote the first pending damager of each color. Damagers
 * that MechanicFactory reports broken are unregistered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lime;
using Match3.Game.Extensions;

namespace Match3.Game.Mechanics
{
	public class ColorDamagerManager : Disposable
	{
		private IColorDamagerResolver resolver;

		private readonly Dictionary<IntVector2, IColorDamager> colorDamagers;
		private readonly Dictionary<ItemKind, List<IColorDamager>> activatedColorDamagers;
		private readonly Dictionary<ItemKind, List<IColorDamager>> pendedColorDamagers;

		public ColorDamagerManager(IColorDamagerResolver resolver)
		{
			this.resolver = resolver;

			colorDamagers = new Dictionary<IntVector2, IColorDamager>();
			activatedColorDamagers = new Dictionary<ItemKind, List<IColorDamager>>();
			pendedColorDamagers = new Dictionary<ItemKind, List<IColorDamager>>();
		}

		public void Register(IntVector2 position, IColorDamager colorDamager)
		{
			// Null damagers are ignored, and so is a second damager at a position already taken,
			// so each position maps to one damager.
			if (colorDamager == null || colorDamagers.ContainsKey(position)) {
				return;
			}

			// The global MechanicBroken subscription exists only while at least one damager is
			// registered; Unregister drops it again when the count returns to zero.
			if (colorDamagers.Count == 0) {
				StartTrackingGlobalEvents();
			}

			colorDamager.SpawnColor += SpawnColor;
			colorDamager.StopSpawn += StopSpawn;
			colorDamagers.Add(position, colorDamager);
		}

		public void Unregister(IntVector2 position)
		{
			if (!colorDamagers.TryGetValue(position, out var colorDamager)) {
				return;
			}

			colorDamager.SpawnColor -= SpawnColor;
			colorDamagers.Remove(position);
			if (colorDamagers.Count == 0) {
				StopTrackingGlobalEvents();
			}
		}

		public bool TryAdvancePendingQueue()
		{
			foreach (var (color, pendedDamagers) in pendedColorDamagers) {
				if (pendedDamagers.Count == 0) {
					continue;
				}

				ActivateColorDamagerOrKeepPending(color, pendedDamagers.FirstOrDefault());
			}

			// Returns true while any color still has an active damager, whether or not this call
			// promoted anything.
			return activatedColorDamagers.SelectMany(damagers => damagers.Value).Any();
		}

		private void SpawnColor(IColorDamager colorDamager, ItemKind selectedColor)
		{
			// When the config makes damagers wait for a static field and the field is still
			// moving, the request is only queued, and TryAdvancePendingQueue activates it later.
			if (Match3GlobalEnvironment.Instance.Config.IsMarbleDamagersWaitForStaticField && !resolver.IsFieldStatic()) {
				pendedColorDamagers.AppendValueCollectionOrCreate(selectedColor, colorDamager);
				return;
			}
			ActivateColorDamagerOrKeepPending(selectedColor, colorDamager);
		}

		private void StopSpawn(IColorDamager colorDamager)
		{
			foreach (var (_, activationDamagers) in activatedColorDamagers) {
				if (activationDamagers.Remove(colorDamager)) {
					break;
				}
			}
		}

		private void ActivateColorDamagerOrKeepPending(ItemKind selectedColor, IColorDamager colorDamager)
		{
			// Both lists are created on first use of the color. Example: red already has active
			// damager A, so a red request from B puts B in red's pending list once; after A stops,
			// the next TryAdvancePendingQueue activates B and removes it from pending.
			var activationQueue = activatedColorDamagers.GetValueOrCreateAndAdd(selectedColor);
			var pendingQueue = pendedColorDamagers.GetValueOrCreateAndAdd(selectedColor);
			// if not first -> keep pended
			if (activationQueue.Count > 0) {
				if(pendingQueue.Contains(colorDamager)) {
					return; //To avoid a duplication in the pending queue.
				}
				pendingQueue.Add(colorDamager);
				return;
			}

			// else do activate
			activationQueue.Add(colorDamager);
			pendingQueue.Remove(colorDamager);

			// The resolver needs a position, which is found by scanning the registry; a damager
			// not in the registry gets no resolver call.
			foreach (var (position, damager) in colorDamagers) {
				if (damager.Equals(colorDamager)) {
					resolver.ActivateColorSpawning(position, colorDamager, selectedColor);
					break;
				}
			}
		}

		private void StartTrackingGlobalEvents()
		{
			MechanicFactory.MechanicBroken += OnMechanicBroken;
		}

		private void StopTrackingGlobalEvents()
		{
			MechanicFactory.MechanicBroken -= OnMechanicBroken;
		}

		private void OnMechanicBroken(IMechanic mechanic)
		{
			if (!(mechanic is IColorDamager colorDamager)) {
				return;
			}

			foreach (var (position, damager) in colorDamagers) {
				if (damager.Equals(colorDamager)) {
					Unregister(position);
					break;
				}
			}
		}

		protected override void PerformDispose()
		{
			StopTrackingGlobalEvents();
			colorDamagers.Clear();
			activatedColorDamagers.Clear();
			pendedColorDamagers.Clear();
			resolver = null;
		}
	}
}
