/*
 * Turns the owning Frame into a scroll area at runtime. StartState wraps the owner in a Lime
 * ScrollView set up from the serialized properties and moves the owner's child nodes into its
 * content. CleanState moves those nodes back and detaches the content, and FillState scrolls to a
 * referenced widget. All three callbacks are handed to a FillStateHelper keyed by the Condition
 * values. Entering or leaving the game and OnBuilt feed it Start and Stop calls, and each
 * post-late update lets it consume pending model changes. The scrollView field is the state the
 * three callbacks share.
 */
using System;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.Components
{
	[TangerineRegisterComponent]
	[TangerineAllowedParentTypes(typeof(Frame))]
	[TangerineMenuPath("Input/")]
	[TangerineTooltip("[Art]\n" +
		"Нужен для того чтоб создания скролла элементов.\n" +
		"Также нужно рядом созда например LinearLayout, для работы скролла.\n\n" +
		"It is needed to create scrolling elements.\n" +
		"You also need to create, for example, a LinearLayout nearby, for the scrolling to work.")]
	public class ScrollViewComponent : CitronComponent<ScrollViewComponent>
	{
		/// <summary>
		/// Conditions reported to fillStateHelper: OnInGameOwnerChanged is both started and
		/// stopped, while OnBuilt is only ever started.
		/// </summary>
		private enum Condition
		{
			OnInGameOwnerChanged,

			OnBuilt
		}

		public enum Direction
		{
			Horizontal,

			Vertical
		}
		private ScrollView scrollView;
		private FillStateHelper<Condition> fillStateHelper;

		[YuzuMember]
		[TangerineStaticProperty]
		public Direction ScrollDirection { get; [Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		[TangerineStaticProperty]
		public float BounceZoneThickness { get; [Obsolete("Yuzu Only")] set; } = 100f;

		[YuzuMember]
		[TangerineStaticProperty]
		public float ScrollToItemVelocity { get; [Obsolete("Yuzu Only")] set; } = 800f;

		[YuzuMember]
		[TangerineStaticProperty]
		public float InertialScrollingStopVelocity { get; [Obsolete("Yuzu Only")] set; } = 40f;

		[YuzuMember]
		[TangerineStaticProperty]
		public float InertialScrollingDamping { get; [Obsolete("Yuzu Only")] set; } = 2f;

		[YuzuMember]
		[TangerineStaticProperty]
		public bool ScrollWhenContentFits { get; [Obsolete("Yuzu Only")] set; } = true;

		[YuzuMember]
		[TangerineStaticProperty]
		public bool CenterWhenContentFits { get; [Obsolete("Yuzu Only")] set; } = true;

		[YuzuMember]
		[TangerineStaticProperty]
		public bool NeedFocusOnWidget { get; [Obsolete("Yuzu Only")] set; } = false;

		private readonly LimeReferenceHelper<Widget> focusWidgetReferenceHelper;

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<Widget> FocusWidgetReference
		{
			get => focusWidgetReferenceHelper;
			// The helper field is readonly, so the deserialized reference is copied into it rather
			// than replacing it; this keeps the subscription set up in CtorPartial attached.
			set => focusWidgetReferenceHelper.SyncSetWith(value);
		}

		public ScrollViewComponent() : base()
		{
			focusWidgetReferenceHelper = new LimeReferenceHelper<Widget>(this, "FocusWidget", ReferenceTargetPathTypeEnum.Relative, false, true);
			CtorPartial();
		}

		private void CtorPartial()
		{
			fillStateHelper = new FillStateHelper<Condition>(false, false, FillState, StartState, CleanState);

			// Sends changes of the focus reference to fillStateHelper, which OnPostLateUpdate
			// consumes each frame.
			focusWidgetReferenceHelper.Resetup(null, null, fillStateHelper.ModelChangedForSubscription);
		}

		protected override void OnInGameOwnerChanged()
		{
			base.OnInGameOwnerChanged();
			if (Owner?.IsInGame() == true)
			{
				fillStateHelper.Start(Condition.OnInGameOwnerChanged);
			}
			else
			{
				fillStateHelper.Stop(Condition.OnInGameOwnerChanged);
			}
		}

		protected override void OnBuilt()
		{
			base.OnBuilt();

			fillStateHelper.Start(Condition.OnBuilt);
		}


		protected override void OnPostLateUpdate(float delta)
		{
			base.OnPostLateUpdate(delta);

			fillStateHelper.ConsumeModelChangesIfNeeded();
		}

		private void StartState()
		{
			// Any Direction value other than the two named ones throws
			// ArgumentOutOfRangeException, so StartState stops before it touches the node tree.
			Lime.ScrollDirection scrollDirection = ScrollDirection switch {
				Direction.Horizontal => Lime.ScrollDirection.Horizontal,
				Direction.Vertical => Lime.ScrollDirection.Vertical,
				_ => throw new ArgumentOutOfRangeException()
			};

			ILayout ownerScrollViewRootLayout = null;
			foreach (var nodeComponent in Owner.Components)
			{
				if (nodeComponent is ILayout layout)
				{
					// Only the first ILayout component on the owner is cloned. The owner keeps its
					// own instance, and the clone drives the content.
					ownerScrollViewRootLayout = Cloner.Clone(layout);
					break;
				}
			}

			scrollView = new ScrollView((Frame)Owner, scrollDirection)
			{
				BounceZoneThickness = this.BounceZoneThickness,
				ScrollToItemVelocity = this.ScrollToItemVelocity,
				InertialScrollingStopVelocity = this.InertialScrollingStopVelocity,
				InertialScrollingDamping = this.InertialScrollingDamping,
				ScrollWhenContentFits = this.ScrollWhenContentFits,
				CenterWhenContentFits = this.CenterWhenContentFits,
			};
			scrollView.Content.HitTestMethod = HitTestMethod.Contents;

			if (ownerScrollViewRootLayout != null)
			{
				scrollView.Content.Layout = ownerScrollViewRootLayout;
			}

			// Walks backwards so that unlinking a node doesn't shift the indices still to visit.
			// The node at index 0 stays on the owner.
			for (var i = Owner.Nodes.Count - 1; i >= 1; i--)
			{
				var node = Owner.Nodes[i];
				node.Unlink();
				scrollView.Content.PushNode(node);
			}
		}

		private void CleanState()
		{
			if (scrollView == null)
			{
				return;
			}

			// Returns every content node to the owner. The layout copy is restored only when the
			// content holds at least one node.
			for (var i = scrollView.Content.Nodes.Count - 1; i >= 0; i--)
			{
				var node = scrollView.Content.Nodes[i];
				node.Unlink();
				Owner.PushNode(node);
				// Обходим баг с переопределением x2
				Owner.AsWidget.Layout = Cloner.Clone(scrollView.Content.Layout);
			}
			scrollView.Content.Unlink();

			scrollView = null;
		}

		private void FillState(bool refill)
		{
			if (!NeedFocusOnWidget || scrollView == null)
			{
				return;
			}

			// Only the first referenced instance is used, and the scroll position is set so that
			// widget is fully in view.
			foreach (var target in focusWidgetReferenceHelper.EnumerateReferencedInstances())
			{
				scrollView.ScrollPosition = scrollView.PositionToViewFully(target);
				break;
			}
		}
	}
}
