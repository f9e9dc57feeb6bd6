/*
 * Lays out a frame inside its parent with an inset on each edge. For each edge the inset is the
 * larger of the biggest custom Value inset and, when that edge's system flag is on, the window's
 * safe-area inset divided by the root scale. Optional symmetry then sets both sides of an axis to
 * the larger one, and the frame's Size and Position are derived from the parent size. Changing a
 * flag, or any custom Value's Inset, re-runs the layout through FillStateHelper. OnBuilt must give
 * each list its owner so that the Values can reach the frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.CyvinixLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.GameSystem;
using Lime;
using Yuzu;

namespace Cyvinix.Core2.Common.Widgets
{
	[TangerineRegisterNode(CanBeRoot = true)]
	[TangerineMenuPath("Custom/Frame Safe Area")]
	public class FrameSafeArea : CyvinixBaseFrame, IPropertyLocker
	{
		/// <summary>
		/// Each custom inset entry forwards its own changes to the FrameSafeArea that owns its
		/// list.
		/// </summary>
		public class Value : Animable
		{
			private readonly FillStateHelper fillStateHelper;
			private float inset;

			[TangerineTooltip("Отступ в пикселях\nInset in pixels")]
			[YuzuMember]
			public float Inset
			{
				get => inset;
				set => fillStateHelper.SetField(ref inset, value);
			}

			public Value()
			{
				fillStateHelper = new FillStateHelper(true, true, false, FillStateInner);
			}

			private void FillStateInner(bool animated)
			{
				(Owner?.Owner as FrameSafeArea)?.fillStateHelper.ModelChanged();
			}

			protected override void OnOwnerChanged(IAnimable previousOwner)
			{
				base.OnOwnerChanged(previousOwner);
				fillStateHelper.ModelChanged();
			}
		}

		private readonly FillStateHelper fillStateHelper;

		private bool leftSystemInset;

		private bool topSystemInset;

		private bool rightSystemInset;

		private bool bottomSystemInset;

		private bool horizontalSymmetric;

		private bool verticalSymmetric;

		[TangerineTooltip("Включение/Выключение выравнивания левого и правого отступов экрана по наибольшей величине отступа.\n\nEnables/Disables horizontal alignment of the screen insets by maximum value.")]
		[YuzuMember]
		public bool HorizontalSymmetric
		{
			get => horizontalSymmetric;
			set => fillStateHelper.SetField(ref horizontalSymmetric, value);
		}

		[TangerineTooltip("Включение/Выключение выравнивания верхнего и нижнего отступов экрана по наибольшей величине отступа.\n\nEnables/Disables vertical alignment of the screen insets by maximum value.")]
		[YuzuMember]
		public bool VerticalSymmetric
		{
			get => verticalSymmetric;
			set => fillStateHelper.SetField(ref verticalSymmetric, value);
		}

		[TangerineTooltip("Включение/Выключение принятия в расчёт системного отступа от левой части экрана.\n\nEnables/Disables calculation of the left screen inset.")]
		[YuzuMember]
		public bool LeftSystemInset
		{
			get => leftSystemInset;
			set => fillStateHelper.SetField(ref leftSystemInset, value);
		}

		[TangerineTooltip("Включение/Выключение принятия в расчёт системного отступа от верхней части экрана.\n\nEnables/Disables calculation of the top screen inset.")]
		[YuzuMember]
		public bool TopSystemInset
		{
			get => topSystemInset;
			set => fillStateHelper.SetField(ref topSystemInset, value);
		}

		[TangerineTooltip("Включение/Выключение принятия в расчёт системного отступа от правой части экрана.\n\nEnables/Disables calculation of the right screen inset.")]
		[YuzuMember]
		public bool RightSystemInset
		{
			get => rightSystemInset;
			set => fillStateHelper.SetField(ref rightSystemInset, value);
		}

		[TangerineTooltip("Включение/Выключение принятия в расчёт системного отступа от нижней части экрана.\n\nEnables/Disables calculation of the bottom screen inset.")]
		[YuzuMember]
		public bool BottomSystemInset
		{
			get => bottomSystemInset;
			set => fillStateHelper.SetField(ref bottomSystemInset, value);
		}

		[TangerineTooltip("Список настраиваемых отступов от левой части экрана в пикселях.\n\nList of the custom insets of the left part of the screen in pixels.")]
		[YuzuMember]
		public AnimableList<Value> LeftCustomInsets { get; [Obsolete("Yuzu Only")] set; } = new AnimableList<Value>();

		[TangerineTooltip("Список настраиваемых отступов от верхней части экрана в пикселях.\n\nList of the custom insets of the top part of the screen in pixels.")]
		[YuzuMember]
		public AnimableList<Value> TopCustomInsets { get; [Obsolete("Yuzu Only")] set; } = new AnimableList<Value>();

		[TangerineTooltip("Список настраиваемых отступов от правой части экрана в пикселях.\n\nList of the custom insets of the right part of the screen in pixels.")]
		[YuzuMember]
		public AnimableList<Value> RightCustomInsets { get; [Obsolete("Yuzu Only")] set; } = new AnimableList<Value>();

		[TangerineTooltip("Список настраиваемых отступов от нижней части экрана в пикселях.\n\nList of the custom insets of the bottom part of the screen in pixels.")]
		[YuzuMember]
		public AnimableList<Value> BottomCustomInsets { get; [Obsolete("Yuzu Only")] set; } = new AnimableList<Value>();

		public FrameSafeArea()
		{
			// System insets are honoured on all four edges by default, and both symmetry flags
			// start off.
			leftSystemInset = true;
			topSystemInset = true;
			rightSystemInset = true;
			bottomSystemInset = true;
			fillStateHelper = new FillStateHelper(false, true, false, FillStateInner);
		}

		protected override void OnBuilt()
		{
			// Without these assignments a Value's Owner?.Owner would not reach this frame, and
			// inset edits would not trigger a layout.
			LeftCustomInsets.Owner = this;
			TopCustomInsets.Owner = this;
			RightCustomInsets.Owner = this;
			BottomCustomInsets.Owner = this;
			fillStateHelper.Start();
		}

		private void FillStateInner(bool animated)
		{
			float MaxInset(ICollection<Value> values)
			{
				// An empty list yields 0, because Enumerable.Max throws on an empty sequence.
				if (values.Count != 0)
				{
					return values.Max((Value value) => value.Inset);
				}
				return 0f;
			}
			// Without a parent there is no size to lay out against, so the layout is left
			// unchanged.
			if (base.Parent == null)
			{
				return;
			}
			Rectangle insets = Rectangle.Empty;
			ObtainInsetsPartial(ref insets);
			float rootScale = 1f;
			ObtainRootScalePartial(ref rootScale);
			// Example: a system top inset of 88 with root scale 2 gives 44, and a custom maximum
			// of 30 then leaves Top at 44, or at 30 if TopSystemInset is off.
			insets.Top = Mathf.Max(MaxInset(TopCustomInsets), TopSystemInset ? (insets.Top / rootScale) : 0f);
			insets.Left = Mathf.Max(MaxInset(LeftCustomInsets), LeftSystemInset ? (insets.Left / rootScale) : 0f);
			insets.Right = Mathf.Max(MaxInset(RightCustomInsets), RightSystemInset ? (insets.Right / rootScale) : 0f);
			insets.Bottom = Mathf.Max(MaxInset(BottomCustomInsets), BottomSystemInset ? (insets.Bottom / rootScale) : 0f);
			// Example: Top 44 and Bottom 10 both become 44.
			if (VerticalSymmetric)
			{
				insets.Top = (insets.Bottom = Mathf.Max(insets.Top, insets.Bottom));
			}
			if (HorizontalSymmetric)
			{
				insets.Left = (insets.Right = Mathf.Max(insets.Left, insets.Right));
			}
			Vector2 sizeHint = new Vector2(insets.Left + insets.Right, insets.Top + insets.Bottom);
			// Example: a 1000×2000 parent with Top and Bottom at 44, zero side insets and Scale 1
			// gives Size 1000×1912, and with Pivot (0.5, 0.5) Position is (500, 1000).
			base.Size = (base.Parent.AsWidget.Size - sizeHint) / base.Scale;
			base.Position = insets.A + base.Pivot * base.Size * base.Scale;
		}

		bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
		{
			// These three are always computed by the layout, so they are locked whether the edit
			// is external or not.
			if (propertyName != null && (propertyName == "Anchors" || propertyName == "Position" || propertyName == "Size"))
			{
				return true;
			}
			return false;
		}

		private void ObtainInsetsPartial(ref Rectangle insets)
		{
			insets = Game.Window.GetSafeAreaInsets();
		}

		private void ObtainRootScalePartial(ref float rootScale)
		{
			rootScale = Game.Coordinator.RootScale;
		}
	}
}
