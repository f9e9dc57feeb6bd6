/*
 * Exposes the play-streak manager's PlayStreakState value as a string state. It is refreshed
 * whenever the manager's Changed event fires.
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
	/// Нужен для проксирования состояния PlayStreakEventManager.
	/// 
	/// Needed for proxying the PlayStreakEventManager state.
	/// </summary>
	[TangerineTooltip("Нужен для проксирования состояния PlayStreakEventManager.\n\nNeeded for proxying the PlayStreakEventManager state.")]
	public class PlayStreakEventStateProvider : IStateProvider
	{
		/// <summary>
		/// The state string is the enum member's name, so renaming a PlayStreakState member changes
		/// the value that consumers see. Subscribing and unsubscribing both use Instance without a
		/// null check.
		/// </summary>
		public void Subscribe(out IResultSubscription<string> subscription, Action onChanged, IContextSeeker contextSeeker)
		{
			new DelegatableNaiveResultSubscription<string>(
				out subscription,
				holder => PlayStreakEventManager.Instance.Changed.Subscribe(ref holder.Subscription, null, onChanged),
				() => PlayStreakEventManager.Instance.State.ToString(),
				holder => holder.Subscription.Unsubscribe()
			).Start();
		}


		/// <summary>
		/// Joins every PlayStreakState name with ", " so the editor can list the states this
		/// provider can produce.
		/// </summary>
		[TangerineInspect]
		[TangerineReadOnly]
		[TangerineStaticProperty]
		public string AvailableStates => EnumExtensions
			.EnumToJoinString<PlayStreakEventManager.PlayStreakState>(", ");
	}
}
