/*
 * Declares the input states a fragment can report and an abstract input fragment base. It also
 * declares a state provider that exposes a fragment's visibility state as a string subscription.
 * FragmentStateProvider finds the nearest Fragment through the context seeker once. It then
 * reports that fragment's VisibilityState name, or "Missing" when no fragment was found.
 */
using System;
using Yuzu;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.States;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.Extensions;
using Lime;
using Color = Lime.Color4;

namespace Cyvinix.Core2.Common.ActivitiesSystem
{
	public enum InputFragmentState
	{
		Detached,

		Idle,

		Ready,

		Working,

		Pending,
	}

	public abstract class FragmentInput : Fragment
	{
		/// <summary>
		/// The base class stores no input state, so each subclass decides how this value is
		/// derived.
		/// </summary>
		public abstract InputFragmentState InputState { get; }

		public FragmentInput(int fragmentLayer) : base(fragmentLayer) { }

		[Obsolete("For Yuzu only")]
		public FragmentInput() { }

		/// <summary>
		/// Fast-forwards the game by delta for the node and its ancestors only.
		/// </summary>
		protected void FastForward(float delta, Node node, System.Action onPrepare = null, System.Action onDone = null) =>
			Cyvinix.Core2.Common.GameSystem.Game.Instance.FastForward(delta, node, onPrepare, onDone);
	}

	public class FragmentStateProvider : IStateProvider
	{
		/// <summary>
		/// Lists the visibility enum's names joined by ", " and appends Missing, because Subscribe
		/// reports that value when no fragment is found.
		/// </summary>
		[TangerineInspect]
		[TangerineReadOnly]
		[TangerineStaticProperty]
		public string AvailableStates => EnumExtensions.EnumToJoinString<Cyvinix.Core1.Common.Utils.StatesLibrary.TransitionalVisibilityWidgetState>(", ") + ", Missing";

		public void Subscribe(out IResultSubscription<string> subscription, System.Action onChanged, IContextSeeker contextSeeker)
		{
			// The fragment is looked up once, at subscribe time. A null seeker or no match leaves
			// provider null, so nothing is subscribed and the value reads "Missing".
			Fragment provider = contextSeeker?.FindContext<Fragment>();

			new DelegatableNaiveResultSubscription<string>(
				out subscription,
				holder => provider?.StateChanged.Subscribe(ref holder.Subscription, onChanged: onChanged),
				() => provider?.VisibilityState.ToString() ?? "Missing",
				holder => holder.Subscription?.Unsubscribe()).Start();
		}
	}
}
