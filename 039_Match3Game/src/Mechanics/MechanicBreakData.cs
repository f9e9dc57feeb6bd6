/*
 * Carries one read-only falling timer value passed along with a mechanic break.
 */
namespace Match3.Game.Mechanics
{
	public class MechanicBreakData
	{
		public readonly float FallingTimer;

		public MechanicBreakData(float fallingTimer)
		{
			FallingTimer = fallingTimer;
		}
	}
}
