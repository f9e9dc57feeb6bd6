
/*
 * Records how a cell's content answered one hit with a given damage reason. Absorbing also marks
 * the hit consumed, declining is tracked on its own, and each flag can only be set, never cleared.
 */
namespace Match3.Game.Mechanics.CellMechanic
{
	public class CellContentHit
	{
		public bool IsAbsorbed { get; private set; }
		public bool IsConsumed { get; private set; }
		public bool IsDeclined { get; private set; }

		public DamageReason DamageReason;

		public bool IsBreakAllLevels;
		public bool IsBreakAllNested;

		public CellContentHit(DamageReason damageReason) => DamageReason = damageReason;

		public void Absorb()
		{
			IsAbsorbed = true;
			IsConsumed = true;
		}

		public void Consume()
		{
			IsConsumed = true;
		}

		public void Decline()
		{
			IsDeclined = true;
		}
	}
}
