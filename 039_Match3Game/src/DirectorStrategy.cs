/*
 * Names the strategies a director can follow, with None as the zero value.
 */
namespace Match3.Game
{
	public enum DirectorStrategy
	{
		None,
		Linear,
		HelpThenLinear,
		Liver,
	}
}
