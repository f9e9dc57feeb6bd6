/*
 * Outcomes of a spawn check: three skip reasons, may spawn, must spawn, or done.
 */
namespace Match3.Game.Common.Extra.SpawnEntries
{
	public enum SpawnState
	{
		SkipByMin,
		SkipByResolver,
		SkipByCount, 
		CanSpawn,
		MustSpawn,
		Done 
	}
}
