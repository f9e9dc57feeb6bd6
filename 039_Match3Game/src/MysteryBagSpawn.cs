/*
 * Things a mystery bag can spawn: chains, leveled obstacles, stickers, ice, caps, desert,
 * galantine, plague, trash, bricks, bonuses and lightning.
 */
namespace Match3.Game
{
	public enum MysteryBagSpawn
	{
		Chain,
		DoubleChain,
		ObstacleLv1,
		ObstacleLv2,
		ObstacleLv3,
		ObstacleLv4,
		ObstacleLv5,
		EvilStickerLv2,
		EvilStickerLv3,
		IceCube,
		GravityCapLv1,
		GravityCapLv2,
		Desert,
		GalantineLv1,
		GalantineLv2,
		GalantineLv3,
		GalantineLv4,
		GalantineLv5,
		PlagueLv1,
		PlagueLv2,
		Trash1,
		Trash2,
		Trash3,
		HardBrickLv1,
		HardBrickLv2,
		HardBrickLv3,
		VerLineBonus,
		HorLineBonus,
		AreaBomb,
		Kite,
		Lightning
	}
}
