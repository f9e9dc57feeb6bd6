/*
 * Resolves a flyable-entity target to a point inside a match-3 board cell, given in the coordinate
 * space of any widget. A fill-state helper tracks three conditions: a component is attached, the
 * target is built, and the owner is in game. Its start callback finds the Board through a context
 * seeker, and its clean callback drops it. Until a board is found, TryGetPositionInSpaceOf reports
 * failure. A cell or pivot passed to the constructor takes precedence over the serialized
 * CellPosition and Pivot.
 */
using System;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.FlyableEntity;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Match3.Game.Common
{
	[TangerineTooltip("Для указания таргета номером ячейки на борде.\nTo indicate the target with the cell number on the board.")]
    public class BoardFlyableEntityTarget : IFlyableEntityTarget
    {
	    private enum Condition
	    {
		    //Условия Старт/Стоп
		    OnInGameOwnerChanged,
		    OnComponentChanged,
        OnBuilt,
			}
	    /// <summary>
	    /// Overrides from the constructor; null means the serialized property is used, as
	    /// RealCellPosition and RealPivot show.
	    /// </summary>
	    private readonly IntVector2? runtimeCellPosition;
	    private readonly Vector2? runtimePivot;
	    private readonly FillStateHelper<Condition> fillStateHelper;

	    private FlyableEntityComponent ownerComponent;
	    private IContextSeeker contextSeeker;

	    private Board match3Board;

	    private IntVector2 RealCellPosition => runtimeCellPosition ?? CellPosition;
	    private Vector2 RealPivot => runtimePivot ?? Pivot;

	    /// <summary>
	    /// Used by deserialization: no seeker and no overrides, so OnStart later builds a seeker
	    /// from the owner node.
	    /// </summary>
	    public BoardFlyableEntityTarget() : this(default)
	    {
	    }

		private IntVector2 cellPosition = IntVector2.Zero;

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Координата ячейки на борде.\nThe coordinate of the cell on the board.")]
		public IntVector2 CellPosition
	    {
		    get { return this.cellPosition; }
		    [Obsolete("Yuzu Only")]
		    set { this.cellPosition = value; }
	    }

		private Vector2 pivot = Vector2.Half;

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Для того, чтоб задать положение внутри ячейки.\nTo set the position inside the cell.")]
		public Vector2 Pivot
	    {
		    get { return this.pivot; }
		    [Obsolete("Yuzu Only")]
		    set { this.pivot = value; }
	    }

	    /// <summary>
	    /// A null seeker is allowed; OnStart then creates one from the owner component's node if
	    /// that node exists.
	    /// </summary>
	    public BoardFlyableEntityTarget(IContextSeeker contextSeeker, IntVector2? position = default,
		    Vector2? pivot = default)
	    {
		    this.contextSeeker = contextSeeker;
		    runtimeCellPosition = position;
		    runtimePivot = pivot;

		    fillStateHelper = new FillStateHelper<Condition>(true, false, null,
			    onStartState: OnStart,
			    onCleanState: OnStop);
	    }

	    public bool TryGetPositionInSpaceOf(Widget space, out Vector2 position)
	    {
		    if (space is null || match3Board is null)
		    {
			    position = default;
			    return false;
		    }

		    var tempPosition = match3Board.GetCellPositionInSpaceOf(space, RealCellPosition, RealPivot);
		    // A coordinate that is not a number is reported as failure with a zero position, so
		    // callers never receive it.
		    if (!tempPosition.X.IsNumber() || !tempPosition.Y.IsNumber())
		    {
			    position = Vector2.Zero;
			    return false;
		    }

		    position = tempPosition;
		    return true;
	    }

	    private void OnStop()
	    {
		    // Clearing the board makes TryGetPositionInSpaceOf return false until the next start.
		    match3Board = default;
	    }

	    private void OnStart()
	    {
		    var owner = ownerComponent?.Owner;

		    // The created seeker is stored and reused on later starts, even if the owner component
		    // changes afterwards.
		    if (contextSeeker is null && owner != null)
			    contextSeeker = new DefaultNodesContextSeeker(owner);

		    if (contextSeeker != null)
			    match3Board = contextSeeker.FindContext<Board>();
	    }

	    void IFlyableEntityTarget.OnComponentOwnerChanged(FlyableEntityComponent owner)
		{
			OnComponentOwnerChangedPartial(owner);
		}

		void IFlyableEntityTarget.OnOwnerChanged()
		{
		}

		void IFlyableEntityTarget.OnBuilt()
		{
			OnBuiltPartial();
		}

		void IFlyableEntityTarget.OnInGameOwnerChanged()
		{
			OnInGameOwnerChangedPartial();
		}

		private void OnComponentOwnerChangedPartial(FlyableEntityComponent owner)
		{
			// Attaching a component starts this condition, and detaching it (null) stops it.
			if (owner != default)
				fillStateHelper.Start(Condition.OnComponentChanged);
			else
				fillStateHelper.Stop(Condition.OnComponentChanged);

			ownerComponent = owner;
		}

		private void OnBuiltPartial()
		{
			fillStateHelper.Start(Condition.OnBuilt);
		}

		private void OnInGameOwnerChangedPartial()
		{
			// Starts only when an owner node exists and is in game; any other case, including no
			// component, stops this condition.
			if (ownerComponent?.Owner != default && ownerComponent.Owner.IsInGame())
			{
				fillStateHelper.Start(Condition.OnInGameOwnerChanged);
				return;
			}

			fillStateHelper.Stop(Condition.OnInGameOwnerChanged);
		}
	}
}
