/*
 * Starts color spawning at a position for a damager and color, and reports whether the field is
 * static.
 */
using Lime;

namespace Match3.Game.Mechanics
{
	public interface IColorDamagerResolver
	{
		void ActivateColorSpawning(IntVector2 position, IColorDamager sender, ItemKind selectedColor);
		bool IsFieldStatic();
	}
}
