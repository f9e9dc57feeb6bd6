/*
 * Every modifier type counts as a bonus except MysteryBag and None.
 */
namespace Match3.Game
{
	internal static class ModifierTypeExtensions
	{
		public static bool IsBonus(this ModType type)
		{
			switch (type) {
			case ModType.MysteryBag: return false;
			case ModType.None: return false;
			default: return true;
			}
		}
	}
}
