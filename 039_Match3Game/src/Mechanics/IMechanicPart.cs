/*
 * A part a mechanic releases that can fly toward a goal or spawn target; it stores target
 * positions and exposes fly start and end events that carry its spawn kind.
 */
using System.Collections.Generic;
using Lime;
using Match3.Game.Common.Extra.EntriesDescription;

namespace Match3.Game.Mechanics
{
	public delegate void PartFlyStartHandler(bool flyToGoal, bool hasGoal, SpawnKind spawnKind);
	public delegate void PartFlyEndHandler(IntVector2? targetPosition, SpawnKind spawnKind);

	public interface IMechanicPart
	{
		event PartFlyStartHandler FlyStart;
		event PartFlyEndHandler FlyEnd;

		Widget Visual { get; }
		float StartDelay { get; }
		bool AllowSpawnUnderSource { get; }
		Size DefaultSpawnOffset { get; }
		List<int> SpawnAreasIds { get; }
		bool AlwaysUseDieAnimation { get; }
		bool FlyToCompletedGoal { get; }

		bool LockForAnimationTime { get; set; }
		bool IsThrownIntoFly { get; set; }
		GoalType? GoalType { get; }
		SpawnKind SpawnKind { get; }

		/// <summary>
		/// Neither raise method takes a SpawnKind, though both handler types receive one.
		/// </summary>
		void RaiseFlyStart(bool flyToGoal, bool hasGoal);
		void RaiseFlyEnd(IntVector2? targetPosition);
		void PushTargetPosition(IntVector2 position);
		/// <summary>
		/// The position comes out nullable, apart from the bool result.
		/// </summary>
		bool TryPopTargetPosition(out IntVector2? cellPosition);
	}
}
