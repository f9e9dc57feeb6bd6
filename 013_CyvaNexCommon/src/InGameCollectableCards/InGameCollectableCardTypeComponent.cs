/*
 * Shows one collectable card's name, context text, description and animation marker in referenced
 * text acceptors, and opens a details fragment when the referenced widget is clicked. The card id
 * comes from the serialized CardId or a runtime override, which is set directly or through
 * ProvideEntity from a list item; RealCardId prefers the override. A FillStateHelper is started
 * and stopped per Condition by the owner and card-id hooks. Its FillState callback reads the card
 * from InGameCollectableCardsManager and writes the acceptors, while StartState and CleanState
 * subscribe to and release the manager's Changed event. Changed is notified after every fill.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.EntitiesLists;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Lime;
using Yuzu;
using InGameCollectableCardsManagerItem = CyvaNex.Common.InGameCollectableCards.InGameCollectableCardsManager.Item;

namespace CyvaNex.Common.InGameCollectableCards
{
	[TangerineRegisterComponent]
	[TangerineMenuPath ("In Game Collectable Cards/")]
	[TangerineTooltip ("Компонент, отображающий всю информацию о InGameCollectableCardType, принимая только CardId.\n\nThe component that displays all information about the InGameCollectableCardType, accepting only the CardId.")]
	public class InGameCollectableCardTypeComponent : CitronComponent<InGameCollectableCardTypeComponent>, IListEntityComponent, IPropertyLocker
	{
		/// <summary>
		/// Started and stopped per Condition by OnInGameOwnerChanged and CheckCardId. It is built
		/// with FillState, StartState and CleanState as its callbacks, and ModelChanged or
		/// ModelChangedForSubscription requests a refill.
		/// </summary>
		FillStateHelper<Condition> fillStateHelper;
		/// <summary>
		/// Filled by StartState and released by CleanState.
		/// </summary>
		ISubscription managerSubscription;

		enum Condition
		{
			OnInGame,
			OnCardId,
		}

		public SubscriptionHelper Changed { get; private set; }

		string runtimeCardId;
		/// <summary>
		/// Write-only. The inequality guard skips work when the same id arrives again. CheckCardId
		/// runs before ModelChanged so the OnCardId condition already matches the new id when the
		/// refill is requested.
		/// </summary>
		public string RuntimeCardId
		{
			set {
				if (runtimeCardId != value) {
					runtimeCardId = value;
					CheckCardId();
					fillStateHelper.ModelChanged (null, false);
				}
			}
		}

		/// <summary>
		/// The runtime id wins even when CardId is set: CardId "a" with runtime id "b" gives "b".
		/// The result is null only when both are null. A runtime empty string still overrides
		/// CardId, starts OnCardId, and then makes FillState return early.
		/// </summary>
		public string RealCardId => runtimeCardId ?? CardId;

		string cardId;
		[YuzuMember]
		[TangerineTooltip ("Идентификатор InGameCollectableCard.\n\nId of the InGameCollectableCard.")]
		public string CardId
		{
			get { return cardId; }
			[Obsolete ("Yuzu Only")]
			set { SetAnimatedField (ref cardId, value); }
		}

		string detailsFragmentPath;
		[YuzuMember]
		[TangerineTooltip ("Путь до сцены для отображения детализированной информации InGameCollectableCard.\n\nThe path to the scene to display detailed information of the InGameCollectableCard.")]
		public string DetailsFragmentPath
		{
			get { return detailsFragmentPath; }
			[Obsolete ("Yuzu Only")]
			set { detailsFragmentPath = value; }
		}

		/// <summary>
		/// Starts empty, so GetTextDataByContext directly picks the card's empty-key text unless a
		/// context is set.
		/// </summary>
		string textDataContext = string.Empty;
		[YuzuMember]
		[TangerineTooltip ("Контекст текстовых данных.\n\nContext of the text data.")]
		public string TextDataContext
		{
			get { return textDataContext; }
			[Obsolete ("Yuzu Only")]
			set { SetAnimatedField (ref textDataContext, value); }
		}

		readonly LimeReferenceHelper<ITextAcceptor> nameReferenceHelper;
		[YuzuMember]
		[Obsolete ("Yuzu Only")]
		[TangerineTooltip ("Lime-ссылка на TextAcceptor, отображающий название InGameCollectableCard.\n\nLime-reference to the TextAcceptor displaying the name of the InGameCollectableCard.")]
		public LimeReferenceHelper<ITextAcceptor> NameReference
		{
			get { return nameReferenceHelper; }
			set { nameReferenceHelper.SyncSetWith (value); }
		}

		readonly LimeReferenceHelper<ITextAcceptor> textDataReferenceHelper;
		[YuzuMember]
		[Obsolete ("Yuzu Only")]
		[TangerineTooltip ("Lime-ссылка на TextAcceptor, принимающий текстовые данные InGameCollectableCard.\n\nLime-reference to the TextAcceptor accepts text data of the InGameCollectableCard.")]
		public LimeReferenceHelper<ITextAcceptor> TextDataReference
		{
			get { return textDataReferenceHelper; }
			set { textDataReferenceHelper.SyncSetWith (value); }
		}

		readonly LimeReferenceHelper<ITextAcceptor> descriptionReferenceHelper;
		[YuzuMember]
		[Obsolete ("Yuzu Only")]
		[TangerineTooltip ("Lime-ссылка на TextAcceptor, отображающий описание InGameCollectableCard.\n\nLime-reference to the TextAcceptor displaying the description of the InGameCollectableCard.")]
		public LimeReferenceHelper<ITextAcceptor> DescriptionReference
		{
			get { return descriptionReferenceHelper; }
			set { descriptionReferenceHelper.SyncSetWith (value); }
		}

		readonly LimeReferenceHelper<ITextAcceptor> animationMarkerAcceptorReferenceHelper;
		[YuzuMember]
		[Obsolete ("Yuzu Only")]
		[TangerineTooltip ("Lime-ссылка на TextAcceptor, принимающий маркер анимации InGameCollectableCard.\n\nLime-reference to the TextAcceptor accepts animation marker of the InGameCollectableCard.")]
		public LimeReferenceHelper<ITextAcceptor> AnimationMarkerAcceptorReference
		{
			get { return animationMarkerAcceptorReferenceHelper; }
			set { animationMarkerAcceptorReferenceHelper.SyncSetWith (value); }
		}

		readonly LimeReferenceHelper<Widget> onClickWidgetReferenceHelper;
		[YuzuMember]
		[Obsolete ("Yuzu Only")]
		[TangerineTooltip ("Виджет, по клику на который открывается фрагмент деталей.\n\nWidget, by clicking on which the details fragment opens.")]
		public LimeReferenceHelper<Widget> OnClickWidgetReference
		{
			get { return onClickWidgetReferenceHelper; }
			set { onClickWidgetReferenceHelper.SyncSetWith (value); }
		}

		/// <summary>
		/// On by default, so every fill of a known card marks it opened unless this is turned off.
		/// </summary>
		bool markAsOpened = true;
		[YuzuMember]
		[TangerineTooltip ("Помечать ли InGameCollectableCard как открытую при открытии сцены с компонентом.\n\nWhether to mark InGameCollectableCard as open when opening a scene with a component.")]
		public bool MarkAsOpened
		{
			get { return markAsOpened; }
			[Obsolete ("Yuzu Only")]
			set { SetAnimatedField (ref markAsOpened, value); }
		}

		/// <summary>
		/// Each consumer is told the card id, in list order, before the details fragment is added.
		/// </summary>
		List<IEventsConsumer> eventsConsumers = new List<IEventsConsumer>();
		[YuzuMember]
		[TangerineTooltip ("Аналитические события которые может отправить компонент.\n\nAnalytical events that a component can send.")]
		public List<IEventsConsumer> EventsConsumers
		{
			get { return eventsConsumers; }
			[Obsolete ("Yuzu Only")]
			set { eventsConsumers = value; }
		}

		public InGameCollectableCardTypeComponent()
			: base()
		{
			// Default reference targets differ per acceptor (a named node, or a component on the
			// owner), so scenes that follow these names need no manual wiring.
			nameReferenceHelper = new LimeReferenceHelper<ITextAcceptor> (this, "Name", ReferenceTargetPathTypeEnum.Relative, false, true);
			textDataReferenceHelper = new LimeReferenceHelper<ITextAcceptor> (this, "Content", ReferenceTargetPathTypeEnum.Relative, false, true);
			descriptionReferenceHelper = new LimeReferenceHelper<ITextAcceptor> (this, "", ReferenceTargetPathTypeEnum.Owner, false, true, "DescriptionAcceptor");
			animationMarkerAcceptorReferenceHelper = new LimeReferenceHelper<ITextAcceptor> (this, "", ReferenceTargetPathTypeEnum.Owner, false, true, "MarkerAcceptor");
			onClickWidgetReferenceHelper = new LimeReferenceHelper<Widget> (this, "Button", ReferenceTargetPathTypeEnum.Relative, false, false, null);
			CtorPartial();
		}

		/// <summary>
		/// Only external requests can be locked, and only for the five reference properties. Any
		/// other property, and every internal request, reports unlocked.
		/// </summary>
		bool IPropertyLocker.IsPropertyLocked (string propertyName, bool isExternal)
		{
			if (isExternal) {
				switch (propertyName) {
				case nameof(NameReference):
				case nameof(TextDataReference):
				case nameof(OnClickWidgetReference):
				case nameof(AnimationMarkerAcceptorReference):
				case nameof(DescriptionReference):
					return true;
				}
			}
			return false;
		}

		protected override void OnBuilt ()
		{
			base.OnBuilt ();
			// Runs after loading so a serialized CardId starts the OnCardId condition.
			CheckCardId();
		}

		protected override void OnInGameOwnerChanged ()
		{
			base.OnInGameOwnerChanged ();
			// OnInGame is started only while an owner exists and is in game; losing either stops
			// it.
			if (Owner != null && IsInGamePattern.IsInGame (Owner)) {
				fillStateHelper.Start (Condition.OnInGame);
			} else {
				fillStateHelper.Stop (Condition.OnInGame);
			}
		}

		protected override void OnAnimated ()
		{
			base.OnAnimated ();
			// The card id and the context or marking flags can differ after animation, so the
			// condition is re-checked and a refill is requested.
			CheckCardId();
			fillStateHelper.ModelChanged (null, false);
		}

		/// <summary>
		/// Order matters: fillStateHelper must exist before the reference helpers receive
		/// fillStateHelper.ModelChangedForSubscription, or dereferencing the null field would throw
		/// NullReferenceException. The two click lambdas add and remove OnCardButtonClicked on
		/// whatever widget the reference resolves to.
		/// </summary>
		void CtorPartial ()
		{
			onClickWidgetReferenceHelper.Resetup (
				widget => widget.Clicked += OnCardButtonClicked,
				widget => widget.Clicked -= OnCardButtonClicked);
			Changed = new BasicSubscriptionHelper (nameof (InGameCollectableCardTypeComponent), 64);
			fillStateHelper = new FillStateHelper<Condition> (true, false, FillState, StartState, CleanState);
			// When a referenced acceptor changes, a refill is requested so the new target gets the
			// card's text.
			nameReferenceHelper.Resetup (null, null, fillStateHelper.ModelChangedForSubscription);
			textDataReferenceHelper.Resetup (null, null, fillStateHelper.ModelChangedForSubscription);
			descriptionReferenceHelper.Resetup (null, null, fillStateHelper.ModelChangedForSubscription);
			animationMarkerAcceptorReferenceHelper.Resetup (null, null, fillStateHelper.ModelChangedForSubscription);
		}

		/// <summary>
		/// Does nothing if the path is empty, the fragment fails to load, or it lacks this
		/// component type. Otherwise the new fragment's component receives this card's RealCardId
		/// before the fragment is added, so it fills with the same card. The fragment is loaded
		/// anew on each click.
		/// </summary>
		void OnCardButtonClicked ()
		{
			if (!string.IsNullOrEmpty (DetailsFragmentPath)) {
				var fragment = DetailsFragmentPath.LoadOrDefault<Fragment> ();
				var inGameCollectableCardComponent = fragment?.Components.Get<InGameCollectableCardTypeComponent>();
				if (inGameCollectableCardComponent == null) {
					return;
				}
				inGameCollectableCardComponent.RuntimeCardId = RealCardId;
				foreach (var consumer in EventsConsumers) {
					consumer.OnButtonClicked (RealCardId);
				}
				// Added as an independent fragment, the current screen stays beneath the details
				// view.
				ActivityManager.Instance.GetActivity().AddFragment (fragment, Activity.AddMode.Normal, Fragment.BehaviourType.Independent, Owner);
			}
		}

		void FillState (bool animated)
		{
			// With no id, the acceptors keep whatever text they had.
			if (string.IsNullOrEmpty (RealCardId)) {
				return;
			}
			InGameCollectableCardsManagerItem item = InGameCollectableCardsManager.Instance.GetItem (RealCardId);
			// An id missing from the manager still shows a name: "c7" becomes Unknown "c7". The
			// text, description and marker become null, and those nulls are written to their
			// acceptors.
			string name = (item != null) ? item.Type.Name : ("Unknown \"" + RealCardId + "\"");
			string textData = item?.Type.GetTextDataByContext(TextDataContext);
			string description = item?.Type.Description;
			string animationMarkerId = item?.Type.AnimationMarkerId;
			if (MarkAsOpened) {
				// Runs on every fill, not just the first, whenever the card is known.
				item?.MarkAsOpened();
			}
			foreach (var acceptor in nameReferenceHelper.EnumerateReferencedInstances()) {
				acceptor.Text = name;
			}
			foreach (var acceptor in textDataReferenceHelper.EnumerateReferencedInstances()) {
				acceptor.Text = textData;
			}
			foreach (var acceptor in descriptionReferenceHelper.EnumerateReferencedInstances()) {
				acceptor.Text = description;
			}
			foreach (var acceptor in animationMarkerAcceptorReferenceHelper.EnumerateReferencedInstances()) {
				acceptor.Text = animationMarkerId;
			}
			// Fires after all acceptors are written, including for an unknown card.
			Changed.Notify ();
		}

		void CleanState ()
		{
			managerSubscription?.Unsubscribe ();
		}

		void StartState ()
		{
			// Each change in the manager requests a refill, so opened or updated cards redraw.
			InGameCollectableCardsManager.Instance.Changed.Subscribe (ref managerSubscription, null, fillStateHelper.ModelChangedForSubscription);
		}

		/// <summary>
		/// The IsStartedBy checks keep Start and Stop from being repeated for the same state. Only
		/// a null RealCardId stops the condition; an empty one keeps it started.
		/// </summary>
		void CheckCardId ()
		{
			if (RealCardId != null) {
				if (!fillStateHelper.IsStartedBy (Condition.OnCardId)) {
					fillStateHelper.Start (Condition.OnCardId);
				}
			} else {
				if (fillStateHelper.IsStartedBy (Condition.OnCardId)) {
					fillStateHelper.Stop (Condition.OnCardId);
				}
			}
		}

		void IListEntityComponent.ProvideEntity (IListEntity entity, bool animated, IListEntityComponent.EntityAction action, IListEntity anotherEntity)
		{
			// Entities of any other type are ignored, and RuntimeCardId keeps its previous value.
			// The action and anotherEntity arguments are not used.
			if (entity is InGameCollectableCardsManagerItem item) {
				RuntimeCardId = item.Type.Id;
			}
		}

		public interface IEventsConsumer
		{
			/// <summary>
			/// Receives the RealCardId of the card whose details fragment is about to open.
			/// </summary>
			void OnButtonClicked (string cardId);
		}
	}
}
