/*
 * Blocker that produces its own damage and asks subscribers for available colors, a random color
 * group, and to spawn or stop spawning a color.
 */
using Lime;
using Yuzu;
using Match3.Game.Common.Components.PowerUps;
using Match3.Game.Common;

namespace Match3.Game.Mechanics
{
	public interface IColorDamager : IBlocker
	{
		event RequestAvailableColorsHandler RequestAvailableColors;
		event RequestRandomColorGroupHandler RequestRandomColorGroup;
		event SpawnColorHandler SpawnColor;
		event StopSpawnHandler StopSpawn;

		DamageReason CreateDamage();
		void StopSpawnColor();
	}
}
