/*
 * Plays Open, holds the teleport open for the configured duration and plays Close when the
 * countdown ends.
 */
using Lime;

namespace Match3.Game
{
	public class TeleportVisual
	{
		public Widget Visual;
		public float OpenedTimer;

		public void Open()
		{
			// Reopening an already open teleport only resets the timer.
			if (OpenedTimer <= 0) {
				Visual.RunAnimation("Open");
			}
			OpenedTimer = Match3GlobalEnvironment.Instance.Config.OpenTeleportDuration;
		}

		public void Update(float dt)
		{
			if (OpenedTimer <= 0)
				return;

			OpenedTimer -= dt;
			if (OpenedTimer <= 0) {
				Visual.RunAnimation("Close");
			}
		}
	}
}
