using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using static Robot.Layer3.Common.Common.TransitionFragment;
using Yuzu;

namespace Robot.Layer3.Common.Match3Loading;

/// <summary>
/// Transition fragment shown while exiting a Match3 level.
/// </summary>
[AssetPath("Group_Match3Loading/Assets_Fragments/Scenes/FragmentMatch3Exiting")]
public class FragmentMatch3Exiting : Factory<FragmentMatch3Exiting>
{

}
