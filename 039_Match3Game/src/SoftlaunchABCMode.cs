/*
 * Internal mode choice: full scale, help only, or disabled.
 */
namespace Match3.Game
{
	internal enum SoftlaunchABCMode
	{
		FullScale,
		HelpOnly,
		Disabled
	}
}
