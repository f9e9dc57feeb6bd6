/*
 * Names the causes of a cell break. Default is zero, so an unset value reads as Default. Hammer,
 * line and box-clear causes get one member per side or axis their effect travels along.
 */
namespace Match3.Game
{
	internal enum BreakType
	{
		Default = 0,
		Earthquake,
		Waterfall,
		Kite,
		Shovel,
		CrossHammerUp,
		CrossHammerRight,
		CrossHammerDown,
		CrossHammerLeft,
		Flash,
		FlashAndFlash,
		FlashAndFlashFinish,
		Tornado,
		LineVerticalUp,
		LineVerticalDown,
		LineVerticalCenter,
		LineHorizontalLeft,
		LineHorizontalRight,
		LineHorizontalCenter,
		LineBoxClearLeft,
		LineBoxClearUp,
		LineBoxClearRight,
		LineBoxClearDown,
		MatchTwoAreaBombs,
		Tap,
		BoardCleanUp,
		PlagueConsumption,
		SurpriseBox,
		Walker,
		MarbleDamager,
		AreaBomb,
		KiteTakeOff,
		TrashRemovedByHiddenObject,
	}
}
