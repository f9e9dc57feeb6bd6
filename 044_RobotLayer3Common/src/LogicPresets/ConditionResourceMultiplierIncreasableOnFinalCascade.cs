/*
 * Passes the condition when the ResourceMultiplierMatch3EventReactionStrategy found through the
 * context seeker reports both that the final cascade is affected and that the multiplier per left
 * turn is increasing.
 */
using System;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;

namespace Robot.Layer3.Common.LogicPresets {
	[TangerineTooltip("Условие проходит, если оставшиеся в Match3 ходы превращаются в мультипликатор ресурсов.\n\n" +
	                  "The condition is passed if the remaining moves in Match3 become a resource multiplier.")]
	[TangerineMenuPath("Match3ResourceMultiplier/")]
	public class ConditionResourceMultiplierIncreasableOnFinalCascade : AvailabilityConditionBase {
		
		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null) {
			var multiplierStrategy =
				contextSeeker?.FindContext<ResourceMultiplierMatch3EventReactionStrategy>();
			// The strategy is looked up once here, while the delegate reads its two flags each
			// time it runs and reports no time or increment.
			new DelegatableNaiveConditionSubscription(out subscription, null, (out TimeSpan? time, out int? increment) => {
					increment = null;
					time = null;
					
					// With no context seeker or no strategy found, the condition fails rather than
					// throwing.
					if (multiplierStrategy == null) {
						return false;
					}
					
					return multiplierStrategy.IsOnFinalCascadeAffected &&
					       multiplierStrategy.IsMultiplierPerLeftTurnIncreasing;
				}, null)
				.Start();
		}
	}
}
