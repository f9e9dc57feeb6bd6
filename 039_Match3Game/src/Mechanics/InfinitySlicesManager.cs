/*
 * Tracks infinity-slice mechanics by grid position and steps them through a shared Active,
 * Deactivated, Closed lifecycle. DeactivateMechanics deactivates every registered mechanic, then
 * Update, called repeatedly, closes them all once none reports busy. Late registrations catch up
 * with that state, and each mechanic's damage-count request is answered from the remaining goal
 * count minus all queued spawns.
 */
using System.Collections.Generic;
using System.Linq;
using Lime;

namespace Match3.Game.Mechanics
{
	public class InfinitySlicesManager : Disposable
	{
		private enum State
		{
			Active,
			Deactivated,
			Closed
		}

		private readonly IGoalsResolver goalsResolver;
		private readonly Dictionary<IntVector2, IInfinitySlices> mechanics;
		private State state;

		public InfinitySlicesManager(IGoalsResolver resolver)
		{
			goalsResolver = resolver;
			mechanics = new Dictionary<IntVector2, IInfinitySlices>();
			state = State.Active;
		}

		public void Register(IntVector2 position, IInfinitySlices infinitySlices)
		{
			if (infinitySlices == null || !mechanics.TryAdd(position, infinitySlices))
				return;

			infinitySlices.RequestCurrentPossibleDamageCount += OnInfinitySlicesRequestPossibleDamageCount;

			// The newcomer is already in the dictionary here, so if any registered mechanic,
			// itself included, is no longer alive, it is deactivated to match the others.
			if (mechanics.Any(mechanic => !mechanic.Value.IsAlive))
				infinitySlices.Deactivate();

			if (state == State.Closed)
				infinitySlices.Close();
		}

		public void Unregister(IntVector2 position)
		{
			if (!mechanics.Remove(position, out var infinitySlices))
				return;

			infinitySlices.RequestCurrentPossibleDamageCount -= OnInfinitySlicesRequestPossibleDamageCount;
		}

		public bool IsMechanicAlive(IntVector2 position)
		{
			return mechanics.GetValueOrDefault(position)?.IsAlive ?? false;
		}

		public void Update()
		{
			if (state != State.Deactivated)
				return;

			foreach (var (_, mechanic) in mechanics)
			{
				// One busy mechanic postpones closing until a later Update call.
				if (mechanic.IsBusy)
					return;
			}

			CloseMechanics();
		}

		public void DeactivateMechanics()
		{
			foreach (var (_, mechanic) in mechanics)
			{
				mechanic.Deactivate();
			}

			state = State.Deactivated;
		}

		protected override void PerformDispose()
		{
			mechanics.Clear();
		}

		private void CloseMechanics()
		{
			foreach (var (_, mechanic) in mechanics)
			{
				mechanic.Close();
			}

			state = State.Closed;
		}

		private int OnInfinitySlicesRequestPossibleDamageCount(IInfinitySlices sender)
		{
			var number = goalsResolver.GetGoalCountLeft(GoalType.InfinitySlices) ?? 0;

			if (number == 0)
				return 0;

			foreach (var (_, mechanic) in mechanics)
			{
				// Example: 5 goals left and queues of 2 and 4 give -1, which Max clamps to 0.
				number -= mechanic.SpawningQueueLength;
			}

			return number.Max(0);
		}
	}
}
