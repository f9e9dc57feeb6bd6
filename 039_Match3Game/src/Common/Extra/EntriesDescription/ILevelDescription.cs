/*
 * Exposes the level number a description belongs to.
 */
namespace Match3.Game.Common.Extra.EntriesDescription
{
	public interface ILevelDescription
	{
		int GetLevel();
	}
}
