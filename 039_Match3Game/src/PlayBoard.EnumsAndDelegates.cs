/*
 * Declares the nested enums, delegates and the saved-cell snapshot of the play board. It also adds
 * three small helper types: the bonus spawn flags, a weak link from a colorized item to a turn
 * counter, and the condition subscriptions of an adaptive hint. These types hold no behaviour
 * beyond simple checks. Their values are set and read by other members of the board.
 */
using System.Collections.Generic;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Match3.Game.AdaptiveHints;
using Match3.Game.Common.Components;
using Match3.Game.Mechanics;

namespace Match3.Game
{
	public partial class PlayBoard : Board, IPlayBoard, IMatch3BoardMonitorContext, IContextSeeker,
		IPlagueResolver, IMovingHardTrashResolver, ICellRaceResolver, ILinkedBrickResolver,
		ISyncLinkedBrickResolver, ISpawnerResolver, IColorDamagerResolver, IGoalsResolver,
		IMatch3EventReactionStrategy.IEnvironment
	{
		/// <summary>
		/// Tells what a score is tied to: a cell, or a vertical or horizontal wall.
		/// </summary>
		private enum CellScoreType
		{
			Cell,
			VerticalWall,
			HorizontalWall,
		}

		/// <summary>
		/// spawnsBonusAt is nullable, so a collected item may or may not name a cell for a new
		/// bonus; the bool result goes back to the caller.
		/// </summary>
		public delegate bool CollectedResourceCallback(Item item, IntVector2? spawnsBonusAt, bool silent, DamageReason damageReason);

		public delegate void FireBoardAnimationHandler(string effectId, float delay, bool force);

		/// <summary>
		/// Options for how an item colour is ranked when one is picked, including one that leaves
		/// out the worst colour.
		/// </summary>
		private enum ItemColorSelectionWay
		{
			Worst,
			Bad,
			BadExcludingWorst,
			Best,
		}

		public enum MatchType
		{
			Horizontal,
			Vertical,
			Square,
		}

		/// <summary>
		/// Carries a sound index as well as a sound id, and flags whether the match involved a
		/// bonus.
		/// </summary>
		public delegate void PlayMatchSoundHandler(int soundIndex, string matchSoundId, bool isBonus);

		/// <summary>
		/// When isIncompleteOnly is true, the handler is asked for only the goals that are not yet
		/// met.
		/// </summary>
		public delegate IEnumerable<GoalType> RequestGoalTypesHandler(bool isIncompleteOnly);

		/// <summary>
		/// Holds one cell's item, state, timer, fall data, teleport list and original mechanic, so
		/// that the cell can be stored and rebuilt as a unit.
		/// </summary>
		private struct SavedCellState
		{
			public Item item;
			public CellState state;
			public float timer;
			public int sideFall;
			public Direction currentFallSource;
			public List<IntVector2> teleports;
			public IMechanic OriginalMechanic;
		}

		/// <summary>
		/// Force and None let a caller change or skip the usual animation when a cell is put into
		/// the falling state.
		/// </summary>
		private enum SetFallingStateAniMode
		{
			Default,
			Force,
			None,
		}

		public delegate void TimeBonusActivatedCallback(Vector2 pos);

		/// <summary>
		/// Turn events fall into three groups: the combo or power-up that started a turn, a huge
		/// combo, and one event for each kind of goal that was reached.
		/// </summary>
		public enum TurnEvent
		{
			StartedWithCleaverAndCleaverCombo,
			StartedWithChiefsPowerCombo,
			StartedUsingShovel,
			StartedUsingEarthquake,
			StartedUsingWaterfall,
			StartedUsingCrossHammer,
			StartedUsingSwapper,
			StartedUsingPowerUp,
			HugeComboHappened,
			GoalReachedDrop,
			GoalReachedTrash,
			GoalReachedTrashInnateLevelOne,
			GoalReachedTrashInnateLevelTwo,
			GoalReachedHardTrash,
			GoalReachedMovingHardTrash,
			GoalReachedBonusLine,
			GoalReachedBonusLightning,
			GoalReachedBonusBomb,
			GoalReachedBonusKite,
			GoalReachedAnyBonus,
			GoalReachedHiddenObject,
			GoalReachedMatchAround,
			GoalReachedHoodedQuadSlices,
			GoalReachedColorQuadSlices,
			GoalReachedTrashPack,
			GoalReachedObstacle,
			GoalReachedResource,
			GoalReachedEggs,
			GoalReachedButter,
			GoalReachedWaffle,
			GoalReachedIce,
			GoalReachedDesert,
			GoalReachedWalkers,
			GoalReachedColorBrick,
			GoalReachedBubble,
			GoalReachedInfinitySlices,
			GoalReachedHardQuadSlices,
			GoalReachedPad,
			GoalReachedPadPack,
			GoalReachedSyncLinkedBrick,
			GoalReachedCoverFold,
			GoalReachedMarbleDamager,
			GoalReachedSurpriseBox,
		}
	}

	/// <summary>
	/// Auto generated bonuses and positions
	/// </summary>
	public class BonusSpawnResult
	{
		/// <summary>
		/// Whether a lightning bonus was spawned
		/// </summary>
		public bool IsLightningSpawned;
		
		/// <summary>
		/// Whether a kite bonus was spawned
		/// </summary>
		public bool IsKiteSpawned;
		
		/// <summary>
		/// Whether a line bonus was spawned
		/// </summary>
		public bool IsLineSpawned;

		/// <summary>
		/// Whether an area bomb bonus was spawned
		/// </summary>
		public bool IsAreaBombSpawned;

		/// <summary>
		/// Check for generated bonus
		/// </summary>
		public bool IsBonusSpawned()
		{
			// True as soon as any one of the four kinds was spawned; a fresh instance has all
			// flags false.
			return IsLightningSpawned || IsKiteSpawned || IsLineSpawned || IsAreaBombSpawned;
		}
	}

	/// <summary>
	/// Links a colorized item to a turn counter without keeping the item alive.
	/// </summary>
	internal class FlashBombColorize
	{
		/// <summary>
		/// Only a weak reference is held, so an item that has been removed elsewhere can still be
		/// collected.
		/// </summary>
		private readonly System.WeakReference<Item> weakItem;

		public int Turns;

		public FlashBombColorize(Item item)
		{
			weakItem = new System.WeakReference<Item>(item);
		}

		/// <summary>
		/// Returns false once the item has been collected; callers must check this before they use
		/// the item.
		/// </summary>
		public bool TryGetItem(out Item item) => weakItem.TryGetTarget(out item);
	}

	/// <summary>
	/// Keeps a hint type with its availability and appearance subscriptions, which can be stored
	/// and dropped together.
	/// </summary>
	internal class SubscribedAdaptiveHint
	{
		public readonly AdaptiveHintType hintType;
		public IConditionsSubscription availabilitySubscription;
		public IConditionsSubscription appearanceSubscription;

		public SubscribedAdaptiveHint(AdaptiveHintType hintType)
		{
			this.hintType = hintType;
		}
	}
}
