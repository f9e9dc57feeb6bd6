/*
 * Keeps the owning widget inside the rectangle of a referenced target widget, recalculated on
 * every post-late update. Each frame it measures the owner's bounding box in the target's space
 * and works out the shift that pushes overflowing edges back inside. It masks that shift by
 * ActiveBorders and converts the result into the owner's parent space as the new Position.
 * PositionResetType decides whether the owner is first moved to zero, or whether the applied shift
 * is remembered in previousOffset and undone at the start of the next frame.
 */
using System;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.Components
{
	[TangerineRegisterComponent]
	[TangerineAllowedParentTypes(typeof(Widget))]
	[TangerineMenuPath("Layout/")]
	[TangerineTooltip("[Art]\n" +
		"Меняет позицию овнера так, чтобы он не выходил за пределы обозначенной зоны.\n" +
		"It is needed to keep widget in specified area.")]
	public class SnappingComponent : CitronComponent<SnappingComponent>
	{
		public enum PositionResetEnum
		{
			None,

			Zero,

			Preserve
		}

		[YuzuMember]
		public bool IsEnabled { get; [Obsolete("Yuzu Only")] set; } = true;

		/// <summary>
		/// Вид сброса позиции при каждом просчете, иногда требуется,
		/// когда виджет может быть сдвинут из вне, а не только по воле снеппинга.
		/// <para/>The type of resetting the position with each miscalculation, 
		/// sometimes it is required when the widget can be moved from outside,
        /// and not only by the will of snapping.
        /// </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Вид сброса позиции при каждом просчете, иногда требуется,\n" +
			"когда виджет может быть сдвинут из вне, а не только по воле снеппинга.\n" +
			"The type of resetting the position with each miscalculation,\n" +
			"sometimes it is required when the widget can be moved from outside,\n" +
			"and not only by the will of snapping.")]
		public PositionResetEnum PositionResetType { get; [Obsolete("Yuzu Only")] set; }

		/// <summary>
		/// Набор границ к которым нужно приклеиваться
		/// <para/>Borders to snap
		/// </summary>
		[TangerineKeyframeColor(17)]
		[YuzuMember]
		[TangerineTooltip("Набор границ к которым нужно приклеиваться\nBorders to snap")]
		public Anchors ActiveBorders { get; [Obsolete("Yuzu Only")] set; } = Anchors.Left | Anchors.Right | Anchors.Top | Anchors.Bottom;

		private readonly LimeReferenceHelper<Widget> targetNodeReferenceHelper;

		/// <summary>
		/// Референс виджета, который служит границами
		/// <para/>Reference target area widget 
        /// </summary>
		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip("Референс виджета, который служит границами\nReference target area widget")]
		public LimeReferenceHelper<Widget> TargetAreaHelperReference
		{
			get => targetNodeReferenceHelper;
			set => targetNodeReferenceHelper.SyncSetWith(value);
		}

		public SnappingComponent() : base()
		{
			targetNodeReferenceHelper = new LimeReferenceHelper<Widget>(this, "TargetArea", ReferenceTargetPathTypeEnum.Indexed, false, false);
		}

		/// <summary>
		/// Holds the shift applied last frame in Preserve mode. Subtracting it first restores the
		/// position the owner would have without snapping, so movement made from elsewhere is kept.
		/// </summary>
		private Vector2? previousOffset;
		protected override void OnPostLateUpdate(float delta)
		{
			base.OnPostLateUpdate(delta);
			Widget owner = Owner?.AsWidget;

			if(owner == null)
			{
				return;
			}

			// The undo runs even when snapping is disabled or the target is missing, so turning
			// snapping off leaves the owner at its unsnapped position.
			if (previousOffset != null)
			{
				owner.Position -= previousOffset.Value;
				previousOffset = null;
			}

			if(!IsEnabled)
			{
				return;
			}

			Widget targetNode = targetNodeReferenceHelper.GetFirstOrDefaultInstance();
			if (targetNode == null)
			{
				return;
			}

			if(PositionResetType == PositionResetEnum.Zero)
			{
				owner.Position = Vector2.Zero;
			}

			var aabb = owner.CalcAABBInSpaceOf(targetNode);

			// Left or top overflow gives a positive push, and right or bottom overflow a negative
			// one. For example, a 100x100 target with box A=(-10,20), B=(40,130) yields
			// (10,0)+(0,-30)=(10,-30).
			Vector2 correctPosition =
				Vector2.Max(-aabb.A, Vector2.Zero) +
				Vector2.Min(targetNode.Size - aabb.B, Vector2.Zero);

			if (ActiveBorders != Anchors.None)
			{
				// A border that isn't active drops the pushes it would cause: without Left, the
				// positive X push from left overflow is clamped to 0.
				if ((ActiveBorders & Anchors.Left) == 0)
				{
					correctPosition.X = Math.Min(correctPosition.X, 0);
				}

				if ((ActiveBorders & Anchors.Right) == 0)
				{
					correctPosition.X = Math.Max(correctPosition.X, 0);
				}

				if ((ActiveBorders & Anchors.Top) == 0)
				{
					correctPosition.Y = Math.Min(correctPosition.Y, 0);
				}

				if ((ActiveBorders & Anchors.Bottom) == 0)
				{
					correctPosition.Y = Math.Max(correctPosition.Y, 0);
				}
			}

			var converter = owner.CalcPositionInSpaceOf(targetNode) + correctPosition;
			// The corrected point in target space is mapped into the parent's space, because
			// Position is expressed there.
			var correctPositionInParentSpace = targetNode.CalcTransitionToSpaceOf(owner.ParentWidget).TransformVector(converter);

			if (PositionResetType == PositionResetEnum.Preserve)
			{
				// Stored before the assignment so the next frame can subtract exactly this shift.
				previousOffset = correctPositionInParentSpace - owner.Position;
			}

			owner.Position = correctPositionInParentSpace;
		}
	}
}
