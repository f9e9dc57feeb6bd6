using Cyvinix.Core1.Common.Utils.StatesLibrary;
using Cyvinix.Core1.Common.Conditions;
using System;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core2.Common.ActivitiesSystem
{
	/// <summary>
	/// Сравненает состояние фрагмента с заданным.\n\n
	/// Compares the state of the chunk to the specified one.
	/// </summary>
	[TangerineMenuPath("Fragments/")]
	[TangerineTooltip("Сравненает состояние фрагмента с заданным.\n\n" +
		"Compares the state of the chunk to the specified one.")]
	public class ConditionFragmentState : AvailabilityConditionBase
	{
		private TransitionalVisibilityWidgetState state;

		/// <summary>
		/// Состояние с которым нужно сравнивать.\n\n
		/// The state to be compared with.
		/// </summary>
		[YuzuMember]
		[TangerineTooltip("Состояние с которым нужно сравнивать.\n\n" +
			"The state to be compared with.")]
		public TransitionalVisibilityWidgetState State
		{
			get => state;
			[Obsolete("Yuzu Only")] set => state = value;
		}

		public override void Subscribe(out IConditionSubscription subscription, Action onChanged,
			IContextSeeker contextSeeker = null)
		{
			// Looked up once at subscribe time; without a context seeker or an enclosing fragment,
			// provider is null and the condition stays false with nothing to listen to.
			var provider = contextSeeker?.FindContext<Fragment>();
			new DelegatableNaiveConditionSubscription(
				out subscription,
				holder =>
					provider?.StateChanged.Subscribe(ref holder.Subscription, onChanged: onChanged),
				(out TimeSpan? leftTime, out int? increment) =>
				{
					increment = null;
					leftTime = null;
					// Lifted comparison: a null provider gives null, which never equals a state,
					// so the result is false.
					return provider?.VisibilityState == state;
				},
				holder => { holder.Subscription?.Unsubscribe(); }
			).Start();

		}
	}
}
