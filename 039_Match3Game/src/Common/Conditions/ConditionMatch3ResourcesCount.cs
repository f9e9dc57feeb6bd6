/*
 * Passes when the board monitor's count for a chosen resource reaches Count. Subscribe ties the
 * subscription's NotifyChanged to the board monitor for the subscription's lifetime. Each check
 * maps ResourceType to a GoalType before reading ResourceCount.
 */
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using System;
using Yuzu;

namespace Match3.Game.Common.Conditions
{
	[TangerineTooltip("Нужен для сравнения, количества ресурсов с заданным." +
		"\n" +
		"\nIt is needed to compare the amount of resources with the given one.")]
	[TangerineMenuPath("Match3/")]
	public class ConditionMatch3ResourcesCount : AvailabilityConditionBase
	{
		private int count;
		private ResourceTypeEnum resourceType;

		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker? contextSeeker = null)
		{
			var match3BoardMonitorContext = contextSeeker?.FindContext<IMatch3BoardMonitorContext>();

			new DelegatableOptimizedNaiveConditionSubscription(
				out subscription,
				onChanged: onChanged,
				onSubscribe: (conditionSubscription, _) => match3BoardMonitorContext?.BoardMonitor.Subscribe(conditionSubscription.NotifyChanged),
				onCheck: IsConditionSatisfied,
				onUnsubscribe: (conditionSubscription, _) => match3BoardMonitorContext?.BoardMonitor.Unsubscribe(conditionSubscription.NotifyChanged)
			).Start();

			bool IsConditionSatisfied(out TimeSpan? time, out int? increment)
			{
				increment = null;

				// The starting value of -1 matters only when no context exists: the lookup is then
				// skipped, and any Count of 0 or more fails. Otherwise the call reassigns the out
				// argument, as the language requires of out parameters.
				var resourceCount = -1;
				match3BoardMonitorContext?.BoardMonitor.ResourceCount.TryGetValue(ConvertResourceTypeToGoalType(ResourceType), out resourceCount);
				time = null;

				// With Count 5, a count of 5 passes and 4 fails.
				return resourceCount >= Count;
			}
		}

		/// <summary>
		/// Maps each resource option to the goal type of the same name, and any value outside the
		/// three members falls back to GoalType.Res1.
		/// </summary>
		private static GoalType ConvertResourceTypeToGoalType(ResourceTypeEnum resourceType)
		{
			switch (resourceType)
			{
				case ResourceTypeEnum.Res1:
					return GoalType.Res1;
				case ResourceTypeEnum.Res2:
					return GoalType.Res2;
				case ResourceTypeEnum.Res3:
					return GoalType.Res3;
				default:
					return GoalType.Res1;
			}
		}

		[YuzuMember]
		[TangerineStaticProperty]
		public int Count
		{
			get => count;
			[Obsolete("Yuzu Only")]
			set => count = value;
		}

		[YuzuMember]
		[TangerineStaticProperty]
		public ResourceTypeEnum ResourceType
		{
			get => resourceType;
			[Obsolete("Yuzu Only")]
			set => resourceType = value;
		}

		public enum ResourceTypeEnum
		{
			Res1,
			Res2,
			Res3
		}
	}
}
