/*
 * Wraps one inner condition and negates its check result, while every other subscription call is
 * passed to the inner subscription unchanged.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.Conditions
{
	[TangerineMenuPath("Common/")]
	[TangerineTooltip("[Art]\nНужен чтоб всегда возвращать обратное значение для всех других условий.\n\nNeeded to always return the opposite value for all other conditions.")]
	public class ConditionInverse : AvailabilityConditionBase
	{
		[YuzuMember]
		[TangerineStaticProperty]
		public AvailabilityConditionBase Not { get; [Obsolete("Yuzu Only")] set; }

		public ConditionInverse()
		{
		}

		public ConditionInverse(AvailabilityConditionBase condition)
		{
			Not = condition;
		}

		/// <summary>
		/// The inner condition's notifications during its own Subscribe are held back by the flag,
		/// then onChanged fires once after the wrapper exists; a null Not throws here.
		/// </summary>
		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			var initialized = false;
			Not.Subscribe(out var localSubscription, () =>
			{
				if (initialized)
				{
					onChanged?.Invoke();
				}
			}, contextSeeker);

			subscription = new ConditionInverser(localSubscription);
			initialized = true;
			onChanged?.Invoke();
		}

		/// <summary>
		/// Negates only the pass/fail result: leftTime and increment, spending, cost info,
		/// valueness and info display all come from the inner subscription as they are.
		/// </summary>
		private class ConditionInverser : IConditionSubscription
		{
			private readonly IConditionSubscription target;

			public bool IsSubscribed => target.IsSubscribed;

			
			public ConditionInverser(IConditionSubscription subscription)
			{
				target = subscription;
			}
			
			bool IConditionSubscription.Check(out TimeSpan? leftTime, out int? increment)
			{
				return !target.Check(out leftTime, out increment);
			}

			bool ISubscription.IsIdenticalTo(ISubscription to)
			{
				return target.IsIdenticalTo(to);
			}

			void IConditionSubscription.ShowInfo(Node skinnedNode)
			{
				target.ShowInfo(skinnedNode);
			}

			bool IConditionSubscription.TrySpend(ReplenishmentContext replenishmentContext)
			{
				return target.TrySpend(replenishmentContext);
			}

			Dictionary<string, object> IConditionSubscription.GetCostInfoJson()
			{
				return target.GetCostInfoJson();
			}

			int IConditionSubscription.GetValueness()
			{
				return target.GetValueness();
			}

			void ISubscription.Unsubscribe()
			{
				target.Unsubscribe();
			}
		}
	}
}
