/*
 * Keeps the owner node aligned with a referenced node. For widgets it copies the position,
 * rotation, pivot and size or scale, mapped into the owner's parent space. For 3D nodes it copies
 * the position and rotation when both nodes share a viewport. UpdateInner does all the work: it
 * runs in OnPreLateUpdate, runs again in OnLateUpdate and OnPostLateUpdate only when Chained is
 * set, and also runs when the reference helper invokes FillState. The global matrices of both
 * nodes are cached after each pass, so a pass in which neither node moved returns early.
 */
using System;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core2.Common.Components
{
	/// <summary> [Art]
	/// Подстраивает размер, позицию, поворот или пивот виджета под параметры выбранного виджета.
	///
	/// Adjusts the size, position, rotation or pivot of the widget to the parameters of the selected widget.</summary>
	[TangerineRegisterComponent]
	[TangerineMenuPath("Layout/")]
	[TangerineTooltip("[Art]\nПодстраивает размер, позицию, поворот или пивот виджета под параметры выбранного виджета.\n\nAdjusts the size, position, rotation or pivot of the widget to the parameters of the selected widget.")]
	public class AdaptiveToTargetComponent: Core1.Common.CitronLifeCycle.CitronComponent<AdaptiveToTargetComponent>
	{
		/// <summary>
		/// Ignore leaves size and scale untouched. LeashSize writes the converted size into the
		/// owner's Size. LeashScale keeps Size and writes the size ratio into Scale.
		/// </summary>
		public enum FitTypeEnum { Ignore, LeashSize, LeashScale };

		[YuzuMember, Obsolete("Yuzu Only")]
		[TangerineTooltip("Референс ноды, под которую идет подстроение.\n\nReference node for which the leashing is going.")]
		public LimeReferenceHelper<Node> TargetNodeHelperReference
		{
			get => targetNodeReferenceHelper;
			// The field is readonly, so the setter syncs the incoming values into the existing
			// helper, and the FillState callback wired in the constructor stays attached.
			set => targetNodeReferenceHelper.SyncSetWith(value);
		}
		
		/// <summary>
		/// DontSerialize always returns false, so Yuzu does not write this property or
		/// TargetPathType. Both only forward to the helper, which holds the path itself.
		/// </summary>
		[YuzuMember] 
		[YuzuSerializeIf(nameof(DontSerialize))]
		public string TargetPath
		{
			get => targetNodeReferenceHelper.TargetPath;
			[Obsolete("Yuzu Only")]
			set => targetNodeReferenceHelper.TargetPath = value;
		}
		
		[YuzuMember] 
		[YuzuSerializeIf(nameof(DontSerialize))]
		public ReferenceTargetPathTypeEnum TargetPathType
		{
			get => targetNodeReferenceHelper.TargetPathType;
			[Obsolete("Yuzu Only")]
			set => targetNodeReferenceHelper.TargetPathType = value;
		}

		[YuzuMember, TangerineTooltip("Нужно ли привязывать позицию овнера к цели.\n\nIs need to leash position of owner's position to target.")]
		public bool LeashPosition
		{
			get => leashPosition;
			[Obsolete("Yuzu Only")]
			set => leashPosition = value;
		}

		[YuzuMember, TangerineTooltip("Нужно ли привязывать поворот овнера к цели.\n\nIs need to leash rotation of owner's position to target.")]
		public bool LeashRotation
		{
			get => leashRotation;
			[Obsolete("Yuzu Only")]
			set => leashRotation = value;
		}

		[YuzuMember, TangerineTooltip("Нужно ли привязывать пивот овнера к цели.\n\nIs need to leash pivot of owner's position to target.")]
		public bool LeashPivot
		{
			get => leashPivot;
			[Obsolete("Yuzu Only")]
			set => leashPivot = value;
		}

		[YuzuMember, TangerineTooltip("Тип привязывания размера овнера к цели:\nIgnore – не привязывать;\nLeashSize – привязывать через изменение размера овнера;\nLeashScale – привязывать через изменение скейла овнера.\n\nType of leashing the size of the owner to target:\nIgnore – do not leash;\nLeashSize – leash through the resizing of the owner;\nLeashScale – leash through the rescaling of the owner.")]
		public FitTypeEnum FitType
		{
			get => fitType;
			[Obsolete("Yuzu Only")]
			set => fitType = value;
		}

		[YuzuMember, TangerineTooltip("Нужно ли сильно привязывать. Если да – больше нагрузка.\n\nIs need to leash tightly. If yes – more calculations.")]
		public bool Chained
		{
			get => chained;
			[Obsolete("Yuzu Only")]
			set => chained = value;
		}
		
		/// <summary>
		/// Global matrix of the referenced node from the last completed pass. It is null before the
		/// first pass or when that node is neither a widget nor a Node3D.
		/// </summary>
		private Matrix44? targetOldTransformMatrix;
		/// <summary>
		/// The owner's global matrix, read after the last pass applied its changes. It is compared
		/// with the current value to detect movement.
		/// </summary>
		private Matrix44? sourceOldTransformMatrix;
		
		private bool leashPosition = true;
		private bool leashRotation = true;
		private bool leashPivot = true;
		private FitTypeEnum fitType = FitTypeEnum.LeashSize;
		private bool chained = false;

		private readonly LimeReferenceHelper<Node> targetNodeReferenceHelper;
		
		public AdaptiveToTargetComponent()
		{
			// The helper starts with an empty Indexed path. FillState is passed as its final
			// argument, so the helper can run a primary update itself.
			targetNodeReferenceHelper = new LimeReferenceHelper<Node>(this, String.Empty, ReferenceTargetPathTypeEnum.Indexed, true, false, null, null, null, FillState);
		}

		[Obsolete("Yuzu Only")]
		public bool DontSerialize()
		{
			return false;
		}

		protected override void OnPreLateUpdate(float delta)
		{
			base.OnPreLateUpdate(delta);
			// Primary pass, which runs every frame regardless of Chained.
			UpdateInner(isSecondary: false);
		}

		protected override void OnLateUpdate(float delta)
		{
			base.OnLateUpdate(delta);
			// Secondary passes run only when Chained is set, so movement between late-update
			// stages is picked up in the same frame, at the cost of up to three passes per frame.
			UpdateInner(isSecondary: true);
		}

		protected override void OnPostLateUpdate(float delta)
		{
			base.OnPostLateUpdate(delta);
			UpdateInner(isSecondary: true);
		}

		private void UpdateInner(bool isSecondary)
		{
			// Returns a widget's LocalToWorldTransform widened to Matrix44, a Node3D's
			// GlobalTransform, or null for a null node or any other node type.
			Matrix44? GetGlobalMatrix(Node srcNode)
			{
				if (srcNode?.AsWidget is Widget widget) return (Matrix44)widget.LocalToWorldTransform;
				if (srcNode is Node3D node3d) return node3d.GlobalTransform;
				return default;
			}
			
			if (!Chained && isSecondary) return;
			var targetNode = targetNodeReferenceHelper.GetFirstOrDefaultInstance();
			if (targetNode == default) return;
			
			var targetWidget = Owner.AsWidget;
			var targetNode3D = Owner as Node3D;
			var srcWidget = targetNode.AsWidget;
			var srcNode3D = targetNode as Node3D;
			
			var srcGlobalMatrix = GetGlobalMatrix(targetNode);
			var tarGlobalMatrix = GetGlobalMatrix(Owner);
			// Exits early when nothing moved. Each side counts as unchanged if its current matrix
			// equals the cached one, or if both are null. For example, a static widget following a
			// static widget returns here from the second pass on, and moving either one forces a
			// full pass.
			if ((srcGlobalMatrix.HasValue && targetOldTransformMatrix.HasValue && targetOldTransformMatrix.Value.Equals(srcGlobalMatrix.Value)
			     || (!targetOldTransformMatrix.HasValue && !srcGlobalMatrix.HasValue))
			    && (tarGlobalMatrix.HasValue && sourceOldTransformMatrix.HasValue && sourceOldTransformMatrix.Value.Equals(tarGlobalMatrix.Value)
			        || (!sourceOldTransformMatrix.HasValue && !tarGlobalMatrix.HasValue))) return;
			
			if (targetNodeReferenceHelper.IsMany())
			{
				Log.Instance.Warning($"Many targets for {nameof(AdaptiveToTargetComponent)} in {Owner} " + 
				                     $"for TargetPath \"{TargetPath}\" it can perform undefined behaviour");
			}
			
			if (targetWidget != default)
			{
				// Widget leashing, apart from the 3D-to-screen position path, requires both
				// widgets to have the same topmost parent widget. Otherwise the owner is left
				// untouched.
				bool isSameTopmostParentWidget = srcWidget != default && srcWidget.FindTopmostParentWidget() == targetWidget.FindTopmostParentWidget();

				if (LeashPosition)
				{
					if (isSameTopmostParentWidget)
					{
						// The referenced widget's position is expressed in the coordinates of the
						// owner's parent, so assigning it to Position places the owner on it.
						if (srcWidget.TryCalcPositionInSpaceOf(parent: targetWidget.ParentWidget, out var position))
						{
							targetWidget.Position = position;
						}
					}

					// A Node3D reference is projected to the screen through its viewport. It is
					// then moved into the parent's local space by the inverse of the parent's
					// LocalToWorldTransform, and transforming the zero vector takes the
					// translation. If both branches apply, this one wins because it runs second.
					if (srcNode3D != default && srcNode3D.FindTopmostParentWidget() == targetWidget.FindTopmostParentWidget()
					    && targetWidget.ParentWidget.IsTransitionToThisSpaceCalculatabe())
					{
						var pos = srcNode3D.Viewport.WorldToScreenPoint(srcNode3D.GlobalTransform.Translation);
						targetWidget.Position = (Matrix32.Translation((Vector2)pos) * targetWidget.ParentWidget.LocalToWorldTransform.CalcInversed())
							.TransformVector(Vector2.Zero);
					}
				}

				// Rotation comes from the whole transition into the owner's parent space, so it
				// includes the rotations of every ancestor between the two.
				if (LeashRotation && isSameTopmostParentWidget && srcWidget.TryCalcTransitionToSpaceOf(targetWidget.ParentWidget, out var unchainedTransition))
				{
					targetWidget.Rotation = unchainedTransition.ExtractRotation();
				}

				if (LeashPivot && isSameTopmostParentWidget)
				{
					targetWidget.Pivot = srcWidget.Pivot;
				}

				// The size is scaled by the transition's scale. Example: a referenced Size of
				// 100x50 with a transition scale of 2x2 gives 200x100. LeashSize then sets Size to
				// 200x100, while LeashScale with an owner Size of 50x50 sets Scale to 4x2.
				if (isSameTopmostParentWidget && srcWidget.TryCalcTransitionToSpaceOf(targetWidget.ParentWidget, out var transition))
				{
					var unchainedScale = transition.ExtractScale();
					var convertedSize = srcWidget.Size * unchainedScale;

					switch (FitType)
					{
						case FitTypeEnum.LeashSize:
							targetWidget.Size = convertedSize;
							break;
						case FitTypeEnum.LeashScale:
							var targetScale = targetWidget.Scale;
							// An axis whose owner size is near zero keeps its current scale, which
							// avoids dividing by zero.
							if (!targetWidget.Size.X.EqualsApproximate(0))
							{
								targetScale.X = convertedSize.X / targetWidget.Size.X;
							}

							if (!targetWidget.Size.Y.EqualsApproximate(0))
							{
								targetScale.Y = convertedSize.Y / targetWidget.Size.Y;
							}

							targetWidget.Scale = targetScale;
							break;
					}
				}
			}

			// Runs only when both nodes are Node3D, share a viewport and
			// IsTransitionToThisSpaceCalculatabe holds for the owner. It is independent of the
			// widget branch above.
			if (targetNode3D != default && srcNode3D != default
			    && srcNode3D.Viewport == targetNode3D.Viewport && targetNode3D.IsTransitionToThisSpaceCalculatabe())
			{
				if (LeashPosition || LeashRotation)
				{
					// Multiplying by the owner's global inverse and then by its local transform
					// maps the referenced node's global transform into the owner's parent space.
					// Its translation and rotation can then be assigned directly.
					Matrix44 toParent3dRoot = srcNode3D.GlobalTransform * targetNode3D.GlobalTransformInverse
						                          * targetNode3D.LocalTransform;
					if (LeashPosition)
					{
						targetNode3D.Position = toParent3dRoot.TransformVector(Vector3.Zero);
					}

					if (LeashRotation)
					{
						targetNode3D.Rotation = toParent3dRoot.Rotation;
					}
				}
			}
			
			// The owner's matrix is read again after the writes above, so the next pass compares
			// against the aligned state. Without this, every pass would see movement and reapply.
			targetOldTransformMatrix = srcGlobalMatrix;
			sourceOldTransformMatrix = GetGlobalMatrix(Owner);
		}

		private void FillState()
		{
			UpdateInner(isSecondary: false);
		}
	}
}
