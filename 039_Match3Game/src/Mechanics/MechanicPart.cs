using System;
using System.Collections.Generic;
using Lime;
using Match3.Game.Common.Components.Mechanics;
using Match3.Game.Common.Extra;
using EntriesDescription = Match3.Game.Common.Extra.EntriesDescription;

namespace Match3.Game.Mechanics
{
    /// <summary>
    /// Part thrown out of a mechanic that can fly to one or more target cells, popped in reverse
    /// push order.
    /// </summary>
    public class MechanicPart : Disposable, IMechanicPart
    {
        private Stack<IntVector2> targetPositions;

        public event PartFlyStartHandler FlyStart;
        public event PartFlyEndHandler FlyEnd;

        /// <summary>
        /// Returns <c>true</c> if part animations time blocks player input. Otherwise returns <c>false</c>.
        /// </summary>
        public bool LockForAnimationTime { get; set; }

        /// <summary>
        /// Get visual for applying styles.
        /// </summary>
        public Widget Visual { get; }

        /// <summary>
        /// Return start animation delay time.
        /// </summary>
        public float StartDelay { get; }

        public bool AllowSpawnUnderSource { get; }

        /// <summary>
        /// Gets spawn offset specified in %.
        /// </summary>
        public Size DefaultSpawnOffset { get; }

        /// <summary>
        /// Returns <c>true</c> if a mechanic part thrown into fly.
        /// </summary>
        public bool IsThrownIntoFly { get; set; }

        /// <summary>
        /// Returns goal type bound with a mechanic part.
        /// </summary>
        public GoalType? GoalType { get; set; }

        /// <summary>
        /// Mechanic part spawn kind.
        /// </summary>
        public EntriesDescription.SpawnKind SpawnKind { get; set; }

        /// <summary>
        /// Spawn area identifiers.
        /// </summary>
        public List<int> SpawnAreasIds { get; }

        /// <summary>
        /// Return <c>true</c> if mechanic part should always use die animation while breaking. Otherwise - <c>false</c>.
        /// </summary>
        public bool AlwaysUseDieAnimation { get; }

        /// <summary>
        /// Returns whether the part should fly to the goal if it is completed
        /// </summary>
        public bool FlyToCompletedGoal { get; }

        public MechanicPart(MechanicPartTypeComponent part)
        {
            StartDelay = part.StartDelay;
            DefaultSpawnOffset = part.DefaultSpawnOffset;
            AllowSpawnUnderSource = part.SpawnUnderSelfEnabled;
            FlyToCompletedGoal = part.FlyToCompletedGoalEnabled;
            AlwaysUseDieAnimation = part.DieAnimationAlwaysUsed;
            GoalType = part.GoalType?.Type;
            SpawnKind = part.GetSpawnKind();
            Visual = part.BuildVisual();
            SpawnAreasIds = new List<int>(0);
        }

        protected override void PerformDispose()
        {
            FlyStart = null;
            FlyEnd = null;
            targetPositions?.Clear();
            SpawnAreasIds.Clear();
        }

        void IMechanicPart.PushTargetPosition(IntVector2 position)
        {
            // The stack is created only on the first push; parts without targets never allocate
            // it.
            if (targetPositions == null) targetPositions = new Stack<IntVector2>();

            targetPositions.Push(position);
        }

        /// <summary>
        /// Targets are returned last-in first-out; an empty or never-created stack yields false
        /// with a null position.
        /// </summary>
        bool IMechanicPart.TryPopTargetPosition(out IntVector2? cellPosition)
        {
            if (targetPositions?.Count > 0)
            {
                cellPosition = targetPositions.Pop();
                return true;
            }

            cellPosition = null;

            return false;
        }

        void IMechanicPart.RaiseFlyStart(bool flyToGoal, bool hasGoal) => FlyStart?.Invoke(flyToGoal, hasGoal, SpawnKind);

        void IMechanicPart.RaiseFlyEnd(IntVector2? targetPosition) => FlyEnd?.Invoke(targetPosition, SpawnKind);
    }
}
