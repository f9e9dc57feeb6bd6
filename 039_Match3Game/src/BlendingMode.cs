namespace Match3.Game
{
	/// <summary>
	/// Stencil reference values that select how a blocker is drawn over a clipped item.
	/// </summary>
	public enum BlendingMode : byte
	{
		/// <summary>Only the teleport and spawner cells, which the stencil pass marks with 2.</summary>
		SubtractAlpha = 2,
	}
}
