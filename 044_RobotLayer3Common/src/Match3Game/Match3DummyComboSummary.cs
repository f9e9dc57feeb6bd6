/*
 * Combo summary whose methods all do nothing, so added combos are discarded.
 */
using Match3.Game;

namespace Robot.Layer3.Common.Match3Game
{
	public class Match3DummyComboSummary : IComboSummary
	{
		public void AddCombo(int combo)
		{
		}

		public void Clear()
		{
		}

		public void Flush()
		{
		}
	}
}
