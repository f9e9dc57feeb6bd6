namespace Match3.Game
{
	/// <summary>
	/// Ordinals follow declaration order; insert new events only before Generic or at the end if
	/// values are stored.
	/// </summary>
	public enum SpecialInGameEvent
	{
		/// <summary>
		/// Raised on a win with zero moves remaining.
		/// </summary>
		PerfectMatch,					// Level WON with 0 unused moves
		AtTimedLevel,					// Level STARTED being a timer level
		/// <summary>
		/// Raised at start once the level has been failed three times.
		/// </summary>
		AtHardLevel,					// Level STARTED and has already been failed 3 times 

		AfterLosing2OrMoreTimes,		// At level WON when player has lost with less than 3 lives at ANY moment of this level

		UsingCleaverCleaverOnLastTurn,	// Level WON, and player will need to use 2 cleavers next turn
		UsingChefsPowerOnLastTurn,		// Level WON, and player needs 3x chefs cap to finish
		UsingShovelOnLastTurn,			// Level WON, and player needs shovel to finish
		UsingEarthquakeOnLastTurn,		// Level WON, and player needs earthquake to finish
		UsingWaterfallOnLastTurn,		// Level WON, and player needs waterfall to finish
		UsingPowerUpOnLastTurn,			// Level WON, and player has used powerup on last turn (after a boooster use, any boosters)

		/// <summary>
		/// Despite the name, the condition is winning at turn 12 or earlier.
		/// </summary>
		WithAtLeast12MovesLeft,			// Level WON, win completed at turn 12 or less
		WithHugeCombo,					// Level WON, one of the combos was sufficient to gain at least 4 stars
		WithPlates,						// Level WON, while we had plates in this level (was Tower of Pisa)

		/// <summary>
		/// Per-drop events fire during play, not only at the end.
		/// </summary>
		CompletingDrops,				// When dropping a drop, when dropping the ingredient
		CompletingTiles,				// When dropping km tiles
		CompletingTrash,				// When dropping a trash

		CompletingTrashInnateLevelOne,	// When dropping a lvl 1 trash
		CompletingTrashInnateLevelTwo,	// When dropping a lvl 2 trash
		CompletingKnives,				// When completing a bonus component on a knives fail
		CompletingAxes,					// When completing a bonus component on a axes fail

		CompletingBombs,				// When completing a bonus component on a bombs fail
		CompletingKites,				// When completing a bonus component on a kites fail
		CompletingAnyBonuses,			// When completing any bonus component failure

		CompletingHiddenObject,			// When completing a ***hidden*** object ("kumushki"), also when a trash hides
		CompletingObstacles,			// When completing an obstacle like a crate, a small, a medium, or a big
		CompletingEggs,					// When completing an eggs voucher
		CompletingButter, 				// When completing a butter obstacle
		CompletingWaffles,				// When completing a waffles goal
		CompletingResources,			// When completing any resource collection counter (step counters)

		// Hype messages, or debug messages
		Generic 						// Generic message, will be used for debug to show messages that does not fit any other categories
	}
}
