/*
 * A popup fragment with only an empty constructor, so it has no behaviour beyond PopupFragment.
 */
using Robot.Layer3.Common.Common;
using Robot.Layer3.Common.Match3Game;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Lime;

namespace Robot.Layer3.Common.Fragments.Match3
{
	public class FragmentMatch3BoosterUnavailable : PopupFragment
	{
		public FragmentMatch3BoosterUnavailable()
		{
		}
	}
}
