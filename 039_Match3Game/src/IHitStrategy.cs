namespace Match3.Game
{
	/// <summary>
	/// Per-content damage rule; Reset restores the undamaged state.
	/// </summary>
	public interface IHitStrategy
	{
		bool CanHit(DamageReason damageReason);
		// Returns true if 'self' is about to die, false otherwise.
		bool TryHit(DamageReason damageReason);
		void Reset();
	}
}
