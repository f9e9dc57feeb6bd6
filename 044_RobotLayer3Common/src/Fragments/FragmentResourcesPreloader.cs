/*
 * Wraps the resources preloader scene as a fragment. Create loads it from its asset path on layer
 * 20. The parameterless constructor exists for Yuzu. The class adds no behavior of its own beyond
 * choosing the scene and layer.
 */
using Cyvinix.Core2.Common.ActivitiesSystem;
using Lime;

namespace Robot.Layer3.Common.Fragments
{
	public class FragmentResourcesPreloader : Fragment
	{
		private const string AssetPath = "Group_Start/Assets/Scenes/ResourcesPreloader";
		
		public static FragmentResourcesPreloader Create() => Load<FragmentResourcesPreloader>(AssetPath, new FragmentResourcesPreloader(20));
		
		/*************************************************************************/
		#region Яку/Yuzu
		/*************************************************************************/
		[System.Obsolete("For Yuzu only")]
		public FragmentResourcesPreloader()
		{
		}
		#endregion Яку/Yuzu
		/*************************************************************************/

		private FragmentResourcesPreloader(int fragmentLayer) : base(fragmentLayer)
		{
		}
	}
}
