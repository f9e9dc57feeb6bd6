/*
 * Thirteen scenario codes, valued in declaration order from zero.
 */
namespace Match3.Game
{
	public enum LiverScenario
	{
		EW,
		HW,
		HWE,
		HWS,
		HWSE,
		CW,
		CWE,
		CWS,
		CWSE,
		ML,
		MLE,
		MLS,
		MLSE
	}
}
