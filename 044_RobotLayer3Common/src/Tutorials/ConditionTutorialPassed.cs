/*
 * Reports whether the tutorial named by TutorialId is in the passed set held in the shared async
 * storage. Subscribe wires three delegates into a naive subscription and starts it: the first
 * hooks storage changes, the second evaluates the condition, the third unsubscribes.
 */
using Lime;
using Yuzu;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using AsyncStorage = Cyvinix.Core1.Common.Store.AsyncStorage2<Cyvinix.Core1.Common.Store.SharedStorage>;

namespace Robot.Layer3.Common.Tutorials
{
	[TangerineMenuPath("Tutorials/")]
	[TangerineTooltip("Нужен для проверки, был бы показан нужный туториал.\n\nNeeded for verification, the required tutorial would be shown.")]
	public class ConditionTutorialPassed : AvailabilityConditionBase
	{
		public override void Subscribe(out IConditionSubscription subscription, System.Action onChanged, IContextSeeker contextSeeker = null)
		{
			new DelegatableNaiveConditionSubscription(out subscription,
			holder =>
			{
				// Only changes to the TutorialsManager.Storage entry call onChanged, and the event
				// argument is ignored.
				AsyncStorage.Instance.DataChanged.Subscribe(ref holder.Subscription, null, typeof(TutorialsManager.Storage), b => onChanged());
			},
			(out System.TimeSpan? leftTime, out int? increment) =>
			{
				// This condition has no countdown or counter, so both outputs stay null.
				increment = null;
				leftTime = null;
				return AsyncStorage.Instance.Get<TutorialsManager.Storage>().PassedTutorials.Contains(TutorialId);
			},
			holder => holder.Subscription.Unsubscribe()).Start();
		}

		[YuzuMember]
		[TangerineStaticProperty]
		public string TutorialId
		{
			get { return tutorialId; }
			// Marking the setter obsolete makes any direct call from code warn, so the id is
			// expected to be assigned by Yuzu deserialization.
			[System.Obsolete("Yuzu Only")]
			set { tutorialId = value; }
		}

		string tutorialId;
	}
}
