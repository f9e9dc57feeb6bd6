using System;
using System.Collections.Generic;

namespace Match3.Game
{
	/// <summary>
	/// Tracks the final cascade of a won level phase by phase, so that a skipped cascade can still
	/// pay out: the counts seen when the current phase began plus what the remaining turns would
	/// have earned at the player's rate per turn.
	/// </summary>
	public class FinalCascadeState
	{
		public enum Phase
		{
			NotStarted,
			A1,
			A2,
			A3,
			A4,
			A5,
			A6,
			Done,
		}

		private readonly Dictionary<ItemKind, float> resourcePerTurn = new Dictionary<ItemKind, float>();
		private readonly HashSet<Phase> ignoredPhases = new HashSet<Phase>();
		private Dictionary<ItemKind, int> lastPhaseItemCounts = new Dictionary<ItemKind, int>();
		private int remainingTurns;

		/// <summary>
		/// Called once when the cascade ends or is cancelled.
		/// </summary>
		public Action Finalize;

		public Phase CurrentPhase { get; private set; } = Phase.NotStarted;

		public FinalCascadeState(FinalCascadeSettings settings, int turnsLeft)
		{
			remainingTurns = turnsLeft;
		}

		public void SetResourcePerTurn(ItemKind kind, float amountPerTurn) => resourcePerTurn[kind] = amountPerTurn;

		public void IgnorePhase(Phase phase) => ignoredPhases.Add(phase);

		/// <summary>
		/// Starts the phase with the item counts at its start; remainingTurns, when given, is how
		/// many turns are still to be turned into bonuses.
		/// </summary>
		public void SetPhase(Phase phase, Dictionary<ItemKind, int> itemCounts, int? remainingTurns)
		{
			if (CurrentPhase == Phase.Done || ignoredPhases.Contains(phase)) {
				return;
			}
			CurrentPhase = phase;
			lastPhaseItemCounts = new Dictionary<ItemKind, int>(itemCounts);
			if (remainingTurns.HasValue) {
				this.remainingTurns = remainingTurns.Value;
			}
		}

		public int GetLastPhaseItemCount(ItemKind kind) => lastPhaseItemCounts.GetValueOrDefault(kind);

		public int GetRewardForSkip(ItemKind kind) => (int)Math.Round(resourcePerTurn.GetValueOrDefault(kind) * remainingTurns);

		public void CancelCascade()
		{
			if (CurrentPhase == Phase.Done) {
				return;
			}
			CurrentPhase = Phase.Done;
			Finalize?.Invoke();
		}
	}
}
