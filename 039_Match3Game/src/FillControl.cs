namespace Match3.Game
{
	/// <summary>
	/// Names the board fill-control modes, with Default as the zero value followed by three
	/// Restrict variants.
	/// </summary>
	public enum FillControl
	{
		Default,
		None,
		Restrict_2_0,
		Restrict_1_5,
		Restrict_1_0,
	}
}
