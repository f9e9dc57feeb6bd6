/*
 * Sets the owner's Layer to the value of a named public field of RenderLayers plus LayerOffset.
 * The value is recomputed whenever either property changes or the component moves to another
 * owner. The editor dropdown lists the RenderLayers field names ordered by their values, and the
 * name is what gets stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lime;
using Robot.Layer2.Common;
using Yuzu;

namespace Robot.Layer3.Common.Components
{
    [TangerineRegisterComponent]
    [AllowedComponentOwnerTypes(typeof(Node))]
    [TangerineMenuPath("Robot/")]
    [TangerineTooltip("[Art]\nМеняет Layer своему овнеру на один из списка, заданного в игре\n\nChanges the Layer of its owner to one from the list specified in the game")]
    public class RenderLayerComponent : NodeComponent
    {
        private string renderLayer;
        
        [YuzuMember]
        [TangerineDropDownListPropertyEditor("AvailableLayers")]
        public string RenderLayer
        {
            get => renderLayer;
            [System.Obsolete("Yuzu Only")]
            set
            {
                if (renderLayer == value) return;
                renderLayer = value;
                FillState();
            }
        }
        

        private int layerOffset;

        [YuzuMember]
        public int LayerOffset
        {
            get => layerOffset;
            [System.Obsolete("Yuzu Only")]
            set
            {
                if (layerOffset == value) return;
                layerOffset = value;
                FillState();
            }
        }

        /// <summary>
        /// GetValue(f) passes the field as the target, which is ignored for static fields, so the
        /// order follows the field values. Both tuple items are the field name.
        /// </summary>
        public IEnumerable<(string, object)> AvailableLayers()
        {
            var nameFieldPairs = typeof(RenderLayers)
                .GetFields().OrderBy(f => f.GetValue(f));
            foreach (var field in nameFieldPairs) {
                yield return (field.Name, field.Name);
            }
        }

        protected override void OnOwnerChanged(Node oldOwner)
        {
            base.OnOwnerChanged(oldOwner);

            if (oldOwner != null) {
                // The earlier layer of the old owner is not remembered; the old owner is set to 0.
                oldOwner.Layer = 0;
            }

            FillState();
        }

        private void FillState()
        {
            // Values deserialized before an owner exists are skipped here and applied later from
            // OnOwnerChanged.
            if ((Owner == null) || string.IsNullOrEmpty(renderLayer)) return;
            
            var layerField = typeof(RenderLayers).GetField(RenderLayer);
            // For example, a field holding 100 with LayerOffset 2 gives the owner Layer 102.
            Owner.Layer = (int) layerField.GetValue(obj: null) + layerOffset;
        }
    }
}
