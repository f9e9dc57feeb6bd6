/*
 * Places a node on a named match-3 board layer and routes its layered rendering through the board
 * renderer. The layer is chosen in the editor from the BoardLayer enum names and stored by name.
 * On each owner change or layer change, the owner's original render-chain builder is kept once and
 * wrapped in a custom builder, and the resolved layer is written to the node. A former owner gets
 * its original builder back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Lime;
using Yuzu;

namespace Match3.Game.Common.Components
{
    [TangerineRegisterComponent]
    [AllowedComponentOwnerTypes(typeof (Node))]
    [TangerineMenuPath("Match3/")]
    [TangerineTooltip("[Art]\nНужен для того чтоб задать уровень отрисвоки объектов в матч3.\n\nIt is needed to set the level of objects rendering in mach3.")]
    public class Match3RenderLayerComponent : CitronComponent<Match3RenderLayerComponent>
    {
        /// <summary>
        /// Built once from the enum names; each name serves as both label and value in the editor
        /// drop-down.
        /// </summary>
        private static readonly (string, object)[] availableLayers = typeof (BoardLayer)
            .GetEnumNames()
            .Select(name => (name, (object) name))
            .ToArray();

        /// <summary>
        /// Passes ordinary render chains straight to the wrapped builder and sends layered chains
        /// to the board renderer with this node's layer and the chain's offset.
        /// </summary>
        private class CustomRenderBuilder : IRenderChainBuilder
        {
            private readonly IRenderChainBuilder innerChainBuilder;
            private readonly Widget owner;
            private readonly BoardLayer boardLayer;
            /// <summary>
            /// Holds the chain currently being prepared, so a nested call for the same chain can be
            /// told apart from the first one.
            /// </summary>
            private readonly Stack<object> renderTags;

            public CustomRenderBuilder(IRenderChainBuilder renderChainBuilder, Widget ownerWidget, BoardLayer layer)
            {
                innerChainBuilder = renderChainBuilder;
                owner = ownerWidget;
                boardLayer = layer;
                renderTags = new Stack<object>();
            }

            public void AddToRenderChain(RenderChain chain)
            {
                if(!(chain is LayeredRenderChain layeredChain))
                {
                    innerChainBuilder.AddToRenderChain(chain);
                    return;
                }

                // A call that arrives for the chain at the top of the stack, such as one made
                // while PrepareRender runs for it, goes to the original builder instead of calling
                // PrepareRender again.
                if(renderTags.TryPeek(out var tag) && tag.Equals(layeredChain))
                {
                    innerChainBuilder.AddToRenderChain(layeredChain);
                    return;
                }

                // The push and pop bracket PrepareRender, so the guard covers only the duration of
                // that call.
                renderTags.Push(chain);
                layeredChain.BoardRenderer.PrepareRender(owner, boardLayer, layeredChain.Offset);
                renderTags.Pop();
            }
        }

        private IRenderChainBuilder savedChainBuilder;
        private const BoardLayer DefaultLayer = BoardLayer.Undefined;
        private BoardLayer boardLayer = DefaultLayer;

        [YuzuMember(serializedName: "BoardLayer")]
        [TangerineDropDownListPropertyEditor("GetAvailableLayers")]
        public string BoardLayerName
        {
            get => boardLayer.ToString();
            [Obsolete("Yuzu Only")]
            set
            {
                // Unknown names parse to Undefined, and the owner is rewired only when the stored
                // layer actually changes.
                if(SetAnimatedField(ref boardLayer, value.ParseEnumOrDefault(DefaultLayer)))
                {
                    FillStatePartial();
                }
            }
        }

        public IEnumerable<(string, object)> GetAvailableLayers()
        {
            return availableLayers;
        }

        protected override void OnOwnerChanged(Node oldOwner)
        {
            base.OnOwnerChanged(oldOwner);
            // The reset has to run first so the old node gets back its original builder before the
            // new owner is wrapped.
            ResetStatePartial(oldOwner);
            FillStatePartial();
        }

        private void ResetStatePartial(Node oldOwner)
        {
            if(oldOwner != null)
            {
                oldOwner.RenderChainBuilder = savedChainBuilder;
            }

            savedChainBuilder = null;
        }

        private void FillStatePartial()
        {
            if(Owner == null)
            {
                return;
            }

            // The builder is captured only once, so a layer change wraps the original builder
            // rather than the previous wrapper.
            if(savedChainBuilder == null)
            {
                savedChainBuilder = Owner.RenderChainBuilder;
            }

            Owner.Layer = BoardLayerResolver.Resolve(boardLayer);
            // The owner is passed as Widget and becomes null when the node is not a Widget.
            Owner.RenderChainBuilder = new CustomRenderBuilder(savedChainBuilder, Owner as Widget, boardLayer);
        }
    }
}
