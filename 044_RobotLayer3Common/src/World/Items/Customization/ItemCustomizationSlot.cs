/*
 * A selectable slot that shows one ItemSkin together with a price bubble. Create loads the slot
 * scene and then sets the skin and the mode. Each setter, including SetSelected, ignores an
 * unchanged value and otherwise calls FillState. FillState replays the bubble-mode animation and
 * runs the select or deselect animation between its paired events. It then writes the skin's name,
 * cost and thumbnail into the referenced widgets. Clicking a referenced button widget selects the
 * slot; the only path to deselection is assigning IsSelected = false. The animation and marker
 * properties are serialized Tangerine settings, locked when edited externally.
 */
namespace Robot.Layer3.Common.World.Items.Customization {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Cyvinix.Core1.Common.CitronLifeCycle;
	using Cyvinix.Core1.Common.Extensions;
	using Cyvinix.Core1.Common.Utils;
	using Lime;
	using Yuzu;
	using Widget = Lime.Widget;

	public class ItemCustomizationSlot: CitronBaseFrame, ICustomizationSlot, IPropertyLocker {
		/// <summary>
		/// These events fire from FillState on every call, not only on selection changes. A new
		/// skin or mode therefore also raises Selecting/Selected or Deselecting/Deselected again.
		/// </summary>
		public event SlotSelectionHandler Selecting;
		public event SlotSelectionHandler Selected;
		public event SlotSelectionHandler Deselecting;
		public event SlotSelectionHandler Deselected;
		/// <summary>
		/// The scene that Create loads to build a new slot.
		/// </summary>
		private const string ScenePath = "Group_World/Group_GUI/Assets_ItemCustomization/Scenes/CustomizationSlot";

		/// <summary>
		/// Chooses which bubble animation FillState plays: ModeFree, ModeBuy or ModeOwn.
		/// </summary>
		public enum BubbleMode {
			/// <summary>
			/// Бесплатный.
			/// </summary>
			Free,
			/// <summary>
			/// Купленный тоже считаются покупкой, так как вернувшись назад до покупки,
			/// без обновления слотов настроки у них были бы открыты.
			/// </summary>
			Buy,
			Own,
		}

		/// <summary>
		/// The current state. The skin, mode and selection fields are changed only through SetSkin,
		/// SetMode and SetSelected, so any change refreshes the visuals through FillState.
		/// </summary>
		private ItemSkin skin;
		private BubbleMode bubbleMode;
		private bool isSelected;

		#region Properties in Tangerine
		/// <summary>
		/// The button references. CtorPartial subscribes TriggerClick on these widgets, so a click
		/// selects the slot.
		/// </summary>
		private readonly LimeReferenceHelper<Widget> buttonWidgetReferenceHelper;

		/// <summary>
		/// Ссылка на виджет выбирающий скин.
		/// Link to widget choosing skin.
		/// </summary>
		[TangerineStaticProperty]
		[TangerineTooltip("Ссылка на виджет выбирающий скин.\nLink to widget choosing skin.")]
		[YuzuMember]
		public LimeReferenceHelper<Widget> ButtonWidgetReference {
			// The setter copies the value into the existing readonly helper through SyncSetWith
			// instead of replacing it. This keeps the callbacks installed by CtorPartial on that
			// instance.
			get => buttonWidgetReferenceHelper;
			[Obsolete("Yuzu Only")]
			set => buttonWidgetReferenceHelper.SyncSetWith(value);
		}

		private readonly LimeReferenceHelper<Image> imageWidgetReferenceHelper;

		/// <summary>
		/// Ссылка на изображение скина.
		/// Link to skin image.
		/// </summary>
		[TangerineStaticProperty]
		[TangerineTooltip("Ссылка на изображение скина.\nLink to skin image.")]
		[YuzuMember]
		public LimeReferenceHelper<Image> ImageWidgetReference {
			get => imageWidgetReferenceHelper;
			[Obsolete("Yuzu Only")]
			set => imageWidgetReferenceHelper.SyncSetWith(value);
		}

		private readonly LimeReferenceHelper<ITextAcceptor> bubbleSkinNameWidgetReferenceHelper;

		/// <summary>
		/// Ссылка на ITextAcceptor названия скина.
		/// Link to ITextAcceptor skin name.
		/// </summary>
		[TangerineStaticProperty]
		[TangerineTooltip("Ссылка на ITextAcceptor названия скина.\nLink to ITextAcceptor skin name.")]
		[YuzuMember]
		public LimeReferenceHelper<ITextAcceptor> BubbleSkinNameWidgetReference {
			get => bubbleSkinNameWidgetReferenceHelper;
			[Obsolete("Yuzu Only")]
			set => bubbleSkinNameWidgetReferenceHelper.SyncSetWith(value);
		}

		/// <summary>
		/// Receives Skin.Cost converted to double in FillState.
		/// </summary>
		private readonly LimeReferenceHelper<INumberAcceptor> bubbleSkinCostWidgetReferenceHelper;

		/// <summary>
		/// Ссылка на INumberAcceptor изображение скина.
		/// Link to INumberAcceptor skin image.
		/// </summary>
		[TangerineStaticProperty]
		[TangerineTooltip("Ссылка на INumberAcceptor изображение скина.\nLink to INumberAcceptor skin image.")]
		[YuzuMember]
		public LimeReferenceHelper<INumberAcceptor> BubbleSkinCostWidgetReference {
			get => bubbleSkinCostWidgetReferenceHelper;
			[Obsolete("Yuzu Only")]
			set => bubbleSkinCostWidgetReferenceHelper.SyncSetWith(value);
		}

		/// <summary>
		/// Drives the Select and Deselect markers within the animation chosen by AnimationId.
		/// </summary>
		private readonly SelectAnimationsHelper<AnimationEnum> animationsHelper;

		[YuzuMember]
		[TangerineGroup("Animations")]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListEnabledAnimationIds))]
		[Obsolete("Yuzu Only")]
		public string AnimationId {
			get => animationsHelper.DisplayAnimationId;
			set => animationsHelper.DisplayAnimationId = value;
		}

		/// <summary>
		/// Drives the ModeFree, ModeBuy and ModeOwn markers within the animation chosen by
		/// AnimationBubbleId.
		/// </summary>
		private readonly SelectAnimationsHelper<BubbleAnimationEnum> bubbleAnimationsHelper;

		[YuzuMember]
		[TangerineGroup("AnimationsBubble")]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListEnabledAnimationBubblesIds))]
		[Obsolete("Yuzu Only")]
		public string AnimationBubbleId {
			get => bubbleAnimationsHelper.DisplayAnimationId;
			set => bubbleAnimationsHelper.DisplayAnimationId = value;
		}

		private enum AnimationEnum {
			Select,
			Deselect,
		}

		private enum BubbleAnimationEnum {
			ModeFree,
			ModeBuy,
			ModeOwn,
		}

		[YuzuMember]
		[TangerineGroup("Animations")]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListEnabledMarkerIds))]
		[Obsolete("Yuzu Only")]
		public string SelectMarkerId {
			get => animationsHelper.GetMarkerId(AnimationEnum.Select);
			set => animationsHelper.SetMarkerId(AnimationEnum.Select, value);
		}

		[YuzuMember]
		[TangerineGroup("Animations")]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListEnabledMarkerIds))]
		[Obsolete("Yuzu Only")]
		public string DeselectMarkerId {
			get => animationsHelper.GetMarkerId(AnimationEnum.Deselect);
			set => animationsHelper.SetMarkerId(AnimationEnum.Deselect, value);
		}

		[YuzuMember]
		[TangerineGroup("AnimationsBubble")]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListEnabledBubblesMarkerIds))]
		[Obsolete("Yuzu Only")]
		public string ModeBuyMarkerId {
			get => bubbleAnimationsHelper.GetMarkerId(BubbleAnimationEnum.ModeBuy);
			set => bubbleAnimationsHelper.SetMarkerId(BubbleAnimationEnum.ModeBuy, value);
		}

		[YuzuMember]
		[TangerineGroup("AnimationsBubble")]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListEnabledBubblesMarkerIds))]
		[Obsolete("Yuzu Only")]
		public string ModeFreeMarkerId {
			get => bubbleAnimationsHelper.GetMarkerId(BubbleAnimationEnum.ModeFree);
			set => bubbleAnimationsHelper.SetMarkerId(BubbleAnimationEnum.ModeFree, value);
		}

		[YuzuMember]
		[TangerineGroup("AnimationsBubble")]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListEnabledBubblesMarkerIds))]
		[Obsolete("Yuzu Only")]
		public string ModeOwnMarkerId {
			get => bubbleAnimationsHelper.GetMarkerId(BubbleAnimationEnum.ModeOwn);
			set => bubbleAnimationsHelper.SetMarkerId(BubbleAnimationEnum.ModeOwn, value);
		}



		[Obsolete("Tan Only", true)]
		public IEnumerable<(string DisplayText, object Value)> TangerineListEnabledAnimationIds() {
			return animationsHelper.TangerineListAnimationIds();
		}

		[Obsolete("Tan Only", true)]
		public IEnumerable<(string DisplayText, object Value)> TangerineListEnabledMarkerIds() {
			return animationsHelper.TangerineListMarkerIds(includeEmptyMarker: false);
		}

		[Obsolete("Tan Only", true)]
		public IEnumerable<(string DisplayText, object Value)> TangerineListEnabledAnimationBubblesIds() {
			return bubbleAnimationsHelper.TangerineListAnimationIds();
		}

		[Obsolete("Tan Only", true)]
		public IEnumerable<(string DisplayText, object Value)> TangerineListEnabledBubblesMarkerIds() {
			return bubbleAnimationsHelper.TangerineListMarkerIds(includeEmptyMarker: false);
		}


		/// <summary>
		/// Only external edits are locked, and only Size plus the animation and marker ids listed
		/// here; internal edits of any property are allowed.
		/// </summary>
		bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal) {
			if (!isExternal) {
				return false;
			}
			switch (propertyName) {
				case nameof(Size):
				case nameof(AnimationId):
				case nameof(AnimationBubbleId):
				case nameof(SelectMarkerId):
				case nameof(DeselectMarkerId):
				case nameof(ModeBuyMarkerId):
				case nameof(ModeFreeMarkerId):
				case nameof(ModeOwnMarkerId):
					return true;
				default:
					return false;
			}
		}
		#endregion

		/// <summary>
		/// The setter goes through SetSelected, so assigning the current value neither runs
		/// animations nor raises events.
		/// </summary>
		public bool IsSelected {
			get {
				return isSelected;
			}
			set {
				SetSelected(value);
			}
		}

		public ItemSkin Skin {
			get {
				return skin;
			}
		}

		/// <summary>
		/// An unchanged mode is ignored; otherwise FillState re-runs the whole refresh, including
		/// the selection animation and events.
		/// </summary>
		private void SetMode(BubbleMode value) {
			if (bubbleMode == value) {
				return;
			}
			bubbleMode = value;
			FillState();
		}

		private void SetSelected(bool value) {
			if (isSelected == value) {
				return;
			}
			isSelected = value;
			FillState();
		}

		private void SetSkin(ItemSkin value) {
			if (skin == value) {
				return;
			}
			skin = value;
			FillState();
		}

		/// <summary>
		/// The order is: bubble animation first, then the selection animation with its events, then
		/// the skin data. A null skin stops the refresh after the animations.
		/// </summary>
		private void FillState() {
			switch (bubbleMode) {
				case BubbleMode.Free:
					bubbleAnimationsHelper.TryRunAnimation(BubbleAnimationEnum.ModeFree);
					break;
				case BubbleMode.Buy:
					bubbleAnimationsHelper.TryRunAnimation(BubbleAnimationEnum.ModeBuy);
					break;
				case BubbleMode.Own:
					bubbleAnimationsHelper.TryRunAnimation(BubbleAnimationEnum.ModeOwn);
					break;
				default:
					// Reached only for a BubbleMode value outside the three named members.
					throw new Lime.Exception($"Unknown mode ({bubbleMode})");
			}

			// Each branch raises the "-ing" event before its animation starts and the "-ed" event
			// after it.
			if (IsSelected) {
				Selecting?.Invoke(this);
				animationsHelper.TryRunAnimation(AnimationEnum.Select);
				// Иначе SelectMarker не отработает.
				IsSelected = true;
				Selected?.Invoke(this);
			}
			else {
				Deselecting?.Invoke(this);
				animationsHelper.TryRunAnimation(AnimationEnum.Deselect);
				// Иначе DeselectMarker не отработает.
				IsSelected = false;
				Deselected?.Invoke(this);
			}

			// With no skin, the animations and events still run, but the name, cost and image
			// widgets keep whatever they showed before.
			if (skin == null) {
				return;
			}
			foreach (var textAcceptor in bubbleSkinNameWidgetReferenceHelper.EnumerateReferencedInstances()) {
				textAcceptor.Text = Skin.Name;
			}

			// Converted once and shared by every referenced number acceptor.
			var cost = (double)Skin.Cost;
			foreach (var textAcceptor in bubbleSkinCostWidgetReferenceHelper.EnumerateReferencedInstances()) {
				textAcceptor.Number = cost;
			}

			foreach (var imageWidget in imageWidgetReferenceHelper.EnumerateReferencedInstances()) {
				// Each referenced image gets its own SerializableTexture built from the skin
				// thumbnail.
				imageWidget.Texture = new SerializableTexture(Skin.Thumbnail);
			}
		}

		/// <summary>
		/// The helpers must exist before CtorPartial installs their callbacks. Select and Deselect
		/// live in the "Default" animation, and the bubble modes live in "Mode".
		/// </summary>
		public ItemCustomizationSlot() {
			buttonWidgetReferenceHelper = new LimeReferenceHelper<Widget>(this);
			imageWidgetReferenceHelper = new LimeReferenceHelper<Image>(this);
			bubbleSkinNameWidgetReferenceHelper = new LimeReferenceHelper<ITextAcceptor>(this);
			bubbleSkinCostWidgetReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(this);
			animationsHelper = new SelectAnimationsHelper<AnimationEnum>(this, (AnimationEnum.Select, "Select"), (AnimationEnum.Deselect, "Deselect")) {
				DisplayAnimationId = "Default"
			};
			bubbleAnimationsHelper = new SelectAnimationsHelper<BubbleAnimationEnum>(this, (BubbleAnimationEnum.ModeFree, "ModeFree"), (BubbleAnimationEnum.ModeBuy, "ModeBuy"), (BubbleAnimationEnum.ModeOwn, "ModeOwn")) {
				DisplayAnimationId = "Mode",
			};
			CtorPartial();
		}

		/// <summary>
		/// The skin is set before the mode, and each one runs FillState only if it differs from the
		/// fresh slot's state. For example, Create(skin, BubbleMode.Free) runs FillState once, from
		/// SetSkin, because Free is already the default mode. Create(null, BubbleMode.Free) never
		/// runs it.
		/// </summary>
		public static ItemCustomizationSlot Create(ItemSkin itemSkin, BubbleMode mode) {
			var instance = Load<ItemCustomizationSlot>(ScenePath, null, false);
			instance.SetSkin(itemSkin);
			instance.SetMode(mode);
			return instance;
		}

		/// <summary>
		/// Button widgets get TriggerClick added and removed through the first two callbacks. The
		/// name, cost and image helpers are given FillState as their third callback, so the skin
		/// data is written through FillState whenever those helpers invoke it.
		/// </summary>
		private void CtorPartial() {
			buttonWidgetReferenceHelper.Resetup(
				widget => widget.Clicked += TriggerClick, 
				widget => widget.Clicked -= TriggerClick);

			bubbleSkinNameWidgetReferenceHelper.Resetup(null, null, FillState);
			bubbleSkinCostWidgetReferenceHelper.Resetup(null, null, FillState);

			imageWidgetReferenceHelper.Resetup(
				null, null, FillState);
		}

		/// <summary>
		/// Repeated clicks on an already selected slot do nothing, because SetSelected ignores an
		/// equal value.
		/// </summary>
		void TriggerClick() {
			SetSelected(true);
		}
	}
}
