/*
 * Draws a widget inside another widget instead of in its own place. While the component is enabled
 * and in game, the owner's own render chain builder is switched off, and a presenter attached to
 * the referenced context widget draws the owner and its children there. Changes of owner and of
 * animated fields go to the fill-state helper that was given OnFillState, and OnFillState calls
 * DestinationPresenter.Apply. Apply with nulls undoes the redirect and restores the saved builder.
 * On each render the presenter collects the owner's render chain into a pooled compound render
 * object.
 */
using System;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Yuzu;
using Lime;

namespace Cyvinix.Core2.Common.Components
{
    ///  <usage language="ru">
    ///  При создании добавьте компонент ChangeRenderingContextComponent в виджет, которому нужно изменить контекст рендеринга.
    ///  В компоненте задайте в качестве владельца виджет, который должен быть контекстом рендеринга.
    ///  </usage>
    ///  
    ///  <usage language="en">
    ///  Add a ChangeRenderingContextComponent component to the widget that needs to change the render context.
    ///  Set RenderingContext to widget you want to be rendering context for this widget.
    ///  </usage>
    [TangerineRegisterComponent]
    [TangerineMenuPath("Effects/")]
    [TangerineTooltip(
		"Заставляет виджет рендериться в контекста другого виджета, как если бы он был на его месте в иерархии." +
		"\nMake widget rendering in context of other witget.")]
    public partial class ChangeRenderingContextComponent: CitronComponent<ChangeRenderingContextComponent>
	{
        /// <summary>
        /// Starts as true, so a new component redirects as soon as it has an in-game owner.
        /// </summary>
        private bool enabled = true;
        private FillStateHelper fillStateHelper;

        /// <summary>
        /// Holds the attachment to the context widget and the source widget's saved builder, so it
        /// must get Apply(null, ...) to undo them.
        /// </summary>
        private DestinationPresenter presenter;
        private bool keepsRenderLayer;

		[YuzuMember]
		[TangerineTooltip(
			"Включает и отключает компонент." +
			"\nEnables and disables the component."
		)]
		public bool Enabled
		{
			get => enabled;
			[Obsolete("Yuzu Only")]
			set => SetAnimatedField(ref enabled, value);
		}

		/// <summary>
		/// A new owner must be detached from the old context and have its builder restored, so the
		/// state is refilled.
		/// </summary>
		protected override void OnOwnerChanged(Node oldOwner)
		{
			fillStateHelper.ModelChanged();
		}

		/// <summary>
		/// Animated setters change Enabled and KeepsRenderLayer, so the redirect is re-applied
		/// after animation.
		/// </summary>
		protected override void OnAnimated()
		{
			base.OnAnimated();
			fillStateHelper.ModelChanged();
		}

        private void OnFillState(bool animated)
        {
            // Passing nulls detaches the presenter and gives the source widget back its own render
            // chain builder.
            if (!Enabled || Owner == null || !IsInGamePattern.IsInGame(Owner))
            {
                presenter.Apply(null, null, false);
                return;
            }

            // The reference may resolve to no widget; a null context takes the same detach path
            // inside Apply.
            var renderingContext = renderingContextReferenceHelper.GetFirstOrDefaultInstance();
			presenter.Apply(renderingContext, Owner.AsWidget, KeepsRenderLayer);
        }

		[YuzuMember, Obsolete("Yuzu Only")]
		[TangerineTooltip(
			"Виджет, в контексте которого нужно рендерить." +
			"\n\nRendering context widget reference."
		)]
		public LimeReferenceHelper<Widget> RenderingContextReference
		{
			get => renderingContextReferenceHelper;
			// Copies into the existing helper, because the field is readonly and the constructor
			// bound it to this component.
			set => renderingContextReferenceHelper.SyncSetWith(value);
		}

		private readonly LimeReferenceHelper<Widget> renderingContextReferenceHelper;

		[YuzuMember]
		[TangerineTooltip(
			"Нужно ли оставлять текущий слой рендеринга при смене контекста." +
			"\nWhether to keep the current render layer when changing context."
		)]
		public bool KeepsRenderLayer
		{
			get => keepsRenderLayer;
			[Obsolete("Yuzu Only")]
			set => SetAnimatedField(ref keepsRenderLayer, value);
		}

        public ChangeRenderingContextComponent()
        {
            renderingContextReferenceHelper = new LimeReferenceHelper<Widget>(
                this,
                "",
                ReferenceTargetPathTypeEnum.Relative,
                false,
                false,
                null,
                null,
                null,
                null
            );
            // Runs after the reference helper exists, so OnFillState never meets a null helper.
            CtorPartial();
        }

        partial void CtorPartial();

        /// <summary>
        /// The state is kept from the start: OnFillState itself detaches while the component is
        /// disabled or out of game.
        /// </summary>
        partial void CtorPartial()
        {
            presenter = new DestinationPresenter();
            fillStateHelper = new FillStateHelper(true, true, OnFillState);
        }

        /// <summary>
        /// Lives in the context widget's CompoundPresenter and draws the source widget there.
        /// </summary>
        private class DestinationPresenter : IPresenter
        {
            private readonly RenderChain renderChain = new RenderChain();
            private IRenderChainBuilder savedSourceRenderChainBuilder;
            private Widget owner;
            private Widget sourceWidget;
            private bool keepsRenderLayer;

            public void Apply(Widget incomeOwner, Widget incomeSourceWidget, bool incomeKeepsRenderLayer)
            {
                // Stored before the null check, so a detach also resets the flag.
                keepsRenderLayer = incomeKeepsRenderLayer;

                if (incomeOwner == null || incomeSourceWidget == null)
                {
                    owner?.CompoundPresenter.Remove(this);
                    owner = null;
                    if (sourceWidget != null)
                    {
                        sourceWidget.RenderChainBuilder = savedSourceRenderChainBuilder;
                        sourceWidget = null;
                    }
                    savedSourceRenderChainBuilder = null;
                    return;
                }

                // Removes itself from the old context before joining the new one, so the source is
                // never drawn in two places.
                if (owner != incomeOwner)
                {
                    owner?.CompoundPresenter.Remove(this);
                    owner = incomeOwner;
                    owner.CompoundPresenter.Add(this);
                }

                // Restores the previous source before switching, or that widget would keep a null
                // builder and stop rendering.
                if (sourceWidget != incomeSourceWidget)
                {
                    if (sourceWidget != null)
                    {
                        sourceWidget.RenderChainBuilder = savedSourceRenderChainBuilder;
                    }
                    sourceWidget = incomeSourceWidget;
                    // Saved before it is cleared; the reverse order would save null and the widget
                    // could not be restored.
                    savedSourceRenderChainBuilder = sourceWidget.RenderChainBuilder;
                    sourceWidget.RenderChainBuilder = null;
                }
            }

            RenderObject IPresenter.GetRenderObject(Node node)
            {
                // Clips to the current root's size on every call, even when nothing is drawn.
                renderChain.ClipRegion = new Rectangle(Vector2.Zero, WidgetContext.Current.Root.Size);

                // A source of zero width or zero height, or one that is hidden, gives no render
                // object.
                if (sourceWidget == null || sourceWidget.Width <= 0 || sourceWidget.Height <= 0 || !sourceWidget.GloballyVisible)
                {
                    return null;
                }
                var cRO = RenderObjectPool<CompoundRenderObject>.Acquire();
                // Layer 0 unless KeepsRenderLayer is set, in which case the source keeps its own
                // layer.
                sourceWidget.AddSelfAndChildrenToRenderChain(renderChain, keepsRenderLayer ? sourceWidget.Layer : 0);
                cRO.AddObjectsFrom(renderChain);
                // The chain is reused, so it is cleared to stop objects piling up across frames.
                renderChain.Clear();
                return cRO;
            }

            bool IPresenter.PartialHitTest(Node node, ref HitTestArgs args)
            {
                // Never claims a hit, so hit tests pass on to other presenters.
                return false;
            }
        }

        private class CompoundRenderObject : RenderObject
        {
            private readonly RenderObjectList renderObjectList = new RenderObjectList();

            public void AddObjectsFrom(RenderChain renderChain)
            {
                renderChain.GetRenderObjects(renderObjectList);
            }

            public override void Render()
            {
                renderObjectList.Render();
            }

            /// <summary>
            /// Empties the list so a pooled instance starts clean on its next Acquire.
            /// </summary>
            protected override void OnRelease()
            {
                renderObjectList.Clear();
            }
        }
    }
}
