/*
 * A UI frame loaded from a scene, holding skin slots plus apply and cancel widgets that are found
 * through relative references set in the editor. Fragments get it from Create, subscribe to
 * ApplyClicked and CancelClicked, and fill it with ClearSlots and AddSlot. The two click events
 * pass each handler on to the Clicked event of every referenced widget, so the frame stores no
 * handlers itself. Each added slot reports back to the frame: Selecting clears the other slots and
 * Selected raises SkinSelected with the slot's skin. Show and Hide play animation markers chosen
 * in the editor, either as a transition or by jumping to the end state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Yuzu;
using Lime;
using Yuzu;
using ValueType = System.ValueType;

namespace Robot.Layer3.Common.World.Items.Customization
{
	public class FrameItemCustomization : CitronBaseFrame, IPropertyLocker
	{
		/// <summary>
		/// The setter syncs the existing readonly helper with the loaded value instead of replacing
		/// it, so every method keeps using the same helper.
		/// </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Ссылка на виджет, клик по которому закрывает фрагмент.\nLink to the widget, clicking on which closes the fragment.")]
		public LimeReferenceHelper<Widget> CancelCustomizationWidgetReference
		{
			get => cancelCustomizationWidgetReferenceHelper;
			[Obsolete("Yuzu Only")] set => cancelCustomizationWidgetReferenceHelper.SyncSetWith(value);
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Ссылка на виджет, клик по которому применяет скин.\nLink to the widget, clicking on which applies the skin.")]
		public LimeReferenceHelper<Widget> ApplyCustomizationWidgetReference
		{
			get => applyCustomizationWidgetReferenceHelper;
			[Obsolete("Yuzu Only")] set => applyCustomizationWidgetReferenceHelper.SyncSetWith(value);
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Ссылка на виджет-контейнер слотов для скинов.\nLink to the container widget for skin slots.")]
		public LimeReferenceHelper<Widget> SlotsWidgetReference
		{
			get => slotsWidgetReferenceHelper;
			[Obsolete("Yuzu Only")] set => slotsWidgetReferenceHelper.SyncSetWith(value);
		}

		#region Animations

		/// <summary>
		/// Animation whose markers Show and Hide play; the constructor sets it to "Default".
		/// </summary>
		[YuzuMember]
		[TangerineGroup("Animations")]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListEnabledAnimationIds))]
		[Obsolete("Yuzu Only")] public string AnimationId
		{
			get => animationsHelper.DisplayAnimationId;
			set => animationsHelper.DisplayAnimationId = value;
		}

		[YuzuMember]
		[TangerineGroup("Animations")]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListEnabledMarkerIds))]
		[Obsolete("Yuzu Only")] public string ShowMarkerId
		{
			get => animationsHelper.GetMarkerId(AnimationEnum.Show);
			set => animationsHelper.SetMarkerId(AnimationEnum.Show, value);
		}

		[YuzuMember]
		[TangerineGroup("Animations")]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListEnabledMarkerIds))]
		[Obsolete("Yuzu Only")] public string ShownMarkerId
		{
			get => animationsHelper.GetMarkerId(AnimationEnum.Shown);
			set => animationsHelper.SetMarkerId(AnimationEnum.Shown, value);
		}

		[YuzuMember]
		[TangerineGroup("Animations")]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListEnabledMarkerIds))]
		[Obsolete("Yuzu Only")] public string HideMarkerId
		{
			get => animationsHelper.GetMarkerId(AnimationEnum.Hide);
			set => animationsHelper.SetMarkerId(AnimationEnum.Hide, value);
		}

		[YuzuMember]
		[TangerineGroup("Animations")]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListEnabledMarkerIds))]
		[Obsolete("Yuzu Only")] public string HiddenMarkerId
		{
			get => animationsHelper.GetMarkerId(AnimationEnum.Hidden);
			set => animationsHelper.SetMarkerId(AnimationEnum.Hidden, value);
		}

		[Obsolete("Tan Only", true)]
		public IEnumerable<(string, object)> TangerineListEnabledAnimationIds()
		{
			return animationsHelper.TangerineListAnimationIds();
		}

		[Obsolete("Tan Only", true)]
		public IEnumerable<(string, object)> TangerineListEnabledMarkerIds()
		{
			return animationsHelper.TangerineListMarkerIds();
		}

		/// <summary>
		/// Show and Hide are the animated transitions; Shown and Hidden are the end states used
		/// when a change must be immediate.
		/// </summary>
		private enum AnimationEnum
		{
			Show,
			Shown,
			Hide,
			Hidden
		}

		/// <summary>
		/// Locks only external edits, and only of the five animation properties; internal edits and
		/// every other property stay editable.
		/// </summary>
		bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
		{
			if (!isExternal)
				return false;

			switch (propertyName)
			{
				case nameof(AnimationId):
				case nameof(ShowMarkerId):
				case nameof(ShownMarkerId):
				case nameof(HideMarkerId):
				case nameof(HiddenMarkerId):
					return true;
			}

			return false;
		}

		#endregion

		public FrameItemCustomization()
		{
			// Each reference starts with an empty relative path; the scene fills it in through the
			// Yuzu setters.
			cancelCustomizationWidgetReferenceHelper = new LimeReferenceHelper<Widget>(this, "", ReferenceTargetPathTypeEnum.Relative);
			applyCustomizationWidgetReferenceHelper = new LimeReferenceHelper<Widget>(this, "", ReferenceTargetPathTypeEnum.Relative, false, true);
			slotsWidgetReferenceHelper = new LimeReferenceHelper<Widget>(this, "", ReferenceTargetPathTypeEnum.Relative, false, true);

			// Pairs each AnimationEnum value with a name for the helper.
			animationsHelper = new SelectAnimationsHelper<AnimationEnum>(this, (AnimationEnum.Show, "Show"), (AnimationEnum.Shown, "Shown"), (AnimationEnum.Hide,  "Hide"), (AnimationEnum.Hidden, "Hidden"))
			{
				DisplayAnimationId = "Default"
			};

			CtorPartial();
		}

		/// <summary>
		/// Returns the frame itself so a coroutine can yield it; the result of TryRunAnimation is
		/// discarded.
		/// </summary>
		public Node Show(bool immediately)
		{
			var action = immediately ? AnimationEnum.Shown : AnimationEnum.Show;
			animationsHelper.TryRunAnimation(action);

			return this;
		}

		public Node Hide(bool immediately)
		{
			var action = immediately ? AnimationEnum.Hidden : AnimationEnum.Hide;
			animationsHelper.TryRunAnimation(action);

			return this;
		}

		protected override void OnBuilt()
		{
			base.OnBuilt();
			// After the scene is built, each slots container is made a hit-test target.
			foreach (var slotsWidget in slotsWidgetReferenceHelper.EnumerateReferencedInstances())
			{
				slotsWidget.HitTestTarget = true;
			}
		}

		/// <summary>
		/// Called when a slot begins selection; clearing every other slot keeps the sender as the
		/// only selected one.
		/// </summary>
		private void OnSlotSelecting(ItemCustomizationSlot sender)
		{
			foreach (var slot in Slots)
			{
				if (sender.Equals(slot)) continue;

				slot.IsSelected = false;
			}
		}

		/// <summary>
		/// Each handler is attached only to the apply widgets the reference lists at the moment of
		/// subscribing; removal detaches it from the widgets listed then.
		/// </summary>
		public event Action ApplyClicked
		{
			add => SubscribeToApplyCustomization(value);
			remove => UnsubscribeToApplyCustomization(value);
		}

		public event Action CancelClicked
		{
			add => SubscribeToCancelCustomization(value);
			remove => UnsubscribeToCancelCustomization(value);
		}

		public event Action<ItemSkin> SkinSelected;

		/// <summary>
		/// Rebuilt on every read from the nodes of each slots container; Enumerable.Cast throws if
		/// a container holds a node that isn't an ICustomizationSlot.
		/// </summary>
		public IEnumerable<ICustomizationSlot> Slots => GetCustomizationSlots();

		/// <summary>
		/// True when any referenced cancel widget is visible; setting it shows or hides all of them
		/// together.
		/// </summary>
		public bool CanCancel
		{
			get => cancelCustomizationWidgetReferenceHelper.EnumerateReferencedInstances().Any(widget => widget.Visible);
			set => ChangeVisibleForCancelCustomizationWidget(value);
		}

		/// <summary>
		/// The new slot's Selecting and Selected events are hooked before it is added to each
		/// referenced slots container.
		/// </summary>
		public void AddSlot(ItemSkin skin, ItemCustomizationSlot.BubbleMode bubbleMode)
		{
			var node = ItemCustomizationSlot.Create(skin, bubbleMode);
			node.Selecting += OnSlotSelecting;
			node.Selected += OnSlotSelected;
			foreach (var slotWidget in slotsWidgetReferenceHelper.EnumerateReferencedInstances())
			{
				slotWidget.Nodes.Add(node);
			}
		}

		/// <summary>
		/// Removes every node from each slots container; the frame's handlers remain attached to
		/// the removed slots.
		/// </summary>
		public void ClearSlots()
		{
			foreach (var slotWidget in slotsWidgetReferenceHelper.EnumerateReferencedInstances())
			{
				slotWidget.Nodes.Clear();
			}
		}

		private void SubscribeToApplyCustomization(Action action)
		{
			foreach (var applyWidget in applyCustomizationWidgetReferenceHelper.EnumerateReferencedInstances())
			{
				applyWidget.Clicked += action;
			}
		}

		private void SubscribeToCancelCustomization(Action action)
		{
			foreach (var cancelWidget in cancelCustomizationWidgetReferenceHelper.EnumerateReferencedInstances())
			{
				cancelWidget.Clicked += action;
			}
		}

		private void UnsubscribeToApplyCustomization(Action action)
		{
			foreach (var applyWidget in applyCustomizationWidgetReferenceHelper.EnumerateReferencedInstances())
			{
				applyWidget.Clicked -= action;
			}
		}

		private void UnsubscribeToCancelCustomization(Action action)
		{
			foreach (var cancelWidget in cancelCustomizationWidgetReferenceHelper.EnumerateReferencedInstances())
			{
				cancelWidget.Clicked -= action;
			}
		}

		private void ChangeVisibleForCancelCustomizationWidget(bool value)
		{
			foreach (var cancelWidget in cancelCustomizationWidgetReferenceHelper.EnumerateReferencedInstances())
			{
				cancelWidget.Visible = value;
			}
		}

		private IEnumerable<ICustomizationSlot> GetCustomizationSlots()
		{
			var customizationSlots = new List<ICustomizationSlot>();
			foreach (var slotWidget in slotsWidgetReferenceHelper.EnumerateReferencedInstances())
			{
				customizationSlots.AddRange(slotWidget.Nodes.Cast<ICustomizationSlot>());
			}
			return customizationSlots;
		}

		/// <summary>
		/// Passes the chosen slot's skin to SkinSelected subscribers; nothing happens when there
		/// are none.
		/// </summary>
		private void OnSlotSelected(ItemCustomizationSlot sender)
		{
			SkinSelected?.Invoke(sender.Skin);
		}
		
		/// <summary>
		/// Loads a new frame from the scene at ScenePath; the scene's serialized values set the
		/// widget references and animation settings.
		/// </summary>
		public static FrameItemCustomization Create()
		{
			var scene = Node.Load<FrameItemCustomization>(ScenePath);
			return scene;
		}

		private const string ScenePath = "Group_World/Group_GUI/Assets_ItemCustomization/Scenes/ItemCustomization";
		
		private void CtorPartial()
		{
		}

		private readonly LimeReferenceHelper<Widget> cancelCustomizationWidgetReferenceHelper;

		private readonly LimeReferenceHelper<Widget> applyCustomizationWidgetReferenceHelper;

		private readonly LimeReferenceHelper<Widget> slotsWidgetReferenceHelper;

		private readonly SelectAnimationsHelper<AnimationEnum> animationsHelper;
	}
}
