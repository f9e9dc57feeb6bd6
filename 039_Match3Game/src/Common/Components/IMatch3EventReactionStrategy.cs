/*
 * Pluggable reaction to board and level events: start, resource collection, bonus firing, updates,
 * final cascade steps and level completion.
 */
using System;
using Lime;

namespace Match3.Game.Common.Components
{
	public interface IMatch3EventReactionStrategy
	{
		IMatch3EventReactionStrategy BuildForUsage();
		void OnStart(IEnvironment environment);
		void OnBoardResourceCollected(Item item, DamageReason damageReason, Func<int, bool> startFlyResourceAction);
		void OnBoardBonusFired(Item item, DamageReason damageReason);
		void OnLevelCompleted(object sender, LevelCompleteArgs e);
		void OnUpdating();
		void OnFinalCascadeStarted();
		void OnFinalCascadeTurnConverted();

		/// <summary>
		/// Given to OnStart for reading board state, adding resources and mapping cells into a
		/// widget's coordinate space.
		/// </summary>
		public interface IEnvironment
		{
			Match3HostController.State BoardState { get; }
			void IncreaseResource(ItemKind kind, int amount);
			Vector2 GetCellPositionInSpaceOf(Widget space, IntVector2 cellPosition);
		}
	}
}
