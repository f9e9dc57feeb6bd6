namespace Match3.Game.Tutorial
{
	/// <summary>
	/// HeavyFade masks the board rather than coloring a dialog.
	/// </summary>
	public enum Accent
	{
		Default,        // default colors for dialog
		Enabled,        // highlighted/paid
		Disabled,       // disabled/disabled description
		HeavyFade       // board masking
	}
}
