/*
 * Compares the shop manager's overall state with the configured Type and checks again whenever the
 * manager raises Changed.
 */
using System;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Time;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace CyvaNex.Common.ShopSystem
{
	[TangerineMenuPath("Premium Shop/")]
	[TangerineTooltip(@"Для того чтобы понять, совпадает ли состояние конкретного бандла.

In order to understand whether a specific state of the bundle.")]
	public class ConditionShopManagerState : AvailabilityConditionBase
	{
		[YuzuMember]
		[TangerineTooltip(@"Для того чтобы, выбрать искрмре состояние.

In order to select the desired state.")]
		public ShopManager.StateType Type{get; [Obsolete("Yuzu Only")] set;}
		
		/// <summary>
		/// The subscribe lambda stores the handler in holder.Subscription by ref, so the stop
		/// lambda unsubscribes that same handle.
		/// </summary>
		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			new DelegatableNaiveConditionSubscription(out subscription,
					(holder) => { ShopManager.Instance.Changed.Subscribe(ref holder.Subscription, null, onChanged); },
					(out TimeSpan? time, out int? increment) =>
					{
						increment = null;
						// Time is null because the result depends only on the current state, not
						// on any deadline.
						time = null;
						return ShopManager.Instance.State == Type;
					},
					(holder) => { holder.Subscription.Unsubscribe(); }
				)
				.Start();
		}
	}
}
