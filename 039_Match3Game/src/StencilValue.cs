namespace Match3.Game
{
	/// <summary>
	/// Stencil reference values of the board's render passes.
	/// </summary>
	public enum StencilValue : byte
	{
		DuplicateItem = 1,
	}
}
