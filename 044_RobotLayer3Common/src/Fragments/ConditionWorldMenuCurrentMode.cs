/*
 * A condition that is true while the world menu found through the context seeker has an active
 * mode equal to the configured Mode string; it re-evaluates whenever that menu's Changed fires.
 */
using Lime;
using System;
using Yuzu;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;

namespace Robot.Layer3.Common.Fragments
{
	[TangerineMenuPath("Robot/")]
	[TangerineTooltip("[Art]\nНужен для определения, мода ворд меню.\n\nIt is needed to define the mod of the Word menu.")]
	public class ConditionWorldMenuCurrentMode : AvailabilityConditionBase
	{
		public override void Subscribe(out IConditionSubscription subscription, System.Action onChanged, IContextSeeker contextSeeker = null)
		{
			var worldMenu = contextSeeker?.FindContext<FragmentWorldMenu>();

			new DelegatableNaiveConditionSubscription(out subscription,
				holder => {
					worldMenu?.Changed.Subscribe(ref holder.Subscription, null, onChanged);
				},
				(out TimeSpan? leftTime, out int? increment) => {
					increment = default;
					leftTime = default;
					// If no FragmentWorldMenu was found, the left side is null, so the condition
					// is false for any non-null Mode, including the default empty string.
					return worldMenu?.ActiveMode == Mode;
				},
				holder => {
					holder.Subscription?.Unsubscribe();
				}
			).Start();
		}

		[YuzuMember]
		[TangerineStaticProperty]
		public string Mode
		{
			get { return mode; }
			[Obsolete("Yuzu Only")]
			set { mode = value; }
		}
		private string mode = "";
	}
}
