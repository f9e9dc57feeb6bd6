/*
 * An availability condition that is true while TutorialId is not among the passed tutorials kept
 * in shared storage. Subscribing hooks the storage's DataChanged for the TutorialsManager.Storage
 * type, so any change to that record triggers onChanged and a fresh check. The subscription is
 * kept in the holder and released when the subscription stops.
 */
using System;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Robot.Layer3.Common.Tutorials
{
	[TangerineMenuPath("Tutorials/")]
	[TangerineTooltip("Нужен для проверки, был бы не показан нужный туториал.\n\nNeeded for verification, the required tutorial would not have been shown.")]
	public class ConditionTutorialNotPassed : AvailabilityConditionBase
	{
		private string tutorialId;
		/// <summary>
		/// Parameterless constructor used by Yuzu, which then fills TutorialId through the property
		/// setter.
		/// </summary>
		public ConditionTutorialNotPassed()
		{
			// intentionally left blank (yuzu)
		}

		public ConditionTutorialNotPassed(string tutorialId)
		{
			TutorialId = tutorialId;
		}

		public override void Subscribe(
			out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			new DelegatableNaiveConditionSubscription(
				out subscription,
				holder => AsyncStorage2<SharedStorage>.Instance.DataChanged.Subscribe(
					ref holder.Subscription, null, typeof(TutorialsManager.Storage), type => { onChanged(); }),
				(out TimeSpan? leftTime, out int? increment) =>
				{
					increment = null;
					leftTime = null;
					// The storage record is read on every check and not cached, so the answer
					// always reflects the latest saved passed list.
					return !AsyncStorage2<SharedStorage>.Instance.Get<TutorialsManager.Storage>().PassedTutorials.Contains(TutorialId);
				},
				holder => { holder.Subscription.Unsubscribe(); } ).Start();
		}

		[YuzuMember]
		[TangerineStaticProperty]
		public string TutorialId {
			get => tutorialId;
#pragma warning disable 0809
			[Obsolete("Yuzu Only")] set => tutorialId = value;
#pragma warning restore
		}
	}
}
