/*
 * Runs the single flight of a mechanic part's node. ProvideType takes the part and picks a
 * destination: a board cell when the part pops a target position, a goal icon when it counts
 * toward a goal, or a death animation otherwise. It then moves the node into the right container
 * and starts one marker of the configured animation. Every acceptor referenced through the Path
 * helper receives the chosen FlyableEntityPath before the animation runs. Crossing the end marker
 * reports the finish to the part, and the node is disposed once the animation stops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.FlyableEntity;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;
using Match3.Game.Mechanics;

namespace Match3.Game.Common.Components.Mechanics
{
	[TangerineRegisterComponent]
	[TangerineMenuPath("Match3Mechanics/")]
	[TangerineTooltip(
		"Необходим для полета частей механики.\n\n" +
		"Need mechanic's flying part flying")]
	public partial class MechanicPartEntityComponent : CitronComponent<MechanicPartEntityComponent>, IMechanicPartEntity, IPropertyLocker
	{
		/// <summary>
		/// Set on the first accepted part and never cleared, so a component launches at most one
		/// flight; later calls return at once.
		/// </summary>
		private bool isThrownIntoFly;
		/// <summary>
		/// Maps each ModeType to a marker id on the owner node, alongside the one animation id that
		/// all modes run in.
		/// </summary>
		private readonly SelectAnimationsHelper<ModeType> modeSelectAnimationHelper;

		private readonly LimeReferenceHelper<IObjectAcceptor<FlyableEntityPath>>
			targetFlyableEntityPathReferenceHelper;

		void IMechanicPartEntity.ProvideType(IMechanicPart mechanicPart)
		{
			// Repeat calls and null parts return without raising any event on the part.
			if (isThrownIntoFly || mechanicPart == null)
			{
				return;
			}

			isThrownIntoFly = true;

			// With no owner there is no node to animate, so the flight ends at once with a null
			// cell.
			if (Owner == null)
			{
				mechanicPart.RaiseFlyEnd(null);
				return;
			}

			var node = Owner.AsWidget;
			var contextSeeker = new DefaultNodesContextSeeker(node);
			var match3HostController = contextSeeker.FindContext<Match3HostController>();
			// A popped target cell means the part spawns onto the board; no cell marks it
			// non-spawning, so it either flies to a goal or dies in place.
			var isNonspawning = !mechanicPart.TryPopTargetPosition(out var cellPosition);
			// True only when the part has a goal type and the host reports that goal for the
			// part's FlyToCompletedGoal setting.
			var isDestroyedGoal = mechanicPart.GoalType.HasValue && match3HostController != null &&
			                      match3HostController.ContainsGoal(mechanicPart.GoalType.Value,
				                      mechanicPart.FlyToCompletedGoal);

			// The start is raised before the board check, so the part sees a start followed by an
			// end even when no board is found.
			mechanicPart.RaiseFlyStart(isNonspawning, isDestroyedGoal);

			if (match3HostController?.board == null)
			{
				Log.Instance.Warning("The context of the Match3HostController was not found");
				RaiseFlyEnd();
				node?.UnlinkAndDispose();
				return;
			}

			if (mechanicPart.GoalType.HasValue)
			{
				node.Id = mechanicPart.GoalType.ToString();
			}

			// StartBoard is the default marker. A non-spawning part switches to StartGoal when it
			// flies to a found goal without the forced die animation, and to Die in every other
			// non-spawning case. Example: no cell, goal found and AlwaysUseDieAnimation false
			// gives StartGoal, while the same with AlwaysUseDieAnimation true gives Die.
			var animationId = modeSelectAnimationHelper.AnimationId;
			var markerId = modeSelectAnimationHelper.GetMarkerId(ModeType.StartBoard);
			var endMarkerId = modeSelectAnimationHelper.GetMarkerId(ModeType.End);

			if (isNonspawning && isDestroyedGoal && !mechanicPart.AlwaysUseDieAnimation)
			{
				markerId = modeSelectAnimationHelper.GetMarkerId(ModeType.StartGoal);
			}
			else if (isNonspawning)
			{
				if (!isDestroyedGoal || mechanicPart.AlwaysUseDieAnimation)
				{
					markerId = modeSelectAnimationHelper.GetMarkerId(ModeType.Die);
				}
			}

			// Kept for the dying case, and also when no matching goal view is found.
			IFlyableEntityTarget flyableEntityTarget = new BaseFlyableEntityTarget();

			// The node stays under the board's widgets unless it flies to a goal, in which case it
			// moves into the goal flying container.
			var parentContainer = match3HostController.board.widgets as Widget;
			var container = parentContainer;

			if (isNonspawning)
			{
				if (isDestroyedGoal && !mechanicPart.AlwaysUseDieAnimation)
				{
					container = match3HostController.GetGoalFlyingEntitiesContainer();
					// Matches the part's goal type. The target is the parent of that goal's view,
					// addressed by Id relative to the node.
					var goalFlyImage = match3HostController.Goals.FirstOrDefault(g => g.Type == mechanicPart.GoalType.GetValueOrDefault() && mechanicPart.GoalType != null)?.View;
					if (goalFlyImage != null)
					{
						flyableEntityTarget = new NodeFlyableEntityTarget(goalFlyImage.Parent.Id,
							ReferenceTargetPathTypeEnum.Relative, true);
					}
				}
				else
				{
					// Dying parts stay in the board container, drawn on the dying layer.
					node.Layer = BoardLayerResolver.Resolve(BoardLayer.DyingItems);
				}
			}
			else
			{
				// Spawning parts are drawn on the flying layer and aim at the popped cell.
				node.Layer = BoardLayerResolver.Resolve(BoardLayer.FlyingItems);
				flyableEntityTarget = new BoardFlyableEntityTarget(
					match3HostController, cellPosition.Value);
			}

			if (container != null && parentContainer != null)
			{
				// Both transforms and the position are computed before Unlink, because they depend
				// on the node's current parent.
				var transitionMatrix = (parentContainer.CalcTransitionToSpaceOf(container));
				var transitionMatrix2 = (match3HostController.board.CalcTransitionToMechanicsContainerFor(node.ParentWidget));
				var childPosition = match3HostController.board.CalcPositionInSpaceOfMechanicsContainerFor(node);

				// The position is first expressed in the mechanics container's space, then carried
				// into the target container's space.
				var transitionedPositionOffset = childPosition * transitionMatrix;
				// Scale goes through both matrices with the transformed origin subtracted, so only
				// the linear part applies and translation drops out.
				var transitionedScale = (node.Scale * transitionMatrix2 * transitionMatrix) - Vector2.Zero * transitionMatrix2 * transitionMatrix;
				node.Unlink();
				node.AddToNode(container);
				node.Scale = transitionedScale;
				node.Position = transitionedPositionOffset;
			}

			foreach (var targetReference in targetFlyableEntityPathReferenceHelper.EnumerateReferencedInstances())
			{
				// Every acceptor gets a path from a base target to the chosen destination.
				targetReference.Value = new FlyableEntityPath(new BaseFlyableEntityTarget(), flyableEntityTarget);
			}

			// A missing animation or marker disposes the node and still reports the fly end to the
			// part.
			if (!node.Animations.TryFind(animationId, out var animation))
			{
				Log.Instance.Warning($"Animation with id {animationId} is missed");
				node.UnlinkAndDispose();
				RaiseFlyEnd();
				return;
			}

			if (!animation.TryRun(markerId))
			{
				Log.Instance.Warning($"Marker with id {markerId} is missed");
				node.UnlinkAndDispose();
				RaiseFlyEnd();
				return;
			}

			Marker startMarker = animation.Markers.Find(markerId);
			// The end marker is the first one after the start frame that has the End id or is a
			// jump, so reaching a jump also ends the flight.
			var endMarker = animation.Markers.FirstOrDefault(marker => marker.Frame > startMarker.Frame && (marker.Id == endMarkerId || marker.Action == MarkerAction.Jump));
			if (endMarker == null)
			{
				node.UnlinkAndDispose();
				RaiseFlyEnd();
				return;
			}

			match3HostController.LockLongBoardAreaChangeTimer(node.AnimationSpeed);
			// When requested, the target cell is kept from falling for the time between the
			// markers; a start at 0.2 and an end at 1.0 lock it for 0.8.
			if (mechanicPart.LockForAnimationTime && cellPosition.HasValue &&
			    match3HostController.board.TryGetCell(cellPosition.Value, out var cell))
			{
				cell.LockFromFalling((float)(endMarker.Time - startMarker.Time));
			}

			// The fly end fires when the end marker is crossed, and the node is disposed once the
			// animation is stopped.
			endMarker.CustomAction += RaiseFlyEnd;
			animation.ScheduleAssuredStopped(node.UnlinkAndDispose, true);
			return;

			// Captures cellPosition, so every end report after the owner check carries the same
			// popped cell value.
			void RaiseFlyEnd()
			{
				mechanicPart.RaiseFlyEnd(cellPosition);
			}
		}
	}

	public partial class MechanicPartEntityComponent
	{
		/// <summary>
		/// Selects which configured marker a flight starts from or treats as its end.
		/// </summary>
		public enum ModeType
		{
			StartGoal,
			StartBoard,
			Die,
			End,
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip("Ссылка на FlyableEntityComponent, в который передается позиция.\n\n" +
		                  "Reference on FlyableEntityComponent, in which position is transferring.")]
		public LimeReferenceHelper<IObjectAcceptor<FlyableEntityPath>> TargetFlyableEntityPathReference
		{
			get => targetFlyableEntityPathReferenceHelper;
			// The field is readonly, so the setter syncs the value into the existing helper rather
			// than replacing it.
			set => targetFlyableEntityPathReferenceHelper.SyncSetWith(value);
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor("TangerineListAnimationIds")]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip("Анимации полета части.\n\n" +
		                  "Animation of the flight part.")]
		public string ModeAnimationId
		{
			get => modeSelectAnimationHelper.DisplayAnimationId;
			set => modeSelectAnimationHelper.DisplayAnimationId = value;
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor("TangerineListMarkerIds")]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip("Маркер анимации, стартующий полет части в цель.\n\n" +
		                  "An animation marker that starts the flight of a piece to goal.")]
		public string StartGoalMarkerId
		{
			get => modeSelectAnimationHelper.GetMarkerId(ModeType.StartGoal);
			set => modeSelectAnimationHelper.SetMarkerId(ModeType.StartGoal, value);
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor("TangerineListMarkerIds")]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip("Маркер анимации, стартующий полет части на доску.\n\n" +
		                  "An animation marker that starts the flight of a piece onto the board.")]
		public string StartBoardMarkerId
		{
			get => modeSelectAnimationHelper.GetMarkerId(ModeType.StartBoard);
			set => modeSelectAnimationHelper.SetMarkerId(ModeType.StartBoard, value);
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor("TangerineListMarkerIds")]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip("Маркер анимации, стартующий умирание части.\n\n" +
		                  "The animation marker that starts the dying part.")]
		public string DieMarkerId
		{
			get => modeSelectAnimationHelper.GetMarkerId(ModeType.Die);
			set => modeSelectAnimationHelper.SetMarkerId(ModeType.Die, value);
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor("TangerineListMarkerIds")]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip("Маркер анимации, при пересечении которого, отработает бизнес-логика окончания полета.\n\n" +
		                  "The animation marker, at the intersection of which, the business logic of the end of the flight will work out.")]
		public string EndMarkerId
		{
			get => modeSelectAnimationHelper.GetMarkerId(ModeType.End);
			set => modeSelectAnimationHelper.SetMarkerId(ModeType.End, value);
		}
	}

	public partial class MechanicPartEntityComponent
	{
		public MechanicPartEntityComponent()
		{
			// Default marker names per mode; Die defaults to the name StartDie, not Die.
			modeSelectAnimationHelper =
				new SelectAnimationsHelper<ModeType>(Owner, "Mode", new[]
				{
					(ModeType.StartGoal, "StartGoal"),
					(ModeType.StartBoard, "StartBoard"),
					(ModeType.Die, "StartDie"),
					(ModeType.End, "End")
				});
			targetFlyableEntityPathReferenceHelper =
				new LimeReferenceHelper<IObjectAcceptor<FlyableEntityPath>>(this, "Path");
		}
		
		/// <summary>
		/// Hands the new owner to the helper so animation and marker lookups use the node this
		/// component is attached to.
		/// </summary>
		protected override void OnOwnerChanged(Node oldOwner)
		{
			base.OnOwnerChanged(oldOwner);
			modeSelectAnimationHelper.OnOwnerChanged(Owner);
		}

		/// <summary>
		/// Supply the editor dropdowns named in the property attributes.
		/// </summary>
		public IEnumerable<ValueTuple<string, object>> TangerineListAnimationIds()
		{
			return modeSelectAnimationHelper.TangerineListAnimationIds();
		}

		public IEnumerable<ValueTuple<string, object>> TangerineListMarkerIds()
		{
			return modeSelectAnimationHelper.TangerineListMarkerIds();
		}

		bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
		{
			// Only external queries lock anything: the animation, marker and path settings; every
			// other property or internal query is unlocked.
			if (isExternal)
				switch (propertyName)
				{
					case nameof(ModeAnimationId):
					case nameof(StartGoalMarkerId):
					case nameof(StartBoardMarkerId):
					case nameof(DieMarkerId):
					case nameof(EndMarkerId):
					case nameof(TargetFlyableEntityPathReference):
						return true;
				}

			return false;
		}
	}
}
