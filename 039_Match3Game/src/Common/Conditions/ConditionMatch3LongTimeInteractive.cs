/*
 * Decides whether the board monitor's missing-bonus tally for one adaptive-hint target has reached
 * a configured number of turns. Subscribe looks up the board monitor context once. It hooks the
 * subscription's NotifyChanged to that monitor on subscribe, removes it on unsubscribe, and hands
 * the local check to the subscription. Turns and Target are the Yuzu-serialized settings the check
 * reads.
 */
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Extensions;
using Lime;
using Match3.Game.AdaptiveHints;
using System;
using Yuzu;

namespace Match3.Game.Common.Conditions
{
	[TangerineTooltip("Нужен для сравнения, количества ходов, когда не используется адаптивная подсказка." +
		"\n" +
		"\nIt is used for comparison, the number of moves when the adaptive hint is not used.")]
	[TangerineMenuPath("Match3/")]
	public class ConditionMatch3LongTimeInteractive : AvailabilityConditionBase
	{
		private int turns;
		private string target;

		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, Cyvinix.Core1.Common.Utils.IContextSeeker? contextSeeker = null)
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
				time = null;

				// Without a board monitor context the condition never passes, and subscribe and
				// unsubscribe do nothing.
				if (match3BoardMonitorContext == null)
				{
					return false;
				}

				// Target is parsed again on every check, and an unparseable name or a target
				// absent from MissingBonusTimes fails. With Turns 3, a tally of 3 passes and 2
				// fails.
				return Target.TryParseEnum<AdaptiveHintTargets>(out var targetsEnum) &&
					   match3BoardMonitorContext.BoardMonitor.MissingBonusTimes.TryGetValue(targetsEnum, out var missingBonus) &&
					   missingBonus >= Turns;
			}
		}

		/// <summary>
		/// Count of turns to compare
		///
		/// Количество ходов для сравнения
		/// </summary>
		[TangerineStaticProperty]
		[YuzuMember]
		public int Turns
		{
			get => turns;
			[Obsolete("Yuzu Only")]
			set => turns = value;
		}

		/// <summary>
		/// %AdaptivHintTargets,Enum%
		///
		/// %AdaptivHintTargets,Enum%
		/// </summary>
		[TangerineStaticProperty]
		[YuzuMember]
		public string Target
		{
			get => target;
			[Obsolete("Yuzu Only")]
			set => target = value;
		}
	}
}
