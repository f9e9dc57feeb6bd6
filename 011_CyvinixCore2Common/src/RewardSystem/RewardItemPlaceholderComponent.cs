/*
 * Fills a widget from a single reward item. ProvideItem is called directly or through a list
 * entity. For a null item it runs NoItemMarkerId on the AnimationByItemName animation. Otherwise
 * the item fills the owner through the referenced number and text acceptors, and its mode marker
 * is then run. If running the mode marker fails with missing content, UndefinedItemMarkerId runs
 * instead. Four designer properties are locked against external edits.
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
	[TangerineRegisterComponent, TangerineMenuPath("Reward System/"), TangerineTooltip("[Art]\nНужен для того чтоб заполнить виджет RewardItems, а также вызвать нужные анимации для виджита.\n\nIt is needed in order to fill the RewardItems widget, as well as call the necessary animations for the widget.")]
	public class RewardItemPlaceholderComponent: CitronComponent<RewardItemPlaceholderComponent>, IListEntityComponent, IPropertyLocker
	{
		/// <summary>
		/// Created with the relative default path "Text" (from nameof(Lime.Text)); the number
		/// helper below defaults to "Number".
		/// </summary>
		private readonly LimeReferenceHelper<ITextAcceptor> suggestedTextWidgetReferenceHelper;
		private readonly LimeReferenceHelper<INumberAcceptor> suggestedNumberWidgetReferenceHelper;
	
		[YuzuMember, TangerineStaticProperty]
		public string AnimationByItemName
		{
			get => _AnimationByItemName;
			[Obsolete("Yuzu Only")]
			set => _AnimationByItemName = value;
		}
		private string _AnimationByItemName = "Mode";

		[YuzuMember, TangerineStaticProperty]
		public string NoItemMarkerId
		{
			// NoItemMarkerId is backed by a field named _MissingItemMarkerId; the serialized name
			// is the property's.
			get => _MissingItemMarkerId;
			[Obsolete("Yuzu Only")]
			set => _MissingItemMarkerId = value;
		}
		private string _MissingItemMarkerId = "Empty";

		[YuzuMember, TangerineStaticProperty]
		public string UndefinedItemMarkerId
		{
			get => _UndefinedItemMarkerId;
			[Obsolete("Yuzu Only")]
			set => _UndefinedItemMarkerId = value;
		}
		private string _UndefinedItemMarkerId = "Undefined";

		[YuzuMember, Obsolete("Yuzu Only")]
		public LimeReferenceHelper<ITextAcceptor> SuggestedTextWidgetReference
		{
			get { return suggestedTextWidgetReferenceHelper; }
			set { suggestedTextWidgetReferenceHelper.SyncSetWith(value); }
		}

		[YuzuMember, Obsolete("Yuzu Only")]
		public LimeReferenceHelper<INumberAcceptor> SuggestedNumberWidgetReference
		{
			get { return suggestedNumberWidgetReferenceHelper; }
			set { suggestedNumberWidgetReferenceHelper.SyncSetWith(value); }
		}

		public RewardItemPlaceholderComponent(): base()
		{
			suggestedTextWidgetReferenceHelper = new LimeReferenceHelper<ITextAcceptor>(
				this,
				nameof(Lime.Text),
				ReferenceTargetPathTypeEnum.Relative,
				false,
				true,
				"",
				null,
				null,
				null
			);

			suggestedNumberWidgetReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(
				this,
				"Number",
				ReferenceTargetPathTypeEnum.Relative,
				false,
				true,
				"",
				null,
				null,
				null
			);
		}

		public void ProvideItem(IRewardItem rewardItem)
		{
			var owner = Owner?.AsWidget;
			// Without a widget owner nothing is filled or animated.
			if(owner == null)
				return;

			// For a null item Fill is not called, so number and text values set by an earlier item
			// stay in place.
			if(rewardItem == null)
				owner.TryRunAnimation(
					NoItemMarkerId,
					AnimationByItemName,
					startMode: AnimationExtensions.StartMode.IgnoreSameMarker,
					invocationMode: AnimationExtensions.TriggersInvocationMode.InvokeAlways,
					searchType: AnimationExtensions.SearchType.Direct
				);
			else
			{
				// Fill runs before the mode marker, so the widgets already hold the item's values
				// when the animation starts.
				rewardItem.Fill(owner, suggestedNumberWidgetReferenceHelper.EnumerateReferencedInstances(), suggestedTextWidgetReferenceHelper.EnumerateReferencedInstances());

				// The undefined marker is used only when the mode marker failed with
				// DeclineReason.MissingContent; other decline reasons show no fallback.
				if(!owner.TryRunAnimation(
					rewardItem.GetModeMarkerId(),
					AnimationByItemName,
					startMode: AnimationExtensions.StartMode.IgnoreSameMarker,
					progress: 0,
					invocationMode: AnimationExtensions.TriggersInvocationMode.InvokeAlways,
					searchType: AnimationExtensions.SearchType.Direct,
					0,
					out var declineReason
					) && declineReason == AnimationExtensions.DeclineReason.MissingContent)
					owner.TryRunAnimation(
						UndefinedItemMarkerId,
						AnimationByItemName,
						startMode: AnimationExtensions.StartMode.IgnoreSameMarker,
						invocationMode: AnimationExtensions.TriggersInvocationMode.InvokeAlways,
						searchType: AnimationExtensions.SearchType.Direct
					);
			}
		}

		void IListEntityComponent.ProvideEntity(IListEntity entity, bool animated, IListEntityComponent.EntityAction action, IListEntity anotherEntity)
		{
			// Non-item entities are ignored. The animated, action and anotherEntity arguments are
			// unused.
			if(entity is IRewardItem rewardItem)
				ProvideItem(rewardItem);
		}

		bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
		{
			if(!isExternal)
				return false;

			// Only these four names are locked for external callers; UndefinedItemMarkerId is not
			// in the list.
			switch(propertyName)
			{
				case nameof(SuggestedTextWidgetReference):
				case nameof(SuggestedNumberWidgetReference):
				case nameof(AnimationByItemName):
				case nameof(NoItemMarkerId):
					return true;
			}

			return false;
		}
	}
}
