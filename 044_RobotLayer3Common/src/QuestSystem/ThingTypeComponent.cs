/*
 * Fills an inventory card from quest data for the thing id in effect. It writes the thing's texts
 * into referenced acceptors, runs style and state animations on its owner, and opens a details
 * fragment on button click. Filling goes through a FillStateHelper started under two conditions:
 * one while the owner sits under Game.Root, one while a thing id is set. StartState and CleanState
 * subscribe that helper to QuestManager, so quest changes reach it. A runtime id, set by list
 * entities or by a parent card's button, overrides the serialized ThingId.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.GameSystem;
using Cyvinix.Core1.Common.EntitiesLists;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;
using Action = System.Action;

namespace Robot.Layer3.Common.QuestSystem
{
	[TangerineRegisterComponent]
	[AllowOnlyOneComponent]
	[TangerineMenuPath("Things/")]
	[TangerineTooltip("Компонент необходим для заполнения карточек в инвентаре.\n\nThe component is required to fill in the cards in the inventory.")]
	public class ThingTypeComponent : CitronComponent<ThingTypeComponent>, IPropertyLocker, IListEntityComponent
	{
		/// <summary>
		/// Receives the real thing id each time a click gets as far as opening the details
		/// fragment.
		/// </summary>
		public interface IEventsConsumer
		{
			void OnButtonClicked(string thingId);
		}

		private FillStateHelper<Condition> fillStateHelper;

		/// <summary>
		/// Each value is started and stopped separately through fillStateHelper.
		/// </summary>
		private enum Condition
		{
			OnInGame,
			OnThingId
		}

		/// <summary>
		/// Serialized id, used only while RuntimeThingId is null.
		/// </summary>
		[YuzuMember]
		public string ThingId
		{
			get { return thingId; }
			[Obsolete("Yuzu Only")]
			set { SetAnimatedField(ref thingId, value); }
		}

		/// <summary>
		/// Name of the owner animation in which FillState runs a marker named after the item's
		/// state.
		/// </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		public string AnimationByThingState { get; [Obsolete("Yuzu Only")] set; } = "Mode";

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<ITextAcceptor> ThingNameReference
		{
			get => thingNameReferenceHelper;
			set => thingNameReferenceHelper.SyncSetWith(value);
		}

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<ITextAcceptor> ThingDescriptionReference
		{
			get => thingDescriptionReferenceHelper;
			set => thingDescriptionReferenceHelper.SyncSetWith(value);
		}

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<ITextAcceptor> ThingContentReference
		{
			get => thingContentReferenceHelper;
			set => thingContentReferenceHelper.SyncSetWith(value);
		}

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<Button> ThingButtonReference
		{
			get => thingButtonReferenceHelper;
			set => thingButtonReferenceHelper.SyncSetWith(value);
		}

		[YuzuMember]
		[TangerineTooltip(
			"Lime-ссылка на TextAcceptor, отображающий дополнительное описание ThingType.\n\nLime-reference to the TextAcceptor displaying the additional description of the ThingType.")]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<ITextAcceptor> AdditionalDescriptionReference
		{
			get => additionalDescriptionReferenceHelper;
			set => additionalDescriptionReferenceHelper.SyncSetWith(value);
		}

		[YuzuMember]
		[TangerineTooltip(
			"Lime-ссылка на TextAcceptor, принимающий маркер анимации эмоции ThingType.\n\nLime-reference to the TextAcceptor accepts animation marker of the ThingType.")]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<ITextAcceptor> AnimationMarkerAcceptorReference
		{
			get => animationMarkerAcceptorReferenceHelper;
			set => animationMarkerAcceptorReferenceHelper.SyncSetWith(value);
		}

		/// <summary>
		/// When set, each fill marks the shown item as opened in QuestManager, provided the item
		/// exists.
		/// </summary>
		[YuzuMember]
		[TangerineTooltip(
			"Помечать ли ThingType как открытый при открытии сцены с компонентом.\n\nWhether to mark ThingType as open when opening a scene with a component.")]
		public bool MarkAsOpened
		{
			get => markAsOpened;
			[Obsolete("Yuzu Only")]
			set => SetAnimatedField(ref markAsOpened, value);
		}

		[YuzuMember]
		[TangerineTooltip(
			"Путь до сцены для отображения детализированной информации о ThingType.\n\nThe path to the scene to display detailed information of the ThingType.")]
		public string DetailsFragmentPath { get; [Obsolete("Yuzu Only")] set; }

		/// <summary>
		/// Proxies the style helper's display animation; FillState runs the item's StyleId as a
		/// marker in it.
		/// </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor("ThingListAnimationIds")]
		[TangerineTooltip(
			"В этой анимации будет запущен маркер с идентификатором, совпадающим с названием стиля предмета\nIn this animation, a marker will be launched with an identifier that matches the name of the item's style.")]
		[Obsolete("Yuzu Only")]
		public string StyleAnimationId
		{
			get => selectStyleAnimationsHelper.DisplayAnimationId;
			set => selectStyleAnimationsHelper.DisplayAnimationId = value;
		}

		[YuzuMember]
		[TangerineTooltip("Аналитические события которые может отправить компонент.\n\nAnalytical events that a component can send.")]
		public List<IEventsConsumer> EventsConsumers { get; [Obsolete("Yuzu Only")] set; } = new List<IEventsConsumer>();

		/// <summary>
		/// Write-only override for the id. A changed value re-evaluates the OnThingId condition and
		/// tells the fill helper the model changed; assigning the same value does nothing.
		/// </summary>
		public string RuntimeThingId
		{
			set
			{
				if (runtimeThingId != value)
				{
					runtimeThingId = value;
					CheckThingId();
					fillStateHelper.ModelChanged(null, false);
				}
			}
		}

		/// <summary>
		/// The runtime id wins whenever it is non-null; clearing it to null falls back to the
		/// serialized ThingId.
		/// </summary>
		public string RealThingId => runtimeThingId ?? ThingId;

		private string runtimeThingId;

		private string thingId;
		private readonly LimeReferenceHelper<ITextAcceptor> thingNameReferenceHelper;
		private readonly LimeReferenceHelper<ITextAcceptor> thingDescriptionReferenceHelper;
		private readonly LimeReferenceHelper<ITextAcceptor> thingContentReferenceHelper;
		private readonly LimeReferenceHelper<Button> thingButtonReferenceHelper;
		private readonly LimeReferenceHelper<ITextAcceptor> additionalDescriptionReferenceHelper;
		private readonly LimeReferenceHelper<ITextAcceptor> animationMarkerAcceptorReferenceHelper;
		private readonly SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers> selectStyleAnimationsHelper;
		private bool markAsOpened;

		/// <summary>
		/// All helpers are built before CtorPartial, which creates fillStateHelper and hooks the
		/// button helper. Name, description and content resolve against the owner, the button
		/// through the relative path "Button", and the last two as indexed references.
		/// </summary>
		public ThingTypeComponent()
		{
			selectStyleAnimationsHelper =
				new SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers>(Owner, "Style");
			thingNameReferenceHelper =
				new LimeReferenceHelper<ITextAcceptor>(this, null, ReferenceTargetPathTypeEnum.Owner, false, true, "Name");
			thingDescriptionReferenceHelper =
				new LimeReferenceHelper<ITextAcceptor>(this, null, ReferenceTargetPathTypeEnum.Owner, false, true,
					"Description");
			thingContentReferenceHelper =
				new LimeReferenceHelper<ITextAcceptor>(this, null, ReferenceTargetPathTypeEnum.Owner, false, true, "Content");
			thingButtonReferenceHelper =
				new LimeReferenceHelper<Button>(this, "Button", ReferenceTargetPathTypeEnum.Relative, false, false);
			additionalDescriptionReferenceHelper =
				new LimeReferenceHelper<ITextAcceptor>(this, "", ReferenceTargetPathTypeEnum.Indexed, false, true,
					"");
			animationMarkerAcceptorReferenceHelper = new LimeReferenceHelper<ITextAcceptor>(this, "",
				ReferenceTargetPathTypeEnum.Indexed, false, true, "");
			CtorPartial();
		}

		[Obsolete("Tan Only", true)]
		public IEnumerable<(string, object)> ThingListAnimationIds() => selectStyleAnimationsHelper.TangerineListAnimationIds();

		/// <summary>
		/// Hands the new owner to the style helper, which was first built with whatever Owner was
		/// at construction.
		/// </summary>
		protected override void OnOwnerChanged(Node oldOwner)
		{
			base.OnOwnerChanged(oldOwner);
			selectStyleAnimationsHelper.OnOwnerChanged(Owner);
		}

		protected override void OnBuilt()
		{
			base.OnBuilt();
			CheckThingId();
		}

		/// <summary>
		/// OnInGame is started only when the owner's topmost parent widget is Game.Root; any other
		/// root, or no owner, stops it.
		/// </summary>
		protected override void OnInGameOwnerChanged()
		{
			base.OnInGameOwnerChanged();
			var parent = Owner?.AsWidget?.FindTopmostParentWidget();
			if (parent == Game.Root)
			{
				fillStateHelper.Start(Condition.OnInGame);
			}
			else
			{
				fillStateHelper.Stop(Condition.OnInGame);
			}
		}

		/// <summary>
		/// Animated property changes may alter the id, so the condition is re-checked and the
		/// helper told the model changed.
		/// </summary>
		protected override void OnAnimated()
		{
			base.OnAnimated();
			CheckThingId();
			fillStateHelper.ModelChanged(null, false);
		}

		private void FillState(bool animated)
		{
			// Progress handed to the state animation: 0 for an animated fill, 1 otherwise.
			var jump = animated ? 0.0f : 1.0f;
			
			// An empty id or a missing owner leaves the card untouched.
			if (string.IsNullOrEmpty(RealThingId) || Owner == null)
			{
				return;
			}

			var thingItem = QuestManager.Instance.GetThingItem(RealThingId);

			// An unknown id still fills the texts. The name becomes Unknown "id", description and
			// content become empty, and additional description and marker become null.
			var thingName = thingItem != null ? thingItem.Type.Name : $"Unknown \"{RealThingId}\"";
			var thingDescription = thingItem != null ? thingItem.Type.Description : string.Empty;
			var thingContent = thingItem != null ? thingItem.Type.ViewScenePath : string.Empty;
			var additionalDescription = thingItem?.Type.AdditionalDescription;
			var emotionMarkerId = thingItem?.Type.EmotionMarkerId;
			
			foreach (var thingNameAcceptor in thingNameReferenceHelper.EnumerateReferencedInstances())
			{
				thingNameAcceptor.Text = thingName;
			}

			foreach (var thingDescriptionAcceptor in thingDescriptionReferenceHelper.EnumerateReferencedInstances())
			{
				thingDescriptionAcceptor.Text = thingDescription;
			}

			foreach (var thingContentAcceptor in thingContentReferenceHelper.EnumerateReferencedInstances())
			{
				thingContentAcceptor.Text = thingContent;
			}

			foreach (var additionalDescriptionAcceptor in additionalDescriptionReferenceHelper
				.EnumerateReferencedInstances())
			{
				additionalDescriptionAcceptor.Text = additionalDescription;
			}

			foreach (var animationMarkerAcceptor in animationMarkerAcceptorReferenceHelper
				.EnumerateReferencedInstances())
			{
				animationMarkerAcceptor.Text = emotionMarkerId;
			}
			
			// Re-fetches the item, so for an unknown id nothing is marked.
			if (markAsOpened)
			{
				QuestManager.Instance.GetThingItem(RealThingId)?.MarkAsOpened();
			}
			
			// Animations need the item's type and state, so an unknown id stops here, after the
			// texts are set.
			if (thingItem == null)
			{
				return;
			}

			selectStyleAnimationsHelper.TryRunAnimation(thingItem.Type.StyleId);

			// Always starts the marker named after the state's enum value in
			// AnimationByThingState, even if it is already current.
			Owner.TryRunAnimation(
				thingItem.State.ToString(),
				AnimationByThingState,
				startMode: AnimationExtensions.StartMode.Always,
				progress: jump
			);
		}

		/// <summary>
		/// Must remove exactly the delegate StartState added, or QuestManager keeps calling a
		/// stopped helper.
		/// </summary>
		private void CleanState()
		{
			QuestManager.Instance.Unsubscribe(fillStateHelper.ModelChangedForSubscription);
		}

		/// <summary>
		/// Routes QuestManager change notifications into the fill helper.
		/// </summary>
		private void StartState()
		{
			QuestManager.Instance.Subscribe(fillStateHelper.ModelChangedForSubscription);
		}

		/// <summary>
		/// FillState becomes the helper's fill step, with StartState and CleanState as its
		/// subscribe and unsubscribe. The second lambda removes the click handler that the first
		/// one adds to each referenced button.
		/// </summary>
		private void CtorPartial()
		{
			fillStateHelper = new FillStateHelper<Condition>(
				true, false,
				FillState, StartState, CleanState
			);

			thingButtonReferenceHelper.Resetup(
				button => { button.Clicked += OnThingButtonClicked; },
				button => { button.Clicked -= OnThingButtonClicked; }
			);
		}

		/// <summary>
		/// Proceeds only if the path is set, the fragment loads and it carries its own
		/// ThingTypeComponent; otherwise no consumer hears of the click. The fragment's component
		/// receives this card's real id before consumers run and before the fragment is added, tied
		/// to this owner for closing.
		/// </summary>
		private void OnThingButtonClicked()
		{
			if (string.IsNullOrEmpty(DetailsFragmentPath))
			{
				return;
			}

			var fragment = DetailsFragmentPath.LoadOrDefault<Fragment>();
            var context = fragment?.Components.Get<ThingTypeComponent>();

            if (context == null)
            {
                return;
            }

            context.RuntimeThingId = RealThingId;
            
            foreach (var eventConsumer in EventsConsumers)
            {
                eventConsumer.OnButtonClicked(RealThingId);
            }

            ActivityManager.Instance.GetActivity().AddFragment(fragment, contextToCloseFragmentsWith: Owner);
		}

		/// <summary>
		/// Only ThingItem entities change the id; any other entity leaves the current runtime id in
		/// place.
		/// </summary>
		void IListEntityComponent.ProvideEntity(IListEntity entity, bool animated, IListEntityComponent.EntityAction action,
			IListEntity anotherEntity)
		{
			if (entity is QuestManager.ThingItem thingItem)
			{
				RuntimeThingId = thingItem.Type.Id;
			}
		}

		/// <summary>
		/// Only null stops the OnThingId condition; an empty id keeps it started, and FillState
		/// then returns early. The IsStartedBy checks keep the condition from being started or
		/// stopped twice.
		/// </summary>
		private void CheckThingId()
		{
			if (RealThingId != null)
			{
				if (!fillStateHelper.IsStartedBy(Condition.OnThingId))
				{
					fillStateHelper.Start(Condition.OnThingId);
				}
			}
			else
			{
				if (fillStateHelper.IsStartedBy(Condition.OnThingId))
				{
					fillStateHelper.Stop(Condition.OnThingId);
				}
			}
		}

		/// <summary>
		/// Internal edits are never locked. External edits are locked only for the listed reference
		/// and animation properties, so outside overrides cannot rewire how the card is filled.
		/// </summary>
		bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
		{
			if (!isExternal)
			{
				return false;
			}

			switch (propertyName)
			{
				case nameof(ThingNameReference):
				case nameof(ThingDescriptionReference):
				case nameof(ThingContentReference):
				case nameof(ThingButtonReference):
				case nameof(AdditionalDescriptionReference):
				case nameof(AnimationMarkerAcceptorReference):
				case nameof(StyleAnimationId):
				case nameof(AnimationByThingState):
					return true;
				default:
					return false;
			}
		}
	}
}
