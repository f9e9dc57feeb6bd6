/*
 * Groups cover-fold mechanics into numbered chains and turns a hit on any fold into queued damage
 * for its whole group. A hit enqueues one damage entry per charge point and asks the group's last
 * fold to fold. Each time MechanicFactory reports a fold broken, the manager removes it, consumes
 * queued damage and makes the previous fold either fold with the next entry or tuck once the queue
 * is empty. A group is dropped when its last fold breaks.
 */
using System.Collections.Generic;
using System.Linq;
using Lime;

namespace Match3.Game.Mechanics
{
	public class CoverFoldManager : Disposable
	{
		private class CoverFoldDescription
		{
			public readonly List<ICoverFold> CoverFolds = new List<ICoverFold>();
			public readonly Queue<CellMechanic.CellContentHit> Damage = new Queue<CellMechanic.CellContentHit>();

			public void Deconstruct(out List<ICoverFold> coverFolds, out Queue<CellMechanic.CellContentHit> damage)
			{
				coverFolds = CoverFolds;
				damage = Damage;
			}
		}

		private readonly Dictionary<int, CoverFoldDescription> coverFoldGroups;
		private int nextGroup;

		private static int MinCoverFoldLength => Match3GlobalEnvironment.Instance.Config.CoverFoldMinLength;

		public CoverFoldManager()
		{
			coverFoldGroups = new Dictionary<int, CoverFoldDescription>();
			MechanicFactory.MechanicBroken += OnMechanicBroken;
		}

		/// <summary>
		/// Ids come from a counter that only grows, so RemoveGroup never frees an id for reuse;
		/// Register creates a group's entry lazily, even for an id AddGroup never returned.
		/// </summary>
		public int AddGroup() => nextGroup++;

		public void RemoveGroup(int group)
		{
			coverFoldGroups.Remove(group);
		}

		public void Register(int group, ICoverFold coverFold)
		{
			if (!coverFoldGroups.TryGetValue(group, out var coverFoldDescription)) {
				coverFoldDescription = new CoverFoldDescription();
				coverFoldGroups.Add(group, coverFoldDescription);
			}

			coverFold.Hit += OnCoverFoldHit;
			coverFold.RequestCurrentPossibleDamageCount += OnCoverFoldRequestPossibleDamageCount;

			coverFoldDescription.CoverFolds.Add(coverFold);
		}

		public bool TryGetCoverFolds(int group, out IReadOnlyCollection<ICoverFold> coverFoldsInGroup)
		{
			coverFoldsInGroup = coverFoldGroups.TryGetValue(group, out var coverFoldDescription)
				? coverFoldDescription.CoverFolds
				: null;
			return coverFoldsInGroup != null;
		}

		/// <summary>
		/// Finds the group whose folds hold the mechanic; false when it is in none.
		/// </summary>
		public bool TryGetGroup(IMechanic mechanic, out int group)
		{
			foreach (var (key, description) in coverFoldGroups) {
				if (description.CoverFolds.Any(fold => fold.Equals(mechanic))) {
					group = key;
					return true;
				}
			}
			group = -1;
			return false;
		}

		protected override void PerformDispose()
		{
			MechanicFactory.MechanicBroken -= OnMechanicBroken;
			foreach (var (_, (coverFolds, _)) in coverFoldGroups) {
				foreach (var fold in coverFolds) {
					fold.Hit -= OnCoverFoldHit;
					fold.RequestCurrentPossibleDamageCount -= OnCoverFoldRequestPossibleDamageCount;
				}
			}
			coverFoldGroups.Clear();
		}

		private bool OnCoverFoldHit(ICoverFold sender, CellMechanic.CellContentHit contentHit)
		{
			var maxCharge = Match3GlobalEnvironment.Instance.Config.CoverFoldMaxCharge;
			foreach (var (coverFolds, damage) in coverFoldGroups.Values) {
				if (!coverFolds.Contains(sender)) continue;

				// Charge is clamped to the config maximum: with a maximum of 3 and a bonus charge
				// of 5, three copies of the hit are queued. A charge of 0 rejects the hit.
				var chargeValue = System.Math.Min(maxCharge, GetChargeFromHit(contentHit));
				if (chargeValue == 0) {
					return false;
				}
				var queueSizeBeforeAdd = damage.Count;
				for (var i = 0; i < chargeValue; ++i) {
					damage.Enqueue(contentHit);
				}

				// A queue that already held damage means a fold sequence is running, so the hit is
				// only queued and reported as accepted; otherwise the group's last fold starts
				// folding and its result is returned.
				return queueSizeBeforeAdd > 0 || coverFolds.Last().Fold(contentHit);
			}
			return false;
		}

		private int OnCoverFoldRequestPossibleDamageCount(ICoverFold sender)
		{
			foreach (var (_, (coverFolds, damage)) in coverFoldGroups) {
				if (!coverFolds.Contains(sender)) continue;
					// Counts the folds that can still take damage while keeping MinCoverFoldLength
					// in reserve: 6 folds, 2 queued entries and a minimum of 2 give 2, and the
					// result is never below 0.
					return System.Math.Max(0, coverFolds.Count - damage.Count - MinCoverFoldLength);
			}
			return 0;
		}

		private void OnMechanicBroken(IMechanic mechanic)
		{
			foreach (var (key, (coverFolds, damage)) in coverFoldGroups) {
				// Only the first matching fold is handled; every branch below returns.
				for (var i = coverFolds.Count - 1; i >= 0; --i) {
					if (!coverFolds[i].Equals(mechanic)) continue;

					coverFolds.RemoveAt(i);
					if (coverFolds.Count == 0) {
						coverFoldGroups.Remove(key);
						return;
					}

					if (damage.Count == 0) {
						Cyvinix.Core1.Common.Log.Instance.Error("CoverFold was broken by unknown damage.");
						return;
					}

					// At or below the minimum length the front entry is only peeked, so the same
					// damage keeps collapsing the chain fold by fold.
					if (coverFolds.Count <= MinCoverFoldLength) {
						var damageCandidate = damage.Peek();
						damageCandidate.DamageReason = DamageReason.FromCollapseCoverFold(damageCandidate.DamageReason);
						coverFolds[i - 1].Fold(damageCandidate);
						return;
					}

					// Above the minimum, each broken fold consumes one queued entry before the
					// next fold is driven.
					damage.Dequeue();

					if (damage.Count > 0) {
						var damageCandidate = damage.Peek();
						damageCandidate.DamageReason = DamageReason.FromCollapseCoverFold(damageCandidate.DamageReason);
						coverFolds[i - 1].Fold(damageCandidate);
					} else {
						coverFolds[i - 1].Tuck();
					}

					return;
				}
			}
		}

		private static int GetChargeFromHit(CellMechanic.CellContentHit hit)
		{
			// A hit with no reason, or a flash-bonus hit, uses the default charge; other bonus
			// hits, shovel and cross hammer hits use the bonus charge.
			if (hit?.DamageReason == null) {
				return Match3GlobalEnvironment.Instance.Config.CoverFoldDamageDefault;
			}

			var isFromBonus =
				(DamageReason.IsFromBonus(hit.DamageReason) && !DamageReason.IsFromFlash(hit.DamageReason)) ||
				DamageReason.IsFromShovel(hit.DamageReason) ||
				DamageReason.IsFromCrossHammer(hit.DamageReason);

			if (!isFromBonus) {
				return Match3GlobalEnvironment.Instance.Config.CoverFoldDamageDefault;
			}

			return Match3GlobalEnvironment.Instance.Config.CoverFoldDamageFromBonus;
		}
	}
}
