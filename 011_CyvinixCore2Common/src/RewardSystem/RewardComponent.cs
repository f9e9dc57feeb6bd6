/*
 * Shows a reward type on the owner widget. A RewardType arrives through ProvideType, either
 * directly or from a list entity, and is stored through fillStateHelper.SetField. FillStateInner,
 * the helper's callback, passes the type to every referenced consumer. It then runs a marker on
 * the AnimationByRewardIdName animation and applies the type's Mode to the owner. The helper is
 * started while the owner is in game and stopped otherwise. The designer-set names and the
 * consumer reference are locked against external edits.
 */
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.EntitiesLists;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using System;
using Yuzu;

namespace Cyvinix.Core2.Common.RewardSystem
{
	public partial class RewardComponent<C>: CitronComponent<C>, IRewardComponent, IListEntityComponent, IPropertyLocker where C: RewardComponent<C>
	{
		/// <summary>
		/// Null means no reward is set, which makes FillStateInner run MissingRewardMarkerId
		/// instead of a placeholder marker.
		/// </summary>
		private RewardType rewardType;
		private FillStateHelper fillStateHelper;

		/// <summary>
		/// Readonly, so the instance built in the constructor lasts for the component's lifetime;
		/// the property setter syncs values into it and never replaces it.
		/// </summary>
		private readonly LimeReferenceHelper<IObjectAcceptor<IEntitiesListProvider>> entitiesListConsumerReferenceHelper;

		protected override void OnInGameOwnerChanged()
		{
			base.OnInGameOwnerChanged();

			// Comparing with true treats a null owner as not in game, so the helper is stopped.
			if(Owner?.IsInGame() == true)
				fillStateHelper.Start();
			else
				fillStateHelper.Stop();
		}

		[YuzuMember, TangerineStaticProperty, TangerineTooltip("Имя анимации, ответственной за переключение по RewardId.\n\nName of the animation responsible for switching by RewardId.")]
		public string AnimationByRewardIdName
		{
		    get => _AnimationByRewardIdName;
		    [Obsolete("Yuzu Only")]
		    set => _AnimationByRewardIdName = value;
		}
		private string _AnimationByRewardIdName = "RewardId";

		[YuzuMember, TangerineStaticProperty, TangerineTooltip("Название маркера у AnimationByRewardIdName, который запускать, когда награда не задана.\n\nThe name of the marker for AnimationByRewardIdName, which is triggered when no reward is specified.")]
		public string MissingRewardMarkerId
		{
		    get => _MissingRewardMarkerId;
		    [Obsolete("Yuzu Only")]
		    set => _MissingRewardMarkerId = value;
		}
		private string _MissingRewardMarkerId = "MissingReward";

		[YuzuMember, TangerineStaticProperty, TangerineTooltip("Ссылка на EntitiesListComponent, который строит список наград.\n\nReference on EntitiesListComponent, which builds a list of rewards."), Obsolete("Yuzu Only")]
		public LimeReferenceHelper<IObjectAcceptor<IEntitiesListProvider>> EntitiesListConsumerReference
		{
			get => entitiesListConsumerReferenceHelper;
			set => entitiesListConsumerReferenceHelper.SyncSetWith(value);
		}

		public RewardComponent(): base()
		{
			entitiesListConsumerReferenceHelper = new LimeReferenceHelper<IObjectAcceptor<IEntitiesListProvider>>(
				this,
				"",
				ReferenceTargetPathTypeEnum.Relative,
				false,
				false,
				"",
				null,
				null,
				null
			);
			// Runs after the reference helper exists; the partial implementation below creates
			// fillStateHelper, which OnInGameOwnerChanged and ProvideType need.
			CtorPartial();
		}

		partial void CtorPartial();

		partial void CtorPartial() => fillStateHelper = new FillStateHelper(false, true, false, FillStateInner);

		private void FillStateInner(bool animated)
		{
			var owner = Owner?.AsWidget;
			if(owner == null)
				return;

			// Every referenced consumer receives the current type, including null, before any
			// animation runs.
			foreach(var consumerReference in entitiesListConsumerReferenceHelper.EnumerateReferencedInstances())
				consumerReference.Value = rewardType;

			// progress is 0 when animated and 1 otherwise, so a non-animated fill passes the end
			// of the marker.
			if(rewardType == null)
				owner.TryRunAnimation(
					MissingRewardMarkerId,
					AnimationByRewardIdName,
					startMode: AnimationExtensions.StartMode.IgnoreSameMarker,
					progress: animated ? 0 : 1,
					invocationMode: AnimationExtensions.TriggersInvocationMode.InvokeAlways,
					searchType: AnimationExtensions.SearchType.Direct
				);
			else
			{
				owner.TryRunAnimation(
					rewardType.PlaceholderId,
					AnimationByRewardIdName,
					startMode: AnimationExtensions.StartMode.IgnoreSameMarker,
					progress: animated ? 0 : 1,
					invocationMode: AnimationExtensions.TriggersInvocationMode.InvokeAlways,
					searchType: AnimationExtensions.SearchType.Direct
				);

				// Mode is applied only for a non-null type; clearing the reward does not undo an
				// earlier Mode.
				rewardType.Mode.ApplyTo(owner);
			}
		}

		void IRewardComponent.ProvideType(RewardType rewardType) => fillStateHelper.SetField(ref this.rewardType, rewardType);
		void IListEntityComponent.ProvideEntity(IListEntity entity, bool animated, IListEntityComponent.EntityAction action, IListEntity anotherEntity)
		{
			// Entities that are not RewardType are ignored. The animated, action and anotherEntity
			// arguments are unused.
			if(entity is RewardType rewardType)
				((IRewardComponent)this).ProvideType(rewardType);
		}
		bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
		{
			// Internal queries never lock anything; external ones lock only the three designer
			// properties below.
			if(!isExternal)
				return false;

			switch(propertyName)
			{
			case nameof(AnimationByRewardIdName):
			case nameof(MissingRewardMarkerId):
			case nameof(EntitiesListConsumerReference):
				return true;
			}

			return false;
		}
	}
}
