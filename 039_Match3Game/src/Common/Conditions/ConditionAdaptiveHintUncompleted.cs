/*
 * Availability condition that holds while the recorded combo usage count for a configured adaptive
 * hint target is at most a configured pass count. Subscribing attaches the caller's callback to
 * the global progress-changed notification, and each check reads the count again. Unsubscribing
 * removes that same callback, so every started subscription must be torn down to detach it.
 */
using System;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Match3.Game.AdaptiveHints;
using Cyvinix.Core1.Common.Extensions;
using Yuzu;

namespace Match3.Game.Common.Conditions;

[TangerineMenuPath("Match3/Adaptive Hint/")]
[TangerineTooltip("Нужен для определения нужна ли адаптивная подсказка."
                  + "\n\n"
                  + "Used to determine if responsive hint is needed.")]
public class ConditionAdaptiveHintUncompleted : AvailabilityConditionBase
{
	private string adaptiveHintId;
	private int passTimes;

	public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
	{
		new DelegatableNaiveConditionSubscription(out subscription,
			onSubscribe: subscription1 =>
			{
				Match3GlobalEnvironment.Instance.SubscribeOnProgressChanged(onChanged);
			},
			onCheck: delegate(out TimeSpan? time, out int? increment)
			{
				increment = default;
				time = null;

				// AdaptiveHintId is parsed as an AdaptiveHintTargets name on every check. With
				// PassTimes 2, usage counts 0, 1 and 2 keep the condition true, and 3 makes it
				// false.
				return Match3GlobalEnvironment.Instance.GetComboUsagesCount(adaptiveHintId.ParseEnum<AdaptiveHintTargets>()) <= passTimes;
			},
			onUnsubscribe: subscription1 =>
			{
				Match3GlobalEnvironment.Instance.UnsubscribeOnProgressChanged(onChanged);
			}).Start();
	}

	[YuzuMember]
	public string AdaptiveHintId
	{
		get => adaptiveHintId;
		[Obsolete("Yuzu Only")] set => adaptiveHintId = value;
	}

	[YuzuMember]
	public int PassTimes
	{
		get => passTimes;
		[Obsolete("Yuzu Only")] set => passTimes = value;
	}
}
