/*
 * Exposes the play-streak manager's current score count as a string state. The state is re-read
 * each time the manager's Changed event fires.
 */
using Lime;
using System;
using Node = Lime.Node;
using Cyvinix.Core1.Common.States;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Extensions;

namespace CyvaNex.Common.PlayStreakEvent
{
	/// <summary>
	/// Нужен для проксирования прогресса в PlayStreakEventManager.
	/// 
	/// Needed to proxy progress in PlayStreakEventManager.
	/// </summary>
	[TangerineTooltip("Нужен для проксирования прогресса в PlayStreakEventManager.\n\nNeeded to proxy progress in PlayStreakEventManager.")]
	public class PlayStreakEventScoresStateProvider : IStateProvider
	{
		/// <summary>
		/// Reads ScoresCount from the manager's current item and formats it with "G", so a count of
		/// 12 becomes "12". Subscribing and unsubscribing both go through
		/// PlayStreakEventManager.Instance with no null check.
		/// </summary>
		public void Subscribe(out IResultSubscription<string> subscription, Action onChanged, IContextSeeker contextSeeker)
		{
			new DelegatableNaiveResultSubscription<string>(
				out subscription,
				holder => PlayStreakEventManager.Instance.Changed.Subscribe(ref holder.Subscription, null, onChanged),
				() => PlayStreakEventManager.Instance.GetItem().ScoresCount.ToString("G"),
				holder => holder.Subscription.Unsubscribe()
			).Start();
		}

		/// <summary>
		/// Shown read-only in the editor to describe the possible states, here counts from zero
		/// upward.
		/// </summary>
		[TangerineInspect]
		[TangerineReadOnly]
		[TangerineStaticProperty]
		public string AvailableStates => "0..n";
	}
}
