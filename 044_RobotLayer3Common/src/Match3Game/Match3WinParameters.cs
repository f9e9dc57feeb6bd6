/*
 * Empty type for Match3 win parameters; it holds no data or behavior.
 */
namespace Robot.Layer3.Common.Match3Game {
	public class Match3WinParameters {
		
	}
}
