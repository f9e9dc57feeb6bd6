/*
 * Keeps the reward components found among this node's descendants supplied with the reward type of
 * one conditional reward event. The event id is the runtime id when one is set, otherwise the
 * serialized EventId. FillState, OnStartState and OnCleanState are handed to a fill-state helper.
 * That helper is started on build and when the owner enters the game, and stopped when the owner
 * leaves the game. It is told of model changes both on animation and whenever the event manager
 * reports that the subscribed event changed. FillState keeps one manager subscription, tied to the
 * id it was made for.
 */
using System;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.RewardSystem;
using Lime;
using Yuzu;

namespace CyvaNex.Common.ConditionalRewardEvent
{
	[TangerineRegisterComponent]
	[TangerineMenuPath("ConditionalRewardEvent/")]
	[TangerineTooltip(@"Компонент для отображения состояния ConditionalRewardEvent
Component for displaying the ConditionalRewardEvent state")]
	public class ConditionalRewardEventItemComponent: CitronComponent<ConditionalRewardEventItemComponent>, IPropertyLocker
	{
		[YuzuMember]
		public string EventId
		{
			get => conditionalRewardEventId;
			[Obsolete("Yuzu Only")]
			set => (this as ICitronLifeCycleProvider).SetAnimatedField(ref conditionalRewardEventId, ref value);
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip(@"Ссылка на RewardComponent, отображающий награды за событие
Link to RewardComponent displaying event rewards")]
		public LimeReferenceHelper<IRewardComponent> RewardReference
		{
			get => rewardReferenceHelper;
			set => rewardReferenceHelper.SyncSetWith(value);
		}

		private FillStateHelper<FillStateHelperPredefinedEnums.HierarchyDependentComponent> fillStateHelper;
		private string runtimeEventId;
		private string subscribedEventId;
		private ISubscription eventSubscription;
		private string conditionalRewardEventId;

		public string RuntimeEventId
		{
			set => fillStateHelper.SetField(ref runtimeEventId, value);
		}

		/// <summary>
		/// A non-null runtime id overrides EventId, and setting it back to null falls back to the
		/// serialized id.
		/// </summary>
		private string RealEventId => runtimeEventId ?? EventId;

		private readonly LimeReferenceHelper<IRewardComponent> rewardReferenceHelper;

		protected override void OnBuilt()
		{
			base.OnBuilt();
			fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyDependentComponent.OnBuilt);
		}

		protected override void OnInGameOwnerChanged()
		{
			base.OnInGameOwnerChanged();
			if (Owner?.IsInGame() ?? false)
			{
				fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyDependentComponent.OnInGame);
			}

			else
			{
				fillStateHelper.Stop(FillStateHelperPredefinedEnums.HierarchyDependentComponent.OnInGame);
			}
		}

		protected override void OnAnimated()
		{
			base.OnAnimated();
			fillStateHelper.ModelChanged();
		}

		private void FillState(bool animated)
		{
			var realEventId = RealEventId;
			// The subscription is only rebuilt when the effective id differs from the one
			// subscribed. For example, with EventId "a" and the runtime id then set to "b", the
			// "a" subscription is dropped and one for "b" is made, while repeated fills for "b"
			// leave it alone.
			if (realEventId != subscribedEventId)
			{
				OnCleanState();
				subscribedEventId = realEventId;
				// A null id leaves no subscription and subscribedEventId null.
				if (realEventId != null)
				{
					ConditionalRewardEventManager.Instance.EventChanged
						.Subscribe(ref eventSubscription, null, realEventId, _ => fillStateHelper.ModelChanged());
				}
			}

			var eventItem = ConditionalRewardEventManager.Instance.GetItem(realEventId);
			// When the manager has no item for the id, referenced components keep whatever reward
			// type they were last given.
			if (eventItem == null)
			{
				return;
			}

			foreach (var rewardComponent in rewardReferenceHelper.EnumerateReferencedInstances())
			{
				rewardComponent.ProvideType(eventItem.Type.Reward);
			}
		}

		private void OnStartState()
		{
		}

		/// <summary>
		/// This also serves as the helper's clean callback. Resetting subscribedEventId here makes
		/// the next FillState subscribe again, even for the same id.
		/// </summary>
		private void OnCleanState()
		{
			eventSubscription?.Unsubscribe();
			subscribedEventId = null;
		}

		[Obsolete("Yuzu Only")]
		public ConditionalRewardEventItemComponent()
		{
			// Reward components are looked up among descendants using an empty path.
			rewardReferenceHelper = new LimeReferenceHelper<IRewardComponent>(
				this, string.Empty, ReferenceTargetPathTypeEnum.Descendants);
			CtorPartial();
		}

		bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
		{
			// Edits from inside are never locked; only external edits of RewardReference are.
			if (!isExternal)
				return false;
			switch (propertyName)
			{
				case nameof(RewardReference): return true;
			}

			return false;
		}

		private void CtorPartial()
		{
			// The helper is created after rewardReferenceHelper, from the constructor, so
			// FillState can use both.
			fillStateHelper = new FillStateHelper<FillStateHelperPredefinedEnums.HierarchyDependentComponent>
				(true, false, FillState, OnStartState, OnCleanState);
		}
	}
}
