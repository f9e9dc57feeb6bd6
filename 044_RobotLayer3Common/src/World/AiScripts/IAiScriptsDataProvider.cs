/*
 * Per-character AI script data: disabled points and groups, a parallel animation name, and a
 * nailed flag.
 */
using System.Collections.Generic;

namespace Robot.Layer3.Common.World.AiScripts
{
	public interface IAiScriptsDataProvider
	{
		IEnumerable<string> GetDisablePoints(string characterId);

		IEnumerable<string> GetDisabledGroups(string characterId);

		string GetCharacterParallelAnimation(string characterId);

		bool IsCharacterNailed(string characterId);
	}
}
