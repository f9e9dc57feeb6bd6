/*
 * Board chip: a disposable mechanic with an animator, a visual widget, matching and special-death
 * flags, item scale and rotation, and a reset for frozen states.
 */
using System;
using Lime;

namespace Match3.Game.Mechanics
{
	public interface IChip : IMechanic, IDisposable, IMechanicTarget
	{
		IChipAnimator Animator { get; }
		bool IsMatching { get; set; }
		bool IsDyingSpecial { get; set; }
		Vector2 ItemScale { get; set; }
		float ItemRotation { get; set; }
		Widget Visual { get; }

		void ResetFreeze(bool isFrozen, bool isFrozenByGalantine);
	}
}
