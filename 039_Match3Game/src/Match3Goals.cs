using Lime;

namespace Match3.Game
{
	/// <summary>
	/// Values are positional from HiddenObject = 0; append new goals at the end to keep stored
	/// numbers stable.
	/// </summary>
	public enum GoalType
	{
		HiddenObject = 0,           //destroy objects
		Drop,                       //collect dropped objects
		MatchAround,                //around border destroy something
		HoodedQuadSlices,           //destroy quad marble sliced blocks
		ColorQuadSlices,            //destroy colored quad marble sliced blocks
		Res1,                       //destroy cell with res1
		Res2,                       //destroy cell with res2
		Res3,                       //destroy cell with res3
		Marble1,                    //destroy cell with marble1
		Marble2,                    //destroy cell with marble2
		Marble3,                    //destroy cell with marble3
		Marble4,                    //destroy cell with marble4
		Marble5,                    //destroy cell with marble5
		Marble6,                    //destroy cell with marble6
		Marble7,                    //destroy cell with marble7
		Marble8,                    //destroy cell with marble8
		BonusLine,                  //destroy cell with line Bonus
		BonusBomb,                  //destroy cell with Bomb Bonus
		BonusKite,                  //destroy cell with Kite Bonus
		BonusLightning,             //destroy cell with Lightning Bonus
		AnyBonus,                   //destroy cell with any Bonus
		/// <summary>
		/// SpawnKind maps both the trash item kinds and the "Trash" id here.
		/// </summary>
		Trash,                      //destroy cell with trash (level 1)
		HardTrash,                  //destroy cell with hard trash (level 2)
		MovingHardTrash,            //destroy cell with moving hard trash
		Obstacle,                   //destroy cell with obstacle
		Score,                      //destroy cell with score > N
		Eggs,                       //destroy cell with egg galantine
		Butter,                     //destroy cell with cream
		Waffle,                     //destroy cell with waffle
		Ice,                        //destroy cell with ice
		Desert,
		Walker,
		GravityCap,
		Plague,
		HardBrick,
		Crawler,
		TrashPack,
		ColorBrick,
		Bubble,						//destroy cell with bub
		InfinitySlices,				//destroy infinity quad marble sliced blocks
		HardQuadSlices,				//destroy hard quad marble sliced blocks
		TrashInnateLevelOne,
		TrashInnateLevelTwo,
		Pad,
		PadPack,					//destroy cell with PadPack
		SyncLinkedBrick,            //destroy linked objects sync
		CoverFold,
		MarbleDamager,
		SurpriseBox,
	}

	public static class GoalTypeHelper
	{
		/// <summary>
		/// Sentinels lie outside the enum range: -1 means no goal, 1000 a generic goal.
		/// </summary>
		public const GoalType NonGoal = (GoalType)(-1);
		public const GoalType JustGoal = (GoalType)1000;
	}
}
