/*
 * Keeps a node's render Layer in step with a chosen vertical layer. Changing the owner, the chosen
 * layer, the override flag or the override value recomputes the layer at once. When owners are
 * swapped, the previous owner gets back the layer it had when it was taken.
 * IsIsometricSortingIgnored reports whether the current choice bypasses isometric sorting.
 */
using Lime;

namespace Cyvinix.Core1.Common.IsometricSorting
{
	public class IsometricVerticalLayerHelper
	{
		private Node owner;

		private int savedOwnerLayer;

		private readonly int backgroundLowestLayer;

		private readonly int baseSortLayer;

		private VerticalLayer verticalOrderLayer;

		private VerticalLayer overridenVerticalOrderLayer;

		private bool isVerticalOrderLayerOverriden;

		public Node Owner
		{
			get => owner;
			set
			{
				// Restores the old owner before saving the new one's layer, so a node released
				// here gets back the layer it had when it was attached.
				if (owner == value)
				{
					return;
				}

				if (owner != null)
				{
					owner.Layer = savedOwnerLayer;
				}

				owner = value;
				
				if (owner == null)
				{
					return;
				}

				savedOwnerLayer = owner.Layer;
				FixLayer();
			}
		}

		public VerticalLayer VerticalOrderLayer
		{
			get => verticalOrderLayer;
			set
			{
				if (verticalOrderLayer == value)
				{
					return;
				}

				verticalOrderLayer = value;
				FixLayer();
			}
		}

		public bool IsVerticalOrderLayerOverriden
		{
			get => isVerticalOrderLayerOverriden;
			set
			{
				if (isVerticalOrderLayerOverriden == value)
				{
					return;
				}

				isVerticalOrderLayerOverriden = value;
				FixLayer();
			}
		}

		public VerticalLayer OverridenVerticalOrderLayer
		{
			get => overridenVerticalOrderLayer;
			set
			{
				if (overridenVerticalOrderLayer == value)
				{
					return;
				}

				overridenVerticalOrderLayer = value;
				FixLayer();
			}
		}

		private VerticalLayer ActualVerticalOrderLayer => isVerticalOrderLayerOverriden ? overridenVerticalOrderLayer : verticalOrderLayer;

		public IsometricVerticalLayerHelper(Node owner, int backgroundLowestLayer, int baseSortLayer)
		{
			this.owner = owner;
			// A null owner is allowed; FixLayer does nothing until one is set.
			savedOwnerLayer = owner?.Layer ?? 0;
			this.backgroundLowestLayer = backgroundLowestLayer;
			this.baseSortLayer = baseSortLayer;
			FixLayer();
		}

		/// <summary>
		/// Reapplies the computed layer, for cases where the owner's Layer was changed from
		/// outside.
		/// </summary>
		public void NotifyOwnerChanged()
		{
			FixLayer();
		}

		private void FixLayer()
		{
			if (owner == null)
			{
				return;
			}

			// Ignore maps to 0. Background values count up from backgroundLowestLayer:
			// BackgroundMinus2 gives exactly that value and BackgroundThird gives it plus 4. Floor
			// uses baseSortLayer.
			owner.Layer =
				ActualVerticalOrderLayer == VerticalLayer.Ignore
				?
				0
				:
				ActualVerticalOrderLayer < 0
				?
				backgroundLowestLayer + (int)ActualVerticalOrderLayer - (int)VerticalLayer.BackgroundMinus2
				:
				baseSortLayer;
		}

		public bool IsIsometricSortingIgnored()
		{
			return ActualVerticalOrderLayer < 0 || ActualVerticalOrderLayer == VerticalLayer.Ignore;
		}

		public enum VerticalLayer
		{
			BackgroundMinus2 = -5,
			BackgroundMinus1 = -4,
			Background = -3,
			BackgroundSecond = -2,
			BackgroundThird = -1,
			Floor = 0,
			Ignore = 4
		}
	}
}
