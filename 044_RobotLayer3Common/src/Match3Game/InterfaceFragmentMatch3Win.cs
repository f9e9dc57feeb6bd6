/*
 * A win fragment registered in Tangerine that can serve as a scene root. Its only constructor
 * passes a null environment and layer 50, so the environment is found by context search on appear.
 */
using System;
using Lime;

namespace Robot.Layer3.Common.Match3Game
{
	[TangerineRegisterNode(CanBeRoot = true)]
	[TangerineMenuPath("Custom/Fragments/")]
	[TangerineTooltip("Вызывается после победы в Матч3 и переживает переход между Матч3 и Миром.\nCalled after winning Match3 and survives the transition between the Match3 and the world.")]
	public class InterfaceFragmentMatch3Win : FragmentMatch3Win
	{
		[Obsolete("For Yuzu only", true)]
		public InterfaceFragmentMatch3Win()
			: base(null, 50)
		{
		}
	}
}
