/*
 * Shows one quest in a list or details view: it keeps the type id of a current quest and,
 * optionally, of a second quest, and fills the referenced widgets, texts, images and number
 * acceptors from the quests that QuestManager returns for those ids. Ids arrive through
 * ProvideEntity or SetCurrentQuestTypeId, and FillStateHelper runs FillStateInner once it has been
 * told about OnBuilt and about the entity. Clicks on the referenced purchase and details widgets
 * lead to PurchaseQuest and ShowQuestDetails. A purchasable quest is bought only after its
 * purchasing animation stops. A finished quest is marked watched by a task that waits for activity
 * transitions to end.
 */
using System;
using System.Collections.Generic;
using Lime;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Yuzu;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.EntitiesLists;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Extensions;

namespace Robot.Layer3.Common.QuestSystem
{
	/// <summary>
	/// Editor-registered component. Most of its serialized properties only configure animation
	/// markers and node references, and IPropertyLocker locks them against external edits.
	/// </summary>
	[TangerineRegisterComponent]
	[TangerineMenuPath(@"Quests/")]
	[TangerineTooltip("Компонент необходим для отображения всех возможных параметров QuestManager.\n\nThe component is needed to display all possible QuestManager parameters.")]
	public class QuestItemComponent : CitronComponent<QuestItemComponent>, IListEntityComponent, IPropertyLocker
	{
		/// <summary>
		/// The two events reported to fillStateHelper. OnBuilt is started from OnBuilt, and Entity
		/// is started whenever a quest id is assigned.
		/// </summary>
		enum Flags
		{
			OnBuilt,
			Entity
		}
		/// <summary>
		/// Path of the fragment that ShowQuestDetails loads. When the path is null or fails to
		/// load, clicking the details widget does nothing.
		/// </summary>
		string detailsFragmentPath;
		bool closesClosestFragmentOnPurchase = true;
		bool marksFinishedQuestAsWatched = true;
		bool fixesAsLastWatchedQuestDate = true;
		/// <summary>
		/// Stays null until an entity or explicit id is provided. While no quest resolves from it,
		/// FillStateInner returns before touching any target.
		/// </summary>
		string currentQuestTypeId = null;
		/// <summary>
		/// Feeds only the Temp* title, description and icon targets. ProvideEntity sets it when the
		/// second entity is a QuestItem.
		/// </summary>
		string anotherQuestTypeId = null;
		FillStateHelper<Flags> fillStateHelper;
		/// <summary>
		/// Set when WatchTask is queued and cleared when the task resumes after transitions.
		/// Repeated fills of a finished quest therefore queue at most one waiting task.
		/// </summary>
		bool watchTaskIsActive = false;
		readonly LimeReferenceHelper<INumberAcceptor> phaseIndexReferenceHelper;
		readonly LimeReferenceHelper<INumberAcceptor> phasesCountReferenceHelper;
		readonly LimeReferenceHelper<INumberAcceptor> costReferenceHelper;
		readonly LimeReferenceHelper<Widget> purchaseWidgetReferenceHelper;
		readonly LimeReferenceHelper<Widget> showDetailsWidgetReferenceHelper;
		readonly LimeReferenceHelper<IText> titleTextReferenceHelper;
		readonly LimeReferenceHelper<IText> tempTitleTextReferenceHelper;
		readonly LimeReferenceHelper<IText> tempDescriptionTextReferenceHelper;
		readonly LimeReferenceHelper<Image> iconImageReferenceHelper;
		readonly LimeReferenceHelper<Image> tempIconImageReferenceHelper;
		readonly LimeReferenceHelper<Widget> rightGroupReferenceHelper;
		/// <summary>
		/// Selects the "Purchase" marker, which PurchaseQuest plays before committing a purchase.
		/// </summary>
		readonly SelectAnimationsHelper<PurchaseMarkers> purchasingSelectAnimationsHelper;
		/// <summary>
		/// Switches between the Purchased and NotPurchased markers, according to the quest state on
		/// each fill.
		/// </summary>
		readonly SelectAnimationsHelper<PurchasedMarkers> purchasedSelectAnimationsHelper;
		readonly LimeReferenceHelper<ITextAcceptor> descriptionReferenceHelper;
		readonly LimeReferenceHelper<ITextAcceptor> emotionAcceptorReferenceHelper;
		enum PurchaseMarkers
		{
			Purchase
		}
		enum PurchasedMarkers
		{
			NotPurchased,
			Purchased,
		}
		public QuestItemComponent()
		{
			purchasingSelectAnimationsHelper = new SelectAnimationsHelper<PurchaseMarkers>(
				Owner,
				"PurchasingState",
				(PurchaseMarkers.Purchase, "Purchase")
				);

			purchasedSelectAnimationsHelper = new SelectAnimationsHelper<PurchasedMarkers>(
				Owner,
				"PurchasedState",
				(PurchasedMarkers.Purchased, "Purchased"),
				(PurchasedMarkers.NotPurchased, "NotPurchased")
				);
			costReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(this, "Cost");
			// Unlike most references, the phase targets are found with a descendant search and an
			// extra "PhaseIndex"/"PhasesCount" argument instead of a fixed path.
			phaseIndexReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(this, "", ReferenceTargetPathTypeEnum.Descendants, false, true, "PhaseIndex");
			phasesCountReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(this, "", ReferenceTargetPathTypeEnum.Descendants, false, true, "PhasesCount");
			purchaseWidgetReferenceHelper = new LimeReferenceHelper<Widget>(this, "Start");
			showDetailsWidgetReferenceHelper = new LimeReferenceHelper<Widget>(this, "ShowDetails");
			titleTextReferenceHelper = new LimeReferenceHelper<IText>(this, "TitleText");
			tempTitleTextReferenceHelper = new LimeReferenceHelper<IText>(this, "TempTitle");
			tempDescriptionTextReferenceHelper = new LimeReferenceHelper<IText>(this, "TempDescription");
			iconImageReferenceHelper = new LimeReferenceHelper<Image>(this, "IconImage");
			tempIconImageReferenceHelper = new LimeReferenceHelper<Image>(this, "TempIcon");
			rightGroupReferenceHelper = new LimeReferenceHelper<Widget>(this, "RightGroup");
			// The description and emotion targets are resolved on the owner node itself.
			descriptionReferenceHelper = new LimeReferenceHelper<ITextAcceptor>(this, "", ReferenceTargetPathTypeEnum.Owner);
			emotionAcceptorReferenceHelper = new LimeReferenceHelper<ITextAcceptor>(this, "", ReferenceTargetPathTypeEnum.Owner);
			// Must run after every helper above is constructed, because it calls Resetup on them
			// and creates fillStateHelper.
			CtorPartial();
		}
		#region Property Providers
		/// <summary>
		/// Every Yuzu-only property in this region forwards to a helper, so serialized animation
		/// and marker ids end up stored inside the select-animation helpers.
		/// </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListAnimationIds))]
		[Obsolete("Yuzu Only")]
		public string PurchasingAnimationId
		{
			get
			{
				return purchasingSelectAnimationsHelper.DisplayAnimationId;
			}

			set
			{
				purchasingSelectAnimationsHelper.DisplayAnimationId = value;
			}
		}
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListMarkerIds))]
		[Obsolete("Yuzu Only")]
		public string PurchaseMarkerId
		{
			get
			{
				return purchasingSelectAnimationsHelper.GetMarkerId(PurchaseMarkers.Purchase);
			}

			set
			{
				purchasingSelectAnimationsHelper.SetMarkerId(PurchaseMarkers.Purchase, value);
			}
		}
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListPurchasedAnimationIds))]
		[Obsolete("Yuzu Only")]
		public string PurchasedAnimationId
		{
			get
			{
				return purchasedSelectAnimationsHelper.DisplayAnimationId;
			}

			set
			{
				purchasedSelectAnimationsHelper.DisplayAnimationId = value;
			}
		}
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListPurchasedMarkerIds))]
		[Obsolete("Yuzu Only")]
		public string NotPurchasedMarkerId
		{
			get
			{
				return purchasedSelectAnimationsHelper.GetMarkerId(PurchasedMarkers.NotPurchased);
			}

			set
			{
				purchasedSelectAnimationsHelper.SetMarkerId(PurchasedMarkers.NotPurchased, value);
			}
		}
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListPurchasedMarkerIds))]
		[Obsolete("Yuzu Only")]
		public string PurchasedMarkerId
		{
			get
			{
				return purchasedSelectAnimationsHelper.GetMarkerId(PurchasedMarkers.Purchased);
			}

			set
			{
				purchasedSelectAnimationsHelper.SetMarkerId(PurchasedMarkers.Purchased, value);
			}
		}
		[YuzuMember]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<INumberAcceptor> CostReference
		{
			// Reference setters pass the incoming value to the existing readonly helper through
			// SyncSetWith rather than replacing it. The Resetup hooks from CtorPartial stay
			// attached to the same instance.
			get
			{
				return costReferenceHelper;
			}

			set
			{
				costReferenceHelper.SyncSetWith(value);
			}
		}
		[YuzuMember]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<INumberAcceptor> PhaseIndexReference
		{
			get
			{
				return phaseIndexReferenceHelper;
			}

			set
			{
				phaseIndexReferenceHelper.SyncSetWith(value);
			}
		}
		[YuzuMember]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<INumberAcceptor> PhasesCountReference
		{
			get
			{
				return phasesCountReferenceHelper;
			}

			set
			{
				phasesCountReferenceHelper.SyncSetWith(value);
			}
		}
		[YuzuMember]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<Widget> PurchaseWidgetReference
		{
			get
			{
				return purchaseWidgetReferenceHelper;
			}

			set
			{
				purchaseWidgetReferenceHelper.SyncSetWith(value);
			}
		}
		[YuzuMember]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<Widget> ShowDetailsWidgetReference
		{
			get
			{
				return showDetailsWidgetReferenceHelper;
			}

			set
			{
				showDetailsWidgetReferenceHelper.SyncSetWith(value);
			}
		}
		[YuzuMember]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<IText> TitleTextReference
		{
			get
			{
				return titleTextReferenceHelper;
			}

			set
			{
				titleTextReferenceHelper.SyncSetWith(value);
			}
		}
		[YuzuMember]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<IText> TempTitleTextReference
		{
			get
			{
				return tempTitleTextReferenceHelper;
			}

			set
			{
				tempTitleTextReferenceHelper.SyncSetWith(value);
			}
		}
		[YuzuMember]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<IText> TempDescriptionTextReference
		{
			get
			{
				return tempDescriptionTextReferenceHelper;
			}

			set
			{
				tempDescriptionTextReferenceHelper.SyncSetWith(value);
			}
		}
		[YuzuMember]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<Image> IconImageReference
		{
			get
			{
				return iconImageReferenceHelper;
			}

			set
			{
				iconImageReferenceHelper.SyncSetWith(value);
			}
		}
		[YuzuMember]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<Image> TempIconImageReference
		{
			get
			{
				return tempIconImageReferenceHelper;
			}

			set
			{
				tempIconImageReferenceHelper.SyncSetWith(value);
			}
		}
		[YuzuMember]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<Widget> RightGroupReference
		{
			get
			{
				return rightGroupReferenceHelper;
			}

			set
			{
				rightGroupReferenceHelper.SyncSetWith(value);
			}
		}
		[YuzuMember]
		public string DetailsFragmentPath
		{
			get
			{
				return detailsFragmentPath;
			}

			[Obsolete("Yuzu Only")]
			set
			{
				detailsFragmentPath = value;
			}
		}
		[YuzuMember]
		public bool ClosesClosestFragmentOnPurchase
		{
			get
			{
				return closesClosestFragmentOnPurchase;
			}

			[Obsolete("Yuzu Only")]
			set
			{
				closesClosestFragmentOnPurchase = value;
			}
		}
		[YuzuMember]
		public bool MarksFinishedQuestAsWatched
		{
			get
			{
				return marksFinishedQuestAsWatched;
			}

			[Obsolete("Yuzu Only")]
			set
			{
				marksFinishedQuestAsWatched = value;
			}
		}
		[YuzuMember]
		public bool FixesAsLastWatchedQuestDate
		{
			get
			{
				return fixesAsLastWatchedQuestDate;
			}

			[Obsolete("Yuzu Only")]
			set
			{
				fixesAsLastWatchedQuestDate = value;
			}
		}
		[YuzuMember]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<ITextAcceptor> DescriptionReference
		{
			get
			{
				return descriptionReferenceHelper;
			}

			set
			{
				descriptionReferenceHelper.SyncSetWith(value);
			}
		}
		[YuzuMember]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<ITextAcceptor> EmotionAcceptorReference
		{
			get
			{
				return emotionAcceptorReferenceHelper;
			}

			set
			{
				emotionAcceptorReferenceHelper.SyncSetWith(value);
			}
		}
		/// <summary>
		/// These four methods supply the dropdown editors named in the property attributes. Marker
		/// lists exclude the empty marker, so a marker must be picked.
		/// </summary>
		public IEnumerable<(string displayName, object value)> TangerineListAnimationIds()
		{
			return purchasingSelectAnimationsHelper.TangerineListAnimationIds();
		}

		public IEnumerable<(string displayName, object value)> TangerineListMarkerIds()
		{
			return purchasingSelectAnimationsHelper.TangerineListMarkerIds(includeEmptyMarker: false);
		}

		public IEnumerable<(string displayName, object value)> TangerineListPurchasedAnimationIds()
		{
			return purchasedSelectAnimationsHelper.TangerineListAnimationIds();
		}

		public IEnumerable<(string displayName, object value)> TangerineListPurchasedMarkerIds()
		{
			return purchasedSelectAnimationsHelper.TangerineListMarkerIds(includeEmptyMarker: false);
		}
		#endregion
		protected override void OnBuilt()
		{
			base.OnBuilt();
			// Reports the OnBuilt readiness event. Filling also depends on the Entity event,
			// started in SetCurrentQuestTypeId.
			fillStateHelper.Start(Flags.OnBuilt);
		}
		/// <summary>
		/// Pushes quest data into every resolved target of each reference helper. Any reference
		/// with no resolved instances is simply skipped by its loop.
		/// </summary>
		void FillStateInner(bool animated)
		{
			// Both quests are looked up again on every fill, so later state changes in
			// QuestManager show up on the next refill.
			var currentQuest = QuestManager.Instance.GetQuest(currentQuestTypeId);
			var anotherQuest = QuestManager.Instance.GetQuest(anotherQuestTypeId);
			if (currentQuest == null)
				return;
			var questType = currentQuest.Type;
			foreach (var x in costReferenceHelper.EnumerateReferencedInstances())
			{
				x.Number = questType.StarsCost;
			}
			foreach (var x in titleTextReferenceHelper.EnumerateReferencedInstances())
			{
				x.Text = questType.Name;
			}
			foreach (var x in iconImageReferenceHelper.EnumerateReferencedInstances())
			{
				x.Texture = new SerializableTexture(questType.IconPath);
			}
			foreach (var x in phasesCountReferenceHelper.EnumerateReferencedInstances())
			{
				x.Number = currentQuest.Type.PhasesCount;
			}
			foreach (var x in phaseIndexReferenceHelper.EnumerateReferencedInstances())
			{
				x.Number = currentQuest.Type.CurrentPhaseIndex;
			}
			foreach (var x in rightGroupReferenceHelper.EnumerateReferencedInstances())
			{
				// The right group is shown for multi-phase or beatable quests. With PhasesCount 1
				// and IsUnbeatable true it is hidden; with PhasesCount 3 it is shown whatever
				// IsUnbeatable is.
				x.Visible = questType.PhasesCount > 1 || !questType.IsUnbeatable;
			}
			foreach (var x in descriptionReferenceHelper.EnumerateReferencedInstances())
			{
				x.Text = questType.Description;
			}
			foreach (var x in emotionAcceptorReferenceHelper.EnumerateReferencedInstances())
			{
				x.Text = questType.EmotionMarkerId;
			}
			// With no second quest, the Temp* targets are left as they were rather than cleared.
			if (anotherQuest != null)
			{
				foreach (var x in tempIconImageReferenceHelper.EnumerateReferencedInstances())
				{
					x.Texture = new SerializableTexture(anotherQuest.Type.IconPath);
				}
				foreach (var x in tempTitleTextReferenceHelper.EnumerateReferencedInstances())
				{
					x.Text = anotherQuest.Type.Name;
				}
				foreach (var x in tempDescriptionTextReferenceHelper.EnumerateReferencedInstances())
				{
					x.Text = anotherQuest.Type.Description;
				}
			}
			// Purchased, Finished and FinishWatched all select the Purchased marker, and every
			// other state selects NotPurchased. StartMode.Always and InvokeAlways replay the
			// marker even when it is already current.
			purchasedSelectAnimationsHelper.TryRunAnimation(
				currentQuest.State is QuestItem.QuestState.Purchased or QuestItem.QuestState.Finished or QuestItem.QuestState.FinishWatched
				? PurchasedMarkers.Purchased
				: PurchasedMarkers.NotPurchased,
				AnimationExtensions.StartMode.Always,
				animated ? 0f : 1f,
				invocationMode: AnimationExtensions.TriggersInvocationMode.InvokeAlways
				);

			// Records the quest's AvailableDate as the last watched date only for Finished,
			// Available or Purchasable quests, and only when FixesAsLastWatchedQuestDate is on and
			// a date exists.
			if (FixesAsLastWatchedQuestDate
			&&
			currentQuest.State is QuestItem.QuestState.Finished or QuestItem.QuestState.Available or QuestItem.QuestState.Purchasable
			&&
			currentQuest.AvailableDate != null)
			{
				QuestManager.Instance.SetLastWatchedQuestDate(currentQuest.AvailableDate.Value);
			}
			if (currentQuest.State == QuestItem.QuestState.Finished && MarksFinishedQuestAsWatched)
			{
				if (!watchTaskIsActive)
				{
					watchTaskIsActive = true;
					// The task runs on the owner node's task list, so it is tied to that node.
					Owner.Tasks.Add(WatchTask);
				}
			}

		}

		/// <summary>
		/// Marks a finished quest as watched once no activity transition is running, polling one
		/// frame at a time.
		/// </summary>
		IEnumerator<object> WatchTask()
		{
			while (ActivityManager.Instance.HasTransition())
				yield return null;
			// Cleared before the recheck so that a later fill can queue a new task even if this
			// one exits early.
			watchTaskIsActive = false;
			var currentQuest = QuestManager.Instance.GetQuest(currentQuestTypeId);
			// The quest is fetched again because its state may have changed during the wait.
			// Anything no longer Finished is left alone.
			if (currentQuest == null || currentQuest.State != QuestItem.QuestState.Finished)
				yield break;
			QuestManager.Instance.WatchFinishedQuest(currentQuest.Type);
		}

		/// <summary>
		/// Click handler of the purchase widget. Does nothing until a quest id is set and resolves
		/// to a quest.
		/// </summary>
		void PurchaseQuest()
		{
			if (currentQuestTypeId == null)
				return;
			var currentQuestItem = QuestManager.Instance.GetQuest(currentQuestTypeId);
			if (currentQuestItem == null)
				return;
			// A purchasable quest is prepared, its purchase animation is played, and the actual
			// purchase runs only after the animation stops. Quests in any other state are passed
			// straight to QuestManager.PurchaseQuest.
			if (currentQuestItem.State == QuestItem.QuestState.Purchasable)
			{
				QuestManager.Instance.PreparePurchaseQuest(currentQuestItem.Type);
				purchasingSelectAnimationsHelper.TryRunAnimation(
					PurchaseMarkers.Purchase,
					AnimationExtensions.StartMode.Always,
					0,
					AnimationExtensions.TriggersInvocationMode.InvokeAlways,
					0
				);
				// The callback captures the QuestItem resolved at click time, so a quest id
				// changed during the animation does not change which quest is bought.
				purchasingSelectAnimationsHelper.ScheduleAssuredStopped(
					() =>
					{
						if (ClosesClosestFragmentOnPurchase)
							Fragment.FindClosestFragmentFor(Owner).RemoveFromActivity();
						QuestManager.Instance.PurchaseQuest(currentQuestItem.Type);
					},
					true
				);
				return;
			}
			else
			{
				QuestManager.Instance.PurchaseQuest(currentQuestItem.Type);
			}
		}
		/// <summary>
		/// Click handler of the details widget. Loads DetailsFragmentPath, hands this quest's id to
		/// the loaded fragment's own QuestItemComponent if it has one, and adds the fragment to the
		/// current activity as independent, with Owner passed to AddFragment.
		/// </summary>
		void ShowQuestDetails()
		{
			var detailsFragment = WidgetExtensions.LoadOrDefault<Fragment>(DetailsFragmentPath, null);
			if (detailsFragment == null)
				return;
			var questItemComponent = detailsFragment.Components.Get<QuestItemComponent>();
			questItemComponent?.SetCurrentQuestTypeId(currentQuestTypeId);
			ActivityManager.Instance.GetActivity().AddFragment(
				detailsFragment,
				Activity.AddMode.Normal,
				Fragment.BehaviourType.Independent,
				Owner
			);
		}
		/// <summary>
		/// The second entity is handled first. A QuestItem there stores its id and requests a
		/// refill. An entity that is not a QuestItem leaves the current id unchanged.
		/// </summary>
		void IListEntityComponent.ProvideEntity(IListEntity entity, bool animated, IListEntityComponent.EntityAction action, IListEntity anotherEntity)
		{
			if (anotherEntity is QuestItem anotherQuestItem)
			{
				anotherQuestTypeId = anotherQuestItem.Type.Id;
				fillStateHelper.ModelChanged(null);
			}
			if (!(entity is QuestItem currentQuestItem))
				return;
			SetCurrentQuestTypeId(currentQuestItem.Type.Id);
		}
		/// <summary>
		/// Also called on the details fragment's component from ShowQuestDetails. Each call
		/// restarts filling with the Entity flag.
		/// </summary>
		void SetCurrentQuestTypeId(string questId)
		{
			currentQuestTypeId = questId;
			fillStateHelper.Start(Flags.Entity);
		}
		void CtorPartial()
		{
			// Creates the fill driver that calls FillStateInner; the meaning of its two bool
			// arguments is defined by FillStateHelper.
			fillStateHelper = new FillStateHelper<Flags>(true, false, FillStateInner);
			// Attaches PurchaseQuest to Clicked and detaches it again through the two delegates
			// given to Resetup.
			purchaseWidgetReferenceHelper.Resetup(
				widget => widget.Clicked += PurchaseQuest,
				widget => widget.Clicked -= PurchaseQuest,
				null
			);
			showDetailsWidgetReferenceHelper.Resetup(
				widget => widget.Clicked += ShowQuestDetails,
				widget => widget.Clicked -= ShowQuestDetails,
				null
			);
			// Every data reference reports through ModelChangedForSubscription, so retargeting any
			// of them requests a refill of the current quest.
			costReferenceHelper.Resetup(null, null, fillStateHelper.ModelChangedForSubscription);
			phaseIndexReferenceHelper.Resetup(null, null, fillStateHelper.ModelChangedForSubscription);
			phasesCountReferenceHelper.Resetup(null, null, fillStateHelper.ModelChangedForSubscription);
			titleTextReferenceHelper.Resetup(null, null, fillStateHelper.ModelChangedForSubscription);
			tempTitleTextReferenceHelper.Resetup(null, null, fillStateHelper.ModelChangedForSubscription);
			tempDescriptionTextReferenceHelper.Resetup(null, null, fillStateHelper.ModelChangedForSubscription);
			iconImageReferenceHelper.Resetup(null, null, fillStateHelper.ModelChangedForSubscription);
			tempIconImageReferenceHelper.Resetup(null, null, fillStateHelper.ModelChangedForSubscription);
			rightGroupReferenceHelper.Resetup(null, null, fillStateHelper.ModelChangedForSubscription);
			descriptionReferenceHelper.Resetup(null, null, fillStateHelper.ModelChangedForSubscription);
			emotionAcceptorReferenceHelper.Resetup(null, null, fillStateHelper.ModelChangedForSubscription);
		}
		protected override void OnOwnerChanged(Node oldOwner)
		{
			base.OnOwnerChanged(oldOwner);
			// Both animation helpers are given the new owner, because their animations are looked
			// up on the owner node.
			purchasingSelectAnimationsHelper.OnOwnerChanged(Owner);
			purchasedSelectAnimationsHelper.OnOwnerChanged(Owner);
		}
		/// <summary>
		/// Edits that are not external are never locked. External edits are locked only for the
		/// names listed. Others, such as DetailsFragmentPath, FixesAsLastWatchedQuestDate and
		/// TempDescriptionTextReference, remain editable.
		/// </summary>
		bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
		{
			if (!isExternal)
				return false;
			return propertyName switch
			{
				nameof(PurchasingAnimationId) or
				nameof(PurchaseMarkerId) or
				nameof(PurchasedAnimationId) or
				nameof(NotPurchasedMarkerId) or
				nameof(PurchasedMarkerId) or
				nameof(CostReference) or
				nameof(PhaseIndexReference) or
				nameof(PhasesCountReference) or
				nameof(PurchaseWidgetReference) or
				nameof(ShowDetailsWidgetReference) or
				nameof(TitleTextReference) or
				nameof(TempTitleTextReference) or
				nameof(IconImageReference) or
				nameof(TempIconImageReference) or
				nameof(RightGroupReference) or
				nameof(ClosesClosestFragmentOnPurchase) or
				nameof(MarksFinishedQuestAsWatched) or
				nameof(DescriptionReference) or
				nameof(EmotionAcceptorReference) => true,
				_ => false
			};
		}

	}
}
