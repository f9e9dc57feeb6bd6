/*
 * Ranks swap outcomes from GoalBonusSpawn at 0 to Regular at 8; None is -1.
 */
namespace Match3.Game
{
	public enum SwapPriority
	{
		None = -1,
		GoalBonusSpawn = 0,
		LightningSpawn = 1,
		BombSpawn = 2,
		LineSpawn = 3,
		KiteSpawn = 4,
		GoalAchieving = 5,
		DoubleBonusOrLightningFire = 6,
		SingleBonusFire = 7,
		Regular = 8
	}
}
